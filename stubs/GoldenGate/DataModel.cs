// Stand-in of the GoldenGate media host's media model and render engine. The engine is plain: it
// "renders" by copying the source's bytes into the output file. Not the host itself; only what the
// plug-in and the example call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Cyrofen.GoldenGate.DataModel.UVS
{
    public enum MediaBaseType
    {
        Item,
        Project
    }

    public enum MediaType
    {
        Photo,
        Video,
        Project
    }

    public interface IMediaBase
    {
        string Uri { get; }
        MediaBaseType Type { get; }
    }

    public interface IMediaItem : IMediaBase
    {
        MediaType MediaType { get; }
    }

    /// <summary>
    /// A file in the workspace tray; its MediaType comes from the file's extension.
    /// </summary>
    public class MediaItem : IMediaItem
    {
        private static readonly string[] PhotoExtensions = { ".JPG", ".JPEG", ".PNG", ".BMP", ".GIF", ".TIF", ".TIFF" };
        private static readonly string[] ProjectExtensions = { ".VSP", ".VSX", ".VST" };

        public MediaItem(string path)
        {
            Uri = path;
            string extension = Path.GetExtension(path).ToUpperInvariant();
            MediaType = Array.IndexOf(ProjectExtensions, extension) >= 0 ? MediaType.Project
                : Array.IndexOf(PhotoExtensions, extension) >= 0 ? MediaType.Photo : MediaType.Video;
            Type = MediaType == MediaType.Project ? MediaBaseType.Project : MediaBaseType.Item;
        }

        public string Uri { get; private set; }
        public MediaBaseType Type { get; private set; }
        public MediaType MediaType { get; private set; }

        public override string ToString()
        {
            return Path.GetFileName(Uri);
        }
    }

    public enum FileType
    {
        FileType_None,
        FileType_Video
    }

    public enum ProgressStatus
    {
        Start,
        Progress,
        End,
        Failure
    }

    public enum TEMPLATE_FORMAT
    {
        MP4,
        WMV
    }

    public enum RESOLUTION
    {
        RESOLUTION_640X480
    }

    public enum ASPECT_RATIO
    {
        STANDARD
    }

    public enum PresentMedia
    {
        PC,
        PC_WEB
    }

    public enum Quality
    {
        GOOD,
        HIGH
    }

    public class TEMPLATE_ASSEMBLY
    {
        public TEMPLATE_FORMAT TemplateType;
        public RESOLUTION nResolution;
        public ASPECT_RATIO nRatio;
        public PresentMedia Device;
        public Quality Quality;
    }

    /// <summary>
    /// The engine's preview view; InitVideo starts the engine on WorkThread.
    /// </summary>
    public class TrackView : IDisposable
    {
        private readonly int _width;
        private readonly int _height;
        private byte[] _frame;

        public TrackView(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public Thread WorkThread { get; private set; }

        public void InitVideo(IntPtr window)
        {
            WorkThread = new Thread(() => _frame = new byte[_width * _height * 4]);
            WorkThread.Start();
        }

        public void Dispose()
        {
            _frame = null;
        }
    }

    public delegate void MakeMovieProgressChangedHandler(string outputFile, ProgressStatus status, int total, int done);

    /// <summary>
    /// The engine's project: Init takes the source; MakeMovie writes the output file on a worker
    /// thread and reports on the thread that called it.
    /// </summary>
    public class SimpleProject : IDisposable
    {
        private static readonly string[] VideoExtensions = { ".MP4", ".M4V", ".MOV", ".AVI", ".WMV", ".MPG", ".MPEG", ".MKV", ".3GP", ".FLV", ".MTS", ".M2TS" };
        private string _sourcePath;
        private volatile bool _abort;

        public event MakeMovieProgressChangedHandler MakeMovieProgressChanged;

        public void Init(string path)
        {
            _sourcePath = path;
        }

        public FileType GetFileType(string path)
        {
            if (Array.IndexOf(VideoExtensions, Path.GetExtension(path).ToUpperInvariant()) < 0)
            {
                return FileType.FileType_None;
            }
            FileInfo file = new FileInfo(path);
            return file.Exists && file.Length > 0 ? FileType.FileType_Video : FileType.FileType_None;
        }

        public List<string> InvalidFiles(string projectPath)
        {
            List<string> missing = new List<string>();
            if (!File.Exists(projectPath))
            {
                missing.Add(projectPath);
            }
            return missing;
        }

        public bool IsValidateRuntimeTemplate(TEMPLATE_ASSEMBLY template)
        {
            return Enum.IsDefined(typeof(TEMPLATE_FORMAT), template.TemplateType);
        }

        public double GetEstimatedConvertSizeInMBytes(TEMPLATE_ASSEMBLY template)
        {
            return new FileInfo(_sourcePath).Length / 1024.0 / 1024.0;
        }

        public void MakeMovie(string destFolder, string name, TimeSpan span1, TimeSpan span2, TEMPLATE_ASSEMBLY template)
        {
            string outputName = name == "" ? Path.GetFileNameWithoutExtension(_sourcePath) : name;
            string outputFile = Path.Combine(destFolder, outputName + (template.TemplateType == TEMPLATE_FORMAT.WMV ? ".wmv" : ".mp4"));
            string source = _sourcePath;
            SynchronizationContext caller = SynchronizationContext.Current;
            _abort = false;
            Thread worker = new Thread(() => Render(source, outputFile, caller));
            worker.IsBackground = true;
            worker.Start();
        }

        public void AbortMakeMovie()
        {
            _abort = true;
        }

        public void Dispose()
        {
            _abort = true;
        }

        private void Render(string source, string outputFile, SynchronizationContext caller)
        {
            Report(caller, outputFile, ProgressStatus.Start, 0, 0);
            try
            {
                using (FileStream input = File.OpenRead(source))
                using (FileStream output = File.Create(outputFile))
                {
                    byte[] buffer = new byte[Math.Max(64 * 1024, input.Length / 100 + 1)];
                    int total = (int)((input.Length + buffer.Length - 1) / buffer.Length);
                    int done = 0;
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (_abort)
                        {
                            throw new OperationCanceledException();
                        }
                        output.Write(buffer, 0, read);
                        Report(caller, outputFile, ProgressStatus.Progress, total, ++done);
                    }
                }
                Report(caller, outputFile, ProgressStatus.End, 0, 0);
            }
            catch (Exception)
            {
                try
                {
                    File.Delete(outputFile);
                }
                catch (Exception)
                {
                }
                Report(caller, outputFile, ProgressStatus.Failure, 0, 0);
            }
        }

        private void Report(SynchronizationContext caller, string outputFile, ProgressStatus status, int total, int done)
        {
            MakeMovieProgressChangedHandler handler = MakeMovieProgressChanged;
            if (handler == null)
            {
                return;
            }
            if (caller == null)
            {
                handler(outputFile, status, total, done);
            }
            else
            {
                caller.Post(delegate { handler(outputFile, status, total, done); }, null);
            }
        }
    }
}
