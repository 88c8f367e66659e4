/*
 * Pairs a numeric id with a display name for one fee type.
 */
namespace Portal.Areas.FeesManagment.ViewModels
{
    public class FeesType
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
