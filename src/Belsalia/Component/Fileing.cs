/*
 * Stores uploaded files and written text under an upload root, in a folder named after the
 * extension and under a new GUID-based name, and builds thumbnails, watermarked previews,
 * extracted text and metadata for known types. The Save methods fill a DbFile passed by ref with
 * relative Filename, Thumb, Preview, Remark, Length and Extension values, and add per-type values
 * to a SHashTable of specials. Each step reports through a ResultData where Result 0 means success
 * and a nonzero code names the step that failed. Later steps run only while Result is still 0.
 * Previews are built before thumbnails because image thumbnails are cut from the preview file.
 * Move, Copy and Delete relocate or remove a stored file and its derived images.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using Belsalia.Data;
using Belsalia.Extand;
using Belsalia.IO;

namespace Belsalia.Component
{
    /// <summary>
    /// Holds no fields. The methods share only the file system, the Setting values and
    /// Current.PhysicalPath, so calls do not depend on each other through instance state.
    /// </summary>
    public class Fileing
    {
        /// <summary>
        /// Makes sure the parent folder of a file path exists, not the path itself. For example,
        /// root\txt\name.txt creates root\txt. Returns Result 0 both when it creates the folder and
        /// when the folder already exists, and Result 1 with the exception text on an IOException.
        /// Other exception types, such as access denied, are not caught and reach the caller. Many
        /// callers ignore the returned value and use only the side effect.
        /// </summary>
        public static ResultData CreateDirectory(string Filename)
        {
            ResultData data = new ResultData();
            string directoryName = Path.GetDirectoryName(Filename);
            if (!Directory.Exists(directoryName))
            {
                try
                {
                    Directory.CreateDirectory(directoryName);
                    data.Result = 0;
                    data.Message = "创建文件夹（" + directoryName + "）成功";
                    return data;
                }
                catch (IOException exception)
                {
                    data.Result = 1;
                    data.Message = exception.Message;
                    return data;
                }
            }
            data.Result = 0;
            data.Message = "文件夹（" + directoryName + "）已经存在";
            return data;
        }

        /// <summary>
        /// Checks an extension before it becomes both a folder name and a file suffix. Null or
        /// empty counts as plain and passes. Any character from Path.GetInvalidFileNameChars, which
        /// on Windows includes both slash characters, fails, and so does any ".." sequence. So
        /// "txt" passes, "a\b" fails on the backslash, and "..x" fails on the dots.
        /// </summary>
        private static bool IsPlainExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return true;
            }
            return (extension.IndexOfAny(Path.GetInvalidFileNameChars()) < 0) && !extension.Contains("..");
        }

        /// <summary>
        /// Writes text content as a new stored file. The steps run in this order: reject empty
        /// content or an unusable extension with Result 7, build a GUID name in the extension
        /// subfolder of UploadPath, ask SqlDbResource.CanAdd whether the record may be added,
        /// create the folder, then append the text. NewFile changes only when every one of these
        /// steps gave Result 0. Written content gets no thumbnail or preview, so Thumb and Preview
        /// are cleared.
        /// </summary>
        public static ResultData SaveWriteData(string UploadPath, string Extension, string Content, ref DbFile NewFile)
        {
            ResultData data = new ResultData();
            // Base.IsNull decides whether the content is empty. Empty content gives Result 7
            // before the disk or the database check is touched.
            if (!Base.IsNull(Content))
            {
                string extension = Extension;
                if (!IsPlainExtension(extension))
                {
                    data.Result = 7;
                    data.Message = "文件扩展名无效";
                    return data;
                }
                // The same guidName is used for the physical file and for the relative Filename,
                // so both refer to one file.
                string guidName = SFile.GetGuidFilename(string.Empty);
                // The storage folder is UploadPath combined with the extension, so stored files
                // are grouped in folders named after their type, for example root\txt for txt
                // content.
                string physicalPath = SFile.GetPhysicalPath(UploadPath, extension);
                string filename = SFile.GetPhysicalPath(physicalPath, guidName + extension);
                // CanAdd replaces data. When it refuses, its own Result and Message are what the
                // caller sees, and nothing is written.
                data = SqlDbResource.CanAdd(NewFile.Name, NewFile.OwnerId, NewFile.StorageId, NewFile.FolderId, extension, 3);
                if (data.Result == 0)
                {
                    // The write below does not overwrite data when it succeeds, so on success the
                    // caller receives the folder message produced by CreateDirectory.
                    data = CreateDirectory(filename);
                    if (data.Result == 0)
                    {
                        try
                        {
                            // AppendAllText creates the file when it does not exist. The text is
                            // encoded with Encoding.Default, which on .NET Framework is the
                            // system's default code page.
                            File.AppendAllText(filename, Content, System.Text.Encoding.Default);
                        }
                        catch (Exception exception)
                        {
                            // Any exception from the write becomes Result 8, and that also skips
                            // the NewFile update below.
                            data.Result = 8;
                            data.Message = exception.Message;
                        }
                    }
                    if (data.Result == 0)
                    {
                        NewFile.Thumb = string.Empty;
                        NewFile.Preview = string.Empty;
                        // A content of exactly 1,900 characters is stored in Remark whole. A
                        // 1,901-character content is passed through Base.SubString with the limit
                        // 1900.
                        NewFile.Remark = (Base.Length(Content) > 1900) ? Base.SubString(Content, 1900) : Content;
                        // Extension, Length and Filename are set only when the written file is
                        // really on disk. Length comes from FileInfo, so it counts encoded bytes,
                        // not characters.
                        if (!(string.IsNullOrEmpty(filename) || !File.Exists(filename)))
                        {
                            NewFile.Extension = extension;
                            NewFile.Length = new FileInfo(filename).Length;
                            // Filename is relative to UploadPath: the extension folder, a
                            // backslash, then the GUID name plus the extension. SaveTurnLeft and
                            // SaveTurnRight later resolve this form against UploadPath.
                            NewFile.Filename = extension + @"\" + guidName + extension;
                        }
                    }
                }
            }
            else
            {
                // Only empty content reaches this branch.
                data.Result = 7;
                data.Message = "提交的文件数据为空";
            }
            return data;
        }

        /// <summary>
        /// Replaces the content of an existing record by writing the text to a new GUID file in the
        /// folder for OldFile.Extension. This method does not remove the earlier physical file.
        /// Unlike SaveWriteData, it neither checks the extension nor calls CanAdd, and empty
        /// content gives Result 2 instead of 7.
        /// </summary>
        public static ResultData SaveRewriteData(string UploadPath, string Content, ref DbFile OldFile)
        {
            ResultData data = new ResultData();
            if (!Base.IsNull(Content))
            {
                // The extension comes from the stored record, so the new file goes into the same
                // extension folder as the old one.
                string extension = OldFile.Extension;
                string guidName = SFile.GetGuidFilename(string.Empty);
                string physicalPath = SFile.GetPhysicalPath(UploadPath, extension);
                string filename = SFile.GetPhysicalPath(physicalPath, guidName + extension);
                data = CreateDirectory(filename);
                if (data.Result == 0)
                {
                    try
                    {
                        File.AppendAllText(filename, Content, System.Text.Encoding.Default);
                    }
                    catch (Exception exception)
                    {
                        data.Result = 8;
                        data.Message = exception.Message;
                    }
                }
                if (data.Result == 0)
                {
                    OldFile.Thumb = string.Empty;
                    OldFile.Preview = string.Empty;
                    OldFile.Remark = (Base.Length(Content) > 1900) ? Base.SubString(Content, 1900) : Content;
                    if (!(string.IsNullOrEmpty(filename) || !File.Exists(filename)))
                    {
                        OldFile.Extension = extension;
                        OldFile.Length = new FileInfo(filename).Length;
                        // OldFile now points at the new GUID file. Extension is set again to the
                        // value it already had.
                        OldFile.Filename = extension + @"\" + guidName + extension;
                    }
                }
            }
            else
            {
                data.Result = 2;
                data.Message = "提交的文件数据为空";
            }
            return data;
        }

        /// <summary>
        /// Saves an uploaded HTTP file and builds its companion files. It runs the same empty
        /// check, extension check, CanAdd and folder steps as SaveWriteData, writes the upload with
        /// SaveAs, and then a switch on the extension picks which thumbnail, preview, text or
        /// metadata helpers run. The ResultData values returned by those helpers are thrown away. A
        /// failed thumbnail or preview only leaves the matching NewFile field as it was, while data
        /// still reports success for the saved file.
        /// </summary>
        public static ResultData SaveUploadFile(string UploadPath, HttpPostedFile UploadFile, ref DbFile NewFile, ref SHashTable Specials)
        {
            ResultData data = new ResultData();
            // A null upload or an upload with zero bytes is refused with Result 7 before any name
            // is built.
            if ((UploadFile != null) && (UploadFile.ContentLength > 0))
            {
                // thumbPath, previewPath, thumbUrl and previewUrl are assigned in every branch,
                // including default, because definite assignment requires this before the
                // File.Exists checks after the switch. tempPath is set only by the psd and exe
                // branches that use it.
                string previewUrl;
                string thumbPath;
                string thumbUrl;
                string tempPath;
                string previewPath;
                // The extension is taken from NewFile.Name, not from the uploaded bytes. It
                // decides both the storage folder and the processing branch.
                string extension = SFile.GetExtension(NewFile.Name);
                if (!IsPlainExtension(extension))
                {
                    data.Result = 7;
                    data.Message = "文件扩展名无效";
                    return data;
                }
                string guidName = SFile.GetGuidFilename(string.Empty);
                string physicalPath = SFile.GetPhysicalPath(UploadPath, extension);
                string filename = SFile.GetPhysicalPath(physicalPath, guidName + extension);
                // size is filled by the helper that takes it by ref (the image preview, the psd
                // temp step or the icon thumbnail) and is then stored as specials 3 and 4. In
                // other branches it stays at zero.
                Size size = new Size();
                // CanAdd receives the record's name, owner, storage, folder and extension, plus
                // the constant 3. When it refuses, its ResultData is returned as is and nothing is
                // written.
                data = SqlDbResource.CanAdd(NewFile.Name, NewFile.OwnerId, NewFile.StorageId, NewFile.FolderId, extension, 3);
                if (data.Result == 0)
                {
                    data = CreateDirectory(filename);
                    if (data.Result == 0)
                    {
                        try
                        {
                            // SaveAs writes the whole upload to the GUID path. An exception here
                            // becomes Result 8 and skips every derived file.
                            UploadFile.SaveAs(filename);
                        }
                        catch (Exception exception)
                        {
                            data.Result = 8;
                            data.Message = exception.Message;
                        }
                    }
                    if (data.Result == 0)
                    {
                        // The switch compares exact strings, so only these spellings produce
                        // derived files. Any other value takes the default branch.
                        switch (extension)
                        {
                            case "jpeg":
                            case "jpg":
                            case "gif":
                            case "png":
                            case "bmp":
                            case "tiff":
                            case "tif":
                            case "emf":
                            case "wmf":
                                // Thumbnails go under the site root in Data\Thumb with a th_
                                // prefix. Previews sit beside the stored file with a pre_ prefix.
                                // thumbUrl is a web path with forward slashes, while previewUrl is
                                // relative to UploadPath, like Filename.
                                thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                                previewPath = SFile.GetPhysicalPath(physicalPath, "pre_" + guidName + "jpg");
                                thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                                previewUrl = extension + @"\pre_" + guidName + @"jpg";
                                // The preview must come first because SaveThumbByImage reads
                                // previewPath, not the original. If the preview step fails, no
                                // thumbnail is made either. 560.0 is the zoom passed to
                                // SImage.ZoomImage, and size receives the dimensions it reports.
                                SavePreviewByImage(560.0, filename, previewPath, Current.PhysicalPath, ref size);
                                SaveThumbByImage(90, 68, previewPath, thumbPath);
                                Hashtable imageExifInfo = Belsalia.Extand.SFileInfo.GetImageExifInfo(filename);
                                // NUL characters are removed from the EXIF strings before they are
                                // stored as specials 1 and 2.
                                Specials.Add("1", Base.ToString(imageExifInfo["Camera"]).Replace("\0", ""));
                                Specials.Add("2", Base.ToString(imageExifInfo["Model"]).Replace("\0", ""));
                                Specials.Add("3", size.Width.ToString());
                                Specials.Add("4", size.Height.ToString());
                                // The capture time is read from the Make entry and is expected as
                                // two space-separated parts in the form YYYY:MM:DD hh:mm:ss. Only
                                // the date part has its colons turned into dashes, which gives
                                // YYYY-MM-DD hh:mm:ss for Base.ToDateTime. Any other shape sets
                                // First to the current time, including an empty value, which
                                // splits into one part.
                                string[] dateParts = Base.ToString(imageExifInfo["Make"]).Split(' ');
                                if (dateParts.Length == 2)
                                {
                                    NewFile.First = Base.ToDateTime(dateParts[0].Replace(":", "-") + " " + dateParts[1]);
                                }
                                else
                                {
                                    NewFile.First = DateTime.Now;
                                }
                                break;

                            case "psd":
                                // A PSD goes through a temporary JPEG in Data\Temp. SaveTempByPsd
                                // renders it and records its size, the preview is zoomed from that
                                // JPEG, the thumbnail is cut from the preview, and then the temp
                                // file is deleted.
                                tempPath = Current.PhysicalPath + @"Data\Temp\tm_" + guidName + "jpg";
                                thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                                previewPath = SFile.GetPhysicalPath(physicalPath, "pre_" + guidName + "jpg");
                                thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                                previewUrl = extension + @"\pre_" + guidName + @"jpg";
                                SaveTempByPsd(filename, tempPath, ref size);
                                SavePreviewByPsd(560.0, tempPath, previewPath, Current.PhysicalPath);
                                SaveThumbByPsd(90, 68, previewPath, thumbPath);
                                // Delete runs whatever the earlier results were. When the temp
                                // file was never created, it changes nothing.
                                Delete(tempPath);
                                // Special 1 gets a fixed label instead of EXIF data. No capture
                                // time is set for PSD files, so NewFile.First keeps its incoming
                                // value.
                                Specials.Add("1", "PhotoShop");
                                Specials.Add("3", size.Width.ToString());
                                Specials.Add("4", size.Height.ToString());
                                break;

                            case "icon":
                            case "ico":
                            case "cur":
                                thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                                previewPath = string.Empty;
                                thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                                previewUrl = string.Empty;
                                // Icons get no preview. The thumbnail is drawn straight from the
                                // uploaded file, and size receives the dimensions reported by
                                // CenterImage.
                                SaveThumbByIcon(90, 68, filename, thumbPath, ref size);
                                Specials.Add("3", size.Width.ToString());
                                Specials.Add("4", size.Height.ToString());
                                break;

                            case "exe":
                            case "dll":
                            case "msi":
                                {
                                    // ExeToJpeg first extracts the program's icon image into a
                                    // temp file. The thumbnail is centred from that file, and then
                                    // the temp file is removed. info starts as a new SoftInfo and
                                    // is replaced only when extraction does not throw, so
                                    // otherwise Company is whatever a new SoftInfo holds.
                                    tempPath = Current.PhysicalPath + @"Data\Temp\tm_" + guidName + "icon";
                                    thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                                    previewPath = string.Empty;
                                    thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                                    previewUrl = string.Empty;
                                    Belsalia.Extand.SoftInfo info = new Belsalia.Extand.SoftInfo();
                                    SaveTempByApplication(filename, tempPath, ref info);
                                    SaveThumbByApplication(90, 68, tempPath, thumbPath);
                                    Delete(tempPath);
                                    Specials.Add("7", info.Company);
                                    break;
                                }
                            case "swf":
                                // Flash files get only a thumbnail, which SwfToJpeg renders
                                // directly from the upload.
                                thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                                previewPath = string.Empty;
                                thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                                previewUrl = string.Empty;
                                SaveThumbByFlash(90, 68, filename, thumbPath);
                                break;

                            case "wmv":
                            case "ra":
                            case "rm":
                            case "ram":
                            case "rmvb":
                            case "mpeg":
                            case "mpg":
                            case "mp4":
                            case "asf":
                            case "avi":
                            case "mov":
                            case "flv":
                            case "3gp":
                                // Video files get a jpg thumbnail frame and an flv preview clip.
                                // Both are made through the ffmpeg executable under attach\ffmpeg,
                                // with logs going to data\logs.
                                thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                                previewPath = SFile.GetPhysicalPath(physicalPath, "pre_" + guidName + "flv");
                                thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                                previewUrl = extension + @"\pre_" + guidName + @"flv";
                                SaveThumbByVideo(90, 68, filename, thumbPath, Current.PhysicalPath + @"attach\ffmpeg\ffmpeg", Current.PhysicalPath + @"data\logs\");
                                SavePreviewByVideo(filename, previewPath, Current.PhysicalPath + @"attach\ffmpeg\ffmpeg", Current.PhysicalPath + @"data\logs\");
                                break;

                            case "rtf":
                            case "txt":
                            case "htm":
                            case "html":
                            case "mht":
                            case "pdf":
                            case "doc":
                            case "docx":
                            case "xls":
                            case "xlsx":
                            case "ppt":
                            case "pptx":
                                // Documents produce no images. The extracted text replaces
                                // NewFile.Remark under the same 1900 limit used for written text.
                                // When extraction fails, content is still empty, so Remark is set
                                // to an empty string.
                                thumbPath = string.Empty;
                                previewPath = string.Empty;
                                thumbUrl = string.Empty;
                                previewUrl = string.Empty;
                                string content = string.Empty;
                                SavePreviewByOffice(filename, ref content);
                                NewFile.Remark = (Base.Length(content) > 1900) ? Base.SubString(content, 1900) : content;
                                break;

                            case "mp3":
                                thumbPath = string.Empty;
                                previewPath = string.Empty;
                                thumbUrl = string.Empty;
                                previewUrl = string.Empty;
                                // MP3 metadata comes from GetDetailedFileInfo. The Property16 and
                                // Property17 entries are stored as specials 5 and 6 without any
                                // conversion.
                                Hashtable detailedFileInfo = Belsalia.Extand.SFileInfo.GetDetailedFileInfo(filename);
                                Specials.Add("5", detailedFileInfo["Property16"]);
                                Specials.Add("6", detailedFileInfo["Property17"]);
                                break;

                            // Any other extension is stored as is, with no derived files.
                            default:
                                thumbPath = string.Empty;
                                previewPath = string.Empty;
                                thumbUrl = string.Empty;
                                previewUrl = string.Empty;
                                break;
                        }
                        // Thumb and Preview are assigned only when the derived file really exists,
                        // so a failed helper leaves the incoming values of these fields unchanged.
                        if (!(string.IsNullOrEmpty(thumbPath) || !File.Exists(thumbPath)))
                        {
                            NewFile.Thumb = thumbUrl;
                        }
                        if (!(string.IsNullOrEmpty(previewPath) || !File.Exists(previewPath)))
                        {
                            NewFile.Preview = previewUrl;
                        }
                        if (!(string.IsNullOrEmpty(filename) || !File.Exists(filename)))
                        {
                            NewFile.Extension = extension;
                            // Length is taken from the upload's input stream, not from the saved
                            // file.
                            NewFile.Length = UploadFile.InputStream.Length;
                            NewFile.Filename = extension + @"\" + guidName + extension;
                        }
                    }
                }
            }
            else
            {
                data.Result = 7;
                data.Message = "提交的文件数据为空";
            }
            return data;
        }

        /// <summary>
        /// Replaces the stored file of an existing record with a new upload, using the same
        /// per-type processing as SaveUploadFile. It keeps OldFile.Extension, so the upload is
        /// stored and handled as that type whatever its own name is. There is no extension check
        /// and no CanAdd call, and empty input gives Result 2. The previous physical file and its
        /// derived images are not removed here.
        /// </summary>
        public static ResultData SaveUpdateFile(string UploadPath, HttpPostedFile UploadFile, ref DbFile OldFile, ref SHashTable Specials)
        {
            ResultData data = new ResultData();
            if ((UploadFile != null) && (UploadFile.ContentLength > 0))
            {
                string previewUrl;
                string thumbPath;
                string thumbUrl;
                string tempPath;
                string previewPath;
                string extension = OldFile.Extension;
                string guidName = SFile.GetGuidFilename(string.Empty);
                string physicalPath = SFile.GetPhysicalPath(UploadPath, extension);
                string filename = SFile.GetPhysicalPath(physicalPath, guidName + extension);
                Size size = new Size();
                data = CreateDirectory(filename);
                if (data.Result == 0)
                {
                    try
                    {
                        UploadFile.SaveAs(filename);
                    }
                    catch (Exception exception)
                    {
                        data.Result = 8;
                        data.Message = exception.Message;
                    }
                }
                if (data.Result == 0)
                {
                    // The branches match those of SaveUploadFile one for one. The only difference
                    // is that the results go into OldFile.
                    switch (extension)
                    {
                        case "jpeg":
                        case "jpg":
                        case "gif":
                        case "png":
                        case "bmp":
                        case "tiff":
                        case "tif":
                        case "emf":
                        case "wmf":
                            thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                            previewPath = SFile.GetPhysicalPath(physicalPath, "pre_" + guidName + "jpg");
                            thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                            previewUrl = extension + @"\pre_" + guidName + @"jpg";
                            SavePreviewByImage(560.0, filename, previewPath, Current.PhysicalPath, ref size);
                            SaveThumbByImage(90, 68, previewPath, thumbPath);
                            Hashtable imageExifInfo = Belsalia.Extand.SFileInfo.GetImageExifInfo(filename);
                            Specials.Add("1", Base.ToString(imageExifInfo["Camera"]).Replace("\0", ""));
                            Specials.Add("2", Base.ToString(imageExifInfo["Model"]).Replace("\0", ""));
                            Specials.Add("3", size.Width.ToString());
                            Specials.Add("4", size.Height.ToString());
                            string[] dateParts = Base.ToString(imageExifInfo["Make"]).Split(' ');
                            if (dateParts.Length == 2)
                            {
                                OldFile.First = Base.ToDateTime(dateParts[0].Replace(":", "-") + " " + dateParts[1]);
                            }
                            else
                            {
                                OldFile.First = DateTime.Now;
                            }
                            break;

                        case "psd":
                            tempPath = Current.PhysicalPath + @"Data\Temp\tm_" + guidName + "jpg";
                            thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                            previewPath = SFile.GetPhysicalPath(physicalPath, "pre_" + guidName + "jpg");
                            thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                            previewUrl = extension + @"\pre_" + guidName + @"jpg";
                            SaveTempByPsd(filename, tempPath, ref size);
                            SavePreviewByPsd(560.0, tempPath, previewPath, Current.PhysicalPath);
                            SaveThumbByPsd(90, 68, previewPath, thumbPath);
                            Delete(tempPath);
                            Specials.Add("1", "PhotoShop");
                            Specials.Add("3", size.Width.ToString());
                            Specials.Add("4", size.Height.ToString());
                            break;

                        case "icon":
                        case "ico":
                        case "cur":
                            thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                            previewPath = string.Empty;
                            thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                            previewUrl = string.Empty;
                            SaveThumbByIcon(90, 68, filename, thumbPath, ref size);
                            Specials.Add("3", size.Width.ToString());
                            Specials.Add("4", size.Height.ToString());
                            break;

                        case "exe":
                        case "dll":
                        case "msi":
                            {
                                tempPath = Current.PhysicalPath + @"Data\Temp\tm_" + guidName + "icon";
                                thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                                previewPath = string.Empty;
                                thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                                previewUrl = string.Empty;
                                Belsalia.Extand.SoftInfo info = new Belsalia.Extand.SoftInfo();
                                SaveTempByApplication(filename, tempPath, ref info);
                                SaveThumbByApplication(90, 68, tempPath, thumbPath);
                                Delete(tempPath);
                                Specials.Add("7", info.Company);
                                break;
                            }
                        case "swf":
                            thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                            previewPath = string.Empty;
                            thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                            previewUrl = string.Empty;
                            SaveThumbByFlash(90, 68, filename, thumbPath);
                            break;

                        case "wmv":
                        case "ra":
                        case "rm":
                        case "ram":
                        case "rmvb":
                        case "mpeg":
                        case "mpg":
                        case "mp4":
                        case "asf":
                        case "avi":
                        case "mov":
                        case "flv":
                        case "3gp":
                            thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                            previewPath = SFile.GetPhysicalPath(physicalPath, "pre_" + guidName + "flv");
                            thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                            previewUrl = extension + @"\pre_" + guidName + @"flv";
                            SaveThumbByVideo(90, 68, filename, thumbPath, Current.PhysicalPath + @"attach\ffmpeg\ffmpeg", Current.PhysicalPath + @"data\logs\");
                            SavePreviewByVideo(filename, previewPath, Current.PhysicalPath + @"attach\ffmpeg\ffmpeg", Current.PhysicalPath + @"data\logs\");
                            break;

                        case "rtf":
                        case "txt":
                        case "htm":
                        case "html":
                        case "mht":
                        case "pdf":
                        case "doc":
                        case "docx":
                        case "xls":
                        case "xlsx":
                        case "ppt":
                        case "pptx":
                            thumbPath = string.Empty;
                            previewPath = string.Empty;
                            thumbUrl = string.Empty;
                            previewUrl = string.Empty;
                            string content = string.Empty;
                            SavePreviewByOffice(filename, ref content);
                            OldFile.Remark = (Base.Length(content) > 1900) ? Base.SubString(content, 1900) : content;
                            break;

                        case "mp3":
                            thumbPath = string.Empty;
                            previewPath = string.Empty;
                            thumbUrl = string.Empty;
                            previewUrl = string.Empty;
                            Hashtable detailedFileInfo = Belsalia.Extand.SFileInfo.GetDetailedFileInfo(filename);
                            Specials.Add("5", detailedFileInfo["Property16"]);
                            Specials.Add("6", detailedFileInfo["Property17"]);
                            break;

                        default:
                            thumbPath = string.Empty;
                            previewPath = string.Empty;
                            thumbUrl = string.Empty;
                            previewUrl = string.Empty;
                            break;
                    }
                    if (!(string.IsNullOrEmpty(thumbPath) || !File.Exists(thumbPath)))
                    {
                        OldFile.Thumb = thumbUrl;
                    }
                    if (!(string.IsNullOrEmpty(previewPath) || !File.Exists(previewPath)))
                    {
                        OldFile.Preview = previewUrl;
                    }
                    if (!(string.IsNullOrEmpty(filename) || !File.Exists(filename)))
                    {
                        OldFile.Extension = extension;
                        OldFile.Length = UploadFile.InputStream.Length;
                        OldFile.Filename = extension + @"\" + guidName + extension;
                    }
                }
            }
            else
            {
                data.Result = 2;
                data.Message = "提交的文件数据为空";
            }
            return data;
        }

        /// <summary>
        /// Rotates the stored image of OldFile to the left into a new GUID file in the same
        /// extension folder, then rebuilds its preview and thumbnail. The source is read from
        /// UploadPath joined with OldFile.Filename, so Filename must be in the relative form the
        /// Save methods write. Result 2 means a null record or a rotation failure, 3 an IOException
        /// while writing, and 8 a failed read.
        /// </summary>
        public static ResultData SaveTurnLeft(string UploadPath, ref DbFile OldFile)
        {
            ResultData data = new ResultData();
            if (OldFile != null)
            {
                string extension = OldFile.Extension;
                string guidName = SFile.GetGuidFilename(string.Empty);
                // The rotated copy goes into the folder for the record's extension under a new
                // GUID name. The unrotated file is left where it was.
                string physicalPath = SFile.GetPhysicalPath(UploadPath, extension);
                string filename = SFile.GetPhysicalPath(physicalPath, guidName + extension);
                System.Drawing.Size size = new System.Drawing.Size();
                data = CreateDirectory(filename);
                if (data.Result == 0)
                {
                    try
                    {
                        // The outer try covers the read and also any non-IO exception from the
                        // write; both are reported as Result 8. The inner handlers separate
                        // rotation errors (2) from write IOExceptions (3).
                        byte[] buffer = File.ReadAllBytes(SFile.GetPhysicalPath(UploadPath, OldFile.Filename));
                        byte[] outputBuffer = null;
                        try
                        {
                            // Any exception from RotateImage is caught here and reported as Result
                            // 2, which also skips the write.
                            outputBuffer = Belsalia.IO.SImage.RotateImage(buffer, Belsalia.IO.RotateMode.Left);
                            data.Result = 0;
                            data.Message = "图片文件左旋转成功";
                        }
                        catch (Exception exception)
                        {
                            outputBuffer = null;
                            data.Result = 2;
                            data.Message = exception.Message;
                        }
                        // The write runs only when rotation returned a non-empty buffer. An empty
                        // buffer leaves Result 0 with no new file, and then the File.Exists check
                        // below keeps the old Filename.
                        if (((data.Result == 0) && (outputBuffer != null)) && (outputBuffer.Length > 0))
                        {
                            try
                            {
                                File.WriteAllBytes(filename, outputBuffer);
                            }
                            catch (IOException ioException)
                            {
                                data.Result = 3;
                                data.Message = ioException.Message;
                            }
                        }
                    }
                    catch (Exception readException)
                    {
                        data.Result = 8;
                        data.Message = readException.Message;
                    }
                }
                if (data.Result == 0)
                {
                    // The paths follow the image layout of SaveUploadFile: a jpg thumbnail in
                    // Data\Thumb and a jpg preview beside the new file. Each one is assigned only
                    // if its file now exists.
                    string thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                    string previewPath = SFile.GetPhysicalPath(physicalPath, "pre_" + guidName + "jpg");
                    string thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                    string previewUrl = extension + @"\pre_" + guidName + @"jpg";
                    SavePreviewByImage(560.0, filename, previewPath, Current.PhysicalPath, ref size);
                    SaveThumbByImage(90, 68, previewPath, thumbPath);
                    if (!(string.IsNullOrEmpty(thumbPath) || !File.Exists(thumbPath)))
                    {
                        OldFile.Thumb = thumbUrl;
                    }
                    if (!(string.IsNullOrEmpty(previewPath) || !File.Exists(previewPath)))
                    {
                        OldFile.Preview = previewUrl;
                    }
                    if (!(string.IsNullOrEmpty(filename) || !File.Exists(filename)))
                    {
                        // Only Filename is switched to the rotated file. Extension and Length keep
                        // their old values.
                        OldFile.Filename = extension + @"\" + guidName + extension;
                    }
                }
            }
            else
            {
                data.Result = 2;
                data.Message = "提交的文件数据为空";
            }
            return data;
        }

        /// <summary>
        /// Performs the same steps as SaveTurnLeft but passes RotateMode.Right. The two methods
        /// differ only in the mode and the success message.
        /// </summary>
        public static ResultData SaveTurnRight(string UploadPath, ref DbFile OldFile)
        {
            ResultData data = new ResultData();
            if (OldFile != null)
            {
                string extension = OldFile.Extension;
                string guidName = SFile.GetGuidFilename(string.Empty);
                string physicalPath = SFile.GetPhysicalPath(UploadPath, extension);
                string filename = SFile.GetPhysicalPath(physicalPath, guidName + extension);
                System.Drawing.Size size = new System.Drawing.Size();
                data = CreateDirectory(filename);
                if (data.Result == 0)
                {
                    try
                    {
                        byte[] buffer = File.ReadAllBytes(SFile.GetPhysicalPath(UploadPath, OldFile.Filename));
                        byte[] outputBuffer = null;
                        try
                        {
                            outputBuffer = Belsalia.IO.SImage.RotateImage(buffer, Belsalia.IO.RotateMode.Right);
                            data.Result = 0;
                            data.Message = "图片文件右旋转成功";
                        }
                        catch (Exception exception)
                        {
                            outputBuffer = null;
                            data.Result = 2;
                            data.Message = exception.Message;
                        }
                        if (((data.Result == 0) && (outputBuffer != null)) && (outputBuffer.Length > 0))
                        {
                            try
                            {
                                File.WriteAllBytes(filename, outputBuffer);
                            }
                            catch (IOException ioException)
                            {
                                data.Result = 3;
                                data.Message = ioException.Message;
                            }
                        }
                    }
                    catch (Exception readException)
                    {
                        data.Result = 8;
                        data.Message = readException.Message;
                    }
                }
                if (data.Result == 0)
                {
                    string thumbPath = Current.PhysicalPath + @"Data\Thumb\th_" + guidName + "jpg";
                    string previewPath = SFile.GetPhysicalPath(physicalPath, "pre_" + guidName + "jpg");
                    string thumbUrl = "Data/Thumb/th_" + guidName + "jpg";
                    string previewUrl = extension + @"\pre_" + guidName + @"jpg";
                    SavePreviewByImage(560.0, filename, previewPath, Current.PhysicalPath, ref size);
                    SaveThumbByImage(90, 68, previewPath, thumbPath);
                    if (!(string.IsNullOrEmpty(thumbPath) || !File.Exists(thumbPath)))
                    {
                        OldFile.Thumb = thumbUrl;
                    }
                    if (!(string.IsNullOrEmpty(previewPath) || !File.Exists(previewPath)))
                    {
                        OldFile.Preview = previewUrl;
                    }
                    if (!(string.IsNullOrEmpty(filename) || !File.Exists(filename)))
                    {
                        OldFile.Filename = extension + @"\" + guidName + extension;
                    }
                }
            }
            else
            {
                data.Result = 2;
                data.Message = "提交的文件数据为空";
            }
            return data;
        }

        /// <summary>
        /// Crops an image stream to Width by Height around its centre and writes the result to
        /// HeaderFile. The stream is rewound first, so a stream that was already read to its end
        /// still yields the whole image, which means it must be seekable. Result 1 means a null or
        /// empty stream, 2 a cropping failure, and 3 an IOException on write.
        /// </summary>
        public static ResultData SaveHeaderByImage(int Width, int Height, Stream ImageStream, string HeaderFile)
        {
            ResultData data = new ResultData();
            if ((ImageStream != null) && (ImageStream.Length > 0L))
            {
                // The folder result is ignored. If the folder is missing, the write later throws
                // DirectoryNotFoundException, an IOException, which gives Result 3.
                CreateDirectory(HeaderFile);
                ImageStream.Seek(0L, SeekOrigin.Begin);
                byte[] buffer = new byte[ImageStream.Length];
                ImageStream.Read(buffer, 0, (int)ImageStream.Length);
                byte[] outputBuffer = null;
                try
                {
                    System.Drawing.Size size = new System.Drawing.Size();
                    // CutImage gets the Center position mode. The size it reports is not used.
                    outputBuffer = Belsalia.IO.SImage.CutImage(buffer, Width, Height, Belsalia.IO.PositionMode.Center, ref size);
                    data.Result = 0;
                    data.Message = "保存头像文件成功";
                }
                catch (Exception exception)
                {
                    outputBuffer = null;
                    data.Result = 2;
                    data.Message = exception.Message;
                }
                if (((data.Result == 0) && (outputBuffer != null)) && (outputBuffer.Length > 0))
                {
                    try
                    {
                        File.WriteAllBytes(HeaderFile, outputBuffer);
                    }
                    catch (IOException ioException)
                    {
                        data.Result = 3;
                        data.Message = ioException.Message;
                    }
                }
            }
            else
            {
                data.Result = 1;
                data.Message = "提交的头像文件数据为空";
            }
            return data;
        }

        /// <summary>
        /// Renders a PSD through PSDToJpeg into a JPEG temp file and reports its pixel size through
        /// TheSize. Result 1 means the source is missing or Load threw, and 2 means building or
        /// saving the image failed.
        /// </summary>
        public static ResultData SaveTempByPsd(string Filename, string TempFilename, ref Size TheSize)
        {
            ResultData data = new ResultData();
            if (!(string.IsNullOrEmpty(Filename) || !File.Exists(Filename)))
            {
                PSDToJpeg jpeg = new PSDToJpeg();
                // Starting at 1 means a Load that throws is treated like a failed load, so nothing
                // below runs.
                int loadResult = 1;
                try
                {
                    loadResult = jpeg.Load(Filename);
                    data.Result = 0;
                    data.Message = "保存 PSD 临时文件成功";
                }
                catch (Exception exception)
                {
                    data.Result = 1;
                    data.Message = exception.Message;
                }
                // Only a Load result of 0 leads to the size being reported and the temp JPEG being
                // written.
                if (loadResult == 0)
                {
                    CreateDirectory(TempFilename);
                    // The width and height come from the loader before rendering, so TheSize is
                    // set even if the JPEG save below fails.
                    TheSize.Width = jpeg.GetWidth();
                    TheSize.Height = jpeg.GetHeight();
                    System.Drawing.Image image = null;
                    try
                    {
                        // Image.FromHbitmap builds a managed image from the bitmap handle that
                        // PSDToJpeg returns, and that image is saved as JPEG to the temp path.
                        image = Image.FromHbitmap(jpeg.GetHBitmap());
                        image.Save(TempFilename, ImageFormat.Jpeg);
                    }
                    catch (Exception saveException)
                    {
                        data.Result = 2;
                        data.Message = saveException.Message;
                    }
                    finally
                    {
                        // The image is disposed in finally, so this happens even when saving
                        // throws.
                        if (image != null)
                        {
                            image.Dispose();
                        }
                    }
                }
                jpeg = null;
            }
            else
            {
                data.Result = 1;
                data.Message = "提交的文件数据为空";
            }
            return data;
        }

        /// <summary>
        /// Extracts an executable's icon image into TempFilename through ExeToJpeg and reads the
        /// file's attributes into TheInfo. TheInfo is replaced only when ExecuteThumb does not
        /// throw. Result 2 carries the exception text, and 1 means the source file is missing.
        /// </summary>
        public static ResultData SaveTempByApplication(string Filename, string TempFilename, ref Belsalia.Extand.SoftInfo TheInfo)
        {
            ResultData data = new ResultData();
            if (!(string.IsNullOrEmpty(Filename) || !File.Exists(Filename)))
            {
                CreateDirectory(TempFilename);
                ExeToJpeg jpeg = new ExeToJpeg();
                try
                {
                    // ExecuteThumb writes the icon image to TempFilename. GetAttribute then reads
                    // attributes from the original file, and the upload methods keep its Company
                    // value as special 7.
                    jpeg.ExecuteThumb(Filename, TempFilename);
                    TheInfo = jpeg.GetAttribute(Filename);
                    data.Result = 0;
                    data.Message = "获取应用程序图标成功";
                }
                catch (Exception exception)
                {
                    data.Result = 2;
                    data.Message = exception.Message;
                }
                jpeg = null;
            }
            else
            {
                data.Result = 1;
                data.Message = "获取应用程序图标失败";
            }
            return data;
        }

        /// <summary>
        /// Makes a Width by Height thumbnail from an existing JPEG with SImage.CenterImage,
        /// centring it on a White background. The upload methods pass the PSD preview here. The
        /// size CenterImage reports is thrown away. ReadAllBytes runs outside the try, so a read
        /// failure reaches the caller as an exception, not as a Result code.
        /// </summary>
        public static ResultData SaveThumbByPsd(int Width, int Height, string TempFilename, string ThumbFile)
        {
            ResultData data = new ResultData();
            if (!(string.IsNullOrEmpty(TempFilename) || !File.Exists(TempFilename)))
            {
                CreateDirectory(ThumbFile);
                byte[] buffer = File.ReadAllBytes(TempFilename);
                byte[] outputBuffer = null;
                try
                {
                    System.Drawing.Size size = new System.Drawing.Size();
                    outputBuffer = Belsalia.IO.SImage.CenterImage(buffer, Width, Height, "White", Belsalia.IO.PositionMode.Center, ref size);
                    data.Result = 0;
                    data.Message = "保存 PSD 文件缩略图成功";
                }
                catch (Exception exception)
                {
                    outputBuffer = null;
                    data.Result = 2;
                    data.Message = exception.Message;
                }
                if (((data.Result == 0) && (outputBuffer != null)) && (outputBuffer.Length > 0))
                {
                    try
                    {
                        File.WriteAllBytes(ThumbFile, outputBuffer);
                    }
                    catch (IOException ioException)
                    {
                        data.Result = 3;
                        data.Message = ioException.Message;
                    }
                }
            }
            else
            {
                data.Result = 1;
                data.Message = "PSD 临时文件不存在或已删除";
            }
            return data;
        }

        /// <summary>
        /// Loads the file as a System.Drawing.Icon, saves it again into memory, and centres it on a
        /// White canvas of Width by Height, returning the size through TheSize. The Icon
        /// constructor and Save are outside the try, so a file that is not a readable icon throws
        /// to the caller instead of setting a Result code.
        /// </summary>
        public static ResultData SaveThumbByIcon(int Width, int Height, string Filename, string ThumbFile, ref Size TheSize)
        {
            ResultData data = new ResultData();
            if (!(string.IsNullOrEmpty(Filename) || !File.Exists(Filename)))
            {
                CreateDirectory(ThumbFile);
                MemoryStream stream = new MemoryStream();
                Icon icon = new Icon(Filename);
                icon.Save(stream);
                byte[] buffer = null;
                try
                {
                    buffer = Belsalia.IO.SImage.CenterImage(stream.ToArray(), Width, Height, "White", Belsalia.IO.PositionMode.Center, ref TheSize);
                    data.Result = 0;
                    data.Message = "保存图标文件缩略图成功";
                }
                catch (Exception exception)
                {
                    buffer = null;
                    data.Result = 2;
                    data.Message = exception.Message;
                }
                if (((data.Result == 0) && (buffer != null)) && (buffer.Length > 0))
                {
                    try
                    {
                        File.WriteAllBytes(ThumbFile, buffer);
                    }
                    catch (IOException ioException)
                    {
                        data.Result = 3;
                        data.Message = ioException.Message;
                    }
                }
                icon.Dispose();
                stream.Dispose();
            }
            else
            {
                data.Result = 1;
                data.Message = "图标文件不存在或已删除";
            }
            return data;
        }

        /// <summary>
        /// Applies the same centring as SaveThumbByPsd to any image file. The upload and rotate
        /// methods pass the watermarked preview, so the thumbnail carries the watermark too.
        /// </summary>
        public static ResultData SaveThumbByImage(int Width, int Height, string Filename, string ThumbFile)
        {
            ResultData data = new ResultData();
            if (!(string.IsNullOrEmpty(Filename) || !File.Exists(Filename)))
            {
                CreateDirectory(ThumbFile);
                byte[] buffer = File.ReadAllBytes(Filename);
                byte[] outputBuffer = null;
                try
                {
                    System.Drawing.Size size = new System.Drawing.Size();
                    outputBuffer = Belsalia.IO.SImage.CenterImage(buffer, Width, Height, "White", Belsalia.IO.PositionMode.Center, ref size);
                    data.Result = 0;
                    data.Message = "保存图片文件缩略图成功";
                }
                catch (Exception exception)
                {
                    outputBuffer = null;
                    data.Result = 2;
                    data.Message = exception.Message;
                }
                if (((data.Result == 0) && (outputBuffer != null)) && (outputBuffer.Length > 0))
                {
                    try
                    {
                        File.WriteAllBytes(ThumbFile, outputBuffer);
                    }
                    catch (IOException ioException)
                    {
                        // Only an IOException becomes Result 3. Other exceptions from
                        // WriteAllBytes, such as UnauthorizedAccessException, reach the caller.
                        data.Result = 3;
                        data.Message = ioException.Message;
                    }
                }
            }
            else
            {
                data.Result = 1;
                data.Message = "图片文件不存在或已删除";
            }
            return data;
        }

        /// <summary>
        /// Has VideoToJpeg run ffmpeg with the Setting.CommandForThumb template to grab a Width by
        /// Height frame into ThumbFile. Result 0 means only that ExecuteThumb returned without
        /// throwing. The callers check File.Exists on ThumbFile before using it.
        /// </summary>
        public static ResultData SaveThumbByVideo(int Width, int Height, string Filename, string ThumbFile, string ffMpegPath, string LogPath)
        {
            ResultData data = new ResultData();
            if (!(string.IsNullOrEmpty(Filename) || !File.Exists(Filename)))
            {
                CreateDirectory(ThumbFile);
                VideoToJpeg jpeg = new VideoToJpeg();
                try
                {
                    jpeg.ExecuteThumb(Setting.CommandForThumb, ffMpegPath, LogPath, Filename, ThumbFile, Width, Height);
                    data.Result = 0;
                    data.Message = "保存视频文件缩略图成功";
                }
                catch (Exception exception)
                {
                    data.Result = 2;
                    data.Message = exception.Message;
                }
                jpeg = null;
            }
            else
            {
                data.Result = 1;
                data.Message = "视频文件不存在或已删除";
            }
            return data;
        }

        /// <summary>
        /// Has SwfToJpeg render a Width by Height thumbnail of a Flash file into ThumbFile. As with
        /// video, Result 0 reflects only that Execute did not throw, and 1 means the source file is
        /// missing.
        /// </summary>
        public static ResultData SaveThumbByFlash(int Width, int Height, string Filename, string ThumbFile)
        {
            ResultData data = new ResultData();
            if (!(string.IsNullOrEmpty(Filename) || !File.Exists(Filename)))
            {
                CreateDirectory(ThumbFile);
                SwfToJpeg jpeg = new SwfToJpeg();
                try
                {
                    jpeg.Execute(Filename, ThumbFile, Width, Height);
                    data.Result = 0;
                    data.Message = "保存 Flash 文件缩略图成功";
                }
                catch (Exception exception)
                {
                    data.Result = 2;
                    data.Message = exception.Message;
                }
                jpeg = null;
            }
            else
            {
                data.Result = 1;
                data.Message = "Flash 文件不存在或已删除";
            }
            return data;
        }

        /// <summary>
        /// Centres the icon image extracted earlier from the temp file on a White canvas of Width
        /// by Height and writes it as the thumbnail. On failure, Result 2 carries the exception
        /// text and 3 an IOException from the write.
        /// </summary>
        public static ResultData SaveThumbByApplication(int Width, int Height, string TempFilename, string ThumbFile)
        {
            ResultData data = new ResultData();
            if (!(string.IsNullOrEmpty(TempFilename) || !File.Exists(TempFilename)))
            {
                CreateDirectory(ThumbFile);
                byte[] buffer = File.ReadAllBytes(TempFilename);
                byte[] outputBuffer = null;
                try
                {
                    System.Drawing.Size size = new System.Drawing.Size();
                    outputBuffer = Belsalia.IO.SImage.CenterImage(buffer, Width, Height, "White", Belsalia.IO.PositionMode.Center, ref size);
                    data.Message = "保存应用程序缩略图成功";
                }
                catch (Exception exception)
                {
                    outputBuffer = null;
                    data.Result = 2;
                    data.Message = exception.Message;
                }
                if (((data.Result == 0) && (outputBuffer != null)) && (outputBuffer.Length > 0))
                {
                    try
                    {
                        File.WriteAllBytes(ThumbFile, outputBuffer);
                    }
                    catch (IOException ioException)
                    {
                        data.Result = 3;
                        data.Message = ioException.Message;
                    }
                }
            }
            else
            {
                data.Result = 1;
                data.Message = "应用程序临时文件不存在或已删除";
            }
            return data;
        }

        /// <summary>
        /// Zooms the temp JPEG by Zoom with SImage.ZoomImage, adds a watermark, and writes the
        /// result to PreviewFile. When Setting.WaterImage is set and that file exists under
        /// PhysicalPath, the image watermark is applied with the value 50. Otherwise Setting.Name
        /// is drawn as text in the 黑体 font at size 14. Exceptions from zooming or watermarking,
        /// including from building the watermark path, become Result 2.
        /// </summary>
        public static ResultData SavePreviewByPsd(double Zoom, string TempFilename, string PreviewFile, string PhysicalPath)
        {
            ResultData data = new ResultData();
            if (!(string.IsNullOrEmpty(TempFilename) || !File.Exists(TempFilename)))
            {
                CreateDirectory(PreviewFile);
                byte[] buffer = File.ReadAllBytes(TempFilename);
                byte[] outputBuffer = null;
                try
                {
                    string physicalPath = SFile.GetPhysicalPath(PhysicalPath, Setting.WaterImage);
                    System.Drawing.Size size = new System.Drawing.Size();
                    outputBuffer = Belsalia.IO.SImage.ZoomImage(buffer, Zoom, ref size);
                    if (!(Base.IsNull(Setting.WaterImage) || !File.Exists(physicalPath)))
                    {
                        byte[] waterBuffer = File.ReadAllBytes(physicalPath);
                        outputBuffer = Belsalia.IO.SImage.ImageWatermark(outputBuffer, waterBuffer, 50, Belsalia.IO.PositionMode.Normal);
                    }
                    else
                    {
                        outputBuffer = Belsalia.IO.SImage.TextWatermark(outputBuffer, Setting.Name, "黑体", 14, Belsalia.IO.PositionMode.Normal);
                    }
                    data.Result = 0;
                    data.Message = "保存 PSD 文件预览图成功";
                }
                catch (Exception exception)
                {
                    outputBuffer = null;
                    data.Result = 2;
                    data.Message = exception.Message;
                }
                if (((data.Result == 0) && (outputBuffer != null)) && (outputBuffer.Length > 0))
                {
                    try
                    {
                        File.WriteAllBytes(PreviewFile, outputBuffer);
                    }
                    catch (IOException ioException)
                    {
                        data.Result = 3;
                        data.Message = ioException.Message;
                    }
                }
            }
            else
            {
                data.Result = 1;
                data.Message = "PSD 临时文件不存在或已删除";
            }
            return data;
        }

        /// <summary>
        /// Runs the same zoom-and-watermark steps as SavePreviewByPsd on the original image file.
        /// It returns the size ZoomImage reports through TheSize, which the upload methods store as
        /// specials 3 and 4.
        /// </summary>
        public static ResultData SavePreviewByImage(double Zoom, string Filename, string PreviewFile, string PhysicalPath, ref Size TheSize)
        {
            ResultData data = new ResultData();
            if (!(string.IsNullOrEmpty(Filename) || !File.Exists(Filename)))
            {
                CreateDirectory(PreviewFile);
                byte[] buffer = File.ReadAllBytes(Filename);
                byte[] outputBuffer = null;
                try
                {
                    string physicalPath = SFile.GetPhysicalPath(PhysicalPath, Setting.WaterImage);
                    outputBuffer = Belsalia.IO.SImage.ZoomImage(buffer, Zoom, ref TheSize);
                    if (!(Base.IsNull(Setting.WaterImage) || !File.Exists(physicalPath)))
                    {
                        byte[] waterBuffer = File.ReadAllBytes(physicalPath);
                        outputBuffer = Belsalia.IO.SImage.ImageWatermark(outputBuffer, waterBuffer, 50, Belsalia.IO.PositionMode.Normal);
                    }
                    else
                    {
                        outputBuffer = Belsalia.IO.SImage.TextWatermark(outputBuffer, Setting.Name, "黑体", 14, Belsalia.IO.PositionMode.Normal);
                    }
                    data.Result = 0;
                    data.Message = "图片文件预览图成功";
                }
                catch (Exception exception)
                {
                    outputBuffer = null;
                    data.Result = 2;
                    data.Message = exception.Message;
                }
                if (((data.Result == 0) && (outputBuffer != null)) && (outputBuffer.Length > 0))
                {
                    try
                    {
                        File.WriteAllBytes(PreviewFile, outputBuffer);
                    }
                    catch (IOException ioException)
                    {
                        data.Result = 3;
                        data.Message = ioException.Message;
                    }
                }
            }
            else
            {
                data.Result = 1;
                data.Message = "图片文件不存在或已删除";
            }
            return data;
        }

        /// <summary>
        /// Has VideoToJpeg run ffmpeg with the Setting.CommandForFlv template to write a preview
        /// clip to PreviewFile, passing LogPath for its logs. Result 0 means only that
        /// ExecutePreview did not throw. The callers check whether the clip exists.
        /// </summary>
        public static ResultData SavePreviewByVideo(string Filename, string PreviewFile, string ffMpegPath, string LogPath)
        {
            ResultData data = new ResultData();
            if (!(string.IsNullOrEmpty(Filename) || !File.Exists(Filename)))
            {
                CreateDirectory(PreviewFile);
                VideoToJpeg jpeg = new VideoToJpeg();
                try
                {
                    jpeg.ExecutePreview(Setting.CommandForFlv, ffMpegPath, LogPath, Filename, PreviewFile);
                    data.Result = 0;
                    data.Message = "保存视频文件预览片段成功";
                }
                catch (Exception exception)
                {
                    data.Result = 2;
                    data.Message = exception.Message;
                }
                jpeg = null;
            }
            else
            {
                data.Result = 1;
                data.Message = "视频文件不存在或已删除";
            }
            return data;
        }

        /// <summary>
        /// Extracts plain text from a document through OfficeToText. No file is written. Content is
        /// set only on success, so on failure the caller's string keeps its previous value.
        /// </summary>
        public static ResultData SavePreviewByOffice(string Filename, ref string Content)
        {
            ResultData data = new ResultData();
            if (!(string.IsNullOrEmpty(Filename) || !File.Exists(Filename)))
            {
                OfficeToText text = new OfficeToText();
                string extracted = string.Empty;
                try
                {
                    extracted = text.Execute(Filename);
                    Content = extracted;
                    data.Result = 0;
                    data.Message = "保存文档文件摘要成功";
                }
                catch (Exception exception)
                {
                    data.Result = 2;
                    data.Message = exception.Message;
                }
                text = null;
            }
            else
            {
                data.Result = 1;
                data.Message = "文档文件不存在或已删除";
            }
            return data;
        }

        /// <summary>
        /// Moves a stored file, with its preview and thumbnail, to Target's storage under a new
        /// GUID name, filling Target's Filename, Preview and Thumb with the new relative paths. The
        /// three moves are independent. A missing or failed preview or thumbnail only leaves that
        /// Target field empty, while a failure on the main file empties Target.Filename and gives
        /// Result 1. Result 2 means the target folder could not be created. Source's fields are not
        /// changed, so after a partial failure some files remain at the source paths.
        /// </summary>
        public static ResultData Move(DbFile Source, ref DbFile Target, string PhysicalPath)
        {
            string extension = Source.Extension;
            // The preview and thumbnail keep their own extensions, which can differ from the main
            // one. For example, an uploaded png has a jpg thumbnail and preview, and an avi has a
            // jpg thumbnail and an flv preview.
            string previewExtension = SFile.GetExtension(Source.Preview);
            string thumbExtension = SFile.GetExtension(Source.Thumb);
            string guidName = SFile.GetGuidFilename(string.Empty);
            // Source files are resolved against Source.StoragePath and targets against
            // Target.StoragePath. Thumbnails for both sides live under the site's PhysicalPath.
            string targetPath = SFile.GetPhysicalPath(Target.StoragePath, extension);
            string targetFile = SFile.GetPhysicalPath(targetPath, guidName + extension);
            string targetPreview = SFile.GetPhysicalPath(targetPath, @"\pre_" + guidName + previewExtension);
            // The thumbnail target is PhysicalPath\Data\Thumb, matching where the upload methods
            // put thumbnails.
            string targetThumb = SFile.GetPhysicalPath(PhysicalPath, @"Data\Thumb\th_" + guidName + thumbExtension);
            ResultData data = new ResultData();
            // Only the main file's folder is created here, and the preview shares it. The
            // thumbnail folder is not created, so if it is missing that move throws and Thumb is
            // emptied.
            if (CreateDirectory(targetFile).Result == 0)
            {
                if (File.Exists(SFile.GetPhysicalPath(Source.StoragePath, Source.Filename)))
                {
                    try
                    {
                        File.Move(SFile.GetPhysicalPath(Source.StoragePath, Source.Filename), targetFile);
                        // The new relative paths use forward slashes, while the upload methods
                        // write backslashes.
                        Target.Filename = extension + @"/" + guidName + extension;
                    }
                    catch
                    {
                        Target.Filename = string.Empty;
                    }
                }
                else
                {
                    Target.Filename = string.Empty;
                }
                // A preview is moved only when Source.Preview is set and the file exists under
                // Source.StoragePath. Otherwise Target.Preview is cleared.
                if (!(Base.IsNull(Source.Preview) || !File.Exists(SFile.GetPhysicalPath(Source.StoragePath, Source.Preview))))
                {
                    try
                    {
                        File.Move(SFile.GetPhysicalPath(Source.StoragePath, Source.Preview), targetPreview);
                        Target.Preview = extension + @"/pre_" + guidName + previewExtension;
                    }
                    catch
                    {
                        Target.Preview = string.Empty;
                    }
                }
                else
                {
                    Target.Preview = string.Empty;
                }
                if (!(Base.IsNull(Source.Thumb) || !File.Exists(SFile.GetPhysicalPath(PhysicalPath, Source.Thumb))))
                {
                    try
                    {
                        File.Move(SFile.GetPhysicalPath(PhysicalPath, Source.Thumb), targetThumb);
                        Target.Thumb = "Data/Thumb/th_" + guidName + thumbExtension;
                    }
                    catch
                    {
                        Target.Thumb = string.Empty;
                    }
                }
                else
                {
                    Target.Thumb = string.Empty;
                }
                // Success depends only on the main file. A lost preview or thumbnail still gives
                // Result 0.
                if (Base.IsNull(Target.Filename))
                {
                    data.Result = 1;
                    data.Message = "移动文件失败";
                }
                else
                {
                    data.Result = 0;
                    data.Message = "移动文件成功";
                }
            }
            else
            {
                data.Result = 2;
                data.Message = "移动文件失败，目录创建失败";
            }
            return data;
        }

        /// <summary>
        /// Uses the same naming, folders, per-file outcomes and result codes as Move, but with
        /// File.Copy, so the source files stay in place. File.Copy is called without overwrite, so
        /// an existing file at a target name throws and empties that Target field.
        /// </summary>
        public static ResultData Copy(DbFile Source, ref DbFile Target, string PhysicalPath)
        {
            string extension = Source.Extension;
            string previewExtension = SFile.GetExtension(Source.Preview);
            string thumbExtension = SFile.GetExtension(Source.Thumb);
            string guidName = SFile.GetGuidFilename(string.Empty);
            string targetPath = SFile.GetPhysicalPath(Target.StoragePath, extension);
            string targetFile = SFile.GetPhysicalPath(targetPath, guidName + extension);
            string targetPreview = SFile.GetPhysicalPath(targetPath, @"\pre_" + guidName + previewExtension);
            string targetThumb = SFile.GetPhysicalPath(PhysicalPath, @"Data\Thumb\th_" + guidName + thumbExtension);
            ResultData data = new ResultData();
            if (CreateDirectory(targetFile).Result == 0)
            {
                if (File.Exists(SFile.GetPhysicalPath(Source.StoragePath, Source.Filename)))
                {
                    try
                    {
                        File.Copy(SFile.GetPhysicalPath(Source.StoragePath, Source.Filename), targetFile);
                        Target.Filename = extension + @"/" + guidName + extension;
                    }
                    catch
                    {
                        Target.Filename = string.Empty;
                    }
                }
                else
                {
                    Target.Filename = string.Empty;
                }
                if (!(Base.IsNull(Source.Preview) || !File.Exists(SFile.GetPhysicalPath(Source.StoragePath, Source.Preview))))
                {
                    try
                    {
                        File.Copy(SFile.GetPhysicalPath(Source.StoragePath, Source.Preview), targetPreview);
                        Target.Preview = extension + @"/pre_" + guidName + previewExtension;
                    }
                    catch
                    {
                        Target.Preview = string.Empty;
                    }
                }
                else
                {
                    Target.Preview = string.Empty;
                }
                if (!(Base.IsNull(Source.Thumb) || !File.Exists(SFile.GetPhysicalPath(PhysicalPath, Source.Thumb))))
                {
                    try
                    {
                        File.Copy(SFile.GetPhysicalPath(PhysicalPath, Source.Thumb), targetThumb);
                        Target.Thumb = "Data/Thumb/th_" + guidName + thumbExtension;
                    }
                    catch
                    {
                        Target.Thumb = string.Empty;
                    }
                }
                else
                {
                    Target.Thumb = string.Empty;
                }
                if (Base.IsNull(Target.Filename))
                {
                    data.Result = 1;
                    data.Message = "复制文件失败";
                }
                else
                {
                    data.Result = 0;
                    data.Message = "复制文件成功";
                }
            }
            else
            {
                data.Result = 2;
                data.Message = "复制文件失败，目录创建失败";
            }
            return data;
        }

        /// <summary>
        /// Removes a path whether it names a folder or a file. Directory.Delete is the
        /// non-recursive overload, so a folder that still has content throws an IOException and
        /// gives Result 1. A path that exists as neither returns the new ResultData unchanged.
        /// Exceptions other than IOException, such as access denied, are not caught. The upload
        /// methods use Delete to remove temp files and ignore its result.
        /// </summary>
        public static ResultData Delete(string Filename)
        {
            ResultData data = new ResultData();
            if (Directory.Exists(Filename))
            {
                try
                {
                    Directory.Delete(Filename);
                    data.Result = 0;
                    data.Message = "删除文件夹成功";
                }
                catch (IOException exception)
                {
                    data.Result = 1;
                    data.Message = exception.Message;
                }
            }
            // The folder check and the file check run one after the other, so the last branch that
            // ran decides the returned values.
            if (File.Exists(Filename))
            {
                try
                {
                    File.Delete(Filename);
                    data.Result = 0;
                    data.Message = "删除文件成功";
                }
                catch (IOException fileException)
                {
                    data.Result = 1;
                    data.Message = fileException.Message;
                }
            }
            return data;
        }
    }
}
