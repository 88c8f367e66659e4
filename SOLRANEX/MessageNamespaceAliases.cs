// The DB helpers name these message namespaces by their last part (e.g. SMSLogMessages.SearchSmsLogReq)
// while importing only Common.Message; these aliases make that form resolve.
global using ApprovalPipelineMessages = Common.Message.ApprovalPipelineMessages;
global using AuditLogMessagess = Common.Message.AuditLogMessagess;
global using SMSLogMessages = Common.Message.SMSLogMessages;
global using SystemLogMessages = Common.Message.SystemLogMessages;
global using TransactionRouteMessages = Common.Message.TransactionRouteMessages;
