$('#troubleshootingForm').on('submit', function (e) {
    e.preventDefault();
    $.post(this.action, $(this).serialize(), function (answer) {
        bootstrap.Modal.getOrCreateInstance($('#addtroubleshootingFormModal')[0]).hide();
        alert(answer.message);
    }).fail(function (answer) {
        alert(answer.responseText);
    });
});
