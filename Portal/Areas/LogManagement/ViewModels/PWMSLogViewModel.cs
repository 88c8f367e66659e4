/*
 * Wraps only a list of CommunicationLogPwmsSearch rows, with no filters and no base class.
 */
using Common.Message.TahweelMessages;
using System.Collections.Generic;

namespace Portal.Areas.LogManagement.ViewModels
{
    public class PWMSLogViewModel
    {
       public List<CommunicationLogPwmsSearch> Logs { get; set; }
    }
}
