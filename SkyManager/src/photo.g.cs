namespace SkyManager
{
    public partial class photo
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal Telerik.Windows.Controls.RadSlideView SlideView;
        internal System.Windows.Controls.Grid StatusGrid;
        internal System.Windows.Controls.Grid OverlayPanel;
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/skymanager;component/photo.xaml", System.UriKind.Relative));
            LayoutRoot = (System.Windows.Controls.Grid)FindName("LayoutRoot");
            SlideView = (Telerik.Windows.Controls.RadSlideView)FindName("SlideView");
            StatusGrid = (System.Windows.Controls.Grid)FindName("StatusGrid");
            OverlayPanel = (System.Windows.Controls.Grid)FindName("OverlayPanel");
        }
    }
}
