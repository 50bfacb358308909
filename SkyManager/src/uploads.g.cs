namespace SkyManager
{
    public partial class uploads
    {
        internal System.Windows.Controls.Grid rootGrid;
        internal Microsoft.Phone.Controls.Pivot mainPivot;
        internal System.Windows.Controls.TextBlock summaryText;
        internal System.Windows.Controls.Button actionButton;
        internal Telerik.Windows.Controls.RadToggleSwitch backgroundSwitch;
        internal System.Windows.Controls.TextBlock uploadedCountText;
        internal System.Windows.Controls.TextBlock queuedCountText;
        internal System.Windows.Controls.Button resetButton;
        internal System.Windows.Controls.TextBlock timeText;
        internal System.Windows.Controls.TextBlock uploadStatusText;
        internal System.Windows.Controls.TextBlock pendingInfoText;
        internal System.Windows.Controls.TextBlock uploadedInfoText;
        internal System.Windows.Controls.TextBlock queuedInfoText;
        internal System.Windows.Controls.TextBlock ignoredInfoText;
        internal System.Windows.Controls.Button flushButton;
        internal System.Windows.Controls.StackPanel confirmPanel;
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/skymanager;component/uploads.xaml", System.UriKind.Relative));
            rootGrid = (System.Windows.Controls.Grid)FindName("rootGrid");
            mainPivot = (Microsoft.Phone.Controls.Pivot)FindName("mainPivot");
            summaryText = (System.Windows.Controls.TextBlock)FindName("summaryText");
            actionButton = (System.Windows.Controls.Button)FindName("actionButton");
            backgroundSwitch = (Telerik.Windows.Controls.RadToggleSwitch)FindName("backgroundSwitch");
            uploadedCountText = (System.Windows.Controls.TextBlock)FindName("uploadedCountText");
            queuedCountText = (System.Windows.Controls.TextBlock)FindName("queuedCountText");
            resetButton = (System.Windows.Controls.Button)FindName("resetButton");
            timeText = (System.Windows.Controls.TextBlock)FindName("timeText");
            uploadStatusText = (System.Windows.Controls.TextBlock)FindName("uploadStatusText");
            pendingInfoText = (System.Windows.Controls.TextBlock)FindName("pendingInfoText");
            uploadedInfoText = (System.Windows.Controls.TextBlock)FindName("uploadedInfoText");
            queuedInfoText = (System.Windows.Controls.TextBlock)FindName("queuedInfoText");
            ignoredInfoText = (System.Windows.Controls.TextBlock)FindName("ignoredInfoText");
            flushButton = (System.Windows.Controls.Button)FindName("flushButton");
            confirmPanel = (System.Windows.Controls.StackPanel)FindName("confirmPanel");
        }
    }
}
