-- Procedures of SOLRANEX.DBHelper.UserNotificationDBHelper: the notification a merchant's and terminal's users get of
-- an approved transaction (ExecuteTransaction), answered with its id.
CREATE OR REPLACE FUNCTION solranex_UserNotificationInsert(id bigint DEFAULT NULL, date timestamp DEFAULT NULL,
    transid bigint DEFAULT NULL, "to" varchar DEFAULT NULL, toname varchar DEFAULT NULL, "from" varchar DEFAULT NULL,
    fromname varchar DEFAULT NULL, merchantrefid int DEFAULT NULL, message varchar DEFAULT NULL, messagear varchar DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO UserNotification (Date, TransId, "To", ToName, "From", FromName, MerchantRefId, Message, MessageAr)
    VALUES (coalesce($2, now()), $3, $4, $5, $6, $7, $8, $9, $10)
    RETURNING Id
$$ LANGUAGE sql;
