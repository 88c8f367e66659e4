-- Procedures of the users' DB helpers: UserProfileDBHelper, WebPagesMembershipDBHelper, LoginTrialsDetailsDBHelper,
-- LoginVerificationsDBHelper. A user profile is answered with UserTypeDescription, the name of its role.

CREATE OR REPLACE VIEW UserProfileView AS
    SELECT p.*, coalesce(r.RoleName, p.UserType) AS UserTypeDescription
    FROM UserProfile p LEFT JOIN webpages_Roles r ON r.RoleName = p.UserType;

CREATE OR REPLACE FUNCTION solranex_UserProfileSelect(userid int DEFAULT NULL, withdeleted boolean DEFAULT false)
RETURNS SETOF UserProfileView AS $$
    SELECT * FROM UserProfileView v
    WHERE v.UserId = solranex_UserProfileSelect.userid
      AND (coalesce(withdeleted, false) OR NOT v.IsDeleted)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_UserProfileSelectByUserName(username varchar DEFAULT NULL)
RETURNS SETOF UserProfileView AS $$
    SELECT * FROM UserProfileView v WHERE lower(v.UserName) = lower(solranex_UserProfileSelectByUserName.username)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_UserProfileSelectByMerchantRefId(merchantrefid int DEFAULT NULL)
RETURNS SETOF UserProfileView AS $$
    SELECT * FROM UserProfileView v
    WHERE v.MerchantRefId = solranex_UserProfileSelectByMerchantRefId.merchantrefid AND NOT v.IsDeleted
    ORDER BY v.UserId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_UserProfileSelectByTerminalNodeId(terminalnodeid int DEFAULT NULL)
RETURNS SETOF UserProfileView AS $$
    SELECT * FROM UserProfileView v
    WHERE v.TerminalNodeId = solranex_UserProfileSelectByTerminalNodeId.terminalnodeid AND NOT v.IsDeleted
    ORDER BY v.UserId
$$ LANGUAGE sql;

-- Inserts a profile; a profile that exists only as the bare account of its membership (Status 0, see
-- solranex_WebPagesMembershipInsert) is completed instead. Answers the user id.
CREATE OR REPLACE FUNCTION solranex_UserProfileInsert(username varchar DEFAULT NULL, fullname varchar DEFAULT NULL,
    email varchar DEFAULT NULL, phone varchar DEFAULT NULL, lastactivitydate timestamp DEFAULT NULL, isonline boolean DEFAULT NULL,
    isdeleted boolean DEFAULT false, bankid bigint DEFAULT NULL, terminalnodeid int DEFAULT NULL, status int DEFAULT 0,
    usertype varchar DEFAULT NULL, merchantbranchid bigint DEFAULT NULL, merchantrefid int DEFAULT NULL,
    notificationmethod int DEFAULT NULL, forcechangepassword boolean DEFAULT NULL, expirationdate timestamp DEFAULT NULL,
    fbtoken text DEFAULT NULL, currentsessionid varchar DEFAULT NULL, lang varchar DEFAULT NULL, createdbyuserid int DEFAULT NULL)
RETURNS int AS $$
DECLARE
    id int;
BEGIN
    SELECT p.UserId INTO id FROM UserProfile p
    WHERE lower(p.UserName) = lower(solranex_UserProfileInsert.username) AND p.Status = 0 AND p.FullName IS NULL;
    IF id IS NULL THEN
        INSERT INTO UserProfile (UserName) VALUES (solranex_UserProfileInsert.username) RETURNING UserId INTO id;
    END IF;
    UPDATE UserProfile p
    SET FullName = solranex_UserProfileInsert.fullname, Email = solranex_UserProfileInsert.email, Phone = solranex_UserProfileInsert.phone,
        LastActivityDate = solranex_UserProfileInsert.lastactivitydate, IsOnline = solranex_UserProfileInsert.isonline,
        IsDeleted = coalesce(solranex_UserProfileInsert.isdeleted, false), BankId = solranex_UserProfileInsert.bankid,
        TerminalNodeId = solranex_UserProfileInsert.terminalnodeid, Status = coalesce(solranex_UserProfileInsert.status, 0),
        UserType = solranex_UserProfileInsert.usertype, MerchantBranchId = solranex_UserProfileInsert.merchantbranchid,
        MerchantRefId = solranex_UserProfileInsert.merchantrefid, NotificationMethod = solranex_UserProfileInsert.notificationmethod,
        ForceChangePassword = solranex_UserProfileInsert.forcechangepassword, ExpirationDate = solranex_UserProfileInsert.expirationdate,
        FBToken = solranex_UserProfileInsert.fbtoken, CurrentSessionId = solranex_UserProfileInsert.currentsessionid,
        Lang = solranex_UserProfileInsert.lang, CreatedByUserId = solranex_UserProfileInsert.createdbyuserid
    WHERE p.UserId = id;
    RETURN id;
END
$$ LANGUAGE plpgsql;

CREATE OR REPLACE FUNCTION solranex_UserProfileUpdate(userid int DEFAULT NULL, username varchar DEFAULT NULL, fullname varchar DEFAULT NULL,
    email varchar DEFAULT NULL, phone varchar DEFAULT NULL, lastactivitydate timestamp DEFAULT NULL, isonline boolean DEFAULT NULL,
    isdeleted boolean DEFAULT false, bankid bigint DEFAULT NULL, terminalnodeid int DEFAULT NULL, status int DEFAULT 0,
    usertype varchar DEFAULT NULL, merchantbranchid bigint DEFAULT NULL, merchantrefid int DEFAULT NULL,
    notificationmethod int DEFAULT NULL, forcechangepassword boolean DEFAULT NULL, expirationdate timestamp DEFAULT NULL,
    fbtoken text DEFAULT NULL, currentsessionid varchar DEFAULT NULL, lang varchar DEFAULT NULL, createdbyuserid int DEFAULT NULL)
RETURNS SETOF int AS $$
    UPDATE UserProfile p
    SET UserName = coalesce(solranex_UserProfileUpdate.username, p.UserName), FullName = solranex_UserProfileUpdate.fullname,
        Email = solranex_UserProfileUpdate.email, Phone = solranex_UserProfileUpdate.phone,
        LastActivityDate = solranex_UserProfileUpdate.lastactivitydate, IsOnline = solranex_UserProfileUpdate.isonline,
        IsDeleted = coalesce(solranex_UserProfileUpdate.isdeleted, false), BankId = solranex_UserProfileUpdate.bankid,
        TerminalNodeId = solranex_UserProfileUpdate.terminalnodeid, Status = coalesce(solranex_UserProfileUpdate.status, 0),
        UserType = solranex_UserProfileUpdate.usertype, MerchantBranchId = solranex_UserProfileUpdate.merchantbranchid,
        MerchantRefId = solranex_UserProfileUpdate.merchantrefid, NotificationMethod = solranex_UserProfileUpdate.notificationmethod,
        ForceChangePassword = solranex_UserProfileUpdate.forcechangepassword, ExpirationDate = solranex_UserProfileUpdate.expirationdate,
        FBToken = solranex_UserProfileUpdate.fbtoken, CurrentSessionId = solranex_UserProfileUpdate.currentsessionid,
        Lang = solranex_UserProfileUpdate.lang, CreatedByUserId = solranex_UserProfileUpdate.createdbyuserid
    WHERE p.UserId = solranex_UserProfileUpdate.userid
    RETURNING p.UserId
$$ LANGUAGE sql;

-- Membership accounts (SOLRANEX.Security.WebPagesMembershipProvider).
CREATE OR REPLACE FUNCTION solranex_WebPagesMembershipSelectByUserName(username varchar DEFAULT NULL)
RETURNS SETOF webpages_Membership AS $$
    SELECT m.* FROM webpages_Membership m JOIN UserProfile p ON p.UserId = m.UserId
    WHERE lower(p.UserName) = lower(solranex_WebPagesMembershipSelectByUserName.username)
$$ LANGUAGE sql;

-- Creates the account of a user name, with the bare profile (Status 0) that solranex_UserProfileInsert completes when
-- the user name has no profile yet. Answers the user id.
CREATE OR REPLACE FUNCTION solranex_WebPagesMembershipInsert(username varchar DEFAULT NULL, createdate timestamp DEFAULT NULL,
    confirmationtoken varchar DEFAULT NULL, isconfirmed boolean DEFAULT false, lastpasswordfailuredate timestamp DEFAULT NULL,
    passwordfailuressincelastsuccess int DEFAULT 0, password varchar DEFAULT NULL, passwordchangeddate timestamp DEFAULT NULL,
    passwordsalt varchar DEFAULT '', passwordverificationtoken varchar DEFAULT NULL,
    passwordverificationtokenexpirationdate timestamp DEFAULT NULL)
RETURNS int AS $$
DECLARE
    id int;
BEGIN
    SELECT p.UserId INTO id FROM UserProfile p WHERE lower(p.UserName) = lower(solranex_WebPagesMembershipInsert.username);
    IF id IS NULL THEN
        INSERT INTO UserProfile (UserName) VALUES (solranex_WebPagesMembershipInsert.username) RETURNING UserId INTO id;
    END IF;
    INSERT INTO webpages_Membership (UserId, CreateDate, ConfirmationToken, IsConfirmed, LastPasswordFailureDate,
        PasswordFailuresSinceLastSuccess, Password, PasswordChangedDate, PasswordSalt, PasswordVerificationToken,
        PasswordVerificationTokenExpirationDate)
    VALUES (id, coalesce(createdate, now()), confirmationtoken, isconfirmed, lastpasswordfailuredate,
        coalesce(passwordfailuressincelastsuccess, 0), password, passwordchangeddate, coalesce(passwordsalt, ''),
        passwordverificationtoken, passwordverificationtokenexpirationdate);
    RETURN id;
END
$$ LANGUAGE plpgsql;

CREATE OR REPLACE FUNCTION solranex_WebPagesMembershipUpdate(userid int DEFAULT NULL, createdate timestamp DEFAULT NULL,
    confirmationtoken varchar DEFAULT NULL, isconfirmed boolean DEFAULT false, lastpasswordfailuredate timestamp DEFAULT NULL,
    passwordfailuressincelastsuccess int DEFAULT 0, password varchar DEFAULT NULL, passwordchangeddate timestamp DEFAULT NULL,
    passwordsalt varchar DEFAULT '', passwordverificationtoken varchar DEFAULT NULL,
    passwordverificationtokenexpirationdate timestamp DEFAULT NULL)
RETURNS SETOF int AS $$
    UPDATE webpages_Membership m
    SET CreateDate = solranex_WebPagesMembershipUpdate.createdate, ConfirmationToken = solranex_WebPagesMembershipUpdate.confirmationtoken,
        IsConfirmed = solranex_WebPagesMembershipUpdate.isconfirmed,
        LastPasswordFailureDate = solranex_WebPagesMembershipUpdate.lastpasswordfailuredate,
        PasswordFailuresSinceLastSuccess = coalesce(solranex_WebPagesMembershipUpdate.passwordfailuressincelastsuccess, 0),
        Password = coalesce(solranex_WebPagesMembershipUpdate.password, m.Password),
        PasswordChangedDate = solranex_WebPagesMembershipUpdate.passwordchangeddate,
        PasswordSalt = coalesce(solranex_WebPagesMembershipUpdate.passwordsalt, ''),
        PasswordVerificationToken = solranex_WebPagesMembershipUpdate.passwordverificationtoken,
        PasswordVerificationTokenExpirationDate = solranex_WebPagesMembershipUpdate.passwordverificationtokenexpirationdate
    WHERE m.UserId = solranex_WebPagesMembershipUpdate.userid
    RETURNING m.UserId
$$ LANGUAGE sql;

-- Failed sign-in trials.
CREATE OR REPLACE FUNCTION solranex_LoginTrialsDetailsInsert(userid bigint DEFAULT NULL, datetime timestamp DEFAULT NULL,
    ipaddress varchar DEFAULT NULL, notes text DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO LoginTrialsDetails (UserId, DateTime, IpAddress, Notes)
    VALUES (userid, coalesce(datetime, now()), ipaddress, notes)
    RETURNING Id
$$ LANGUAGE sql;

-- The user's trials within the last minutes.
CREATE OR REPLACE FUNCTION solranex_LoginTrialsDetailsSelectByUserId(userid bigint DEFAULT NULL, lastminutes int DEFAULT 30)
RETURNS SETOF LoginTrialsDetails AS $$
    SELECT * FROM LoginTrialsDetails t
    WHERE t.UserId = solranex_LoginTrialsDetailsSelectByUserId.userid
      AND t.DateTime >= now()::timestamp - make_interval(mins => coalesce(lastminutes, 30))
    ORDER BY t.DateTime
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_RestUserLoginTrialDetailsByUserId(userid bigint DEFAULT NULL)
RETURNS SETOF bigint AS $$
    DELETE FROM LoginTrialsDetails t WHERE t.UserId = solranex_RestUserLoginTrialDetailsByUserId.userid RETURNING t.Id
$$ LANGUAGE sql;

-- Sign-in verification codes. Time comes as a date-time (TDS time) of which the time of day is kept.
CREATE OR REPLACE FUNCTION solranex_LoginVerificationsInsert(userid int DEFAULT NULL, message text DEFAULT NULL,
    verifactioncode varchar DEFAULT NULL, date timestamp DEFAULT NULL, "time" timestamp DEFAULT NULL, expirytime timestamp DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO LoginVerification (UserId, Message, VerifactionCode, Date, Time, ExpiryTime)
    VALUES (userid, message, verifactioncode, date, "time"::time::interval, expirytime)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_LoginVerificationsUpdate(id bigint DEFAULT NULL, userid int DEFAULT NULL, message text DEFAULT NULL,
    verifactioncode varchar DEFAULT NULL, date timestamp DEFAULT NULL, "time" timestamp DEFAULT NULL, expirytime timestamp DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE LoginVerification v
    SET UserId = solranex_LoginVerificationsUpdate.userid, Message = solranex_LoginVerificationsUpdate.message,
        VerifactionCode = solranex_LoginVerificationsUpdate.verifactioncode, Date = solranex_LoginVerificationsUpdate.date,
        Time = solranex_LoginVerificationsUpdate."time"::time::interval, ExpiryTime = solranex_LoginVerificationsUpdate.expirytime
    WHERE v.Id = solranex_LoginVerificationsUpdate.id
    RETURNING v.Id
$$ LANGUAGE sql;

-- Answers the user's code when it matches and has not expired at the server's time, and uses it up (a code signs in once).
CREATE OR REPLACE FUNCTION solranex_CheckLoginVerficationCode(userid int DEFAULT NULL, verificationcode varchar DEFAULT NULL,
    serverdatetime timestamp DEFAULT NULL)
RETURNS SETOF bigint AS $$
    UPDATE LoginVerification v SET ExpiryTime = coalesce(serverdatetime, now())
    WHERE v.UserId = solranex_CheckLoginVerficationCode.userid
      AND v.VerifactionCode = solranex_CheckLoginVerficationCode.verificationcode
      AND v.ExpiryTime > coalesce(serverdatetime, now())
    RETURNING v.Id
$$ LANGUAGE sql;

-- The portal's user search (User/Search): filters left empty match all; includedeleted false leaves the deleted users
-- out; a merchant sees its users and its terminals' users; an aggregator the users of its merchants.
CREATE OR REPLACE FUNCTION solranex_UserProfileSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT 0, username varchar DEFAULT NULL,
    fullname varchar DEFAULT NULL, email varchar DEFAULT NULL, phone varchar DEFAULT NULL, isonline boolean DEFAULT false,
    terminalnodeid int DEFAULT NULL, usertype varchar DEFAULT NULL, merchantrefid bigint DEFAULT NULL,
    merchantrefidtogetterminals int DEFAULT 0, includedeleted boolean DEFAULT false, status int DEFAULT NULL,
    aggregatorid int DEFAULT NULL)
RETURNS TABLE (UserId int, UserName varchar, FullName varchar, Email varchar, Phone varchar, LastActivityDate timestamp,
    IsOnline boolean, IsDeleted boolean, BankId bigint, TerminalNodeId int, Status int, UserType varchar,
    MerchantBranchId bigint, UserTypeDescription varchar, MerchantRefId int, NotificationMethod int,
    ForceChangePassword boolean, ExpirationDate timestamp, CreatedByUserId int, CreatedByUserName varchar,
    AuditsCount int, TotalCount int) AS $$
    SELECT v.UserId, v.UserName, v.FullName, v.Email, v.Phone, v.LastActivityDate, v.IsOnline, v.IsDeleted, v.BankId,
        v.TerminalNodeId, v.Status, v.UserType, v.MerchantBranchId, v.UserTypeDescription, v.MerchantRefId,
        v.NotificationMethod, v.ForceChangePassword, v.ExpirationDate, v.CreatedByUserId, c.UserName,
        (SELECT count(*) FROM Audits a WHERE a.UserId = v.UserId)::int, (count(*) OVER ())::int
    FROM UserProfileView v LEFT JOIN UserProfile c ON c.UserId = v.CreatedByUserId
    WHERE (coalesce(solranex_UserProfileSearch.bankid, 0) = 0 OR v.BankId = solranex_UserProfileSearch.bankid)
      AND (nullif(solranex_UserProfileSearch.username, '') IS NULL OR v.UserName ILIKE '%' || solranex_UserProfileSearch.username || '%')
      AND (nullif(solranex_UserProfileSearch.fullname, '') IS NULL OR v.FullName ILIKE '%' || solranex_UserProfileSearch.fullname || '%')
      AND (nullif(solranex_UserProfileSearch.email, '') IS NULL OR v.Email ILIKE '%' || solranex_UserProfileSearch.email || '%')
      AND (nullif(solranex_UserProfileSearch.phone, '') IS NULL OR v.Phone ILIKE '%' || solranex_UserProfileSearch.phone || '%')
      AND (NOT coalesce(solranex_UserProfileSearch.isonline, false) OR v.IsOnline)
      AND (coalesce(solranex_UserProfileSearch.terminalnodeid, 0) = 0 OR v.TerminalNodeId = solranex_UserProfileSearch.terminalnodeid)
      AND (nullif(solranex_UserProfileSearch.usertype, '') IS NULL OR v.UserType = solranex_UserProfileSearch.usertype)
      AND (coalesce(solranex_UserProfileSearch.merchantrefid, 0) = 0 OR v.MerchantRefId = solranex_UserProfileSearch.merchantrefid)
      AND (coalesce(solranex_UserProfileSearch.merchantrefidtogetterminals, 0) = 0
           OR v.MerchantRefId = solranex_UserProfileSearch.merchantrefidtogetterminals
           OR v.TerminalNodeId IN (SELECT tm.NodeId FROM TerminalMerchant tm
                                   WHERE tm.MerchantRefId = solranex_UserProfileSearch.merchantrefidtogetterminals))
      AND (coalesce(solranex_UserProfileSearch.includedeleted, false) OR NOT v.IsDeleted)
      AND (solranex_UserProfileSearch.status IS NULL OR v.Status = solranex_UserProfileSearch.status)
      AND (coalesce(solranex_UserProfileSearch.aggregatorid, 0) = 0 OR v.MerchantRefId IN
           (SELECT m.MerchantRefId FROM Merchant m WHERE m.MerchantRefId = solranex_UserProfileSearch.aggregatorid
                OR m.AggregatorId = solranex_UserProfileSearch.aggregatorid))
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'username' THEN v.UserName WHEN 'fullname' THEN v.FullName WHEN 'email' THEN v.Email
                WHEN 'usertype' THEN v.UserType END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'username' THEN v.UserName WHEN 'fullname' THEN v.FullName WHEN 'email' THEN v.Email
                WHEN 'usertype' THEN v.UserType END END DESC,
        v.UserId DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- The pipeline operations (Common.Constants.PipelineOperations) an approver or auditor may act on.
CREATE OR REPLACE FUNCTION solranex_ApprovalModuleAccessSelectByUserId(userid int DEFAULT NULL)
RETURNS SETOF ApprovalModuleAccess AS $$
    SELECT * FROM ApprovalModuleAccess a WHERE a.UserId = solranex_ApprovalModuleAccessSelectByUserId.userid ORDER BY a.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION SOLRANEX_ApprovalModuleAccessInsert(pipelineoperation int DEFAULT NULL, userid int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO ApprovalModuleAccess (UserId, PipelineOperation) VALUES (userid, pipelineoperation) RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION SOLRANEX_ApprovalModuleAccessUpdate(id bigint DEFAULT NULL, pipelineoperation int DEFAULT NULL,
    userid int DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE ApprovalModuleAccess a SET PipelineOperation = SOLRANEX_ApprovalModuleAccessUpdate.pipelineoperation,
        UserId = SOLRANEX_ApprovalModuleAccessUpdate.userid
    WHERE a.Id = SOLRANEX_ApprovalModuleAccessUpdate.id
    RETURNING a.Id
$$ LANGUAGE sql;

-- By id, or (id NULL) all of a user's.
CREATE OR REPLACE FUNCTION SOLRANEX_ApprovalModuleAccessDelete(userid int DEFAULT NULL, id bigint DEFAULT NULL)
RETURNS SETOF bigint AS $$
    DELETE FROM ApprovalModuleAccess a
    WHERE (SOLRANEX_ApprovalModuleAccessDelete.id IS NOT NULL AND a.Id = SOLRANEX_ApprovalModuleAccessDelete.id)
       OR (SOLRANEX_ApprovalModuleAccessDelete.id IS NULL AND a.UserId = SOLRANEX_ApprovalModuleAccessDelete.userid)
    RETURNING a.Id
$$ LANGUAGE sql;
