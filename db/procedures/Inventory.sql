-- Procedures of the inventory's DB helpers: InventoryTerminalDBHelper, InventoryTerminalHistoryDBHelper,
-- InventorySIMCardDBHelper, InventoryItems_PaperRollDBHelper, InventoryItems_PaperRollHistoryDBHelper; and of
-- TerminalTypeDBHelper. Deleted items (IsDeleted) are left out of every list. Sort columns may come with a table
-- prefix (IIPR.Id): only the name after the last dot counts.

CREATE OR REPLACE FUNCTION solranex_InventoryTerminalSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, terminalserial varchar DEFAULT NULL, statusid int DEFAULT NULL,
    terminaltypeid int DEFAULT NULL, terminalmodelid int DEFAULT NULL, startdate timestamp DEFAULT NULL,
    enddate timestamp DEFAULT NULL, bankid bigint DEFAULT NULL, aggregatorid bigint DEFAULT NULL)
RETURNS TABLE (Id int, SerialNumber varchar, PurchasedDate timestamp, DeployDate timestamp, StatusId int, IsDeleted boolean,
    TerminalNodeId int, TerminalTypeId int, TerminalModelId int, BankId bigint, TotalCount int, TotalActive int,
    TotalInMaintainence int, TotalStock int, TotalTerminatedLost int) AS $$
    SELECT i.Id, i.SerialNumber, i.PurchasedDate, i.DeployDate, i.StatusId, i.IsDeleted, i.TerminalNodeId, i.TerminalTypeId,
        i.TerminalModelId, i.BankId, (count(*) OVER ())::int,
        (count(*) FILTER (WHERE s.Name = 'Active') OVER ())::int,
        (count(*) FILTER (WHERE s.Name = 'In Maintenance') OVER ())::int,
        (count(*) FILTER (WHERE s.Name = 'Stock') OVER ())::int,
        (count(*) FILTER (WHERE s.Name IN ('Terminated', 'Lost')) OVER ())::int
    FROM InventoryTerminal i LEFT JOIN InventoryItemStatus s ON s.Id = i.StatusId
    WHERE NOT i.IsDeleted
      AND (nullif(terminalserial, '') IS NULL OR i.SerialNumber ILIKE '%' || terminalserial || '%')
      AND (coalesce(solranex_InventoryTerminalSearch.statusid, 0) = 0 OR i.StatusId = solranex_InventoryTerminalSearch.statusid)
      AND (coalesce(solranex_InventoryTerminalSearch.terminaltypeid, 0) = 0 OR i.TerminalTypeId = solranex_InventoryTerminalSearch.terminaltypeid)
      AND (coalesce(solranex_InventoryTerminalSearch.terminalmodelid, 0) = 0 OR i.TerminalModelId = solranex_InventoryTerminalSearch.terminalmodelid)
      AND (startdate IS NULL OR i.PurchasedDate >= startdate::date)
      AND (enddate IS NULL OR i.PurchasedDate < enddate::date + 1)
      AND (coalesce(solranex_InventoryTerminalSearch.bankid, 0) = 0 OR i.BankId = solranex_InventoryTerminalSearch.bankid)
      AND (aggregatorid IS NULL OR i.TerminalNodeId IN
           (SELECT tm.NodeId FROM TerminalMerchant tm WHERE tm.MerchantRefId = aggregatorid))
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE CASE lower(regexp_replace(sortcol, '^.*\.', ''))
            WHEN 'serialnumber' THEN i.SerialNumber END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN CASE lower(regexp_replace(sortcol, '^.*\.', ''))
            WHEN 'serialnumber' THEN i.SerialNumber END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE CASE lower(regexp_replace(sortcol, '^.*\.', ''))
            WHEN 'purchaseddate' THEN i.PurchasedDate WHEN 'deploydate' THEN i.DeployDate END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN CASE lower(regexp_replace(sortcol, '^.*\.', ''))
            WHEN 'purchaseddate' THEN i.PurchasedDate WHEN 'deploydate' THEN i.DeployDate END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN -i.Id ELSE i.Id END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- True when another inventory terminal (not deleted, other id) has the serial number.
CREATE OR REPLACE FUNCTION solranex_InventoryTerminalCheck(id int DEFAULT NULL, serialnumber varchar DEFAULT NULL)
RETURNS boolean AS $$
    SELECT EXISTS (SELECT 1 FROM InventoryTerminal i WHERE NOT i.IsDeleted AND i.Id <> coalesce(solranex_InventoryTerminalCheck.id, 0)
        AND lower(i.SerialNumber) = lower(trim(solranex_InventoryTerminalCheck.serialnumber)))
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InventoryTerminalInsert(serialnumber varchar DEFAULT NULL, purchaseddate timestamp DEFAULT NULL,
    deploydate timestamp DEFAULT NULL, statusid int DEFAULT NULL, isdeleted boolean DEFAULT NULL, terminalnodeid int DEFAULT NULL,
    terminaltypeid int DEFAULT NULL, terminalmodelid int DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO InventoryTerminal (SerialNumber, PurchasedDate, DeployDate, StatusId, IsDeleted, TerminalNodeId, TerminalTypeId,
        TerminalModelId, BankId)
    VALUES (trim(serialnumber), purchaseddate, deploydate, statusid, coalesce(isdeleted, false), terminalnodeid,
        nullif(terminaltypeid, 0), nullif(terminalmodelid, 0), bankid)
    RETURNING Id
$$ LANGUAGE sql;

-- As issue 15's (deploying a terminal ties its inventory item to it), with which it must agree.
CREATE OR REPLACE FUNCTION solranex_InventoryTerminalUpdate(id int DEFAULT NULL, serialnumber varchar DEFAULT NULL,
    purchaseddate timestamp DEFAULT NULL, deploydate timestamp DEFAULT NULL, statusid int DEFAULT NULL,
    isdeleted boolean DEFAULT false, terminalnodeid int DEFAULT NULL, terminaltypeid int DEFAULT NULL,
    terminalmodelid int DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS SETOF int AS $$
    UPDATE InventoryTerminal i
    SET SerialNumber = solranex_InventoryTerminalUpdate.serialnumber, PurchasedDate = solranex_InventoryTerminalUpdate.purchaseddate,
        DeployDate = solranex_InventoryTerminalUpdate.deploydate, StatusId = solranex_InventoryTerminalUpdate.statusid,
        IsDeleted = coalesce(solranex_InventoryTerminalUpdate.isdeleted, false),
        TerminalNodeId = solranex_InventoryTerminalUpdate.terminalnodeid, TerminalTypeId = solranex_InventoryTerminalUpdate.terminaltypeid,
        TerminalModelId = solranex_InventoryTerminalUpdate.terminalmodelid, BankId = solranex_InventoryTerminalUpdate.bankid
    WHERE i.Id = solranex_InventoryTerminalUpdate.id
    RETURNING i.Id
$$ LANGUAGE sql;

-- The inventory terminals deployed on the terminals of a merchant (the helper hands the merchant's ref id as @BankId).
CREATE OR REPLACE FUNCTION solranex_InventoryTerminalSelectForDeploy(bankid int DEFAULT NULL)
RETURNS SETOF InventoryTerminal AS $$
    SELECT i.* FROM InventoryTerminal i
    WHERE NOT i.IsDeleted AND i.TerminalNodeId IN
        (SELECT tm.NodeId FROM TerminalMerchant tm WHERE tm.MerchantRefId = solranex_InventoryTerminalSelectForDeploy.bankid)
    ORDER BY i.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InventoryTerminal_HistoryInsert(action varchar DEFAULT NULL, actiondate timestamp DEFAULT NULL,
    userid bigint DEFAULT NULL, notes varchar DEFAULT NULL, terminalstatusid int DEFAULT NULL, inventoryid int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO InventoryTerminal_History (Action, ActionDate, UserId, Notes, TerminalStatusId, InventoryId)
    VALUES (action, coalesce(actiondate, now()), userid, notes, terminalstatusid, inventoryid)
    RETURNING Id
$$ LANGUAGE sql;

-- What was done to an inventory terminal, and its deployment: the deployment (Terminal/DeployTerminal) writes the
-- terminal's node and deploy date on the item, which shows as the line "Deploy" at that date.
CREATE OR REPLACE FUNCTION solranex_InventoryTerminalHistorySearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, inventoryid int DEFAULT NULL)
RETURNS TABLE (Id bigint, Action varchar, ActionDate timestamp, UserId bigint, Notes varchar, TerminalStatusId int, InventoryId int,
    Status varchar, UserName varchar, TotalCount int) AS $$
    SELECT h.Id, h.Action, h.ActionDate, h.UserId, h.Notes, h.TerminalStatusId, h.InventoryId, s.Name, u.UserName,
        (count(*) OVER ())::int
    FROM (SELECT l.Id, l.Action, l.ActionDate, l.UserId, l.Notes, l.TerminalStatusId, l.InventoryId FROM InventoryTerminal_History l
          WHERE l.InventoryId = solranex_InventoryTerminalHistorySearch.inventoryid
          UNION ALL
          SELECT 0, 'Deploy', i.DeployDate, NULL, ('Deployed as terminal ' || t.TerminalId || coalesce(' - ' || t.Name, ''))::varchar,
              NULL, i.Id
          FROM InventoryTerminal i JOIN Terminal t ON t.NodeId = i.TerminalNodeId
          WHERE i.Id = solranex_InventoryTerminalHistorySearch.inventoryid) h
    LEFT JOIN InventoryItemStatus s ON s.Id = h.TerminalStatusId
    LEFT JOIN UserProfile u ON u.UserId = h.UserId
    ORDER BY CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE h.ActionDate END ASC, CASE WHEN lower(sortdir) = 'desc' THEN h.ActionDate END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN -h.Id ELSE h.Id END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- SIM cards by id or by the terminal they are in, or (both NULL) all of them.
CREATE OR REPLACE FUNCTION solranex_InventorySIMCardSelect(terminalnodeid int DEFAULT NULL, id bigint DEFAULT NULL)
RETURNS SETOF InventorySIMCard AS $$
    SELECT * FROM InventorySIMCard c
    WHERE NOT c.IsDeleted
      AND (solranex_InventorySIMCardSelect.id IS NULL OR c.Id = solranex_InventorySIMCardSelect.id)
      AND (solranex_InventorySIMCardSelect.terminalnodeid IS NULL OR c.TerminalNodeId = solranex_InventorySIMCardSelect.terminalnodeid)
    ORDER BY c.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InventorySIMCardInsert(serialnumber varchar DEFAULT NULL, purchaseddate timestamp DEFAULT NULL,
    deploydate timestamp DEFAULT NULL, statusid int DEFAULT NULL, isdeleted boolean DEFAULT NULL, terminalnodeid int DEFAULT NULL,
    operator varchar DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO InventorySIMCard (SerialNumber, PurchasedDate, DeployDate, StatusId, IsDeleted, TerminalNodeId, Operator, BankId)
    VALUES (trim(serialnumber), purchaseddate, deploydate, statusid, coalesce(isdeleted, false), terminalnodeid, operator, bankid)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InventorySIMCardUpdate(id bigint DEFAULT NULL, serialnumber varchar DEFAULT NULL,
    purchaseddate timestamp DEFAULT NULL, deploydate timestamp DEFAULT NULL, statusid int DEFAULT NULL, isdeleted boolean DEFAULT NULL,
    terminalnodeid int DEFAULT NULL, operator varchar DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE InventorySIMCard c SET SerialNumber = trim(solranex_InventorySIMCardUpdate.serialnumber),
        PurchasedDate = solranex_InventorySIMCardUpdate.purchaseddate, DeployDate = solranex_InventorySIMCardUpdate.deploydate,
        StatusId = solranex_InventorySIMCardUpdate.statusid, IsDeleted = coalesce(solranex_InventorySIMCardUpdate.isdeleted, false),
        TerminalNodeId = solranex_InventorySIMCardUpdate.terminalnodeid, Operator = solranex_InventorySIMCardUpdate.operator,
        BankId = solranex_InventorySIMCardUpdate.bankid
    WHERE c.Id = solranex_InventorySIMCardUpdate.id
    RETURNING c.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InventorySimSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT NULL, serial varchar DEFAULT NULL)
RETURNS TABLE (Id bigint, SerialNumber varchar, PurchasedDate timestamp, DeployDate timestamp, StatusId int, IsDeleted boolean,
    TerminalNodeId int, Operator varchar, BankId bigint, TotalCount int) AS $$
    SELECT c.Id, c.SerialNumber, c.PurchasedDate, c.DeployDate, c.StatusId, c.IsDeleted, c.TerminalNodeId, c.Operator, c.BankId,
        (count(*) OVER ())::int
    FROM InventorySIMCard c
    WHERE NOT c.IsDeleted
      AND (coalesce(solranex_InventorySimSearch.bankid, 0) = 0 OR c.BankId = solranex_InventorySimSearch.bankid)
      AND (nullif(serial, '') IS NULL OR c.SerialNumber ILIKE '%' || serial || '%')
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE CASE lower(regexp_replace(sortcol, '^.*\.', ''))
            WHEN 'serialnumber' THEN c.SerialNumber WHEN 'operator' THEN c.Operator END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN CASE lower(regexp_replace(sortcol, '^.*\.', ''))
            WHEN 'serialnumber' THEN c.SerialNumber WHEN 'operator' THEN c.Operator END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN -c.Id ELSE c.Id END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InventoryItems_PaperRollSelect(id bigint DEFAULT NULL)
RETURNS SETOF InventoryItems_PaperRoll AS $$
    SELECT * FROM InventoryItems_PaperRoll p
    WHERE NOT p.IsDeleted AND (solranex_InventoryItems_PaperRollSelect.id IS NULL OR p.Id = solranex_InventoryItems_PaperRollSelect.id)
    ORDER BY p.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InventoryItems_PaperRollInsert(location varchar DEFAULT NULL, qty int DEFAULT NULL,
    bankid bigint DEFAULT NULL, isdeleted boolean DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO InventoryItems_PaperRoll (Location, Qty, BankId, IsDeleted)
    VALUES (trim(location), coalesce(qty, 0), bankid, coalesce(isdeleted, false))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InventoryItems_PaperRollUpdate(id bigint DEFAULT NULL, location varchar DEFAULT NULL,
    qty int DEFAULT NULL, bankid bigint DEFAULT NULL, isdeleted boolean DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE InventoryItems_PaperRoll p SET Location = trim(solranex_InventoryItems_PaperRollUpdate.location),
        Qty = coalesce(solranex_InventoryItems_PaperRollUpdate.qty, 0), BankId = solranex_InventoryItems_PaperRollUpdate.bankid,
        IsDeleted = coalesce(solranex_InventoryItems_PaperRollUpdate.isdeleted, false)
    WHERE p.Id = solranex_InventoryItems_PaperRollUpdate.id
    RETURNING p.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InventoryPaperRollSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT NULL, location varchar DEFAULT NULL)
RETURNS TABLE (Id bigint, Location varchar, Qty int, BankId bigint, IsDeleted boolean, TotalCount int) AS $$
    SELECT p.Id, p.Location, p.Qty, p.BankId, p.IsDeleted, (count(*) OVER ())::int
    FROM InventoryItems_PaperRoll p
    WHERE NOT p.IsDeleted
      AND (coalesce(solranex_InventoryPaperRollSearch.bankid, 0) = 0 OR p.BankId = solranex_InventoryPaperRollSearch.bankid)
      AND (nullif(solranex_InventoryPaperRollSearch.location, '') IS NULL
           OR p.Location ILIKE '%' || solranex_InventoryPaperRollSearch.location || '%')
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE CASE lower(regexp_replace(sortcol, '^.*\.', ''))
            WHEN 'location' THEN p.Location END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN CASE lower(regexp_replace(sortcol, '^.*\.', ''))
            WHEN 'location' THEN p.Location END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE CASE lower(regexp_replace(sortcol, '^.*\.', ''))
            WHEN 'qty' THEN p.Qty END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN CASE lower(regexp_replace(sortcol, '^.*\.', ''))
            WHEN 'qty' THEN p.Qty END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN -p.Id ELSE p.Id END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InventoryItems_PaperRollHistoryInsert(actiondate timestamp DEFAULT NULL, userid bigint DEFAULT NULL,
    qty int DEFAULT NULL, trxtype varchar DEFAULT NULL, reason varchar DEFAULT NULL, inventory_paperroll_id bigint DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO InventoryItems_PaperRollHistory (ActionDate, UserId, Qty, TrxType, Reason, Inventory_PaperRoll_Id)
    VALUES (coalesce(actiondate, now()), userid, coalesce(qty, 0), trxtype, reason, inventory_paperroll_id)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InventoryPaperRollHistorySearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, inventorypaperrollid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, ActionDate timestamp, UserId bigint, Qty int, TrxType varchar, Reason varchar, Inventory_PaperRoll_Id bigint,
    FullName varchar, Location varchar, TotalCount int) AS $$
    SELECT h.Id, h.ActionDate, h.UserId, h.Qty, h.TrxType, h.Reason, h.Inventory_PaperRoll_Id, u.FullName, p.Location,
        (count(*) OVER ())::int
    FROM InventoryItems_PaperRollHistory h
    JOIN InventoryItems_PaperRoll p ON p.Id = h.Inventory_PaperRoll_Id
    LEFT JOIN UserProfile u ON u.UserId = h.UserId
    WHERE h.Inventory_PaperRoll_Id = solranex_InventoryPaperRollHistorySearch.inventorypaperrollid
    ORDER BY CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE h.Id END ASC, CASE WHEN lower(sortdir) = 'desc' THEN h.Id END DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- Terminal types by id or name; invetoryallowed (when given) keeps those that are (not) kept in the inventory.
CREATE OR REPLACE FUNCTION solranex_TerminalTypeSelect(id int DEFAULT NULL, typename varchar DEFAULT NULL,
    invetoryallowed boolean DEFAULT NULL)
RETURNS SETOF TerminalType AS $$
    SELECT * FROM TerminalType t
    WHERE (solranex_TerminalTypeSelect.id IS NULL OR t.Id = solranex_TerminalTypeSelect.id)
      AND (solranex_TerminalTypeSelect.typename IS NULL OR t.TypeName = solranex_TerminalTypeSelect.typename)
      AND (solranex_TerminalTypeSelect.invetoryallowed IS NULL
           OR coalesce(t.InvetoryAllowed, false) = solranex_TerminalTypeSelect.invetoryallowed)
    ORDER BY t.Id
$$ LANGUAGE sql;

-- (issue 22) The inventory terminal (not deleted) of the serial number.
CREATE OR REPLACE FUNCTION solranex_InventoryTerminalBySerialNumber(serialnumber varchar DEFAULT NULL)
RETURNS SETOF InventoryTerminal AS $$
    SELECT * FROM InventoryTerminal i
    WHERE NOT i.IsDeleted AND lower(i.SerialNumber) = lower(trim(solranex_InventoryTerminalBySerialNumber.serialnumber))
    ORDER BY i.Id LIMIT 1
$$ LANGUAGE sql;
