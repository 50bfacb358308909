namespace SkyManager
{
    public partial class decide
    {
        internal System.Windows.Controls.StackPanel ContentPanel;
        internal System.Windows.Controls.TextBlock DimensionsText;
        internal System.Windows.Controls.TextBlock FileSizeText;
        internal System.Windows.Controls.Image SourceImage;
        internal System.Windows.Controls.TextBlock ResizedDimensionsText;
        internal System.Windows.Controls.TextBlock ResizedSizeText;
        internal System.Windows.Controls.Image ResizedImage;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton PickButton;
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/skymanager;component/decide.xaml", System.UriKind.Relative));
            ContentPanel = (System.Windows.Controls.StackPanel)FindName("ContentPanel");
            DimensionsText = (System.Windows.Controls.TextBlock)FindName("DimensionsText");
            FileSizeText = (System.Windows.Controls.TextBlock)FindName("FileSizeText");
            SourceImage = (System.Windows.Controls.Image)FindName("SourceImage");
            ResizedDimensionsText = (System.Windows.Controls.TextBlock)FindName("ResizedDimensionsText");
            ResizedSizeText = (System.Windows.Controls.TextBlock)FindName("ResizedSizeText");
            ResizedImage = (System.Windows.Controls.Image)FindName("ResizedImage");
            PickButton = (Microsoft.Phone.Shell.ApplicationBarIconButton)FindName("PickButton");
        }
    }
}
