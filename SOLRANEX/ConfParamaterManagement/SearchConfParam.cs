/*
 * Searches configuration parameters, masks encrypted values and returns the rows together with a
 * total count. It can also produce a CSV export, named by ReportFileName. Execute runs the search
 * on a thread-pool task. For a normal search it waits for that task, but for an export it returns
 * at once while the task goes on to call CallGetAndSaveExportFile. GetExportFile formats the
 * loaded rows as CSV text.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Message.ConfParamaterMessages;
using SOLRANEX.DBHelper;
using Common.Constants;
using Common.DbPropertyLayer;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.Utilities;
using System.Text;

namespace SOLRANEX.ConfParamaterManagement
{
    public class SearchConfParam
        : SearchConfParam<SearchConfParamReq, SearchConfParamRes>
    {
    }

    public class SearchConfParam<T, R> : TransformOperationBase<T, R>
        where T : SearchConfParamReq, new()
        where R : SearchConfParamRes, new()
    {
        public override string ReportFileName
        {
            get
            {
                return "ConfParamReport";
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            Task t = Task.Run(() =>
            {
                int totalCount = 0;
                responseParameter.ConfParams = ConfParamDBHelper.SearchConfParam(requestParameter);
                // With no rows, TotalCount stays 0.
                if (responseParameter.ConfParams.Count > 0)
                {
                    // The total is read from the first row only.
                    totalCount = responseParameter.ConfParams.First().TotalCount;
                    foreach (var c in responseParameter.ConfParams)
                    {
                        if (c.IsEncrypted)
                        {
                            c.ParamValue = MaskData.DefaultMask;
                        }
                    }
                }
                responseParameter.TotalCount = totalCount;
                if (requestParameter.IsForExport)
                    CallGetAndSaveExportFile(requestParameter, responseParameter);
            });

            // For an export, Success is set without waiting, while the search and the file may
            // still be running. An exception inside the task is not seen here.
            if (!requestParameter.IsForExport)
            {
                t.Wait();
            }

            responseParameter.Success = SuccessEnum.Successful;
        }

        /// <summary>
        /// Each text field is passed through UnicodeSpecialCharacters. Encrypted values show the
        /// mask already applied in Execute.
        /// </summary>
        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var confParam = (from c in responseParameter.ConfParams
                             select (new
                             {
                                 Bank = c.BankName.UnicodeSpecialCharacters(),
                                 Param_Key = c.ParamKey.UnicodeSpecialCharacters(),
                                 Param_Value = c.ParamValue.UnicodeSpecialCharacters(),
                                 System = c.IsSystem
                             }));

            StringBuilder sbReport = new StringBuilder();
            // The header line is written even when there are no rows.
            sbReport.AppendLine("Bank,Param_Key,Param_Value,System");
            //Check for report export
            if (confParam.Any() && confParam.ToList().Count > 0)
            {
                var line = 0;
                //Row
                foreach (var item in confParam)
                {
                    line++;

                    // Fields are joined with plain commas, so any escaping depends only on
                    // UnicodeSpecialCharacters.
                    sbReport.AppendLine(String.Format("{0},{1},{2},{3}", item.Bank, item.Param_Key, item.Param_Value, item.System));
                }
            }
            return sbReport;
        }
    }
}
