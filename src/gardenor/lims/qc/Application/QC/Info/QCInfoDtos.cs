/*
 * Carries QC infos to and from the info service, along with the list paging input and the result
 * of adding one.
 */
using System.ComponentModel.DataAnnotations;
using gardenor.lims.qc.EnumDto;
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.qc.QC.Info
{
    /// <summary>
    /// Includes the level only when the entity's level was loaded.
    /// </summary>
    public class QCInfoDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string QCManufacturer { get; set; }
        public string QCLotNumber { get; set; }
        public int QCLevelId { get; set; }
        public QCLevelEnumDto QCLevel { get; set; }
        public int LabDepartmentId { get; set; }
        public string QCIdentifier { get; set; }
        public DateTime ExpiryDate { get; set; }
    }

    /// <summary>
    /// QCName is stored as QCInfo.Name.
    /// </summary>
    public class CreateUpdateQCInfoDto
    {
        [Required]
        public string QCName { get; set; }
        public string QCManufacturer { get; set; }
        [Required]
        public string QCLotNumber { get; set; }
        [Required]
        public int QCLevelId { get; set; }
        [Required]
        public int LabDepartmentId { get; set; }
        public string QCIdentifier { get; set; }
        public DateTime ExpiryDate { get; set; }
    }

    public class QCInfoGetListInput : PagedResultRequestDto
    {
        /// <summary>
        /// Null lists the infos of every lab department.
        /// </summary>
        public int? LabDepartmentId { get; set; }
    }

    /// <summary>
    /// After a save that did not throw, Success is true and Id holds the new info's id.
    /// </summary>
    public class QCInfoSaveResultDto
    {
        public bool Success { get; set; }
        public Guid Id { get; set; }
    }
}
