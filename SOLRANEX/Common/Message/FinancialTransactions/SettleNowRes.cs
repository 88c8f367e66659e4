/*
 * Adds no fields, so the reply carries only what PayLinkResponseBase defines.
 */
using System.Runtime.Serialization;
using Common.Constants;
using Common.DbPropertyLayer.FinancialTransactions;
using Common.Message.CubeMessages.PayLink;

namespace Common.Message.FinancialTransactions
{
    [DataContract]
    public class SettleNowRes:PayLinkResponseBase 
    {
    }
}
