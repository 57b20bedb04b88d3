/*
 * Guides the user through publishing one video or project file to Vimeo, using three pages shown
 * in a shared MainHost. The host asks IsFilterMsg to check a selection, then InitializeCore sets
 * up CommonOperations. OnExecuteCore hooks tray, focus, Next-button, upload-callback and
 * movie-progress handlers, classifies the selection and records the chosen path in
 * CommonOperations.UploadVideoInfos. After a network check it opens the first page.
 * NextActionItem_Clicked re-checks the selection and runs OnExecuteCore again, while Abort and
 * OnCleanup unhook the same handlers, delete temporary upload files and call
 * CommonOperations.Uninit.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Cyrofen.GoldenGate.DataModel.UVS;
using Cyrofen.GoldenGate.PluginCommon;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Interop;


namespace Cyrofen.GoldenGate.Share.PublishVimeo
{
    public delegate void SimpleDelegate();

    [PluginInfo("Share", "39277245-A310-4838-B453-0433207EE568")]
    public class VimeoPlugin : MediaPluginBase
    {
        #region Members
        private MainHost _host;
        /// <summary>
        /// Static handle to the most recently constructed or initialized plugin; the
        /// network-failure path in OnExecuteCore aborts through it.
        /// </summary>
        public static VimeoPlugin Instance;
        /// <summary>
        /// Set to true only by IsFilterMsg when the selection holds unsupported files. For the
        /// Unspecified and Import purposes, OnExecuteCore then returns before recording a wanted
        /// file. NextActionItem_Clicked clears it before re-running OnExecuteCore.
        /// </summary>
        private bool _isBreakFromFilterMsg;
        /// <summary>
        /// Container for the pages created by this plugin
        /// </summary>
        public List<UserControl> _pages;

        /// <summary>
        /// Gets the pages created by this plugin
        /// </summary>
        public List<UserControl> Pages
        {
            get { return _pages; }
        }

        public MainHost Host
        {
            get { return _host; }
        }
        #endregion Members

        #region Ctor
        /// <summary>
        /// Constructor -- initializes variables
        /// </summary>
        public VimeoPlugin()
        {
            // Assigned here as well as in InitializeCore so the static handle exists as soon as
            // the object does.
            Instance = this;
            _title = StringHelper.VimeoPluginTitle;
            _description = StringHelper.VimeoActionMenuTooltip;
            // Pack URI pointing at an image resource compiled into the PublishVimeo assembly.
            _thumbnail = new BitmapImage(new Uri("/PublishVimeo;component/Resources/Images/UploadToVimeo.png", UriKind.RelativeOrAbsolute));

            // The host's HostFrame displays the pages; OnExecuteCore navigates it to _pages[0].
            _host = new MainHost();

            // Initialize the list of pages used by this plugin and create the pages

            _pages = new List<UserControl>();
            // Order matters: OnExecuteCore and OnCleanup cast Pages[2] to Page3_Upload, so
            // inserting or reordering pages would make those casts throw.
            _pages.Add(new Page1_Auth());
            _pages.Add(new Page2_Metadata());
            _pages.Add(new Page3_Upload());
        }
        #endregion Ctor
        /// <summary>
        /// When true, Abort skips the cancel confirmation. It is cleared in OnExecuteCore, after a
        /// forced Abort and in OnCleanup.
        /// </summary>
        public bool IsForceAbortExitDirectly { get; set; }
        #region Methods
        protected override void PrepareWorkspaceControl(IWorkspaceController workspaceController)
        {
            base.PrepareWorkspaceControl(workspaceController);
        }

        /// <summary>
        /// Two videos, for example, give MultipleVideoFiles: msg is filled and true is returned,
        /// but the break flag stays false, so OnExecuteCore still records a file. NoFiles,
        /// VideoFile and any other status return false and leave msg unchanged.
        /// </summary>
        public override bool IsFilterMsg(IMediaTrayCollection items, ref string msg)
        {
            // Returning true tells the host to show msg for this selection.
            CommonOperations.enumVideoFilesStatus Status = CommonOperations.GetVideoFileStatus(items);
            if (Status == CommonOperations.enumVideoFilesStatus.UnsupportedFiles)
            {
                msg = StringHelper.VimeoUnsupportedVideoSelected;
                _isBreakFromFilterMsg = true;
                return true;
            }
            else if (Status == CommonOperations.enumVideoFilesStatus.MultipleVideoFiles)
            {
                msg = StringHelper.VimeoMultipleVideoFileSelected;
                _isBreakFromFilterMsg = false;
                return true;
            }
            else if (Status == CommonOperations.enumVideoFilesStatus.MultipleVideoAndOtherFiles)
            {
                msg = StringHelper.VimeoMultipleVideoFileAndOthers;
                _isBreakFromFilterMsg = false;
                return true;
            }
            _isBreakFromFilterMsg = false;

            return false;
        }
        /// <summary>
        /// Initialize the plugin resources, etc.
        /// </summary>
        protected override bool InitializeCore()
        {
            // Any exception from the base initialization or CommonOperations.Init is shown to the
            // user, and false is returned instead of propagating.
            try
            {
                Instance = this;
                base.InitializeCore();
                CommonOperations.Init();

            }
            catch (Exception ex)
            {
                // A failure is shown to the user and reported to the host.
                CommonOperations.ShowMessageBox(ex.Message, "", MessageBoxImage.Asterisk, MessageBoxButton.OK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maintain common resources for navigation
        /// </summary>
        protected override void OnExecuteCore()
        {
            // Init runs on every execution because OnCleanup ends with Uninit, so a second run in
            // the same session needs the shared state rebuilt.
            CommonOperations.Init();
            IsForceAbortExitDirectly = false;

            #region Adjust navigation bar display
            _CancelActionItem.Title = StringHelper.VimeoWorkingTrayTitleCancel;
            _CancelActionItem.Description = null;

            _NextActionItem.Title = StringHelper.VimeoWorkingTrayTitleNext;
            _NextActionItem.Description = StringHelper.VimeoWorkingTrayTooltipNext;
            #endregion

            #region update Media tray item
            // Unsubscribing before subscribing keeps exactly one handler attached, because this
            // method is entered again from NextActionItem_Clicked.
            base.AppService.WorkspaceController.MediaTrayItemCollection.View.CollectionChanged -= View_CollectionChanged;
            base.AppService.WorkspaceController.MediaTrayItemCollection.View.CollectionChanged += View_CollectionChanged;
            #endregion

            #region avoid popping up another window while vimeo window is active.
            // While attached, MainWindow_LostFocus pulls activation back to the main window until
            // OnCleanup detaches it.
            System.Windows.Application.Current.MainWindow.LostFocus -= MainWindow_LostFocus;
            System.Windows.Application.Current.MainWindow.LostFocus += MainWindow_LostFocus;
            #endregion


            #region set Vimeo MetaData
            _NextActionItem.ClickHandler -= this.NextActionItem_Clicked;
            _NextActionItem.ClickHandler += this.NextActionItem_Clicked;
            #endregion

            #region Adjust Vimeo Api
            // Upload progress and result callbacks from the shared Vimeo API go to the upload
            // page, which is the third entry in Pages.
            CommonOperations.VimeoApi.VimeoAgentCallback -= ((Page3_Upload)Pages[2]).VimeoApi_VimeoAgentCallback;
            CommonOperations.VimeoApi.VimeoAgentCallback += ((Page3_Upload)Pages[2]).VimeoApi_VimeoAgentCallback;
            #endregion

            #region Make Movie

            CommonOperations.MakeMovie.MakeMovieProgressChanged -= ((Page3_Upload)Pages[2]).MakeMovie_MakeMovieProgressChanged;
            CommonOperations.MakeMovie.MakeMovieProgressChanged += ((Page3_Upload)Pages[2]).MakeMovie_MakeMovieProgressChanged;
            #endregion

            #region Get videofile
            // Status and path both come from the same item source, chosen by Purpose: the filtered
            // tray view or TargetMediaBases.
            CommonOperations.enumVideoFilesStatus Status = GetViewFileStatus();
            string strWantedFilePath = GetViewWantedFilePath();
            // check no valid files
            if (Status == CommonOperations.enumVideoFilesStatus.NoFiles)
            {
                // With nothing usable selected, the tray is expanded and filtered so the user can
                // pick a video. Next is disabled until UpdateMediaTry finds one, and the method
                // returns before the network check or page navigation.
                base.AppService.BusyCursor.Close();
                _appService.Navigate(_host, WorkspaceTrayState.Expanded);
                _appService.WorkspaceController.FilterMode = MediaFilterMode.Filtered;
                _appService.WorkspaceController.MediaTrayItemCollection.TrayFilter = new Predicate<IMediaBase>(TrayFilter);
                UpdateMediaTry();
                return;
            }
            else if (Status == CommonOperations.enumVideoFilesStatus.UnsupportedFiles)
            {
                // Unlike NoFiles this case falls through: for Unspecified or Import with the break
                // flag set it stops at the check below, otherwise it goes on to record the path.
                _appService.WorkspaceController.FilterMode = MediaFilterMode.Filtered;
                _appService.WorkspaceController.MediaTrayItemCollection.TrayFilter = new Predicate<IMediaBase>(TrayFilter);
                UpdateMediaTry();
            }
            else if (Status == CommonOperations.enumVideoFilesStatus.MultipleVideoAndOtherFiles ||
                Status == CommonOperations.enumVideoFilesStatus.VideoFile ||
                Status == CommonOperations.enumVideoFilesStatus.MultipleVideoFiles)
            {
                // A project with any invalid member files only shows a message and returns,
                // leaving the plugin open. A non-project file with no recognized type forces an
                // abort without the cancel prompt.
                if (CommonOperations.IsProjectFile(strWantedFilePath)) // check project validation
                {
                    List<string> InvalidFilesInProject = CommonOperations.MakeMovie.InvalidFiles(strWantedFilePath);
                    if (InvalidFilesInProject.Count > 0)
                    {
                        CommonOperations.ShowMessageBox(StringHelper.VimeoInvalidProject, "", MessageBoxImage.Asterisk, MessageBoxButton.OK);
                        return;
                    }
                }
                else
                {
                    if (CommonOperations.MakeMovie.GetFileType(strWantedFilePath) == FileType.FileType_None)
                    {
                        CommonOperations.ShowMessageBox(StringHelper.VimeoNoCodec, "", MessageBoxImage.Asterisk, MessageBoxButton.OK);
                        IsForceAbortExitDirectly = true;
                        Abort();
                        return;
                    }
                }
            }
            // The break flag is consulted only for tray-driven purposes; a Contextual run with
            // unsupported files still records the wanted path.
            if (Purpose == ExecutePurpose.Unspecified || Purpose == ExecutePurpose.Import)
            {
                if (_isBreakFromFilterMsg)
                {
                    return;
                }
            }
            SetWantedFile(strWantedFilePath);
            #endregion

            #region Fill
            // Any nonzero result is treated as failure: the user is told and the plugin aborts
            // without confirmation.
            int checkNetworkResult = CommonOperations.VimeoApi.CheckVimeoServer(VimeoWrapper.enumVimeoCheckNetworkMethod.AccessVimeoDLL);
            if (checkNetworkResult != 0)
            {
                CommonOperations.ShowMessageBox(StringHelper.VimeoInvalidNetworkOkButton, "", MessageBoxImage.Asterisk, MessageBoxButton.OK);
                Instance.IsForceAbortExitDirectly = true;
                Instance.Abort();
                return;
            }
            #endregion

            // Collapsing the tray and showing the first page is reached only after selection, file
            // and network checks have all passed.
            _appService.Navigate(_host, WorkspaceTrayState.Collapsed);
            Host.HostFrame.Navigate(_pages[0]);
        }

        private void MainWindow_LostFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.MainWindow.Activate();
        }

        #region Set Metadata Operation
        /// <summary>
        /// Callback for when the next action button is clicked -- proceed to next page if valid, otherwise display messagebox(es).
        /// </summary>
        /// <param name="sender"></param>
        private void NextActionItem_Clicked(object sender, EventArgs args)
        {
            // Cleared first so the OnExecuteCore call made below is not stopped by a flag left
            // from an earlier IsFilterMsg.
            _isBreakFromFilterMsg = false;
            CommonOperations.enumVideoFilesStatus Status = GetViewFileStatus();
            string strWantedFilePath = GetViewWantedFilePath();

            if (Status == CommonOperations.enumVideoFilesStatus.UnsupportedFiles)
            {
                // Either answer ends the handler without moving on; Yes only refreshes the Next
                // button's enabled state.
                MessageBoxResult msgBoxRes = CommonOperations.ShowMessageBox(StringHelper.VimeoUnsupportedVideoSelected,
                    "", MessageBoxImage.Asterisk, MessageBoxButton.YesNo);
                if (msgBoxRes == MessageBoxResult.Yes)
                {
                    UpdateMediaTry();
                }
                return;
            }
            else if (Status == CommonOperations.enumVideoFilesStatus.MultipleVideoFiles ||
                Status == CommonOperations.enumVideoFilesStatus.MultipleVideoAndOtherFiles)
            {
                MessageBoxResult msgBoxRes;
                if (Status == CommonOperations.enumVideoFilesStatus.MultipleVideoFiles)
                {
                    msgBoxRes = CommonOperations.ShowMessageBox(StringHelper.VimeoMultipleVideoFileSelected,
                        "", MessageBoxImage.Asterisk, MessageBoxButton.YesNo);
                }
                else
                {
                    msgBoxRes = CommonOperations.ShowMessageBox(StringHelper.VimeoMultipleVideoFileAndOthers,
                        "", MessageBoxImage.Asterisk, MessageBoxButton.YesNo);
                }

                // On Yes the same project and file-type checks as OnExecuteCore run before it is
                // entered; OnExecuteCore then repeats them and moves to the first page.
                if (msgBoxRes == MessageBoxResult.Yes)
                {
                    if (CommonOperations.IsProjectFile(strWantedFilePath)) // check project validation
                    {
                        List<string> InvalidFilesInProject = CommonOperations.MakeMovie.InvalidFiles(strWantedFilePath);
                        if (InvalidFilesInProject.Count > 0)
                        {
                            CommonOperations.ShowMessageBox(StringHelper.VimeoInvalidProject, "", MessageBoxImage.Asterisk, MessageBoxButton.OK);
                            return;
                        }
                    }
                    else
                    {
                        if (CommonOperations.MakeMovie.GetFileType(strWantedFilePath) == FileType.FileType_None)
                        {
                            CommonOperations.ShowMessageBox(StringHelper.VimeoNoCodec, "", MessageBoxImage.Asterisk, MessageBoxButton.OK);
                            IsForceAbortExitDirectly = true;
                            this.Abort();
                            return;
                        }
                    }

                    this.OnExecuteCore();
                }
                return;
            }
            else if (Status == CommonOperations.enumVideoFilesStatus.VideoFile)
            {
                // A single video goes straight to OnExecuteCore. NoFiles, SystemError and any
                // other status make Next do nothing.
                this.OnExecuteCore();
                return;
            }
        }
        #endregion

        #region Update MediaTray
        private void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Tray changes only refresh the Next button when target media bases are set.
            if (this.TargetMediaBases != null)
            {
                UpdateMediaTry();
            }
        }
        /// <summary>
        /// The tray shows the items GetVideoFileStatus counts: videos, and project items whose path
        /// is a project file; every other media type is hidden.
        /// </summary>
        private bool TrayFilter(IMediaBase mediaBase)
        {
            if (mediaBase is IMediaItem)
            {
                IMediaItem item = mediaBase as IMediaItem;
                if (item.MediaType != MediaType.Project && item.MediaType != MediaType.Video)
                {
                    return false;
                }
                if (item.MediaType == MediaType.Project)
                {
                    if (CommonOperations.IsProjectFile(item.Uri))
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
            else
            {
                // Media bases that are not IMediaItem, such as groupings, stay visible only when
                // their type is Project.
                if (mediaBase.Type != MediaBaseType.Project)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Next is enabled only when the tray has items, the filtered view is not empty and the
        /// status includes at least one video. For example, a tray holding just one photo leaves
        /// Next disabled. If the workspace objects are missing, the button is left unchanged, and
        /// any exception is swallowed.
        /// </summary>
        private void UpdateMediaTry()
        {
            try
            {
                {
                    // check new item in tray if it has valid video file
                    bool hasVideo = false;
                    CommonOperations.enumVideoFilesStatus Status = GetViewFileStatus();
                    if (Status == CommonOperations.enumVideoFilesStatus.MultipleVideoAndOtherFiles ||
                        Status == CommonOperations.enumVideoFilesStatus.MultipleVideoFiles ||
                        Status == CommonOperations.enumVideoFilesStatus.VideoFile)
                    {
                        hasVideo = true;
                    }
                    if (_appService != null && _appService.WorkspaceController != null && _appService.WorkspaceController.MediaTrayItemCollection != null && _appService.WorkspaceController.MediaTrayItemCollection.View != null)
                    {
                        if (((ICollection<IMediaBase>)_appService.WorkspaceController.MediaTrayItemCollection).Count < 1 || _appService.WorkspaceController.MediaTrayItemCollection.View.IsEmpty || !hasVideo)
                        {
                            if (_NextActionItem != null)
                            {
                                _NextActionItem.IsEnabled = false;
                            }
                        }
                        else
                        {
                            if (_NextActionItem != null)
                            {
                                _NextActionItem.IsEnabled = true;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Status of the tray items that the purpose points at
        /// </summary>
        /// <returns></returns>
        private CommonOperations.enumVideoFilesStatus GetViewFileStatus()
        {

            // For Unspecified and Import, the filtered view is read, so TrayFilter decides what
            // counts. If the workspace objects are missing, or the purpose is anything other than
            // these and Contextual, the result falls through to SystemError.
            if (Purpose == ExecutePurpose.Unspecified ||
                Purpose == ExecutePurpose.Import)
            {
                List<IMediaBase> items = new List<IMediaBase>();
                if (_appService != null && _appService.WorkspaceController != null && _appService.WorkspaceController.MediaTrayItemCollection != null && _appService.WorkspaceController.MediaTrayItemCollection.View != null)
                {
                    foreach (IMediaBase mediabase in (_appService.WorkspaceController.MediaTrayItemCollection.View))
                    {
                        items.Add(mediabase);
                    }
                    return CommonOperations.GetVideoFileStatus(items);
                }
            }
            else if (Purpose == ExecutePurpose.Contextual)
            {
                return CommonOperations.GetVideoFileStatus(this.TargetMediaBases);
            }
            return CommonOperations.enumVideoFilesStatus.SystemError;
        }
        /// <summary>
        /// For other purposes, or when the workspace objects are missing, an empty list is passed
        /// to GetWantedVideoFilePath.
        /// </summary>
        private string GetViewWantedFilePath()
        {
            IList<IMediaBase> items = new List<IMediaBase>();
            if (Purpose == ExecutePurpose.Unspecified ||
                Purpose == ExecutePurpose.Import)
            {
                if (_appService != null && _appService.WorkspaceController != null && _appService.WorkspaceController.MediaTrayItemCollection != null && _appService.WorkspaceController.MediaTrayItemCollection.View != null)
                    foreach (IMediaBase mediabase in (_appService.WorkspaceController.MediaTrayItemCollection.View))
                    {
                        items.Add(mediabase);
                    }
            }
            else if (Purpose == ExecutePurpose.Contextual)
            {
                items = TargetMediaBases;
            }
            return CommonOperations.GetWantedVideoFilePath(items);
        }
        private void SetWantedFile(string strWantedFilePath)
        {
            // Clearing first keeps a single upload entry per run. OnCleanup later walks these
            // entries to empty their destination folders.
            CommonOperations.UploadVideoInfos.Clear();
            CommonOperations.UploadVideoInfo item = new CommonOperations.UploadVideoInfo();
            // For a documents root of D:\Docs this gives D:\Docs\My PublishVimeo\UploadTemp. The
            // folder is not created here.
            item.strDestFolder = base.AppService.GoldenGateEnvironService.GetDocumentsRootPath() + "\\My PublishVimeo\\UploadTemp";
            item.strSourceFilePath = strWantedFilePath;
            CommonOperations.UploadVideoInfos.Add(item);
            // The Vimeo API also receives the path directly, alongside the upload list entry.
            CommonOperations.VimeoApi.CurrentUploadFilePath = strWantedFilePath;
        }
        #endregion

        #region Cancel Operation
        public override void Abort()
        {
            // The user is asked to confirm only when the tray view still holds items and no forced
            // exit was requested. Answering No leaves the plugin running with everything still
            // hooked.
            if (!base.AppService.WorkspaceController.MediaTrayItemCollection.View.IsEmpty && !IsForceAbortExitDirectly)
            {
                MessageBoxResult msgBoxRes = CommonOperations.ShowMessageBox(StringHelper.VimeoCancelUpload,
                    "", MessageBoxImage.Asterisk, MessageBoxButton.YesNo);
                if (msgBoxRes == MessageBoxResult.Yes)
                {
                    this.OnAbortCore();
                    this.OnCleanup();
                    this.OnNotifyAborted();
                }
            }
            else
            {
                this.OnAbortCore();
                this.OnCleanup();
                this.OnNotifyAborted();
                // OnCleanup has already cleared the flag at this point; it is cleared again after
                // the forced path.
                IsForceAbortExitDirectly = false;
            }
        }
        #endregion

        /// <summary>
        /// Cleanup the plugin
        /// </summary>
        protected override void OnCleanup()
        {
            // Undoes the hookups made in OnExecuteCore so a later run does not receive duplicate
            // events.
            base.OnCleanup();
            IsForceAbortExitDirectly = false;

            #region workspace tray item filter
            base.AppService.WorkspaceController.MediaTrayItemCollection.View.CollectionChanged -= View_CollectionChanged;
            // Removing the filter lets the tray show every media type again.
            _appService.WorkspaceController.MediaTrayItemCollection.TrayFilter = null;
            #endregion

            #region focus
            System.Windows.Application.Current.MainWindow.LostFocus -= MainWindow_LostFocus;
            #endregion

            #region Vimeo Api
            CommonOperations.VimeoApi.VimeoAgentCallback -= ((Page3_Upload)Pages[2]).VimeoApi_VimeoAgentCallback;
            #endregion

            #region Vimeo Make Movie
            CommonOperations.MakeMovie.MakeMovieProgressChanged -= ((Page3_Upload)Pages[2]).MakeMovie_MakeMovieProgressChanged;
            #endregion

            #region Delete all temporary files
            // Only files directly inside each destination folder are deleted; subfolders are left.
            // A missing folder or a locked file is ignored so the remaining files and folders are
            // still processed.
            for (int i = 0; i < CommonOperations.UploadVideoInfos.Count; i++)
            {
                try
                {
                    string[] aryRemainFiles = System.IO.Directory.GetFiles(CommonOperations.UploadVideoInfos[i].strDestFolder);
                    for (int j = 0; j < aryRemainFiles.Length; j++)
                    {
                        try
                        {
                            System.IO.File.Delete(aryRemainFiles[j]);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            #endregion Delete all temporary files

            // Runs last because the temp-file loop above still reads
            // CommonOperations.UploadVideoInfos; the next OnExecuteCore calls Init again.
            CommonOperations.Uninit();
        }
        #endregion Methods
    }
}
