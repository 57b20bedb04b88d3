/*
 * Holds the plugin's shared state and helpers. Init creates the upload agent, movie project,
 * crypto helper and UTF-8 encoder once into static fields that the pages then use, and Uninit
 * disposes and clears them, so Init has to run first. GetVideoFileStatus classifies the selected
 * media items, and GetWantedVideoFilePath reduces them to one file path; project files are
 * resolved by reading a value from the project file as an INI file. Login details persist between
 * sessions as a fixed-layout byte record, which WriteRememberMe encrypts into a file under the
 * documents root and ReadRememberMe decrypts back. Most failures come back as return codes or
 * empty strings, often after a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Cyrofen.GoldenGate.DataModel.UVS;
using Cyrofen.GoldenGate.PluginCommon;
using System.IO;
using VimeoWrapper;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
namespace Cyrofen.GoldenGate.Share.PublishVimeo
{
    public class CommonOperations
    {
        #region Definitions
        /// <summary>
        /// Results of GetVideoFileStatus, which returns exactly one of these per call.
        /// </summary>
        public enum enumVideoFilesStatus
        {
            VideoFile = 0,
            MultipleVideoFiles = 1,
            MultipleVideoAndOtherFiles = 2,
            NoFiles = 3,
            UnsupportedFiles = 4,
            SystemError = 5,
        };
        /// <summary>
        /// Source and destination paths for one upload. The constructor fills only the destination
        /// folder, from the documents root service, so VimeoPlugin.Instance.AppService must already
        /// exist when an instance is created.
        /// </summary>
        public class UploadVideoInfo
        {
            public UploadVideoInfo()
            {
                strDestFolder = VimeoPlugin.Instance.AppService.GoldenGateEnvironService.GetDocumentsRootPath() + "\\My PublishVimeo\\UploadTemp";
            }
            public string strDestFilePath;
            public string strSourceFilePath;
            public string strDestFolder;
        };
        /// <summary>
        /// Encrypts and decrypts whole byte records to a file with Rijndael. The key and IV are
        /// built by fixed loops rather than read from storage, so every instance produces the same
        /// transforms and a file written in one session decrypts in the next.
        /// </summary>
        public class CSimpleCrypto
        {
            private Rijndael RijndaelAlg;
            private ICryptoTransform Encryptor;
            private ICryptoTransform Decryptor;
            /// <summary>
            /// Both transforms are created once here and reused by every encrypt and decrypt call
            /// on this instance.
            /// </summary>
            public CSimpleCrypto()
            {
                //RjIndael初始化
                RijndaelAlg = System.Security.Cryptography.Rijndael.Create();
                //指定密钥
                byte[] agreekey = new byte[32];
                for (int i = 0; i < agreekey.Length; i++)
                {
                    agreekey[i] = Convert.ToByte(i + 21);
                }
                RijndaelAlg.Key = agreekey;
                //指定偏移向量16byte
                byte[] iv = new byte[16];
                for (int i = 0; i < iv.Length; i++)
                {
                    iv[i] = Convert.ToByte(28 + i);
                }
                RijndaelAlg.IV = iv;
                //生成加密解密工具
                Encryptor = RijndaelAlg.CreateEncryptor(RijndaelAlg.Key, RijndaelAlg.IV);
                Decryptor = RijndaelAlg.CreateDecryptor(RijndaelAlg.Key, RijndaelAlg.IV);
            }
            /// <summary>
            /// 加密字节内容到一个文件，替代原始文件
            /// </summary>
            /// <param name="dataIn">源</param>
            /// <param name="FileName">指定写入的文件</param>
            public int EncryptTextToFile(byte[] dataIn, string FileName)
            {
                FileStream fs = null;
                System.Security.Cryptography.CryptoStream cs = null;
                // FileMode.Create truncates an existing file, so each call replaces the whole
                // record. Returns 0 on success and -1 when opening or writing throws.
                try
                {
                    fs = File.Open(FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                    cs = new System.Security.Cryptography.CryptoStream(fs, Encryptor, CryptoStreamMode.Write);
                    cs.Write(dataIn, 0, dataIn.Length);
                }
                catch (Exception)
                {
                    return -1;
                }
                finally
                {
                    // Closing the CryptoStream writes the final padded block and also closes the
                    // underlying FileStream. Without it the file would end short of a full block
                    // and would not decrypt.
                    if (cs != null)
                    {
                        cs.Flush();
                        cs.Close();
                    }
                }
                return 0;
            }
            /// <summary>
            /// 从源中读出到一个字节内容
            /// </summary>
            /// <param name="dataOut">输出目标</param>
            /// <param name="FileName">指定要读取的文件</param>
            public int DecryptTextFromFile(out byte[] dataOut, string FileName)
            {
                FileStream fs = null;
                System.Security.Cryptography.CryptoStream cs = null;
                dataOut = null;
                try
                {
                    // A missing or unopenable file gives -1 with dataOut still null, which
                    // ReadRememberMe treats as no saved record.
                    fs = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    cs = new System.Security.Cryptography.CryptoStream(fs, Decryptor, CryptoStreamMode.Read);
                    // The buffer takes the encrypted file's length, and padding makes that longer
                    // than the decrypted data. Bytes the single read does not fill stay zero, and
                    // ReadRememberMe later trims them.
                    dataOut = new byte[fs.Length];
                    cs.Read(dataOut, 0, (int)fs.Length);
                }
                catch (Exception)
                {
                    return -1;
                }
                finally
                {
                    if (fs != null) fs.Close();
                }
                return 0;
            }
        };
        #endregion Definitions


        #region Global variables
        /// <summary>
        /// These shared instances stay null until Init creates them and are set back to null by
        /// Uninit.
        /// </summary>
        public static List<UploadVideoInfo> UploadVideoInfos = null;
        public static UploadAgent VimeoApi = null;
        public static SimpleProject MakeMovie = null;
        /// <summary>
        /// Unlike the other fields, this one exists from class load and is only changed in place,
        /// by ChooseMakeMovieTemplate.
        /// </summary>
        public static TEMPLATE_ASSEMBLY CurrentMakeMovieTemplate = new TEMPLATE_ASSEMBLY();
        /// <summary>
        /// ReadRememberMe and WriteRememberMe check this for null and do nothing when Init has not
        /// run or Uninit has cleared it.
        /// </summary>
        public static CSimpleCrypto SimpleCrypto = null;
        public static System.Text.UTF8Encoding UTF8 = null;
        /// <summary>
        /// Full path of the encrypted remember-me file, set by Init. It names a file, not a folder.
        /// </summary>
        public static string RememberMePath = "";
        #endregion Global variables

        #region Public functions
        /// <summary>
        /// Runs under the busy cursor, which the finally block closes even when a step throws.
        /// Exceptions are not caught, so callers see them; a normal run returns 0. Each shared
        /// object is created only while still null, so a second Init keeps the existing instances.
        /// </summary>
        public static int Init()
        {
            try
            {
                if (VimeoPlugin.Instance.AppService != null)
                {
                    VimeoPlugin.Instance.AppService.BusyCursor.Show();
                }
                TrackView trackView = new TrackView(96, 72);
                trackView.InitVideo(IntPtr.Zero);
                // Waits for the TrackView worker thread to end, so the setup below and the Dispose
                // call run after its InitVideo work.
                trackView.WorkThread.Join();
                if (VimeoApi == null)
                {
                    VimeoApi = new UploadAgent();
                }
                if (MakeMovie == null)
                {
                    MakeMovie = new SimpleProject();
                }
                if (UploadVideoInfos == null)
                {
                    UploadVideoInfos = new List<CommonOperations.UploadVideoInfo>();
                }
                if (SimpleCrypto == null)
                {
                    SimpleCrypto = new CommonOperations.CSimpleCrypto();
                }
                if (UTF8 == null)
                {
                    UTF8 = new System.Text.UTF8Encoding();
                }
                RememberMePath = VimeoPlugin.Instance.AppService.GoldenGateEnvironService.GetDocumentsRootPath() + "\\My PublishVimeo\\EasyShare";
                // RememberMePath names the EasyShare file, so GetDirectoryName yields the My
                // PublishVimeo folder. That folder must exist before WriteRememberMe creates the
                // file in it.
                Directory.CreateDirectory(Path.GetDirectoryName(RememberMePath));
                trackView.Dispose();
                trackView = null;
            }
            finally
            {
                if (VimeoPlugin.Instance.AppService != null)
                {
                    VimeoPlugin.Instance.AppService.BusyCursor.Close();
                }
            }
            return 0;
        }
        /// <summary>
        /// Precondition: Init has run, since VimeoApi, MakeMovie and UploadVideoInfos are each
        /// dereferenced without a null check. RememberMePath and CurrentMakeMovieTemplate keep
        /// their values.
        /// </summary>
        public static void Uninit()
        {
            VimeoApi.Dispose();
            VimeoApi = null;
            MakeMovie.Dispose();
            MakeMovie = null;
            UploadVideoInfos.Clear();
            UploadVideoInfos = null;
            SimpleCrypto = null;
            UTF8 = null;
        }
        /// <summary>
        /// Closes any message box already open before showing the new one. If showing throws, the
        /// error is swallowed and OK is returned, so a YesNo caller sees neither Yes nor No.
        /// </summary>
        public static MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxImage icon, MessageBoxButton button)
        {
            try
            {
                VimeoPlugin.Instance.AppService.MessageBox.Close();
                return VimeoPlugin.Instance.AppService.MessageBox.Show(message, caption, icon, button);
            }
            catch (Exception)
            {
            }
            return MessageBoxResult.OK;
        }
        /// <summary>
        /// Prefers MP4 at 640x480 for PC with high quality. When MakeMovie rejects that, it falls
        /// back to WMV for PC_WEB with good quality, and the fallback is not validated again.
        /// MakeMovie must exist, so Init runs first.
        /// </summary>
        public static void ChooseMakeMovieTemplate()
        {
            CurrentMakeMovieTemplate.TemplateType = TEMPLATE_FORMAT.MP4;
            CurrentMakeMovieTemplate.nResolution = RESOLUTION.RESOLUTION_640X480;
            CurrentMakeMovieTemplate.nRatio = ASPECT_RATIO.STANDARD;
            CurrentMakeMovieTemplate.Device = PresentMedia.PC;
            CurrentMakeMovieTemplate.Quality = Quality.HIGH;

            if (!MakeMovie.IsValidateRuntimeTemplate(CurrentMakeMovieTemplate))
            {
                CurrentMakeMovieTemplate.TemplateType = TEMPLATE_FORMAT.WMV;
                CurrentMakeMovieTemplate.nResolution = RESOLUTION.RESOLUTION_640X480;
                CurrentMakeMovieTemplate.nRatio = ASPECT_RATIO.STANDARD;
                CurrentMakeMovieTemplate.Device = PresentMedia.PC_WEB;
                CurrentMakeMovieTemplate.Quality = Quality.GOOD;
            }
        }
        /// <summary>
        /// Compares the upper-cased extension, so 'clip.vst' and 'clip.VST' both count. The dot is
        /// part of what Path.GetExtension returns.
        /// </summary>
        public static bool IsProjectFile(string strFileName)
        {
            if (Path.GetExtension(strFileName).ToUpper() == ".VSP"
                || Path.GetExtension(strFileName).ToUpper() == ".VSX"
                || Path.GetExtension(strFileName).ToUpper() == ".VST" )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The Win32 function returns the number of characters copied. Marshalled as bool, zero
        /// becomes false.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString", CharSet = CharSet.Unicode)]
        private static extern bool GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault, System.Text.StringBuilder lpReturnedString, int nSize, string lpFileName);
        /// <summary>
        /// Reads one INI value into a 1024-character buffer, so longer values come back cut short.
        /// A zero return throws IOException, for example for a missing key or an empty value with
        /// the empty default used here; GetFilePathFromUri turns that exception into an empty
        /// string.
        /// </summary>
        private static string GetProfileStringValue(string strSection, string valueName, string defaultValue, string strIniFileName)
        {
            StringBuilder strValue = new StringBuilder(1024);
            bool ret = GetPrivateProfileString(strSection, valueName, defaultValue, strValue, 1024, strIniFileName);
            if (!ret)
            {
                throw new IOException("GGRegistryIniUtility::GetProfileIniStringValue fail");
            }
            return strValue.ToString();
        }
        /// <summary>
        /// Project items resolve to the path stored under ProjetFilePath in the [ProjectSetting]
        /// section of the project file itself; any other item returns its Uri unchanged. An empty
        /// result means the project path could not be read, which GetVideoFileStatus reports as
        /// UnsupportedFiles.
        /// </summary>
        public static string GetFilePathFromUri(IMediaItem item)
        {
            string strUri = item.Uri;
            try
            {
                if (item.MediaType == MediaType.Project)
                {
                    strUri = GetProfileStringValue("ProjectSetting", "ProjetFilePath", string.Empty, item.Uri);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return strUri;
        }

        /// <summary>
        /// Counts the items that are videos, or projects with a VSP, VSX or VST extension, skipping
        /// nulls and other types, then maps the counts to a status. Examples: one video gives
        /// VideoFile; three videos give MultipleVideoFiles; one video among three items gives
        /// MultipleVideoAndOtherFiles; three images give UnsupportedFiles; an empty list gives
        /// NoFiles.
        /// </summary>
        public static enumVideoFilesStatus GetVideoFileStatus(IList<IMediaBase> items)
        {
            bool bFindVideoFile = false;
            int nVideoCount = 0;

            try
            {
                // The foreach casts each element to IMediaItem. An element of another type throws
                // InvalidCastException, which the catch reports and returns as SystemError, as it
                // does for a null list.
                foreach (IMediaItem _item in items)
                {
                    if (_item == null)
                        continue;

                    if (_item.MediaType != MediaType.Video && _item.MediaType != MediaType.Project)
                        continue;

                    if (_item.MediaType == MediaType.Project)
                    {
                        // Project items with another extension are skipped rather than counted, so
                        // they end up among the other files.
                        if (!IsProjectFile(_item.Uri) )
                            continue;
                        // A single project whose path cannot be read stops the scan at once and
                        // makes the whole selection UnsupportedFiles.
                        if (CommonOperations.GetFilePathFromUri(_item) == "")
                            return enumVideoFilesStatus.UnsupportedFiles;
                    }
                    if(!bFindVideoFile)
                        bFindVideoFile = true;

                    ++nVideoCount;
                }
            }
            catch (System.Exception e)
            {
                CommonOperations.ShowMessageBox(e.Message, "", MessageBoxImage.Asterisk, MessageBoxButton.OK);
                return enumVideoFilesStatus.SystemError;
            }
            // Nulls and skipped items still count in items.Count, so a list of one video and one
            // null yields MultipleVideoAndOtherFiles.
            if (items.Count == 1)
            {
                if (bFindVideoFile)
                    return enumVideoFilesStatus.VideoFile;
            }
            if (nVideoCount == items.Count)
            {
                if (bFindVideoFile)
                    return enumVideoFilesStatus.MultipleVideoFiles;
            }
            if (items.Count > nVideoCount)
            {
                if (bFindVideoFile)
                    return enumVideoFilesStatus.MultipleVideoAndOtherFiles;
            }
            if (items.Count > 0 && nVideoCount == 0)
            {
                return enumVideoFilesStatus.UnsupportedFiles;
            }
            if (items.Count < 1)
            {
                return enumVideoFilesStatus.NoFiles;
            }
            return enumVideoFilesStatus.SystemError;
        }
        /// <summary>
        /// Returns the path of the first usable item, or an empty string when none qualifies or an
        /// error is shown. For the quick-render purpose the first item is taken as it is, with no
        /// type check; otherwise items are filtered as in GetVideoFileStatus. VST files resolve
        /// through GetFilePathFromUri to the path stored inside them, while videos and VSP or VSX
        /// projects return their own Uri.
        /// </summary>
        public static string GetWantedVideoFilePath(IList<IMediaBase> items)
        {
            try
            {
                if (VimeoPlugin.Instance.Purpose == ExecutePurpose.EasyShareQuickRender)
                {
                    if (items != null && items.Count > 0)
                    {
                        // The cast to IMediaItem throws for other item types, and the catch shows
                        // the message and returns an empty string.
                        if(Path.GetExtension(items[0].Uri).ToUpper() == ".VST")
                            return GetFilePathFromUri((IMediaItem)items[0]);
                        else
                            return items[0].Uri;
                    }
                    else return "";
                }
                foreach (IMediaItem _item in items)
                {
                    if (_item == null)
                        continue;

                    if (_item.MediaType != MediaType.Video && _item.MediaType != MediaType.Project)
                        continue;

                    if (_item.MediaType == MediaType.Project)
                    {
                        if (!IsProjectFile(_item.Uri))
                            continue;
                    }
                    if (Path.GetExtension(_item.Uri).ToUpper() == ".VST")
                        return GetFilePathFromUri(_item);
                    else
                        return _item.Uri;
                }
            }
            catch (System.Exception e)
            {
                CommonOperations.ShowMessageBox(e.Message, "", MessageBoxImage.Asterisk, MessageBoxButton.OK);
                return "";
            }
            return "";
        }
        /// <summary>
        /// Fills the three outputs from the saved record. A null crypto helper, or a file that
        /// fails to open or decrypt (as on first use), clears them and returns 0. It returns -1
        /// only when reading the record throws, after a message box, and the outputs may then be
        /// partly set.
        /// </summary>
        public static int ReadRememberMe(ref bool IsRememberMe, ref string strUsername, ref string strPassword)
        {
            try
            {
                if (SimpleCrypto == null)
                {
                    IsRememberMe = false;
                    strUsername = "";
                    strPassword = "";
                    return 0;
                }
                byte[] tempData = null;
                if (SimpleCrypto.DecryptTextFromFile(out tempData, RememberMePath) != 0)
                {
                    IsRememberMe = false;
                    strUsername = "";
                    strPassword = "";
                    return 0;
                }
                // The layout follows WriteRememberMe: byte 0 is the flag, bytes 40 to 69 hold the
                // zero-padded user name, and the password starts at byte 70. An empty record
                // throws here and a record shorter than 70 bytes throws below; both end in the
                // catch.
                int flag = tempData[0];
                if (flag == 1)//Remember Me -- Yes.
                {
                    IsRememberMe = true;
                    // Trimming zeros removes the padding after a short user name and, after the
                    // password, the unused tail of the decrypt buffer.
                    strUsername = UTF8.GetString(tempData, 40, 30).Trim(new char[] { '\0' });
                    strPassword = UTF8.GetString(tempData, 70, tempData.Length - 70).Trim(new char[] { '\0' });
                }
                else // Remember Me -- No
                {
                    IsRememberMe = false;
                    strPassword = "";
                    strUsername = "";
                }
            }
            catch (System.Exception e)
            {
                CommonOperations.ShowMessageBox(e.Message, "", MessageBoxImage.Asterisk, MessageBoxButton.OK);
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Builds a zeroed record of at least 100 bytes and encrypts it over the remember-me file,
        /// replacing any earlier one. When IsRememberMe is false the stored flag is 0, so the next
        /// ReadRememberMe returns empty fields. Returns 0 without writing when SimpleCrypto is
        /// null.
        /// </summary>
        public static int WriteRememberMe(bool IsRememberMe, string strUsername, string strPassword)
        {
            try
            {
                if (SimpleCrypto == null) return 0;
                const int tempSize = 100;
                byte[] tempData = new Byte[tempSize];
                Array.Clear(tempData, 0, tempSize);

                if (IsRememberMe)//如果记住，加密内容并保存
                {
                    // Byte 1 is set to 1 in both branches, so only byte 0 tells whether
                    // credentials follow.
                    tempData[0] = 1;
                    tempData[1] = 1;
                    // The user name has 30 bytes before the password, which runs to the record's end.
                    byte[] bUser = UTF8.GetBytes(strUsername);
                    // Names longer than 30 UTF-8 bytes are cut to 30, so they never overwrite the
                    // password at offset 70.
                    Array.Copy(bUser, 0, tempData, 40, Math.Min(bUser.Length, 30));
                    byte[] bPass = UTF8.GetBytes(strPassword);
                    // The record grows only when the password needs more than 30 bytes. For
                    // example, a 45-byte password gives Max(100, 115) = 115 bytes, while a 10-byte
                    // one keeps 100.
                    Array.Resize(ref tempData, Math.Max(tempSize, 70 + bPass.Length));
                    Array.Copy(bPass, 0, tempData, 70, bPass.Length);
                }
                else
                {
                    //清空内容
                    tempData[0] = 0;
                    tempData[1] = 1;
                }
                // A failed write returns -1 without a message box, unlike an exception raised
                // while building the record.
                if (SimpleCrypto.EncryptTextToFile(tempData, RememberMePath) != 0)
                {
                    return -1;
                }
            }
            catch (System.Exception e)
            {
                CommonOperations.ShowMessageBox(e.Message, "", MessageBoxImage.Asterisk, MessageBoxButton.OK);
                return -1;
            }
            return 0;
        }
        #endregion Public functions
    };
}
