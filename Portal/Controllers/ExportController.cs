using System.Configuration;
using System.IO;
using System.Threading;
using System.Web.Mvc;
using Portal.Base;

namespace Portal.Controllers
{
    /// <summary>
    /// Hands the signed-in user a file the Cube exported for him (the export folder of appSettings ExportFilesPath;
    /// the Cube names each file {Report}_{UserId}_{time}.csv, or .zip for the code tags' PDFs). The Cube writes the file while the portal already has
    /// its name, so the download waits a little for it.
    /// </summary>
    public class ExportController : BaseController
    {
        [ActionName("File")]
        public ActionResult Download(string id)
        {
            var folder = ConfigurationManager.AppSettings["ExportFilesPath"];
            var name = Path.GetFileName(id ?? string.Empty);
            var parts = name.Split('_');
            if (string.IsNullOrWhiteSpace(folder) || name != id || parts.Length < 3 || (Path.GetExtension(name) != ".csv" && Path.GetExtension(name) != ".zip")
                || CurrentUser.Profile == null || parts[parts.Length - 2] != CurrentUser.Profile.UserId.ToString())
                return HttpNotFound();

            var path = Path.Combine(folder, name);
            for (var i = 0; i < 50 && !System.IO.File.Exists(path); i++)
                Thread.Sleep(200);
            if (!System.IO.File.Exists(path))
                return HttpNotFound();
            return File(path, Path.GetExtension(name) == ".zip" ? "application/zip" : "text/csv", name);
        }
    }
}
