(function () {
    var url = '/Configuration/CreateConfiguration/Index';
    var $form = $('#createConfiguration');
    var $lots = $('#qcLotNumbers');
    $('#labDepartmentId').on('change', function () {
        $.getJSON(url, { handler: 'Lots', id: this.value }, function (lots) {
            $lots.empty().append(new Option($lots.attr('placeholder'), ''));
            lots.forEach(function (lot) { $lots.append(new Option(lot, lot)); });
            $lots.trigger('change');
        });
    }).trigger('change');
    $lots.on('change', function () {
        $('#qcInfoId, #qcName, #qcLevel').val('');
        if (this.value) {
            $.getJSON(url, { handler: 'QCInfo', labDepartmentId: $('#labDepartmentId').val(), lotNumber: this.value }, function (info) {
                $('#qcInfoId').val(info.id);
                $('#qcName').val(info.name);
                $('#qcLevel').val(info.level);
            });
        }
    });
    $form.on('submit', function (e) {
        e.preventDefault();
        $.post(url, $form.serialize(), function (result) {
            if (result.success) {
                location.reload();
                return;
            }
            qcShowMessages($form, result);
        });
    });
})();
