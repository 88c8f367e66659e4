/*
 * Named governorate entity whose IssuancePlaceOffices collection starts empty in the constructor,
 * so it is never null on new objects.
 */
using System.Collections.Generic;

namespace SOLRANEX.EntityDBHelper
{
    public class Governorate
    {
        public Governorate()
        {
            this.IssuancePlaceOffices = new HashSet<IssuancePlaceOffice>();
        }

        public int Id { get; set; }
        public string Name { get; set; }

        public virtual ICollection<IssuancePlaceOffice> IssuancePlaceOffices { get; set; }
    }
}
