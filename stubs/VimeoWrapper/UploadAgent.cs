// Working replacement of the Vimeo client (namespace VimeoWrapper). The Vimeo service can't be had
// here: a folder under the user's local application data, VimeoStore, stands for the server. It holds
// the accounts, each user's upload record (users\<id>.txt) and the uploaded videos
// (videos\<video id>\). Sign-in is a plain stand-in: an unknown name is registered.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace VimeoWrapper
{
    public enum enumVimeoCheckNetworkMethod
    {
        AccessVimeoDLL,
        VCNM_Ping,
        HttpGetWithoutPath
    }

    public enum enumVABCM_STATE
    {
        VABCMS_BEGINSEND,
        VABCMS_REQUESTED,
        VABCMS_COMPLETE,
        VABCMS_FAILED
    }

    public enum enumVimeoQueryInfoItem
    {
        VQII_USERID
    }

    public enum enumPrivacySettings
    {
        Anyone,
        Nobody,
        MyContacts
    }

    public class VimeoAgentCallbackMessage
    {
        public enumVABCM_STATE VimeoUploadState;
        /// <summary>The share sent so far, from 0 to 1.</summary>
        public float VimeoUploadingRatio;
        public string VimeoUploadVideoID;
        public int VimeoUploadErrorCode;
    }

    public delegate int VimeoAgentCallback(VimeoAgentCallbackMessage message);

    public class UploadAgent : IDisposable
    {
        /// <summary>The weekly upload quota in bytes.</summary>
        public const ulong WeeklyQuota = 500UL * 1024 * 1024;
        public const int ErrorNetwork = -9300;
        public const int ErrorTerminated = -9015;

        private readonly string _store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VimeoStore");
        private string _userId;
        private string _title = "";
        private string _description = "";
        private string _tags = "";
        private enumPrivacySettings _privacy;
        private volatile bool _terminate;
        private Thread _upload;

        public event VimeoAgentCallback VimeoAgentCallback;

        public string CurrentUploadFilePath { get; set; }

        public string CurrentMyVideosUrlTemplate
        {
            get { return StoreUri + "/users/{0}.txt"; }
        }

        public string CurrentWatchUrlTemplate
        {
            get { return StoreUri + "/videos/{0}/"; }
        }

        public string CurrentForgetPasswordUrl
        {
            get { return StoreUri; }
        }

        public string CurrentJoinVimeoUrl
        {
            get { return StoreUri; }
        }

        public string CurrentUploadFailUrl
        {
            get { return StoreUri; }
        }

        private string StoreUri
        {
            get { return new Uri(_store).AbsoluteUri; }
        }

        /// <summary>
        /// 0 when the store folder can be reached, whatever the method.
        /// </summary>
        public int CheckVimeoServer(enumVimeoCheckNetworkMethod method)
        {
            try
            {
                Directory.CreateDirectory(_store);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Registers an unknown name with its password; a known name must give the same password.
        /// </summary>
        public int GenerateVimeoAuthenticationToken(string user, string password)
        {
            _userId = null;
            try
            {
                Directory.CreateDirectory(_store);
                string accounts = Path.Combine(_store, "accounts.txt");
                string[] lines = File.Exists(accounts) ? File.ReadAllLines(accounts) : new string[0];
                string hash = Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(password)));
                foreach (string line in lines)
                {
                    string[] fields = line.Split('\t');
                    if (fields[0] == user)
                    {
                        if (fields[1] != hash)
                        {
                            return -1;
                        }
                        _userId = fields[2];
                        return 0;
                    }
                }
                string id = (lines.Length + 1).ToString();
                File.AppendAllText(accounts, user + "\t" + hash + "\t" + id + Environment.NewLine);
                _userId = id;
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public int VerifyAuthTokenValidate()
        {
            return _userId != null ? 0 : -1;
        }

        public int CheckUserLoginVimeo()
        {
            return VerifyAuthTokenValidate();
        }

        public int QueryVimeoInformation(enumVimeoQueryInfoItem item, out string value)
        {
            value = _userId ?? "";
            return VerifyAuthTokenValidate();
        }

        /// <summary>
        /// free is the weekly quota less what the signed-in user uploaded in the last seven days.
        /// </summary>
        public int QueryUploadSpace(out ulong free, out ulong max)
        {
            max = WeeklyQuota;
            free = 0;
            if (_userId == null)
            {
                return -1;
            }
            ulong used = 0;
            try
            {
                string record = RecordPath(_userId);
                if (File.Exists(record))
                {
                    foreach (string line in File.ReadAllLines(record))
                    {
                        // video id, bytes, upload time (UTC, round-trip format), file name
                        string[] fields = line.Split('\t');
                        DateTime uploaded = DateTime.Parse(fields[2], null, System.Globalization.DateTimeStyles.RoundtripKind);
                        if (DateTime.UtcNow - uploaded < TimeSpan.FromDays(7))
                        {
                            used += ulong.Parse(fields[1]);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
            free = used >= max ? 0 : max - used;
            return 0;
        }

        public int SaveMetadata(string title, string description, string tags, enumPrivacySettings privacy)
        {
            _title = title;
            _description = description;
            _tags = tags;
            _privacy = privacy;
            return 0;
        }

        /// <summary>
        /// Writes the kept metadata beside the stored video; nonzero when there is no such video.
        /// </summary>
        public int SaveChangeToUploadVideo(string videoId)
        {
            string folder = Path.Combine(_store, "videos", videoId ?? "");
            if (string.IsNullOrEmpty(videoId) || !Directory.Exists(folder))
            {
                return -1;
            }
            try
            {
                File.WriteAllText(Path.Combine(folder, "metadata.txt"), "Title: " + _title + Environment.NewLine
                    + "Description: " + _description + Environment.NewLine
                    + "Tags: " + _tags + Environment.NewLine
                    + "Privacy: " + _privacy + Environment.NewLine);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Starts sending CurrentUploadFilePath into the store on a worker thread.
        /// </summary>
        public int UploadVideo()
        {
            if (_userId == null || !File.Exists(CurrentUploadFilePath) || (_upload != null && _upload.IsAlive))
            {
                return -1;
            }
            string user = _userId;
            string source = CurrentUploadFilePath;
            _terminate = false;
            _upload = new Thread(() => Send(user, source));
            _upload.IsBackground = true;
            _upload.Start();
            return 0;
        }

        public int TerminatePostUploadVideoToVimeo()
        {
            _terminate = true;
            return 0;
        }

        public void Dispose()
        {
            _terminate = true;
        }

        private void Send(string user, string source)
        {
            string videoId = DateTime.UtcNow.Ticks.ToString();
            string folder = Path.Combine(_store, "videos", videoId);
            Report(enumVABCM_STATE.VABCMS_BEGINSEND, 0, null, 0);
            try
            {
                Directory.CreateDirectory(folder);
                long sent = 0;
                using (FileStream input = File.OpenRead(source))
                using (FileStream output = File.Create(Path.Combine(folder, Path.GetFileName(source))))
                {
                    byte[] buffer = new byte[Math.Max(64 * 1024, input.Length / 100 + 1)];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (_terminate)
                        {
                            break;
                        }
                        output.Write(buffer, 0, read);
                        sent += read;
                        Report(enumVABCM_STATE.VABCMS_REQUESTED, (float)sent / input.Length, null, 0);
                    }
                }
                if (_terminate)
                {
                    Directory.Delete(folder, true);
                    Report(enumVABCM_STATE.VABCMS_FAILED, 0, null, ErrorTerminated);
                    return;
                }
                Directory.CreateDirectory(Path.Combine(_store, "users"));
                File.AppendAllText(RecordPath(user), videoId + "\t" + sent + "\t" + DateTime.UtcNow.ToString("o") + "\t" + Path.GetFileName(source) + Environment.NewLine);
                Report(enumVABCM_STATE.VABCMS_COMPLETE, 1, videoId, 0);
            }
            catch (Exception)
            {
                try
                {
                    Directory.Delete(folder, true);
                }
                catch (Exception)
                {
                }
                Report(enumVABCM_STATE.VABCMS_FAILED, 0, null, ErrorNetwork);
            }
        }

        private string RecordPath(string user)
        {
            return Path.Combine(_store, "users", user + ".txt");
        }

        private void Report(enumVABCM_STATE state, float ratio, string videoId, int errorCode)
        {
            VimeoAgentCallback callback = VimeoAgentCallback;
            if (callback != null)
            {
                callback(new VimeoAgentCallbackMessage { VimeoUploadState = state, VimeoUploadingRatio = ratio, VimeoUploadVideoID = videoId, VimeoUploadErrorCode = errorCode });
            }
        }
    }
}
