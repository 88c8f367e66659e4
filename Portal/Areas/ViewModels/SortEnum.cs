/*
 * Sort directions, whose member names are lowercase asc and desc.
 */
namespace Portal.Areas.ViewModels
{
    public enum SortEnum
    {
        asc,
        desc
    }
}
