namespace SkyManager
{
    public partial class PhotoEditPage
    {
        internal Microsoft.Phone.Shell.ApplicationBarIconButton SaveButton;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton CancelButton;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton AcceptCropButton;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton CancelCropButton;
        internal Microsoft.Phone.Shell.ApplicationBarMenuItem ResetMenuItem;
        internal System.Windows.Controls.Grid cropHostGrid;
        internal System.Windows.Controls.Grid overlayGrid;
        internal Telerik.Windows.Controls.SlideView.PanAndZoomImage photoViewer;
        internal System.Windows.Controls.TextBlock statusText;
        internal System.Windows.Controls.Grid progressGrid;
        internal System.Windows.Controls.Button backButton;
        internal System.Windows.Controls.Button uploadNowButton;
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/skymanager;component/edit.xaml", System.UriKind.Relative));
            SaveButton = (Microsoft.Phone.Shell.ApplicationBarIconButton)FindName("SaveButton");
            CancelButton = (Microsoft.Phone.Shell.ApplicationBarIconButton)FindName("CancelButton");
            AcceptCropButton = (Microsoft.Phone.Shell.ApplicationBarIconButton)FindName("AcceptCropButton");
            CancelCropButton = (Microsoft.Phone.Shell.ApplicationBarIconButton)FindName("CancelCropButton");
            ResetMenuItem = (Microsoft.Phone.Shell.ApplicationBarMenuItem)FindName("ResetMenuItem");
            cropHostGrid = (System.Windows.Controls.Grid)FindName("cropHostGrid");
            overlayGrid = (System.Windows.Controls.Grid)FindName("overlayGrid");
            photoViewer = (Telerik.Windows.Controls.SlideView.PanAndZoomImage)FindName("photoViewer");
            statusText = (System.Windows.Controls.TextBlock)FindName("statusText");
            progressGrid = (System.Windows.Controls.Grid)FindName("progressGrid");
            backButton = (System.Windows.Controls.Button)FindName("backButton");
            uploadNowButton = (System.Windows.Controls.Button)FindName("uploadNowButton");
        }
    }
}
