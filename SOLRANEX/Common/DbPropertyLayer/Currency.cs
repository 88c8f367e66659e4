/*
 * A currency with two descriptions and the number of decimal places it uses.
 */
namespace Common.DbPropertyLayer
{
    public class Currency
    {
        public virtual long Id { get; set; }

        public virtual string Describtion { get; set; }

        public virtual int DecimalPlace { get; set; }

        public virtual string DescriptionAr { get; set; }
    }
}
