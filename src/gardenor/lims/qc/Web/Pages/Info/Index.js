$('#btnCreate').on('click', function () { qcOpenModal('/Info/CreateModal/Index'); });
$('.btnEdit').on('click', function () { qcOpenModal('/Info/EditModal/Index?id=' + $(this).data('id')); });

// Wires a QC info modal form: the result type reloads the levels; Save posts the form and
// reloads the list, or shows the validation messages of the answered page.
window.qcInfoForm = function (form, url, resultType) {
    var levels = form.find('select[name="Info.QCLevelId"]');
    form.on('submit', function (e) {
        e.preventDefault();
        $.post(url, form.serialize(), function (answer) {
            if (!answer.success) {
                return qcShowMessages(form, answer);
            }
            alert(answer.message);
            location.reload();
        });
    });
    return resultType.on('change', function () {
        $.getJSON(url + '?handler=Levels&id=' + this.value, function (items) {
            levels.empty().append(items.map(function (x) { return new Option(x.text, x.id); }));
        });
    });
};
