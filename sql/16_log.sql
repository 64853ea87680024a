-- The operation log (et_log): SqlDbLog.cs. Votes and views are log rows; ET_LOG_ADD keeps the file counters.
DELIMITER //

-- 0 inserted, 1 the same owner already did this operation on this object within Minute minutes (anonymous
-- visitors, OwnerId 0, are told apart by OwnerIP). A new row on a file (RelationType 9) adds one to its
-- DisplayCount (OperateType 6), DownloadCount (7) or VouchCount (9, a vote).
CREATE PROCEDURE ET_LOG_ADD(IN Name VARCHAR(4000), IN Remark VARCHAR(4000), IN OwnerId INT, IN OwnerIP VARCHAR(255),
  IN RelationId INT, IN RelationType INT, IN OperateType INT, IN Minute INT, OUT ReturnValue INT)
BEGIN
  IF Minute > 0 AND EXISTS (SELECT 1 FROM et_log l
      WHERE l.OwnerId = COALESCE(OwnerId, 0) AND l.RelationId = COALESCE(RelationId, 0)
        AND l.RelationType = COALESCE(RelationType, 0) AND l.OperateType = COALESCE(OperateType, 0)
        AND l.First > NOW() - INTERVAL Minute MINUTE
        AND (COALESCE(OwnerId, 0) <> 0 OR l.OwnerIP <=> OwnerIP)) THEN
    SET ReturnValue = 1;
  ELSE
    INSERT INTO et_log (Name, Remark, OwnerId, OwnerIP, RelationId, RelationType, OperateType, First)
      VALUES (LEFT(Name, 255), LEFT(Remark, 1000), COALESCE(OwnerId, 0), LEFT(OwnerIP, 45), COALESCE(RelationId, 0),
              COALESCE(RelationType, 0), COALESCE(OperateType, 0), NOW());
    IF RelationType = 9 AND OperateType IN (6, 7, 9) THEN
      UPDATE et_file f SET
          f.DisplayCount = f.DisplayCount + (OperateType = 6),
          f.DownloadCount = f.DownloadCount + (OperateType = 7),
          f.VouchCount = f.VouchCount + (OperateType = 9)
        WHERE f.FileId = RelationId;
    END IF;
    SET ReturnValue = 0;
  END IF;
END //

-- Newest first. OwnerId, RelationId, RelationType, OperateType and GradeId (the owner's group) filter when > 0,
-- OwnerIP when given; StartDate/EndDate bound First by whole days (a date that cannot be read is no bound).
-- ReturnValue = the count.
CREATE PROCEDURE ET_LOG_LIST(IN OwnerId INT, IN OwnerIP VARCHAR(255), IN RelationId INT, IN RelationType INT,
  IN OperateType INT, IN StartDate VARCHAR(255), IN EndDate VARCHAR(255), IN GradeId INT, OUT ReturnValue INT)
BEGIN
  DECLARE v_Start DATE;
  DECLARE v_End DATE;
  BEGIN
    DECLARE CONTINUE HANDLER FOR SQLEXCEPTION SET v_Start = NULL;
    SET v_Start = CAST(NULLIF(TRIM(StartDate), '') AS DATE);
  END;
  BEGIN
    DECLARE CONTINUE HANDLER FOR SQLEXCEPTION SET v_End = NULL;
    SET v_End = CAST(NULLIF(TRIM(EndDate), '') AS DATE);
  END;
  SELECT l.LogId, l.Name, l.Remark, l.OwnerId, u.Username AS OwnerName, l.OwnerIP, l.RelationId, l.RelationType,
      l.OperateType, l.First,
      CASE l.RelationType WHEN 1 THEN '分类' WHEN 2 THEN '属性' WHEN 3 THEN '扩展项' WHEN 4 THEN '分组' WHEN 5 THEN '分级'
        WHEN 6 THEN '用户' WHEN 7 THEN '存储设备' WHEN 8 THEN '文件夹' WHEN 9 THEN '文件' ELSE '未知' END AS RelationTypeName,
      CASE l.OperateType WHEN 1 THEN '增加' WHEN 2 THEN '删除' WHEN 3 THEN '编辑' WHEN 4 THEN '修改' WHEN 5 THEN '查找'
        WHEN 6 THEN '读取' WHEN 7 THEN '下载' WHEN 8 THEN '推荐' WHEN 9 THEN '评论' WHEN 10 THEN '登录' ELSE '未知' END AS OperateTypeName
    FROM et_log l LEFT JOIN et_user u ON u.UserId = l.OwnerId
    WHERE (OwnerId IS NULL OR OwnerId <= 0 OR l.OwnerId = OwnerId)
      AND (OwnerIP IS NULL OR OwnerIP = '' OR l.OwnerIP = OwnerIP)
      AND (RelationId IS NULL OR RelationId <= 0 OR l.RelationId = RelationId)
      AND (RelationType IS NULL OR RelationType <= 0 OR l.RelationType = RelationType)
      AND (OperateType IS NULL OR OperateType <= 0 OR l.OperateType = OperateType)
      AND (GradeId IS NULL OR GradeId <= 0 OR u.GradeId = GradeId)
      AND (v_Start IS NULL OR l.First >= v_Start)
      AND (v_End IS NULL OR l.First < v_End + INTERVAL 1 DAY)
    ORDER BY l.First DESC, l.LogId DESC;
  SET ReturnValue = FOUND_ROWS();
END //

DELIMITER ;
