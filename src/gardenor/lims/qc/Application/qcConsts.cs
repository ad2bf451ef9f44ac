namespace gardenor.lims.qc
{
    public static class qcConsts
    {
        public const string LocalizationSourceName = "qc";
    }

    /// <summary>
    /// The Westgard rules; the texts are RuleEnum:1 to RuleEnum:6.
    /// </summary>
    public enum RuleEnum
    {
        Rule1_2s = 1,
        Rule1_3s = 2,
        Rule2_2s = 3,
        RuleR_4s = 4,
        Rule4_1s = 5,
        Rule10x = 6
    }

    public enum RuleStatusEnum
    {
        Inactive = 0,
        Warning = 1,
        Rejection = 2
    }
}
