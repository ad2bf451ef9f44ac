namespace gardenor.lims.qc.QC.SettingsTemplate
{
    /// <summary>
    /// A set of Westgard rules, each Inactive, Warning or Rejection, applied over the results of
    /// the last ActiveAnalyticalRunHours.
    /// </summary>
    public class QCSettingsTemplate
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int ActiveAnalyticalRunHours { get; set; }
        public bool ActiveStatus { get; set; }
        public bool IsDefault { get; set; }
        public string CreatorUserName { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime? LastModificationTime { get; set; }
        public List<QCSettingsTemplateRule> QCSettingsTemplateRules { get; set; } = new List<QCSettingsTemplateRule>();
    }

    public class QCSettingsTemplateRule
    {
        public Guid Id { get; set; }
        public Guid QCSettingsTemplateId { get; set; }
        public int QCRuleId { get; set; }
        public RuleStatusEnum RuleStatus { get; set; }
    }
}
