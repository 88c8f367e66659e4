// Stand-in for Enterprise Library's Data block: maps one record of a result set to an object.
using System.Data;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public interface IRowMapper<TResult>
    {
        TResult MapRow(IDataRecord row);
    }
}
