namespace Cyrofen.GoldenGate.Share.PublishVimeo
{
    /// <summary>
    /// MainHost
    /// </summary>
    public partial class MainHost : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        internal MainHost UserControl;
        internal System.Windows.Controls.Frame HostFrame;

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
            System.Uri resourceLocater = new System.Uri("/PublishVimeo;component/usercontrols/mainhost.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\UserControls\MainHost.xaml"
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
            this.UserControl = ((MainHost)(target));
            return;
            case 2:
            this.HostFrame = ((System.Windows.Controls.Frame)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
