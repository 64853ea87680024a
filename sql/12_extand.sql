-- User extension fields (et_extand) and their preset values (et_extand_item): SqlDbExtand.cs.
DELIMITER //

-- The ExtandId of a field name, or 0.
CREATE PROCEDURE ET_EXTAND_GETID(IN Name VARCHAR(255), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = COALESCE((SELECT x.ExtandId FROM et_extand x WHERE x.Name = TRIM(Name)), 0);
END //

-- Read by position: 0 ExtandId, 1 Name, 2 Remark, 3 Type, 4 Required, 5 DefaultValue.
CREATE PROCEDURE ET_EXTAND_DETAIL(IN ExtandId INT, OUT ReturnValue INT)
BEGIN
  SELECT x.ExtandId, x.Name, x.Remark, x.Type, x.Required, x.DefaultValue FROM et_extand x WHERE x.ExtandId = ExtandId;
  SET ReturnValue = 0;
END //

-- 0 ok, 1 name exists, 2 empty name.
CREATE PROCEDURE ET_EXTAND_ADD(IN Name VARCHAR(255), IN Remark VARCHAR(4000), IN Type INT, IN Required TINYINT,
  IN DefaultValue VARCHAR(4000), OUT ReturnValue INT)
BEGIN
  IF Name IS NULL OR TRIM(Name) = '' THEN
    SET ReturnValue = 2;
  ELSEIF EXISTS (SELECT 1 FROM et_extand x WHERE x.Name = TRIM(Name)) THEN
    SET ReturnValue = 1;
  ELSE
    INSERT INTO et_extand (Name, Remark, Type, Required, DefaultValue)
      VALUES (TRIM(Name), Remark, COALESCE(Type, 1), Required = 1, DefaultValue);
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 name used by another field, 2 empty name.
CREATE PROCEDURE ET_EXTAND_EDIT(IN ExtandId INT, IN Name VARCHAR(255), IN Remark VARCHAR(4000), IN Type INT,
  IN Required TINYINT, IN DefaultValue VARCHAR(4000), OUT ReturnValue INT)
BEGIN
  IF Name IS NULL OR TRIM(Name) = '' THEN
    SET ReturnValue = 2;
  ELSEIF EXISTS (SELECT 1 FROM et_extand x WHERE x.Name = TRIM(Name) AND x.ExtandId <> ExtandId) THEN
    SET ReturnValue = 1;
  ELSE
    UPDATE et_extand x SET x.Name = TRIM(Name), x.Remark = Remark, x.Type = COALESCE(Type, 1), x.Required = (Required = 1),
      x.DefaultValue = DefaultValue
      WHERE x.ExtandId = ExtandId;
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 missing. Its preset values and the users' values for it go with it.
CREATE PROCEDURE ET_EXTAND_DELETE(IN ExtandId INT, OUT ReturnValue INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM et_extand x WHERE x.ExtandId = ExtandId) THEN
    SET ReturnValue = 1;
  ELSE
    DELETE i FROM et_extand_item i WHERE i.ExtandId = ExtandId;
    DELETE v FROM et_user_value v WHERE v.ExtandId = ExtandId;
    DELETE x FROM et_extand x WHERE x.ExtandId = ExtandId;
    SET ReturnValue = 0;
  END IF;
END //

-- Every field in form order, with DbExtand's labels.
CREATE PROCEDURE ET_EXTAND_LIST(OUT ReturnValue INT)
BEGIN
  SELECT x.ExtandId, x.Name, x.Remark, x.Type, x.Required, x.DefaultValue,
      CASE x.Type WHEN 2 THEN '下拉框' WHEN 3 THEN '多选框' WHEN 4 THEN '文本框' ELSE '输入框' END AS TypeName,
      IF(x.Required = 1, '不能为空', '可为空') AS RequiredName
    FROM et_extand x ORDER BY x.ExtandId;
  SET ReturnValue = FOUND_ROWS();
END //

-- 0 ok, 1 value exists, 2 empty value, 3 field missing.
CREATE PROCEDURE ET_EXTAND_ADDITEM(IN ExtandId INT, IN Name VARCHAR(255), OUT ReturnValue INT)
BEGIN
  IF Name IS NULL OR TRIM(Name) = '' THEN
    SET ReturnValue = 2;
  ELSEIF NOT EXISTS (SELECT 1 FROM et_extand x WHERE x.ExtandId = ExtandId) THEN
    SET ReturnValue = 3;
  ELSEIF EXISTS (SELECT 1 FROM et_extand_item i WHERE i.ExtandId = ExtandId AND i.Name = TRIM(Name)) THEN
    SET ReturnValue = 1;
  ELSE
    INSERT INTO et_extand_item (ExtandId, Name) VALUES (ExtandId, TRIM(Name));
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 missing.
CREATE PROCEDURE ET_EXTAND_DELETEITEM(IN ExtandId INT, IN Name VARCHAR(255), OUT ReturnValue INT)
BEGIN
  DELETE i FROM et_extand_item i WHERE i.ExtandId = ExtandId AND i.Name = TRIM(Name);
  SET ReturnValue = IF(ROW_COUNT() > 0, 0, 1);
END //

CREATE PROCEDURE ET_EXTAND_ITEMS(IN ExtandId INT, OUT ReturnValue INT)
BEGIN
  SELECT i.ExtandId, i.Name FROM et_extand_item i WHERE i.ExtandId = ExtandId ORDER BY i.Name;
  SET ReturnValue = FOUND_ROWS();
END //

DELIMITER ;
