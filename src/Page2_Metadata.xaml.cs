/*
 * A page in a multi-page upload flow. It collects a title, description, tags and privacy setting,
 * shows the account's upload space next to the estimated converted file size, and decides whether
 * the user can move on to the next page. Loaded wires up the buttons and two bubbling handlers,
 * and when IsResetMetadata is set it also refills the defaults and queries the space. The Upload
 * button runs the server, login, size and tag checks in that order, and any of them can stop the
 * flow. The size fields and isTagError are state shared by these steps and by the error display.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using VimeoWrapper;

namespace Cyrofen.GoldenGate.Share.PublishVimeo
{
    public partial class Page2_Metadata : UserControl
    {
        #region Properties
        /// <summary>
        /// Free and total upload space in bytes, as filled by QueryUploadSpace; both are set to
        /// zero when the server ping or the query fails.
        /// </summary>
        private UInt64 nFreeSpace;
        private UInt64 nMaxSpace;
        /// <summary>
        /// Estimated converted size in bytes, set only by PutDefaultMetadata; CheckFileSize
        /// compares against it, so it stays zero until the defaults are loaded.
        /// </summary>
        private UInt64 nFileSizeToBeUploaded;
        /// <summary>
        /// Set by ValidateMetadata, cleared when the tags box gets focus, and read by ShowErrorInfo
        /// to open or close the tag error popup.
        /// </summary>
        private bool isTagError;

        /// <summary>
        /// Read on every Loaded event; when true the fields are cleared and the space figures are
        /// queried again.
        /// </summary>
        public bool IsResetMetadata
        {
            get;
            set;
        }
        #endregion

        public Page2_Metadata()
        {
            InitializeComponent();
            // Handlers are added in Loaded and removed in Unloaded, so each Loaded/Unloaded pair
            // adds and then removes the same set.
            Loaded += Page2_Metadata_Loaded;
            Unloaded += Page2_Metadata_Unloaded;
        }

        #region Event Handler
        void Page2_Metadata_Loaded(object sender, RoutedEventArgs args)
        {


            isTagError = false;
            btnCancel.Click += btnCancel_Click;
            btnUpload.Click += btnUpload_Click;
            btnBack.Click += btnBack_Click;


            // Registered on the control itself, these catch TextChanged and GotFocus as they
            // bubble up from child elements; the handlers filter by the source's type name.
            this.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(OnTextBoxTextChanged));
            this.AddHandler(UIElement.GotFocusEvent, new RoutedEventHandler(OnTextBoxGetKeyboardFocus));

            if (IsResetMetadata)
            {
                PutDefaultMetadata();
            }
        }

        void Page2_Metadata_Unloaded(object sender, RoutedEventArgs args)
        {

            btnUpload.Click -= btnUpload_Click;
            btnCancel.Click -= btnCancel_Click;
            btnBack.Click -= btnBack_Click;

            // A new delegate to the same method and target compares equal, so RemoveHandler
            // removes the one added in Loaded.
            this.RemoveHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(OnTextBoxTextChanged));
            this.RemoveHandler(UIElement.GotFocusEvent, new RoutedEventHandler(OnTextBoxGetKeyboardFocus));
        }

        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs args)
        {
            if (args.OriginalSource.GetType().Name != "TextBox")
            {
                return;
            }
            return;
        }

        private void OnTextBoxGetKeyboardFocus(object sender, RoutedEventArgs args)
        {

            // The match is on the exact runtime type name, so subclasses of TextBox are ignored.
            if (args.OriginalSource.GetType().Name != "TextBox")
            {
                return;
            }
            TextBox textBox = (TextBox)args.OriginalSource;
            // With all text selected on focus, typing replaces the whole entry.
            textBox.SelectAll();
            if (textBox.Name == "tbxTitle")
            {
                args.Handled = true;
            }
            else if (textBox.Name == "tbxDescription")
            {
                args.Handled = true;
            }
            else if (textBox.Name == "tbxTags")
            {
                // Focusing the tags box clears the error, so the ShowErrorInfo call below closes
                // the popup; focusing another text box only re-shows the current state.
                isTagError = false;
                args.Handled = true;
            }
            ShowErrorInfo();
        }



        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order: server ping, login, upload space, then tag validation. Any
            // nonzero result shows a message or the error display and stops before navigating.
            int nResult = CommonOperations.VimeoApi.CheckVimeoServer(VimeoWrapper.enumVimeoCheckNetworkMethod.VCNM_Ping);
            if (nResult != 0)
            {
                CommonOperations.ShowMessageBox(StringHelper.VimeoInvalidNetworkOkButton,"",MessageBoxImage.Asterisk,MessageBoxButton.OK);
                return;
            }

            nResult = CommonOperations.VimeoApi.CheckUserLoginVimeo();
            if (nResult !=0)
            {
                CommonOperations.ShowMessageBox(StringHelper.VimeoLoginFailed,"",MessageBoxImage.Asterisk,MessageBoxButton.OK);
                // On a login failure the user is sent back to the first page.
                VimeoPlugin.Instance.Host.HostFrame.Navigate(VimeoPlugin.Instance.Pages[0]);
                return;
            }

            // CheckFileSize queries the server space again, so a second ping happens here.
            nResult = CheckFileSize();
            if (nResult != 0)
            {
                MessageBoxResult mbr = CommonOperations.ShowMessageBox(StringHelper.VimeoFileSizeExceeded, "", MessageBoxImage.Asterisk, MessageBoxButton.YesNo);
                if (mbr == MessageBoxResult.Yes)
                {
                    // Yes re-runs every check from the start by calling this handler again; sender
                    // and e are not read, so null is passed.
                    btnUpload_Click(null, null);
                }
                else
                {
                    // Choosing No marks a forced exit and then aborts the plugin.
                    VimeoPlugin.Instance.IsForceAbortExitDirectly = true;                    
                    VimeoPlugin.Instance.Abort();
                }
                return;
            }
            
            // ValidateMetadata saves the metadata when it passes, so saving happens only after all
            // earlier checks succeed.
            nResult = ValidateMetadata();
            if (nResult != 0)
            {
                ShowErrorInfo();
                return;
            }

            VimeoPlugin.Instance.Host.HostFrame.Navigate(VimeoPlugin.Instance.Pages[2]);
        }

        public void btnCancel_Click(object sender, RoutedEventArgs args)
        {
            VimeoPlugin.Instance.Abort();
        }
        /// <summary>
        /// Sets IsLogoutFirst on the first page before navigating to it; Pages[0] must be a
        /// Page1_Auth or the cast throws.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs args)
        {
            ((Page1_Auth)VimeoPlugin.Instance.Pages[0]).IsLogoutFirst = true;
            VimeoPlugin.Instance.Host.HostFrame.Navigate(VimeoPlugin.Instance.Pages[0]);
            return;
        }


        #endregion

        // private methods.

        private void PutDefaultMetadata()
        {
            tbxTitle.Text = "";

            tbxDescription.Text = "";
            tbxTags.Text = "";

            // ValidateMetadata casts SelectedIndex directly to enumPrivacySettings, so the order
            // of these items must match that enum's values; index 0 is the default.
            cbPrivacy.Items.Clear();
            cbPrivacy.Items.Add(StringHelper.VimeoPrivacyAnyone);
            cbPrivacy.Items.Add(StringHelper.VimeoPrivacyNobody);
            cbPrivacy.Items.Add(StringHelper.VimeoPrivacyMyContacts);
            cbPrivacy.SelectedIndex = 0;


            // The || short-circuits, so QueryUploadSpace runs only when the ping succeeds; on
            // either failure the space shows as zero and CheckFileSize will later fail.
            if (CommonOperations.VimeoApi.CheckVimeoServer(VimeoWrapper.enumVimeoCheckNetworkMethod.VCNM_Ping) != 0
                || CommonOperations.VimeoApi.QueryUploadSpace(out nFreeSpace, out nMaxSpace) != 0)
            {
                nFreeSpace = 0;
                nMaxSpace = 0;                
            }

            // Only the first entry of UploadVideoInfos is used; ChooseMakeMovieTemplate runs
            // before CurrentMakeMovieTemplate is read for the estimate.
            CommonOperations.MakeMovie.Init(CommonOperations.UploadVideoInfos[0].strSourceFilePath);
            CommonOperations.ChooseMakeMovieTemplate();
            // Converts the MB estimate to bytes so that both sides of the later size check are in
            // bytes; an estimate of 100 gives 104,857,600.
            nFileSizeToBeUploaded = (UInt64)(CommonOperations.MakeMovie.GetEstimatedConvertSizeInMBytes(CommonOperations.CurrentMakeMovieTemplate) * 1024 * 1024);

            // Byte counts are shown as whole MB by integer division, which truncates: 524,287,999
            // bytes displays as 499.
            tbRemainingSpace.Text = String.Format(StringHelper.VimeoFreeSpaceThisWeek, (UInt32)(nFreeSpace / 1024 / 1024));
            pbSpace.Maximum = nMaxSpace / 1024 / 1024;
            pbSpace.Minimum = 0;
            pbSpace.SmallChange = 1;
            pbSpace.LargeChange = 1;
            // The bar runs from 0 to the total MB and shows the used MB, computed as total minus
            // free.
            pbSpace.Value = Convert.ToDouble((nMaxSpace - nFreeSpace) / 1024 / 1024);
            tbUsedSpace.Text = String.Format(StringHelper.VimeoUsedSpace, (nMaxSpace - nFreeSpace) / 1024 / 1024);
            tbTotalSpace.Text = String.Format(StringHelper.VimeoTotalSpace, nMaxSpace / 1024 / 1024);
            tbSizeToBeUploaded.Text = String.Format(StringHelper.VimeoSizeToBeUploaded, (nFileSizeToBeUploaded / 1024 / 1024));
        }

        private int ValidateMetadata()
        {
            string title = tbxTitle.Text;
            string description = tbxDescription.Text;
            
            string tags = tbxTags.Text;
            // Semicolons count as separators too; then the outer whitespace and outer commas are
            // stripped. For example "a; b;" becomes "a, b", which is two tags.
            tags=tags.Replace(';', ',').Trim();
            tags = tags.Trim(',');
            string[] tagArray;


            isTagError = false;
            // Split keeps empty entries, so "a,,b" counts as three tags, and an empty box counts
            // as one empty tag, which passes.
            tagArray = tags.Split(',');
            // More than 20 entries is an error; the length check below runs only when the count is
            // fine.
            if (tagArray.Length > 20)
            {
                isTagError = true;
            }

            if (!isTagError)
            {
                for (int i = 0; i < tagArray.Length; i++)
                {
                    // Each tag is trimmed before the 32-character limit is applied, so the spaces
                    // after a comma don't count.
                    if (tagArray[i].Trim().Length > 32)
                    {
                        isTagError = true;
                        break;
                    }
                }
            }



            enumPrivacySettings privacy = (enumPrivacySettings)(cbPrivacy.SelectedIndex);

            if (isTagError)
            {
                return -1;
            }
            else
            {
                // The normalized, comma-separated string is saved, not the raw text from the box.
                CommonOperations.VimeoApi.SaveMetadata(title, description, tags, privacy);

                return 0;

            }

        }


        private void ShowErrorInfo()
        {
            if (isTagError)
            {
                popTagInvalid.IsOpen = true;
                // The Tag string marks the tags box's error state alongside the popup.
                tbxTags.Tag = "error";
            }
            else
            {
                popTagInvalid.IsOpen = false;
                tbxTags.Tag = "";
            }
        }

        /// <summary>
        /// Refreshes the space fields from the server, then returns -1 unless free space exceeds
        /// the estimate by more than 2.5 in byte units. With an estimate of 1,000, a free space of
        /// 1,002 fails and 1,003 passes. The on-screen space text is not updated here.
        /// </summary>
        private int CheckFileSize()
        {
            if (CommonOperations.VimeoApi.CheckVimeoServer(VimeoWrapper.enumVimeoCheckNetworkMethod.VCNM_Ping) != 0
                || CommonOperations.VimeoApi.QueryUploadSpace(out nFreeSpace, out nMaxSpace) != 0)
            {
                // With both values at zero after a failed query, the check below always returns
                // -1.
                nFreeSpace = 0;
                nMaxSpace = 0;
            }
            if (nFreeSpace < (nFileSizeToBeUploaded + 2.5))
            {
                return -1;
            }
            return 0;
        }
    }
}
