-- Folders (SqlDb.Folder.cs). ResourceType of a folder is 2; a folder at the root of its storage has ParentId 0.
-- DisplayPath, Folders, Files and Used are computed on read.
DELIMITER //

-- The id of the newest folder named Name inside (StorageId, ParentId); OwnerId > 0 also filters by owner. 0 when none.
CREATE PROCEDURE ET_FOLDER_GETID(IN StorageId INT, IN ParentId INT, IN OwnerId INT, IN Name VARCHAR(255), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = (SELECT COALESCE(MAX(f.FolderId), 0) FROM et_folder f
    WHERE f.StorageId = StorageId AND f.ParentId = ParentId AND f.Name = TRIM(Name)
      AND (COALESCE(OwnerId, 0) <= 0 OR f.OwnerId = OwnerId));
END //

-- One row, read by position: 0 FolderId .. 9 Thumb, 10 Summary (not read), 11 State .. 18 Used. No row when missing.
CREATE PROCEDURE ET_FOLDER_DETAIL(IN FolderId INT, OUT ReturnValue INT)
BEGIN
  SELECT f.FolderId, f.Name, f.Remark, f.OwnerId, COALESCE(u.Username, '') AS OwnerName, f.OwnerIP,
         f.StorageId, f.ParentId, et_fn_path(f.StorageId, f.ParentId) AS DisplayPath, f.Thumb,
         f.Summary, f.State, f.First, f.Last,
         COALESCE(s.Name, '') AS StorageName, COALESCE(p.Name, '') AS ParentName,
         (SELECT COUNT(*) FROM et_folder c WHERE c.ParentId = f.FolderId) AS Folders,
         (SELECT COUNT(*) FROM et_file x WHERE x.FolderId = f.FolderId) AS Files,
         CAST((SELECT COALESCE(SUM(x.Length), 0) FROM et_file x WHERE x.FolderId = f.FolderId) AS SIGNED) AS Used
  FROM et_folder f
    LEFT JOIN et_user u ON u.UserId = f.OwnerId
    LEFT JOIN et_storage s ON s.StorageId = f.StorageId
    LEFT JOIN et_folder p ON p.FolderId = f.ParentId AND f.ParentId > 0
  WHERE f.FolderId = FolderId;
  SET ReturnValue = 0;
END //

-- 0 added; 5 empty name; 3 no storage; 2 no parent (or one in another storage); 1 no Create right on the parent
-- folder (or on the storage at the root); 4 name already used in that place. The new folder inherits its parent's
-- permission rows (Lock = 1).
CREATE PROCEDURE ET_FOLDER_ADD(IN Name VARCHAR(255), IN Remark TEXT, IN OwnerId INT, IN OwnerIP VARCHAR(45),
  IN StorageId INT, IN ParentId INT, IN State INT, OUT ReturnValue INT)
proc: BEGIN
  DECLARE v_Name VARCHAR(255) DEFAULT TRIM(COALESCE(Name, ''));
  DECLARE v_NewId INT;
  IF v_Name = '' THEN
    SET ReturnValue = 5; LEAVE proc;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM et_storage s WHERE s.StorageId = StorageId) THEN
    SET ReturnValue = 3; LEAVE proc;
  END IF;
  IF ParentId > 0 AND NOT EXISTS (SELECT 1 FROM et_folder p WHERE p.FolderId = ParentId AND p.StorageId = StorageId) THEN
    SET ReturnValue = 2; LEAVE proc;
  END IF;
  IF (et_fn_rights(COALESCE(OwnerId, 0), IF(ParentId > 0, ParentId, StorageId), IF(ParentId > 0, 2, 1)) & 1) = 0 THEN
    SET ReturnValue = 1; LEAVE proc;
  END IF;
  IF EXISTS (SELECT 1 FROM et_folder f WHERE f.StorageId = StorageId AND f.ParentId = ParentId AND f.Name = v_Name) THEN
    SET ReturnValue = 4; LEAVE proc;
  END IF;
  INSERT INTO et_folder (Name, Remark, OwnerId, OwnerIP, StorageId, ParentId, State, First, Last)
    VALUES (v_Name, Remark, COALESCE(OwnerId, 0), NULLIF(OwnerIP, ''), StorageId, ParentId, COALESCE(State, 1), NOW(), NOW());
  SET v_NewId = LAST_INSERT_ID();
  CALL et_sp_inherit(IF(ParentId > 0, ParentId, StorageId), IF(ParentId > 0, 2, 1), v_NewId, 2);
  SET ReturnValue = 0;
END //

-- 0 updated; 2 empty name; 1 name already used by another folder in that place; -1 (unknown error) no such folder.
CREATE PROCEDURE ET_FOLDER_EDIT(IN FolderId INT, IN Name VARCHAR(255), IN Remark TEXT, IN StorageId INT, IN ParentId INT,
  IN Thumb VARCHAR(255), IN State INT, OUT ReturnValue INT)
proc: BEGIN
  DECLARE v_Name VARCHAR(255) DEFAULT TRIM(COALESCE(Name, ''));
  IF v_Name = '' THEN
    SET ReturnValue = 2; LEAVE proc;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM et_folder f WHERE f.FolderId = FolderId) THEN
    SET ReturnValue = -1; LEAVE proc;
  END IF;
  IF EXISTS (SELECT 1 FROM et_folder f WHERE f.StorageId = StorageId AND f.ParentId = ParentId AND f.Name = v_Name
             AND f.FolderId <> FolderId) THEN
    SET ReturnValue = 1; LEAVE proc;
  END IF;
  UPDATE et_folder f SET f.Name = v_Name, f.Remark = Remark, f.StorageId = StorageId, f.ParentId = ParentId,
    f.Thumb = NULLIF(Thumb, ''), f.State = State, f.Last = NOW()
  WHERE f.FolderId = FolderId;
  SET ReturnValue = 0;
END //

-- 0 deleted (with its permission rows); 1 no such folder; 2 it still holds folders or files.
CREATE PROCEDURE ET_FOLDER_DELETE(IN FolderId INT, OUT ReturnValue INT)
proc: BEGIN
  IF NOT EXISTS (SELECT 1 FROM et_folder f WHERE f.FolderId = FolderId) THEN
    SET ReturnValue = 1; LEAVE proc;
  END IF;
  IF EXISTS (SELECT 1 FROM et_folder c WHERE c.ParentId = FolderId)
     OR EXISTS (SELECT 1 FROM et_file x WHERE x.FolderId = FolderId) THEN
    SET ReturnValue = 2; LEAVE proc;
  END IF;
  DELETE FROM et_popem WHERE ResourceType = 2 AND ResourceId = FolderId;
  DELETE FROM et_folder WHERE et_folder.FolderId = FolderId;
  SET ReturnValue = 0;
END //

-- The files directly in a folder, every state, ordered by Name then FileId (ThreadRename numbers them by row).
-- UserId is the viewer; Can* from et_fn_rights on the file. FolderId 0 (a root, storage unknown) gives no rows.
CREATE PROCEDURE ET_FOLDER_GETFILES(IN FolderId INT, IN UserId INT, OUT ReturnValue INT)
BEGIN
  SET ReturnValue = (SELECT COUNT(*) FROM et_file x WHERE x.FolderId = FolderId AND FolderId > 0);
  SELECT r.FileId, r.Name, r.StorageId, r.FolderId, r.Extension, r.Length, r.State, r.DisplayPath,
         IF(r.Rights & 1, 1, 0) AS CanCreate, IF(r.Rights & 2, 1, 0) AS CanWrite, IF(r.Rights & 4, 1, 0) AS CanEdit,
         IF(r.Rights & 8, 1, 0) AS CanRead, IF(r.Rights & 16, 1, 0) AS CanDownload
  FROM (SELECT x.FileId, x.Name, x.StorageId, x.FolderId, x.Extension, x.Length, x.State,
               et_fn_path(x.StorageId, x.FolderId) AS DisplayPath, et_fn_rights(COALESCE(UserId, 0), x.FileId, 3) AS Rights
        FROM et_file x WHERE x.FolderId = FolderId AND FolderId > 0) r
  ORDER BY r.Name, r.FileId;
END //

-- The folders directly in a folder, every state, ordered by Name then FolderId; Can* from et_fn_rights on each.
CREATE PROCEDURE ET_FOLDER_GETFOLDERS(IN FolderId INT, IN UserId INT, OUT ReturnValue INT)
BEGIN
  SET ReturnValue = (SELECT COUNT(*) FROM et_folder f WHERE f.ParentId = FolderId AND FolderId > 0);
  SELECT r.FolderId, r.Name, r.StorageId, r.ParentId, r.State, r.DisplayPath,
         IF(r.Rights & 1, 1, 0) AS CanCreate, IF(r.Rights & 2, 1, 0) AS CanWrite, IF(r.Rights & 4, 1, 0) AS CanEdit,
         IF(r.Rights & 8, 1, 0) AS CanRead, IF(r.Rights & 16, 1, 0) AS CanDownload
  FROM (SELECT f.FolderId, f.Name, f.StorageId, f.ParentId, f.State,
               et_fn_path(f.StorageId, f.ParentId) AS DisplayPath, et_fn_rights(COALESCE(UserId, 0), f.FolderId, 2) AS Rights
        FROM et_folder f WHERE f.ParentId = FolderId AND FolderId > 0) r
  ORDER BY r.Name, r.FolderId;
END //

-- The folders in (StorageId, ParentId), all of them (SqlDb pages). State >= 0 filters exactly; Key (NULL or '' = any)
-- matches part of the name; OwnerId > 0 and OwnerIP (NULL or '' = any) filter by owner. Can* are UserId's rights;
-- HasChild tells whether a child folder passing the same State filter exists. Order is a whitelisted sort string.
CREATE PROCEDURE ET_FOLDER_LIST(IN `Key` VARCHAR(255), IN UserId INT, IN OwnerId INT, IN OwnerIP VARCHAR(45),
  IN StorageId INT, IN ParentId INT, IN State INT, IN `Order` VARCHAR(1000), OUT ReturnValue INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS t_folder_list;
  CREATE TEMPORARY TABLE t_folder_list AS
    SELECT r.StorageId, r.FolderId, r.ParentId, r.Name, r.Remark, r.OwnerId, r.OwnerName, r.OwnerIP, r.Thumb, r.State,
           r.First, r.Last, r.DisplayPath,
           IF(r.Rights & 1, 1, 0) AS CanCreate, IF(r.Rights & 2, 1, 0) AS CanWrite, IF(r.Rights & 4, 1, 0) AS CanEdit,
           IF(r.Rights & 8, 1, 0) AS CanRead, IF(r.Rights & 16, 1, 0) AS CanDownload, r.HasChild
    FROM (SELECT f.StorageId, f.FolderId, f.ParentId, f.Name, f.Remark, f.OwnerId, COALESCE(u.Username, '') AS OwnerName,
                 f.OwnerIP, f.Thumb, f.State, f.First, f.Last, et_fn_path(f.StorageId, f.ParentId) AS DisplayPath,
                 et_fn_rights(COALESCE(UserId, 0), f.FolderId, 2) AS Rights,
                 IF(EXISTS (SELECT 1 FROM et_folder c WHERE c.ParentId = f.FolderId AND (State < 0 OR c.State = State)), 1, 0) AS HasChild
          FROM et_folder f LEFT JOIN et_user u ON u.UserId = f.OwnerId
          WHERE f.StorageId = StorageId AND f.ParentId = ParentId
            AND (State < 0 OR f.State = State)
            AND (COALESCE(OwnerId, 0) <= 0 OR f.OwnerId = OwnerId)
            AND (COALESCE(OwnerIP, '') = '' OR f.OwnerIP = OwnerIP)
            AND (COALESCE(TRIM(`Key`), '') = '' OR f.Name LIKE CONCAT('%', TRIM(`Key`), '%'))) r;
  SET ReturnValue = (SELECT COUNT(*) FROM t_folder_list);
  CALL et_sp_select('t_folder_list', et_fn_order(`Order`,
    'StorageId,FolderId,ParentId,Name,Remark,OwnerId,OwnerName,OwnerIP,Thumb,State,First,Last,DisplayPath,CanCreate,CanWrite,CanEdit,CanRead,CanDownload,HasChild',
    '`Name` ASC'));
  DROP TEMPORARY TABLE t_folder_list;
END //

DELIMITER ;
