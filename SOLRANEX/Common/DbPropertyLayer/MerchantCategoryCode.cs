/*
 * Pairs a merchant category code id with its name.
 */
namespace Common.DbPropertyLayer
{
    public class MerchantCategoryCode
    {
        public virtual int Id { get; set; }

        public virtual string CatName { get; set; }
    }
}
