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
    (NULL, 'DefaultCurrencyCode', 'EGP', false, 'Default currency of the bank'),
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
-- issue 18: where MoMo posts the result of a request to pay (the CubeServer's MomoPayCallBack; empty: the poller checks
-- it), how often the merchants' MoMo shares are transferred from the OVA, and the PWMS wallet service (stubs/PwmsStandIn)
-- with the Cube's channel id and secret key there.
INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, Description) VALUES
    (NULL, 'MomoPayCallBackUrl', 'http://127.0.0.1:8081/Cube/MomoPayCallBack', true, 'The Cube''s address MoMo posts the result of a request to pay to'),
    (NULL, 'MomoPayTransferToMerchantsSeconds', '30', true, 'Seconds between the transfers of the merchants'' MoMo shares from the OVA'),
    (NULL, 'PWMSServiceUrl', 'http://127.0.0.1:8801', true, 'The PWMS wallet service (fees, OTP transfers)'),
    (NULL, 'CubePwmsChannelId', '1', true, 'The Cube''s channel id at the PWMS service'),
    (NULL, 'CubePwmsSecretKey', 'SOLRANEXPwmsSecret', true, 'The secret the Cube''s requests to the PWMS service are hashed with');
-- The transaction types of TransactionTypeUtility.TransactionTypeLookupList (balances count the refunding ones as debits).
INSERT INTO TransactionTypeLookup (TransactionTypeId, TransactionTypeName, IsRefund) VALUES
    (1, 'Sale', false), (2, 'Refund', true), (3, 'Void Sale', true), (4, 'Void Refund', false), (6, 'Meeza Digital Receive (P)', false),
    (7, 'Meeza Digital Send', false), (8, 'Meeza Digital Receive (M)', false), (9, 'Deposit Send', false), (10, 'Deposit Receive', false),
    (11, 'Reversal', true), (12, 'Meeza Digital Refund', true), (13, 'Meeza Digital Refund(M)', true), (14, 'M2M Refund Receive', false),
    (15, 'mVisa P2M', false), (16, 'mVisa P2M Refund', true), (17, 'Sale meeza', false), (18, 'Refund meeza', true),
    (19, 'Offline Refund meeza', true), (20, 'Cash', false), (23, 'Authorize Sale', false), (24, 'Capture Sale', false),
    (25, 'Void Authorize', true), (26, 'Authorize Capture', false), (27, 'ATM CashOut', false), (28, 'ATM CashIn', false),
    (29, 'ATM CashOut Reversal', true), (31, 'Dispute Debit', true), (32, 'Dispute Credit', false), (33, 'Meeza Authorization', false),
    (34, 'Meeza Completion', false), (35, 'Sale with Installments', false), (36, 'Cash Collection', false), (37, 'Sale Point', false),
    (38, 'Void Point', true), (39, 'mVisa P2M Reversal', true), (40, 'Benefit Sale', false), (998, 'Aggregator Commission', false),
    (1001, 'Sale MOTO', false);
