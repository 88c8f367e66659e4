/*
 * Signs portal users in and out through the Cube's User service. A posted login goes to UserLogin.
 * If the Cube answers that a one-time code is needed, the VerifyCode view is shown with the
 * password dropped and the returned user id kept, and the posted code then goes to ValidateOtp.
 * Both paths end in SignIn, which writes the sign-in cookie and redirects, but only to a local
 * return URL. Every Cube call goes through Call, which turns exceptions and unsuccessful responses
 * into page errors and returns null, so the action simply shows its view again.
 */
using System.Linq;
using System.Web.Mvc;
using Common.Message.UserMessages;
using CommunicationHelper;
using Framework.Definitions;
using Portal.ViewModels;

namespace Portal.Controllers
{
    /// <summary>
    /// Sign-in and sign-out through the Cube's User service (UserLogin, ValidateOtp when the Cube asks for a
    /// verification code, SignOut); a signed-in user gets the forms cookie of SignInCookie.
    /// </summary>
    public class AccountController : Controller
    {
        [AllowAnonymous]
        public ActionResult Login(string returnUrl)
        {
            if (User.Identity != null && User.Identity.IsAuthenticated)
            {
                // A signed-in user sent back here from a page was refused it (his role may not open it): sending him
                // back would go round in circles.
                if (!string.IsNullOrEmpty(returnUrl))
                {
                    Response.StatusCode = 403;
                    return View("Forbidden");
                }
                // This line is reached only when returnUrl is null or empty, so this redirect
                // always ends on Home/Index.
                return RedirectToLocal(returnUrl);
            }
            ViewBag.ReturnUrl = returnUrl;
            return View(new LoginViewModel());
        }

        [HttpPost]
        [AllowAnonymous]
        [ValidateAntiForgeryToken]
        public ActionResult Login(LoginViewModel model, string returnUrl)
        {
            // Clears model-binding errors so that only the messages added below, and those added
            // by Call, reach the page.
            ModelState.Clear();
            ViewBag.ReturnUrl = returnUrl;
            // The user name must contain non-space characters, but the password is only checked
            // for being empty. A password of spaces is therefore sent as typed, and only the user
            // name is trimmed.
            if (string.IsNullOrWhiteSpace(model.UserName) || string.IsNullOrEmpty(model.Password))
            {
                ModelState.AddModelError(string.Empty, "Please enter the user name and the password.");
                return View(model);
            }

            var response = Call(() => UserManagementHelper.Instance.UserLogin(new UserLoginReq
            {
                UserName = model.UserName.Trim(),
                Password = model.Password,
                RequestIp = Request.UserHostAddress
            }));
            // A null response means Call has already put the reason into ModelState.
            if (response == null)
                return View(model);
            // The password is cleared so it is not written back into the code form. The response's
            // UserId is the only identity VerifyCode later sends to ValidateOtp.
            if (response.IsOtpRequired)
            {
                model.UserId = response.UserId;
                model.Password = null;
                return View("VerifyCode", model);
            }
            // When no code is required, the user from this response is signed in. A null user
            // still fails inside SignIn.
            return SignIn(response.User, response.SessionId, returnUrl, model);
        }

        [HttpPost]
        [AllowAnonymous]
        [ValidateAntiForgeryToken]
        public ActionResult VerifyCode(LoginViewModel model, string returnUrl)
        {
            ModelState.Clear();
            ViewBag.ReturnUrl = returnUrl;
            if (string.IsNullOrWhiteSpace(model.VerificationCode))
            {
                ModelState.AddModelError(string.Empty, "Please enter the verification code.");
                return View(model);
            }

            var response = Call(() => UserManagementHelper.Instance.ValidateOtp(new ValidateOtpReq
            {
                UserId = model.UserId,
                VerificationCode = model.VerificationCode.Trim(),
                RequestIp = Request.UserHostAddress
            }));
            if (response == null)
                return View(model);
            // Passes VerifyCode as the view name so that a null user shows the code form again
            // rather than the login form.
            return SignIn(response.User, response.SessionId, returnUrl, model, "VerifyCode");
        }

        private ActionResult SignIn(Common.DbPropertyLayer.UserProfile user, string sessionId, string returnUrl, LoginViewModel model, string viewName = "Login")
        {
            // A successful response that carries no user profile is treated as a failed sign-in,
            // and no cookie is written.
            if (user == null)
            {
                ModelState.AddModelError(string.Empty, "The sign-in failed, please try again.");
                return View(viewName, model);
            }
            SignInCookie.Write(HttpContext, user, sessionId);
            return RedirectToLocal(returnUrl);
        }

        public ActionResult SignOut()
        {
            if (User.Identity != null && User.Identity.IsAuthenticated)
            {
                // The Cube ends the session named by the signed-in user's identity (PortalIdentity stamps it).
                Call(() => UserManagementHelper.Instance.SignOut(new SignOutReq()));
            }
            // The cookie and the session are cleared whatever the Cube call returned, because Call
            // catches its failures. So the portal side always ends signed out.
            SignInCookie.Clear();
            // The ?. operator is used because Session is null when session state is not enabled
            // for the request.
            Session?.Abandon();
            return RedirectToAction("Login");
        }

        public ActionResult LogOff()
        {
            // The same action under a second name, so a link to either one signs out the same way.
            return SignOut();
        }

        /// <summary>Calls the Cube; its errors (e.g. a wrong password) go to the page, a failed call too.</summary>
        private TRes Call<TRes>(System.Func<TRes> call) where TRes : Framework.Definitions.Transform.TransformResponseBase
        {
            TRes response;
            try
            {
                // Any exception, not only a network failure, is logged and shown as the service
                // being unavailable.
                response = call();
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.TraceError($"AccountController: {e}");
                ModelState.AddModelError(string.Empty, "The service is not available now, please try again later.");
                return null;
            }
            // Only SuccessEnum.Success counts as success. Any other status, or a null response,
            // falls through to error reporting.
            if (response != null && response.Success == SuccessEnum.Success)
                return response;
            // Blank error strings are dropped. If none remain, for example with a null response or
            // with Errors of "" and " ", one generic failure message is shown instead.
            var errors = response?.Errors?.Where(e => !string.IsNullOrWhiteSpace(e)).ToList();
            if (errors == null || errors.Count == 0)
                ModelState.AddModelError(string.Empty, "The sign-in failed, please try again.");
            else
                errors.ForEach(e => ModelState.AddModelError(string.Empty, e));
            return null;
        }

        private ActionResult RedirectToLocal(string returnUrl)
        {
            // Url.IsLocalUrl rejects absolute addresses to other hosts and protocol-relative ones,
            // so such a returnUrl falls back to Home/Index instead of leaving the site.
            if (!string.IsNullOrEmpty(returnUrl) && Url.IsLocalUrl(returnUrl))
                return Redirect(returnUrl);
            return RedirectToAction("Index", "Home", new { area = "" });
        }
    }
}
