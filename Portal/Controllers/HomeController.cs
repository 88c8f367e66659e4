/*
 * Sends each signed-in user to a start page picked from their user type, keeps the server session
 * alive, returns files named by an encrypted path, and checks e-mail strings against a pattern.
 * Index builds a SystemUserModel from the current principal for each comparison and falls back to
 * the default view when no type matches. DownloadDocument decrypts the request value, maps it to a
 * physical path, and uses IsWithinFolder to decide whether the file is returned.
 */
using System;
using System.Web.Mvc;
using CommunicationHelper;
using Common.Constants;
using Common.Message.UserMessages;
using Portal.Base;
using SOLRANEX.Security;
using System.Web;
using System.Linq;
using System.Text.RegularExpressions;
using System.Dynamic;
using Portal.Models;

namespace Portal.Controllers
{
    public class HomeController : BaseController
    {
        public ActionResult Index()
        {
            // Users who are not signed in, or whose identity has no name, go to the login page.
            // Signed-in users are checked against user types in order, and the first match picks
            // the redirect.
            if (User.Identity != null && User.Identity.IsAuthenticated && User.Identity.Name != null)
            {
                // Each comparison builds a new SystemUserModel from User. Several types share the
                // Merchant Index target, while admin, approval, audit and user-management types go
                // to their own areas.
                if ((new SystemUserModel(User).UserType == SystemUserType.BankUser) || (new SystemUserModel(User).UserType == SystemUserType.BankTeller)
                    || (new SystemUserModel(User).UserType == SystemUserType.BankFinancialManager))
                {
                    return RedirectToAction("Index", "Merchant");
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.RalterixBank)
                {
                    return RedirectToAction("Index", "Merchant");
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.RalterixAdmin)
                {
                    return RedirectToAction("Index", "Admin");
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.BankAdmin)
                {
                    return RedirectToAction("Index", "Merchants", new { area = "MerchantManagement" });
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.Cashier)
                {
                    return RedirectToAction("Index", "Merchant");
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.BranchManager)
                {
                    return RedirectToAction("Index", "Merchant");
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.BankUsersAdmin)
                {
                    return RedirectToAction("Index", "Merchant");
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.BankMerchantsAdmin)
                {
                    return RedirectToAction("Index", "Merchant");
                }
                else if ((new SystemUserModel(User).UserType == SystemUserType.RALTERIXMaker) || (new SystemUserModel(User).UserType == SystemUserType.RALTERIXMaker2))
                {
                    return RedirectToAction("Index", "ApprovalPipeline", new { area = "ApprovalPipelineManagement" });
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.BankReporting)
                {
                    return RedirectToAction("Index", "Transactions");
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.Auditor)
                {
                    return RedirectToAction("AuditLog", "Audit", new { area = "LogManagement" });
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.MerchantManager)
                {
                    return RedirectToAction("Index", "Transactions");
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.MerchantUser)
                {
                    return RedirectToAction("Index", "Transactions");
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.BankFinancialUser)
                {
                    return RedirectToAction("Index", "Merchant");
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.RALTERIXMerchantlsAdmin)
                {
                    return RedirectToAction("Index", "Merchants", new { area = "MerchantManagement" });
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.RALTERIXUsersAdmin)
                {
                    return RedirectToAction("ViewUsers", "User", new { area = "UserManagement" });
                }
                else if (new SystemUserModel(User).UserType == SystemUserType.ReconChecker)
                {
                    return RedirectToAction("Index", "ApprovalBatch", new { area = "ApprovalPipelineManagement" });
                }
            }
            else
            {
                return RedirectToAction("Login", "Account");
            }

            // Reached only by a signed-in user whose type matches none of the branches above.
            return View();
        }

        public ActionResult SessionkeepAlive()
        {
            // SecureExecute runs the keep-alive call through UserManagementHelper. Its result is
            // not used, and the action returns null, so it is called only for this side effect.
            SecureExecute(UserManagementHelper.Instance.SessionKeepAlive, new SessionKeepAliveReq());
            return null;
        }

        /// <summary>
        /// Get the file from server, Encrypt and Decrypt the URL
        /// </summary>
        /// <param name="urlData"></param>
        /// <returns></returns>
        public FileResult DownloadDocument(string urlData)
        {
            if (!string.IsNullOrWhiteSpace(urlData))
            {
                // Any exception from decrypting, mapping or reading the path is caught here, and
                // the method then falls through to the null return below.
                try
                {
                    //Decrypt the URL
                    var localUrl = RC5DataEncryption.DecryptData(urlData);

                    //Get the file name
                    var filename = localUrl.Substring(localUrl.LastIndexOf("/") + 1);
                    
                    //Get the mime type
                    var mimeType = "data:" + System.Web.MimeMapping.GetMimeMapping(localUrl);

                    //Resolve the file and keep it inside the application folder
                    var physicalPath = Server.MapPath(Url.Content(localUrl));
                    // Url.Content turns an app-relative value such as ~/docs/a.pdf into a path
                    // before MapPath resolves it. Paths that resolve outside the application root
                    // give null instead of a file.
                    if (!IsWithinFolder(physicalPath, Server.MapPath("~/")))
                    {
                        return null;
                    }

                    // The download name is the text after the last slash, so ~/docs/report.pdf
                    // gives report.pdf. The content type is "data:" followed by the MIME mapping
                    // of the path.
                    return File(physicalPath, mimeType, filename);
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// GetFullPath normalises both paths first, so segments such as .. are collapsed before the
        /// prefix test.
        /// </summary>
        private static bool IsWithinFolder(string path, string folder)
        {
            var fullPath = System.IO.Path.GetFullPath(path);
            var fullFolder = System.IO.Path.GetFullPath(folder);
            // The trailing separator stops a sibling folder with the same prefix from passing.
            // With folder C:\app, the path C:\app2\f.txt starts with C:\app but not with C:\app\.
            if (!fullFolder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                fullFolder += System.IO.Path.DirectorySeparatorChar;
            }
            // The prefix test ignores case.
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Answers a POST with a JSON true or false rather than an error status.
        /// </summary>
        [HttpPost]
        public JsonResult IsEmailValid(string Email)
        {
            // The local part is one or more runs of word characters and the listed symbols, joined
            // by single dots. The domain is either dotted labels ending in two to four letters or
            // four dot-separated groups of one to three digits. \z anchors at the true end, so a
            // trailing newline fails the match.
            string MatchEmailPattern = @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))\z";
            if (Regex.IsMatch(Email, MatchEmailPattern))
                return Json(true);
            else
                return Json(false);
        }
    }
}
