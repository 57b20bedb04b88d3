// Stand-in of the GoldenGate media host's plug-in base class: how the host initializes, executes,
// aborts and closes a plug-in. Not the host itself.
using System.Collections.Generic;
using System.Windows.Media;
using Cyrofen.GoldenGate.DataModel.UVS;

namespace Cyrofen.GoldenGate.PluginCommon
{
    public abstract class MediaPluginBase
    {
        protected string _title;
        protected string _description;
        protected ImageSource _thumbnail;
        protected ActionItem _CancelActionItem = new ActionItem();
        protected ActionItem _NextActionItem = new ActionItem();
        protected AppService _appService;

        protected MediaPluginBase()
        {
            _CancelActionItem.ClickHandler += delegate { Abort(); };
        }

        public string Title
        {
            get { return _title; }
        }

        public string Description
        {
            get { return _description; }
        }

        public ImageSource Thumbnail
        {
            get { return _thumbnail; }
        }

        public AppService AppService
        {
            get { return _appService; }
        }

        public ExecutePurpose Purpose { get; private set; }

        public IList<IMediaBase> TargetMediaBases { get; private set; }

        /// <summary>
        /// Called by the host once, after it created the plug-in.
        /// </summary>
        public bool Initialize(AppService appService)
        {
            _appService = appService;
            return InitializeCore();
        }

        /// <summary>
        /// Called by the host when the user starts the plug-in.
        /// </summary>
        public void Execute(ExecutePurpose purpose, IList<IMediaBase> targets)
        {
            Purpose = purpose;
            TargetMediaBases = targets;
            _appService.ShowActionItems(_CancelActionItem, _NextActionItem);
            PrepareWorkspaceControl(_appService.WorkspaceController);
            OnExecuteCore();
        }

        protected virtual void PrepareWorkspaceControl(IWorkspaceController workspaceController)
        {
        }

        /// <summary>
        /// Returns true when the host must show msg for this selection before it executes.
        /// </summary>
        public virtual bool IsFilterMsg(IMediaTrayCollection items, ref string msg)
        {
            return false;
        }

        protected virtual bool InitializeCore()
        {
            return true;
        }

        protected abstract void OnExecuteCore();

        public virtual void Abort()
        {
            OnAbortCore();
            OnCleanup();
            OnNotifyAborted();
        }

        protected virtual void OnAbortCore()
        {
        }

        protected virtual void OnCleanup()
        {
        }

        /// <summary>
        /// The host leaves the plug-in and shows its tray again.
        /// </summary>
        protected void OnNotifyAborted()
        {
            _appService.Navigate(null, WorkspaceTrayState.Expanded);
        }

        public void Close()
        {
            OnCleanup();
            OnNotifyAborted();
        }
    }
}
