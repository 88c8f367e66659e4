/*
 * Entity with an insertion time, an optional report date and an optional bank link.
 */
using System;

namespace SOLRANEX.EntityDBHelper
{
    public class FraudReport
    {
        public long Id { get; set; }
        public DateTime InsertionDate { get; set; }
        public long? BankId { get; set; }
        public DateTime? ReportDate { get; set; }

        public virtual Bank Bank { get; set; }
    }
}
