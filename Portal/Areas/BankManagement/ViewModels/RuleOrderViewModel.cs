/*
 * Ordering models: a rule order keyed by channel and terminal type, and a host order keyed by
 * bank, each pairing a string field with a typed list.
 */
using Common.DbPropertyLayer;
using System.Collections.Generic;

namespace Portal.Areas.BankManagement.ViewModels
{
    public class RuleOrderViewModel
    {
        public int ChanelId { get; set; }
        public int TerminalTypeId { get; set; }
        public string RuleOrders { get; set; }
        public List<RuleOrder> RuleOrderList { get; set; }
    }
    public class RuleOrder
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }


    public class HostOrderViewModel
    {
        public long BankId { get; set; }
        public string BankName { get; set; }
        /// <summary>
        /// A single string, unlike OrderHostsList, so any per-host data in it must be parsed out.
        /// </summary>
        public string OrderHosts {get; set;}
        public List<OrderHost> OrderHostsList { get; set; }

        public List<OrderHost> AllGetWay { get; set; }
    }
    public class OrderHost
    {
        public string Name { get; set; }
        public int ID { get; set; }

        /// <summary>
        /// Nullable, so an unset selection binds as null rather than false.
        /// </summary>
        public bool? IsSelected { get; set; }
    }

}
