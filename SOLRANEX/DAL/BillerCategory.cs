/*
 * A named category for billers, with a second name in NameAr.
 */
namespace DAL
{
    public class BillerCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string NameAr { get; set; }
    }
}
