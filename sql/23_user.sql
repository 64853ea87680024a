-- Users (et_user) and their extension values (et_user_value): SqlDbUser.cs. State: 0 offline, 1 online, 2 hidden,
-- 3 busy. Used (the size of the user's files) and Messages (his unread messages) are computed when read.
-- Lists never return Password.
DELIMITER //

-- The UserId of a name, or 0.
CREATE PROCEDURE ET_USER_GETID(IN Username VARCHAR(50), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = COALESCE((SELECT u.UserId FROM et_user u WHERE u.Username = TRIM(Username)), 0);
END //

-- The number of users.
CREATE PROCEDURE ET_USER_GETCOUNT(OUT ReturnValue INT)
BEGIN
  SET ReturnValue = (SELECT COUNT(*) FROM et_user u);
END //

-- The space used by an anonymous uploader (his IP address): column 0, bytes.
CREATE PROCEDURE ET_USER_GETUSED(IN OwnerIP VARCHAR(45), OUT ReturnValue INT)
BEGIN
  SELECT CAST(COALESCE(SUM(f.Length), 0) AS SIGNED) AS Used FROM et_file f WHERE f.OwnerId = 0 AND f.OwnerIP = OwnerIP;
  SET ReturnValue = 0;
END //

-- Read by position: 0 UserId, 1 GradeId, 2 LevelId, 3 Username, 4 Password, 5 Email, 6 Sex, 7 Birthday, 8 Capacity,
-- 9 Used, 10 Header, 11 State, 12 IP, 13 First, 14 Last, 15 Messages (unread).
CREATE PROCEDURE ET_USER_DETAIL(IN UserId INT, OUT ReturnValue INT)
BEGIN
  SELECT u.UserId, u.GradeId, u.LevelId, u.Username, u.Password, u.Email, u.Sex, u.Birthday, u.Capacity,
      CAST((SELECT COALESCE(SUM(f.Length), 0) FROM et_file f WHERE f.OwnerId = u.UserId) AS SIGNED) AS Used,
      u.Header, u.State, u.IP, u.First, u.Last,
      (SELECT COUNT(*) FROM et_message m WHERE m.RecvId = u.UserId AND m.State <> 1) AS Messages
    FROM et_user u WHERE u.UserId = UserId;
  SET ReturnValue = 0;
END //

-- The user's extension values, one row per value (a multi-valued item has several rows).
CREATE PROCEDURE ET_USER_GETITEM(IN UserId INT, OUT ReturnValue INT)
BEGIN
  SELECT v.UserId, v.ExtandId, e.Name AS ExtandName, v.Value AS ExtandValue
    FROM et_user_value v JOIN et_extand e ON e.ExtandId = v.ExtandId
    WHERE v.UserId = UserId
    ORDER BY v.ExtandId, v.ValueId;
  SET ReturnValue = (SELECT COUNT(*) FROM et_user_value v JOIN et_extand e ON e.ExtandId = v.ExtandId WHERE v.UserId = UserId);
END //

-- 0 registered, 1 name taken, 2 empty name. GradeId / LevelId 0 take the default grade / level; Capacity is the
-- level's. The caller learns the new user only from the rows affected, so nothing is written unless it succeeds.
CREATE PROCEDURE ET_USER_ADD(IN Username VARCHAR(50), IN Password VARCHAR(512), IN Email VARCHAR(100), IN Sex INT,
  IN Birthday DATETIME, IN Header VARCHAR(255), IN State INT, IN GradeId INT, IN LevelId INT, IN IP VARCHAR(45),
  OUT ReturnValue INT)
BEGIN
  DECLARE v_Name VARCHAR(50) DEFAULT TRIM(COALESCE(Username, ''));
  DECLARE v_GradeId INT DEFAULT COALESCE(GradeId, 0);
  DECLARE v_LevelId INT DEFAULT COALESCE(LevelId, 0);
  IF v_Name = '' THEN
    SET ReturnValue = 2;
  ELSEIF EXISTS (SELECT 1 FROM et_user u WHERE u.Username = v_Name) THEN
    SET ReturnValue = 1;
  ELSE
    IF v_GradeId = 0 THEN
      SET v_GradeId = COALESCE((SELECT MIN(g.GradeId) FROM et_grade g WHERE g.IsDefault = 1), 0);
    END IF;
    IF v_LevelId = 0 THEN
      SET v_LevelId = COALESCE((SELECT MIN(l.LevelId) FROM et_level l WHERE l.IsDefault = 1), 0);
    END IF;
    INSERT INTO et_user (GradeId, LevelId, Username, Password, Email, Sex, Birthday, Capacity, Header, State, IP, First, Last)
      VALUES (v_GradeId, v_LevelId, v_Name, Password, NULLIF(Email, ''), COALESCE(Sex, 0),
        IF(YEAR(Birthday) < 1000, NULL, Birthday),
        COALESCE((SELECT l.Capacity FROM et_level l WHERE l.LevelId = v_LevelId), 0),
        NULLIF(Header, ''), COALESCE(State, 0), IP, NOW(), NOW());
    SET ReturnValue = 0;
  END IF;
END //

-- Adds one extension value to a user (by name) and item (by name); does nothing when either is missing.
CREATE PROCEDURE ET_USER_SETITEM(IN Username VARCHAR(50), IN ExtandName VARCHAR(50), IN ExtandValue VARCHAR(1000),
  OUT ReturnValue INT)
BEGIN
  DECLARE v_UserId INT DEFAULT (SELECT u.UserId FROM et_user u WHERE u.Username = TRIM(Username));
  DECLARE v_ExtandId INT DEFAULT (SELECT e.ExtandId FROM et_extand e WHERE e.Name = TRIM(ExtandName));
  IF v_UserId IS NULL OR v_ExtandId IS NULL THEN
    SET ReturnValue = 1;
  ELSE
    INSERT INTO et_user_value (UserId, ExtandId, Value) VALUES (v_UserId, v_ExtandId, COALESCE(ExtandValue, ''));
    SET ReturnValue = 0;
  END IF;
END //

-- Overwrites the whole row. 0 updated, 1 Capacity (when it changes) above the storages' total, 2 name used by another
-- user, 3 empty name, 4 no such user. HasExtand = 1 clears the extension values first (the caller re-adds them
-- when the call affected rows; the UPDATE always matches the user's row).
CREATE PROCEDURE ET_USER_EDIT(IN UserId INT, IN Username VARCHAR(50), IN Password VARCHAR(512), IN Email VARCHAR(100),
  IN Sex INT, IN Birthday DATETIME, IN Header VARCHAR(255), IN State INT, IN GradeId INT, IN LevelId INT,
  IN Capacity BIGINT, IN IP VARCHAR(45), IN HasExtand INT, IN Last DATETIME, OUT ReturnValue INT)
BEGIN
  DECLARE v_Name VARCHAR(50) DEFAULT TRIM(COALESCE(Username, ''));
  DECLARE v_Capacity BIGINT DEFAULT (SELECT u.Capacity FROM et_user u WHERE u.UserId = UserId);
  IF v_Capacity IS NULL THEN
    SET ReturnValue = 4;
  ELSEIF v_Name = '' THEN
    SET ReturnValue = 3;
  ELSEIF EXISTS (SELECT 1 FROM et_user u WHERE u.Username = v_Name AND u.UserId <> UserId) THEN
    SET ReturnValue = 2;
  ELSEIF COALESCE(Capacity, 0) <> v_Capacity
      AND COALESCE(Capacity, 0) > (SELECT COALESCE(SUM(s.Capacity), 0) FROM et_storage s) THEN
    SET ReturnValue = 1;
  ELSE
    IF HasExtand = 1 THEN
      DELETE v FROM et_user_value v WHERE v.UserId = UserId;
    END IF;
    UPDATE et_user u SET u.Username = v_Name, u.Password = Password, u.Email = NULLIF(Email, ''), u.Sex = COALESCE(Sex, 0),
        u.Birthday = IF(YEAR(Birthday) < 1000, NULL, Birthday), u.Header = NULLIF(Header, ''), u.State = COALESCE(State, 0),
        u.GradeId = COALESCE(GradeId, 0), u.LevelId = COALESCE(LevelId, 0), u.Capacity = COALESCE(Capacity, 0), u.IP = IP,
        u.Last = IF(YEAR(Last) < 1000 OR Last IS NULL, u.Last, Last)
      WHERE u.UserId = UserId;
    SET ReturnValue = 0;
  END IF;
END //

-- 0 deleted, 1 no such user. His extension values and his own permission rows go with him; his files, folders and
-- messages stay.
CREATE PROCEDURE ET_USER_DELETE(IN UserId INT, OUT ReturnValue INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM et_user u WHERE u.UserId = UserId) THEN
    SET ReturnValue = 1;
  ELSE
    DELETE v FROM et_user_value v WHERE v.UserId = UserId;
    DELETE p FROM et_popem p WHERE p.OwnerType = 3 AND p.OwnerId = UserId;
    DELETE u FROM et_user u WHERE u.UserId = UserId;
    SET ReturnValue = 0;
  END IF;
END //

-- Every category with the number of the user's files in it (State 1).
CREATE PROCEDURE ET_USER_STAT(IN UserId INT, OUT ReturnValue INT)
BEGIN
  SELECT c.ClassId, c.Name, c.Remark, c.Icon, c.Url, COUNT(f.FileId) AS Resources
    FROM et_class c LEFT JOIN et_file f ON f.ClassId = c.ClassId AND f.OwnerId = UserId AND f.State = 1
    GROUP BY c.ClassId, c.Name, c.Remark, c.Icon, c.Url
    ORDER BY c.ClassId;
  SET ReturnValue = (SELECT COUNT(*) FROM et_class c);
END //

-- Fills t_user_rows with the users shown by the lists (no Password; Header defaults to p_DefaultHeader).
-- p_Key searches Username and Email (and the extension values when p_Extand = 1); GradeId / LevelId 0 mean any,
-- any other value is exact (-1 matches nothing); p_Minute > 0 keeps the users seen in the last p_Minute minutes
-- who are not hidden.
CREATE PROCEDURE et_sp_user_rows(IN p_Key VARCHAR(255), IN p_Extand INT, IN p_GradeId INT, IN p_LevelId INT,
  IN p_Minute INT, IN p_DefaultHeader VARCHAR(255))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS t_user_rows;
  CREATE TEMPORARY TABLE t_user_rows AS
    SELECT u.UserId, u.GradeId, COALESCE(g.Name, '') AS GradeName, u.LevelId, COALESCE(l.Name, '') AS LevelName,
        u.Username, COALESCE(u.Email, '') AS Email, u.Sex,
        CASE u.Sex WHEN 1 THEN '男' WHEN 2 THEN '女' ELSE '未知' END AS SexName, u.Birthday,
        u.Capacity, CAST((SELECT COALESCE(SUM(f.Length), 0) FROM et_file f WHERE f.OwnerId = u.UserId) AS SIGNED) AS Used,
        COALESCE(NULLIF(u.Header, ''), p_DefaultHeader, '') AS Header, u.State,
        CASE u.State WHEN 1 THEN '在线' WHEN 2 THEN '隐身' WHEN 3 THEN '忙碌' ELSE '离线' END AS StateName,
        COALESCE(u.IP, '') AS IP, u.First, u.Last
      FROM et_user u
      LEFT JOIN et_grade g ON g.GradeId = u.GradeId
      LEFT JOIN et_level l ON l.LevelId = u.LevelId
      WHERE (COALESCE(p_GradeId, 0) = 0 OR u.GradeId = p_GradeId)
        AND (COALESCE(p_LevelId, 0) = 0 OR u.LevelId = p_LevelId)
        AND (COALESCE(p_Minute, 0) <= 0 OR (u.Last >= NOW() - INTERVAL p_Minute MINUTE AND u.State <> 2))
        AND (p_Key IS NULL OR TRIM(p_Key) = ''
          OR u.Username LIKE CONCAT('%', TRIM(p_Key), '%') OR u.Email LIKE CONCAT('%', TRIM(p_Key), '%')
          OR (p_Extand = 1 AND EXISTS (SELECT 1 FROM et_user_value v
                WHERE v.UserId = u.UserId AND v.Value LIKE CONCAT('%', TRIM(p_Key), '%'))));
END //

-- Searched users, ordered by the (checked) Order, default Username; SqlDb keeps one page.
CREATE PROCEDURE ET_USER_LIST(IN `Key` VARCHAR(255), IN Extand INT, IN GradeId INT, IN LevelId INT, IN `Order` VARCHAR(255),
  IN DefaultHeader VARCHAR(255), OUT ReturnValue INT)
BEGIN
  CALL et_sp_user_rows(`Key`, Extand, GradeId, LevelId, 0, DefaultHeader);
  SET ReturnValue = (SELECT COUNT(*) FROM t_user_rows);
  CALL et_sp_select('t_user_rows', et_fn_order(`Order`,
    'UserId,GradeId,GradeName,LevelId,LevelName,Username,Email,Sex,SexName,Birthday,Capacity,Used,Header,State,StateName,IP,First,Last',
    '`Username` ASC'));
  DROP TEMPORARY TABLE t_user_rows;
END //

-- The users of a grade and level (0 = any), by Username; SqlDb keeps one page.
CREATE PROCEDURE ET_USER_SAME(IN GradeId INT, IN LevelId INT, IN DefaultHeader VARCHAR(255), OUT ReturnValue INT)
BEGIN
  CALL et_sp_user_rows(NULL, 0, GradeId, LevelId, 0, DefaultHeader);
  SET ReturnValue = (SELECT COUNT(*) FROM t_user_rows);
  CALL et_sp_select('t_user_rows', '`Username` ASC');
  DROP TEMPORARY TABLE t_user_rows;
END //

-- The users seen (signed in) in the last Minute minutes, except hidden ones, latest first; SqlDb keeps one page.
CREATE PROCEDURE ET_USER_ONLINE(IN Minute INT, IN DefaultHeader VARCHAR(255), OUT ReturnValue INT)
BEGIN
  CALL et_sp_user_rows(NULL, 0, 0, 0, GREATEST(COALESCE(Minute, 0), 1), DefaultHeader);
  SET ReturnValue = (SELECT COUNT(*) FROM t_user_rows);
  CALL et_sp_select('t_user_rows', '`Last` DESC, `Username` ASC');
  DROP TEMPORARY TABLE t_user_rows;
END //

DELIMITER ;
