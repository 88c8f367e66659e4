using System;
using System.IO;
using System.Web.Hosting;

namespace Portal.Helpers
{
    /// <summary>
    /// The background images of the printed merchant QR code (Tahweel, mVisa, or both), as data URLs for the PDF:
    /// the files Content/QRTemplates/Tahweel.png, mVisa.png and TahweelmVisa.png of the site; null when a file is missing.
    /// </summary>
    public static class StaticQRTemplates
    {
        public static string PdfTemplateImgTahweel => Load("Tahweel.png");

        public static string PdfTemplateImgmVisa => Load("mVisa.png");

        public static string PdfTemplateImgTahweelmVisa => Load("TahweelmVisa.png");

        private static string Load(string fileName)
        {
            var path = HostingEnvironment.MapPath("~/Content/QRTemplates/" + fileName)
                       ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "QRTemplates", fileName);
            return File.Exists(path) ? "data:image/png;base64," + Convert.ToBase64String(File.ReadAllBytes(path)) : null;
        }
    }
}
