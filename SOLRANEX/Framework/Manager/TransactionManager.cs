/*
 * Decides, per bank and transaction type, whether convenience fees and MDR are returned on
 * refunds, and computes net settlement and acquirer fees. The switches are configuration
 * parameters read for the given bank, and each type's channel and refund flag come from
 * CacheManager's cached type list. CalcNetSettlement calls both refund checks, and their answers
 * choose the formula used for a refund. GetAcquirerFees works separately from the fee row stored
 * for the bank and type.
 */
using System;
using System.Linq;
using Common.Constants;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace Framework.Manager
{
    public static class TransactionManager
    {
        #region IsEnableRefund
        /// <summary>
        /// Returns true only for text that bool.TryParse reads as true, in any case such as "True".
        /// Null, empty or other text gives false.
        /// </summary>
        private static bool IsTrue(string value)
        {
            bool result;
            return bool.TryParse(value, out result) && result;
        }
        /// <summary>
        /// Returns true only when EnableRefundWithConvFees is on and one channel rule matches.
        /// Refund on VisaMaster and ReverseRefund on VisaMasterOrAMEX share the Visa/MasterCard
        /// switch. Tahweel and mVisa match any type on their channel, and NPSRefund on VisaMaster
        /// has its own switch.
        /// </summary>
        public static bool IsEnableConvFeeRefund(int? transactionTypeId, long? bankId)
        {
            if (SysConfigurationManager.GetConfParameterValue("EnableRefundWithConvFees", bankId).ToUpper().Equals("TRUE"))
            {
                var TrxnChannel = CacheManager.Instance.TransactionTypesList.Where(x => x.TransactionTypeId == transactionTypeId).FirstOrDefault().TransactionChannel;
                if (transactionTypeId == (int)Enums.TransactionTypeEnum.Refund &&
                    TrxnChannel == (int)Enums.TransactionChannelEnum.VisaMaster &&
                    IsTrue(SysConfigurationManager.GetConfParameterValue("EnableRefundConvFeesWithVisaOrMasterCardRefund", bankId)))
                {
                    return true;
                }

                else if (transactionTypeId == (int)Enums.TransactionTypeEnum.ReverseRefund &&
                        TrxnChannel == (int)Enums.TransactionChannelEnum.VisaMasterOrAMEX &&
                        IsTrue(SysConfigurationManager.GetConfParameterValue("EnableRefundConvFeesWithVisaOrMasterCardRefund", bankId)))
                {
                    return true;
                }
                else if (TrxnChannel == (int)Enums.TransactionChannelEnum.Tahweel && IsTrue(SysConfigurationManager.GetConfParameterValue("EnableRefundConvFeesWithTahweelRefund", bankId)))
                {
                    return true;
                }
                else if (TrxnChannel == (int)Enums.TransactionChannelEnum.mVisa && IsTrue(SysConfigurationManager.GetConfParameterValue("EnableRefundConvFeesWithmVisaRefund", bankId)))
                {
                    return true;
                }
                else if (transactionTypeId == (int)Enums.TransactionTypeEnum.NPSRefund && TrxnChannel == (int)Enums.TransactionChannelEnum.VisaMaster && IsTrue(SysConfigurationManager.GetConfParameterValue("EnableRefundConvFeesWithNPSRefund", bankId)))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Follows the same pattern for MDR under ReturnMDRWithRefund. The VisaMaster test is not
        /// part of the else-if chain, so with its switch off, a VisaMaster NPSRefund can still pass
        /// the NPS switch below.
        /// </summary>
        public static bool IsEnableMDRRefund(int? transactionTypeId, long? bankId)
        {
            if (SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.ReturnMDRWithRefund, bankId).ToUpper().Equals("TRUE"))
            {
                var TrxnChannel = CacheManager.Instance.TransactionTypesList.Where(x => x.TransactionTypeId == transactionTypeId).FirstOrDefault().TransactionChannel;
                if (TrxnChannel == (int)Enums.TransactionChannelEnum.VisaMaster || TrxnChannel == (int)Enums.TransactionChannelEnum.VisaMasterOrAMEX)
                {
                    if (IsTrue(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.ReturnMDRWithVisaOrMasterCardRefund, bankId)))
                    {
                        return true;
                    }
                }
                if (TrxnChannel == (int)Enums.TransactionChannelEnum.Tahweel && IsTrue(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.ReturnMDRWithTahweelRefund, bankId)))
                {
                    return true;
                }
                else if (TrxnChannel == (int)Enums.TransactionChannelEnum.mVisa && IsTrue(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.ReturnMDRWithmVisaRefund, bankId)))
                {
                    return true;
                }
                else if (transactionTypeId == (int)Enums.TransactionTypeEnum.NPSRefund && TrxnChannel == (int)Enums.TransactionChannelEnum.VisaMaster && IsTrue(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.ReturnMDRWithNPSRefund, bankId)))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Calculations
        /// <summary>
        /// Non-refund types add the tip and convenience fee and deduct MDR and the acquirer fee.
        /// Refund types negate amount and fees, and the switches choose whether the convenience fee
        /// and MDR are included. A null operand used by the chosen formula makes the result null,
        /// through lifted decimal? arithmetic.
        /// </summary>
        public static decimal? CalcNetSettlement(int transactionTypeId, decimal amount, decimal? tipAmount, decimal? convFees, decimal? acqFees, decimal? mDRCalcValue, long bankId)
        {
            // Used only as a sign: a negative MDR on a refund is made positive, so each formula
            // below applies its own sign.
            int IsRefund = -1;
            if (CacheManager.Instance.TransactionTypesList.Where(x => x.TransactionTypeId == transactionTypeId).FirstOrDefault().IsRefund == true)
            {
                // TakeMDRWithRefund is tested before the return-MDR switch. When it is on, MDR is
                // charged inside the negated sum and IsEnableMDRRefund's answer is ignored.
                bool EnableMDR = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.TakeMDRWithRefund, bankId).ToUpper().Equals("TRUE");
                bool EnableCF = IsEnableConvFeeRefund(transactionTypeId, bankId);
                bool EnableMDRFlag = IsEnableMDRRefund(transactionTypeId, bankId);
                mDRCalcValue = (mDRCalcValue < 0 ? mDRCalcValue * (decimal)IsRefund : mDRCalcValue);
                if (EnableCF && EnableMDR)
                {
                    // On refunds, TReversal subtracts the tip and other types add it back.
                    if (transactionTypeId == (int)Enums.TransactionTypeEnum.TReversal)
                    {
                        return ((amount + convFees + acqFees + mDRCalcValue) * -1) - tipAmount;
                    }
                    else
                    {
                        return ((amount + convFees + acqFees + mDRCalcValue) * -1) + tipAmount;
                    }
                }
                else if (EnableCF == false && EnableMDR)
                {
                    if (transactionTypeId == (int)Enums.TransactionTypeEnum.TReversal)
                    {
                        return ((amount + acqFees + mDRCalcValue) * -1) - tipAmount;
                    }
                    else
                    {
                        return ((amount + acqFees + mDRCalcValue) * -1) + tipAmount;
                    }
                }
                else if (EnableCF && EnableMDRFlag)
                {
                    // Here MDR is returned as a positive amount, except on TReversal. For example,
                    // amount 100, convFees 2, acqFees 1, MDR -3 (made 3) and tip 0 give -103 + 3 =
                    // -100.
                    if (transactionTypeId != (int)Enums.TransactionTypeEnum.TReversal)
                    {
                        return ((((amount + convFees + acqFees) * -1) + (mDRCalcValue + tipAmount)));
                    }
                    else
                    {
                        return (((amount + convFees + acqFees + mDRCalcValue + tipAmount) * -1));
                    }
                }
                else if (EnableCF && EnableMDRFlag == false)
                {
                    if (transactionTypeId == (int)Enums.TransactionTypeEnum.TReversal)
                    {
                        return ((((amount + convFees) + acqFees) + tipAmount) * -1);
                    }
                    else
                    {
                        return ((((amount + convFees) + acqFees) * -1) + tipAmount);
                    }

                }
                else if (EnableCF == false && EnableMDRFlag)
                {
                    if (transactionTypeId != (int)Enums.TransactionTypeEnum.TReversal)
                    {
                        return (((amount + acqFees) * -1) + (mDRCalcValue + tipAmount));
                    }
                    else
                    {
                        return (((amount + tipAmount + acqFees + mDRCalcValue) * -1));
                    }
                }
                else
                {
                    if (transactionTypeId != (int)Enums.TransactionTypeEnum.TReversal)
                    {
                        return ((amount + acqFees) * -1) + tipAmount;
                    }
                    else
                    {
                        return (((amount + tipAmount + acqFees) * -1));
                    }
                }
            }
            else
            {
                // Example: amount 100, tip 5, convFees 2, MDR 3 and acqFees 1 give 107 - 4 = 103.
                // A TReversal negates the whole sum, fees included, giving -111.
                if (transactionTypeId != (int)Enums.TransactionTypeEnum.TReversal)
                {
                    return ((amount + tipAmount + convFees) - (mDRCalcValue + acqFees));
                }
                else
                {
                    return (((amount + tipAmount + convFees + mDRCalcValue) + acqFees) * -1);
                }
            }
        }


        /// <summary>
        /// Adds a flat fee to a percentage of the amount, both taken from the bank's Acquirer fee
        /// row for the type. With no row, both parts stay 0. The sum is passed with decimalFraction
        /// to AmountConverter.ConvertToPiaster.
        /// </summary>
        public static decimal? GetAcquirerFees(decimal trxnAmount, long bankId, int transactionType, int decimalFraction)
        {
            decimal? acqFees = 0;
            decimal? prcntAcqFees = 0;

            var objFees = FeesDBHelper.GetFeesByBankIdTransactionType(bankId, (int)Enums.AcquisitionProcessorEnum.Acquirer, transactionType, false);
            if (objFees != null)
            {
                // A flat fee of zero or less counts as none.
                if (objFees.FlatFee > 0)
                {
                    acqFees = objFees.FlatFee;
                }
                if (objFees.Percentage > 0)
                {
                    prcntAcqFees = ((trxnAmount / ((decimal)Math.Pow(10, decimalFraction))) * ((objFees.Percentage) * (decimal).01));
                }
                // trxnAmount is divided by 10^decimalFraction, then multiplied by the whole-number
                // percent times .01. The result is clamped to PercentMin or PercentMax when those
                // are positive, and only one bound applies. Example: 150000 with two decimals and
                // 1.5% gives 22.5, capped at a PercentMax of 20; a FlatFee of 2 then gives 22.
                if (objFees.Percentage > 0)
                {
                    prcntAcqFees = ((trxnAmount / ((decimal)Math.Pow(10, decimalFraction))) * ((objFees.Percentage) * (decimal).01));
                    if (objFees.PercentMin > 0 && prcntAcqFees < objFees.PercentMin)
                    {
                        prcntAcqFees = objFees.PercentMin;
                    }
                    else if (objFees.PercentMax > 0 && prcntAcqFees > objFees.PercentMax)
                    {
                        prcntAcqFees = objFees.PercentMax;
                    }
                }
            }
            return AmountConverter.ConvertToPiaster((acqFees + prcntAcqFees), decimalFraction);
        }

        #endregion Calculation
    }
}
