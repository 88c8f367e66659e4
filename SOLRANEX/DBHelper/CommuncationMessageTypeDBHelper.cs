/*
 * Declares three static SQL parameter names for a message type's id, name and label, each with the
 * @ prefix.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Dapper;
using SOLRANEX.Data;
using static Common.Constants.Procedures;

namespace SOLRANEX.DBHelper
{
    public class CommuncationMessageTypeDBHelper
    {
        static string Id = "@Id";
        static string Name = "@Name";
        static string Label = "@Label";
    }
}
