-- Private messages (et_message) and their attachments (et_message_file): SqlDbMessage.cs.
-- State: 1 read, anything else unread. Type: 1 private, 2 system.
DELIMITER //

-- The newest MessageId with this title, recipient and sender (the caller looks up the message it has just sent), or 0.
CREATE PROCEDURE ET_MESSAGE_GETID(IN Name VARCHAR(255), IN RecvId INT, IN SendId INT, OUT ReturnValue INT)
BEGIN
  SET ReturnValue = COALESCE((SELECT MAX(m.MessageId) FROM et_message m
    WHERE m.Name = COALESCE(Name, '') AND m.RecvId = RecvId AND m.SendId = SendId), 0);
END //

-- Opening a message marks it read. Read by position: 0 MessageId, 1 Name, 2 Remark, 3 RecvId, 4 RecvUsername,
-- 5 SendId, 6 SendUsername, 7 State, 8 Files, 9 First, 10 Last.
CREATE PROCEDURE ET_MESSAGE_DETAIL(IN MessageId INT, OUT ReturnValue INT)
BEGIN
  UPDATE et_message m SET m.State = 1, m.Last = NOW() WHERE m.MessageId = MessageId;
  SELECT m.MessageId, m.Name, m.Remark, m.RecvId, COALESCE(r.Username, '') AS RecvUsername,
      m.SendId, COALESCE(s.Username, '') AS SendUsername, m.State, m.Files, m.First, m.Last
    FROM et_message m
    LEFT JOIN et_user r ON r.UserId = m.RecvId
    LEFT JOIN et_user s ON s.UserId = m.SendId
    WHERE m.MessageId = MessageId;
  SET ReturnValue = 0;
END //

-- 0 sent. The caller has checked the recipient; the new id is found again through ET_MESSAGE_GETID.
CREATE PROCEDURE ET_MESSAGE_ADD(IN Name VARCHAR(255), IN Remark VARCHAR(4000), IN RecvId INT, IN SendId INT, IN Files INT,
  OUT ReturnValue INT)
BEGIN
  INSERT INTO et_message (Name, Remark, RecvId, SendId, State, Type, Files, First, Last)
    VALUES (COALESCE(Name, ''), Remark, COALESCE(RecvId, 0), COALESCE(SendId, 0), 0, 1, COALESCE(Files, 0), NOW(), NOW());
  SET ReturnValue = 0;
END //

-- 0 added. ResourceType 2 folder, 3 file.
CREATE PROCEDURE ET_MESSAGE_FILE_ADD(IN MessageId INT, IN ResourceId INT, IN ResourceType INT, OUT ReturnValue INT)
BEGIN
  INSERT INTO et_message_file (MessageId, ResourceId, ResourceType)
    VALUES (COALESCE(MessageId, 0), COALESCE(ResourceId, 0), COALESCE(ResourceType, 0));
  SET ReturnValue = 0;
END //

-- 0 deleted, 1 no such message. Its attachment rows go with it.
CREATE PROCEDURE ET_MESSAGE_DELETE(IN MessageId INT, OUT ReturnValue INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM et_message m WHERE m.MessageId = MessageId) THEN
    SET ReturnValue = 1;
  ELSE
    DELETE mf FROM et_message_file mf WHERE mf.MessageId = MessageId;
    DELETE m FROM et_message m WHERE m.MessageId = MessageId;
    SET ReturnValue = 0;
  END IF;
END //

-- The messages received by OwnerId, newest first (SqlDb keeps one page). State <= 0 means all, otherwise exact;
-- Key searches the title.
CREATE PROCEDURE ET_MESSAGE_LIST(IN `Key` VARCHAR(255), IN OwnerId INT, IN State INT, OUT ReturnValue INT)
BEGIN
  SELECT m.MessageId, m.Name, m.Remark, m.RecvId, COALESCE(r.Username, '') AS RecvUsername,
      m.SendId, COALESCE(s.Username, '') AS SendUsername, m.State,
      CASE m.State WHEN 1 THEN '已读' ELSE '未读' END AS StateName,
      m.Type, CASE m.Type WHEN 1 THEN '私人消息' WHEN 2 THEN '系统消息' ELSE '未知消息' END AS TypeName,
      m.Files, m.First, m.Last
    FROM et_message m
    LEFT JOIN et_user r ON r.UserId = m.RecvId
    LEFT JOIN et_user s ON s.UserId = m.SendId
    WHERE m.RecvId = OwnerId
      AND (State IS NULL OR State <= 0 OR m.State = State)
      AND (`Key` IS NULL OR `Key` = '' OR m.Name LIKE CONCAT('%', `Key`, '%'))
    ORDER BY m.First DESC, m.MessageId DESC;
  SET ReturnValue = (SELECT COUNT(*) FROM et_message m WHERE m.RecvId = OwnerId
      AND (State IS NULL OR State <= 0 OR m.State = State)
      AND (`Key` IS NULL OR `Key` = '' OR m.Name LIKE CONCAT('%', `Key`, '%')));
END //

-- The attachments of a message: a file (type 3) or a folder (type 2, Extension 'folder', Length 0).
CREATE PROCEDURE ET_MESSAGE_FILE_LIST(IN MessageId INT, OUT ReturnValue INT)
BEGIN
  SELECT mf.RecordId, mf.MessageId, mf.ResourceId, mf.ResourceType,
      COALESCE(CASE mf.ResourceType WHEN 3 THEN f.Name WHEN 2 THEN d.Name END, '') AS Name,
      CASE mf.ResourceType WHEN 2 THEN 'folder' ELSE COALESCE(f.Extension, '') END AS Extension,
      CAST(CASE mf.ResourceType WHEN 3 THEN COALESCE(f.Length, 0) ELSE 0 END AS SIGNED) AS Length,
      COALESCE(CASE mf.ResourceType WHEN 3 THEN f.StorageId WHEN 2 THEN d.StorageId END, 0) AS StorageId
    FROM et_message_file mf
    LEFT JOIN et_file f ON mf.ResourceType = 3 AND f.FileId = mf.ResourceId
    LEFT JOIN et_folder d ON mf.ResourceType = 2 AND d.FolderId = mf.ResourceId
    WHERE mf.MessageId = MessageId
    ORDER BY mf.RecordId;
  SET ReturnValue = (SELECT COUNT(*) FROM et_message_file mf WHERE mf.MessageId = MessageId);
END //

DELIMITER ;
