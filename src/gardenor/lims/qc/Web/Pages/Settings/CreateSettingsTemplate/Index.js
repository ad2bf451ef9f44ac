$(function () {
    var form = $('#createForm');
    form.find('input[name=aLLSet]').on('change', function () {
        form.find('input[name^=rule][value=' + this.value + ']').prop('checked', true);
    });
    form.on('submit', function (e) {
        e.preventDefault();
        var data = {
            Id: $('#SettingsTemplate_Id').val(),
            Name: $('#SettingsTemplate_Name').val(),
            ActiveAnalyticalRunHours: $('#SettingsTemplate_ActiveAnalyticalRunHours').val(),
            IsDefault: $('#isDefault').is(':checked'),
            ActiveStatus: $('#activeStatus').is(':checked')
        };
        var rules = form.find('input[name^=rule]:checked').map(function () {
            return this.value === 'Off' ? null : this.name.substring(4) * 10 + (this.value === 'Warning' ? 1 : 2);
        }).get().join(',');
        if (rules) data.Rules = rules;
        $.post('/Settings/CreateSettingsTemplate/Index?handler=Update', data, function () {
            bootstrap.Modal.getInstance(form.find('.modal')[0]).hide();
            location.reload();
        });
    });
});
