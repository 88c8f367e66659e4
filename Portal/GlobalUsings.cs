// The portal's controllers name the message-layer enums (SuccessEnum, LookupEntities, CountEntities) without importing
// their namespace; this makes that form resolve across the portal.
global using Framework.Definitions;
// GlobalEnum's enums (BulkDisputeStatus, BulkDisputeApprovedStatus, Language) are named the same way.
global using static SOLRANEX.Utilities.GlobalEnum;
