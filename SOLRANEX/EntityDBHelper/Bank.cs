/*
 * Entity holding a bank's numeric id and its name.
 */
namespace SOLRANEX.EntityDBHelper
{
    public class Bank
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
