/*
 * Wraps FeesEquation items in Fees so they bind as one model.
 */
using System.Collections.Generic;

namespace Portal.Areas.FeesManagment.ViewModels
{
    public class FeesEquationList
    {
        public List<FeesEquation>  Fees { get; set; }
    }
}
