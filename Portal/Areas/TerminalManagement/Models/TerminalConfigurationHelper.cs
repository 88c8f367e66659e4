/*
 * Terminal configuration helpers: one writes configuration text to disk in plain and compressed
 * form, and the other maps a MultiSelectModel to the MultiSelectListModel that a multi-select
 * control uses.
 */
using Common.DbPropertyLayer;
using Common.Message.TerminalMessages;
using Portal.Models;
using SOLRANEX.Utilities;
using System.IO;
using System.Text;
using System.Web.Mvc;

namespace Portal.Areas.TerminalManagement.Models
{
    public class TerminalConfigurationHelper
    {
        /// <summary>
        /// Encodes the text as ASCII, so characters outside ASCII are written as '?'. It creates
        /// the folder of fileBath, writes the bytes there, writes the DataUtility.Compressdata
        /// output of the same bytes to compressedBath, and returns fileBath.
        /// </summary>
        public static string SaveTerminalXMLFile(string fileBath, string compressedBath, string fileContent)
        {
            var bytes = System.Text.Encoding.ASCII.GetBytes(fileContent);


            if (bytes != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileBath));
                System.IO.File.WriteAllBytes(fileBath, bytes);
                var compressedBytes = SOLRANEX.Utilities.DataUtility.Compressdata(bytes);
                System.IO.File.WriteAllBytes(compressedBath, compressedBytes);
            }
            return fileBath;
        }

        public static MultiSelectListModel ConvertMultiSelect(MultiSelectModel model)
        {
            // The control id and placeholder come from the model: a RefrenceId of 12 gives "p_12",
            // and a Name of Merchants gives "Select Merchants...".
            var Ret = new MultiSelectListModel
            {
                ControlId = "p_" + model.RefrenceId.ToString(),
                Items = model.Items.ConvertAll(p => new SelectListItem { Text = p.DisplayName, Value = p.Value, Selected = p.Selected }),
                PlaceHolder = "Select " + model.Name + "...",
                Label = model.Label,
                Description = model.Description,
                IsMultiSelect = model.IsMultiSelect,
            };
            return Ret;
        }
    }
}
