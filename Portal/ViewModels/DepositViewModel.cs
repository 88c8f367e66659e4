/*
 * Holds sender and receiver mobile numbers and an amount that stays null when none is given.
 */
using System.ComponentModel.DataAnnotations;

namespace Portal.ViewModels
{
    public class DepositViewModel
    {
        public string SenderMobileNumber { get; set; }
        public string ReceiverMobileNumber { get; set; }
        public decimal? Amount { get; set; }

    }
}
