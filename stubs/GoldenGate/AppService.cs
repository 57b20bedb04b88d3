// Stand-in of the GoldenGate media host: the services a plug-in reaches through AppService, and a
// plain host window (the tray, the plug-in's entry, the working tray's buttons and the area that
// Navigate fills). Not the host itself; only what the plug-in and the example call.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Cyrofen.GoldenGate.DataModel.UVS;

namespace Cyrofen.GoldenGate.PluginCommon
{
    public class AppService
    {
        private readonly HostWindow _window;

        public AppService(HostWindow window)
        {
            _window = window;
            WorkspaceController = new WorkspaceController();
            BusyCursor = new BusyCursor();
            MessageBox = new HostMessageBox();
            GoldenGateEnvironService = new GoldenGateEnvironService();
            window.Attach(this);
        }

        public IWorkspaceController WorkspaceController { get; private set; }
        public BusyCursor BusyCursor { get; private set; }
        public HostMessageBox MessageBox { get; private set; }
        public GoldenGateEnvironService GoldenGateEnvironService { get; private set; }

        /// <summary>
        /// Only stands for the host window's glass frame; the stand-in keeps the value.
        /// </summary>
        public bool EnableAeroGlassFrame { get; set; }

        /// <summary>
        /// Shows control in the host window; Collapsed hides the tray list, Expanded shows it; null
        /// leaves the plug-in.
        /// </summary>
        public void Navigate(UIElement control, WorkspaceTrayState state)
        {
            _window.ShowWorkArea(control, state);
        }

        public void OpenUrl(Uri uri)
        {
            Process.Start(uri.AbsoluteUri);
        }

        internal void ShowActionItems(params ActionItem[] items)
        {
            _window.ShowActionItems(items);
        }
    }

    public class BusyCursor
    {
        public void Show()
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Close()
        {
            Mouse.OverrideCursor = null;
        }
    }

    public class GoldenGateEnvironService
    {
        public string GetDocumentsRootPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }
    }

    /// <summary>
    /// The host's message window: one at a time, and Close() dismisses the open one, which then
    /// answers as if its window had been closed (OK, No or Cancel).
    /// </summary>
    public class HostMessageBox
    {
        private Window _window;

        public MessageBoxResult Show(string message, string caption, MessageBoxImage icon, MessageBoxButton button)
        {
            MessageBoxResult result = button == MessageBoxButton.OK ? MessageBoxResult.OK
                : button == MessageBoxButton.YesNo ? MessageBoxResult.No : MessageBoxResult.Cancel;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Window window = new Window
            {
                Title = caption,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible ? Application.Current.MainWindow : null,
                Content = new StackPanel
                {
                    Margin = new Thickness(12),
                    Children = { new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(0, 0, 0, 12) }, buttons }
                }
            };
            List<MessageBoxResult> answers = new List<MessageBoxResult>();
            if (button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel)
            {
                answers.Add(MessageBoxResult.Yes);
                answers.Add(MessageBoxResult.No);
            }
            else
            {
                answers.Add(MessageBoxResult.OK);
            }
            if (button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel)
            {
                answers.Add(MessageBoxResult.Cancel);
            }
            foreach (MessageBoxResult answer in answers)
            {
                MessageBoxResult chosen = answer;
                Button b = new Button { Content = answer.ToString(), MinWidth = 75, Margin = new Thickness(4, 0, 0, 0) };
                b.Click += delegate { result = chosen; window.Close(); };
                buttons.Children.Add(b);
            }
            _window = window;
            window.ShowDialog();
            if (_window == window)
            {
                _window = null;
            }
            return result;
        }

        public void Close()
        {
            if (_window != null)
            {
                _window.Close();
                _window = null;
            }
        }
    }

    /// <summary>
    /// The host window: the workspace tray with its Add button, the plug-in's entry, the working
    /// tray's buttons and the area that Navigate fills.
    /// </summary>
    public class HostWindow : Window
    {
        private readonly ListBox _trayList = new ListBox();
        private readonly Button _addButton = new Button { Content = "Add...", Margin = new Thickness(4) };
        private readonly Button _pluginEntry = new Button { Margin = new Thickness(4) };
        private readonly StackPanel _workingTray = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        private readonly ContentControl _workArea = new ContentControl();
        private AppService _appService;
        private Func<MediaPluginBase> _createPlugin;
        private MediaPluginBase _plugin;
        private bool _pluginInitialized;

        public HostWindow()
        {
            Title = "GoldenGate";
            Width = 960;
            Height = 640;
            DockPanel tray = new DockPanel { Width = 260 };
            DockPanel.SetDock(_addButton, Dock.Bottom);
            DockPanel.SetDock(_pluginEntry, Dock.Top);
            tray.Children.Add(_pluginEntry);
            tray.Children.Add(_addButton);
            tray.Children.Add(_trayList);
            DockPanel.SetDock(tray, Dock.Left);
            DockPanel.SetDock(_workingTray, Dock.Bottom);
            DockPanel root = new DockPanel();
            root.Children.Add(tray);
            root.Children.Add(_workingTray);
            root.Children.Add(_workArea);
            Content = root;
            _addButton.Click += AddButton_Click;
            _pluginEntry.Click += PluginEntry_Click;
        }

        /// <summary>
        /// Loads the plug-in and shows its entry; the host loads it anew for each run.
        /// </summary>
        public void AddPlugin(Func<MediaPluginBase> createPlugin)
        {
            _createPlugin = createPlugin;
            LoadPlugin();
            StackPanel entry = new StackPanel { Orientation = Orientation.Horizontal };
            entry.Children.Add(new Image { Source = _plugin.Thumbnail, Width = 32, Height = 32 });
            entry.Children.Add(new TextBlock { Text = _plugin.Title, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 0, 0, 0) });
            _pluginEntry.Content = entry;
            _pluginEntry.ToolTip = _plugin.Description;
        }

        internal void Attach(AppService appService)
        {
            _appService = appService;
            _trayList.ItemsSource = appService.WorkspaceController.MediaTrayItemCollection.View;
        }

        internal void ShowActionItems(ActionItem[] items)
        {
            _workingTray.Children.Clear();
            foreach (ActionItem item in items)
            {
                ActionItem clicked = item;
                Button b = new Button { MinWidth = 75, Margin = new Thickness(4), DataContext = item };
                b.SetBinding(ContentControl.ContentProperty, "Title");
                b.SetBinding(UIElement.IsEnabledProperty, "IsEnabled");
                b.SetBinding(FrameworkElement.ToolTipProperty, "Description");
                b.Click += delegate { clicked.PerformClick(); };
                _workingTray.Children.Add(b);
            }
        }

        internal void ShowWorkArea(UIElement control, WorkspaceTrayState state)
        {
            _workArea.Content = control;
            bool trayShown = control == null || state == WorkspaceTrayState.Expanded;
            _trayList.Visibility = trayShown ? Visibility.Visible : Visibility.Collapsed;
            _addButton.Visibility = _trayList.Visibility;
            _pluginEntry.Visibility = control == null ? Visibility.Visible : Visibility.Collapsed;
            if (control == null)
            {
                _workingTray.Children.Clear();
                _plugin = null;
            }
        }

        private void LoadPlugin()
        {
            _plugin = _createPlugin();
            _pluginInitialized = _plugin.Initialize(_appService);
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true };
            if (dialog.ShowDialog(this) == true)
            {
                foreach (string path in dialog.FileNames)
                {
                    _appService.WorkspaceController.MediaTrayItemCollection.Add(new MediaItem(path));
                }
            }
        }

        private void PluginEntry_Click(object sender, RoutedEventArgs e)
        {
            // A plug-in whose Initialize failed is loaded again, and is not executed while it fails.
            if (_plugin == null || !_pluginInitialized)
            {
                LoadPlugin();
            }
            if (!_pluginInitialized)
            {
                return;
            }
            IMediaTrayCollection tray = _appService.WorkspaceController.MediaTrayItemCollection;
            string msg = "";
            if (_plugin.IsFilterMsg(tray, ref msg))
            {
                _appService.MessageBox.Show(msg, _plugin.Title, MessageBoxImage.Information, MessageBoxButton.OK);
            }
            _plugin.Execute(ExecutePurpose.Unspecified, tray);
        }
    }
}
