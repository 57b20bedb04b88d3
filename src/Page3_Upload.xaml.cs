/*
 * Drives the final publishing step: converting the project to a movie file, uploading it, and then
 * showing links to the result. Loading the page resets the UI and starts conversion.
 * MakeMovie_MakeMovieProgressChanged handles conversion progress, and its End case calls
 * ConvertEnd, which checks the server and login before starting the upload. Upload progress comes
 * through VimeoApi_VimeoAgentCallback, which hands each message to the UI thread, and ends in
 * UploadFinish or UploadFailed. CurrentUploadProgress records the running phase, so cancel knows
 * whether to abort the conversion or the upload.
 */
using System;

namespace Cyrofen.GoldenGate.Share.PublishVimeo
{
    /// <summary>
    ///     Interaction logic for Page3_Upload.xaml
    /// </summary>
    public partial class Page3_Upload : System.Windows.Controls.UserControl
    {
        private enum enumUploadProgress
        {
            Converting,
            Uploading
        };

        /// <summary>
        /// Set to Converting when conversion starts and to Uploading just before the upload call;
        /// btnCancel_Click reads it to pick both the confirmation text and what to abort.
        /// </summary>
        private enumUploadProgress CurrentUploadProgress;

        public Page3_Upload()
        {
            InitializeComponent();

            Loaded += Page3_Upload_Loaded;
            Unloaded += Page3_Upload_Unloaded;
        }

        private void Page3_Upload_Loaded(object sender, System.Windows.RoutedEventArgs args)
        {
            // Handlers are attached on Loaded and detached on Unloaded, so repeated navigation to
            // this page does not stack duplicate subscriptions.
            btnCancel.Click += btnCancel_Click;
            btnDone.Click += btnDone_Click;

            DoPage3();
        }

        private void Page3_Upload_Unloaded(object sender, System.Windows.RoutedEventArgs args)
        {
            btnCancel.Click -= btnCancel_Click;
            btnDone.Click -= btnDone_Click ;

            // UploadFinish only appends hyperlinks, so clearing here keeps links from an earlier
            // upload from showing next to new ones.
            tbWatchUrl.Inlines.Clear();
            tbMyVideosUrl.Inlines.Clear();
        }

        void btnDone_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            VimeoPlugin.Instance.Close();
        }

        public void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Cancel is visible while work runs; once UploadFinish hides it, a call here, such as
            // from the host's escape command, aborts the plugin without asking.
            if (btnCancel.Visibility == System.Windows.Visibility.Visible)
            {
                System.Windows.MessageBoxResult rst;
                if (CurrentUploadProgress == enumUploadProgress.Converting)
                    rst = CommonOperations.ShowMessageBox(StringHelper.VimeoCancelStep3Converting, "", System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxButton.OKCancel);
                else
                    rst = CommonOperations.ShowMessageBox(StringHelper.VimeoCancelStep3Uploading, "", System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxButton.OKCancel);

                // Only an OK answer aborts, and the phase decides whether the conversion or the
                // upload is stopped.
                if (rst == System.Windows.MessageBoxResult.OK)
                {
                    if (CurrentUploadProgress == enumUploadProgress.Converting)
                        CommonOperations.MakeMovie.AbortMakeMovie();
                    else
                        CommonOperations.VimeoApi.TerminatePostUploadVideoToVimeo();
                }
            }
            else
            {
                VimeoPlugin.Instance.Abort();
            }
        }

        private int DoPage3()
        {
            // Puts the page back into its running state, the reverse of what UploadFinish leaves
            // behind.
            btnCancel.Visibility = System.Windows.Visibility.Visible;
            btnDone.Visibility = System.Windows.Visibility.Hidden;

            spRunningInfo.Visibility = System.Windows.Visibility.Visible;
            spUploadFinishInfo.Visibility = System.Windows.Visibility.Hidden;
            ((Page2_Metadata)VimeoPlugin.Instance.Pages[1]).IsResetMetadata = false;

            // StartToConvert reports its own failures by message box before returning -1.
            StartToConvert();

            return 0;
        }

        private int StartToConvert()
        {
            CurrentUploadProgress = enumUploadProgress.Converting;

            // Each missing destination folder is created and its attributes set to Hidden alone;
            // the first failure shows its message and returns before any conversion starts.
            for (int i = 0; i < CommonOperations.UploadVideoInfos.Count; i++)
            {
                if (!System.IO.Directory.Exists(CommonOperations.UploadVideoInfos[i].strDestFolder))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(CommonOperations.UploadVideoInfos[i].strDestFolder);
                        System.IO.DirectoryInfo dirinfo = new System.IO.DirectoryInfo(CommonOperations.UploadVideoInfos[i].strDestFolder);
                        dirinfo.Attributes = System.IO.FileAttributes.Hidden;
                    }
                    catch (System.Exception ex)
                    {
                        CommonOperations.ShowMessageBox(ex.Message, "", System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxButton.OK);
                        return -1;
                    }
                }
            }

            gridUrlBackground.Visibility = System.Windows.Visibility.Collapsed;

            try
            {
                // Only the first entry's destination folder is passed to the conversion.
                CommonOperations.MakeMovie.MakeMovie(CommonOperations.UploadVideoInfos[0].strDestFolder, "",
                                    new System.TimeSpan(100, 0, 0), new System.TimeSpan(0, 0, 0), CommonOperations.CurrentMakeMovieTemplate);
            }
            catch (Exception ex)
            {
                CommonOperations.ShowMessageBox(ex.Message, "", System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxButton.OK);
                return -1;
            }
            return 0;
        }

        public void MakeMovie_MakeMovieProgressChanged(
            string  strOutputFileName, Cyrofen.GoldenGate.DataModel.UVS.ProgressStatus status, Int32 nPara1, Int32 nPara2)
        {
            try
            {
                // The output path reported at Start is stored on the last entry of
                // UploadVideoInfos.
                int nCurrent = CommonOperations.UploadVideoInfos.Count - 1;
                if (status == Cyrofen.GoldenGate.DataModel.UVS.ProgressStatus.Start )
                {
                    CommonOperations.UploadVideoInfos[nCurrent].strDestFilePath = strOutputFileName;
                    pbUploadStatus.Maximum = 100.0;
                    pbUploadStatus.Value = 0.0;
                    tbUploadStatus.Text = string.Format(StringHelper.VimeoConvertProgress, 0);
                }
                else if (status == Cyrofen.GoldenGate.DataModel.UVS.ProgressStatus.Progress )
                {
                    // Percent is nPara2 out of nPara1, so 30 of 120 gives 25.0 on the bar and 25
                    // in the text.
                    pbUploadStatus.Value = ((double)nPara2 / nPara1) * 100.0;
                    tbUploadStatus.Text = string.Format(StringHelper.VimeoConvertProgress, Convert.ToInt32(pbUploadStatus.Value));
                }
                else if (status == Cyrofen.GoldenGate.DataModel.UVS.ProgressStatus.End )
                {
                    // The converted file becomes the upload source before ConvertEnd starts the
                    // upload.
                    CommonOperations.VimeoApi.CurrentUploadFilePath = strOutputFileName;
                    pbUploadStatus.Value = 100.0;
                    tbUploadStatus.Text = string.Format(StringHelper.VimeoConvertProgress, 100);
                    ConvertEnd();
                }
                else if (status == Cyrofen.GoldenGate.DataModel.UVS.ProgressStatus.Failure)
                {
                    ConvertFailed();
                }
            }
            catch (Exception ex)
            {
                CommonOperations.ShowMessageBox(ex.Message, "", System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxButton.OK);
            }
        }

        private void ConvertFailed()
        {
            // A failed conversion returns the user to the metadata page in Pages[1].
            VimeoPlugin.Instance.Host.HostFrame.Navigate(VimeoPlugin.Instance.Pages[1]);
        }

        private void ConvertEnd()
        {
            try
            {
                System.Threading.Thread.Sleep(500);
                int nSelectedIndexForPublish = 0;
                if (System.IO.File.Exists(CommonOperations.UploadVideoInfos[nSelectedIndexForPublish].strDestFilePath))
                {
                    // A nonzero server check asks whether to retry; Yes calls ConvertEnd again, so
                    // each retry adds one level of recursion until the check passes or the user
                    // answers No.
                    if (CommonOperations.VimeoApi.CheckVimeoServer(VimeoWrapper.enumVimeoCheckNetworkMethod.HttpGetWithoutPath) != 0)
                    {
                        System.Windows.MessageBoxResult rst;
                        rst = CommonOperations.ShowMessageBox(StringHelper.VimeoInvalidNetwork, "", System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxButton.YesNo);
                        if (rst == System.Windows.MessageBoxResult.Yes)
                            ConvertEnd();
                        else
                            VimeoPlugin.Instance.Host.HostFrame.Navigate(VimeoPlugin.Instance.Pages[1]);

                        return;
                    }

                    // Login is checked only after the network check passes; a failure sends the
                    // user back to the auth page in Pages[0].
                    int nRst = CommonOperations.VimeoApi.CheckUserLoginVimeo();
                    if (nRst != 0)
                    {
                        CommonOperations.ShowMessageBox(StringHelper.VimeoLoginFailed, "", System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxButton.OK);
                        VimeoPlugin.Instance.Host.HostFrame.Navigate(VimeoPlugin.Instance.Pages[0]);
                        return;
                    }

                    // The phase switches before the call, so a cancel during the upload terminates
                    // the upload rather than the conversion.
                    CurrentUploadProgress = enumUploadProgress.Uploading;
                    nRst = CommonOperations.VimeoApi.UploadVideo();
                    if (nRst != 0)
                    {
                        CommonOperations.ShowMessageBox(StringHelper.VimeoFailedUploadingOthers, "", System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxButton.OK);
                        // If the upload cannot start, the failure URL is opened with the shell and
                        // the plugin is aborted with IsForceAbortExitDirectly set.
                        System.Diagnostics.Process.Start(CommonOperations.VimeoApi.CurrentUploadFailUrl);
                        VimeoPlugin.Instance.IsForceAbortExitDirectly = true;
                        VimeoPlugin.Instance.Abort();
                    }
                }
                else
                {
                    CommonOperations.ShowMessageBox(
                        string.Format("Cannot find {0}", CommonOperations.UploadVideoInfos[nSelectedIndexForPublish].strDestFilePath), "",
                        System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxButton.OK);
                    ConvertFailed();
                }
            }
            catch ( System.Exception e)
            {
                CommonOperations.ShowMessageBox(e.Message, "", System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxButton.OK);
            }
        }

        public int VimeoApi_VimeoAgentCallback(VimeoWrapper.VimeoAgentCallbackMessage message)
        {
            // BeginInvoke queues the handler on this page's dispatcher and returns at once, so the
            // UI is touched only on its own thread and the caller always receives 0.
            Dispatcher.BeginInvoke(new VimeoWrapper.VimeoAgentCallback(OnVimeoApi_VimeoAgentCallback), message);
            return 0;
        }

        private int OnVimeoApi_VimeoAgentCallback(VimeoWrapper.VimeoAgentCallbackMessage message)
        {
            // VimeoUploadingRatio is taken as a fraction: 0.42 puts the bar at 42 and the text at
            // 42.
            if (message.VimeoUploadState == VimeoWrapper.enumVABCM_STATE.VABCMS_REQUESTED)
            {
                pbUploadStatus.Value = message.VimeoUploadingRatio * 100.0;
                tbUploadStatus.Text = string.Format(StringHelper.VimeoUploadProgress, Convert.ToInt32(message.VimeoUploadingRatio * 100.0));
            }
            else if (message.VimeoUploadState == VimeoWrapper.enumVABCM_STATE.VABCMS_BEGINSEND)
            {
                pbUploadStatus.Value = 0.0;
                tbUploadStatus.Text = string.Format(StringHelper.VimeoUploadProgress, 0);
            }
            else if (message.VimeoUploadState == VimeoWrapper.enumVABCM_STATE.VABCMS_COMPLETE)
            {
                // On completion the bar is reset to 0 while the text shows 100, and then the
                // finish view is built.
                pbUploadStatus.Value = 0.0;
                tbUploadStatus.Text = string.Format(StringHelper.VimeoUploadProgress, 100);
                UploadFinish(message.VimeoUploadVideoID);
            }
            else if (message.VimeoUploadState == VimeoWrapper.enumVABCM_STATE.VABCMS_FAILED)
            {
                UploadFailed(message);
            }

            return 0;
        }

        private void UploadFailed(VimeoWrapper.VimeoAgentCallbackMessage message)
        {
            // This code is shown as a network problem; OK reruns ConvertEnd, which repeats the
            // file, server and login checks before uploading again, and Cancel goes to the
            // metadata page.
            if (message.VimeoUploadErrorCode == -9300)
            {
                System.Windows.MessageBoxResult rst;
                rst = CommonOperations.ShowMessageBox(StringHelper.VimeoInvalidNetwork, "", System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxButton.OKCancel);
                if (rst == System.Windows.MessageBoxResult.OK)
                {
                     ConvertEnd();
                     return;
                }
                else
                {
                    VimeoPlugin.Instance.Host.HostFrame.Navigate(VimeoPlugin.Instance.Pages[1]);
                    return;
                }
            }

            // On this code the user goes back to the metadata page.
            if (message.VimeoUploadErrorCode == -9015)
            {
                VimeoPlugin.Instance.Host.HostFrame.Navigate(VimeoPlugin.Instance.Pages[1]);
                return;
            }

            // Any other code has stopped the upload too: the user is told and goes back to the
            // metadata page.
            CommonOperations.ShowMessageBox(StringHelper.VimeoFailedUploadingOthers, "", System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxButton.OK);
            VimeoPlugin.Instance.Host.HostFrame.Navigate(VimeoPlugin.Instance.Pages[1]);
        }

        private void UploadFinish(string strVideoID)
        {
            btnDone.Visibility = System.Windows.Visibility.Visible;
            btnCancel.Visibility = System.Windows.Visibility.Hidden;

            spRunningInfo.Visibility = System.Windows.Visibility.Hidden;
            spUploadFinishInfo.Visibility = System.Windows.Visibility.Visible;

            gridUrlBackground.Visibility = System.Windows.Visibility.Visible;

            // Any message box still open through the app service is closed before the links are
            // shown.
            VimeoPlugin.Instance.AppService.MessageBox.Close();

            int i = 0;
            int rst = -1;
            // SaveChangeToUploadVideo is retried until it returns 0, at most 11 times as i runs
            // from 0 through 10. Sleep(0) only yields the thread between tries, and a result still
            // nonzero after the last try is not reported.
            while (rst != 0 && i <= 10)
            {
                rst = CommonOperations.VimeoApi.SaveChangeToUploadVideo(strVideoID);
                i++;
                System.Threading.Thread.Sleep(0);
            }

            System.Windows.Documents.Hyperlink hl = new System.Windows.Documents.Hyperlink();
            string strUrl = CommonOperations.VimeoApi.CurrentMyVideosUrlTemplate;
            string strUserName = string.Empty;
            CommonOperations.VimeoApi.QueryVimeoInformation(VimeoWrapper.enumVimeoQueryInfoItem.VQII_USERID, out strUserName);
            // The my-videos template takes the user ID from QueryVimeoInformation as argument {0};
            // new Uri throws if the filled string is not a valid absolute URI.
            hl.NavigateUri = new System.Uri(string.Format(strUrl, strUserName));
            hl.Inlines.Add(hl.NavigateUri.AbsoluteUri);
            hl.RequestNavigate += hl_RequestNavigate;

            tbMyVideosUrl.Inlines.Add(hl);

            hl = new System.Windows.Documents.Hyperlink();
            string strWatchUrl = CommonOperations.VimeoApi.CurrentWatchUrlTemplate;
            // The watch link is built the same way, with the video ID as argument {0}.
            hl.NavigateUri = new System.Uri(string.Format(strWatchUrl, strVideoID));
            hl.Inlines.Add(hl.NavigateUri.AbsoluteUri);
            hl.RequestNavigate += hl_RequestNavigate;
            tbWatchUrl.Inlines.Add(hl);
        }

        private void hl_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs args)
        {
            try
            {
                // Errors from launching the link are swallowed, and the event is marked handled
                // either way, so no other handler acts on the request.
                System.Diagnostics.Process.Start(args.Uri.AbsoluteUri);
            }
            catch (Exception)
            {
            }
            args.Handled = true;
        }
    }
}
