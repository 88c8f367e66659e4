using System.Web.Mvc;

namespace Portal.Controllers
{
    /// <summary>The error page the portal shows for failures outside the controllers (customErrors defaultRedirect).</summary>
    [AllowAnonymous]
    public class ErrorController : Controller
    {
        public ActionResult Index()
        {
            return View("Error");
        }
    }
}
