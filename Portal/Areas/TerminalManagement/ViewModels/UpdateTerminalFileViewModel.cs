/*
 * Carries a terminal file's content and ids for editing, with option lists for file category and
 * input string type.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Portal.Models;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class UpdateTerminalFileViewModel
    {
        /// <summary>
        /// AllowHtml makes MVC request validation skip this property, so content with markup-like
        /// text can be posted without being rejected.
        /// </summary>
        [AllowHtml]
        public string FileContent { get; set; }
        public int StringType { get; set; }
        public int ConfigId { get; set; }
        public int NodeId { get; set; }
        public int TemplateId { get; set; }
        public TerminalFile File { get; set; }
        public List<SelectListItem> FileCategories { get; set; }
        public List<SelectListItem> InputStringTypes { get; set; }
    }
}
