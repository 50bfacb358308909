namespace SkyManager
{
    public partial class MainPage
    {
        internal System.Windows.Media.Animation.Storyboard modeStoryboard;
        internal System.Windows.Controls.Grid contentGrid;
        internal System.Windows.Controls.Image navigationIcon;
        internal System.Windows.Controls.TextBlock breadcrumbText;
        internal System.Windows.Controls.TextBlock titleText;
        internal Telerik.Windows.Controls.RadDataBoundListBox photoList;
        internal Telerik.Windows.Controls.RadContextMenu contextMenu;
        internal System.Windows.Controls.StackPanel actionPanel;
        internal System.Windows.Controls.TextBlock actionHintText;
        internal System.Windows.Controls.TextBlock selectionCountText;
        internal System.Windows.Controls.Button primaryActionButton;
        internal System.Windows.Controls.Button secondaryActionButton;
        internal System.Windows.Controls.StackPanel createFolderPanel;
        internal System.Windows.Controls.TextBox folderNameBox;
        internal System.Windows.Controls.Button createFolderButton;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton IconButtonFirst;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton IconButtonSecond;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton IconButtonThird;
        internal Microsoft.Phone.Shell.ApplicationBarMenuItem MenuItemFirst;
        internal Microsoft.Phone.Shell.ApplicationBarMenuItem MenuItemSecond;
        internal Microsoft.Phone.Shell.ApplicationBarMenuItem MenuItemThird;
        internal Microsoft.Phone.Shell.ApplicationBarMenuItem MenuItemFourth;
        internal Microsoft.Phone.Shell.ApplicationBarMenuItem MenuItemFifth;
        internal Microsoft.Phone.Shell.ApplicationBarMenuItem MenuItemSixth;
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/skymanager;component/MainPage.xaml", System.UriKind.Relative));
            modeStoryboard = (System.Windows.Media.Animation.Storyboard)FindName("modeStoryboard");
            contentGrid = (System.Windows.Controls.Grid)FindName("contentGrid");
            navigationIcon = (System.Windows.Controls.Image)FindName("navigationIcon");
            breadcrumbText = (System.Windows.Controls.TextBlock)FindName("breadcrumbText");
            titleText = (System.Windows.Controls.TextBlock)FindName("titleText");
            photoList = (Telerik.Windows.Controls.RadDataBoundListBox)FindName("photoList");
            contextMenu = (Telerik.Windows.Controls.RadContextMenu)FindName("contextMenu");
            actionPanel = (System.Windows.Controls.StackPanel)FindName("actionPanel");
            actionHintText = (System.Windows.Controls.TextBlock)FindName("actionHintText");
            selectionCountText = (System.Windows.Controls.TextBlock)FindName("selectionCountText");
            primaryActionButton = (System.Windows.Controls.Button)FindName("primaryActionButton");
            secondaryActionButton = (System.Windows.Controls.Button)FindName("secondaryActionButton");
            createFolderPanel = (System.Windows.Controls.StackPanel)FindName("createFolderPanel");
            folderNameBox = (System.Windows.Controls.TextBox)FindName("folderNameBox");
            createFolderButton = (System.Windows.Controls.Button)FindName("createFolderButton");
            IconButtonFirst = (Microsoft.Phone.Shell.ApplicationBarIconButton)FindName("IconButtonFirst");
            IconButtonSecond = (Microsoft.Phone.Shell.ApplicationBarIconButton)FindName("IconButtonSecond");
            IconButtonThird = (Microsoft.Phone.Shell.ApplicationBarIconButton)FindName("IconButtonThird");
            MenuItemFirst = (Microsoft.Phone.Shell.ApplicationBarMenuItem)FindName("MenuItemFirst");
            MenuItemSecond = (Microsoft.Phone.Shell.ApplicationBarMenuItem)FindName("MenuItemSecond");
            MenuItemThird = (Microsoft.Phone.Shell.ApplicationBarMenuItem)FindName("MenuItemThird");
            MenuItemFourth = (Microsoft.Phone.Shell.ApplicationBarMenuItem)FindName("MenuItemFourth");
            MenuItemFifth = (Microsoft.Phone.Shell.ApplicationBarMenuItem)FindName("MenuItemFifth");
            MenuItemSixth = (Microsoft.Phone.Shell.ApplicationBarMenuItem)FindName("MenuItemSixth");
        }
    }
}
