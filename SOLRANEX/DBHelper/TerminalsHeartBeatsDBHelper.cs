/*
 * Reads and saves terminal heartbeat records keyed by terminal node id through stored procedures
 * called via Dapper. The lookup sends only @TerminalNodeID. Saving routes on that id to update or
 * insert, with the private builders supplying the parameters from the entity.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;

namespace SOLRANEX.DBHelper
{
    public class TerminalsHeartBeatsDBHelper
    {
        static string TerminalNodeID = "@TerminalNodeID";
        static string LastBeatTime = "@LastBeatTime";

        public static TerminalsHeartBeat GetTerminalsHeartBeat(int terminalNodeID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@TerminalNodeID", terminalNodeID);
            return DataAccessDapper.SelectSingleObject<TerminalsHeartBeat>(true, Procedures.solranex_TerminalsHeartBeatsSelect.ToString(), param);
        }

        public static long SaveTerminalsHeartBeat(TerminalsHeartBeat entity)
        {
            // The result is -1 when entity is null. Otherwise it is the procedure's scalar
            // converted with Convert.ToInt64.
            long isSuccess = -1;
            if (entity != null)
            {
                // A positive TerminalNodeId sends the node id with LastBeatTime to the update
                // procedure, while 0 or below takes the insert path.
                if (entity.TerminalNodeId > 0)
                {
                    DynamicParameters param = WrapeObjectUpdate(entity);
                    isSuccess = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalsHeartBeatsUpdate.ToString(), param));
                }
                else
                {
                    DynamicParameters param = WrapeObjectInsert(entity);
                    isSuccess = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalsHeartBeatsInsert.ToString(), param));
                }
            }
            return isSuccess;
        }

        private static DynamicParameters WrapeObjectUpdate(TerminalsHeartBeat objectModel)
        {
            DynamicParameters result = new DynamicParameters();
            result.Add(TerminalsHeartBeatsDBHelper.TerminalNodeID, objectModel.TerminalNodeId);
            result.Add(TerminalsHeartBeatsDBHelper.LastBeatTime, objectModel.LastBeatTime);
            return result;
        }

        private static DynamicParameters WrapeObjectInsert(TerminalsHeartBeat objectModel)
        {
            DynamicParameters result = new DynamicParameters();
            result.Add(TerminalsHeartBeatsDBHelper.LastBeatTime, objectModel.LastBeatTime);
            return result;
        }
    }
}
