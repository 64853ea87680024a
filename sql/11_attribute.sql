-- Per-category attributes (et_attribute) and their tag values (et_tag): SqlDbAttribute.cs.
DELIMITER //

-- Names are unique only within a category: the newest attribute with this name (the one just added), or 0.
CREATE PROCEDURE ET_ATTRIBUTE_GETID(IN Name VARCHAR(255), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = COALESCE((SELECT MAX(a.AttributeId) FROM et_attribute a WHERE a.Name = TRIM(Name)), 0);
END //

-- Read by position: 0 AttributeId, 1 ClassId, 2 Name, 3 Remark, 4 Type, 5 Required, 6 Special, 7 DefaultValue, 8 ClassName.
CREATE PROCEDURE ET_ATTRIBUTE_DETAIL(IN AttributeId INT, OUT ReturnValue INT)
BEGIN
  SELECT a.AttributeId, a.ClassId, a.Name, a.Remark, a.Type, a.Required, a.Special, a.DefaultValue, c.Name AS ClassName
    FROM et_attribute a LEFT JOIN et_class c ON c.ClassId = a.ClassId
    WHERE a.AttributeId = AttributeId;
  SET ReturnValue = 0;
END //

-- 0 ok, 1 name exists in the category, 2 special code already used in the category, 3 empty name, 4 category missing.
CREATE PROCEDURE ET_ATTRIBUTE_ADD(IN ClassId INT, IN Name VARCHAR(255), IN Remark VARCHAR(4000), IN Type INT,
  IN Required TINYINT, IN Special INT, IN DefaultValue VARCHAR(4000), OUT ReturnValue INT)
BEGIN
  IF Name IS NULL OR TRIM(Name) = '' THEN
    SET ReturnValue = 3;
  ELSEIF NOT EXISTS (SELECT 1 FROM et_class c WHERE c.ClassId = ClassId) THEN
    SET ReturnValue = 4;
  ELSEIF EXISTS (SELECT 1 FROM et_attribute a WHERE a.ClassId = ClassId AND a.Name = TRIM(Name)) THEN
    SET ReturnValue = 1;
  ELSEIF Special > 0 AND EXISTS (SELECT 1 FROM et_attribute a WHERE a.ClassId = ClassId AND a.Special = Special) THEN
    SET ReturnValue = 2;
  ELSE
    INSERT INTO et_attribute (ClassId, Name, Remark, Type, Required, Special, DefaultValue)
      VALUES (ClassId, TRIM(Name), Remark, COALESCE(Type, 1), Required = 1, COALESCE(Special, 0), DefaultValue);
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 name used by another attribute of the same category, 2 empty name.
-- Special is sent back unchanged by the caller and has no conflict code: it is kept as stored.
CREATE PROCEDURE ET_ATTRIBUTE_EDIT(IN AttributeId INT, IN Name VARCHAR(255), IN Remark VARCHAR(4000), IN Type INT,
  IN Required TINYINT, IN Special INT, IN DefaultValue VARCHAR(4000), OUT ReturnValue INT)
BEGIN
  IF Name IS NULL OR TRIM(Name) = '' THEN
    SET ReturnValue = 2;
  ELSEIF EXISTS (SELECT 1 FROM et_attribute a JOIN et_attribute s ON s.ClassId = a.ClassId
                 WHERE s.AttributeId = AttributeId AND a.AttributeId <> AttributeId AND a.Name = TRIM(Name)) THEN
    SET ReturnValue = 1;
  ELSE
    UPDATE et_attribute a SET a.Name = TRIM(Name), a.Remark = Remark, a.Type = COALESCE(Type, 1), a.Required = (Required = 1),
      a.DefaultValue = DefaultValue
      WHERE a.AttributeId = AttributeId;
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 missing, 2 special attribute. Its tags and the files' links to them go with it.
CREATE PROCEDURE ET_ATTRIBUTE_DELETE(IN AttributeId INT, OUT ReturnValue INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM et_attribute a WHERE a.AttributeId = AttributeId) THEN
    SET ReturnValue = 1;
  ELSEIF EXISTS (SELECT 1 FROM et_attribute a WHERE a.AttributeId = AttributeId AND a.Special > 0) THEN
    SET ReturnValue = 2;
  ELSE
    DELETE ft FROM et_file_tag ft JOIN et_tag t ON t.TagId = ft.TagId WHERE t.AttributeId = AttributeId;
    DELETE t FROM et_tag t WHERE t.AttributeId = AttributeId;
    DELETE a FROM et_attribute a WHERE a.AttributeId = AttributeId;
    SET ReturnValue = 0;
  END IF;
END //

-- The attributes of a category in form order, with DbAttribute's labels.
CREATE PROCEDURE ET_ATTRIBUTE_LIST(IN ClassId INT, OUT ReturnValue INT)
BEGIN
  SELECT a.AttributeId, a.ClassId, a.Name, a.Remark, a.Type, a.Required, a.Special, a.DefaultValue, c.Name AS ClassName,
      CASE a.Type WHEN 2 THEN '下拉框' WHEN 3 THEN '多选框' WHEN 4 THEN '文本框' ELSE '输入框' END AS TypeName,
      CASE a.Special WHEN 1 THEN '相机品牌' WHEN 2 THEN '相机型号' WHEN 3 THEN '宽度' WHEN 4 THEN '高度'
        WHEN 5 THEN '歌手' WHEN 6 THEN '专辑' WHEN 7 THEN '公司' WHEN 8 THEN '网站' ELSE '普通' END AS SpecialName,
      IF(a.Required = 1, '不能为空', '可为空') AS RequiredName
    FROM et_attribute a LEFT JOIN et_class c ON c.ClassId = a.ClassId
    WHERE a.ClassId = ClassId ORDER BY a.AttributeId;
  SET ReturnValue = FOUND_ROWS();
END //

-- The TagId of a tag name within one attribute, or 0.
CREATE PROCEDURE ET_ATTRIBUTE_GETTAGID(IN AttributeId INT, IN Name VARCHAR(255), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = COALESCE((SELECT t.TagId FROM et_tag t WHERE t.AttributeId = AttributeId AND t.Name = TRIM(Name)), 0);
END //

-- Read by position: 0 TagId, 1 ClassId, 2 AttributeId, 3 Name, 4 Near, 5 Vouch, 6 First, 7 Last, 8 AttributeName.
CREATE PROCEDURE ET_ATTRIBUTE_GETTAG(IN TagId INT, OUT ReturnValue INT)
BEGIN
  SELECT t.TagId, a.ClassId, t.AttributeId, t.Name, t.Near, t.Vouch, t.First, t.Last, a.Name AS AttributeName
    FROM et_tag t LEFT JOIN et_attribute a ON a.AttributeId = t.AttributeId
    WHERE t.TagId = TagId;
  SET ReturnValue = 0;
END //

-- 0 ok, 1 exists within the attribute, 2 empty name, 3 attribute missing (shown as an unknown error).
CREATE PROCEDURE ET_ATTRIBUTE_ADDTAG(IN AttributeId INT, IN Name VARCHAR(255), IN Near VARCHAR(255), IN Vouch INT,
  OUT ReturnValue INT)
BEGIN
  IF Name IS NULL OR TRIM(Name) = '' THEN
    SET ReturnValue = 2;
  ELSEIF NOT EXISTS (SELECT 1 FROM et_attribute a WHERE a.AttributeId = AttributeId) THEN
    SET ReturnValue = 3;
  ELSEIF EXISTS (SELECT 1 FROM et_tag t WHERE t.AttributeId = AttributeId AND t.Name = TRIM(Name)) THEN
    SET ReturnValue = 1;
  ELSE
    INSERT INTO et_tag (AttributeId, Name, Near, Vouch, First, Last)
      VALUES (AttributeId, TRIM(Name), Near, COALESCE(Vouch, 0), NOW(), NOW());
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 name exists within the attribute, 2 empty name, 3 the tag or its attribute no longer exists.
CREATE PROCEDURE ET_ATTRIBUTE_EDITTAG(IN TagId INT, IN Name VARCHAR(255), IN Near VARCHAR(255), IN Vouch INT,
  OUT ReturnValue INT)
BEGIN
  DECLARE v_AttributeId INT DEFAULT (SELECT a.AttributeId FROM et_tag t JOIN et_attribute a ON a.AttributeId = t.AttributeId
                                     WHERE t.TagId = TagId);
  IF Name IS NULL OR TRIM(Name) = '' THEN
    SET ReturnValue = 2;
  ELSEIF v_AttributeId IS NULL THEN
    SET ReturnValue = 3;
  ELSEIF EXISTS (SELECT 1 FROM et_tag t WHERE t.AttributeId = v_AttributeId AND t.TagId <> TagId AND t.Name = TRIM(Name)) THEN
    SET ReturnValue = 1;
  ELSE
    UPDATE et_tag t SET t.Name = TRIM(Name), t.Near = Near, t.Vouch = COALESCE(Vouch, 0), t.Last = NOW() WHERE t.TagId = TagId;
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 missing. The files' links to the tag go with it.
CREATE PROCEDURE ET_ATTRIBUTE_DELETETAG(IN TagId INT, OUT ReturnValue INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM et_tag t WHERE t.TagId = TagId) THEN
    SET ReturnValue = 1;
  ELSE
    DELETE ft FROM et_file_tag ft WHERE ft.TagId = TagId;
    DELETE t FROM et_tag t WHERE t.TagId = TagId;
    SET ReturnValue = 0;
  END IF;
END //

-- The tags of an attribute (AttributeId <= 0: all), Key matched in Name or Near; ReturnValue = the count.
CREATE PROCEDURE ET_ATTRIBUTE_TAGS(IN `Key` VARCHAR(255), IN AttributeId INT, IN `Order` VARCHAR(1000), OUT ReturnValue INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS t_attribute_tags;
  CREATE TEMPORARY TABLE t_attribute_tags AS
    SELECT t.TagId, a.ClassId, t.AttributeId, t.Name, t.Near, t.Vouch, t.First, t.Last, a.Name AS AttributeName
      FROM et_tag t LEFT JOIN et_attribute a ON a.AttributeId = t.AttributeId
      WHERE (AttributeId IS NULL OR AttributeId <= 0 OR t.AttributeId = AttributeId)
        AND (`Key` IS NULL OR TRIM(`Key`) = ''
             OR t.Name LIKE CONCAT('%', TRIM(`Key`), '%') OR t.Near LIKE CONCAT('%', TRIM(`Key`), '%'));
  SET ReturnValue = (SELECT COUNT(*) FROM t_attribute_tags);
  CALL et_sp_select('t_attribute_tags',
    et_fn_order(`Order`, 'TagId,ClassId,AttributeId,Name,Near,Vouch,First,Last,AttributeName', '`Vouch` DESC, `Name` ASC'));
  DROP TEMPORARY TABLE t_attribute_tags;
END //

DELIMITER ;
