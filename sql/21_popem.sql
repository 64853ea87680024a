-- Permission rows (et_popem): SqlDbPopem.cs. OwnerType 1 grade, 2 level, 3 user; ResourceType 1 storage, 2 folder,
-- 3 file. Lock = 1 marks a row inherited from the parent (copied on create or written by ET_POPEM_SETSUB).
DELIMITER //

-- A user's effective rights on a resource (et_fn_rights). Always exactly one row, read by position:
-- 0 PopemCreate, 1 PopemWrite, 2 PopemEdit, 3 PopemRead, 4 PopemDownload (0/1).
CREATE PROCEDURE ET_POPEM_EXISTS(IN UserId INT, IN ResourceId INT, IN ResourceType INT, OUT ReturnValue INT)
BEGIN
  DECLARE v_Rights INT DEFAULT COALESCE(et_fn_rights(UserId, ResourceId, ResourceType), 0);
  SELECT (v_Rights & 1 > 0) AS PopemCreate, (v_Rights & 2 > 0) AS PopemWrite, (v_Rights & 4 > 0) AS PopemEdit,
    (v_Rights & 8 > 0) AS PopemRead, (v_Rights & 16 > 0) AS PopemDownload;
  SET ReturnValue = v_Rights;
END //

-- One row by its key. Read by position: 0 OwnerId, 1 OwnerType, 2 OwnerName, 3 ResourceId, 4 ResourceType,
-- 5 ResourceName, 6 PopemCreate, 7 PopemWrite, 8 PopemEdit, 9 PopemRead, 10 PopemDownload, 11 Lock.
CREATE PROCEDURE ET_POPEM_GET(IN OwnerId INT, IN OwnerType INT, IN ResourceId INT, IN ResourceType INT, OUT ReturnValue INT)
BEGIN
  SELECT p.OwnerId, p.OwnerType,
      COALESCE(CASE p.OwnerType WHEN 1 THEN g.Name WHEN 2 THEN l.Name WHEN 3 THEN u.Username END, '') AS OwnerName,
      p.ResourceId, p.ResourceType,
      COALESCE(CASE p.ResourceType WHEN 1 THEN s.Name WHEN 2 THEN d.Name WHEN 3 THEN f.Name END, '') AS ResourceName,
      p.PopemCreate, p.PopemWrite, p.PopemEdit, p.PopemRead, p.PopemDownload, p.`Lock`
    FROM et_popem p
    LEFT JOIN et_grade g ON p.OwnerType = 1 AND g.GradeId = p.OwnerId
    LEFT JOIN et_level l ON p.OwnerType = 2 AND l.LevelId = p.OwnerId
    LEFT JOIN et_user u ON p.OwnerType = 3 AND u.UserId = p.OwnerId
    LEFT JOIN et_storage s ON p.ResourceType = 1 AND s.StorageId = p.ResourceId
    LEFT JOIN et_folder d ON p.ResourceType = 2 AND d.FolderId = p.ResourceId
    LEFT JOIN et_file f ON p.ResourceType = 3 AND f.FileId = p.ResourceId
    WHERE p.OwnerId = OwnerId AND p.OwnerType = OwnerType AND p.ResourceId = ResourceId AND p.ResourceType = ResourceType;
  SET ReturnValue = 0;
END //

-- The user's own row on the folder (FolderId > 0) or else on the storage; the same columns as ET_POPEM_GET.
CREATE PROCEDURE ET_POPEM_GETUSER(IN UserId INT, IN StorageId INT, IN FolderId INT, OUT ReturnValue INT)
BEGIN
  CALL ET_POPEM_GET(UserId, 3, IF(FolderId > 0, FolderId, StorageId), IF(FolderId > 0, 2, 1), ReturnValue);
END //

-- Adds or overwrites one row. 0 set, 1 the owner (grade / level / user) does not exist, 2 the resource does not exist.
CREATE PROCEDURE ET_POPEM_SET(IN OwnerId INT, IN OwnerType INT, IN ResourceId INT, IN ResourceType INT,
  IN PopemCreate INT, IN PopemWrite INT, IN PopemEdit INT, IN PopemRead INT, IN PopemDownload INT, IN `Lock` INT,
  OUT ReturnValue INT)
BEGIN
  DECLARE v_Create TINYINT DEFAULT COALESCE(PopemCreate, 0) > 0;
  DECLARE v_Write TINYINT DEFAULT COALESCE(PopemWrite, 0) > 0;
  DECLARE v_Edit TINYINT DEFAULT COALESCE(PopemEdit, 0) > 0;
  DECLARE v_Read TINYINT DEFAULT COALESCE(PopemRead, 0) > 0;
  DECLARE v_Download TINYINT DEFAULT COALESCE(PopemDownload, 0) > 0;
  DECLARE v_Lock TINYINT DEFAULT COALESCE(`Lock`, 0) > 0;
  IF NOT COALESCE(   (OwnerType = 1 AND EXISTS (SELECT 1 FROM et_grade g WHERE g.GradeId = OwnerId))
                   OR (OwnerType = 2 AND EXISTS (SELECT 1 FROM et_level l WHERE l.LevelId = OwnerId))
                   OR (OwnerType = 3 AND EXISTS (SELECT 1 FROM et_user u WHERE u.UserId = OwnerId)), FALSE) THEN
    SET ReturnValue = 1;
  ELSEIF NOT COALESCE(   (ResourceType = 1 AND EXISTS (SELECT 1 FROM et_storage s WHERE s.StorageId = ResourceId))
                       OR (ResourceType = 2 AND EXISTS (SELECT 1 FROM et_folder d WHERE d.FolderId = ResourceId))
                       OR (ResourceType = 3 AND EXISTS (SELECT 1 FROM et_file f WHERE f.FileId = ResourceId)), FALSE) THEN
    SET ReturnValue = 2;
  ELSE
    INSERT INTO et_popem (OwnerId, OwnerType, ResourceId, ResourceType, PopemCreate, PopemWrite, PopemEdit, PopemRead, PopemDownload, `Lock`)
      VALUES (OwnerId, OwnerType, ResourceId, ResourceType, v_Create, v_Write, v_Edit, v_Read, v_Download, v_Lock)
      ON DUPLICATE KEY UPDATE et_popem.PopemCreate = v_Create, et_popem.PopemWrite = v_Write, et_popem.PopemEdit = v_Edit,
        et_popem.PopemRead = v_Read, et_popem.PopemDownload = v_Download, et_popem.`Lock` = v_Lock;
    SET ReturnValue = 0;
  END IF;
END //

-- 0 removed, 1 no such row.
CREATE PROCEDURE ET_POPEM_REMOVE(IN OwnerId INT, IN OwnerType INT, IN ResourceId INT, IN ResourceType INT, OUT ReturnValue INT)
BEGIN
  DELETE p FROM et_popem p
    WHERE p.OwnerId = OwnerId AND p.OwnerType = OwnerType AND p.ResourceId = ResourceId AND p.ResourceType = ResourceType;
  SET ReturnValue = IF(ROW_COUNT() > 0, 0, 1);
END //

-- Fills t_popem_sub (ResId, ResType) with every descendant of a resource: for a storage (1) all its folders and files,
-- for a folder (2) its descendant folders and the files in it and in them, for a file (3) nothing.
CREATE PROCEDURE et_sp_popem_sub(IN p_ResourceId INT, IN p_ResourceType INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS t_popem_sub;
  CREATE TEMPORARY TABLE t_popem_sub (ResId INT NOT NULL, ResType TINYINT NOT NULL, PRIMARY KEY (ResType, ResId));
  IF p_ResourceType = 1 THEN
    INSERT INTO t_popem_sub (ResId, ResType) SELECT d.FolderId, 2 FROM et_folder d WHERE d.StorageId = p_ResourceId;
    INSERT INTO t_popem_sub (ResId, ResType) SELECT f.FileId, 3 FROM et_file f WHERE f.StorageId = p_ResourceId;
  ELSEIF p_ResourceType = 2 THEN
    INSERT INTO t_popem_sub (ResId, ResType)
      WITH RECURSIVE tree (FolderId) AS (
        SELECT d.FolderId FROM et_folder d WHERE d.FolderId = p_ResourceId
        UNION
        SELECT d.FolderId FROM et_folder d JOIN tree ON d.ParentId = tree.FolderId WHERE d.ParentId > 0)
      SELECT tree.FolderId, 2 FROM tree WHERE tree.FolderId <> p_ResourceId
      UNION ALL
      SELECT f.FileId, 3 FROM et_file f JOIN tree ON f.FolderId = tree.FolderId;
  END IF;
END //

-- Writes the owner's flags on every descendant of the resource (not the resource itself), with Lock = 1. 0 set.
CREATE PROCEDURE ET_POPEM_SETSUB(IN OwnerId INT, IN OwnerType INT, IN ResourceId INT, IN ResourceType INT,
  IN PopemCreate INT, IN PopemWrite INT, IN PopemEdit INT, IN PopemRead INT, IN PopemDownload INT, OUT ReturnValue INT)
BEGIN
  DECLARE v_Create TINYINT DEFAULT COALESCE(PopemCreate, 0) > 0;
  DECLARE v_Write TINYINT DEFAULT COALESCE(PopemWrite, 0) > 0;
  DECLARE v_Edit TINYINT DEFAULT COALESCE(PopemEdit, 0) > 0;
  DECLARE v_Read TINYINT DEFAULT COALESCE(PopemRead, 0) > 0;
  DECLARE v_Download TINYINT DEFAULT COALESCE(PopemDownload, 0) > 0;
  CALL et_sp_popem_sub(ResourceId, ResourceType);
  INSERT INTO et_popem (OwnerId, OwnerType, ResourceId, ResourceType, PopemCreate, PopemWrite, PopemEdit, PopemRead, PopemDownload, `Lock`)
    SELECT OwnerId, OwnerType, t.ResId, t.ResType, v_Create, v_Write, v_Edit, v_Read, v_Download, 1 FROM t_popem_sub t
    ON DUPLICATE KEY UPDATE et_popem.PopemCreate = v_Create, et_popem.PopemWrite = v_Write, et_popem.PopemEdit = v_Edit,
      et_popem.PopemRead = v_Read, et_popem.PopemDownload = v_Download, et_popem.`Lock` = 1;
  DROP TEMPORARY TABLE t_popem_sub;
  SET ReturnValue = 0;
END //

-- Deletes the owner's rows on every descendant of the resource (the same scope as ET_POPEM_SETSUB). 0 removed.
CREATE PROCEDURE ET_POPEM_REMOVESUB(IN OwnerId INT, IN OwnerType INT, IN ResourceId INT, IN ResourceType INT, OUT ReturnValue INT)
BEGIN
  CALL et_sp_popem_sub(ResourceId, ResourceType);
  DELETE p FROM et_popem p JOIN t_popem_sub t ON p.ResourceId = t.ResId AND p.ResourceType = t.ResType
    WHERE p.OwnerId = OwnerId AND p.OwnerType = OwnerType;
  DROP TEMPORARY TABLE t_popem_sub;
  SET ReturnValue = 0;
END //

-- Every row on one resource, ordered by owner type and name; labels as in DbPopem.
CREATE PROCEDURE ET_POPEM_LIST(IN ResourceId INT, IN ResourceType INT, OUT ReturnValue INT)
BEGIN
  SELECT p.OwnerId, p.OwnerType,
      COALESCE(CASE p.OwnerType WHEN 1 THEN g.Name WHEN 2 THEN l.Name WHEN 3 THEN u.Username END, '') AS OwnerName,
      CASE p.OwnerType WHEN 1 THEN '分组' WHEN 2 THEN '分级' WHEN 3 THEN '用户' ELSE '未知' END AS OwnerTypeName,
      p.ResourceId, p.ResourceType,
      COALESCE(CASE p.ResourceType WHEN 1 THEN s.Name WHEN 2 THEN d.Name WHEN 3 THEN f.Name END, '') AS ResourceName,
      CASE p.ResourceType WHEN 1 THEN '存储设备' WHEN 2 THEN '文件包' WHEN 3 THEN '文件' ELSE '未知' END AS ResourceTypeName,
      p.PopemCreate, p.PopemWrite, p.PopemEdit, p.PopemRead, p.PopemDownload, p.`Lock`,
      IF(p.PopemCreate > 0, '有', '无') AS PopemCreateName, IF(p.PopemWrite > 0, '有', '无') AS PopemWriteName,
      IF(p.PopemEdit > 0, '有', '无') AS PopemEditName, IF(p.PopemRead > 0, '有', '无') AS PopemReadName,
      IF(p.PopemDownload > 0, '有', '无') AS PopemDownloadName, IF(p.`Lock` = 1, '是', '否') AS LockName
    FROM et_popem p
    LEFT JOIN et_grade g ON p.OwnerType = 1 AND g.GradeId = p.OwnerId
    LEFT JOIN et_level l ON p.OwnerType = 2 AND l.LevelId = p.OwnerId
    LEFT JOIN et_user u ON p.OwnerType = 3 AND u.UserId = p.OwnerId
    LEFT JOIN et_storage s ON p.ResourceType = 1 AND s.StorageId = p.ResourceId
    LEFT JOIN et_folder d ON p.ResourceType = 2 AND d.FolderId = p.ResourceId
    LEFT JOIN et_file f ON p.ResourceType = 3 AND f.FileId = p.ResourceId
    WHERE p.ResourceId = ResourceId AND p.ResourceType = ResourceType
    ORDER BY p.OwnerType, OwnerName, p.OwnerId;
  SET ReturnValue = (SELECT COUNT(*) FROM et_popem p WHERE p.ResourceId = ResourceId AND p.ResourceType = ResourceType);
END //

DELIMITER ;
