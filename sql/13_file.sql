-- ET_FILE_* procedures (SqlDbFile.cs) and the check ET_FILE_ADD shares with ET_RESOURCE_CANADD (22_resource.sql).
DELIMITER //

-- Whether a file may be added: 0 yes, 1 no Write right on the folder (or the storage at the root), 2 the folder is
-- missing or not in the storage, 3 the storage is missing, 4 the extension is not registered, 5 the name is taken
-- in (StorageId, FolderId), 6 empty name.
CREATE FUNCTION et_fn_file_check(p_Name VARCHAR(1000), p_OwnerId INT, p_StorageId INT, p_FolderId INT, p_Extension VARCHAR(1000)) RETURNS INT READS SQL DATA
BEGIN
  SET p_Name = TRIM(COALESCE(p_Name, '')), p_FolderId = COALESCE(p_FolderId, 0);
  IF p_Name = '' THEN
    RETURN 6;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM et_storage s WHERE s.StorageId = p_StorageId) THEN
    RETURN 3;
  END IF;
  IF p_FolderId <> 0 AND NOT EXISTS (SELECT 1 FROM et_folder d WHERE d.FolderId = p_FolderId AND d.StorageId = p_StorageId) THEN
    RETURN 2;
  END IF;
  IF et_fn_rights(COALESCE(p_OwnerId, 0), IF(p_FolderId > 0, p_FolderId, p_StorageId), IF(p_FolderId > 0, 2, 1)) & 2 = 0 THEN
    RETURN 1;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM et_extension e WHERE e.Extension = p_Extension) THEN
    RETURN 4;
  END IF;
  IF EXISTS (SELECT 1 FROM et_file f WHERE f.StorageId = p_StorageId AND f.FolderId = p_FolderId AND f.Name = p_Name) THEN
    RETURN 5;
  END IF;
  RETURN 0;
END //

-- The newest file of that name in (StorageId, FolderId); OwnerId 0 = any owner. 0 when none.
CREATE PROCEDURE ET_FILE_GETID(IN StorageId INT, IN FolderId INT, IN OwnerId INT, IN Name VARCHAR(1000), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = COALESCE((SELECT MAX(f.FileId) FROM et_file f
    WHERE f.StorageId = StorageId AND f.FolderId = FolderId AND f.Name = TRIM(Name)
      AND (COALESCE(OwnerId, 0) = 0 OR f.OwnerId = OwnerId)), 0);
END //

-- How many file rows still use this physical file (copies and moves share it).
CREATE PROCEDURE ET_FILE_EXISTS(IN StorageId INT, IN Filename VARCHAR(1000), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = (SELECT COUNT(*) FROM et_file f WHERE f.StorageId = StorageId AND f.Filename = Filename);
END //

-- One file, read by position (SqlDbFile.Detail): the column order must not change.
CREATE PROCEDURE ET_FILE_DETAIL(IN FileId INT, OUT ReturnValue INT)
BEGIN
  SELECT f.FileId, f.Name, f.Remark, f.OwnerId, u.Username AS OwnerName, f.OwnerIP, f.ClassId, f.StorageId, f.FolderId,
    et_fn_path(f.StorageId, f.FolderId) AS DisplayPath, f.Source, e.Name AS Type, f.Extension, f.Length, f.Thumb, f.Preview,
    f.Filename, f.Summary, f.`Lock`, f.Topic, f.Vote, f.State, f.DownloadCount, f.DisplayCount, f.TopicCount, f.VouchCount,
    f.First, f.Last, c.Name AS ClassName, s.Name AS StorageName, s.Path AS StoragePath, COALESCE(d.Name, '') AS ParentName
  FROM et_file f
    LEFT JOIN et_user u ON u.UserId = f.OwnerId
    LEFT JOIN et_extension e ON e.Extension = f.Extension
    LEFT JOIN et_class c ON c.ClassId = f.ClassId
    LEFT JOIN et_storage s ON s.StorageId = f.StorageId
    LEFT JOIN et_folder d ON d.FolderId = f.FolderId
  WHERE f.FileId = FileId;
  SET ReturnValue = 0;
END //

-- Codes: see et_fn_file_check. The new file takes its class from the extension and inherits the permission rows
-- of its folder (of the storage at the root).
CREATE PROCEDURE ET_FILE_ADD(IN Name VARCHAR(1000), IN Remark TEXT, IN OwnerId INT, IN OwnerIP VARCHAR(1000), IN StorageId INT,
  IN FolderId INT, IN Source INT, IN Extension VARCHAR(1000), IN Length BIGINT, IN Thumb VARCHAR(1000), IN Preview VARCHAR(1000),
  IN Filename VARCHAR(1000), IN Topic INT, IN Vote INT, IN State INT, IN First DATETIME, OUT ReturnValue INT)
BEGIN
  DECLARE v_FileId INT;
  DECLARE v_ClassId INT;
  DECLARE v_Extension VARCHAR(20);
  SET FolderId = COALESCE(FolderId, 0);
  SET ReturnValue = et_fn_file_check(Name, OwnerId, StorageId, FolderId, Extension);
  IF ReturnValue = 0 THEN
    SELECT e.ClassId, e.Extension INTO v_ClassId, v_Extension FROM et_extension e WHERE e.Extension = Extension;
    INSERT INTO et_file (Name, Remark, OwnerId, OwnerIP, ClassId, StorageId, FolderId, Source, Extension, Length, Thumb, Preview,
        Filename, `Lock`, Topic, Vote, State, First, Last)
      VALUES (TRIM(Name), Remark, COALESCE(OwnerId, 0), OwnerIP, v_ClassId, StorageId, FolderId, COALESCE(Source, 1), v_Extension,
        COALESCE(Length, 0), Thumb, Preview, Filename, 0, COALESCE(Topic, 0) = 1, COALESCE(Vote, 0) = 1, COALESCE(State, 1),
        COALESCE(First, NOW()), NOW());
    SET v_FileId = LAST_INSERT_ID();
    CALL et_sp_inherit(IF(FolderId > 0, FolderId, StorageId), IF(FolderId > 0, 2, 1), v_FileId, 3);
  END IF;
END //

-- Codes: 0 ok, 1 the file is locked, 2 the name is taken by another file in (StorageId, FolderId), 3 empty name,
-- 4 (unknown error) no such file.
CREATE PROCEDURE ET_FILE_EDIT(IN FileId INT, IN Name VARCHAR(1000), IN Remark TEXT, IN StorageId INT, IN FolderId INT, IN Length BIGINT,
  IN Thumb VARCHAR(1000), IN Preview VARCHAR(1000), IN Filename VARCHAR(1000), IN `Lock` INT, IN Topic INT, IN Vote INT, IN State INT,
  OUT ReturnValue INT)
BEGIN
  DECLARE v_Lock INT DEFAULT (SELECT f.`Lock` FROM et_file f WHERE f.FileId = FileId);
  SET Name = TRIM(COALESCE(Name, '')), FolderId = COALESCE(FolderId, 0);
  IF v_Lock IS NULL THEN
    SET ReturnValue = 4;
  ELSEIF v_Lock = 1 THEN
    SET ReturnValue = 1;
  ELSEIF Name = '' THEN
    SET ReturnValue = 3;
  ELSEIF EXISTS (SELECT 1 FROM et_file f WHERE f.StorageId = StorageId AND f.FolderId = FolderId AND f.Name = Name AND f.FileId <> FileId) THEN
    SET ReturnValue = 2;
  ELSE
    UPDATE et_file f SET f.Name = Name, f.Remark = Remark, f.StorageId = StorageId, f.FolderId = FolderId, f.Length = COALESCE(Length, 0),
        f.Thumb = Thumb, f.Preview = Preview, f.Filename = Filename, f.`Lock` = COALESCE(`Lock`, 0) = 1, f.Topic = COALESCE(Topic, 0) = 1,
        f.Vote = COALESCE(Vote, 0) = 1, f.State = COALESCE(State, f.State), f.Last = NOW()
      WHERE f.FileId = FileId;
    SET ReturnValue = 0;
  END IF;
END //

-- Hard delete (the caller then removes the physical file when ET_FILE_EXISTS finds no other row using it), with the
-- file's tag links, comments and permission rows. Codes: 0 ok, 1 no such file, 2 locked.
CREATE PROCEDURE ET_FILE_DELETE(IN FileId INT, OUT ReturnValue INT)
BEGIN
  DECLARE v_Lock INT DEFAULT (SELECT f.`Lock` FROM et_file f WHERE f.FileId = FileId);
  IF v_Lock IS NULL THEN
    SET ReturnValue = 1;
  ELSEIF v_Lock = 1 THEN
    SET ReturnValue = 2;
  ELSE
    DELETE FROM et_file_tag WHERE et_file_tag.FileId = FileId;
    DELETE FROM et_topic WHERE et_topic.FileId = FileId;
    DELETE FROM et_popem WHERE et_popem.ResourceType = 3 AND et_popem.ResourceId = FileId;
    DELETE FROM et_file WHERE et_file.FileId = FileId;
    SET ReturnValue = 0;
  END IF;
END //

-- Every matching file (SqlDb keeps the page), with the viewer's rights; rows he cannot read are listed too.
-- Tags: a comma list of TagIds, a file must carry all of them. FolderId -1 = any folder, 0 = the root.
-- ClassId/OwnerId/StorageId/Source 0 and State <= 0 = any. DateField 0 = First, 1 = Last; EndDate takes the whole day.
-- No column may be named Tags: SqlDbFile.List adds it.
CREATE PROCEDURE ET_FILE_LIST(IN `Key` VARCHAR(1000), IN ClassId INT, IN Tags VARCHAR(4000), IN UserId INT, IN OwnerId INT,
  IN OwnerIP VARCHAR(1000), IN StorageId INT, IN FolderId INT, IN Source INT, IN State INT, IN StartDate VARCHAR(100),
  IN EndDate VARCHAR(100), IN DateField INT, IN `Order` VARCHAR(1000), OUT ReturnValue INT)
BEGIN
  DECLARE v_Start DATETIME;
  DECLARE v_End DATETIME;
  DECLARE v_Rest VARCHAR(4000) DEFAULT TRIM(COALESCE(Tags, ''));
  DECLARE v_Item VARCHAR(4000);
  DECLARE v_TagCount INT DEFAULT 0;
  BEGIN
    DECLARE CONTINUE HANDLER FOR SQLEXCEPTION SET v_Start = NULL;
    SET v_Start = CAST(NULLIF(TRIM(StartDate), '') AS DATE);
  END;
  BEGIN
    DECLARE CONTINUE HANDLER FOR SQLEXCEPTION SET v_End = NULL;
    SET v_End = CAST(NULLIF(TRIM(EndDate), '') AS DATE) + INTERVAL 1 DAY;
  END;
  SET `Key` = NULLIF(TRIM(`Key`), ''), OwnerIP = NULLIF(TRIM(OwnerIP), ''), UserId = COALESCE(UserId, 0);
  DROP TEMPORARY TABLE IF EXISTS t_file_list_tags;
  CREATE TEMPORARY TABLE t_file_list_tags (TagId INT NOT NULL PRIMARY KEY);
  WHILE v_Rest <> '' DO
    SET v_Item = TRIM(SUBSTRING_INDEX(v_Rest, ',', 1));
    SET v_Rest = IF(LOCATE(',', v_Rest) > 0, TRIM(SUBSTRING(v_Rest, LOCATE(',', v_Rest) + 1)), '');
    IF v_Item <> '' THEN
      INSERT IGNORE INTO t_file_list_tags (TagId) VALUES (IF(v_Item REGEXP '^[0-9]+$', CAST(v_Item AS UNSIGNED), 0));
    END IF;
  END WHILE;
  SET v_TagCount = (SELECT COUNT(*) FROM t_file_list_tags);
  DROP TEMPORARY TABLE IF EXISTS t_file_list;
  CREATE TEMPORARY TABLE t_file_list AS
    SELECT f.FileId, f.Name, f.Remark, f.OwnerId, u.Username AS OwnerName, f.OwnerIP, f.ClassId, f.StorageId, f.FolderId,
      et_fn_path(f.StorageId, f.FolderId) AS DisplayPath, f.Source, e.Name AS Type, f.Extension, f.Length, f.Thumb, f.Preview,
      f.`Lock`, f.Topic, f.Vote, f.State, f.DownloadCount, f.DisplayCount, f.TopicCount, f.VouchCount, f.First, f.Last,
      c.Name AS ClassName, s.Name AS StorageName, COALESCE(d.Name, '') AS ParentName,
      CASE f.Source WHEN 2 THEN '网络收藏' ELSE '本地存储' END AS SourceTypeName,
      CASE f.`Lock` WHEN 1 THEN '是' ELSE '否' END AS LockName,
      CASE f.State WHEN 1 THEN '正常' WHEN 2 THEN '临时删除' WHEN 3 THEN '待审核' ELSE '上传中' END AS StateName,
      et_fn_rights(UserId, f.FileId, 3) AS CanRead, 0 AS CanEdit, 0 AS CanDownload
    FROM et_file f
      LEFT JOIN et_user u ON u.UserId = f.OwnerId
      LEFT JOIN et_extension e ON e.Extension = f.Extension
      LEFT JOIN et_class c ON c.ClassId = f.ClassId
      LEFT JOIN et_storage s ON s.StorageId = f.StorageId
      LEFT JOIN et_folder d ON d.FolderId = f.FolderId
    WHERE (`Key` IS NULL OR f.Name LIKE CONCAT('%', `Key`, '%') OR f.Remark LIKE CONCAT('%', `Key`, '%'))
      AND (COALESCE(ClassId, 0) = 0 OR f.ClassId = ClassId)
      AND (v_TagCount = 0 OR (SELECT COUNT(*) FROM et_file_tag ft JOIN t_file_list_tags tt ON tt.TagId = ft.TagId WHERE ft.FileId = f.FileId) = v_TagCount)
      AND (COALESCE(OwnerId, 0) = 0 OR f.OwnerId = OwnerId)
      AND (OwnerIP IS NULL OR f.OwnerIP = OwnerIP)
      AND (COALESCE(StorageId, 0) = 0 OR f.StorageId = StorageId)
      AND (COALESCE(FolderId, -1) = -1 OR f.FolderId = FolderId)
      AND (COALESCE(Source, 0) = 0 OR f.Source = Source)
      AND (COALESCE(State, 0) <= 0 OR f.State = State)
      AND (v_Start IS NULL OR IF(DateField = 1, f.Last, f.First) >= v_Start)
      AND (v_End IS NULL OR IF(DateField = 1, f.Last, f.First) < v_End);
  -- CanRead holds the whole mask until this update splits it (assignments run left to right).
  UPDATE t_file_list t SET t.CanEdit = (t.CanRead & 4) > 0, t.CanDownload = (t.CanRead & 16) > 0, t.CanRead = (t.CanRead & 8) > 0;
  SET ReturnValue = (SELECT COUNT(*) FROM t_file_list);
  CALL et_sp_select('t_file_list', et_fn_order(`Order`,
    'FileId,Name,Remark,OwnerId,OwnerName,OwnerIP,ClassId,StorageId,FolderId,DisplayPath,Source,Type,Extension,Length,Thumb,Preview,Lock,Topic,Vote,State,DownloadCount,DisplayCount,TopicCount,VouchCount,First,Last,ClassName,StorageName,ParentName,SourceTypeName,LockName,StateName,CanRead,CanEdit,CanDownload',
    '`Last` DESC, `FileId` DESC'));
  DROP TEMPORARY TABLE t_file_list;
  DROP TEMPORARY TABLE t_file_list_tags;
END //

-- The comments of a file, newest first (SqlDb keeps the page). FileId 0 (a folder in Dialog.cs) gives none.
CREATE PROCEDURE ET_FILE_GETTOPIC(IN FileId INT, OUT ReturnValue INT)
BEGIN
  SELECT t.TopicId, t.FileId, t.Name, t.Remark, t.OwnerId, u.Username AS OwnerName, t.OwnerIP, t.First
  FROM et_topic t LEFT JOIN et_user u ON u.UserId = t.OwnerId
  WHERE t.FileId = FileId
  ORDER BY t.First DESC, t.TopicId DESC;
  SET ReturnValue = (SELECT COUNT(*) FROM et_topic t WHERE t.FileId = FileId);
END //

-- One comment, copied by column name (the names must stay unique).
CREATE PROCEDURE ET_FILE_TOPIC(IN TopicId INT, OUT ReturnValue INT)
BEGIN
  SELECT t.TopicId, t.FileId, t.Name, t.Remark, t.OwnerId, u.Username AS OwnerName, t.OwnerIP, t.First
  FROM et_topic t LEFT JOIN et_user u ON u.UserId = t.OwnerId
  WHERE t.TopicId = TopicId;
  SET ReturnValue = 0;
END //

-- Codes: 0 ok, 1 no such file, 2 comments are off for the file.
CREATE PROCEDURE ET_FILE_SETTOPIC(IN FileId INT, IN OwnerId INT, IN OwnerIP VARCHAR(1000), IN Name VARCHAR(1000), IN Remark TEXT, OUT ReturnValue INT)
BEGIN
  DECLARE v_Topic INT DEFAULT (SELECT f.Topic FROM et_file f WHERE f.FileId = FileId);
  IF v_Topic IS NULL THEN
    SET ReturnValue = 1;
  ELSEIF v_Topic <> 1 THEN
    SET ReturnValue = 2;
  ELSE
    INSERT INTO et_topic (FileId, Name, Remark, OwnerId, OwnerIP, First) VALUES (FileId, Name, Remark, COALESCE(OwnerId, 0), OwnerIP, NOW());
    UPDATE et_file f SET f.TopicCount = f.TopicCount + 1 WHERE f.FileId = FileId;
    SET ReturnValue = 0;
  END IF;
END //

-- Codes: 0 ok, 1 the comment is not one of this file's.
CREATE PROCEDURE ET_FILE_REMOVETOPIC(IN FileId INT, IN TopicId INT, OUT ReturnValue INT)
BEGIN
  DELETE FROM et_topic WHERE et_topic.TopicId = TopicId AND et_topic.FileId = FileId;
  IF ROW_COUNT() > 0 THEN
    UPDATE et_file f SET f.TopicCount = GREATEST(f.TopicCount - 1, 0) WHERE f.FileId = FileId;
    SET ReturnValue = 0;
  ELSE
    SET ReturnValue = 1;
  END IF;
END //

-- The file's tags, one row each, by attribute then tag name; ReturnValue = the number of rows.
CREATE PROCEDURE ET_FILE_GETTAG(IN FileId INT, OUT ReturnValue INT)
BEGIN
  SELECT a.AttributeId, a.Name AS AttributeName, a.Special, t.TagId, t.Name AS TagName
  FROM et_file_tag ft
    JOIN et_tag t ON t.TagId = ft.TagId
    JOIN et_attribute a ON a.AttributeId = t.AttributeId
  WHERE ft.FileId = FileId
  ORDER BY a.AttributeId, t.Name;
  SET ReturnValue = (SELECT COUNT(*) FROM et_file_tag ft JOIN et_tag t ON t.TagId = ft.TagId
    JOIN et_attribute a ON a.AttributeId = t.AttributeId WHERE ft.FileId = FileId);
END //

-- Links the tag (AttributeId, TagName) to the file, creating the tag when new; an empty name does nothing.
-- Codes: 0 ok, 1 no such attribute, 2 (unknown error) no such file.
CREATE PROCEDURE ET_FILE_SETTAG(IN FileId INT, IN AttributeId INT, IN OwnerId INT, IN TagName VARCHAR(1000), OUT ReturnValue INT)
BEGIN
  DECLARE v_TagId INT;
  SET TagName = TRIM(COALESCE(TagName, ''));
  IF NOT EXISTS (SELECT 1 FROM et_attribute a WHERE a.AttributeId = AttributeId) THEN
    SET ReturnValue = 1;
  ELSEIF NOT EXISTS (SELECT 1 FROM et_file f WHERE f.FileId = FileId) THEN
    SET ReturnValue = 2;
  ELSE
    IF TagName <> '' THEN
      SET v_TagId = (SELECT t.TagId FROM et_tag t WHERE t.AttributeId = AttributeId AND t.Name = TagName);
      IF v_TagId IS NULL THEN
        INSERT INTO et_tag (AttributeId, Name, Vouch, First, Last) VALUES (AttributeId, TagName, 0, NOW(), NOW());
        SET v_TagId = LAST_INSERT_ID();
      END IF;
      INSERT IGNORE INTO et_file_tag (FileId, TagId, OwnerId, First) VALUES (FileId, v_TagId, COALESCE(OwnerId, 0), NOW());
    END IF;
    SET ReturnValue = 0;
  END IF;
END //

-- Special is a special code (1-8): the attribute is the one of the file's class with that code. The file keeps one
-- tag of that attribute: the new value replaces the old. An empty value does nothing.
-- Codes: 0 ok, 1 the file's class has no attribute with that code.
CREATE PROCEDURE ET_FILE_SETSPECIAL(IN FileId INT, IN Special INT, IN OwnerId INT, IN TagName VARCHAR(1000), OUT ReturnValue INT)
BEGIN
  DECLARE v_AttributeId INT;
  DECLARE v_TagId INT;
  SET TagName = TRIM(COALESCE(TagName, ''));
  IF TagName = '' THEN
    SET ReturnValue = 0;
  ELSE
    SET v_AttributeId = (SELECT MIN(a.AttributeId) FROM et_attribute a JOIN et_file f ON f.ClassId = a.ClassId
      WHERE f.FileId = FileId AND a.Special = Special AND Special > 0);
    IF v_AttributeId IS NULL THEN
      SET ReturnValue = 1;
    ELSE
      DELETE ft FROM et_file_tag ft JOIN et_tag t ON t.TagId = ft.TagId WHERE ft.FileId = FileId AND t.AttributeId = v_AttributeId;
      SET v_TagId = (SELECT t.TagId FROM et_tag t WHERE t.AttributeId = v_AttributeId AND t.Name = TagName);
      IF v_TagId IS NULL THEN
        INSERT INTO et_tag (AttributeId, Name, Vouch, First, Last) VALUES (v_AttributeId, TagName, 0, NOW(), NOW());
        SET v_TagId = LAST_INSERT_ID();
      END IF;
      INSERT IGNORE INTO et_file_tag (FileId, TagId, OwnerId, First) VALUES (FileId, v_TagId, COALESCE(OwnerId, 0), NOW());
      SET ReturnValue = 0;
    END IF;
  END IF;
END //

-- Unlinks tags from the file: AttributeId 0 = of every attribute, TagName NULL or '' = every tag of it.
-- (id, 0, '') removes all the file's tags; (id, attr, NULL) those of one attribute. Always 0.
CREATE PROCEDURE ET_FILE_REMOVETAG(IN FileId INT, IN AttributeId INT, IN TagName VARCHAR(1000), OUT ReturnValue INT)
BEGIN
  SET TagName = NULLIF(TRIM(TagName), ''), AttributeId = COALESCE(AttributeId, 0);
  DELETE ft FROM et_file_tag ft LEFT JOIN et_tag t ON t.TagId = ft.TagId
  WHERE ft.FileId = FileId AND (AttributeId <= 0 OR t.AttributeId = AttributeId) AND (TagName IS NULL OR t.Name = TagName);
  SET ReturnValue = 0;
END //

DELIMITER ;
