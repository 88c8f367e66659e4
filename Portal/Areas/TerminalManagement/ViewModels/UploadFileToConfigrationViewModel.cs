/*
 * Form data for uploading a file to a terminal configuration: category, configuration, node and
 * template ids, a hex flag, and the file category options.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class UploadFileToConfigrationViewModel
    {
        public int TerminalFileCategoryId { get; set; }
        public int ConfigId { get; set; }
        public int NodeId { get; set; }
        public int TemplateId { get; set; }
        public bool IsHex { get; set; }
        public List<SelectListItem> FileCategories { get; set; }
    }
}
