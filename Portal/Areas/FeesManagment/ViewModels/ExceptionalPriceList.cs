/*
 * Wraps ExceptionalPrice entries in ExPrices so they bind as one model.
 */
using System.Collections.Generic;

namespace Portal.Areas.FeesManagment.ViewModels
{
    public class ExceptionalPriceList
    {
        public List<ExceptionalPrice> ExPrices { get; set; }
    }
}
