// The host's part, done by the GoldenGate stand-in: the host window with the files named on the
// command line in its tray, and the Publish to Vimeo plug-in loaded into it.
using System;
using System.IO;
using System.Windows;
using Cyrofen.GoldenGate.DataModel.UVS;
using Cyrofen.GoldenGate.PluginCommon;
using Cyrofen.GoldenGate.Share.PublishVimeo;

namespace PublishVimeo.Example
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application application = new Application();
            HostWindow window = new HostWindow();
            AppService appService = new AppService(window);
            foreach (string path in args)
            {
                appService.WorkspaceController.MediaTrayItemCollection.Add(new MediaItem(Path.GetFullPath(path)));
            }
            // The host creates the plug-in and calls Initialize, and does so anew for each run.
            window.AddPlugin(() => new VimeoPlugin());
            application.Run(window);
        }
    }
}
