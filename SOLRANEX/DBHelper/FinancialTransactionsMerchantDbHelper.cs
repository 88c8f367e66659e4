/*
 * Reads a merchant's financial data through stored procedures and passes its filters to
 * DataAccessDapper as Dapper parameters. GetCalculateTotals returns one totals row for a merchant
 * and date range. GetOrderTransactions returns one page of filtered transactions, and ExportToCSV
 * returns every matching row with no paging. Both list paths send their rows through
 * OrderTransactionsExtension, which copies each row into a DTO and rescales its amount. The class
 * keeps no state between calls, so they can be made in any order.
 */
using Common.Constants;
using Common.DbPropertyLayer.FinancialTransactions.Merchant;
using Common.Message.FinancialTransactions.Merchant;
using Dapper;
using SOLRANEX.Data;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// Each method builds its own DynamicParameters, so calls share nothing.
    /// </summary>
    public class FinancialTransactionsMerchantDbHelper
    {
        /// <summary>
        /// Calculation of Net Collect, Refunds and Commission
        /// </summary>
        /// <param name="model">Parameters for calculating totals</param>
        /// <returns>Certain totals</returns>
        public static CalculateTotals GetCalculateTotals(CalculateTotals_Model model)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@MerchantRefId", model.MerchantRefId);
            param.Add("@DateFrom", model.DateFrom);
            param.Add("@DateTo", model.DateTo);
            // The procedure name comes from the ToString of a Procedures member, so renaming that
            // member changes which procedure is called.
            return DataAccessDapper.SelectSingleObject<CalculateTotals>(true, Procedures.solranex_FinancialTransactions_Merchant_CalculateTotals.ToString(), param);
        }

        /// <summary>
        /// Get and Filter merchant transactions
        /// </summary>
        /// <param name="model">Input Filter Parameters</param>
        /// <param name="DecimalPower">The number of digits to the right of the decimal point in a number</param>
        /// <returns>Paginate merchant transactions</returns>
        public static PaginatedResult<OrderTransactionsDTO> GetOrderTransactions(CalculateTotals_Model model, int DecimalPower)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@OrderId", model.OrderId);
            param.Add("@TransactionType", model.TransactionType);
            param.Add("@Platform", model.Platform);
            param.Add("@TransactionStatus", model.TransactionStatus);
            param.Add("@DateFrom", model.DateFrom);
            param.Add("@DateTo", model.DateTo);
            param.Add("@MerchantRefId", model.MerchantRefId);
            param.Add("@PageSize", model.PageSize);
            // PageNumber is 1-based. Page 3 with PageSize 20 gives OffsetRows 40, which asks for
            // rows 41 to 60, and page 1 gives an offset of 0.
            param.Add("@OffsetRows", (model.PageNumber - 1) * model.PageSize);
            var data = DataAccessDapper.PaginatedList<OrderTransactions>(Procedures.solranex_FinancialTransactions_Merchant_OrderTransactions.ToString(), param);
            // Only Records is converted. Total and HasNext are copied unchanged from the paged
            // query.
            return new PaginatedResult<OrderTransactionsDTO> { Records = OrderTransactionsExtension(data.Records, DecimalPower), Total = data.Total, HasNext = data.HasNext };
        }

        /// <summary>
        /// Get and Filter merchant transactions to export in CSV format
        /// </summary>
        /// <param name="model">Input Filter Parameters</param>
        /// <param name="DecimalPower">The number of digits to the right of the decimal point in a number</param>
        /// <returns>Filtered merchant transactions</returns>
        public static List<OrderTransactionsDTO> ExportToCSV(ExportToCSV_Model model, int DecimalPower)
        {
            // Uses the same filters as GetOrderTransactions but leaves out PageSize and
            // OffsetRows, so the whole filtered set is read in one call.
            DynamicParameters param = new DynamicParameters();
            param.Add("@OrderId", model.OrderId);
            param.Add("@TransactionType", model.TransactionType);
            param.Add("@Platform", model.Platform);
            param.Add("@TransactionStatus", model.TransactionStatus);
            param.Add("@DateFrom", model.DateFrom);
            param.Add("@DateTo", model.DateTo);
            param.Add("@MerchantRefId", model.MerchantRefId);
            var data = DataAccessDapper.SelectList<OrderTransactions>(true, Procedures.solranex_FinancialTransactions_Merchant_CSV.ToString(), param);
            return OrderTransactionsExtension(data, DecimalPower);
        }

        /// <summary>
        /// Builds a new list with one DTO per row, in input order. An empty input gives an empty
        /// list.
        /// </summary>
        private static List<OrderTransactionsDTO> OrderTransactionsExtension(List<OrderTransactions> _OrderTransactions, int DecimalPower)
        {
            List<OrderTransactionsDTO> data = new List<OrderTransactionsDTO>();

            foreach (OrderTransactions _OrderTrans in _OrderTransactions)
            {
                // TransactionAmount is divided by DecimalPower as given, so the argument acts as
                // the divisor. A stored 12345 with DecimalPower 100 becomes 123.45, and a
                // DecimalPower of 0 throws DivideByZeroException.
                OrderTransactionsDTO _OrderTransactionsDTO = new OrderTransactionsDTO
                {
                    OrderID = _OrderTrans.OrderID,                                                          //  OrderID
                    TransactionDate = _OrderTrans.TransactionDate,                                          //  TransactionDate
                    TransactionStatus = _OrderTrans.TransactionStatus,                                      //  TransactionStatus
                    TransactionNumber = _OrderTrans.TransactionNumber,                                      //  TransactionNumber
                    TransactionCurrency = _OrderTrans.TransactionCurrency,                                  //  TransactionCurrency
                    PaymentMethod = _OrderTrans.PaymentMethod,                                              //  PaymentMethod
                    ConsumerMobileNumber = _OrderTrans.ConsumerMobileNumber,                                //  ConsumerMobileNumber
                    TransactionType = _OrderTrans.TransactionType,                                          //  TransactionType
                    TransactionAmount = _OrderTrans.TransactionAmount / (decimal)DecimalPower               //  TransactionAmount
                };

                data.Add(_OrderTransactionsDTO);
            }

            return data;
        }
    }
}
