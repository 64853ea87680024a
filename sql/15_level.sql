-- User levels (et_level): SqlDbLevel.cs. Users is counted from et_user; one level at most is the default.
-- A level's Capacity (bytes, 0 = no limit) may not exceed the system's total space, SUM(et_storage.Capacity).
DELIMITER //

-- The LevelId of a level name, or 0.
CREATE PROCEDURE ET_LEVEL_GETID(IN Name VARCHAR(255), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = COALESCE((SELECT l.LevelId FROM et_level l WHERE l.Name = TRIM(Name)), 0);
END //

-- The LevelId of the (first) level of this Type (1 anonymous, 2 super administrator), or 0.
CREATE PROCEDURE ET_LEVEL_GETSPECIAL(IN Type INT, OUT ReturnValue INT)
BEGIN
  SET ReturnValue = COALESCE((SELECT MIN(l.LevelId) FROM et_level l WHERE l.Type = Type), 0);
END //

-- Read by position: 0 LevelId, 1 Name, 2 Remark, 3 Type, 4 Lock, 5 SetConfig, 6 SetUser, 7 SetRegister, 8 SetFile,
-- 9 Capacity, 10 Users, 11 IsDefault.
CREATE PROCEDURE ET_LEVEL_DETAIL(IN LevelId INT, OUT ReturnValue INT)
BEGIN
  SELECT l.LevelId, l.Name, l.Remark, l.Type, l.`Lock`, l.SetConfig, l.SetUser, l.SetRegister, l.SetFile, l.Capacity,
      (SELECT COUNT(*) FROM et_user u WHERE u.LevelId = l.LevelId) AS Users, l.IsDefault
    FROM et_level l WHERE l.LevelId = LevelId;
  SET ReturnValue = 0;
END //

-- 0 ok, 1 Capacity larger than the system's total space, 2 name exists, 3 empty name. Lock is not sent: 0.
CREATE PROCEDURE ET_LEVEL_ADD(IN Name VARCHAR(255), IN Remark VARCHAR(4000), IN Type INT, IN SetConfig TINYINT,
  IN SetUser TINYINT, IN SetRegister TINYINT, IN SetFile TINYINT, IN Capacity BIGINT, IN IsDefault TINYINT,
  OUT ReturnValue INT)
BEGIN
  IF Name IS NULL OR TRIM(Name) = '' THEN
    SET ReturnValue = 3;
  ELSEIF EXISTS (SELECT 1 FROM et_level l WHERE l.Name = TRIM(Name)) THEN
    SET ReturnValue = 2;
  ELSEIF Capacity > (SELECT COALESCE(SUM(s.Capacity), 0) FROM et_storage s) THEN
    SET ReturnValue = 1;
  ELSE
    INSERT INTO et_level (Name, Remark, Type, `Lock`, SetConfig, SetUser, SetRegister, SetFile, Capacity, IsDefault)
      VALUES (TRIM(Name), Remark, COALESCE(Type, 0), 0, SetConfig = 1, SetUser = 1, SetRegister = 1, SetFile = 1,
              COALESCE(Capacity, 0), IsDefault = 1);
    IF IsDefault = 1 THEN
      UPDATE et_level l SET l.IsDefault = 0 WHERE l.LevelId <> LAST_INSERT_ID();
    END IF;
    SET ReturnValue = 0;
  END IF;
END //

-- Codes as ADD (2 = name used by another level). Type is kept as stored (GETSPECIAL relies on it); Lock is not sent.
CREATE PROCEDURE ET_LEVEL_EDIT(IN LevelId INT, IN Name VARCHAR(255), IN Remark VARCHAR(4000), IN Type INT,
  IN SetConfig TINYINT, IN SetUser TINYINT, IN SetRegister TINYINT, IN SetFile TINYINT, IN Capacity BIGINT,
  IN IsDefault TINYINT, OUT ReturnValue INT)
BEGIN
  IF Name IS NULL OR TRIM(Name) = '' THEN
    SET ReturnValue = 3;
  ELSEIF EXISTS (SELECT 1 FROM et_level l WHERE l.Name = TRIM(Name) AND l.LevelId <> LevelId) THEN
    SET ReturnValue = 2;
  ELSEIF Capacity > (SELECT COALESCE(SUM(s.Capacity), 0) FROM et_storage s) THEN
    SET ReturnValue = 1;
  ELSE
    UPDATE et_level l SET l.Name = TRIM(Name), l.Remark = Remark, l.SetConfig = (SetConfig = 1), l.SetUser = (SetUser = 1),
      l.SetRegister = (SetRegister = 1), l.SetFile = (SetFile = 1), l.Capacity = COALESCE(Capacity, 0),
      l.IsDefault = (IsDefault = 1)
      WHERE l.LevelId = LevelId;
    IF IsDefault = 1 THEN
      UPDATE et_level l SET l.IsDefault = 0 WHERE l.LevelId <> LevelId;
    END IF;
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 target missing, 2 target is the anonymous level. Moves every user of LevelId into TargetId.
CREATE PROCEDURE ET_LEVEL_MOVE(IN LevelId INT, IN TargetId INT, OUT ReturnValue INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM et_level l WHERE l.LevelId = TargetId) THEN
    SET ReturnValue = 1;
  ELSEIF EXISTS (SELECT 1 FROM et_level l WHERE l.LevelId = TargetId AND l.Type = 1) THEN
    SET ReturnValue = 2;
  ELSE
    UPDATE et_user u SET u.LevelId = TargetId WHERE u.LevelId = LevelId;
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 missing, 2 locked, 3 still has users. Its permission rows go with it.
CREATE PROCEDURE ET_LEVEL_DELETE(IN LevelId INT, OUT ReturnValue INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM et_level l WHERE l.LevelId = LevelId) THEN
    SET ReturnValue = 1;
  ELSEIF EXISTS (SELECT 1 FROM et_level l WHERE l.LevelId = LevelId AND l.`Lock` = 1) THEN
    SET ReturnValue = 2;
  ELSEIF EXISTS (SELECT 1 FROM et_user u WHERE u.LevelId = LevelId) THEN
    SET ReturnValue = 3;
  ELSE
    DELETE p FROM et_popem p WHERE p.OwnerType = 2 AND p.OwnerId = LevelId;
    DELETE l FROM et_level l WHERE l.LevelId = LevelId;
    SET ReturnValue = 0;
  END IF;
END //

-- The DETAIL fields with DbLevel's labels; CapacityName is Base.ToSize's text ("0 B", "1 GB", "1.5 MB").
CREATE PROCEDURE ET_LEVEL_LIST(OUT ReturnValue INT)
BEGIN
  SELECT l.LevelId, l.Name, l.Remark, l.Type, l.`Lock`, l.SetConfig, l.SetUser, l.SetRegister, l.SetFile, l.Capacity,
      (SELECT COUNT(*) FROM et_user u WHERE u.LevelId = l.LevelId) AS Users, l.IsDefault,
      CASE l.Type WHEN 1 THEN '匿名用户' WHEN 2 THEN '超级管理员' WHEN 3 THEN '分组管理员' ELSE '普通' END AS TypeName,
      IF(l.`Lock` = 1, '是', '否') AS LockName,
      IF(l.SetConfig = 1, '有', '无') AS ConfigPopem,
      IF(l.SetUser = 1, '有', '无') AS UserPopem,
      IF(l.SetRegister = 1, '有', '无') AS RegisterPopem,
      IF(l.SetFile = 1, '有', '无') AS FilePopem,
      CASE WHEN ABS(l.Capacity) < 1024 THEN CONCAT(l.Capacity, ' B')
        WHEN ABS(l.Capacity) < 1048576 THEN CONCAT(TRIM(TRAILING '.' FROM TRIM(TRAILING '0' FROM ROUND(l.Capacity / 1024, 2))), ' KB')
        WHEN ABS(l.Capacity) < 1073741824 THEN CONCAT(TRIM(TRAILING '.' FROM TRIM(TRAILING '0' FROM ROUND(l.Capacity / 1048576, 2))), ' MB')
        WHEN ABS(l.Capacity) < 1099511627776 THEN CONCAT(TRIM(TRAILING '.' FROM TRIM(TRAILING '0' FROM ROUND(l.Capacity / 1073741824, 2))), ' GB')
        ELSE CONCAT(TRIM(TRAILING '.' FROM TRIM(TRAILING '0' FROM ROUND(l.Capacity / 1099511627776, 2))), ' TB')
      END AS CapacityName,
      IF(l.IsDefault = 1, '是', '否') AS IsDefaultName
    FROM et_level l
    ORDER BY l.LevelId;
  SET ReturnValue = FOUND_ROWS();
END //

DELIMITER ;
