using System.Collections.Generic;

namespace Common.Constants
{
    /// <summary>
    /// One page of a paged stored procedure's records, with the total count of records.
    /// </summary>
    public class PaginatedResult<T>
    {
        public List<T> Records { get; set; }
        public int Total { get; set; }
        /// <summary>
        /// Total counts all records, not only this page's Records.
        /// </summary>
        public bool HasNext { get; set; }
    }
}
