-- ET_RESOURCE_* procedures (SqlDbResource.cs): folders and files together.
DELIMITER //

-- Whether a file may be added there, with ET_FILE_ADD's codes (et_fn_file_check, 13_file.sql). The code comes back in
-- the OUT parameter Result (SqlDbResource.CanAdd reads it), and in ReturnValue too. Nothing is written.
CREATE PROCEDURE ET_RESOURCE_CANADD(IN Name VARCHAR(1000), IN OwnerId INT, IN StorageId INT, IN FolderId INT, IN Extension VARCHAR(1000),
  IN ResourceType INT, OUT Result INT, OUT ReturnValue INT)
BEGIN
  SET Result = et_fn_file_check(Name, OwnerId, StorageId, FolderId, Extension);
  SET ReturnValue = Result;
END //

-- The folders (ResourceType 2) and files (3) of one place, folders first, with the viewer's rights (rows he cannot
-- read are listed too; SqlDb keeps the page). StorageId -1 and ParentId -1 = anywhere (search by Key).
-- OwnerId and Source 0, State <= 0 = any; Source applies to files only.
CREATE PROCEDURE ET_RESOURCE_LIST(IN `Key` VARCHAR(1000), IN UserId INT, IN OwnerId INT, IN OwnerIP VARCHAR(1000), IN StorageId INT,
  IN ParentId INT, IN Source INT, IN State INT, IN `Order` VARCHAR(1000), OUT ReturnValue INT)
BEGIN
  SET `Key` = NULLIF(TRIM(`Key`), ''), OwnerIP = NULLIF(TRIM(OwnerIP), ''), UserId = COALESCE(UserId, 0),
    StorageId = COALESCE(StorageId, -1), ParentId = COALESCE(ParentId, -1);
  DROP TEMPORARY TABLE IF EXISTS t_resource_list;
  CREATE TEMPORARY TABLE t_resource_list AS
    SELECT d.FolderId AS ResourceId, 2 AS ResourceType, d.Name, d.Remark, d.OwnerId, u.Username AS OwnerName, d.OwnerIP,
      d.StorageId, d.ParentId, et_fn_path(d.StorageId, d.ParentId) AS DisplayPath, 0 AS Source, 0 AS ClassId,
      '文件包' AS Type, 'folder' AS Extension, 0 AS Length, d.Thumb, d.State,
      d.First, d.Last, s.Name AS StorageName, et_fn_rights(UserId, d.FolderId, 2) AS CanCreate, 0 AS CanWrite, 0 AS CanEdit,
      0 AS CanRead, 0 AS CanDownload
    FROM et_folder d
      LEFT JOIN et_user u ON u.UserId = d.OwnerId
      LEFT JOIN et_storage s ON s.StorageId = d.StorageId
    WHERE (`Key` IS NULL OR d.Name LIKE CONCAT('%', `Key`, '%'))
      AND (COALESCE(OwnerId, 0) = 0 OR d.OwnerId = OwnerId)
      AND (OwnerIP IS NULL OR d.OwnerIP = OwnerIP)
      AND (StorageId < 0 OR d.StorageId = StorageId)
      AND (ParentId < 0 OR d.ParentId = ParentId)
      AND (COALESCE(State, 0) <= 0 OR d.State = State)
    UNION ALL
    SELECT f.FileId, 3, f.Name, f.Remark, f.OwnerId, u.Username, f.OwnerIP,
      f.StorageId, f.FolderId, et_fn_path(f.StorageId, f.FolderId), f.Source, f.ClassId,
      e.Name, f.Extension, f.Length, f.Thumb, f.State,
      f.First, f.Last, s.Name, et_fn_rights(UserId, f.FileId, 3), 0, 0,
      0, 0
    FROM et_file f
      LEFT JOIN et_user u ON u.UserId = f.OwnerId
      LEFT JOIN et_extension e ON e.Extension = f.Extension
      LEFT JOIN et_storage s ON s.StorageId = f.StorageId
    WHERE (`Key` IS NULL OR f.Name LIKE CONCAT('%', `Key`, '%'))
      AND (COALESCE(OwnerId, 0) = 0 OR f.OwnerId = OwnerId)
      AND (OwnerIP IS NULL OR f.OwnerIP = OwnerIP)
      AND (StorageId < 0 OR f.StorageId = StorageId)
      AND (ParentId < 0 OR f.FolderId = ParentId)
      AND (COALESCE(Source, 0) = 0 OR f.Source = Source)
      AND (COALESCE(State, 0) <= 0 OR f.State = State);
  -- CanCreate holds the whole mask until this update splits it (assignments run left to right).
  UPDATE t_resource_list t SET t.CanWrite = (t.CanCreate & 2) > 0, t.CanEdit = (t.CanCreate & 4) > 0, t.CanRead = (t.CanCreate & 8) > 0,
    t.CanDownload = (t.CanCreate & 16) > 0, t.CanCreate = (t.CanCreate & 1) > 0;
  SET ReturnValue = (SELECT COUNT(*) FROM t_resource_list);
  CALL et_sp_select('t_resource_list', CONCAT('`ResourceType` ASC, ', et_fn_order(`Order`,
    'ResourceId,ResourceType,Name,Remark,OwnerId,OwnerName,OwnerIP,StorageId,ParentId,DisplayPath,Source,ClassId,Type,Extension,Length,Thumb,State,First,Last,StorageName,CanCreate,CanWrite,CanEdit,CanRead,CanDownload',
    '`Name` ASC'), ', `ResourceId` ASC'));
  DROP TEMPORARY TABLE t_resource_list;
END //

DELIMITER ;
