-- The rows the site needs to run at all. The administrator is admin / admin888 (README).
INSERT INTO et_grade (GradeId, Name, Remark, IsDefault) VALUES (1, '默认分组', '新用户的分组', 1);

INSERT INTO et_level (LevelId, Name, Remark, Type, `Lock`, SetConfig, SetUser, SetRegister, SetFile, Capacity, IsDefault) VALUES
  (1, '匿名用户', '没有登录的访问者', 1, 1, 0, 0, 1, 0, 104857600, 0),
  (2, '超级管理员', '拥有全部权限', 2, 1, 1, 1, 1, 1, 10737418240, 0),
  (3, '普通用户', '新用户的分级', 0, 0, 0, 0, 0, 0, 1073741824, 1);

INSERT INTO et_user (UserId, GradeId, LevelId, Username, Password, Email, Sex, Birthday, Capacity, Header, State, IP, First, Last)
  VALUES (1, 1, 2, 'admin', '26F151DF67F15240E4D9C704420D8899D0B7299C728DAF1D', 'admin@localhost', 1, '1980-01-01', 10737418240, NULL, 0, '127.0.0.1', NOW(), NOW());

INSERT INTO et_class (ClassId, Name, Remark, Icon, Url, Type) VALUES
  (1, '公告', '公告栏', 'Template/Icon/icon_board.gif', 'Main/Board/Default.aspx?ClassId=1', 0),
  (2, '相册', '图片', 'Template/Icon/icon_album.gif', 'Main/Album/Default.aspx?ClassId=2', 0),
  (3, '音乐', '音频', 'Template/Icon/icon_music.gif', 'Main/Music/Default.aspx?ClassId=3', 0),
  (4, '视频', '影片', 'Template/Icon/icon_video.gif', 'Main/Video/Default.aspx?ClassId=4', 0),
  (5, '文档', '文档', 'Template/Icon/icon_document.gif', 'Main/Document/Default.aspx?ClassId=5', 0),
  (6, '软件', '应用程序', 'Template/Icon/icon_soft.gif', 'Main/Soft/Default.aspx?ClassId=6', 0),
  (7, 'Unknown', '其他文件', 'Template/Icon/icon_application.gif', 'Main/Unknown/Default.aspx?ClassName=Unknown&ClassId=7', 0);

INSERT INTO et_extension (Extension, ClassId, Name) VALUES
  ('txt', 1, '公告'),
  ('jpg', 2, 'JPEG 图像'), ('jpeg', 2, 'JPEG 图像'), ('gif', 2, 'GIF 图像'), ('png', 2, 'PNG 图像'), ('bmp', 2, '位图'),
  ('tif', 2, 'TIFF 图像'), ('tiff', 2, 'TIFF 图像'), ('psd', 2, 'PhotoShop 图像'), ('ico', 2, '图标'),
  ('mp3', 3, 'MP3 音频'), ('wma', 3, 'WMA 音频'), ('wav', 3, 'WAV 音频'), ('mid', 3, 'MIDI 音乐'),
  ('avi', 4, 'AVI 视频'), ('mp4', 4, 'MP4 视频'), ('mpg', 4, 'MPEG 视频'), ('mpeg', 4, 'MPEG 视频'), ('wmv', 4, 'WMV 视频'),
  ('flv', 4, 'Flash 视频'), ('mov', 4, 'QuickTime 视频'), ('3gp', 4, '3GP 视频'), ('rm', 4, 'RealMedia 视频'), ('rmvb', 4, 'RealMedia 视频'), ('swf', 4, 'Flash 动画'),
  ('pdf', 5, 'PDF 文档'), ('doc', 5, 'Word 文档'), ('docx', 5, 'Word 文档'), ('xls', 5, 'Excel 表格'), ('xlsx', 5, 'Excel 表格'),
  ('ppt', 5, 'PowerPoint 演示文稿'), ('pptx', 5, 'PowerPoint 演示文稿'), ('rtf', 5, 'RTF 文档'), ('htm', 5, '网页'), ('html', 5, '网页'), ('mht', 5, '网页档案'),
  ('exe', 6, '应用程序'), ('dll', 6, '程序库'), ('msi', 6, '安装包'),
  ('zip', 7, 'ZIP 压缩包'), ('rar', 7, 'RAR 压缩包'), ('7z', 7, '7z 压缩包'), ('text', 7, '文本');

INSERT INTO et_attribute (ClassId, Name, Remark, Type, Required, Special, DefaultValue) VALUES
  (2, '相机品牌', '拍摄的相机品牌', 1, 0, 1, NULL),
  (2, '相机型号', '拍摄的相机型号', 1, 0, 2, NULL),
  (2, '宽度', '图片宽度（像素）', 1, 0, 3, NULL),
  (2, '高度', '图片高度（像素）', 1, 0, 4, NULL),
  (3, '歌手', '演唱者', 1, 0, 5, NULL),
  (3, '专辑', '所属专辑', 1, 0, 6, NULL),
  (6, '公司', '软件公司', 1, 0, 7, NULL),
  (6, '网址', '软件网址', 1, 0, 8, NULL);
