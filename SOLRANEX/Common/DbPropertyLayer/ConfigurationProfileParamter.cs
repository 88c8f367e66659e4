/*
 * One parameter value in a configuration profile, linking ConfigurationProfileId to ParameterId,
 * with an optional ColoumnId and RowId.
 */
namespace Common.DbPropertyLayer
{
    public class ConfigurationProfileParamter
    {
        public virtual long Id { get; set; }

        public virtual int ConfigurationProfileId { get; set; }

        public virtual int ParameterId { get; set; }

        public virtual string ParamterValue { get; set; }

        public virtual int? ColoumnId { get; set; }

        public virtual int? RowId { get; set; }
    }
}
