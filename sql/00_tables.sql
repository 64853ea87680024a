-- Tables of the site (MariaDB, utf8mb4). Loaded first; the procedures follow in file-name order.
-- Counts and sizes (Used, Folders, Files, Users) are computed from the rows when read; the file
-- counters DisplayCount/DownloadCount/VouchCount are kept by ET_LOG_ADD, TopicCount by the topic procedures.

CREATE TABLE et_class (
  ClassId INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(50) NOT NULL UNIQUE,
  Remark VARCHAR(500) NULL,
  Icon VARCHAR(255) NULL,
  Url VARCHAR(255) NULL,
  Type INT NOT NULL DEFAULT 0
) ENGINE=InnoDB;

-- An extension belongs to one class: a file's class follows from its extension.
CREATE TABLE et_extension (
  Extension VARCHAR(20) NOT NULL PRIMARY KEY,
  ClassId INT NOT NULL,
  Name VARCHAR(50) NULL,
  KEY (ClassId)
) ENGINE=InnoDB;

CREATE TABLE et_attribute (
  AttributeId INT AUTO_INCREMENT PRIMARY KEY,
  ClassId INT NOT NULL,
  Name VARCHAR(50) NOT NULL,
  Remark VARCHAR(500) NULL,
  Type INT NOT NULL DEFAULT 1,
  Required TINYINT(1) NOT NULL DEFAULT 0,
  Special INT NOT NULL DEFAULT 0,
  DefaultValue VARCHAR(1000) NULL,
  UNIQUE KEY (ClassId, Name)
) ENGINE=InnoDB;

CREATE TABLE et_tag (
  TagId INT AUTO_INCREMENT PRIMARY KEY,
  AttributeId INT NOT NULL,
  Name VARCHAR(255) NOT NULL,
  Near VARCHAR(255) NULL,
  Vouch INT NOT NULL DEFAULT 0,
  First DATETIME NOT NULL,
  Last DATETIME NOT NULL,
  UNIQUE KEY (AttributeId, Name)
) ENGINE=InnoDB;

CREATE TABLE et_extand (
  ExtandId INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(50) NOT NULL UNIQUE,
  Remark VARCHAR(500) NULL,
  Type INT NOT NULL DEFAULT 1,
  Required TINYINT(1) NOT NULL DEFAULT 0,
  DefaultValue VARCHAR(1000) NULL
) ENGINE=InnoDB;

CREATE TABLE et_extand_item (
  ExtandId INT NOT NULL,
  Name VARCHAR(255) NOT NULL,
  PRIMARY KEY (ExtandId, Name)
) ENGINE=InnoDB;

CREATE TABLE et_grade (
  GradeId INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(50) NOT NULL UNIQUE,
  Remark VARCHAR(500) NULL,
  IsDefault TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB;

-- Type: 1 anonymous, 2 super administrator, 3 group administrator, other ordinary. Capacity in bytes, 0 = no limit.
CREATE TABLE et_level (
  LevelId INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(50) NOT NULL UNIQUE,
  Remark VARCHAR(500) NULL,
  Type INT NOT NULL DEFAULT 0,
  `Lock` TINYINT(1) NOT NULL DEFAULT 0,
  SetConfig TINYINT(1) NOT NULL DEFAULT 0,
  SetUser TINYINT(1) NOT NULL DEFAULT 0,
  SetRegister TINYINT(1) NOT NULL DEFAULT 0,
  SetFile TINYINT(1) NOT NULL DEFAULT 0,
  Capacity BIGINT NOT NULL DEFAULT 0,
  IsDefault TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB;

-- State: 0 offline, 1 online, 2 hidden, 3 busy. Password holds Security.Encrypt's output.
CREATE TABLE et_user (
  UserId INT AUTO_INCREMENT PRIMARY KEY,
  GradeId INT NOT NULL DEFAULT 0,
  LevelId INT NOT NULL DEFAULT 0,
  Username VARCHAR(50) NOT NULL UNIQUE,
  Password VARCHAR(512) NULL,
  Email VARCHAR(100) NULL,
  Sex TINYINT NOT NULL DEFAULT 0,
  Birthday DATETIME NULL,
  Capacity BIGINT NOT NULL DEFAULT 0,
  Header VARCHAR(255) NULL,
  State TINYINT NOT NULL DEFAULT 0,
  IP VARCHAR(45) NULL,
  First DATETIME NOT NULL,
  Last DATETIME NOT NULL,
  KEY (GradeId), KEY (LevelId), KEY (Last)
) ENGINE=InnoDB;

-- One row per value: a multi-valued extension item has several rows.
CREATE TABLE et_user_value (
  ValueId INT AUTO_INCREMENT PRIMARY KEY,
  UserId INT NOT NULL,
  ExtandId INT NOT NULL,
  Value VARCHAR(1000) NOT NULL,
  KEY (UserId, ExtandId)
) ENGINE=InnoDB;

CREATE TABLE et_storage (
  StorageId INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL UNIQUE,
  Remark TEXT NULL,
  OwnerId INT NOT NULL,
  Path VARCHAR(255) NOT NULL UNIQUE,
  Capacity BIGINT NOT NULL DEFAULT 0,
  First DATETIME NOT NULL,
  Last DATETIME NOT NULL
) ENGINE=InnoDB;

-- ParentId 0 = the storage's root. State: 0 uploading, 1 normal, 2 deleted, 3 pending.
CREATE TABLE et_folder (
  FolderId INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL,
  Remark TEXT NULL,
  OwnerId INT NOT NULL DEFAULT 0,
  OwnerIP VARCHAR(45) NULL,
  StorageId INT NOT NULL,
  ParentId INT NOT NULL DEFAULT 0,
  Thumb VARCHAR(255) NULL,
  Summary VARCHAR(1000) NULL,
  State TINYINT NOT NULL DEFAULT 1,
  First DATETIME NOT NULL,
  Last DATETIME NOT NULL,
  KEY (StorageId, ParentId, Name), KEY (ParentId)
) ENGINE=InnoDB;

-- FolderId 0 = the storage's root. Source: 1 local, 2 network. Filename is relative to the storage's Path.
CREATE TABLE et_file (
  FileId INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL,
  Remark TEXT NULL,
  OwnerId INT NOT NULL DEFAULT 0,
  OwnerIP VARCHAR(45) NULL,
  ClassId INT NOT NULL,
  StorageId INT NOT NULL,
  FolderId INT NOT NULL DEFAULT 0,
  Source TINYINT NOT NULL DEFAULT 1,
  Extension VARCHAR(20) NOT NULL DEFAULT '',
  Length BIGINT NOT NULL DEFAULT 0,
  Thumb VARCHAR(255) NULL,
  Preview VARCHAR(255) NULL,
  Filename VARCHAR(255) NULL,
  Summary TEXT NULL,
  `Lock` TINYINT(1) NOT NULL DEFAULT 0,
  Topic TINYINT(1) NOT NULL DEFAULT 1,
  Vote TINYINT(1) NOT NULL DEFAULT 1,
  State TINYINT NOT NULL DEFAULT 1,
  DownloadCount INT NOT NULL DEFAULT 0,
  DisplayCount INT NOT NULL DEFAULT 0,
  TopicCount INT NOT NULL DEFAULT 0,
  VouchCount INT NOT NULL DEFAULT 0,
  First DATETIME NOT NULL,
  Last DATETIME NOT NULL,
  KEY (StorageId, FolderId, Name), KEY (StorageId, Filename), KEY (ClassId, State, Last), KEY (OwnerId), KEY (FolderId)
) ENGINE=InnoDB;

CREATE TABLE et_file_tag (
  FileId INT NOT NULL,
  TagId INT NOT NULL,
  OwnerId INT NOT NULL DEFAULT 0,
  First DATETIME NOT NULL,
  PRIMARY KEY (FileId, TagId), KEY (TagId)
) ENGINE=InnoDB;

CREATE TABLE et_topic (
  TopicId INT AUTO_INCREMENT PRIMARY KEY,
  FileId INT NOT NULL,
  Name VARCHAR(255) NULL,
  Remark TEXT NULL,
  OwnerId INT NOT NULL DEFAULT 0,
  OwnerIP VARCHAR(45) NULL,
  First DATETIME NOT NULL,
  KEY (FileId, First)
) ENGINE=InnoDB;

-- OwnerType: 1 grade, 2 level, 3 user. ResourceType: 1 storage, 2 folder, 3 file.
-- Lock = 1 marks a row inherited from the parent (copied on create or by ET_POPEM_SETSUB).
CREATE TABLE et_popem (
  OwnerId INT NOT NULL,
  OwnerType TINYINT NOT NULL,
  ResourceId INT NOT NULL,
  ResourceType TINYINT NOT NULL,
  PopemCreate TINYINT NOT NULL DEFAULT 0,
  PopemWrite TINYINT NOT NULL DEFAULT 0,
  PopemEdit TINYINT NOT NULL DEFAULT 0,
  PopemRead TINYINT NOT NULL DEFAULT 0,
  PopemDownload TINYINT NOT NULL DEFAULT 0,
  `Lock` TINYINT NOT NULL DEFAULT 0,
  PRIMARY KEY (ResourceType, ResourceId, OwnerType, OwnerId),
  KEY (OwnerType, OwnerId)
) ENGINE=InnoDB;

-- State: 1 read, other unread.
CREATE TABLE et_message (
  MessageId INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL,
  Remark VARCHAR(4000) NULL,
  RecvId INT NOT NULL,
  SendId INT NOT NULL,
  State TINYINT NOT NULL DEFAULT 0,
  Type TINYINT NOT NULL DEFAULT 1,
  Files INT NOT NULL DEFAULT 0,
  First DATETIME NOT NULL,
  Last DATETIME NOT NULL,
  KEY (RecvId, State), KEY (RecvId, SendId, Name)
) ENGINE=InnoDB;

CREATE TABLE et_message_file (
  RecordId INT AUTO_INCREMENT PRIMARY KEY,
  MessageId INT NOT NULL,
  ResourceId INT NOT NULL,
  ResourceType TINYINT NOT NULL,
  KEY (MessageId)
) ENGINE=InnoDB;

-- RelationType and OperateType as in DbLog.cs (OperateType 10 = sign-in, Process.Log.ActionTypes.SignIn).
CREATE TABLE et_log (
  LogId BIGINT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL,
  Remark VARCHAR(1000) NULL,
  OwnerId INT NOT NULL DEFAULT 0,
  OwnerIP VARCHAR(45) NULL,
  RelationId INT NOT NULL DEFAULT 0,
  RelationType INT NOT NULL DEFAULT 0,
  OperateType INT NOT NULL DEFAULT 0,
  First DATETIME NOT NULL,
  KEY (RelationType, RelationId, OperateType, First), KEY (OwnerId, First), KEY (First)
) ENGINE=InnoDB;
