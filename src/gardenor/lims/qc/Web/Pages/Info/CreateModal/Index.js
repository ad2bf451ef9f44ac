qcInfoForm($('#createForm'), '/Info/CreateModal/Index', $('#ResultTypeEnumList')).trigger('change');
