// The level posted is the list's, not the hidden box's that comes first in the form.
$('#qcLevelIdValue').prop('disabled', true);
qcInfoForm($('#editInfo'), '/Info/EditModal/Index', $('#Level_QCResultTypeId'));
