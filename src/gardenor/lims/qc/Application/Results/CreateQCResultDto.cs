/*
 * Carries a new QC result. The required fields are nullable, so a missing value fails validation
 * instead of arriving as zero or an empty id.
 */
using System.ComponentModel.DataAnnotations;

namespace gardenor.lims.qc.Results
{
    public class CreateQCResultDto
    {
        [Required]
        public int? TestId { get; set; }
        [Required]
        public int? InstrumentId { get; set; }
        [Required]
        public Guid? QCConfigurationId { get; set; }
        public double? Result { get; set; }
        public string TextResult { get; set; }
        [Required]
        public DateTime? ResultDate { get; set; }
        public string Flags { get; set; }
    }
}
