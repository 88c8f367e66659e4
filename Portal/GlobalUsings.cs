// The portal's controllers name the message-layer enums (SuccessEnum, LookupEntities, CountEntities) without importing
// their namespace; this makes that form resolve across the portal.
global using Framework.Definitions;
// GlobalEnum's enums (BulkDisputeStatus, BulkDisputeApprovedStatus, Language) are named the same way.
global using static SOLRANEX.Utilities.GlobalEnum;
// The controllers name the audit enums of AdvancedAuditing.Enums under other spellings too (after `using AdvancedAuditing.Models;`).
global using AuditingLevel = AdvancedAuditing.Enums.AuditingLevel;
global using AuditingLevelEnum = AdvancedAuditing.Enums.AuditingLevel;
global using AuditingLevels = AdvancedAuditing.Enums.AuditingLevel;
global using GlobalConstants = AdvancedAuditing.Enums;
global using OperationType = AdvancedAuditing.Enums.OperationType;
global using AuditOperationType = AdvancedAuditing.Enums.OperationType;
global using AuditingOperationTypes = AdvancedAuditing.Enums.OperationType;
// ... and the role names of Portal.Base.PortalRoles under other class names.
global using SystemRole = Portal.Base.PortalRoles;
global using SystemRoles = Portal.Base.PortalRoles;
global using UserType = Portal.Base.PortalRoles;
