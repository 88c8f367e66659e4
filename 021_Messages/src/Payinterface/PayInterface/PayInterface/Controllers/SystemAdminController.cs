using Newtonsoft.Json;
using PayInterface.Models;
using System.Data.Odbc;
using System.Security.Cryptography;
using System.Web.Mvc;
using PayInterface.Communicators;
using PayInterface.Messages;
using PayInterface.Messages.Cube;
using PayInterface.Data.Models;
using PayInterface.Helpers;
using SOLRANEXSecurity.Attribute;
using SOLRANEXSecurity;

namespace PayInterface.Controllers
{
    public class SystemAdminController:BaseContoller
    {

    }
}
