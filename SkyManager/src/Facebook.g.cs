namespace SkyManager
{
    public partial class Facebook
    {
        internal System.Windows.Media.Animation.Storyboard LoadStoryboard;
        internal System.Windows.Controls.Grid LayoutRoot;
        internal Microsoft.Phone.Controls.WebBrowser LoginBrowser;
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/skymanager;component/Facebook.xaml", System.UriKind.Relative));
            LoadStoryboard = (System.Windows.Media.Animation.Storyboard)FindName("LoadStoryboard");
            LayoutRoot = (System.Windows.Controls.Grid)FindName("LayoutRoot");
            LoginBrowser = (Microsoft.Phone.Controls.WebBrowser)FindName("LoginBrowser");
        }
    }
}
