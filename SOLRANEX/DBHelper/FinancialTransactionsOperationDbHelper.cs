using Common.Constants;
using Common.DbPropertyLayer.FinancialTransactions.Operation;
using Common.Message.FinancialTransactions.Operation;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// Reads transaction data for the operations side. Queries are scoped by BankId rather than
    /// merchant, and the listings also filter by merchant name and mobile number.
    /// </summary>
    public class FinancialTransactionsOperationDbHelper
    {
        /// <summary>
        /// Calculation of Net Collect, Refunds and Commission
        /// </summary>
        /// <param name="model">Parameters for calculating totals</param>
        /// <returns>Certain totals</returns>
        public static CalculateTotals GetCalculateTotals(CalculateTotals_Model model)
        {
            // Totals use only the bank and the date range. None of the listing filters are sent.
            DynamicParameters param = new DynamicParameters();
            param.Add("@BankId", model.BankId);
            param.Add("@DateFrom", model.DateFrom);
            param.Add("@DateTo", model.DateTo);
            return DataAccessDapper.SelectSingleObject<CalculateTotals>(true, Procedures.solranex_FinancialTransactions_Operation_CalculateTotals.ToString(), param);
        }

        /// <summary>
        /// Get and Filter merchant transactions
        /// </summary>
        /// <param name="model">Input Filter Parameters</param>
        /// <param name="MomoPayTransferAfterDeliveryDays">The number of days that MomoPay reserves after the delivery of the goods, if the consumer has not can refund the transaction then the MomoPay will transfer the amount of the seller to the Bank.</param>
        /// <param name="DecimalPower">The number of digits to the right of the decimal point in a number</param>
        /// <returns>Paginate merchant transactions</returns>
        public static PaginatedResult<OrderTransactionsDTO> GetOrderTransactions(CalculateTotals_Model model, int MomoPayTransferAfterDeliveryDays, int DecimalPower)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@OrderId", model.OrderId);
            param.Add("@MerchantName", model.MerchantName);
            param.Add("@MerchantMobileNumber", model.MerchantMobileNumber);
            param.Add("@TransactionType", model.TransactionType);
            param.Add("@Platform", model.Platform);
            param.Add("@DateFrom", model.DateFrom);
            param.Add("@DateTo", model.DateTo);
            param.Add("@BankId", model.BankId);
            param.Add("@PageSize", model.PageSize);
            // Paging counts from 1, as in the merchant listing. Page 2 with a PageSize of 50 skips
            // 50 rows.
            param.Add("@OffsetRows", (model.PageNumber - 1) * model.PageSize);
            var data = DataAccessDapper.PaginatedList<OrderTransactions>(Procedures.solranex_FinancialTransactions_Operation_OrderTransactions.ToString(), param);
            // The delivery-day count and the scale factor both pass through to the mapper. Total
            // and HasNext are copied unchanged.
            return new PaginatedResult<OrderTransactionsDTO> { Records = OrderTransactionsExtension(data.Records, MomoPayTransferAfterDeliveryDays, DecimalPower), Total = data.Total, HasNext = data.HasNext };
        }

        /// <summary>
        /// Get and Filter merchant transactions to export in csv format
        /// </summary>
        /// <param name="model">Input Filter Parameters</param>
        /// <param name="MomoPayTransferAfterDeliveryDays">The number of days that MomoPay reserves after the delivery of the goods, if the consumer has not can refund the transaction then the MomoPay will transfer the amount of the seller to the Bank.</param>
        /// <param name="DecimalPower">The number of digits to the right of the decimal point in a number</param>
        /// <returns>Filtered merchant transactions</returns>
        public static List<OrderTransactionsDTO> ExportToCSV(ExportToCSV_Model model, int MomoPayTransferAfterDeliveryDays, int DecimalPower)
        {
            // The export sends no paging parameters and returns every matching row. Its parameter
            // set differs from the listing's, so keep each set in step with its own procedure,
            // because Dapper binds parameters by name.
            DynamicParameters param = new DynamicParameters();
            param.Add("@BankId", model.BankId);
            param.Add("@DateFrom", model.DateFrom);
            param.Add("@DateTo", model.DateTo);
            param.Add("@MerchantName", model.MerchantName);
            param.Add("@MerchantMobileNumber", model.MerchantMobileNumber);
            param.Add("@TransactionType", model.TransactionType);
            param.Add("@Platform", model.Platform);
            var data = DataAccessDapper.SelectList<OrderTransactions>(true, Procedures.solranex_FinancialTransactions_Operation_CSV.ToString(), param);
            return OrderTransactionsExtension(data, MomoPayTransferAfterDeliveryDays, DecimalPower);
        }

        /// <summary>
        /// DecimalFraction receives the DecimalPower value from both callers and is used as a
        /// divisor.
        /// </summary>
        private static List<OrderTransactionsDTO> OrderTransactionsExtension(List<OrderTransactions> _OrderTransactions, int MomoPayTransferAfterDeliveryDays, int DecimalFraction)
        {
            List<OrderTransactionsDTO> data = new List<OrderTransactionsDTO>();

            foreach (OrderTransactions _OrderTrans in _OrderTransactions)
            {
                // The amount is divided by DecimalFraction, so 1000 turns a stored 5000 into 5,
                // and zero throws DivideByZeroException. ScheduledDateTime is TransferDateTime
                // plus MomoPayTransferAfterDeliveryDays, formatted with ToLongDateString in the
                // current thread culture. With 7 days, a transfer on a Monday is scheduled for the
                // following Monday. A TransferDateTime equal to DateTime.MinValue is treated as
                // unset and gives an empty string.
                OrderTransactionsDTO _OrderTransactionsDTO = new OrderTransactionsDTO
                {
                    OrderID = _OrderTrans.OrderID,                                                                                          //  OrderID
                    TransactionDate = _OrderTrans.TransactionDate,                                                                          //  TransactionDate
                    TransactionNumber = _OrderTrans.TransactionNumber,                                                                      //  TransactionNumber
                    TransactionAmount = _OrderTrans.TransactionAmount / (decimal)DecimalFraction,                                           //  TransactionAmount
                    TransactionCurrency = _OrderTrans.TransactionCurrency,                                                                  //  TransactionCurrency
                    PaymentMethod = _OrderTrans.PaymentMethod,                                                                              //  PaymentMethod
                    TransactionType = _OrderTrans.TransactionType,                                                                          //  TransactionType
                    ConsumerMobileNumber = _OrderTrans.ConsumerMobileNumber,                                                                //  ConsumerMobileNumber
                    MerchantMobileNumber = _OrderTrans.MerchantMobileNumber,                                                                //  MerchantMobileNumber
                    MerchantName = _OrderTrans.MerchantName,                                                                                //  MerchantName
                    TransactionStatus = _OrderTrans.TransactionStatus,                                                                      //  TransactionStatus
                    ScheduledDateTime = (_OrderTrans.TransferDateTime != DateTime.MinValue) ? _OrderTrans.TransferDateTime.AddDays(MomoPayTransferAfterDeliveryDays).ToLongDateString() : string.Empty      //  ScheduledDateTime
                };

                data.Add(_OrderTransactionsDTO);
            }
            return data;
        }

        /// <summary>
        /// Retrieve Legs Information by passing a Transaction Key
        /// </summary>
        /// <param name="TransactionId">Transaction Key</param>
        /// <returns>Legs Information</returns>
        public static Legs GetLegs(long TransactionId)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@TransactionId", TransactionId);
            return DataAccessDapper.SelectSingleObject<Legs>(true, Procedures.solranex_FinancialTransactions_Operation_GetLegs.ToString(), param);
        }

        /// <summary>
        /// Retrieve RequestAndResponce Information by passing a Transaction Key
        /// </summary>
        /// <param name="TransactionId">Transaction Key</param>
        /// <returns>RequestAndResponce Information</returns>
        public static List<RequestAndResponce> GetRequestAndResponce(long TransactionId)
        {
            // Request and response records are read as a list, while the legs of a transaction are
            // read as a single object.
            DynamicParameters param = new DynamicParameters();
            param.Add("@TransactionId", TransactionId);
            return DataAccessDapper.SelectList<RequestAndResponce>(true, Procedures.solranex_FinancialTransactions_Operation_GetRequestAndResponce.ToString(), param);
        }

        /// <summary>
        /// Retrieve transaction information from MomoPayTransferAfterDeliveryStatus by passing a Transaction Key
        /// </summary>
        /// <param name="TransactionId">Transaction Key</param>
        /// <returns>Retrieve transaction information from MomoPayTransferAfterDeliveryStatus</returns>
        public static Common.DbPropertyLayer.MomoPayTransferAfterDeliveryStatus GetMomoPayTransferAfterDeliveryStatusByTransactionId(long TransactionId)
        {
            // The type is written with its full namespace, Common.DbPropertyLayer, because this
            // file does not import that namespace.
            DynamicParameters param = new DynamicParameters();
            param.Add("@TransactionId", TransactionId);
            return DataAccessDapper.SelectSingleObject<Common.DbPropertyLayer.MomoPayTransferAfterDeliveryStatus>(true, Procedures.solranex_GetMomoPayTransferAfterDeliveryStatusByTransactionId.ToString(), param);
        }

    }
}
