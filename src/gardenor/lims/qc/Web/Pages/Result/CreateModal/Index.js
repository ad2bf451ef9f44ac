(function () {
    var form = $('#createForm');
    function loadLevels(selected) {
        var select = form.find('[name="Result.QCConfigurationId"]').empty().append(new Option('', ''));
        $.getJSON('/Result/CreateModal/Index', {
            handler: 'Levels',
            testId: form.find('[name="Result.TestId"]').val(),
            instrumentId: form.find('[name="Result.InstrumentId"]').val()
        }, function (levels) {
            $.each(levels, function (i, level) { select.append(new Option(level.text, level.id)); });
            select.val(selected);
        });
    }
    form.on('change', '[name="Result.TestId"], [name="Result.InstrumentId"]', function () { loadLevels(); });
    form.on('submit', function (e) {
        e.preventDefault();
        $.post(form.attr('action'), form.serialize(), function (answer) {
            if (typeof answer === 'string') {
                var level = form.find('[name="Result.QCConfigurationId"]').val();
                form.find('.modal-body').replaceWith($($.parseHTML(answer)).find('.modal-body'));
                loadLevels(level);
                return;
            }
            var css = answer.rejectedRules ? 'danger' : answer.warningRules ? 'warning' : 'success';
            $('#resultAnswer').prepend($('<div class="alert">').addClass('alert-' + css).text(form.find('#result').val() + ': ' + answer.message));
            bootstrap.Modal.getOrCreateInstance(form.find('.modal')[0]).hide();
        });
    });
    loadLevels();
})();
