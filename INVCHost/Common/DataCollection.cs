using System.Collections.Generic;

namespace INVCHost.Common
{
    /// <summary>One page of a query's rows and the count of all its rows.</summary>
    public class DataCollection<T>
    {
        public DataCollection()
        {
            Items = new List<T>();
        }

        public List<T> Items { get; set; }

        public int TotalItemCount { get; set; }
    }
}
