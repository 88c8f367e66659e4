-- The least a fresh SOLRANEX needs: lookups, configuration parameters, one admin user (added as their jobs come).

-- Configuration parameters read at start and by every request (system ones), and the bank template that SaveBank
-- copies to each new bank (BankId NULL, IsSystem false).
INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, Description) VALUES
    (NULL, 'MaintenanceMode', 'false', true, 'The system is under maintenance: only sign-in and configuration run'),
    (NULL, 'PathToSaveLogs', '/tmp/solranex/logs', true, 'Folder of the exception, event and communication log files'),
    (NULL, 'SizeOfFileToSaveLogs', '512000', true, 'Size (bytes) at which a log file is continued in the next one'),
    (NULL, 'MaxRecordsInCommunicationLogFile', '1000', true, 'Communication log records a log file holds before the next one'),
    (NULL, 'UsersMaxLoginTrials', '5', true, 'Failed sign-ins within UsersLoginTrialForLastMinutes that lock a user'),
    (NULL, 'UsersLoginTrialForLastMinutes', '30', true, 'Minutes within which failed sign-ins are counted'),
    (NULL, 'EnableLoginOtp', 'false', true, 'Sign-in asks for a verification code sent by SMS'),
    (NULL, 'LoginOtpExpiryMinutes', '5', true, 'Minutes a sign-in verification code stays valid'),
    (NULL, 'InvoiceCloudURL', 'http://127.0.0.1:8083', true, 'The invoice host (INVCHost): payment orders, invoices'),
    (NULL, 'InvoiceCloudClientId', 'SOLRANEXCube', true, 'The Cube''s client id at the invoice host'),
    (NULL, 'InvoiceCloudSecretKey', 'SOLRANEXInvoiceCloudSecret', true, 'Secret shared with the invoice host (its INVSecretKey)'),
    (NULL, 'MerchantAppName', 'SOLRANEX', false, 'Name of the merchant app of the bank'),
    (NULL, 'DefaultCurrencyCode', '818', false, 'Default currency of the bank (ISO 4217 number)'),
    (NULL, 'LinkedAppName', 'SOLRANEX', false, 'Name of the app linked to the bank'),
    (NULL, 'IsMDRExceptional', 'False', false, 'The bank has exceptional MDR rules'),
    (NULL, 'MerchantIdsRangeFrom', '1000000', false, 'First merchant id of the range (a bank gets its own block)'),
    (NULL, 'MerchantIdsRangeTo', '1999999', false, 'Last merchant id of the range (a bank gets its own block)');

-- Currencies (the Currency lookup: a bank's default currency).
INSERT INTO Currency (Code, NumericCode, Name) VALUES
    ('EGP', 818, 'Egyptian Pound'),
    ('LYD', 434, 'Libyan Dinar'),
    ('USD', 840, 'US Dollar'),
    ('EUR', 978, 'Euro'),
    ('GBP', 826, 'Pound Sterling'),
    ('SAR', 682, 'Saudi Riyal'),
    ('AED', 784, 'UAE Dirham');

-- Roles: the system user types (Common.Constants.SystemUserType).
INSERT INTO webpages_Roles (RoleId, RoleName) VALUES
    (1, 'AccountingAdmin'),
    (2, 'Admin'),
    (3, 'Aggregator'),
    (4, 'AggregatorAccountAdmin'),
    (5, 'AggregatorAccountUser'),
    (6, 'AggregatorAdmin'),
    (7, 'AggregatorAdminAccount'),
    (8, 'AggregatorCallCenter'),
    (9, 'AggregatorMerchant'),
    (10, 'AggregatorMerchantAdmin'),
    (11, 'AggregatorReviewer'),
    (12, 'AggregatorUser'),
    (13, 'Approver'),
    (14, 'Apps_Consumer'),
    (15, 'Auditor'),
    (16, 'Bank'),
    (17, 'BankAdmin'),
    (18, 'BankAdministrator'),
    (19, 'BankAgent'),
    (20, 'BankAggregatorAccountAdmin'),
    (21, 'BankAggregatorAdmin'),
    (22, 'BankAggregatorApprover'),
    (23, 'BankAuditor'),
    (24, 'BankFinancial'),
    (25, 'BankFinancialManager'),
    (26, 'BankFinancialUser'),
    (27, 'BankHelpDesk'),
    (28, 'BankHelpdeskUser'),
    (29, 'BankMerchant'),
    (30, 'BankMerchantReviewer'),
    (31, 'BankMerchantsAdmin'),
    (32, 'BankMerchantsAdministrator'),
    (33, 'BankReporting'),
    (34, 'BankSupervisor'),
    (35, 'BankTeller'),
    (36, 'BankUser'),
    (37, 'BankUsersAdmin'),
    (38, 'BankUsersAdministrator'),
    (39, 'BranchAgent'),
    (40, 'BranchManager'),
    (41, 'CTMAdmin'),
    (42, 'Cashier'),
    (43, 'CashierAdmin'),
    (44, 'Consumer'),
    (45, 'Dealer'),
    (46, 'ForeignBank'),
    (47, 'HQUser'),
    (48, 'HelpdeskAdmin'),
    (49, 'HelpdeskUser'),
    (50, 'MCEUser'),
    (51, 'MPICentralAdmin'),
    (52, 'MPICentralHelpdeskAdmin'),
    (53, 'Maker'),
    (54, 'Merchant'),
    (55, 'MerchantAdmin'),
    (56, 'MerchantAdministrator'),
    (57, 'MerchantBranch'),
    (58, 'MerchantBranchAccountant'),
    (59, 'MerchantManager'),
    (60, 'MerchantSupervisor'),
    (61, 'MerchantUser'),
    (62, 'PgPartnerAdmin'),
    (63, 'PwcAdmin'),
    (64, 'PwcAgent'),
    (65, 'RALTERIXMaker'),
    (66, 'RALTERIXMaker2'),
    (67, 'RALTERIXMerchantlsAdmin'),
    (68, 'RALTERIXUsersAdmin'),
    (69, 'RalterixAdmin'),
    (70, 'RalterixBank'),
    (71, 'ReconChecker'),
    (72, 'SuperAdmin'),
    (73, 'SuperUser'),
    (74, 'SuperUser_Functional'),
    (75, 'SuperUser_Highest'),
    (76, 'SupperAdmin'),
    (77, 'Support'),
    (78, 'SupportSupervisor'),
    (79, 'Terminal');

-- The one administrator: user name admin, a system admin (no bank); the password is kept as its PBKDF2 hash
-- (SOLRANEX.Security.PasswordHash). Status 1 = UserStatus.Active.
INSERT INTO UserProfile (UserName, FullName, Email, Status, UserType, IsDeleted, ForceChangePassword, Lang)
VALUES ('admin', 'System Administrator', 'admin@localhost', 1, 'Admin', false, false, 'en');
INSERT INTO webpages_Membership (UserId, CreateDate, IsConfirmed, Password, PasswordSalt, PasswordChangedDate)
SELECT UserId, now(), true, 'AN1GJkBsm8Pqh7FpslwbYFEekzOn6LnNdcYViSobQuy6dKAIelfdIZHE2EQ8W8PsBQ==', '', now() FROM UserProfile WHERE UserName = 'admin';
INSERT INTO webpages_UsersInRoles (UserId, RoleId)
SELECT p.UserId, r.RoleId FROM UserProfile p JOIN webpages_Roles r ON r.RoleName = 'Admin' WHERE p.UserName = 'admin';

-- issue 13: merchant category codes (ISO 18245) that banks group, and the port of the terminals' application downloads
-- (the portal's folder TerminalsApplications, served at the CubeServer's TMSSW path on the portal's port).
INSERT INTO MerchantCategoryCode (Id, CatName) VALUES
    (742, 'Veterinary Services'),
    (4111, 'Commuter Transport'),
    (4121, 'Taxicabs and Limousines'),
    (4814, 'Telecommunication Services'),
    (4900, 'Utilities'),
    (5311, 'Department Stores'),
    (5411, 'Grocery Stores and Supermarkets'),
    (5499, 'Miscellaneous Food Stores'),
    (5541, 'Service Stations'),
    (5651, 'Family Clothing Stores'),
    (5732, 'Electronics Stores'),
    (5812, 'Eating Places and Restaurants'),
    (5814, 'Fast Food Restaurants'),
    (5912, 'Drug Stores and Pharmacies'),
    (5999, 'Miscellaneous and Specialty Retail Stores'),
    (7011, 'Hotels and Motels'),
    (8062, 'Hospitals'),
    (8220, 'Colleges and Universities'),
    (8398, 'Charitable Organizations'),
    (9399, 'Government Services');
INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, Description) VALUES
    (NULL, 'TerminalAppFilePort', '8080', true, 'Port the terminals download their application files from (the portal''s)');
-- issue 15: terminal types (h16's list too: a type already there stays), the parameters of a terminal's
-- configuration with their default values, and the categories of its files.
INSERT INTO TerminalType (Id, TypeName, InvetoryAllowed) VALUES
    (101, 'POS', true), (102, 'MPOS', true), (103, 'E-commerce', false), (104, 'Mini POS', true), (105, 'MOTO', false),
    (106, 'Digital QR', false), (107, 'Meeza Digital', false), (108, 'POS bank', true), (109, 'POS merchant', true),
    (110, 'VPOS', false), (111, 'MPOS smart', true), (112, 'ECR', false), (113, 'TML', false)
ON CONFLICT (Id) DO NOTHING;

INSERT INTO Parameters (ParamterId, Name, Type, IsMulti, DefaultValue) VALUES
    (1, 'ReceiptHeader', 'string', false, 'SOLRANEX'),
    (2, 'ReceiptFooter', 'string', false, 'Thank you'),
    (3, 'KeepAliveInterval', 'int', false, '60'),
    (4, 'EnableTip', 'bool', false, 'false'),
    (5, 'SupervisorPhones', 'MultiString', true, NULL),
    (6, 'Files', 'file', true, NULL);

INSERT INTO TerminalFileCategory (Id, Name) VALUES (1, 'Keys'), (2, 'Card ranges'), (3, 'Other');

-- issue 17: POS transactions. Events (the hosts' links) are logged to files only.
INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, Description)
VALUES (NULL, 'SaveEventInCSVFile', 'false', true, 'Events are also written as CSV files');
-- The hosts' response codes and the card transaction types (IsRefund: it debits the merchant).
INSERT INTO TransactionResponseCode (Code, Description) VALUES
    (0, 'Approved'), (1, 'Refer to card issuer'), (3, 'Invalid merchant'), (4, 'Pick up card'), (5, 'Do not honour'),
    (12, 'Invalid transaction'), (13, 'Invalid amount'), (14, 'Invalid card number'), (25, 'Unable to locate record'),
    (30, 'Format error'), (51, 'Insufficient funds'), (54, 'Expired card'), (55, 'Incorrect PIN'),
    (57, 'Transaction not permitted to cardholder'), (58, 'Transaction not permitted to terminal'),
    (91, 'Issuer or switch inoperative'), (94, 'Duplicate transmission'), (95, 'Reconcile error'), (96, 'System malfunction');
INSERT INTO ActionCodeMada (ActionCode, Description, IsApproved) VALUES
    ('000', 'Approved', true), ('111', 'Invalid card number', false), ('116', 'Insufficient funds', false),
    ('117', 'Incorrect PIN', false), ('302', 'Unable to locate record', false), ('902', 'Invalid transaction', false),
    ('915', 'Reconcile error', false);
INSERT INTO LookupTransactionType (TransactionTypeId, TransactionTypeName, TransactionChannel, IsRefund) VALUES
    (1, 'Sale', 10, false), (2, 'Refund', 10, true), (3, 'Void Sale', 10, true), (4, 'Void Refund', 10, false),
    (11, 'Reversal', 10, true), (35, 'Sale with Installments', 10, false);

-- The POS demo of the README: a bank with an ISO 8583 host (EBS format) and an HTTP host (MPGS) on the bank-host
-- stand-in (start.sh passes its ports: an ISO host of message format N listens on bankhost_port + N), routes of the
-- stand-in's card BINs, a merchant with a terminal and its user pos_demo (password Pos#2024).
INSERT INTO Bank (Code, Name) VALUES ('DEMO', 'Demo Bank');
INSERT INTO BankConfiguration (BankId, IsPos, IsPos_ICS, IsDisputeEnabled) SELECT Id, true, true, true FROM Bank WHERE Code = 'DEMO';
INSERT INTO Host (HostRefId, HostName, BankId, CommunicationMessageFormatId, CommunicationMessageFormatName,
    CommuncationMessageTypeId, ServerIP, ServerPort)
SELECT 17001, 'Demo ISO host (EBS)', Id, 9, 'EBS', 1, '127.0.0.1', :bankhost_port + 9 FROM Bank WHERE Code = 'DEMO'
UNION ALL
SELECT 17002, 'Demo HTTP host (MPGS)', Id, 16, 'MPGS', 2, '127.0.0.1', :bankhost_port FROM Bank WHERE Code = 'DEMO';
-- the BEE (bill payment) server, whose host id the Cube names (BEEConstants.BEESHostID), on the stand-in too
INSERT INTO Host (HostId, HostRefId, HostName, BankId, CommunicationMessageFormatId, CommunicationMessageFormatName,
    CommuncationMessageTypeId, ServerIP, ServerPort)
SELECT 50, 17003, 'Demo BEE server', Id, 22, 'BEE', 2, '127.0.0.1', :bankhost_port FROM Bank WHERE Code = 'DEMO';
INSERT INTO BankHost (BankId, HostRefId) SELECT b.Id, h.HostRefId FROM Bank b JOIN Host h ON h.BankId = b.Id WHERE b.Code = 'DEMO';
INSERT INTO TransactionRoute (BankId, HostRefId, Bin) SELECT Id, 17001, '476173' FROM Bank WHERE Code = 'DEMO'
UNION ALL SELECT Id, 17002, '512345' FROM Bank WHERE Code = 'DEMO';
INSERT INTO Merchant (MerchantId, MerchantName, BankId, AcquirerId, IsTerminalsActive, IsMPGS, IsAuthCaptureMPGS)
SELECT 1700001, 'Demo Shop', Id, '1700001', true, true, true FROM Bank WHERE Code = 'DEMO';
-- its settlement account in the bank's currency, as SaveMerchant gives each merchant (the dashboard reads its currency)
INSERT INTO MerchantSettlement (MerchantRefId, SettCurrency) SELECT MerchantRefId, '818' FROM Merchant WHERE MerchantId = 1700001;
UPDATE Merchant m SET SettlementId = s.Id FROM MerchantSettlement s WHERE s.MerchantRefId = m.MerchantRefId AND m.MerchantId = 1700001;
-- its MPGS account (names and password RC4-encrypted; no URL: the host record's address is used)
INSERT INTO MPGSAccount (UserName, Password, URL, MerchantName, MerchantRefId, BankHostId)
SELECT '3GGMqi43A+C01cCPkchjTFs=', '9WGTpmUbHfPpoA==', '', '9UGzhhUeIsQ=', m.MerchantRefId, bh.Id
FROM Merchant m JOIN BankHost bh ON bh.BankId = m.BankId AND bh.HostRefId = 17002 WHERE m.MerchantId = 1700001;
INSERT INTO ConfigurationProfiles (ConfigurationVersion) VALUES ('1');
INSERT INTO Terminal (TerminalId, Name, BankId, ConfigurationProfile_Id, Status, IsUpdateNow, AcquirerTerminalId)
SELECT 17000001, 'Demo POS', Id, (SELECT max(Id) FROM ConfigurationProfiles), 1, false, 'DEMO0001' FROM Bank WHERE Code = 'DEMO';
INSERT INTO TerminalMerchant (MerchantRefId, NodeId, IsPrimary)
SELECT m.MerchantRefId, t.NodeId, true FROM Merchant m, Terminal t WHERE m.MerchantId = 1700001 AND t.TerminalId = 17000001;
INSERT INTO UserProfile (UserName, FullName, Status, UserType, IsDeleted, ForceChangePassword, Lang, TerminalNodeId)
SELECT 'pos_demo', 'Demo Cashier', 1, 'Terminal', false, false, 'en', NodeId FROM Terminal WHERE TerminalId = 17000001;
INSERT INTO webpages_Membership (UserId, CreateDate, IsConfirmed, Password, PasswordSalt, PasswordChangedDate)
SELECT UserId, now(), true, 'APJG7Hmifz2SOLgFhunxxTi+jkWvy6cl4X67D1IiFtghU/1b/uMIRbHZ6B2JeNKl+Q==', '', now()
FROM UserProfile WHERE UserName = 'pos_demo';

-- issue 26: the invoice host's lookups: its currencies (by ISO number, named by ISO code), the payment methods of
-- InvoicePaymentMethod and the fields of FieldsEnum that billers' services ask for.
INSERT INTO Currencies (Name, Code, DecimalPlace, NameAr) VALUES
    ('EGP', 818, 2, 'ج.م'), ('LYD', 434, 3, 'د.ل'), ('USD', 840, 2, 'دولار'), ('EUR', 978, 2, 'يورو'),
    ('GBP', 826, 2, 'جنيه إسترليني'), ('SAR', 682, 2, 'ر.س'), ('AED', 784, 2, 'د.إ');
INSERT INTO PaymentMethods (Name, Type) VALUES
    ('Cash', 1), ('Card', 2), ('Check', 3), ('CreditCard', 4), ('Tahweel', 5), ('RetailOutlet', 6), ('InternetBanking', 7),
    ('QPAY', 8), ('OTP', 9), ('DigitalWallets', 10), ('ChannelPartner', 11), ('LightBox', 12), ('CardTest', 13),
    ('BenefitPaySubscription', 14);
INSERT INTO Fields (Name, DataType, PlaceHolder) VALUES
    ('InvoiceNumber', 'string', 'Invoice number'), ('Amount', 'decimal', 'Amount'), ('MobileNumber', 'string', 'Mobile number'),
    ('ReferenceNumber1', 'string', 'Reference number'), ('Month', 'string', 'Month'), ('PolicyNumber', 'string', 'Policy number'),
    ('BusinessCaseNo', 'string', 'Business case number'), ('AccountName', 'string', 'Account name');
-- issue 23: the SMS gateways and the mail server (all on the SMS/SMTP stand-in, ports SMS_PORT and SMTP_PORT of
-- settings.env; ActiveSMSApi names the gateway in use: VODAFONE, IVAS, SmartSMSGateway, TWILIO or MOMOPay), and the
-- bank templates of the transaction SMS and the users' e-mails that each new bank gets.
INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, Description) VALUES
    (NULL, 'ActiveSMSApi', 'VODAFONE', true, 'The SMS gateway in use (a bank may name its own)'),
    (NULL, 'VodafoneServiceUrl', 'http://127.0.0.1:8700/vodafone', true, 'Vodafone Web2SMS address'),
    (NULL, 'VodafoneSMSAccountId', 'SOLRANEX', true, 'Vodafone Web2SMS account'),
    (NULL, 'VodafoneSMSPassword', 'SolranexSms', true, 'Vodafone Web2SMS password'),
    (NULL, 'VodafoneSMSSenderName', 'SOLRANEX', true, 'Sender name of the SMS'),
    (NULL, 'VodafoneSecretKey', 'SolranexSmsSecret', true, 'Key of the Vodafone requests'' secure hash'),
    (NULL, 'IvasServiceUrl', 'http://127.0.0.1:8700/ivas', true, 'Ivas SMS address'),
    (NULL, 'IvasSMSEmail', 'sms@solranex.local', true, 'Ivas SMS user'),
    (NULL, 'IvasSMSpassword', 'SolranexSms', true, 'Ivas SMS password'),
    (NULL, 'SmartSMSGatewayServiceUrl', 'http://127.0.0.1:8700/smart', true, 'Smart SMS gateway address'),
    (NULL, 'SmartSMSGatewayUsername', 'SOLRANEX', true, 'Smart SMS gateway user'),
    (NULL, 'SmartSMSGatewayPassword', 'SolranexSms', true, 'Smart SMS gateway password'),
    (NULL, 'SmartSMSGatewaySenderId', 'SOLRANEX', true, 'Smart SMS gateway sender'),
    (NULL, 'TwilioApiUrl', 'http://127.0.0.1:8700', true, 'Twilio REST API address'),
    (NULL, 'TwilioAccountSID', 'AC00000000000000000000000000000000', true, 'Twilio account'),
    (NULL, 'TwilioAuthToken', 'SolranexSmsToken', true, 'Twilio token'),
    (NULL, 'TwilioFromNumber', '+15005550006', true, 'Twilio sender number'),
    (NULL, 'SmtpHost', '127.0.0.1', true, 'Mail server'),
    (NULL, 'SmtpPort', '8725', true, 'Mail server port'),
    (NULL, 'SmtpSenderEmail', 'no-reply@solranex.local', true, 'Sender of the e-mails'),
    (NULL, 'SendSMSWithTransactionSale', 'true', false, 'Send the card holder an SMS of each sale'),
    (NULL, 'SendSMSWithTransactionVoid', 'true', false, 'Send the card holder an SMS of each void'),
    (NULL, 'TransactionSMSTemplate', 'You paid {Amount} to {MerchantName} ({MerchantID}) with card {PAN}. Reference {ReferenceNumber}.', false, 'SMS of a sale'),
    (NULL, 'TransactionSMSTemplateVoid', 'Your payment of {Amount} to {MerchantName} ({MerchantID}) was voided. Reference {ReferenceNumber}.', false, 'SMS of a void'),
    (NULL, 'UserCreationSubjectEmailTemplate', 'Your {BankName} portal account', false, 'Subject of a new user''s e-mail'),
    (NULL, 'UserCreationBodyEmailTemplate', 'Dear {FullName}, your user name is {UserName} and your password is {Password}. Please change it when you first sign in.', false, 'Body of a new user''s e-mail'),
    (NULL, 'UserResetPasswordSubjectEmailTemplate', 'Your {BankName} portal password', false, 'Subject of a password reset e-mail'),
    (NULL, 'UserResetPasswordBodyEmailTemplate', 'Dear {FullName}, the new password of {UserName} is {Password}. Please change it when you next sign in.', false, 'Body of a password reset e-mail');
-- issue 23: the system preference by which the dashboards call a merchant or terminal active (one approved transaction
-- since 2024).
INSERT INTO SystemPrefrences (ActivityTransactionThreshold, ActivityIsCount, DateFrom, DateTo, BankId)
VALUES (1, true, '2024-01-01', '2099-12-31', NULL);

-- issue 14: the PWMS (Meeza Digital wallet) service the merchant operations call (its stand-in, PWMS_PORT) with the
-- Cube's channel at it, and the merchant category codes a merchant must have one of.
INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, Description) VALUES
    (NULL, 'PWMSServiceUrl', 'http://127.0.0.1:8400', true, 'The PWMS (Meeza Digital wallet) service: wallets, deposits, fees, OTP transfers'),
    (NULL, 'CubePwmsChannelId', '1', true, 'The Cube''s channel id at the PWMS'),
    (NULL, 'CubePwmsSecretKey', 'SOLRANEXPwmsChannelSecret', true, 'Secret key of the Cube''s channel at the PWMS');
INSERT INTO MerchantCategoryCode (Id, CatName) VALUES
    (5411, 'Grocery Stores, Supermarkets'),
    (5812, 'Eating Places, Restaurants'),
    (5999, 'Miscellaneous and Specialty Retail Stores'),
    (7011, 'Hotels, Motels, Resorts')
ON CONFLICT (Id) DO NOTHING;

-- issue 16: the inventory items' statuses (Stock is a new item's) and the terminal types (TerminalTypes; the devices
-- that are kept in the inventory have InvetoryAllowed; as issue 15 has them, a type already there stays).
INSERT INTO InventoryItemStatus (Id, Name) VALUES (1, 'Stock'), (2, 'Active'), (3, 'In Maintenance'), (4, 'Terminated'), (5, 'Lost');
INSERT INTO TerminalType (Id, TypeName, InvetoryAllowed) VALUES
    (101, 'POS', true), (102, 'MPOS', true), (103, 'E-commerce', false), (104, 'Mini POS', true), (105, 'MOTO', false),
    (106, 'Digital QR', false), (107, 'Meeza Digital', false), (108, 'POS bank', true), (109, 'POS merchant', true),
    (110, 'VPOS', false), (111, 'MPOS smart', true), (112, 'ECR', false), (113, 'TML', false)
ON CONFLICT (Id) DO NOTHING;

-- issue 12: host message formats (Common.Constants.MessageFormat), terminal types (Common.Constants.TerminalTypes) and
-- a few merchant category codes: the drop-downs of the host page and the MDR templates.
INSERT INTO CommunicationMessageFormat (Id, Name) VALUES
    (1, 'Ascii'),
    (2, 'Ascii93'),
    (3, 'IsoCBAxis'),
    (4, 'SelreliaBankNew'),
    (5, 'Iso8583v2'),
    (6, 'MVISA'),
    (7, 'NPS'),
    (8, 'MADA'),
    (9, 'EBS'),
    (10, 'EFinance'),
    (11, 'DRAVOLIN'),
    (12, 'SYRINEX'),
    (13, 'MiGS'),
    (14, 'MIGSV2'),
    (15, 'ICSMIGSEData'),
    (16, 'MPGS'),
    (17, 'CyberSource'),
    (18, 'EPG'),
    (19, 'ApplePay'),
    (20, 'Samsung'),
    (21, 'Benefit'),
    (22, 'BEE'),
    (23, 'FD'),
    (24, 'CYDAREL'),
    (25, 'CYDARELPos'),
    (26, 'RENMETECTouchPoints'),
    (27, 'MerchantPresented'),
    (28, 'MerchantPresentedPush'),
    (29, 'BankNotificationmanagement'),
    (30, 'BankNotificationJSON'),
    (31, 'MOMOPay'),
    (32, 'MOMOPayNotification'),
    (33, 'MOMPayREST'),
    (34, 'MomoPayTransfer'),
    (35, 'DiscountTransfer'),
    (36, 'YellowBirdDelivery'),
    (37, 'NTF1'),
    (38, 'PayS2S'),
    (39, 'Braronia_ECRTLES'),
    (40, 'QR'),
    (41, 'Thales'),
    (42, 'Phone'),
    (43, 'ECommerce'),
    (44, 'HttpIso87Ascii'),
    (45, 'Selrelia8583'),
    (46, 'Coral8583'),
    (47, 'MessageSpec'),
    (48, 'Base1'),
    (49, 'ALVAVEX'),
    (50, 'Superfive'),
    (51, 'Eichrom'),
    (52, 'SampleTCPMessageFormat');
INSERT INTO TerminalType (Id, TypeName) VALUES
    (101, 'POS'),
    (102, 'MPOS'),
    (103, 'ECOMM_TERMINAL'),
    (104, 'MiniPOS'),
    (105, 'MOTO'),
    (106, 'DigitalQR'),
    (107, 'Mezanex_Digital'),
    (108, 'POSBANK'),
    (109, 'POSMerchant'),
    (110, 'VPOS'),
    (111, 'MPOSSmart'),
    (112, 'ECR'),
    (113, 'TML')
ON CONFLICT (Id) DO NOTHING;
INSERT INTO MerchantCategoryCode (Id, CatName) VALUES
    (4111, 'Transportation'),
    (5411, 'Grocery Stores, Supermarkets'),
    (5732, 'Electronics Stores'),
    (5812, 'Eating Places, Restaurants'),
    (5999, 'Miscellaneous Retail Stores')
ON CONFLICT (Id) DO NOTHING;
-- issue 19: the folder of the settlement reports (the Cube writes them, the portal hands them out) and the types of the
-- manual transactions on a merchant's balance (IsRefund: it debits the merchant).
INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, Description)
VALUES (NULL, 'PathToSaveManualSettlementReports', '/tmp/solranex/settlements', true, 'Folder of the merchants'' settlement reports');
INSERT INTO LookupTransactionType (TransactionTypeId, TransactionTypeName, TransactionChannel, IsRefund) VALUES
    (31, 'Dispute Debit', 0, true), (32, 'Dispute Credit', 0, false), (1000, 'Manual Withdrawal', 0, true);

-- issue 18: where MoMo posts the result of a request to pay (the CubeServer's MomoPayCallBack; empty: the poller checks
-- it) and how often the merchants' MoMo shares are transferred from the OVA (the PWMS service: issue 14's rows above).
INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, Description) VALUES
    (NULL, 'MomoPayCallBackUrl', 'http://127.0.0.1:8081/Cube/MomoPayCallBack', true, 'The Cube''s address MoMo posts the result of a request to pay to'),
    (NULL, 'MomoPayTransferToMerchantsSeconds', '30', true, 'Seconds between the transfers of the merchants'' MoMo shares from the OVA');
-- The other transaction types of TransactionTypeUtility.TransactionTypeLookupList (balances count the refunding ones as debits).
INSERT INTO LookupTransactionType (TransactionTypeId, TransactionTypeName, IsRefund) VALUES
    (6, 'Meeza Digital Receive (P)', false), (7, 'Meeza Digital Send', false),
    (8, 'Meeza Digital Receive (M)', false), (9, 'Deposit Send', false), (10, 'Deposit Receive', false),
    (12, 'Meeza Digital Refund', true), (13, 'Meeza Digital Refund(M)', true), (14, 'M2M Refund Receive', false),
    (15, 'mVisa P2M', false), (16, 'mVisa P2M Refund', true), (17, 'Sale meeza', false), (18, 'Refund meeza', true),
    (19, 'Offline Refund meeza', true), (20, 'Cash', false), (23, 'Authorize Sale', false),
    (24, 'Capture Sale', false), (25, 'Void Authorize', true), (26, 'Authorize Capture', false),
    (27, 'ATM CashOut', false), (28, 'ATM CashIn', false), (29, 'ATM CashOut Reversal', true),
    (33, 'Meeza Authorization', false), (34, 'Meeza Completion', false), (36, 'Cash Collection', false),
    (37, 'Sale Point', false), (38, 'Void Point', true), (39, 'mVisa P2M Reversal', true),
    (40, 'Benefit Sale', false), (998, 'Aggregator Commission', false), (1001, 'Sale MOTO', false);

-- issue 25: the support tickets' problem types and severities
INSERT INTO MerchantRequestTypes (RequestName) VALUES ('Terminal not working'), ('Paper rolls'), ('Settlement'), ('Other');
INSERT INTO SupportTiecktSeverityTypes (Name) VALUES ('Low'), ('Medium'), ('High');
-- issue 25: the NPS (national payment switch) on the bank-host stand-in's ISO 8583 host of message format NPS (7).
INSERT INTO Host (HostRefId, HostName, CommunicationMessageFormatId, CommunicationMessageFormatName, CommuncationMessageTypeId,
    ServerIP, ServerPort)
VALUES (25001, 'NPS (national payment switch)', 7, 'NPS', 1, '127.0.0.1', :bankhost_port + 7);
-- issue 22: the hours (0-23, both included) in which the bulk worker processes the queued bulk terminal files
INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, Description) VALUES
    (NULL, 'BulkHourStart', '0', true, 'First hour of the day in which the bulk worker processes queued bulk files'),
    (NULL, 'BulkHourEnd', '23', true, 'Last hour of the day in which the bulk worker processes queued bulk files');

-- issue 24: the pay page. LightboxURL is its address (PAY_PORT of settings.env; PayInterface's Web.config names the
-- Cube's): card payments return there from 3-D Secure. The pay-page demo of the README: a web shop of the demo bank
-- whose card payments go through the MPGS host with 3-D Secure, with a web terminal taking cards and wallets.
INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, Description)
VALUES (NULL, 'LightboxURL', 'http://127.0.0.1:8082', true, 'The pay page (PayInterface)'),
    (NULL, 'JavaJDKFolderPath', '/usr', true, 'The JDK (bin/java) that runs the touch points encryption library');
INSERT INTO TouchPointAccount (SubMerchantId, SubMerchantName) VALUES ('STORE2400001', 'Demo Web Shop online');
INSERT INTO Merchant (MerchantId, MerchantName, Address1, ContactPersonPhone, BankId, AcquirerId, IsTerminalsActive, IsMPGS,
    IsAuthCaptureMPGS, Enforce3DSecure, IsInvoiceCloud, YallaPay, IsTouchPoint, TouchPointAccountId)
SELECT 2400001, 'Demo Web Shop', 'Cairo', '201001110000', Id, '2400001', true, true, false, true, true, true, true,
    (SELECT max(Id) FROM TouchPointAccount) FROM Bank WHERE Code = 'DEMO';
INSERT INTO MPGSAccount (UserName, Password, URL, MerchantName, MerchantRefId, BankHostId)
SELECT a.UserName, a.Password, a.URL, a.MerchantName, m.MerchantRefId, a.BankHostId
FROM MPGSAccount a JOIN Merchant o ON o.MerchantRefId = a.MerchantRefId AND o.MerchantId = 1700001, Merchant m
WHERE m.MerchantId = 2400001;
INSERT INTO Terminal (TerminalId, Name, BankId, Status, IsCard, IsMVisa, IsPayOnDelivery, YallaPay, WT_PublicKey, TerminalEmail)
SELECT 24000001, 'Demo Web', Id, 1, true, true, true, true, 'DEMOWEBKEY', 'shop@example.com' FROM Bank WHERE Code = 'DEMO';
INSERT INTO TerminalMerchant (MerchantRefId, NodeId, IsPrimary)
SELECT m.MerchantRefId, t.NodeId, true FROM Merchant m, Terminal t WHERE m.MerchantId = 2400001 AND t.TerminalId = 24000001;
-- the demo bank's delivery host (YellowBird), which orders the deliveries of the orders paid on delivery
INSERT INTO Host (HostRefId, HostName, BankId, CommunicationMessageFormatId, CommunicationMessageFormatName,
    CommuncationMessageTypeId, ServerIP, ServerPort)
SELECT 24001, 'Demo delivery host (YellowBird)', Id, 36, 'YellowBirdDelivery', 2, 'http://127.0.0.1/yellowbird', :payhosts_port
FROM Bank WHERE Code = 'DEMO';
INSERT INTO BankHost (BankId, HostRefId) SELECT b.Id, 24001 FROM Bank b WHERE b.Code = 'DEMO';
-- and its loyalty points host (RENMETEC touch points); cards of BIN 400555 (the pay page's touch points cards) go to its
-- MPGS host for what their points do not pay
INSERT INTO Host (HostRefId, HostName, BankId, CommunicationMessageFormatId, CommunicationMessageFormatName,
    CommuncationMessageTypeId, ServerIP, ServerPort)
SELECT 24002, 'Demo touch points host (RENMETEC)', Id, 26, 'RENMETECTouchPoints', 2, 'http://127.0.0.1/touchpoints', :payhosts_port
FROM Bank WHERE Code = 'DEMO';
INSERT INTO BankHost (BankId, HostRefId) SELECT b.Id, 24002 FROM Bank b WHERE b.Code = 'DEMO';
INSERT INTO TransactionRoute (BankId, HostRefId, Bin) SELECT Id, 17002, '400555' FROM Bank WHERE Code = 'DEMO';
-- and the Benefit gateway (its host id is BenefitConstants.BenefitHostId), with the shop's account (password RC4-encrypted)
INSERT INTO Host (HostId, HostRefId, HostName, BankId, CommunicationMessageFormatId, CommunicationMessageFormatName,
    CommuncationMessageTypeId, ServerIP, ServerPort)
SELECT 21, 24003, 'Demo Benefit gateway', Id, 21, 'Benefit', 2, 'http://127.0.0.1/benefit', :payhosts_port FROM Bank WHERE Code = 'DEMO';
INSERT INTO BankHost (BankId, HostRefId) SELECT b.Id, 24003 FROM Bank b WHERE b.Code = 'DEMO';
UPDATE BankConfiguration SET IsBenefit = true WHERE BankId = (SELECT Id FROM Bank WHERE Code = 'DEMO');
INSERT INTO BenefitAccount (MerchantId, TranportalID, ResourceKey, Password) VALUES (2400001, 'TP2400001', 'DEMOKEY', '9WGTpmUbHfPpoA==');

-- issue 21: bulk approvals of approval pipelines: how many merchant edits a bank's checkers may approve a day, and the
-- threads a bulk approval saves with
INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, Description) VALUES
    (NULL, 'DailyLimitEditMerchant', '100', false, 'Approvals of merchant changes a bank''s checkers may make a day'),
    (NULL, 'ThreadCountBulkApprovalSave', '1', true, 'Threads that save the pipelines of a bulk approval (20 at most)');

-- issue 25: the Portal's Vpos takes cards for an e-commerce bank's pay-link merchant with a settlement currency: the
-- demo web shop (issue 24) is one, paid in Egyptian pounds.
UPDATE BankConfiguration SET IsEcommerce = true WHERE BankId = (SELECT Id FROM Bank WHERE Code = 'DEMO');
INSERT INTO MerchantSettlement (MerchantRefId, SettCurrency) SELECT MerchantRefId, '818' FROM Merchant WHERE MerchantId = 2400001;
UPDATE Merchant m SET IsPayLink = true, SettlementId = s.Id FROM MerchantSettlement s
WHERE s.MerchantRefId = m.MerchantRefId AND m.MerchantId = 2400001;

-- Last: the demo bank (issue 17) gets the bank's own conf parameters that SaveBank gives each new bank (its
-- MerchantAppName is what Bank/Fetch reads).
INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, IsEncrypted, Description)
SELECT b.Id, c.ParamKey, c.ParamValue, c.IsSystem, c.IsEncrypted, c.Description
FROM ConfParameter c, Bank b WHERE b.Code = 'DEMO' AND c.BankId IS NULL AND NOT c.IsSystem;

-- issue 24 (h24b): the demo bank's other e-commerce gateways on the bank-host stand-in: CyberSource (cards of BIN 411111)
-- and EPG (BIN 400056), each card authenticated by the gateway its route leads to, and Samsung Pay's server (its payments
-- go through the card's route), Apple Pay (its tokens paid through the MPGS gateway) and Apple Pay's session service
-- (ApplePaySessionURL) for the bank's domain. The web shop takes
-- them: its CyberSource account (names Samsung Pay's service; keys RC4-encrypted), EPG and Apple Pay accounts, and the
-- tokenization (MiGS) that saves its customers' cards.
UPDATE BankConfiguration SET IsEcommerce_ICS = true, Ecommerce_ICS_IsMiGS = true, IsApplePay = true, DomainNames = '127.0.0.1',
    EncryptTo = 'merchant.local.solranex.demo', PartnerMerchantName = 'Demo Bank payments'
WHERE BankId = (SELECT Id FROM Bank WHERE Code = 'DEMO');
INSERT INTO Host (HostRefId, HostName, BankId, CommunicationMessageFormatId, CommunicationMessageFormatName,
    CommuncationMessageTypeId, ServerIP, ServerPort)
SELECT 24004, 'Demo CyberSource gateway', Id, 17, 'CyberSource', 2, '127.0.0.1', :bankhost_port FROM Bank WHERE Code = 'DEMO'
UNION ALL SELECT 24005, 'Demo EPG gateway', Id, 18, 'EPG', 2, '127.0.0.1', :bankhost_port FROM Bank WHERE Code = 'DEMO'
UNION ALL SELECT 24006, 'Demo Samsung Pay', Id, 20, 'Samsung', 2, 'http://127.0.0.1/samsung', :bankhost_port FROM Bank WHERE Code = 'DEMO'
UNION ALL SELECT 24007, 'Demo Apple Pay (MPGS gateway)', Id, 19, 'ApplePay', 2, '127.0.0.1', :bankhost_port FROM Bank WHERE Code = 'DEMO';
INSERT INTO BankHost (BankId, HostRefId) SELECT b.Id, h.HostRefId FROM Bank b JOIN Host h ON h.BankId = b.Id
WHERE b.Code = 'DEMO' AND h.HostRefId IN (24004, 24005, 24006, 24007);
INSERT INTO MPGSAccount (UserName, Password, URL, MerchantName, MerchantRefId, BankHostId)
SELECT a.UserName, a.Password, a.URL, a.MerchantName, m.MerchantRefId, bh.Id
FROM MPGSAccount a JOIN Merchant o ON o.MerchantRefId = a.MerchantRefId AND o.MerchantId = 1700001, Merchant m
JOIN BankHost bh ON bh.BankId = m.BankId AND bh.HostRefId = 24007 WHERE m.MerchantId = 2400001;
INSERT INTO TransactionRoute (BankId, HostRefId, Bin) SELECT Id, 24004, '411111' FROM Bank WHERE Code = 'DEMO'
UNION ALL SELECT Id, 24005, '400056' FROM Bank WHERE Code = 'DEMO';
INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, Description)
VALUES (NULL, 'ApplePaySessionURL', format('http://127.0.0.1:%s/applepay/paymentSession', :bankhost_port), true, 'Apple Pay''s payment session service');
INSERT INTO EPGAccount (MerchantRefId, UserName, Password, Customer) SELECT MerchantRefId, 'shop2400001', '1HSZuSclHg==', 'Demo'
FROM Merchant WHERE MerchantId = 2400001;
INSERT INTO ApplePayAccount (InternalMerchantIdentifier) VALUES ('merchant.local.solranex.demo.2400001');
INSERT INTO TokenizationAccount (OperatorId, TokenizationType) VALUES ('2400001', 3);
UPDATE Merchant SET IsCyberSource = true, IsEPG = true, EPGAccountId = (SELECT max(Id) FROM EPGAccount),
    ApplePayAccountId = (SELECT max(Id) FROM ApplePayAccount), TokenizationAccountId = (SELECT max(Id) FROM TokenizationAccount)
WHERE MerchantId = 2400001;
INSERT INTO CyberSourceAccount (MerchantId, KeyId, SecretKey, SamsungPayServiceId, MerchantRefId, BankHostId)
SELECT 'gzDO+XZmXA==', '0nfToiMvQKauobXy7qo=', '0jaooyU7O6TWxvGuu8gadVG2tGBbj2Nj5xrzeMZuv+reqBpx', 'SPAY2400001', m.MerchantRefId, bh.Id
FROM Merchant m JOIN BankHost bh ON bh.BankId = m.BankId AND bh.HostRefId = 24004 WHERE m.MerchantId = 2400001;
-- The Host ids given by hand above (21, 50): the next host added takes an id after them.
SELECT setval(pg_get_serial_sequence('host', 'hostid'), (SELECT max(HostId) FROM Host)) AS next_host_id_after;
