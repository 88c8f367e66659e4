/*
 * A partial class, so other declarations may add members to it: a type name, an optional template
 * id and a nullable inventory flag.
 */
namespace Common.DbPropertyLayer
{
    public partial class TerminalType
    {

        public virtual int Id { get; set; }
    
        public virtual string TypeName { get; set; }
   
        public virtual int? TerminalTemplate_Id { get; set; }
    
        public virtual bool? InvetoryAllowed { get; set; }
    }
}
