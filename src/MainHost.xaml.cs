/*
 * Hosts the plugin's pages in HostFrame and turns the keyboard escape command into a cancel on
 * whichever page is showing. The constructor registers the command binding and the load handlers.
 * On escape, the handler identifies the frame's current content by type name. It then calls
 * btnCancel_Click on the instance at the matching fixed index of VimeoPlugin.Instance.Pages, so
 * indexes 0, 1 and 2 must hold the auth, metadata and upload pages.
 */
namespace Cyrofen.GoldenGate.Share.PublishVimeo
{
    public partial class MainHost : System.Windows.Controls.UserControl
    {
        public MainHost()
        {
            try
            {
                //Initialized the Main Page
                this.InitializeComponent();
                 
                this.DoCommandBinding();

                this.Loaded += new System.Windows.RoutedEventHandler(this.MainHost_Loaded);
                this.Unloaded += new System.Windows.RoutedEventHandler(this.MainHost_Unloaded);
            }
            catch (System.Exception exp)
            {
                // A failure during construction is traced and passed on, so no host is created
                // with its parts missing.
                System.Diagnostics.Trace.TraceError("CreateMediaPluginByGuid Fails : " + exp.Message);
                throw;
            }
        }

        private void MainHost_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        ///  Unloaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainHost_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void DoCommandBinding()
        {
            System.Windows.Input.CommandBinding binding = new System.Windows.Input.CommandBinding(PagesCommands.EscapeFromKeyboard);
            binding.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.EscapeFromKeyboardCommand_Executed);
            this.CommandBindings.Add(binding);
        }

        private void EscapeFromKeyboardCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs args)
        {
            // With an empty frame the command stays unhandled and keeps routing.
            if (HostFrame.Content != null )
            {
                System.Type pageType = HostFrame.Content.GetType();
                // The page is found by simple type name, and the cancel runs on the Pages entry
                // rather than on the frame content; any other page type is ignored, yet the
                // command is still marked handled.
                if (pageType.Name == "Page1_Auth")
                {
                    ((Page1_Auth)VimeoPlugin.Instance.Pages[0]).btnCancel_Click(null, null);
                }
                else if (pageType.Name == "Page2_Metadata")
                {
                    ((Page2_Metadata)VimeoPlugin.Instance.Pages[1]).btnCancel_Click(null, null);
                }
                else if (pageType.Name == "Page3_Upload")
                {
                    ((Page3_Upload)VimeoPlugin.Instance.Pages[2]).btnCancel_Click(null, null);
                }
                args.Handled = true;
            }
        }
    }
}
