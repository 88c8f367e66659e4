-- SOLRANEX database (PostgreSQL dialect of the Cube's SQL Server tables), from Common.DbPropertyLayer.
-- Identifiers are unquoted, so PostgreSQL keeps them in lower case; Dapper matches columns case-insensitively.

CREATE TABLE Bank (
    Id            bigserial PRIMARY KEY,
    Code          varchar(50),
    Name          varchar(200) NOT NULL,
    Logo          bytea,
    MonoLogo      bytea,
    IsActive      boolean NOT NULL DEFAULT true,
    InsertionDate timestamp DEFAULT now(),
    UpdateDate    timestamp
);

-- The currencies the system knows (the Currency lookup): ISO 4217 code, its number and name.
CREATE TABLE Currency (
    Code        varchar(3) PRIMARY KEY,
    NumericCode int NOT NULL UNIQUE,
    Name        varchar(100) NOT NULL,
    NameAr      varchar(100),
    DecimalPlace int NOT NULL DEFAULT 2
);

CREATE TABLE ExchangeRate (
    Id           bigserial PRIMARY KEY,
    CurrencyName varchar(100) NOT NULL,
    CurrencyCode varchar(10) NOT NULL UNIQUE,
    Buy          numeric(18, 6) NOT NULL,
    Sell         numeric(18, 6) NOT NULL
);

CREATE TABLE ConfParameter (
    Id          bigserial PRIMARY KEY,
    BankId      bigint REFERENCES Bank (Id),
    ParamKey    varchar(200) NOT NULL,
    ParamValue  text,
    IsSystem    boolean NOT NULL DEFAULT false,
    IsEncrypted boolean NOT NULL DEFAULT false,
    Description text
);
CREATE UNIQUE INDEX ConfParameter_Key ON ConfParameter (coalesce(BankId, 0), ParamKey);

CREATE TABLE Terminal (
    NodeId                  serial PRIMARY KEY,
    TerminalId              numeric(18, 0) NOT NULL UNIQUE,
    Name                    varchar(200),
    BankId                  bigint REFERENCES Bank (Id),
    TerminalTypeId          int,
    TerminalTemplateId      int,
    ConfigurationProfile_Id int,
    ApplicationVersionId    bigint,
    IsUpdated               boolean NOT NULL DEFAULT false,
    LastUpdate              timestamp,
    IsUpdateNow             boolean,
    UpdateStartDate         timestamp,
    UpdateTimeFrom          time,
    UpdateTimeTo            time,
    Status                  int NOT NULL DEFAULT 0,
    TerminalEmail           varchar(200),
    WalletAccountId         bigint,
    DeployDate              timestamp,
    WT_Domain               varchar(500),
    WT_PublicKey            text,
    WT_HostRefId            int,
    IsDeleted               boolean NOT NULL DEFAULT false,
    DigQRNodeId             int,
    IsCard                  boolean NOT NULL DEFAULT false,
    IsTahweel               boolean NOT NULL DEFAULT false,
    IsMVisa                 boolean NOT NULL DEFAULT false,
    IsPayOnDelivery         boolean NOT NULL DEFAULT false,
    mVisaAccountId          bigint,
    SuspendmVisa            boolean NOT NULL DEFAULT false,
    SuspendTahweel          boolean NOT NULL DEFAULT false,
    AcquirerTerminalId      varchar(50),
    Token                   varchar(500),
    SID                     varchar(200),
    AllowRefund             boolean NOT NULL DEFAULT false,
    Lang                    varchar(10),
    Lat                     double precision,
    IsDefaultTerminal       boolean NOT NULL DEFAULT false,
    BulkTerminalMasterId    bigint,
    YallaPay                boolean NOT NULL DEFAULT false,
    TerminalGroup           int,
    EnableMoto              boolean NOT NULL DEFAULT false
);

CREATE TABLE CommunicationLog (
    Id               bigserial PRIMARY KEY,
    TransactionLogId bigint,
    MessageTypeId    int,
    MessageFormatId  int,
    BatchId          int,
    InsertionDate    timestamp DEFAULT now(),
    LastUpdateDate   timestamp,
    RequestDateTime  varchar(200), -- NotifyInvoice keeps its request id here: the time, its class name and an HMAC
    ServiceName      varchar(200),
    MerchantRefId    int,
    TerminalNodeId   int,
    FileIndex        int,
    FilePrefix       varchar(100)
);
CREATE INDEX CommunicationLog_Replay ON CommunicationLog (TerminalNodeId, RequestDateTime);

-- The invoice cloud's payment orders (DAL.InvoiceOrder, read and written by Entity Framework as InvoiceOrders).
CREATE TABLE InvoiceOrders (
    Id                   serial PRIMARY KEY,
    TerminalId           bigint,
    MerchantId           numeric(18, 0),
    BillerRefNumber      varchar(200),
    Amount               numeric(18, 2) NOT NULL,
    Currency             int NOT NULL,
    ExpiryDateTime       timestamp,
    PaymentMethod        int NOT NULL,
    NotificationMethod   int NOT NULL,
    NotificationValue    varchar(200),
    OrderKey             varchar(100),
    PaymentRefNumber     varchar(100),
    OpenedOn             timestamp,
    TerminalPublicKey    text,
    PayerName            varchar(200),
    RedirectUrl          varchar(1000),
    PaidDate             timestamp,
    MerchantName         varchar(200),
    PaySkyTxnSource      varchar(50),
    OrderStatus          int NOT NULL,
    TenantId             int,
    IsDeleted            boolean NOT NULL DEFAULT false,
    DeleterUserId        bigint,
    DeletionTime         timestamp,
    LastModificationTime timestamp,
    LastModifierUserId   bigint,
    CreationTime         timestamp NOT NULL DEFAULT now(),
    CreatorUserId        bigint,
    NumberOfPayment      int NOT NULL DEFAULT 0,
    MaxNumberOfPayment   int NOT NULL DEFAULT 0,
    PreferredDate        timestamp NOT NULL DEFAULT now(),
    PayerAddress         varchar(500),
    Notes                text,
    Description          text,
    YallaCode            varchar(50)
);
CREATE INDEX InvoiceOrders_Merchant ON InvoiceOrders (MerchantId);

-- Users: profiles, membership accounts (hashed passwords), roles, sign-in trials and verification codes.
CREATE TABLE UserProfile (
    UserId              serial PRIMARY KEY,
    UserName            varchar(100) NOT NULL,
    FullName            varchar(200),
    Email               varchar(200),
    Phone               varchar(50),
    LastActivityDate    timestamp,
    IsOnline            boolean,
    IsDeleted           boolean NOT NULL DEFAULT false,
    BankId              bigint REFERENCES Bank (Id),
    TerminalNodeId      int,
    Status              int NOT NULL DEFAULT 0,
    UserType            varchar(100),
    MerchantBranchId    bigint,
    MerchantRefId       int,
    NotificationMethod  int,
    ForceChangePassword boolean,
    ExpirationDate      timestamp,
    FBToken             text,
    CurrentSessionId    varchar(100),
    Lang                varchar(10),
    CreatedByUserId     int
);
CREATE UNIQUE INDEX UserProfile_UserName ON UserProfile (lower(UserName));

CREATE TABLE webpages_Membership (
    UserId                                  int PRIMARY KEY REFERENCES UserProfile (UserId),
    CreateDate                              timestamp,
    ConfirmationToken                       varchar(128),
    IsConfirmed                             boolean DEFAULT false,
    LastPasswordFailureDate                 timestamp,
    PasswordFailuresSinceLastSuccess        int NOT NULL DEFAULT 0,
    Password                                varchar(128) NOT NULL,
    PasswordChangedDate                     timestamp,
    PasswordSalt                            varchar(128) NOT NULL DEFAULT '',
    PasswordVerificationToken               varchar(128),
    PasswordVerificationTokenExpirationDate timestamp
);

CREATE TABLE webpages_Roles (
    RoleId   int PRIMARY KEY,
    RoleName varchar(256) NOT NULL UNIQUE
);

CREATE TABLE webpages_UsersInRoles (
    UserId int NOT NULL REFERENCES UserProfile (UserId),
    RoleId int NOT NULL REFERENCES webpages_Roles (RoleId),
    PRIMARY KEY (UserId, RoleId)
);

CREATE TABLE LoginTrialsDetails (
    Id        bigserial PRIMARY KEY,
    UserId    bigint NOT NULL,
    DateTime  timestamp NOT NULL DEFAULT now(),
    IpAddress varchar(100),
    Notes     text
);
CREATE INDEX LoginTrialsDetails_User ON LoginTrialsDetails (UserId, DateTime);

CREATE TABLE LoginVerification (
    Id              bigserial PRIMARY KEY,
    UserId          int NOT NULL,
    Message         text,
    VerifactionCode varchar(20) NOT NULL,
    Date            timestamp,
    Time            interval,
    ExpiryTime      timestamp NOT NULL
);

-- Banks: their configuration, hosts, on-us BINs, data transfer files and fees.
CREATE TABLE BankConfiguration (
    Id                        bigserial PRIMARY KEY,
    BankId                    bigint NOT NULL UNIQUE REFERENCES Bank (Id),
    POS_HostOrder             varchar(500),
    Ecommerce_HostOrder       varchar(500),
    mVisaBin                  varchar(8),
    EncryptTo                 varchar(200),
    DomainNames               text,
    USSD                      varchar(50),
    LightBoxLogo              bytea,
    LightBoxTopBarColor       varchar(20),
    LightBoxButtonPayColor    varchar(20),
    PartnerMerchantName       varchar(200),
    NPSPOSAcquirerCode        varchar(50),
    NPSECommerceAcquirerCode  varchar(50),
    NPGECommerceAcquirerCode  varchar(50),
    IsEcommerce               boolean NOT NULL DEFAULT false,
    IsPos                     boolean NOT NULL DEFAULT false,
    IsEcommerce_ICS           boolean NOT NULL DEFAULT false,
    IsPos_ICS                 boolean NOT NULL DEFAULT false,
    Ecommerce_ICS_IsMiGS      boolean NOT NULL DEFAULT false,
    Pos_ICS_IsMiGS            boolean NOT NULL DEFAULT false,
    IsEcommerce_NPS           boolean NOT NULL DEFAULT false,
    IsPos_NPS                 boolean NOT NULL DEFAULT false,
    IsEcommerce_DRAVOLIN      boolean NOT NULL DEFAULT false,
    IsDigQR                   boolean NOT NULL DEFAULT false,
    DigQR_IsmVisa             boolean NOT NULL DEFAULT false,
    DigQR_IsTahweel           boolean NOT NULL DEFAULT false,
    DigQR_IsMasterPath        boolean NOT NULL DEFAULT false,
    IsMerchantApp             boolean NOT NULL DEFAULT false,
    IsApplePay                boolean NOT NULL DEFAULT false,
    ISBinOnus                 boolean NOT NULL DEFAULT false,
    VPOSEnabled               boolean NOT NULL DEFAULT false,
    IsMobileSDK               boolean NOT NULL DEFAULT false,
    DomesticRoute             boolean NOT NULL DEFAULT false,
    YallaPay                  boolean NOT NULL DEFAULT false,
    IsPayShield               boolean NOT NULL DEFAULT false,
    IsDisputeEnabled          boolean NOT NULL DEFAULT false,
    IsBenefit                 boolean NOT NULL DEFAULT false,
    EnableMomoQRGenerator     boolean NOT NULL DEFAULT false,
    HostRefIdForNotification  int,
    HostRefIdForPoints        int
);

CREATE TABLE Host (
    HostId                          bigserial PRIMARY KEY,
    HostRefId                       int NOT NULL UNIQUE,
    HostName                        varchar(200) NOT NULL,
    BankId                          bigint REFERENCES Bank (Id),
    CommunicationMessageFormatId    int,
    CommunicationMessageFormatName  varchar(100),
    CommuncationMessageTypeId       int,
    ServerIP                        varchar(200),
    ServerPort                      int NOT NULL DEFAULT 0,
    IsSSLEnabled                    boolean NOT NULL DEFAULT false,
    SslCertContent                  bytea,
    SslCertFile                     varchar(260),
    IsMaster                        boolean NOT NULL DEFAULT false,
    IsEnabled                       boolean NOT NULL DEFAULT true,
    IsMiGSEnabled                   boolean NOT NULL DEFAULT false,
    ManualCheckStatus               boolean NOT NULL DEFAULT false,
    MomoPaySMSVersion               int NOT NULL DEFAULT 0,
    MoMoPayTargetEnvironment        varchar(100),
    CorrelationId                   varchar(100),
    MessageLengthHeaderSize         int,
    ConnectionTimeout               int,
    ReadTimeout                     int,
    WriteTimeout                    int,
    APIUserId                       varchar(200),
    APIUserPassword                 varchar(500),
    ClientId                        varchar(200),
    ClientSecret                    varchar(500),
    CountryCode                     varchar(10),
    SubscriptionKey                 varchar(500)
);

CREATE TABLE BankHost (
    Id         bigserial PRIMARY KEY,
    BankId     bigint NOT NULL REFERENCES Bank (Id),
    HostRefId  int NOT NULL,
    IsEnabled  boolean NOT NULL DEFAULT true,
    CreateDate timestamp DEFAULT now()
);

CREATE TABLE BankOnusBin (
    Id            bigserial PRIMARY KEY,
    BankId        bigint NOT NULL REFERENCES Bank (Id),
    Bin           int NOT NULL,
    IsDeleted     boolean NOT NULL DEFAULT false,
    InsertionDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE DataTransferFile (
    Id                         serial PRIMARY KEY,
    BankId                     bigint NOT NULL UNIQUE REFERENCES Bank (Id),
    AutoGeneratedEnabled       boolean NOT NULL DEFAULT false,
    SftpUserName               varchar(200),
    SftpPassword               text,
    SftpUrl                    varchar(500),
    PortNumber                 int,
    BankCutOffDateTime         timestamp,
    FilePath                   varchar(500),
    SettlementType             int,
    SVAFilePath                varchar(500),
    DTFCutOffDateTime          timestamp,
    DTFFilePath                varchar(500),
    ClearingFileCutOffDateTime timestamp,
    ClearingFilePath           varchar(500),
    FraudReportFilePath        varchar(500)
);

CREATE TABLE Fees (
    Id         bigserial PRIMARY KEY,
    Type       int NOT NULL,
    TypeValue  int NOT NULL,
    Percentage numeric(18, 6),
    PercentMax numeric(18, 6),
    FlatFee    numeric(18, 6),
    PercentMin numeric(18, 6),
    BankId     bigint REFERENCES Bank (Id),
    IsSystem   boolean NOT NULL DEFAULT false
);

CREATE TABLE TahweelScheme (
    Id                bigserial PRIMARY KEY,
    CubeBankId        bigint NOT NULL REFERENCES Bank (Id),
    SchemeClientId    varchar(200),
    TahweelBankId     varchar(200),
    TahweelSchemeId   varchar(200),
    TahweelSchemeName varchar(200),
    ZMKKey            varchar(200)
);

-- Logs: the database part of the exception and system event logs (their text goes to files under PathToSaveLogs).
CREATE TABLE ExceptionLog (
    Id                 bigserial PRIMARY KEY,
    Data               text,
    CommunicationLogId bigint,
    DateTime           timestamp NOT NULL DEFAULT now(),
    FileIndex          int,
    FilePrefix         varchar(100)
);

CREATE TABLE SystemEventLog (
    ID               serial PRIMARY KEY,
    DateTime         timestamp,
    EventData        text,
    EventType        int NOT NULL,
    ParentEventLogId int,
    EventSubType     int,
    FileIndex        int
);

-- Merchants (Common.DbPropertyLayer.Merchant): the acquirer's merchant id, its bank, channels and pay-page settings.
CREATE TABLE Merchant (
    MerchantRefId             serial PRIMARY KEY,
    MerchantId                numeric(18, 0) NOT NULL UNIQUE,
    MerchantName              varchar(200) NOT NULL,
    MerchantNameAr            varchar(200),
    BankId                    bigint REFERENCES Bank (Id),
    AggregatorId              int,
    AggregatorAccountId       bigint,
    MerchantParentId          int,
    IsAggregator              boolean NOT NULL DEFAULT false,
    IsSettledByAggregator     boolean NOT NULL DEFAULT false,
    SubMerchnatSettledTypeId  int,
    AcquirerId                varchar(50),
    CategoryCodeId            int,
    CommercialRegNo           varchar(100),
    ContractRefNo             varchar(100),
    ContactPersonName         varchar(200),
    ContactPersonNationalId   varchar(50),
    ContactPersonPhone        varchar(50),
    Address1                  varchar(500),
    Address2                  varchar(500),
    CountryId                 bigint,
    StateId                   bigint,
    Lat                       double precision,
    Lang                      varchar(10),
    Logo                      bytea,
    SettlementId              int,
    BankMDRTemplateId         bigint,
    IsMDRExp                  boolean NOT NULL DEFAULT false,
    TransactionLimitId        bigint,
    BulkMerchantMasterId      bigint,
    CanRefund                 boolean,
    IsDeleted                 boolean NOT NULL DEFAULT false,
    CreationDate              timestamp NOT NULL DEFAULT now(),
    LastUpdateDate            timestamp,
    MerchantSecureKey         varchar(500),
    NotifyURL                 varchar(1000),
    NotifySecretKey           varchar(500),
    MerchantPayLinkUrl        varchar(1000),
    TermsAndConditions        text,
    TermsAndConditionsEnabled boolean NOT NULL DEFAULT false,
    Enforce3DSecure           boolean NOT NULL DEFAULT false,
    AmountEnforce3DS          numeric(18, 2),
    IsDeclineNot3DS           boolean NOT NULL DEFAULT false,
    IsAuthCapture             boolean NOT NULL DEFAULT false,
    IsAuthCaptureCyberSource  boolean NOT NULL DEFAULT false,
    IsAuthCaptureEPG          boolean NOT NULL DEFAULT false,
    IsAuthCaptureMPGS         boolean NOT NULL DEFAULT false,
    IsAuthCaptureOneShotMPGS  boolean NOT NULL DEFAULT false,
    IsCyberSource             boolean NOT NULL DEFAULT false,
    IsEPG                     boolean NOT NULL DEFAULT false,
    EPGAccountId              bigint,
    IsMIGS                    boolean NOT NULL DEFAULT false,
    IsMPGS                    boolean NOT NULL DEFAULT false,
    IsMeeza                   boolean NOT NULL DEFAULT false,
    IsMeezaPreAuth            boolean NOT NULL DEFAULT false,
    IsSingleMessageForMeeza   boolean NOT NULL DEFAULT false,
    IsDRAVOLIN                boolean NOT NULL DEFAULT false,
    IsTouchPoint              boolean NOT NULL DEFAULT false,
    TouchPointAccountId       bigint,
    TokenizationAccountId     bigint,
    ApplePayAccountId         bigint,
    IsCYDAREL                 boolean NOT NULL DEFAULT false,
    CYDARELAccountId          bigint,
    IsmVisa                   boolean NOT NULL DEFAULT false,
    mVisaAccountId            bigint,
    IsSetmVisaBinRange        boolean NOT NULL DEFAULT false,
    MasterPathAccountId       bigint,
    IsTahweel                 boolean NOT NULL DEFAULT false,
    WalletAccountId           bigint,
    IsMoMoPay                 boolean NOT NULL DEFAULT false,
    MomoPayAccountId          bigint,
    IsInvoiceCloud            boolean NOT NULL DEFAULT false,
    IsPayLink                 boolean NOT NULL DEFAULT false,
    IsPayMobEnabled           boolean NOT NULL DEFAULT false,
    IsPresentment             boolean NOT NULL DEFAULT false,
    IsMerchantApp             boolean NOT NULL DEFAULT false,
    IsMobileSDK               boolean NOT NULL DEFAULT false,
    IsR2PBulk                 boolean NOT NULL DEFAULT false,
    VPOSEnabled               boolean NOT NULL DEFAULT false,
    YallaPay                  boolean NOT NULL DEFAULT false,
    IsSVAAccount              boolean NOT NULL DEFAULT false,
    IsManualSettlement        boolean NOT NULL DEFAULT false,
    CreditorAccountNumber     varchar(100),
    CreditorBank              varchar(200),
    AllowCashIn               boolean NOT NULL DEFAULT false,
    AllowCashOut              boolean NOT NULL DEFAULT false,
    AllowM2M                  boolean NOT NULL DEFAULT false,
    IsDocumentsReceived       boolean NOT NULL DEFAULT false,
    IsDomesticRoute           boolean NOT NULL DEFAULT false,
    IsLBAnonymousSecureHash   boolean NOT NULL DEFAULT false,
    IsLBAnonymousSecureHashVersionTwo boolean NOT NULL DEFAULT false,
    IsTerminalsActive         boolean NOT NULL DEFAULT true,
    QRLink                    boolean NOT NULL DEFAULT false
);

-- A merchant's MPGS accounts (MPGSAccount), each on one of its bank's hosts; a bank group's account has no merchant.
CREATE TABLE MPGSAccount (
    Id            bigserial PRIMARY KEY,
    UserName      varchar(200),
    Password      varchar(500),
    URL           varchar(1000),
    MerchantName  varchar(200),
    MerchantRefId bigint REFERENCES Merchant (MerchantRefId),
    IsDeleted     boolean NOT NULL DEFAULT false,
    BankHostId    bigint NOT NULL,
    IsSubMerchant boolean
);

-- The invoice cloud's visits of a payment order's page (DAL.InvoiceOrderLog, Entity Framework's InvoiceOrderLogs).
CREATE TABLE InvoiceOrderLogs (
    Id             serial PRIMARY KEY,
    InvoiceOrderId int NOT NULL REFERENCES InvoiceOrders (Id),
    Domain         varchar(500),
    LogDate        timestamp NOT NULL DEFAULT now(),
    CreationTime   timestamp NOT NULL DEFAULT now()
);

-- The terminals' merchants: the merchants a terminal serves (TerminalMerchant), the batches of each merchant on a
-- terminal, the terminals' heart beats, their configuration profiles, inventory records and application versions.
CREATE TABLE TerminalMerchant (
    Id               bigserial PRIMARY KEY,
    MerchantRefId    int NOT NULL REFERENCES Merchant (MerchantRefId),
    NodeId           int REFERENCES Terminal (NodeId),
    MerchantBranchId bigint,
    IsPrimary        boolean NOT NULL DEFAULT false
);
CREATE INDEX TerminalMerchant_Node ON TerminalMerchant (NodeId, MerchantRefId);

-- Status 1 = open, 0 = closed (settled); a merchant's next batch on the terminal opens at its next sign-in.
CREATE TABLE TerminalMerchantBatch (
    Id            bigserial PRIMARY KEY,
    NodeId        int NOT NULL REFERENCES Terminal (NodeId),
    MerchantRefId int NOT NULL REFERENCES Merchant (MerchantRefId),
    BatchId       numeric(18, 0) NOT NULL,
    Status        int NOT NULL DEFAULT 1,
    OpenDate      timestamp,
    CloseDate     timestamp,
    ClosedBy      varchar(200),
    UNIQUE (NodeId, MerchantRefId, BatchId)
);

CREATE TABLE TerminalsHeartBeats (
    TerminalNodeId int PRIMARY KEY REFERENCES Terminal (NodeId),
    LastBeatTime   timestamp NOT NULL
);

CREATE TABLE ConfigurationProfiles (
    Id                   serial PRIMARY KEY,
    CreatedDate          timestamp NOT NULL DEFAULT now(),
    ConfigurationVersion varchar(100),
    LastModifiedDate     timestamp,
    VersionMd5           varchar(100),
    CompressedVersionMd5 varchar(100)
);

CREATE TABLE InventoryTerminal (
    Id              serial PRIMARY KEY,
    SerialNumber    varchar(100),
    PurchasedDate   timestamp,
    DeployDate      timestamp,
    StatusId        int,
    IsDeleted       boolean NOT NULL DEFAULT false,
    TerminalNodeId  int REFERENCES Terminal (NodeId),
    TerminalTypeId  int,
    TerminalModelId int,
    BankId          bigint REFERENCES Bank (Id)
);

CREATE TABLE ApplicationVersions (
    Id              serial PRIMARY KEY,
    VersionNo       varchar(50),
    ApplicationFile varchar(500),
    VersionGuid     uuid NOT NULL,
    UploadDate      timestamp NOT NULL DEFAULT now(),
    VersionDate     timestamp,
    ApplicationData bytea,
    VersionMd5      varchar(100),
    IsDeleted       boolean NOT NULL DEFAULT false,
    BankId          bigint REFERENCES Bank (Id),
    TerminalType_Id int
);

-- Transactions of the terminals and merchants (Common.DbPropertyLayer.Transaction); amounts in the currency's minor unit.
CREATE TABLE Transactions (
    ID                                bigserial PRIMARY KEY,
    EncryptedTrach2                   varchar(500),
    Date                              timestamp,
    Amount                            numeric(18, 2),
    CVV2                              smallint,
    AcquirerId                        int,
    MerchantName                      varchar(500),
    Mobile                            varchar(500),
    CardNo                            varchar(500),
    Email                             varchar(500),
    Signature                         bytea,
    PosConditionCode                  varchar(500),
    BatchNo                           int,
    IsOfflinePinValid                 boolean,
    IsOnlinePinValid                  boolean,
    Iso                               varchar(500),
    MerchantRefId                     int,
    ResponseCode                      int,
    AuthCode                          varchar(500),
    RRN                               numeric(18, 0),
    HostDate                          timestamp,
    TerminalId                        numeric(18, 0) NOT NULL DEFAULT 0,
    TerminalNodeId                    int,
    CurrencyId                        smallint,
    TransactionMethodId               int,
    HostRefId                         int,
    MerchantId                        numeric(18, 0),
    CardHolderName                    varchar(500),
    ApplicationId                     varchar(500),
    ApplicationName                   varchar(500),
    ApplicationLabel                  varchar(500),
    Lat                               double precision,
    Lng                               double precision,
    SettlementId                      int,
    STAN                              varchar(500),
    URN                               varchar(500),
    ExternalReceiptNo                 varchar(500),
    ReceiptToken                      varchar(500),
    Reported                          int NOT NULL DEFAULT 0,
    InstallCampaign                   varchar(500),
    DCCTxnId                          bigint,
    ForeignCurrency                   varchar(500),
    ForeignAmount                     varchar(500),
    ExchangeRate                      varchar(500),
    TerminalTypeId                    int NOT NULL DEFAULT 0,
    IsRefunded                        boolean NOT NULL DEFAULT false,
    FeeAmount                         numeric(18, 2),
    TipAmount                         numeric(18, 2),
    OrderId                           varchar(500),
    InvoiceNumber                     varchar(500),
    InvoiceReference1                 varchar(500),
    InvoiceReference2                 varchar(500),
    InvoiceReference3                 varchar(500),
    ExtraInformation                  varchar(500),
    TahweelSchemeName                 varchar(500),
    OriginalTxnId                     bigint,
    TotalAmountRefunded               numeric(18, 2) NOT NULL DEFAULT 0,
    TxnTypeId                         int NOT NULL DEFAULT 0,
    IsRefund                          boolean NOT NULL DEFAULT false,
    AggregatorId                      int,
    IsCaptured                        boolean,
    MerchantBranchId                  bigint
);
CREATE INDEX Transactions_Terminal ON Transactions (TerminalId, Date);
CREATE INDEX Transactions_Merchant ON Transactions (MerchantRefId, Date);

-- issue 13: merchant category codes, banks' groups of them with the groups' payment accounts
CREATE TABLE MerchantCategoryCode (
    Id      int PRIMARY KEY,
    CatName varchar(200) NOT NULL
);

CREATE TABLE GroupCategoryCode (
    Id                 bigserial PRIMARY KEY,
    GroupName          varchar(200) NOT NULL,
    BankId             bigint NOT NULL REFERENCES Bank (Id),
    AutoSettlementDays int NOT NULL DEFAULT 0,
    QRSettlementDays   int NOT NULL DEFAULT 0
);

-- A category code is in at most one group of a bank.
CREATE TABLE GroupCategoryCodeRelation (
    Id             bigserial PRIMARY KEY,
    GroupId        bigint NOT NULL REFERENCES GroupCategoryCode (Id),
    CategoryCodeId int NOT NULL REFERENCES MerchantCategoryCode (Id),
    BankId         bigint NOT NULL REFERENCES Bank (Id),
    UNIQUE (BankId, CategoryCodeId)
);

CREATE TABLE CyberSourceAccount (
    Id                  bigserial PRIMARY KEY,
    MerchantId          varchar(500),
    KeyId               varchar(500),
    SecretKey           varchar(1000),
    APIKey              varchar(1000),
    APIKeyIdentifier    varchar(500),
    OrgUnitId           varchar(200),
    FingerPrintOrgId    varchar(200),
    SamsungPayServiceId varchar(200),
    Is3ds2              boolean NOT NULL DEFAULT false,
    IsIgnoreDM          boolean NOT NULL DEFAULT false,
    IsCallDMwithTxn     boolean NOT NULL DEFAULT false,
    MerchantRefId       bigint REFERENCES Merchant (MerchantRefId),
    IsDeleted           boolean NOT NULL DEFAULT false,
    BankHostId          bigint
);

CREATE TABLE MiGSAccount (
    Id               bigserial PRIMARY KEY,
    AMAMerchantId    varchar(200),
    AMAUser          varchar(200),
    AMAPassword      varchar(500),
    AMAAccessCode    varchar(200),
    AMASecretHashKey varchar(500),
    MerchantRefId    bigint REFERENCES Merchant (MerchantRefId),
    IsDeleted        boolean NOT NULL DEFAULT false,
    BankHostId       bigint NOT NULL DEFAULT 0
);

CREATE TABLE GroupCategoryCodeAccounts (
    Id                   bigserial PRIMARY KEY,
    GroupId              bigint NOT NULL UNIQUE REFERENCES GroupCategoryCode (Id),
    CyberSourceAccountId bigint REFERENCES CyberSourceAccount (Id),
    MIGSAccountId        bigint REFERENCES MiGSAccount (Id),
    MPGSAccountId        bigint REFERENCES MPGSAccount (Id),
    PayLinkEnabled       boolean NOT NULL DEFAULT false,
    EnForce3DS           boolean NOT NULL DEFAULT false,
    IsTokenized          boolean NOT NULL DEFAULT false,
    TokenizationType     int,
    InvoiceCloudEnable   boolean NOT NULL DEFAULT false,
    SettlementCurrency   int NOT NULL DEFAULT 0,
    MomopayEnable        boolean NOT NULL DEFAULT false,
    NotifyURL            varchar(1000)
);
-- issue 15: terminal templates, configuration profiles' parameters and files, their change history, terminal types
CREATE TABLE TerminalType (
    Id                  int PRIMARY KEY,
    TypeName            varchar(100) NOT NULL,
    TerminalTemplate_Id int,
    InvetoryAllowed     boolean
);

CREATE TABLE TerminalTemplate (
    Id                      serial PRIMARY KEY,
    TemplateName            varchar(200) NOT NULL,
    ConfigurationProfile_Id int NOT NULL REFERENCES ConfigurationProfiles (Id),
    IsDeleted               boolean NOT NULL DEFAULT false,
    BankId                  bigint REFERENCES Bank (Id),
    TerminalType_Id         int
);

CREATE TABLE TerminalAssignedTemplates (
    Id                 serial PRIMARY KEY,
    TerminalNodeId     int NOT NULL REFERENCES Terminal (NodeId),
    TerminalTemplateId int NOT NULL REFERENCES TerminalTemplate (Id)
);

-- The parameters a terminal's configuration holds: ParamterId is the id the terminal knows it by (PID), Id the
-- RefrenceId that a profile's values point at; Type "file" holds files, MultiString a list, others one value.
CREATE TABLE Parameters (
    Id           serial PRIMARY KEY,
    ParamterId   int NOT NULL,
    Name         varchar(200) NOT NULL,
    Type         varchar(50) NOT NULL,
    IsMulti      boolean NOT NULL DEFAULT false,
    DefaultValue text
);

CREATE TABLE ConfigurationProfileParamters (
    Id                     bigserial PRIMARY KEY,
    ConfigurationProfileId int NOT NULL REFERENCES ConfigurationProfiles (Id),
    ParameterId            int NOT NULL REFERENCES Parameters (Id),
    ParamterValue          text,
    ColoumnId              int,
    RowId                  int
);
CREATE INDEX ConfigurationProfileParamters_Profile ON ConfigurationProfileParamters (ConfigurationProfileId);

CREATE TABLE TerminalFileCategory (
    Id   int PRIMARY KEY,
    Name varchar(100) NOT NULL
);

CREATE TABLE TerminalFiles (
    ID                     serial PRIMARY KEY,
    FileName               varchar(260) NOT NULL,
    FileContent            bytea,
    UploadDate             timestamp NOT NULL DEFAULT now(),
    IsTerminalSpecific     boolean NOT NULL DEFAULT false,
    TerminalFileCategoryId int
);

-- One changed parameter or file of a configuration profile: who changed it, when, from what to what.
CREATE TABLE ConfigHistory (
    AuditId                serial PRIMARY KEY,
    ConfigurationProfileId int NOT NULL,
    SessionId              varchar(100),
    IpAddress              varchar(100),
    UserId                 int,
    UserName               varchar(100),
    ActionDate             timestamp NOT NULL DEFAULT now(),
    ActionName             varchar(100) NOT NULL,
    Label                  varchar(300),
    OldValue               text,
    NewValue               text
);
CREATE INDEX ConfigHistory_Profile ON ConfigHistory (ConfigurationProfileId, ActionDate);
-- issue 20: the audit log (a session of a user and its actions), users' approval module access, balance audits
CREATE TABLE Audits (
    AuditId   serial PRIMARY KEY,
    SessionId varchar(100),
    IPAddress varchar(100),
    UserName  varchar(200),
    UserId    int
);

CREATE TABLE AuditActionLog (
    Id                      serial PRIMARY KEY,
    AuditId                 int NOT NULL REFERENCES Audits (AuditId),
    ActionDate              timestamp NOT NULL DEFAULT now(),
    ActionName              varchar(200),
    ActionValue             text,
    ActionType              int,
    OperationType           int,
    BankId                  bigint,
    IsSucceeded             boolean,
    IPAddress               varchar(100),
    OldDataUpdateSerialized text
);
CREATE INDEX AuditActionLog_Audit ON AuditActionLog (AuditId, ActionDate);

CREATE TABLE ApprovalModuleAccess (
    Id                bigserial PRIMARY KEY,
    UserId            int NOT NULL REFERENCES UserProfile (UserId),
    PipelineOperation int NOT NULL
);

CREATE TABLE ShadowBalanceAudit (
    Id                bigserial PRIMARY KEY,
    MerchantRefId     int NOT NULL,
    AuditMessage      text,
    CreateDate        timestamp NOT NULL DEFAULT now(),
    OriginalTrxnId    bigint,
    MethodId          int,
    TransactionTypeId int
);
CREATE INDEX ShadowBalanceAudit_Merchant ON ShadowBalanceAudit (MerchantRefId, CreateDate);

CREATE TABLE AMSBalance (
    AMSBalanceId    bigserial PRIMARY KEY,
    MerchantRefID   bigint NOT NULL,
    Balance         numeric(18, 2),
    MaxBalanceLimit numeric(18, 2)
);

CREATE TABLE AMSBalanceAudit (
    AuditId      bigserial PRIMARY KEY,
    AMSBalanceId bigint NOT NULL REFERENCES AMSBalance (AMSBalanceId),
    AuditMessage text,
    CreateDate   timestamp NOT NULL DEFAULT now()
);

-- issue 17: POS transactions (routes by card BIN, response codes and types, shadow balances, MPGS orders)
CREATE TABLE TransactionRoute (
    Id        bigserial PRIMARY KEY,
    BankId    bigint NOT NULL REFERENCES Bank (Id),
    HostRefId int NOT NULL,
    Bin       varchar(20) NOT NULL
);

CREATE TABLE TransactionResponseCode (
    Code        int PRIMARY KEY,
    Description varchar(200) NOT NULL
);

CREATE TABLE LookupTransactionType (
    TransactionTypeId   int PRIMARY KEY,
    TransactionTypeName varchar(100) NOT NULL,
    TransactionChannel  int NOT NULL DEFAULT 0,
    IsRefund            boolean NOT NULL DEFAULT false
);

-- A merchant's balance at the acquirer: CurrentBalance less BookedBalance (debits in progress) plus BalanceLimit is
-- what a refund or void may take.
CREATE TABLE ShadowBalance (
    MerchantRefId  int PRIMARY KEY REFERENCES Merchant (MerchantRefId),
    AccType        int NOT NULL DEFAULT 0,
    BalanceLimit   numeric(18, 2) NOT NULL DEFAULT 0,
    CurrentBalance numeric(18, 2) NOT NULL DEFAULT 0,
    BookedBalance  numeric(18, 2) NOT NULL DEFAULT 0
);

CREATE TABLE AMSTransactions (
    Id                  bigserial PRIMARY KEY,
    TxnId               bigint,
    TransactionTypeId   int,
    Amount              numeric(18, 2),
    CRDRType            numeric(18, 2),
    MDRCalcValue        numeric(18, 2),
    ConvFees            numeric(18, 2),
    Tips                numeric(18, 2),
    AcqFees             numeric(18, 2),
    NetAmount           numeric(18, 2),
    ConsumerAmount      numeric(18, 2),
    MerchantRefID       int,
    IsSettled           boolean NOT NULL DEFAULT false,
    IsWithdrawal        boolean NOT NULL DEFAULT false,
    IsSuspect           boolean NOT NULL DEFAULT false,
    ExternalReferenceId varchar(200),
    WithdrawalAMSId     bigint,
    CreateDateTime      timestamp,
    UpdateDateTime      timestamp
);

CREATE TABLE MPGSTransaction (
    Id                bigserial PRIMARY KEY,
    CubeOriginalTxnId bigint NOT NULL,
    MPGSTxnId         varchar(200),
    OrderId           varchar(200),
    TxnType           int,
    AuthCode          varchar(50)
);

CREATE TABLE ActionCodeMada (
    ActionCode  varchar(3) PRIMARY KEY,
    Description varchar(200) NOT NULL,
    IsApproved  boolean NOT NULL DEFAULT false
);

-- The Cube's numbers of its BEE bill payments and the BEE server's numbers of them; merchants' mVisa accounts.
CREATE TABLE BEETransactionOrders (
    TransactionNo    bigserial PRIMARY KEY,
    BEETransactionNo varchar(100),
    CreateDate       timestamp NOT NULL DEFAULT now()
);

CREATE TABLE mVisaAccount (
    Id                bigserial PRIMARY KEY,
    AccountId         varchar(50) NOT NULL,
    MerchantAccountId varchar(50),
    IsMerchant        boolean NOT NULL DEFAULT true,
    mVisaRange        int NOT NULL DEFAULT 0,
    mVisaSequence     int NOT NULL DEFAULT 0,
    BankId            bigint REFERENCES Bank (Id),
    MerchantRefId     int,
    TerminalNodeId    int,
    IsTemp            boolean NOT NULL DEFAULT false
);

-- issue 26: the invoice cloud's other Entity Framework tables (DAL.InvoiceCloudEntities): currencies, payment methods,
-- billers with their categories, configurations, texts, services and fields, accounts, invoices and their payments,
-- the payments of payment orders and their one-time passwords.
CREATE TABLE Currencies (
    Id           serial PRIMARY KEY,
    Name         varchar(50) NOT NULL,
    Code         bigint NOT NULL,
    DecimalPlace int NOT NULL DEFAULT 2,
    NameAr       varchar(50)
);
CREATE TABLE PaymentMethods (
    Id       serial PRIMARY KEY,
    Name     varchar(100) NOT NULL,
    Type     int NOT NULL,
    TenantId int
);
CREATE TABLE BillerCategories (
    Id     serial PRIMARY KEY,
    Name   varchar(200) NOT NULL,
    NameAr varchar(200)
);
CREATE TABLE Billers (
    Id               serial PRIMARY KEY,
    Name             varchar(200) NOT NULL,
    NameAr           varchar(200),
    MerchantId       bigint NOT NULL,
    TenantId         int,
    CreatorUserId    bigint,
    BillerCategoryId int REFERENCES BillerCategories (Id)
);
-- IntegrationType: 0 offline (invoices kept here), 1 online (asked of the biller's InquiryApi/NotifyApi through
-- the adapter of AdapterType: 1 Online, 2 Elmelia), 2 services.
CREATE TABLE BillerConfigurations (
    Id              serial PRIMARY KEY,
    BillerId        int NOT NULL REFERENCES Billers (Id),
    IntegrationType int NOT NULL,
    AdapterType     int NOT NULL DEFAULT 0,
    InquiryApi      varchar(1000),
    NotifyApi       varchar(1000),
    SecretKey       varchar(500)
);
CREATE TABLE BillerLocalizations (
    Id       serial PRIMARY KEY,
    TenantId int,
    Key      varchar(200) NOT NULL,
    Language varchar(10) NOT NULL,
    Value    varchar(1000)
);
CREATE TABLE BillerPayments (
    Id              serial PRIMARY KEY,
    BillerId        int NOT NULL REFERENCES Billers (Id),
    PaymentMethodId int NOT NULL REFERENCES PaymentMethods (Id)
);
CREATE TABLE Fields (
    Id            bigserial PRIMARY KEY,
    Name          varchar(100) NOT NULL,
    DataType      varchar(50),
    SubType       varchar(50),
    PlaceHolder   varchar(200),
    PlaceHolderAr varchar(200)
);
CREATE TABLE Services (
    Id                bigserial PRIMARY KEY,
    BillerId          int NOT NULL REFERENCES Billers (Id),
    ParentServiceId   bigint,
    Name              varchar(200) NOT NULL,
    NameAr            varchar(200),
    ExternalServiceId varchar(100),
    Amount            numeric(18, 2) NOT NULL DEFAULT 0,
    IsDeleted         boolean NOT NULL DEFAULT false
);
CREATE TABLE ServiceFields (
    Id                   bigserial PRIMARY KEY,
    ServiceId            bigint NOT NULL REFERENCES Services (Id),
    FieldId              bigint NOT NULL REFERENCES Fields (Id),
    ExternalServiceField varchar(100),
    OrderId              int,
    IsOptional           boolean NOT NULL DEFAULT false
);
CREATE TABLE Accounts (
    Id               serial PRIMARY KEY,
    Name             varchar(200),
    ReferenceNumber1 varchar(100),
    ReferenceNumber2 varchar(100),
    ReferenceNumber3 varchar(100),
    TenantId         int NOT NULL DEFAULT 0,
    IsDeleted        boolean NOT NULL DEFAULT false,
    CreationTime     timestamp NOT NULL DEFAULT now(),
    CreatorUserId    bigint
);
CREATE TABLE Invoices (
    Id                   serial PRIMARY KEY,
    Number               bigint NOT NULL,
    Amount               numeric(18, 2) NOT NULL,
    AmountPaid           numeric(18, 2) NOT NULL DEFAULT 0,
    AdditionalFees       numeric(18, 2) NOT NULL DEFAULT 0,
    Status               int NOT NULL DEFAULT 0,
    IssueDate            timestamp NOT NULL DEFAULT now(),
    ExpireDate           timestamp,
    IsPartiallyAllowed   boolean NOT NULL DEFAULT false,
    BillerId             int NOT NULL REFERENCES Billers (Id),
    ExtraInformation     text,
    ExtraInformationAr   text,
    AccountId            int NOT NULL REFERENCES Accounts (Id),
    ChargeType           varchar(50),
    CurrencyId           int NOT NULL REFERENCES Currencies (Id),
    TenantId             int NOT NULL DEFAULT 0,
    IsDeleted            boolean NOT NULL DEFAULT false,
    DeleterUserId        bigint,
    DeletionTime         timestamp,
    LastModificationTime timestamp,
    LastModifierUserId   bigint,
    CreationTime         timestamp NOT NULL DEFAULT now(),
    CreatorUserId        bigint
);
CREATE TABLE Payments (
    Id                     serial PRIMARY KEY,
    InvoiceId              int NOT NULL REFERENCES Invoices (Id),
    Amount                 numeric(18, 2) NOT NULL,
    PaidDate               timestamp NOT NULL,
    PaymentMethodId        int NOT NULL REFERENCES PaymentMethods (Id),
    CurrencyId             int NOT NULL REFERENCES Currencies (Id),
    SystemReferenceNumber  varchar(100),
    NetworkReferenceNumber varchar(100),
    TraceNumber            varchar(100),
    TerminalId             varchar(50),
    ExtraInformation       text,
    ExtraInformationAr     text,
    TenantId               int,
    IsDeleted              boolean NOT NULL DEFAULT false,
    CreationTime           timestamp NOT NULL DEFAULT now(),
    CreatorUserId          bigint
);
CREATE TABLE OrderPayments (
    Id                     serial PRIMARY KEY,
    InvoiceOrderId         int NOT NULL REFERENCES InvoiceOrders (Id),
    Amount                 numeric(18, 2) NOT NULL,
    PaidDate               timestamp NOT NULL,
    SystemReferenceNumber  varchar(100),
    NetworkReferenceNumber varchar(100),
    PaymentMethodId        int NOT NULL REFERENCES PaymentMethods (Id),
    CurrencyId             int NOT NULL REFERENCES Currencies (Id),
    IsDeleted              boolean NOT NULL DEFAULT false,
    CreationTime           timestamp NOT NULL DEFAULT now()
);
CREATE TABLE Otps (
    Id             serial PRIMARY KEY,
    InvoiceOrderId int NOT NULL REFERENCES InvoiceOrders (Id),
    Code           varchar(20) NOT NULL,
    ExpireDate     timestamp NOT NULL
);

-- issue 23: the SMS sent (LogManager.LogSMS: the gateway's answer updates Status)
CREATE TABLE SMSLog (
    Id             bigserial PRIMARY KEY,
    ToMobileNumber varchar(50),
    SMS            text,
    DateTime       timestamp NOT NULL DEFAULT now(),
    Status         varchar(200),
    API            varchar(50),
    BankId         bigint
);

-- issue 23: the system preference of the dashboards (a bank's own, or the system's with BankId NULL), and the merchants'
-- requests (support tickets) whose unhandled ones the dashboards count
CREATE TABLE SystemPrefrences (
    Id                           serial PRIMARY KEY,
    ActivityTransactionThreshold numeric(18, 2) NOT NULL DEFAULT 1,
    ActivityIsCount              boolean NOT NULL DEFAULT true,
    DateFrom                     timestamp,
    DateTo                       timestamp,
    BankId                       bigint
);

CREATE TABLE MerchantRequests (
    Id               bigserial PRIMARY KEY,
    RequestTypeId    int,
    RequestDateTime  timestamp,
    MerchantRefId    bigint,
    MerchantBranchId bigint,
    IsHandled        boolean,
    Details          text,
    CloseDate        timestamp,
    ClosedBy         varchar(200),
    Comments         text,
    TerminalNodeId   bigint,
    SeverityTypeId   int,
    CreatorId        bigint
);

-- issue 23: countries (a merchant's CountryId)
CREATE TABLE Country (
    Id   serial PRIMARY KEY,
    Name varchar(100) NOT NULL,
    Iso  varchar(3)
);

-- issue 14: merchants' branches, documents, limits, settlement and MDR, mVisa accounts, balances (shadow balance and
-- its movements), the lock of a merchant under approval; the MDR templates and category codes they refer to.
CREATE TABLE MerchantBranch (
    Id            bigserial PRIMARY KEY,
    Code          varchar(50) NOT NULL,
    Name          varchar(200) NOT NULL,
    Address       varchar(500),
    InsertionDate timestamp NOT NULL DEFAULT now(),
    UpdateDate    timestamp,
    MerchantRefId bigint NOT NULL REFERENCES Merchant (MerchantRefId),
    IsDeleted     boolean NOT NULL DEFAULT false,
    CanRefund     boolean,
    DeletionDate  timestamp,
    StateCityId   bigint
);

CREATE TABLE MerchantDocuments (
    DocumentId     bigserial PRIMARY KEY,
    MerchantRefID  bigint NOT NULL REFERENCES Merchant (MerchantRefId),
    FilePath       varchar(1000) NOT NULL,
    FileName       varchar(500) NOT NULL,
    CreationDate   timestamp NOT NULL DEFAULT now(),
    LastUpdateDate timestamp,
    IsDeleted      boolean NOT NULL DEFAULT false
);

CREATE TABLE TransactionLimit (
    Id                    bigserial PRIMARY KEY,
    MinTxnAmount          numeric(18, 3) NOT NULL DEFAULT 0,
    MaxTxnLimit           numeric(18, 3) NOT NULL DEFAULT 0,
    MaxTxnCountDay        int NOT NULL DEFAULT 0,
    TxnOperationHourFrom  time,
    TxnOperationHourTo    time,
    DailyLimitAmount      numeric(18, 3) NOT NULL DEFAULT 0,
    MonthlyLimitAmount    numeric(18, 3) NOT NULL DEFAULT 0,
    MaxLimitForAggregator numeric(18, 3)
);

CREATE TABLE MerchantSettlement (
    Id                bigserial PRIMARY KEY,
    MerchantRefId     bigint,
    SettCurrency      varchar(10),
    SettCountry       varchar(100),
    SettBankAccNumber varchar(500),
    SettDuration      int
);

-- MDRType: 1 Visa/MasterCard, 2 domestic card, 3 wallet, 4 mVisa; per terminal type of the merchant's settlement.
CREATE TABLE MerchantMDR (
    Id                    serial PRIMARY KEY,
    MDRType               int NOT NULL,
    MDRValue              numeric(18, 3) NOT NULL DEFAULT 0,
    MDRFlat               numeric(18, 3) NOT NULL DEFAULT 0,
    MinMDRLimits          numeric(18, 3) NOT NULL DEFAULT 0,
    MaxMDRLimits          numeric(18, 3) NOT NULL DEFAULT 0,
    MerchantSettlement_Id int NOT NULL,
    TerminalTypeId        int NOT NULL DEFAULT 0
);

CREATE TABLE MerchantData (
    Id            bigserial PRIMARY KEY,
    MerchantRefId bigint NOT NULL UNIQUE,
    IsLocked      boolean NOT NULL DEFAULT false
);

-- issue 16: inventory of terminals, SIM cards and paper rolls; the terminal models, the inventory statuses.
CREATE TABLE InventoryItemStatus (
    Id   int PRIMARY KEY,
    Name varchar(100) NOT NULL
);

CREATE TABLE TerminalModel (
    Id                  serial PRIMARY KEY,
    ModelName           varchar(100) NOT NULL,
    TerminalTemplate_Id int,
    TerminalTypeId      int REFERENCES TerminalType (Id)
);

CREATE TABLE InventoryTerminal_History (
    Id               bigserial PRIMARY KEY,
    Action           varchar(50),
    ActionDate       timestamp NOT NULL DEFAULT now(),
    UserId           bigint,
    Notes            varchar(1000),
    TerminalStatusId int,
    InventoryId      int NOT NULL REFERENCES InventoryTerminal (Id)
);

CREATE TABLE InventorySIMCard (
    Id             bigserial PRIMARY KEY,
    SerialNumber   varchar(100),
    PurchasedDate  timestamp,
    DeployDate     timestamp,
    StatusId       int,
    IsDeleted      boolean NOT NULL DEFAULT false,
    TerminalNodeId int REFERENCES Terminal (NodeId),
    Operator       varchar(100),
    BankId         bigint REFERENCES Bank (Id)
);

CREATE TABLE InventoryItems_PaperRoll (
    Id        bigserial PRIMARY KEY,
    Location  varchar(200),
    Qty       int NOT NULL DEFAULT 0,
    BankId    bigint REFERENCES Bank (Id),
    IsDeleted boolean NOT NULL DEFAULT false
);

CREATE TABLE InventoryItems_PaperRollHistory (
    Id                     bigserial PRIMARY KEY,
    ActionDate             timestamp NOT NULL DEFAULT now(),
    UserId                 bigint,
    Qty                    int NOT NULL DEFAULT 0,
    TrxType                varchar(50),
    Reason                 varchar(500),
    Inventory_PaperRoll_Id bigint NOT NULL REFERENCES InventoryItems_PaperRoll (Id)
);

-- issue 12: transaction routes, installment BINs, bank MDR templates, host message formats and the lookups they use.
-- A card BIN of a bank routed to one of its hosts (TransactionRoute), and a bank's BINs that may pay by installments.
CREATE TABLE InstallmentBin (
    Id     bigserial PRIMARY KEY,
    BankId bigint NOT NULL REFERENCES Bank (Id),
    Bin    varchar(20) NOT NULL
);

-- A bank's MDR template: one rule (MDRTemplate) a channel, each with its exceptional MDRs (BankMDRExceptional).
CREATE TABLE BankMDRTemplate (
    Id             bigserial PRIMARY KEY,
    BankId         bigint NOT NULL,
    TemplateName   varchar(200) NOT NULL,
    IsDeleted      boolean NOT NULL DEFAULT false,
    CreateDate     timestamp NOT NULL DEFAULT now(),
    UpdateDate     timestamp,
    TerminalTypeId int NOT NULL DEFAULT 0
);

CREATE TABLE MDRTemplate (
    Id                bigserial PRIMARY KEY,
    BankMDRTemplateId bigint NOT NULL REFERENCES BankMDRTemplate (Id),
    ChanelId          int NOT NULL,
    IsBinRule         boolean NOT NULL DEFAULT false,
    IsSeasonalRule    boolean NOT NULL DEFAULT false,
    IsAmountRule      boolean NOT NULL DEFAULT false,
    IsMIDRule         boolean NOT NULL DEFAULT false,
    IsMCCRule         boolean NOT NULL DEFAULT false,
    RuleOrder         varchar(50),
    IsInstallment     boolean NOT NULL DEFAULT false
);

CREATE TABLE BankMDRExceptional (
    Id                bigserial PRIMARY KEY,
    MDRTemplateId     bigint NOT NULL REFERENCES MDRTemplate (Id),
    BinFrom           int,
    BinTo             int,
    DateFrom          timestamp,
    DateTo            timestamp,
    AmountFrom        numeric(18, 3),
    AmountTo          numeric(18, 3),
    MerchantId        text,
    MerchantCatCodeId text,
    MDRValue          numeric(18, 3) NOT NULL DEFAULT 0,
    MaxMDRLimits      numeric(18, 3) NOT NULL DEFAULT 0,
    MinMDRLimits      numeric(18, 3) NOT NULL DEFAULT 0,
    IsDeleted         boolean NOT NULL DEFAULT false,
    CreateDate        timestamp DEFAULT now(),
    MDRFlat           numeric(18, 3) NOT NULL DEFAULT 0,
    TahweelScheme     varchar(200),
    InstallmentMonths int
);

-- The card BINs a host serves: a bank enabling the host gets a route for each.
CREATE TABLE HostBIN (
    Id        bigserial PRIMARY KEY,
    HostRefId int NOT NULL,
    BIN       bigint NOT NULL
);

-- The message formats a host may speak (the Acquirer lookup of the host page): Common.Constants.MessageFormat.
CREATE TABLE CommunicationMessageFormat (
    Id   int PRIMARY KEY,
    Name varchar(100) NOT NULL
);


-- issue 19: approval batches of AMS transactions to settle (or hold as suspect), refund reasons (MoMo transfers after
-- delivery: issue 18's MomoPayTransferAfterDeliveryStatus)
CREATE TABLE ApprovalBatch (
    ID           serial PRIMARY KEY,
    Status       int NOT NULL DEFAULT 0,
    CreateDate   timestamp NOT NULL DEFAULT now(),
    UpdateDate   timestamp,
    MakerId      int NOT NULL,
    CheckerId    int,
    Count        int NOT NULL DEFAULT 0,
    BatchNo      varchar(50),
    IsSettle     boolean NOT NULL DEFAULT true,
    RejectReason varchar(500),
    ParentId     int,
    AMSId        bigint
);

CREATE TABLE ApprovalBatchDetail (
    Id       serial PRIMARY KEY,
    BatchId  int NOT NULL REFERENCES ApprovalBatch (ID),
    TxnId    bigint NOT NULL,
    StatusId int,
    Message  varchar(500)
);
CREATE INDEX ApprovalBatchDetail_Txn ON ApprovalBatchDetail (TxnId);

-- Why and by whom a transaction (OriginalTxnId) was refunded; RefundSource is TransactionRefundSourceLookup.
CREATE TABLE RefundTransactionDetails (
    Id                  bigserial PRIMARY KEY,
    RefundReason        varchar(500),
    RefundSource        int NOT NULL DEFAULT 0,
    RefundUserCreatorId int,
    OriginalTxnId       bigint
);

-- issue 18: MoMo Pay: merchants' MoMo wallets, the MoMo requests whose result is checked later, the shares of the
-- paid orders to settle (transfer) to the merchants, refunds and their steps.
CREATE TABLE MomoPayAccount (
    Id                            bigserial PRIMARY KEY,
    BankId                        bigint,
    MomoPayMobileNumber           varchar(50) NOT NULL,
    IsMaster                      boolean NOT NULL DEFAULT false,
    IsDelivery                    boolean NOT NULL DEFAULT false,
    IsCommission                  boolean NOT NULL DEFAULT false,
    IsLogisticFees                boolean NOT NULL DEFAULT false,
    IsDiscount                    boolean NOT NULL DEFAULT false,
    EnableMomoQRGenerator         boolean NOT NULL DEFAULT false,
    AllowSettle                   boolean NOT NULL DEFAULT false,
    AllowTransferCommissionAmount boolean NOT NULL DEFAULT false,
    USSD                          varchar(50)
);

CREATE TABLE MomoPayCallBackRequest (
    Id                          bigserial PRIMARY KEY,
    IdGuid                      uuid NOT NULL UNIQUE,
    CallBackType                bigint NOT NULL,
    CallBackStatus              bigint NOT NULL,
    MerchantRefId               int,
    TerminalNodeId              bigint,
    MobileNumber                varchar(50),
    TransactionId               bigint,
    MasterTransactionId         bigint,
    HostRefId                   int,
    TransactionAmount           bigint NOT NULL DEFAULT 0,
    TransactionDeliveryAmount   bigint,
    TransactionLogisticFees     bigint,
    TransactionCommissionAmount bigint,
    TransactionDiscountAmount   bigint,
    MerchantBalance             bigint NOT NULL DEFAULT 0,
    MerchantDebt                bigint NOT NULL DEFAULT 0,
    MerchantReference           varchar(500),
    MomoPayApiUser              varchar(200),
    MomoPayApiPassword          varchar(500),
    RequestStr                  text,
    ResponseStr                 text,
    IsProcessing                boolean NOT NULL DEFAULT false,
    CreateDateTime              timestamp NOT NULL DEFAULT now(),
    UpdateDateTime              timestamp
);
CREATE INDEX MomoPayCallBackRequest_Merchant ON MomoPayCallBackRequest (MerchantRefId);

CREATE TABLE MomoPayTransferAfterDeliveryStatus (
    Id                       bigserial PRIMARY KEY,
    TransactionId            bigint NOT NULL,
    TransferDateTime         timestamp,
    Status                   int NOT NULL DEFAULT 0,
    CallBackRequestURL       varchar(1000),
    CurrencyId               int,
    MerchantRefId            bigint,
    BankId                   bigint,
    IsSettled                boolean NOT NULL DEFAULT false,
    NetAmount                bigint NOT NULL DEFAULT 0,
    RefundAmount             bigint NOT NULL DEFAULT 0,
    RefundDeliveryAmount     bigint NOT NULL DEFAULT 0,
    SettelmentDateTime       timestamp,
    HoldReason               int,
    SettlementTransactionId  bigint,
    HoldRequestRefId         uuid,
    RefundedLogisticFees     bigint NOT NULL DEFAULT 0,
    RetryId                  int,
    Source                   int,
    RefundedCommissionAmount bigint NOT NULL DEFAULT 0,
    RefundedDiscountAmount   bigint NOT NULL DEFAULT 0
);
CREATE INDEX MomoPayTransferAfterDeliveryStatus_Merchant ON MomoPayTransferAfterDeliveryStatus (MerchantRefId, Status);

CREATE TABLE MomoPaySettelmentAfterDelivery (
    Id                     bigserial PRIMARY KEY,
    OriginalId             bigint,
    TransactionId          bigint,
    MasterTransactionId    bigint NOT NULL,
    MerchantRefId          int NOT NULL,
    TerminalNodeId         bigint NOT NULL DEFAULT 0,
    Amount                 bigint NOT NULL DEFAULT 0,
    DeliveryAmount         bigint NOT NULL DEFAULT 0,
    IsSettled              boolean NOT NULL DEFAULT false,
    IsRefund               boolean NOT NULL DEFAULT false,
    DeliveryOriginalId     bigint,
    CommissionOriginalId   bigint,
    CommissionAmount       bigint NOT NULL DEFAULT 0,
    LogisticFeesOriginalId bigint,
    LogisticFeesAmount     bigint,
    DiscountOriginalId     bigint,
    DiscountAmount         bigint,
    Source                 int
);
CREATE INDEX MomoPaySettelmentAfterDelivery_Master ON MomoPaySettelmentAfterDelivery (MasterTransactionId);

CREATE TABLE MomoPayRefundTxnDetails (
    Id                          bigserial PRIMARY KEY,
    Stage                       int NOT NULL,
    Status                      int,
    Reason                      text,
    MerchantRefId               bigint NOT NULL,
    TerminalNodeId              bigint NOT NULL,
    TransactionId               bigint,
    MasterTransactionId         bigint,
    DateTime                    timestamp NOT NULL DEFAULT now(),
    TransactionAmount           bigint NOT NULL DEFAULT 0,
    TransactionDeliveryAmount   bigint,
    TransactionLogisticFees     bigint,
    TransactionCommissionAmount bigint
);

CREATE TABLE MomoPayHoldRefundRequest (
    Id                      bigserial PRIMARY KEY,
    MerchantRefID           bigint NOT NULL,
    TerminalNodeId          bigint NOT NULL,
    MasterTransactionId     bigint,
    RefundTransactionAmount bigint NOT NULL,
    TransactionID           bigint NOT NULL,
    Status                  int NOT NULL
);

-- issue 25: surveys and their questions, support tickets (merchant requests) and their messages
CREATE TABLE Survey (
    Id         serial PRIMARY KEY,
    Title      varchar(500) NOT NULL,
    CreateDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE QuestionsForSurvey (
    Id              bigserial PRIMARY KEY,
    QuestionTitle   varchar(1000) NOT NULL,
    QuestionTitleAr varchar(1000),
    QuestionType    int NOT NULL DEFAULT 0
);

CREATE TABLE QuestionsAnswerForSurvey (
    Id                   bigserial PRIMARY KEY,
    QuestionsForSurveyId bigint NOT NULL REFERENCES QuestionsForSurvey (Id),
    QuestionAnswer       varchar(1000),
    QuestionAnswerAR     varchar(1000)
);

CREATE TABLE SurveyQuestions (
    Id            bigserial PRIMARY KEY,
    SurveyId      int NOT NULL REFERENCES Survey (Id),
    QuestionId    bigint NOT NULL REFERENCES QuestionsForSurvey (Id),
    QuestionOrder int NOT NULL
);

CREATE TABLE MerchantRequestTypes (
    Id          serial PRIMARY KEY,
    RequestName varchar(200) NOT NULL
);

CREATE TABLE SupportTiecktSeverityTypes (
    Id   serial PRIMARY KEY,
    Name varchar(100) NOT NULL
);

-- the tickets (MerchantRequests, issue 23's table) name a problem type and a severity of these
ALTER TABLE MerchantRequests ADD FOREIGN KEY (RequestTypeId) REFERENCES MerchantRequestTypes (Id),
    ADD FOREIGN KEY (SeverityTypeId) REFERENCES SupportTiecktSeverityTypes (Id);

CREATE TABLE MerchantRequestMessage (
    Id                bigserial PRIMARY KEY,
    MessageDetails    text,
    MessageDate       timestamp NOT NULL DEFAULT now(),
    UserId            int,
    MerchantRequestId bigint NOT NULL REFERENCES MerchantRequests (Id)
);

-- issue 22: bulk uploads (a file's master row and one detail row per line of the file) and the bulk worker's queue
CREATE TABLE BulkActions (
    Id                   serial PRIMARY KEY,
    BulkMerchantMasterId bigint,
    BulkTerminalMasterId bigint,
    BulkApprovalMasterId bigint,
    CreationDate         timestamp NOT NULL DEFAULT now(),
    UpdatedDate          timestamp,
    StatusId             int NOT NULL,
    OnSpot               boolean NOT NULL DEFAULT false
);

CREATE TABLE BulkMerchantMaster (
    Id            bigserial PRIMARY KEY,
    FileName      varchar(500),
    FilePath      varchar(1000),
    Status        int NOT NULL,
    CreateDate    timestamp NOT NULL DEFAULT now(),
    UpdateDate    timestamp,
    UserId        bigint NOT NULL,
    BankId        bigint REFERENCES Bank (Id),
    MerchantCount int NOT NULL DEFAULT 0
);

CREATE TABLE BulkMerchantDetails (
    Id                   bigserial PRIMARY KEY,
    BulkMerchantMasterId bigint NOT NULL REFERENCES BulkMerchantMaster (Id),
    MerchantObj          text,
    MerchantName         varchar(500),
    ValidationMessage    varchar(4000),
    InsertionMessage     varchar(4000),
    RecordStatus         int NOT NULL,
    CreateDate           timestamp NOT NULL DEFAULT now(),
    UpdateDate           timestamp,
    RowNum               int NOT NULL,
    MerchantRefId        bigint
);

CREATE TABLE BulkTerminalMaster (
    Id            bigserial PRIMARY KEY,
    FileName      varchar(500),
    FilePath      varchar(1000),
    Status        int NOT NULL,
    CreateDate    timestamp NOT NULL DEFAULT now(),
    UpdateDate    timestamp,
    UserId        bigint NOT NULL,
    BankId        bigint REFERENCES Bank (Id),
    TerminalCount int NOT NULL DEFAULT 0
);

CREATE TABLE BulkTerminalDetails (
    Id                   bigserial PRIMARY KEY,
    BulkTerminalMasterId bigint NOT NULL REFERENCES BulkTerminalMaster (Id),
    TerminalObj          text,
    ValidationMessage    varchar(4000),
    InsertionMessage     varchar(4000),
    RecordStatus         int NOT NULL,
    CreateDate           timestamp NOT NULL DEFAULT now(),
    UpdateDate           timestamp,
    RowNum               int NOT NULL,
    TerminalID           numeric(18, 0)
);

CREATE TABLE BulkRefundMaster (
    Id         bigserial PRIMARY KEY,
    FileName   varchar(500),
    FilePath   varchar(1000),
    Status     int NOT NULL,
    CreateDate timestamp NOT NULL DEFAULT now(),
    UpdateDate timestamp,
    UserId     bigint NOT NULL,
    BankId     bigint REFERENCES Bank (Id),
    Count      int NOT NULL DEFAULT 0
);

CREATE TABLE BulkRefundDetails (
    Id                 bigserial PRIMARY KEY,
    BulkRefundMasterId bigint NOT NULL REFERENCES BulkRefundMaster (Id),
    SystemReference    varchar(100),
    TransactionAmount  numeric(18, 2) NOT NULL DEFAULT 0,
    RefundReason       varchar(1000),
    MerchantId         numeric(18, 0),
    TerminalId         numeric(18, 0),
    Message            varchar(4000),
    Status             int NOT NULL,
    CreateDate         timestamp NOT NULL DEFAULT now(),
    UpdateDate         timestamp,
    RowNum             int NOT NULL,
    ExternalTxnId      varchar(100)
);

CREATE TABLE BulkDisputeMaster (
    Id             bigserial PRIMARY KEY,
    FileName       varchar(500),
    FilePath       varchar(1000),
    Status         int NOT NULL,
    CreateDate     timestamp NOT NULL DEFAULT now(),
    LastUpdateDate timestamp,
    UserId         bigint NOT NULL,
    BankId         bigint REFERENCES Bank (Id),
    RecordsCount   int NOT NULL DEFAULT 0
);

CREATE TABLE BulkDisputeDetails (
    Id                  bigserial PRIMARY KEY,
    BulkDisputeMasterId bigint NOT NULL REFERENCES BulkDisputeMaster (Id),
    MerchantId          numeric(18, 0),
    MerchantRefId       int,
    Amount              numeric(18, 2) NOT NULL DEFAULT 0,
    IsCredit            boolean NOT NULL DEFAULT false,
    Reason              varchar(1000),
    CreateDate          timestamp NOT NULL DEFAULT now(),
    LastUpdateDate      timestamp,
    Status              int NOT NULL,
    ApprovalId          bigint,
    ValidationMessage   varchar(4000),
    InsertionMessage    varchar(4000),
    RowNum              int NOT NULL
);

CREATE TABLE BulkR2PMaster (
    Id            bigserial PRIMARY KEY,
    FileName      varchar(500),
    FilePath      varchar(1000),
    Status        int NOT NULL,
    CreateDate    timestamp NOT NULL DEFAULT now(),
    UpdateDate    timestamp,
    UserId        bigint NOT NULL,
    MerchantRefId bigint NOT NULL,
    R2PCount      int NOT NULL DEFAULT 0,
    ExecutionTime timestamp
);

CREATE TABLE BulkR2PDetails (
    Id                bigserial PRIMARY KEY,
    BulkR2PMasterId   bigint NOT NULL REFERENCES BulkR2PMaster (Id),
    ReceiverId        varchar(50),
    TransactionAmount bigint NOT NULL DEFAULT 0,
    ValidationMessage varchar(4000),
    InsertionMessage  varchar(4000),
    RecordStatus      int NOT NULL,
    RowNum            int NOT NULL,
    TransactionId     bigint,
    CreateDate        timestamp NOT NULL DEFAULT now(),
    UpdateDate        timestamp
);

-- issue 24: pay-page card payments waiting for the card holder's 3-D Secure authentication
CREATE TABLE ThreeDSTransaction (
    TxnId            bigserial PRIMARY KEY,
    TxnGuid          uuid NOT NULL UNIQUE,
    MerchantRefId    int NOT NULL,
    TerminalId       numeric(18, 0) NOT NULL,
    GatewayType      varchar(50),
    ThreeDSId        varchar(200),
    ThreeDSXID       varchar(200),
    ThreeDSEnrolled  varchar(10),
    PaymentServerURL varchar(1000),
    Command          text,
    ResponseURL      varchar(1000),
    TxnStatus        int NOT NULL DEFAULT 0,
    PaymentRequest   text,
    CreateDate       timestamp NOT NULL DEFAULT now(),
    UpdateDate       timestamp
);
-- the stores of merchants at the loyalty points host (RENMETEC touch points) and what the points of a payment paid
CREATE TABLE TouchPointAccount (
    Id              bigserial PRIMARY KEY,
    SubMerchantId   varchar(100),
    SubMerchantName varchar(200)
);
CREATE TABLE PointDetail (
    PointTransactionId  bigint NOT NULL,
    CardTransactionId   bigint NOT NULL DEFAULT 0,
    RedeemedTouchPoints numeric(18, 2) NOT NULL DEFAULT 0,
    TotalAmountByPoint  numeric(18, 3) NOT NULL DEFAULT 0,
    TotalAmountByCard   numeric(18, 3) NOT NULL DEFAULT 0
);
-- the merchants' accounts at the Benefit gateway
CREATE TABLE BenefitAccount (
    Id           bigserial PRIMARY KEY,
    MerchantId   numeric(18, 0) NOT NULL,
    TranportalID varchar(100),
    ResourceKey  varchar(200),
    URL          varchar(500),
    Password     varchar(200),
    IV           varchar(100)
);

-- issue 21: approval pipelines (a maker's request that a checker approves or rejects) and their bulk approvals, the
-- BulkActions queue of the bulk worker; an aggregator's withdrawals from its merchants' balances
CREATE TABLE ApprovalPipeline (
    Id                      bigserial PRIMARY KEY,
    MakerId                 int NOT NULL,
    CheckerId               int,
    CreationDate            timestamp NOT NULL DEFAULT now(),
    CheckingDate            timestamp,
    BankId                  bigint,
    ActionType              int NOT NULL,
    Status                  int NOT NULL DEFAULT 0,
    OperationType           int NOT NULL,
    RejectReason            varchar(500),
    SerializedRequest       text,
    OldDataUpdateSerialized text,
    ParentId                bigint,
    MagicField              varchar(100)
);

CREATE TABLE ApprovalPipelineErrors (
    Id           bigserial PRIMARY KEY,
    PipelineId   bigint NOT NULL,
    MessageError text,
    RequestDate  timestamp NOT NULL DEFAULT now(),
    CheckerId    int
);

CREATE TABLE BulkApprovalMaster (
    Id             bigserial PRIMARY KEY,
    Status         int,
    CreateDate     timestamp NOT NULL DEFAULT now(),
    UpdateDate     timestamp,
    UserId         int NOT NULL,
    ApprovalsCount int NOT NULL DEFAULT 0,
    ActionTypeId   int
);

CREATE TABLE BulkApprovalDetails (
    Id                   bigserial PRIMARY KEY,
    BulkApprovalMasterId bigint NOT NULL,
    ValidationMessage    text,
    InsertionMessage     text,
    RecordStatus         int NOT NULL,
    CreateDate           timestamp NOT NULL DEFAULT now(),
    UpdateDate           timestamp,
    RowNum               int NOT NULL DEFAULT 0,
    ApprovalId           numeric(18, 0) NOT NULL
);

-- A withdrawal an aggregator made (Amount in minor units) and what it took from each of its merchants: the merchant's
-- withdrawal movement (AMSId), which the withdrawn movements name as their WithdrawalAMSId.
CREATE TABLE AggWithdrawalHistory (
    Id             bigserial PRIMARY KEY,
    AggregatorId   bigint NOT NULL,
    Amount         numeric(18, 2) NOT NULL,
    MerchantsCount int NOT NULL,
    UserId         int,
    CreateDate     timestamp NOT NULL DEFAULT now()
);

CREATE TABLE AggWithdrawalHistoryDetails (
    Id                  bigserial PRIMARY KEY,
    WithdrawalHistoryId bigint NOT NULL REFERENCES AggWithdrawalHistory (Id),
    MerchantRefId       bigint NOT NULL,
    Amount              numeric(18, 2) NOT NULL,
    AMSId               bigint
);

-- issue 24 (h24b): the merchants' EPG, Apple Pay and tokenization accounts, and the cards saved as a customer's tokens
-- (Token: the RC4-encrypted customer, card, expiry, account and name of the card; OriginalTrxnId: the payment that saved it)
CREATE TABLE EPGAccount (
    Id              bigserial PRIMARY KEY,
    MerchantRefId   bigint,
    UserName        varchar(200),
    Password        varchar(500),
    Customer        varchar(200),
    SSLCertPassword varchar(500)
);
CREATE TABLE ApplePayAccount (
    Id                         bigserial PRIMARY KEY,
    InternalMerchantIdentifier varchar(200)
);
CREATE TABLE TokenizationAccount (
    Id               bigserial PRIMARY KEY,
    OperatorId       varchar(200),
    SecretKey        varchar(500),
    ApiKey           varchar(500),
    TokenizationType int NOT NULL DEFAULT 0,
    TokenId          int
);
CREATE TABLE TransactionsToken (
    OriginalTrxnId bigint PRIMARY KEY,
    Token          text NOT NULL,
    CreateDate     timestamp NOT NULL DEFAULT now()
);

-- issue 23: what the remaining operations keep: a transaction's notification to the merchant's users, the merchants'
-- aggregator, MasterPass and CYDAREL accounts (SaveMerchant), the NPS host's details of a transaction, the states of
-- a merchant's address (StateId)
CREATE TABLE UserNotification (
    Id            bigserial PRIMARY KEY,
    Date          timestamp NOT NULL DEFAULT now(),
    TransId       bigint,
    "To"          varchar(200),
    ToName        varchar(200),
    "From"        varchar(200),
    FromName      varchar(200),
    MerchantRefId int,
    Message       text,
    MessageAr     text
);

CREATE TABLE AggregatorAccount (
    Id                      bigserial PRIMARY KEY,
    ContractRefNum          varchar(100),
    ContractDate            timestamp,
    Currency                varchar(50),
    MerchantServiceFee      numeric(18, 3) NOT NULL DEFAULT 0,
    TransactionFeePOS       numeric(18, 3) NOT NULL DEFAULT 0,
    TransactionFeeECommerce numeric(18, 3) NOT NULL DEFAULT 0,
    AggregatorTypeId        int
);

CREATE TABLE MasterVisaAccount (
    Id                bigserial PRIMARY KEY,
    AccountId         varchar(100),
    MerchantAccountId varchar(100),
    IsMerchant        boolean NOT NULL DEFAULT false
);

CREATE TABLE CYDARELAccountData (
    Id                    bigserial PRIMARY KEY,
    CYDARELMerchantId     varchar(100),
    SecretKey             varchar(500),
    SecureKeyForCYDAREL   varchar(500),
    WebTerminalId         varchar(50),
    DigitalQRTerminalId   varchar(50),
    IsmVisaEnabled        boolean NOT NULL DEFAULT false,
    IsMeezaDigitalEnabled boolean NOT NULL DEFAULT false,
    IsDigitalQR           boolean NOT NULL DEFAULT false,
    IsDeleted             boolean NOT NULL DEFAULT false,
    CreationDate          timestamp NOT NULL DEFAULT now(),
    MerchantIdTahweel     varchar(100)
);

CREATE TABLE NPSTransactionDetails (
    Id                   bigserial PRIMARY KEY,
    TransactionId        bigint NOT NULL,
    EncryptedCardNo      varchar(500),
    CaptureDate          varchar(50),
    ExternalReceiptToken varchar(500),
    Token3D              varchar(500)
);

CREATE TABLE CountryState (
    Id   bigserial PRIMARY KEY,
    Name varchar(200) NOT NULL
);
