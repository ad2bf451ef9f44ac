(function () {
    var fields = ['InstrumentId', 'AssignedMean', 'AssignedSD'];
    var $rows = $('#individuals tbody');
    var $editing;
    function input($tr, f) { return $tr.find('input[name$=".' + f + '"]'); }
    function field($modal, f) { return $modal.find('[data-field="' + f + '"]'); }
    function show($tr) {
        fields.forEach(function (f) { $tr.find('[data-for="' + f + '"]').text(input($tr, f).val()); });
        $tr.find('[data-for="InstrumentId"]').text($('#itemCreateModal option[value="' + input($tr, 'InstrumentId').val() + '"]').text());
        $tr.find('[data-for="Active"]').text(input($tr, 'Active').val() === 'true' ? '\u2713' : '');
    }
    $rows.children().each(function () { show($(this)); });
    $rows.on('click', '.edit-row', function () {
        $editing = $(this).closest('tr');
        var $modal = $('#itemEditModal');
        fields.forEach(function (f) { field($modal, f).val(input($editing, f).val()); });
        field($modal, 'Active').prop('checked', input($editing, 'Active').val() === 'true');
        bootstrap.Modal.getOrCreateInstance($modal[0]).show();
    });
    $('.item-save').on('click', function () {
        var $modal = $(this).closest('.modal');
        if ($modal.is('#itemCreateModal')) {
            var i = $rows.children().length;
            $editing = $rows.children().first().clone().appendTo($rows);
            input($editing, 'Id').remove();
            $editing.find('input').attr('name', function (_, name) { return name.replace(/\[\d+\]/, '[' + i + ']'); });
        }
        fields.forEach(function (f) { input($editing, f).val(field($modal, f).val()); });
        input($editing, 'Active').val(String(field($modal, 'Active').prop('checked')));
        show($editing);
        bootstrap.Modal.getInstance($modal[0]).hide();
    });
})();
