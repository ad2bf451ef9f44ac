/*
 * Declares PagerModel, a class with no members.
 */
namespace gardenor.lims.qc.Utility
{
    public class PagerModel
    {
    }
}
