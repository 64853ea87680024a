-- User groups (et_grade): SqlDbGrade.cs. Users is counted from et_user; one grade at most is the default.
DELIMITER //

-- The GradeId of a group name, or 0.
CREATE PROCEDURE ET_GRADE_GETID(IN Name VARCHAR(255), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = COALESCE((SELECT g.GradeId FROM et_grade g WHERE g.Name = TRIM(Name)), 0);
END //

-- Read by position: 0 GradeId, 1 Name, 2 Remark, 3 Users, 4 IsDefault.
CREATE PROCEDURE ET_GRADE_DETAIL(IN GradeId INT, OUT ReturnValue INT)
BEGIN
  SELECT g.GradeId, g.Name, g.Remark, (SELECT COUNT(*) FROM et_user u WHERE u.GradeId = g.GradeId) AS Users, g.IsDefault
    FROM et_grade g WHERE g.GradeId = GradeId;
  SET ReturnValue = 0;
END //

-- 0 ok, 1 name exists, 2 empty name. A new default grade takes the mark from the others.
CREATE PROCEDURE ET_GRADE_ADD(IN Name VARCHAR(255), IN Remark VARCHAR(4000), IN IsDefault TINYINT, OUT ReturnValue INT)
BEGIN
  IF Name IS NULL OR TRIM(Name) = '' THEN
    SET ReturnValue = 2;
  ELSEIF EXISTS (SELECT 1 FROM et_grade g WHERE g.Name = TRIM(Name)) THEN
    SET ReturnValue = 1;
  ELSE
    INSERT INTO et_grade (Name, Remark, IsDefault) VALUES (TRIM(Name), Remark, IsDefault = 1);
    IF IsDefault = 1 THEN
      UPDATE et_grade g SET g.IsDefault = 0 WHERE g.GradeId <> LAST_INSERT_ID();
    END IF;
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 name used by another group, 2 empty name. Same default rule as ADD.
CREATE PROCEDURE ET_GRADE_EDIT(IN GradeId INT, IN Name VARCHAR(255), IN Remark VARCHAR(4000), IN IsDefault TINYINT,
  OUT ReturnValue INT)
BEGIN
  IF Name IS NULL OR TRIM(Name) = '' THEN
    SET ReturnValue = 2;
  ELSEIF EXISTS (SELECT 1 FROM et_grade g WHERE g.Name = TRIM(Name) AND g.GradeId <> GradeId) THEN
    SET ReturnValue = 1;
  ELSE
    UPDATE et_grade g SET g.Name = TRIM(Name), g.Remark = Remark, g.IsDefault = (IsDefault = 1) WHERE g.GradeId = GradeId;
    IF IsDefault = 1 THEN
      UPDATE et_grade g SET g.IsDefault = 0 WHERE g.GradeId <> GradeId;
    END IF;
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 target missing. Moves every user of GradeId into TargetId.
CREATE PROCEDURE ET_GRADE_MOVE(IN GradeId INT, IN TargetId INT, OUT ReturnValue INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM et_grade g WHERE g.GradeId = TargetId) THEN
    SET ReturnValue = 1;
  ELSE
    UPDATE et_user u SET u.GradeId = TargetId WHERE u.GradeId = GradeId;
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 missing, 2 the default group, 3 still has users. Its permission rows go with it.
CREATE PROCEDURE ET_GRADE_DELETE(IN GradeId INT, OUT ReturnValue INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM et_grade g WHERE g.GradeId = GradeId) THEN
    SET ReturnValue = 1;
  ELSEIF EXISTS (SELECT 1 FROM et_grade g WHERE g.GradeId = GradeId AND g.IsDefault = 1) THEN
    SET ReturnValue = 2;
  ELSEIF EXISTS (SELECT 1 FROM et_user u WHERE u.GradeId = GradeId) THEN
    SET ReturnValue = 3;
  ELSE
    DELETE p FROM et_popem p WHERE p.OwnerType = 1 AND p.OwnerId = GradeId;
    DELETE g FROM et_grade g WHERE g.GradeId = GradeId;
    SET ReturnValue = 0;
  END IF;
END //

CREATE PROCEDURE ET_GRADE_LIST(OUT ReturnValue INT)
BEGIN
  SELECT g.GradeId, g.Name, g.Remark, (SELECT COUNT(*) FROM et_user u WHERE u.GradeId = g.GradeId) AS Users, g.IsDefault,
      IF(g.IsDefault = 1, '是', '否') AS IsDefaultName
    FROM et_grade g ORDER BY g.GradeId;
  SET ReturnValue = FOUND_ROWS();
END //

DELIMITER ;
