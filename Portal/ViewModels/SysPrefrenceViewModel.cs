/*
 * Wraps a single SystemPrefrence record in the Prefrence property.
 */
using Common.DbPropertyLayer;
using System.Web;

namespace Portal.ViewModels
{
    public class SysPrefrenceViewModel
    {
        public SystemPrefrence Prefrence { get; set; }        
    }
}
