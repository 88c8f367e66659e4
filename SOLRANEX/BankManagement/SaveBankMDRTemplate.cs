/*
 * Saves a bank MDR template, then its per-channel MDR templates, then its exceptional rows,
 * because each level needs the id the level above was saved with. An existing template may not
 * change its terminal type. A request missing either the bank template or the MDR template list
 * saves nothing and reports Failure.
 */
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.BankMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using SOLRANEX.DBHelper;

namespace SOLRANEX.BankManagement
{
    public class SaveBankMDRTemplate : SaveBankMDRTemplate<SaveBankMDRTemplateReq, SaveBankMDRTemplateRes>
    {
    }
    public class SaveBankMDRTemplate<T, R> : TransformOperationBase<T, R> where T : SaveBankMDRTemplateReq, new() where R : SaveBankMDRTemplateRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Only updates (Id > 0) are checked. The stored record is reloaded, and a different
            // TerminalTypeId aborts with a business exception before anything is written.
            if (requestParameter.BankMDRTemplate != null && requestParameter.BankMDRTemplate.Id > 0)
            {
                var OldTemp = BankMDRTemplateDBHelper.GetBankMDRTemplate(requestParameter.BankMDRTemplate.Id, requestParameter.BankMDRTemplate.BankId);
                if (OldTemp != null && OldTemp.TerminalTypeId != requestParameter.BankMDRTemplate.TerminalTypeId)
                {
                    throw new SOLRANEXBusinessException("Terminal type is changed.");
                }
            }


            if (requestParameter.BankMDRTemplate != null)
            {
                if (requestParameter.MDRTemplate != null)
                {
                    // Saved first so its returned id can be stamped on every MDR template below.
                    var bankMDRTemplateId = BankMDRTemplateDBHelper.SaveBankMDRTemplate(requestParameter.BankMDRTemplate);


                    #region MDRTemplate
                    // Each channel id stays 0 until a template for that channel is saved. If two
                    // templates share a channel, the later one's id is kept.
                    var mdrTemplateId = 0L;
                    var RetailmdrTemplateId = 0L;
                    var RetailStandmdrTemplateId = 0L;
                    var RetailCNPmdrTemplateId = 0L;
                    var RetailCNP3Dmdrtemplateid = 0L;


                    foreach (var item in requestParameter.MDRTemplate)
                    {

                        item.BankMDRTemplateId = bankMDRTemplateId;

                        mdrTemplateId = MDRTemplateDBHelper.SaveMDRTemplate(item);
                        // Channels 1 to 4 are recorded. A template on any other channel is still
                        // saved, but its id is not kept for the exceptional rows.
                        switch (item.ChanelId)
                        {
                            case 4:
                                RetailStandmdrTemplateId = mdrTemplateId;
                                break;
                            case 3:
                                RetailmdrTemplateId = mdrTemplateId;
                                break;
                            case 1:
                                RetailCNPmdrTemplateId = mdrTemplateId;
                                break;
                            case 2:
                                RetailCNP3Dmdrtemplateid = mdrTemplateId;
                                break;
                            default:
                                break;
                        }

                    }
                    #endregion

                    #region Bank MDR Exceptional
                    if (requestParameter.BankMDRExceptional != null)
                    {
                        foreach (var item in requestParameter.BankMDRExceptional)
                        {
                            // Links each exceptional row to the template saved for its channel in
                            // this request. For example, if templates for channels 3 and 1 are
                            // saved as ids 10 and 11, a channel-3 row gets MDRTemplateId 10, while
                            // a channel-2 row or an unknown channel gets 0.
                            item.MDRTemplateId = item.ChanelId == 3 ? RetailmdrTemplateId :
                                item.ChanelId == 4 ? RetailStandmdrTemplateId :
                                item.ChanelId == 2 ? RetailCNP3Dmdrtemplateid :
                                item.ChanelId == 1 ? RetailCNPmdrTemplateId : 0;
                            BankMDRExceptionalDBHelper.SaveBankMDRExceptional(item);
                        }
                    }
                    #endregion


                    responseParameter.Success = SuccessEnum.Success;
                }
                else
                    responseParameter.Success = SuccessEnum.Failure;
            }
            else
                responseParameter.Success = SuccessEnum.Failure;
        }
    }
}
