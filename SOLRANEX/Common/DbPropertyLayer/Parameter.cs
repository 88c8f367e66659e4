/*
 * Defines one parameter by name and type, with an optional multi flag and a reference id.
 */
namespace Common.DbPropertyLayer
{
    public class Parameter
    {
        public virtual int ParamterId { get; set; }

        public virtual string Name { get; set; }

        public virtual string Type { get; set; }

        public virtual bool? IsMulti { get; set; }

        public virtual int RefrenceId { get; set; }
    }
}
