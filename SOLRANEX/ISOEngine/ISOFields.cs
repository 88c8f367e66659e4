namespace SOLRANEX.ISOEngine
{
    /// <summary>
    /// ISO 8583 data elements by number. The adapters of the different hosts name the same element
    /// in their own words; every name below is an alias of the element number it stands for.
    /// </summary>
    public enum ISOFields
    {
        // 2 Primary account number
        PAN = 2,
        /// <summary>
        /// Aliases share one value, so ToString or Enum.GetName on element 2 may give any of these
        /// names; compare by value, never by name. There is no 0 member, so default(ISOFields) is
        /// no element.
        /// </summary>
        PANField = PAN,
        PrimaryAccountNumber = PAN,
        Field_002_PAN = PAN,
        /// <summary>
        /// Every IdN alias is element N.
        /// </summary>
        Id2 = PAN,

        // 3 Processing code
        ProcessingCode = 3,
        PROCESSING_CODE = ProcessingCode,
        Field_003_ProcessingCode = ProcessingCode,
        Id3 = ProcessingCode,

        // 4 Amount, transaction
        AmountTransaction = 4,
        AmountTrxn = AmountTransaction,
        AMOUNT_TRXN = AmountTransaction,
        TrxnAmount = AmountTransaction,
        Field_004_Amount = AmountTransaction,
        Id4 = AmountTransaction,

        // 5 Amount, settlement (1993: amount, reconciliation)
        AmountSettlement = 5,
        AMOUNT_SETTLEMENT = AmountSettlement,
        /// <summary>
        /// The 1993 name of element 5.
        /// </summary>
        AmountReconciliation = AmountSettlement,

        // 6 Amount, cardholder billing
        AmountCardHolderBilling = 6,
        AmountTxnFee = AmountCardHolderBilling,

        // 7 Transmission date and time (MMddHHmmss)
        TransmissionDatentime = 7,
        DateTime = TransmissionDatentime,
        SystemDateTimeGmt = TransmissionDatentime,
        Field_007_Date_Time = TransmissionDatentime,
        /// <summary>
        /// DateTimeTrxLocalShort is element 7, not element 12 like the other local-time names.
        /// </summary>
        DateTimeTrxLocalShort = TransmissionDatentime,

        // 11 Systems trace audit number
        STAN = 11,
        SystemTraceAuditNumber = STAN,
        SystemTraceNr = STAN,
        SermsSTAN = STAN,
        Field_011_Trace_Audit_Number = STAN,
        Id11 = STAN,

        // 12 Time, local transaction (1993: date and time, local transaction)
        TimeLocalTransaction = 12,
        /// <summary>
        /// Element 12 is the local time in 1987 layouts and the local date and time in 1993 ones;
        /// the number goes on the wire, and its meaning follows the layout.
        /// </summary>
        TimeLocalTrxn = TimeLocalTransaction,
        DateTimeLocalTrxn = TimeLocalTransaction,
        DATE_TIME_TRXN_LOCAL = TimeLocalTransaction,
        LocalTxnTime = TimeLocalTransaction,
        LocalTransactionTime = TimeLocalTransaction,
        LocalDateTimeTransaction = TimeLocalTransaction,
        Field_012_Time_Local_Transaction = TimeLocalTransaction,
        Id12 = TimeLocalTransaction,

        // 13 Date, local transaction (1993: date, effective)
        DateLocalTransaction = 13,
        DateLocalTrxn = DateLocalTransaction,
        LocalTransactionDate = DateLocalTransaction,
        DateEffective = DateLocalTransaction,
        /// <summary>
        /// TIME_TRXN_LOCAL is element 13 while DATE_TIME_TRXN_LOCAL is element 12; pick by number,
        /// not by wording.
        /// </summary>
        TIME_TRXN_LOCAL = DateLocalTransaction,
        Field_013_Date_Effective = DateLocalTransaction,
        Id13 = DateLocalTransaction,

        // 14 Date, expiration
        DateExpiration = 14,
        DATE_EXPIRATION = DateExpiration,
        ExpirationDate = DateExpiration,
        Id14 = DateExpiration,

        // 15 Date, settlement
        DateSettlement = 15,
        /// <summary>
        /// DateCapture is element 15, while CaptureDate is element 17.
        /// </summary>
        DateCapture = DateSettlement,

        // 17 Date, capture
        CaptureDate = 17,

        // 18 Merchant type
        MerchantType = 18,
        /// <summary>
        /// Element 18; 1993 layouts carry the merchant category in element 26 instead.
        /// </summary>
        MerchantCategoryCode = MerchantType,

        // 22 Point of service entry mode (1993: point of service data code)
        POSEntryMode = 22,
        POS_ENTRY_MODE = POSEntryMode,
        POSEntryCode = POSEntryMode,
        PointOfServiceEntryMode = POSEntryMode,
        Field_022_POS_Entry_Mode_Code = POSEntryMode,
        Id22 = POSEntryMode,

        // 23 Card sequence number
        CardSeqNum = 23,
        PanSequenceNr = CardSeqNum,

        // 24 Network international identifier (1993: function code)
        NetworkInternationalID = 24,
        NetworkInternationalIdentifier = NetworkInternationalID,
        NETWORK_INTERNATIONAL_ID_CODE = NetworkInternationalID,
        NII = NetworkInternationalID,
        NetworkInfo = NetworkInternationalID,
        /// <summary>
        /// Element 24 is the NII in 1987 layouts and the function code in 1993 ones.
        /// </summary>
        FunctionCode = NetworkInternationalID,
        FUNCTION_CODE = NetworkInternationalID,

        // 25 Point of service condition code (1993: message reason code)
        POSCondCode = 25,
        POS_CONDITION_CODE = POSCondCode,
        PointOfServiceCondCode = POSCondCode,
        PointofServiceConditionCode = POSCondCode,
        ReasonCode = POSCondCode,
        /// <summary>
        /// Element 25 carries the message reason code in 1993 layouts.
        /// </summary>
        MessageReasonCode = POSCondCode,
        MsgReasonCode = POSCondCode,
        Id25 = POSCondCode,

        // 26 Point of service capture code (1993: card acceptor business code, the merchant category)
        CardAcceptorBusinessCode = 26,
        /// <summary>
        /// POSConditionCode is element 26, while POSCondCode and the other condition-code names are
        /// element 25.
        /// </summary>
        POSConditionCode = CardAcceptorBusinessCode,

        // 29 Reconciliation indicator (1993)
        ReconciliationIndicatorMain = 29,

        // 32 Acquiring institution identification code
        AcquiringInstIDCode = 32,
        InstIDAcquiring = AcquiringInstIDCode,
        AcquirerIdentificationCode = AcquiringInstIDCode,
        AcquiringInstID = AcquiringInstIDCode,

        // 33 Forwarding institution identification code
        Field33 = 33,

        // 34 Primary account number, extended
        ExtendedPAN = 34,
        PanExtended = ExtendedPAN,

        // 35 Track 2 data
        Track2Data = 35,
        TRACK_2_DATA = Track2Data,
        Track2DataField = Track2Data,
        TrackIIData = Track2Data,
        DataTrack2 = Track2Data,
        Id35 = Track2Data,

        // 37 Retrieval reference number
        RetrievalReferenceNumber = 37,
        RetrievalRefNr = RetrievalReferenceNumber,
        RetrievalReferenceNr = RetrievalReferenceNumber,
        RetrivalReferenceNumber = RetrievalReferenceNumber,
        RETRIEVAL_REFERENCE_NR = RetrievalReferenceNumber,
        SermsRRN = RetrievalReferenceNumber,
        Field_037_Retrieval_Reference_Number = RetrievalReferenceNumber,
        Id37 = RetrievalReferenceNumber,

        // 38 Authorization identification response (approval code)
        ApprovalCode = 38,
        AUTHORIZATION_ID_RESPONSE = ApprovalCode,
        AuthCode = ApprovalCode,
        AuthorizationIdentificationResponse = ApprovalCode,
        Id38 = ApprovalCode,

        // 39 Response code (1993: action code)
        ActionCode = 39,
        ResponseCode = ActionCode,
        RESPONSE_CODE = ActionCode,
        ResponseIdent = ActionCode,
        TransRespCode = ActionCode,
        Field_039_Response_Code = ActionCode,
        Id39 = ActionCode,

        // 41 Card acceptor terminal identification
        CardAcceptorTerminalID = 41,
        CARD_ACCEPTOR_TERMINAL_ID = CardAcceptorTerminalID,
        CardAcceptorTerminalIdentification = CardAcceptorTerminalID,
        AcquirerTerminalId = CardAcceptorTerminalID,
        Id41 = CardAcceptorTerminalID,

        // 42 Card acceptor identification code
        CardAcceptorID = 42,
        CARD_ACCEPTOR_ID_CODE = CardAcceptorID,
        CardAcceptorIDcode = CardAcceptorID,
        CardAcceptorIDCode = CardAcceptorID,
        CardAcceptorIdentificationCode = CardAcceptorID,
        Id42 = CardAcceptorID,

        // 43 Card acceptor name/location
        CardAcceptorNameLocation = 43,
        NameLocationTrxn = CardAcceptorNameLocation,

        // 44 Additional response data
        AddRespData = 44,

        // 48 Additional data, private
        PrivateData = 48,
        AdditionalPrivateData = PrivateData,
        /// <summary>
        /// The FieldNN names carry their element number; field63 is the one in lower case.
        /// </summary>
        Field48 = PrivateData,

        // 49 Currency code, transaction
        CurrencyCode = 49,
        CurrencyCodeTrxn = CurrencyCode,
        CurrencyCodeTransaction = CurrencyCode,
        Field49 = CurrencyCode,
        Field_049_Trans_Currency_Code = CurrencyCode,
        Id49 = CurrencyCode,

        // 50 Currency code, settlement
        SetlCurrency = 50,
        CURRENCY_CODE_SETTLEMENT = SetlCurrency,
        /// <summary>
        /// TransactionCurrencyCode is element 50, while CurrencyCodeTransaction is element 49.
        /// </summary>
        TransactionCurrencyCode = SetlCurrency,
        Field50 = SetlCurrency,
        ReservedISO = SetlCurrency,

        // 51 Currency code, cardholder billing
        Field51 = 51,
        /// <summary>
        /// CurrencyCode2 is element 51.
        /// </summary>
        CurrencyCode2 = Field51,

        // 52 Personal identification number (PIN) data
        PINData = 52,
        PIN_DATA = PINData,
        PersonalIdentificationNumberdata = PINData,
        PersonalIdentificationNumber = PINData,
        /// <summary>
        /// The numbers in NationalReservedFieldN names are not element numbers:
        /// NationalReservedField10 is element 52.
        /// </summary>
        NationalReservedField10 = PINData,
        Id52 = PINData,

        // 53 Security related control information
        SecInfoControl = 53,
        SecurityRelatedControlInf = SecInfoControl,

        // 54 Additional amounts
        AdditionalAmounts = 54,

        // 55 Integrated circuit card system related data
        ICCData = 55,
        ICC_DATA = ICCData,
        IntegratedCircuitCardSystemRelatedData = ICCData,
        /// <summary>
        /// CardIssuerReferencedata is element 55, while CardIssuerReferencedataC is element 61.
        /// </summary>
        CardIssuerReferencedata = ICCData,
        NationalReservedField6 = ICCData,
        Field55 = ICCData,

        // 56 Original data elements (1993)
        OriginalDataElements = 56,

        // 57 Reserved national
        Field57 = 57,
        Id57 = Field57,

        // 59 Reserved national
        AdditionalData2 = 59,
        AdditionalHostData = AdditionalData2,
        /// <summary>
        /// PRIVATE_DATA is element 59, while PrivateData is element 48.
        /// </summary>
        PRIVATE_DATA = AdditionalData2,

        // 60 Reserved private
        ReservedPrivateUseField1 = 60,
        RESERVED_PRIVATE = ReservedPrivateUseField1,
        NationalReservedField3 = ReservedPrivateUseField1,
        Network = ReservedPrivateUseField1,
        B60 = ReservedPrivateUseField1,
        BatchNbr = ReservedPrivateUseField1,
        ReservedNational = ReservedPrivateUseField1,
        Field60 = ReservedPrivateUseField1,
        Id60 = ReservedPrivateUseField1,

        // 61 Reserved private
        Field61 = 61,
        /// <summary>
        /// BATCH_NUMBER is element 61, while BatchNbr is element 60.
        /// </summary>
        BATCH_NUMBER = Field61,
        CardIssuerReferencedataC = Field61,
        NationalReservedField21 = Field61,

        // 62 Reserved private
        ReservedPrivateUseField3 = 62,
        TRXN_DETAILS = ReservedPrivateUseField3,
        INVOICE_ID_1 = ReservedPrivateUseField3,
        NationalReservedField5 = ReservedPrivateUseField3,
        Versions = ReservedPrivateUseField3,
        Reserved = ReservedPrivateUseField3,
        /// <summary>
        /// AdditionalPrivateData2 is element 62, while AdditionalPrivateData is element 48.
        /// </summary>
        AdditionalPrivateData2 = ReservedPrivateUseField3,
        Id62 = ReservedPrivateUseField3,

        // 63 Reserved private
        ReservedPrivateUseField2 = 63,
        ADV_DATA = ReservedPrivateUseField2,
        NationalReservedField7 = ReservedPrivateUseField2,
        Totals = ReservedPrivateUseField2,
        BatchTotals = ReservedPrivateUseField2,
        AddInfwithCode = ReservedPrivateUseField2,
        /// <summary>
        /// AdditionalData is element 63, while AdditionalData2 is element 59.
        /// </summary>
        AdditionalData = ReservedPrivateUseField2,
        field63 = ReservedPrivateUseField2,
        /// <summary>
        /// Message is element 63, not a whole message.
        /// </summary>
        Message = ReservedPrivateUseField2,
        Id63 = ReservedPrivateUseField2,

        // 64 Message authentication code
        MessageAuthenticationCode = 64,
        MessageAuthentication = MessageAuthenticationCode,
        Id64 = MessageAuthenticationCode,

        // 71 Message number
        MsgNr = 71,
        FileMsgNr = MsgNr,

        // 72 Data record
        DataRecord = 72,
        FileRecord = DataRecord,

        // 73 Date, action
        DateAction = 73,
        FileRoutingData = DateAction,

        // 74 - 89 reconciliation totals
        CreditsNumber = 74,
        SetlCreditNumber = CreditsNumber,
        CreditsReversalNumber = 75,
        SetlCreditNumberReversal = CreditsReversalNumber,
        DebitsNumber = 76,
        SetlDebitNumber = DebitsNumber,
        DebitsReversalNumber = 77,
        SetlDebitNumberReversal = DebitsReversalNumber,
        PayNumber = 83,
        SetlPaymentNumber = PayNumber,
        PayReversalNumber = 84,
        SetlPaymentNumberReversal = PayReversalNumber,
        VoucherNumber = 85,
        SetlRedemptionNumber = VoucherNumber,
        CreditsAmount = 86,
        SetlCreditAmount = CreditsAmount,
        CreditsReversalAmount = 87,
        SetlCreditAmountReversal = CreditsReversalAmount,
        DebitsAmount = 88,
        SetlDebitAmount = DebitsAmount,
        DebitsReversalAmount = 89,
        SetlDebitAmountReversal = DebitsReversalAmount,

        // 97 Amount, net settlement
        AmountNetSettlement = 97,
        SetlNetAmount = AmountNetSettlement,

        // 101 File name
        FileName = 101,

        // 102 Account identification 1
        Field_102_Account_ID_1 = 102,

        // 122 Reserved for national use
        B122 = 122,

        // 127 Reserved for private use
        Field127 = 127
    }
}
