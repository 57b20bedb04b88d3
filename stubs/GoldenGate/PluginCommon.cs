// Stand-in of the GoldenGate media host's plug-in API: the attribute, enums, action items and the
// workspace tray that plug-ins see. Not the host itself; only what the plug-in and the example call.
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using Cyrofen.GoldenGate.DataModel.UVS;

namespace Cyrofen.GoldenGate.PluginCommon
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginInfoAttribute : Attribute
    {
        public PluginInfoAttribute(string category, string id)
        {
            Category = category;
            Id = id;
        }

        public string Category { get; private set; }
        public string Id { get; private set; }
    }

    public enum ExecutePurpose
    {
        Unspecified,
        Import,
        Contextual,
        EasyShareQuickRender
    }

    public enum WorkspaceTrayState
    {
        Expanded,
        Collapsed
    }

    public enum MediaFilterMode
    {
        Unfiltered,
        Filtered
    }

    /// <summary>
    /// A button of the host's working tray; the host's button follows Title, Description and
    /// IsEnabled, and raises ClickHandler when clicked.
    /// </summary>
    public class ActionItem : INotifyPropertyChanged
    {
        private string _title;
        private string _description;
        private bool _isEnabled = true;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ClickHandler;

        public string Title
        {
            get { return _title; }
            set { _title = value; Changed("Title"); }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; Changed("Description"); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; Changed("IsEnabled"); }
        }

        public void PerformClick()
        {
            if (ClickHandler != null)
            {
                ClickHandler(this, EventArgs.Empty);
            }
        }

        private void Changed(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    public interface IMediaTrayCollection : IList<IMediaBase>
    {
        ICollectionView View { get; }
        Predicate<IMediaBase> TrayFilter { get; set; }
    }

    public interface IWorkspaceController
    {
        IMediaTrayCollection MediaTrayItemCollection { get; }
        MediaFilterMode FilterMode { get; set; }
    }

    /// <summary>
    /// The workspace tray: its View shows the items that TrayFilter accepts, or all of them.
    /// </summary>
    public class MediaTrayCollection : ObservableCollection<IMediaBase>, IMediaTrayCollection
    {
        private ListCollectionView _view;
        private Predicate<IMediaBase> _trayFilter;

        public ICollectionView View
        {
            get
            {
                if (_view == null)
                {
                    _view = new ListCollectionView(this);
                }
                return _view;
            }
        }

        public Predicate<IMediaBase> TrayFilter
        {
            get { return _trayFilter; }
            set
            {
                _trayFilter = value;
                View.Filter = value == null ? (Predicate<object>)null : item => value((IMediaBase)item);
            }
        }
    }

    public class WorkspaceController : IWorkspaceController
    {
        private readonly MediaTrayCollection _tray = new MediaTrayCollection();

        public IMediaTrayCollection MediaTrayItemCollection
        {
            get { return _tray; }
        }

        public MediaFilterMode FilterMode { get; set; }
    }
}
