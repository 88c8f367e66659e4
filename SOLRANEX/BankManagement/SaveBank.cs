/*
 * Binds the generic SaveBank operation to SaveBankReq and SaveBankRes as a closed, directly usable
 * type.
 */
using Common.Constants;
using Common.Message.BankMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using SOLRANEX.DBHelper;

namespace SOLRANEX.BankManagement
{
    public class SaveBank : SaveBank<SaveBankReq, SaveBankRes>
    {
    }
}
