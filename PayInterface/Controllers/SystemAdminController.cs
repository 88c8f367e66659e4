/*
 * Declares a controller deriving from BaseContoller that adds no members, so it has only what the
 * base class provides.
 */
using Newtonsoft.Json;
using PayInterface.Models;
using System.Data.Odbc;
using System.Security.Cryptography;
using System.Web.Mvc;
using PayInterface.Communicators;
using PayInterface.Messages;
using PayInterface.Messages.Cube;
using PayInterface.Helpers;

namespace PayInterface.Controllers
{
    public class SystemAdminController:BaseContoller
    {

    }
}
