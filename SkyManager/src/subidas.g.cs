namespace SkyManager
{
    public partial class subidas
    {
        internal System.Windows.Controls.StackPanel LayoutRoot;
        internal System.Windows.Controls.ListBox FileList;
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/skymanager;component/subidas.xaml", System.UriKind.Relative));
            LayoutRoot = (System.Windows.Controls.StackPanel)FindName("LayoutRoot");
            FileList = (System.Windows.Controls.ListBox)FindName("FileList");
        }
    }
}
