namespace gardenor.lims.qc.QC.DDLsResult
{
    public class GlabDDLResultDto
    {
        public List<KeyValuePair<int, string>> Data { get; set; }
    }
}
