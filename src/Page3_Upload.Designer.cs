namespace Cyrofen.GoldenGate.Share.PublishVimeo
{
    /// <summary>
    /// Page3_Upload
    /// </summary>
    public partial class Page3_Upload : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        internal System.Windows.Controls.Grid gridUrlBackground;
        internal System.Windows.Controls.StackPanel spUploadFinishInfo;
        internal System.Windows.Controls.TextBlock tbMyVideo;
        internal System.Windows.Controls.TextBlock tbMyVideosUrl;
        internal System.Windows.Controls.TextBlock tbWatch;
        internal System.Windows.Controls.TextBlock tbWatchUrl;
        internal System.Windows.Controls.TextBlock tbRemindInfo;
        internal System.Windows.Controls.StackPanel spRunningInfo;
        internal System.Windows.Controls.ProgressBar pbUploadStatus;
        internal System.Windows.Controls.TextBlock tbUploadStatus;
        internal System.Windows.Controls.Button btnCancel;
        internal System.Windows.Controls.Separator sp2;
        internal System.Windows.Controls.Button btnDone;

        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/PublishVimeo;component/usercontrols/page3_upload.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\UserControls\Page3_Upload.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
            this.gridUrlBackground = ((System.Windows.Controls.Grid)(target));
            return;
            case 2:
            this.spUploadFinishInfo = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 3:
            this.tbMyVideo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 4:
            this.tbMyVideosUrl = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 5:
            this.tbWatch = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 6:
            this.tbWatchUrl = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 7:
            this.tbRemindInfo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 8:
            this.spRunningInfo = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 9:
            this.pbUploadStatus = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 10:
            this.tbUploadStatus = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 11:
            this.btnCancel = ((System.Windows.Controls.Button)(target));
            return;
            case 12:
            this.sp2 = ((System.Windows.Controls.Separator)(target));
            return;
            case 13:
            this.btnDone = ((System.Windows.Controls.Button)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
