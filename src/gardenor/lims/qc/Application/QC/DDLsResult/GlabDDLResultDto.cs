using Newtonsoft.Json;

namespace gardenor.lims.qc.QC.DDLsResult
{
    public class GlabDDLResultDto
    {
        public List<KeyValuePair<int, string>> Data { get; set; }

        /// <summary>
        /// The names of a lab-system list by their ids.
        /// </summary>
        public static async Task<Dictionary<int, string>> NamesAsync(Task<string> list)
        {
            return JsonConvert.DeserializeObject<GlabDDLResultDto>(await list.ConfigureAwait(false)).Data.ToDictionary(x => x.Key, x => x.Value);
        }
    }
}
