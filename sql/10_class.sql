-- File categories (et_class) and their extensions (et_extension): SqlDbClass.cs.
DELIMITER //

-- The ClassId of a category name, or 0.
CREATE PROCEDURE ET_CLASS_GETID(IN Name VARCHAR(255), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = COALESCE((SELECT c.ClassId FROM et_class c WHERE c.Name = TRIM(Name)), 0);
END //

-- Read by position: 0 ClassId, 1 Name, 2 Remark, 3 Icon, 4 Url, 5 Type.
CREATE PROCEDURE ET_CLASS_DETAIL(IN ClassId INT, OUT ReturnValue INT)
BEGIN
  SELECT c.ClassId, c.Name, c.Remark, c.Icon, c.Url, c.Type FROM et_class c WHERE c.ClassId = ClassId;
  SET ReturnValue = 0;
END //

-- 0 ok, 1 name exists, 2 empty name.
CREATE PROCEDURE ET_CLASS_ADD(IN Name VARCHAR(255), IN Remark VARCHAR(4000), IN Icon VARCHAR(255), IN Url VARCHAR(255),
  IN Type INT, OUT ReturnValue INT)
BEGIN
  IF Name IS NULL OR TRIM(Name) = '' THEN
    SET ReturnValue = 2;
  ELSEIF EXISTS (SELECT 1 FROM et_class c WHERE c.Name = TRIM(Name)) THEN
    SET ReturnValue = 1;
  ELSE
    INSERT INTO et_class (Name, Remark, Icon, Url, Type) VALUES (TRIM(Name), Remark, Icon, Url, COALESCE(Type, 0));
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 name used by another category, 2 empty name.
CREATE PROCEDURE ET_CLASS_EDIT(IN ClassId INT, IN Name VARCHAR(255), IN Remark VARCHAR(4000), IN Icon VARCHAR(255),
  IN Url VARCHAR(255), IN Type INT, OUT ReturnValue INT)
BEGIN
  IF Name IS NULL OR TRIM(Name) = '' THEN
    SET ReturnValue = 2;
  ELSEIF EXISTS (SELECT 1 FROM et_class c WHERE c.Name = TRIM(Name) AND c.ClassId <> ClassId) THEN
    SET ReturnValue = 1;
  ELSE
    UPDATE et_class c SET c.Name = TRIM(Name), c.Remark = Remark, c.Icon = Icon, c.Url = Url, c.Type = COALESCE(Type, 0)
      WHERE c.ClassId = ClassId;
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 missing, 2 still has attributes, 3 still has extensions. Files keep their ClassId (no code for them).
CREATE PROCEDURE ET_CLASS_DELETE(IN ClassId INT, OUT ReturnValue INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM et_class c WHERE c.ClassId = ClassId) THEN
    SET ReturnValue = 1;
  ELSEIF EXISTS (SELECT 1 FROM et_attribute a WHERE a.ClassId = ClassId) THEN
    SET ReturnValue = 2;
  ELSEIF EXISTS (SELECT 1 FROM et_extension e WHERE e.ClassId = ClassId) THEN
    SET ReturnValue = 3;
  ELSE
    DELETE c FROM et_class c WHERE c.ClassId = ClassId;
    SET ReturnValue = 0;
  END IF;
END //

CREATE PROCEDURE ET_CLASS_LIST(OUT ReturnValue INT)
BEGIN
  SELECT c.ClassId, c.Name, c.Remark, c.Icon, c.Url, c.Type FROM et_class c ORDER BY c.ClassId;
  SET ReturnValue = FOUND_ROWS();
END //

-- 0 ok, 1 extension exists (in any category: a file's category follows from its extension), 2 empty extension,
-- 3 category missing. Extensions are kept lower-case.
CREATE PROCEDURE ET_CLASS_ADDEXTENSION(IN ClassId INT, IN Name VARCHAR(255), IN Extension VARCHAR(255), OUT ReturnValue INT)
BEGIN
  IF Extension IS NULL OR TRIM(Extension) = '' THEN
    SET ReturnValue = 2;
  ELSEIF NOT EXISTS (SELECT 1 FROM et_class c WHERE c.ClassId = ClassId) THEN
    SET ReturnValue = 3;
  ELSEIF EXISTS (SELECT 1 FROM et_extension e WHERE e.Extension = LOWER(TRIM(Extension))) THEN
    SET ReturnValue = 1;
  ELSE
    INSERT INTO et_extension (Extension, ClassId, Name) VALUES (LOWER(TRIM(Extension)), ClassId, TRIM(Name));
    SET ReturnValue = 0;
  END IF;
END //

-- 0 ok, 1 no such extension in this category.
CREATE PROCEDURE ET_CLASS_DELETEEXTENSION(IN ClassId INT, IN Extension VARCHAR(255), OUT ReturnValue INT)
BEGIN
  DELETE e FROM et_extension e WHERE e.ClassId = ClassId AND e.Extension = LOWER(TRIM(Extension));
  SET ReturnValue = IF(ROW_COUNT() > 0, 0, 1);
END //

CREATE PROCEDURE ET_CLASS_EXTENSIONS(IN ClassId INT, OUT ReturnValue INT)
BEGIN
  SELECT e.ClassId, e.Name, e.Extension, c.Name AS ClassName
    FROM et_extension e LEFT JOIN et_class c ON c.ClassId = e.ClassId
    WHERE e.ClassId = ClassId ORDER BY e.Extension;
  SET ReturnValue = FOUND_ROWS();
END //

DELIMITER ;
