-- Pieces shared by the procedures.
DELIMITER //

-- A user's effective rights on a resource, as a bit mask: 1 Create, 2 Write, 4 Edit, 8 Read, 16 Download.
-- UserId 0 (or a user that no longer exists) is the anonymous level. The super-administrator level (Type 2)
-- has every right. A row for the user himself decides alone; otherwise his grade's and level's rows add up.
CREATE FUNCTION et_fn_rights(p_UserId INT, p_ResourceId INT, p_ResourceType INT) RETURNS INT READS SQL DATA
BEGIN
  DECLARE v_GradeId INT DEFAULT (SELECT u.GradeId FROM et_user u WHERE u.UserId = p_UserId);
  DECLARE v_LevelId INT DEFAULT (SELECT u.LevelId FROM et_user u WHERE u.UserId = p_UserId);
  DECLARE v_Rights INT;
  IF v_LevelId IS NULL THEN
    SET v_GradeId = 0, v_LevelId = (SELECT MIN(l.LevelId) FROM et_level l WHERE l.Type = 1);
  END IF;
  IF (SELECT l.Type FROM et_level l WHERE l.LevelId = v_LevelId) = 2 THEN
    RETURN 31;
  END IF;
  SET v_Rights = (SELECT (p.PopemCreate > 0) | (p.PopemWrite > 0) << 1 | (p.PopemEdit > 0) << 2 | (p.PopemRead > 0) << 3 | (p.PopemDownload > 0) << 4
    FROM et_popem p WHERE p.ResourceType = p_ResourceType AND p.ResourceId = p_ResourceId AND p.OwnerType = 3 AND p.OwnerId = p_UserId AND p_UserId > 0);
  IF v_Rights IS NOT NULL THEN
    RETURN v_Rights;
  END IF;
  RETURN (SELECT COALESCE(BIT_OR((p.PopemCreate > 0) | (p.PopemWrite > 0) << 1 | (p.PopemEdit > 0) << 2 | (p.PopemRead > 0) << 3 | (p.PopemDownload > 0) << 4), 0)
    FROM et_popem p WHERE p.ResourceType = p_ResourceType AND p.ResourceId = p_ResourceId
      AND ((p.OwnerType = 1 AND p.OwnerId = v_GradeId AND v_GradeId > 0) OR (p.OwnerType = 2 AND p.OwnerId = v_LevelId)));
END //

-- The path of a container shown to users: "Storage>" at the root, "Storage>A/B/" inside folder B of folder A.
CREATE FUNCTION et_fn_path(p_StorageId INT, p_FolderId INT) RETURNS VARCHAR(2000) READS SQL DATA
BEGIN
  DECLARE v_Path VARCHAR(2000) DEFAULT '';
  DECLARE v_Id INT DEFAULT p_FolderId;
  DECLARE v_Depth INT DEFAULT 0;
  WHILE v_Id > 0 AND v_Depth < 100 DO
    SET v_Path = CONCAT(COALESCE((SELECT f.Name FROM et_folder f WHERE f.FolderId = v_Id), ''), '/', v_Path);
    SET v_Id = (SELECT f.ParentId FROM et_folder f WHERE f.FolderId = v_Id), v_Depth = v_Depth + 1;
  END WHILE;
  RETURN CONCAT(COALESCE((SELECT s.Name FROM et_storage s WHERE s.StorageId = p_StorageId), ''), '>', v_Path);
END //

-- A sort string such as "Last Desc, Name Asc" made safe for ORDER BY: every term must name one of p_Columns
-- (a comma list) and may end in Asc or Desc; anything else gives p_Default.
CREATE FUNCTION et_fn_order(p_Order VARCHAR(1000), p_Columns VARCHAR(2000), p_Default VARCHAR(1000)) RETURNS VARCHAR(1000) DETERMINISTIC
BEGIN
  DECLARE v_Rest VARCHAR(1000) DEFAULT TRIM(COALESCE(p_Order, ''));
  DECLARE v_Term VARCHAR(1000);
  DECLARE v_Out VARCHAR(1000) DEFAULT '';
  IF v_Rest = '' THEN
    RETURN p_Default;
  END IF;
  WHILE v_Rest <> '' DO
    SET v_Term = TRIM(SUBSTRING_INDEX(v_Rest, ',', 1));
    SET v_Rest = IF(LOCATE(',', v_Rest) > 0, TRIM(SUBSTRING(v_Rest, LOCATE(',', v_Rest) + 1)), '');
    IF v_Term NOT REGEXP '^[A-Za-z_][A-Za-z0-9_]*( +(asc|desc))?$' OR FIND_IN_SET(SUBSTRING_INDEX(v_Term, ' ', 1), p_Columns) = 0 THEN
      RETURN p_Default;
    END IF;
    SET v_Out = CONCAT(v_Out, IF(v_Out = '', '', ', '), '`', SUBSTRING_INDEX(v_Term, ' ', 1), '`', IF(v_Term REGEXP ' desc$', ' DESC', ' ASC'));
  END WHILE;
  RETURN v_Out;
END //

-- Sends the rows of a temporary table (filled by the calling procedure) in the order et_fn_order made safe.
CREATE PROCEDURE et_sp_select(IN p_Table VARCHAR(64), IN p_Order VARCHAR(1000))
BEGIN
  SET @et_sql = CONCAT('SELECT * FROM ', p_Table, ' ORDER BY ', p_Order);
  PREPARE et_stmt FROM @et_sql;
  EXECUTE et_stmt;
  DEALLOCATE PREPARE et_stmt;
END //

-- A new folder or file inherits its parent's permission rows, marked Lock = 1.
CREATE PROCEDURE et_sp_inherit(IN p_FromId INT, IN p_FromType INT, IN p_ToId INT, IN p_ToType INT)
BEGIN
  INSERT IGNORE INTO et_popem (OwnerId, OwnerType, ResourceId, ResourceType, PopemCreate, PopemWrite, PopemEdit, PopemRead, PopemDownload, `Lock`)
    SELECT p.OwnerId, p.OwnerType, p_ToId, p_ToType, p.PopemCreate, p.PopemWrite, p.PopemEdit, p.PopemRead, p.PopemDownload, 1
    FROM et_popem p WHERE p.ResourceId = p_FromId AND p.ResourceType = p_FromType;
END //

DELIMITER ;
