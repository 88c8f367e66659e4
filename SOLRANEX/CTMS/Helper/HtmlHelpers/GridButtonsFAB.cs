/*
 * Builds the floating action button block for grid pages as one HTML string: a container of
 * optional icon links followed by a fixed Options toggle. Each optional button is either a fixed
 * anchor or an empty string, so a button that is turned off leaves no markup. Buttons are told
 * apart by class names such as reloadList, export, exportUrl, exportPDFUrl and exportmdr. The
 * caller's AddNewButton string is inserted verbatim, for example the markup returned by
 * ActionLinkFAB.
 */
namespace CTMS.Helper.HtmlHelpers
{
    using System.Web;
    using System.Web.Mvc;

    public static class GridButtonsFAB
    {
        public static HtmlString GridButtons(this HtmlHelper htmlHelper, string AddNewButton, bool HasExport, bool HasReload, bool WithExportAsync = false, bool allowPDFExport = false)
        {                        
            var reload = HasReload ? "<a class='fab-buttons center-v-h reloadList' href='#' tooltip='Reload'><span class='fa fa-refresh'></span></a>" : "";            
            // Export uses the exportUrl class when WithExportAsync is set and the export class
            // otherwise; HasExport false gives no export button.
            var export = (HasExport ? (WithExportAsync ? "<a class='fab-buttons center-v-h exportUrl' href='#' tooltip='Export'><span class='fa fa-download'></span></a>"
                                        : "<a class='fab-buttons center-v-h export' href='#' tooltip='Export'><span class='fa fa-download'></span></a>") : "");
            // The PDF button appears only when all three flags are true; the non-short-circuit &
            // gives the same result as && here.
            var exportToPDF = HasExport & WithExportAsync & allowPDFExport ? "<a class='fab-buttons center-v-h exportPDFUrl' href='#' tooltip='Export PDF'><span class='fa fa-download'></span></a>" : "";
            // The format indexes place the buttons in order reload, PDF export, export, add-new,
            // then Options. With HasReload only and an empty AddNewButton, for example, just
            // reload and Options remain.
            return new HtmlString(string.Format(@"<div class='fab-container'>
                                                    {3}
                                                    {2}
                                                    {1}
                                                    {0}
                                                    <a class='fab-buttons' href='#' tooltip='Options'><span><span class='rotate'></span></span></a>
                                                </div>
                                ", AddNewButton, export, exportToPDF, reload));
        }

        public static HtmlString GridMerchantButtons(this HtmlHelper htmlHelper, string AddNewButton, bool HasExport, bool HasExportMDR, bool HasExportExceptional, bool HasReload)
        {          
            // Same layout as GridButtons, except the reload button is grey, export always uses the
            // exportUrl class, and the MDR export takes the second slot.
            var reload = HasReload ? "<a class='fab-buttons center-v-h reloadList' style='background-color:#c0c0c0;' href='#' tooltip='Reload'><span class='fa fa-refresh'></span></a>" : "";
            var export = HasExport ? "<a class='fab-buttons center-v-h exportUrl' href='#' tooltip='Export'><span class='fa fa-download'></span></a>" : "";
            var exportMDR = HasExportMDR ? "<a class='fab-buttons center-v-h exportmdr' href='#' tooltip='Export MDR'><span class='fa fa-download'></span></a>" : "";
            return new HtmlString(string.Format(@"<div class='fab-container'>
                                                    {3}
                                                    {2}
                                                    {1}
                                                    {0}
                                                    <a class='fab-buttons' href='#' tooltip='Options'><span><span class='rotate'></span></span></a>
                                                </div>
                                ", AddNewButton, export, exportMDR, reload));            
        }
        
    }
}
