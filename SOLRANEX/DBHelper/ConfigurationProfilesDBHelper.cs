/*
 * Reads, saves, clones and exports configuration profiles through Dapper stored-procedure calls.
 * Saving picks an insert or an update from the entity's Id. Cloning first saves a fresh profile to
 * get a new Id, then has the database copy the old profile's data into it. Export loads a profile,
 * its stored values and its parameter templates, and builds a DEVICE XML document. Single values
 * become SD elements under Parameters, and multi-valued templates become TABLE elements directly
 * under DEVICE.
 */
using Common.DbPropertyLayer;
using SOLRANEX.Data;
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using System.Xml;
using SOLRANEX.Utilities;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// Stateless helper whose members are all static; the only shared state is the fixed
    /// parameter-name fields below, read by both wrap methods.
    /// </summary>
    public class ConfigurationProfilesDBHelper
    {
        /// <summary>
        /// Parameter names used by the update and insert wrappers; the insert wrapper skips Id so
        /// the database assigns it.
        /// </summary>
        private static string Id = "@Id";
        private static string CreatedDate = "@CreatedDate";
        private static string ConfigurationVersion = "@ConfigurationVersion";
        private static string LastModifiedDate = "@LastModifiedDate";
        private static string VersionMD5 = "@VersionMD5";
        private static string CompressedVersionMD5 = "@CompressedVersionMD5";

        public static ConfigurationProfile GetConfigurationProfile(long id)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<ConfigurationProfile>(true, Procedures.solranex_ConfigurationProfilesSelect.ToString(), parameters);
        }

        public static int CloneConfigurationProfile(int configurationProfileId)
        {
            ConfigurationProfile newConfigProfile = new ConfigurationProfile();
            // Only CreatedDate and ConfigurationVersion are set; a fresh GUID string gives the
            // clone its own version value, and LastModifiedDate and the MD5 fields keep their
            // defaults.
            newConfigProfile.CreatedDate = DateTime.Now;
            newConfigProfile.ConfigurationVersion = Guid.NewGuid().ToString();
            // Id is still 0 here, so SaveConfigurationProfile takes the insert path.
            newConfigProfile.Id = SaveConfigurationProfile(newConfigProfile);
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@NewProfileId", newConfigProfile.Id);
            parameters.Add("@OldProfileId", configurationProfileId);
            DataAccessDapper.ExecuteScalar(true, Procedures.solranex_CloneConfigurationProfile.ToString(), parameters);
            return newConfigProfile.Id;
        }

        /// <summary>
        /// Returns -1 for a null entity. An Id above 0 means an update, and 0 or less means an
        /// insert. In both cases the procedure's scalar result is converted to the returned id, and
        /// a null scalar converts to 0.
        /// </summary>
        public static int SaveConfigurationProfile(ConfigurationProfile entity)
        {
            int id = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters parameters = WrapeObjectUpdate(entity);
                    id = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ConfigurationProfilesUpdate.ToString(), parameters));
                }
                else
                {
                    DynamicParameters parameters = WrapeObjectInsert(entity);
                    id = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ConfigurationProfilesInsert.ToString(), parameters));
                }
            }

            return id;
        }

        private static DynamicParameters WrapeObjectUpdate(ConfigurationProfile objectModel)
        {
            DynamicParameters item = new DynamicParameters();
            item.Add(Id, objectModel.Id);
            item.Add(CreatedDate, objectModel.CreatedDate);
            item.Add(ConfigurationVersion, objectModel.ConfigurationVersion);
            item.Add(LastModifiedDate, objectModel.LastModifiedDate);
            item.Add(VersionMD5, objectModel.VersionMd5);
            item.Add(CompressedVersionMD5, objectModel.CompressedVersionMd5);
            return item;
        }

        private static DynamicParameters WrapeObjectInsert(ConfigurationProfile objectModel)
        {
            DynamicParameters item = new DynamicParameters();

            item.Add(CreatedDate, objectModel.CreatedDate);
            item.Add(ConfigurationVersion, objectModel.ConfigurationVersion);
            item.Add(LastModifiedDate, objectModel.LastModifiedDate);
            item.Add(VersionMD5, objectModel.VersionMd5);
            item.Add(CompressedVersionMD5, objectModel.CompressedVersionMd5);
            return item;
        }




        /// <summary>
        /// Returns only an empty DEVICE element when the profile does not exist. Otherwise
        /// templates are walked in ParamterId order, so output order follows ParamterId. The
        /// terminal and merchant ids are appended as fixed SD entries at the end.
        /// </summary>
        public static string ExportConfigurationXML(int configurationProfileId, string terminalId, string merchantId)
        {
            XmlDocument document = new XmlDocument();
            var rootElement = document.CreateElement("DEVICE");
            document.AppendChild(rootElement);

            var configProfile = ConfigurationProfilesDBHelper.GetConfigurationProfile(configurationProfileId);
            if (configProfile != null)
            {
                var parametersRootElement = document.CreateElement("Parameters");
                rootElement.AppendChild(parametersRootElement);

                // This TABLE element is created once, outside the loop, and is filled only by the
                // "file" branch.
                var tmsrParamsTableElement = document.CreateElement("TABLE");

                List<ConfigurationProfileParamter> configProfileParams = ConfigurationProfileParamtersDBHelper.GetAllConfigurationProfileParamters(configurationProfileId);
                // Each template's RefrenceId is the key that links it to stored values through
                // ParameterId in configProfileParams.
                var currentParamsTemplates = ParametersDBHelper.GetAllParameters(configurationProfileId).Distinct().OrderBy(p => p.ParamterId).ToList();

                foreach (var paramTemplate in currentParamsTemplates)
                {
                    ConfigParametersEnum paramName;
                    Enum.TryParse<ConfigParametersEnum>(paramTemplate.Name, out paramName);
                    ConfigParameterTypeEnum paramType;
                    Enum.TryParse<ConfigParameterTypeEnum>(paramTemplate.Type, out paramType);

                    // A null IsMulti counts as single-valued.
                    if (paramTemplate.IsMulti != null && (bool)paramTemplate.IsMulti)
                    {
                        if (paramTemplate.Type == "file")
                        {
                            // Blank values are dropped here, so ROW below matches the number of
                            // ROW elements written.
                            var confFileAssociation = configProfileParams.Where(p => p.ParameterId == paramTemplate.RefrenceId && !string.IsNullOrWhiteSpace(p.ParamterValue)).ToList();
                            tmsrParamsTableElement.SetAttribute("TID", paramTemplate.ParamterId.ToString());
                            tmsrParamsTableElement.SetAttribute("NAME", "FILES");
                            tmsrParamsTableElement.SetAttribute("COL", "2");
                            tmsrParamsTableElement.SetAttribute("ROW", confFileAssociation.Count().ToString());

                            var columnElement = document.CreateElement("COLUMN");
                            columnElement.SetAttribute("NAME", "FileName");
                            columnElement.SetAttribute("COLNUM", "0");
                            tmsrParamsTableElement.AppendChild(columnElement);

                            columnElement = document.CreateElement("COLUMN");
                            columnElement.SetAttribute("NAME", "FileContent");
                            columnElement.SetAttribute("COLNUM", "1");
                            tmsrParamsTableElement.AppendChild(columnElement);

                            tmsrParamsTableElement.AppendChild(columnElement);

                            // File rows are numbered from 1; two stored files give ROW IDs "1" and
                            // "2".
                            int fileCounter = 1;
                            foreach (var fileAssociation in confFileAssociation)
                            {
                                // Each stored value must be a numeric terminal file id, or
                                // int.Parse throws.
                                var file = TerminalFilesDBHelper.GetTerminalFile(int.Parse(fileAssociation.ParamterValue));
                                var rowElement = document.CreateElement("ROW");
                                rowElement.SetAttribute("ID", fileCounter.ToString());

                                var columnData = document.CreateElement("COL");
                                columnData.SetAttribute("ID", "0");
                                columnData.InnerText = file.FileName;
                                rowElement.AppendChild(columnData);

                                columnData = document.CreateElement("COL");
                                columnData.SetAttribute("ID", "1");
                                // File bytes go out as hex text from HexConverter.
                                columnData.InnerText = HexConverter.ByteArrayToString(file.FileContent);
                                rowElement.AppendChild(columnData);

                                tmsrParamsTableElement.AppendChild(rowElement);
                                fileCounter++;
                            }
                            rootElement.AppendChild(tmsrParamsTableElement);
                        }
                        else if (paramTemplate.Type == "DefinedTable")
                        {
                            // Each DefinedTable template gets its own TABLE element.
                            var definedTableElement = document.CreateElement("TABLE");
                            var columnsValuesOnSameRow = DefinedTableDBHelper.GetAllDefinedTables(paramTemplate.RefrenceId);
                            definedTableElement.SetAttribute("TID", paramTemplate.ParamterId.ToString());
                            // EncodeName escapes characters not allowed in XML names, so "My
                            // Table" becomes "My_x0020_Table".
                            definedTableElement.SetAttribute("NAME", XmlConvert.EncodeName(paramTemplate.Name));
                            definedTableElement.SetAttribute("COL", columnsValuesOnSameRow.Count().ToString());
                            // ROW counts distinct RowIds among this template's values; values with
                            // RowIds 1, 1 and 2 give ROW="2".
                            definedTableElement.SetAttribute("ROW", configProfileParams.Where(p => p.ParameterId == paramTemplate.RefrenceId).Select(x => x.RowId).Distinct().Count().ToString());


                            // Only the EMVData table also carries the host and TMS attributes.
                            if (paramTemplate.Name == ConfigParametersEnum.EMVData.ToString())
                            {
                                definedTableElement.SetAttribute("HOST", TerminalConfStaticParams.HOST_URI);
                                definedTableElement.SetAttribute("TMSSW", TerminalConfStaticParams.TMSSW);
                                definedTableElement.SetAttribute("TMSCONF", TerminalConfStaticParams.TMSCONF);
                            }
                            foreach (var column in columnsValuesOnSameRow)
                            {
                                var columnElement = document.CreateElement("COLUMN");
                                columnElement.SetAttribute("NAME", column.Name);
                                columnElement.SetAttribute("COLNUM", column.ColId.ToString());
                                definedTableElement.AppendChild(columnElement);
                            }

                            // Stored values are grouped by RowId, and each group becomes one ROW
                            // element.
                            var rowConfProfileGroups = configProfileParams.Where(p => p.ParameterId == paramTemplate.RefrenceId).GroupBy(x => x.RowId);
                            foreach (var row in rowConfProfileGroups)
                            {
                                if (row.FirstOrDefault().RowId == null && row.FirstOrDefault().RowId == 0) continue;
                                var rowElement = document.CreateElement("ROW");
                                rowElement.SetAttribute("ID", row.FirstOrDefault().RowId.ToString());

                                // A COL is written for every defined column, with empty text where
                                // the row has no value. For example, with columns 0, 1 and 2 and
                                // values only for 0 and 2, COL 1 is empty. This gives every row
                                // the same number of cells.
                                foreach (var cell in columnsValuesOnSameRow)
                                {
                                    var columnData = document.CreateElement("COL");
                                    // ColId must be set on every defined column, or .Value throws.
                                    columnData.SetAttribute("ID", cell.ColId.Value.ToString());

                                    if (row.FirstOrDefault(x => x.ColoumnId == cell.ColId.Value) != null)
                                    {
                                        columnData.InnerText = row.First(x => x.ColoumnId == cell.ColId).ParamterValue;
                                    }
                                    else
                                    {
                                        columnData.InnerText = "";
                                    }
                                    rowElement.AppendChild(columnData);
                                }
                                definedTableElement.AppendChild(rowElement);
                            }
                            rootElement.AppendChild(definedTableElement);
                        }
                        else if (paramTemplate.Type == ConfigParameterTypeEnum.MultiString.ToString())
                        {
                            // Unlike the file branch, blank values are kept here and written as
                            // empty cells.
                            var stringValuesList = configProfileParams.Where(p => p.ParameterId == paramTemplate.RefrenceId);
                            var stringTableElement = document.CreateElement("TABLE");
                            stringTableElement.SetAttribute("TID", paramTemplate.ParamterId.ToString());
                            stringTableElement.SetAttribute("NAME", XmlConvert.EncodeName(paramTemplate.Name));
                            stringTableElement.SetAttribute("COL", "1");
                            stringTableElement.SetAttribute("ROW", stringValuesList.Count().ToString());

                            var columnElement = document.CreateElement("COLUMN");
                            columnElement.SetAttribute("NAME", "Node");
                            columnElement.SetAttribute("COLNUM", "0");
                            stringTableElement.AppendChild(columnElement);

                            // MultiString rows are numbered from 0; three values give ROW IDs 0, 1
                            // and 2.
                            int row = 0;
                            foreach (var cellValue in stringValuesList)
                            {
                                var rowElement = document.CreateElement("ROW");
                                rowElement.SetAttribute("ID", row.ToString());

                                var cell = document.CreateElement("COL");
                                cell.SetAttribute("ID", "0");
                                if (!string.IsNullOrWhiteSpace(cellValue.ParamterValue))
                                {
                                    cell.InnerText = cellValue.ParamterValue;
                                }
                                else
                                {
                                    cell.InnerText = "";
                                }
                                rowElement.AppendChild(cell);

                                // Each row also gets empty COL elements with IDs 1 and 2, with
                                // only COL 0 holding the value.
                                cell = document.CreateElement("COL");
                                cell.SetAttribute("ID", "1");
                                rowElement.AppendChild(cell);

                                cell = document.CreateElement("COL");
                                cell.SetAttribute("ID", "2");
                                rowElement.AppendChild(cell);

                                stringTableElement.AppendChild(rowElement);
                                row++;
                            }
                            rootElement.AppendChild(stringTableElement);
                        }
                    }
                    else if (paramTemplate.ParamterId != null)
                    {
                        // SD elements go under Parameters, while TABLE elements above are attached
                        // directly to DEVICE.
                        var parameterElement = document.CreateElement("SD");
                        parameterElement.SetAttribute("PID", paramTemplate.ParamterId.ToString());
                        parameterElement.SetAttribute("PName", XmlConvert.EncodeName(paramTemplate.Name.Trim(' ')));
                        // First throws InvalidOperationException if the profile has no stored
                        // value for this template; if several match, only the first is used.
                        parameterElement.InnerText = configProfileParams.First(p => p.ParameterId == paramTemplate.RefrenceId).ParamterValue;
                        // Boolean text is normalised without regard to case, so "False" becomes
                        // "0" and "TRUE" becomes "1"; other values pass through unchanged.
                        if (parameterElement != null && !String.IsNullOrEmpty(parameterElement.InnerText) && parameterElement.InnerText.ToLower().Equals("false"))
                        {
                            parameterElement.InnerText = "0";
                        }
                        if (parameterElement != null && !String.IsNullOrEmpty(parameterElement.InnerText) && parameterElement.InnerText.ToLower().Equals("true"))
                        {
                            parameterElement.InnerText = "1";
                        }
                        parametersRootElement.AppendChild(parameterElement);
                    }
                }

                // The caller-supplied ids are appended after all template-driven SD elements.
                // terminalId is written twice, under the EMV card acceptor terminal PID and under
                // the TerminalID PID.
                var cardAcceptorTerminalIdElement = document.CreateElement("SD");
                cardAcceptorTerminalIdElement.SetAttribute("PID", TerminalConfStaticParams.EMVCardAcceptorTerminalID);
                cardAcceptorTerminalIdElement.InnerText = terminalId;
                parametersRootElement.AppendChild(cardAcceptorTerminalIdElement);

                var merchantIdElement = document.CreateElement("SD");
                merchantIdElement.SetAttribute("PID", TerminalConfStaticParams.EMVCardAcceptorMerchantID);
                merchantIdElement.InnerText = merchantId;
                parametersRootElement.AppendChild(merchantIdElement);


                var parameterTerminalIdElement = document.CreateElement("SD");
                parameterTerminalIdElement.SetAttribute("PID", TerminalConfStaticParams.TerminalID);
                parameterTerminalIdElement.InnerText = terminalId;
                parametersRootElement.AppendChild(parameterTerminalIdElement);
            }
            // InnerXml has no XML declaration, since none was added to the document.
            return document.InnerXml;
        }
    }
}
