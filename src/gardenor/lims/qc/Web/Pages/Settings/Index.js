$(function () {
    var open = function (id) {
        qcOpenModal('/Settings/CreateSettingsTemplate/Index' + (id ? '?id=' + id : ''));
    };
    var post = function (handler, id) {
        $.post('/Settings/Index?handler=' + handler, { id: id }, function () { location.reload(); });
    };
    $('#btnCreate').on('click', function () { open(); });
    $('.edit, .ruleStatus').on('click', function () { open($(this).data('value')); });
    $('.markAsDefault').on('click', function () { post('MarkAsDefault', $(this).data('value')); });
    $('.delete').on('click', function () {
        if (confirm('Delete this settings template?')) post('Delete', $(this).data('value'));
    });
    $('.showMore').on('click', function () { $(this).closest('.card').find('.td-toggle-hide').toggle(); });
});
