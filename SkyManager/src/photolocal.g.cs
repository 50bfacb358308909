namespace SkyManager
{
    public partial class photolocal
    {
        internal System.Windows.Controls.Grid mainGrid;
        internal System.Windows.Controls.TextBlock bulkText;
        internal System.Windows.Controls.Grid jumpListHost;
        internal Telerik.Windows.Controls.RadJumpList groupJumpList;
        internal Telerik.Windows.Controls.RadSlideView slideView;
        internal System.Windows.Controls.Grid dimImage;
        internal System.Windows.Controls.Grid overlayGrid;
        internal System.Windows.Controls.Grid actionGrid;
        internal System.Windows.Controls.CheckBox uploadCheckBox;
        internal System.Windows.Controls.StackPanel cropPanel;
        internal System.Windows.Controls.StackPanel folderPanel;
        internal System.Windows.Controls.Button folderButton;
        internal System.Windows.Controls.TextBlock statusText;
        internal System.Windows.Controls.Grid busyGrid;
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/skymanager;component/photolocal.xaml", System.UriKind.Relative));
            mainGrid = (System.Windows.Controls.Grid)FindName("mainGrid");
            bulkText = (System.Windows.Controls.TextBlock)FindName("bulkText");
            jumpListHost = (System.Windows.Controls.Grid)FindName("jumpListHost");
            groupJumpList = (Telerik.Windows.Controls.RadJumpList)FindName("groupJumpList");
            slideView = (Telerik.Windows.Controls.RadSlideView)FindName("slideView");
            dimImage = (System.Windows.Controls.Grid)FindName("dimImage");
            overlayGrid = (System.Windows.Controls.Grid)FindName("overlayGrid");
            actionGrid = (System.Windows.Controls.Grid)FindName("actionGrid");
            uploadCheckBox = (System.Windows.Controls.CheckBox)FindName("uploadCheckBox");
            cropPanel = (System.Windows.Controls.StackPanel)FindName("cropPanel");
            folderPanel = (System.Windows.Controls.StackPanel)FindName("folderPanel");
            folderButton = (System.Windows.Controls.Button)FindName("folderButton");
            statusText = (System.Windows.Controls.TextBlock)FindName("statusText");
            busyGrid = (System.Windows.Controls.Grid)FindName("busyGrid");
        }
    }
}
