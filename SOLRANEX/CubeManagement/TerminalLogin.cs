/*
 * Exposes the terminal login operation through a non-generic class bound to the login model and
 * response types.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.CubeMessages;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using System.Web.Handlers;

namespace SOLRANEX.CubeManagement
{
    public class TerminalLogin : TerminalLogin<TerminalLoginModel, TerminalLoginResponse>
    {
    }
}
