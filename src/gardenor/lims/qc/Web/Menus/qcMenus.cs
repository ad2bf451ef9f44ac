/*
 * Holds the unique names of the QC menu items, each built by prefixing "qc.", so that
 * Configuration, for example, resolves to "qc.Configuration".
 */
namespace gardenor.lims.qc.Web.Menus
{
    public class qcMenus
    {
        public const string Prefix = "qc";
        public const string Configuration = Prefix + ".Configuration";
        public const string Settings = Prefix + ".Settings";
        public const string QCResultSubmission = Prefix + ".QCResultSubmission";
        public const string QCInfo = Prefix + ".QCInfo";
        public const string QCReagent = Prefix + ".QCReagent";
        public const string QCReview = Prefix + ".QCReview";
    }
}
