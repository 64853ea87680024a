-- Storage devices (SqlDb.Storage.cs). ResourceType of a storage is 1. Used is computed from the files on read.
DELIMITER //

-- The id of the storage named Name (or, failing that, whose Path is Name); 0 when none.
CREATE PROCEDURE ET_STORAGE_GETID(IN Name VARCHAR(255), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = COALESCE((SELECT s.StorageId FROM et_storage s WHERE s.Name = TRIM(Name)),
                             (SELECT s.StorageId FROM et_storage s WHERE s.Path = Name), 0);
END //

CREATE PROCEDURE ET_STORAGE_GETCOUNT(OUT ReturnValue INT)
BEGIN
  SET ReturnValue = (SELECT COUNT(*) FROM et_storage s);
END //

-- One row: the total Capacity of every storage (bytes).
CREATE PROCEDURE ET_STORAGE_GETCAPACITY(OUT ReturnValue INT)
BEGIN
  SELECT CAST(COALESCE(SUM(s.Capacity), 0) AS SIGNED) AS Capacity FROM et_storage s;
  SET ReturnValue = 0;
END //

-- One row, read by position: 0 StorageId, 1 Name, 2 Remark, 3 OwnerId, 4 OwnerName, 5 Path, 6 Capacity, 7 Used,
-- 8 First, 9 Last. No row when missing.
CREATE PROCEDURE ET_STORAGE_DETAIL(IN StorageId INT, OUT ReturnValue INT)
BEGIN
  SELECT s.StorageId, s.Name, s.Remark, s.OwnerId, COALESCE(u.Username, '') AS OwnerName, s.Path, s.Capacity,
         CAST((SELECT COALESCE(SUM(x.Length), 0) FROM et_file x WHERE x.StorageId = s.StorageId) AS SIGNED) AS Used,
         s.First, s.Last
  FROM et_storage s LEFT JOIN et_user u ON u.UserId = s.OwnerId
  WHERE s.StorageId = StorageId;
  SET ReturnValue = 0;
END //

-- 0 added; 3 empty name; 1 OwnerId is not an existing user; 2 the Name or the Path is already used.
CREATE PROCEDURE ET_STORAGE_ADD(IN Name VARCHAR(255), IN Remark TEXT, IN OwnerId INT, IN Path VARCHAR(255), IN Capacity BIGINT,
  OUT ReturnValue INT)
proc: BEGIN
  DECLARE v_Name VARCHAR(255) DEFAULT TRIM(COALESCE(Name, ''));
  IF v_Name = '' THEN
    SET ReturnValue = 3; LEAVE proc;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM et_user u WHERE u.UserId = OwnerId AND OwnerId > 0) THEN
    SET ReturnValue = 1; LEAVE proc;
  END IF;
  IF EXISTS (SELECT 1 FROM et_storage s WHERE s.Name = v_Name OR s.Path = COALESCE(Path, '')) THEN
    SET ReturnValue = 2; LEAVE proc;
  END IF;
  INSERT INTO et_storage (Name, Remark, OwnerId, Path, Capacity, First, Last)
    VALUES (v_Name, Remark, OwnerId, COALESCE(Path, ''), COALESCE(Capacity, 0), NOW(), NOW());
  SET ReturnValue = 0;
END //

-- 0 updated; 3 empty name; -1 (unknown error) no such storage; 1 the Name or the Path is used by another storage;
-- 2 the Path changes while the storage still holds folders or files. A NULL Path keeps the current one.
CREATE PROCEDURE ET_STORAGE_EDIT(IN StorageId INT, IN Name VARCHAR(255), IN Remark TEXT, IN Path VARCHAR(255), IN Capacity BIGINT,
  OUT ReturnValue INT)
proc: BEGIN
  DECLARE v_Name VARCHAR(255) DEFAULT TRIM(COALESCE(Name, ''));
  DECLARE v_Path VARCHAR(255);
  DECLARE v_OldPath VARCHAR(255);
  IF v_Name = '' THEN
    SET ReturnValue = 3; LEAVE proc;
  END IF;
  SET v_OldPath = (SELECT s.Path FROM et_storage s WHERE s.StorageId = StorageId);
  IF v_OldPath IS NULL THEN
    SET ReturnValue = -1; LEAVE proc;
  END IF;
  SET v_Path = COALESCE(Path, v_OldPath);
  IF EXISTS (SELECT 1 FROM et_storage s WHERE (s.Name = v_Name OR s.Path = v_Path) AND s.StorageId <> StorageId) THEN
    SET ReturnValue = 1; LEAVE proc;
  END IF;
  IF BINARY v_Path <> BINARY v_OldPath
     AND (EXISTS (SELECT 1 FROM et_folder f WHERE f.StorageId = StorageId)
          OR EXISTS (SELECT 1 FROM et_file x WHERE x.StorageId = StorageId)) THEN
    SET ReturnValue = 2; LEAVE proc;
  END IF;
  UPDATE et_storage s SET s.Name = v_Name, s.Remark = Remark, s.Path = v_Path, s.Capacity = COALESCE(Capacity, s.Capacity),
    s.Last = NOW()
  WHERE s.StorageId = StorageId;
  SET ReturnValue = 0;
END //

-- 0 deleted (with its permission rows); 1 no such storage; 2 folders or files remain in it.
CREATE PROCEDURE ET_STORAGE_DELETE(IN StorageId INT, OUT ReturnValue INT)
proc: BEGIN
  IF NOT EXISTS (SELECT 1 FROM et_storage s WHERE s.StorageId = StorageId) THEN
    SET ReturnValue = 1; LEAVE proc;
  END IF;
  IF EXISTS (SELECT 1 FROM et_folder f WHERE f.StorageId = StorageId)
     OR EXISTS (SELECT 1 FROM et_file x WHERE x.StorageId = StorageId) THEN
    SET ReturnValue = 2; LEAVE proc;
  END IF;
  DELETE FROM et_popem WHERE ResourceType = 1 AND ResourceId = StorageId;
  DELETE FROM et_storage WHERE et_storage.StorageId = StorageId;
  SET ReturnValue = 0;
END //

-- Every storage (rows the viewer cannot read are shown disabled by the callers), ordered by StorageId.
-- Used = the total Length of its files; Can* = et_fn_rights(UserId, StorageId, 1); HasChild = a normal (State 1)
-- folder exists at its root, as the folder tree lists them.
CREATE PROCEDURE ET_STORAGE_LIST(IN UserId INT, OUT ReturnValue INT)
BEGIN
  SET ReturnValue = (SELECT COUNT(*) FROM et_storage s);
  SELECT r.StorageId, r.Name, r.Remark, r.OwnerId, r.OwnerName, r.Path, r.Capacity, r.Used, r.First, r.Last,
         IF(r.Rights & 1, 1, 0) AS CanCreate, IF(r.Rights & 2, 1, 0) AS CanWrite, IF(r.Rights & 4, 1, 0) AS CanEdit,
         IF(r.Rights & 8, 1, 0) AS CanRead, IF(r.Rights & 16, 1, 0) AS CanDownload, r.HasChild
  FROM (SELECT s.StorageId, s.Name, s.Remark, s.OwnerId, COALESCE(u.Username, '') AS OwnerName, s.Path, s.Capacity,
               CAST((SELECT COALESCE(SUM(x.Length), 0) FROM et_file x WHERE x.StorageId = s.StorageId) AS SIGNED) AS Used,
               s.First, s.Last, et_fn_rights(COALESCE(UserId, 0), s.StorageId, 1) AS Rights,
               IF(EXISTS (SELECT 1 FROM et_folder f WHERE f.StorageId = s.StorageId AND f.ParentId = 0 AND f.State = 1), 1, 0) AS HasChild
        FROM et_storage s LEFT JOIN et_user u ON u.UserId = s.OwnerId) r
  ORDER BY r.StorageId;
END //

DELIMITER ;
