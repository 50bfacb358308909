namespace SkyManager
{
    public partial class trial
    {
        internal System.Windows.Media.Animation.Storyboard ExitStoryboard;
        internal System.Windows.Media.Animation.Storyboard LoadingStoryboard;
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.TextBlock FullVersionText;
        internal System.Windows.Controls.TextBlock PriceText;
        internal System.Windows.Controls.Grid SaleBadgePath;
        internal System.Windows.Controls.TextBlock SalePriceText;
        internal System.Windows.Controls.Grid PremiumBadgePath;
        internal System.Windows.Controls.TextBlock SaleDetailText;
        internal System.Windows.Controls.Grid PurchaseGrid;
        internal System.Windows.Controls.TextBlock BuyNowText;
        internal System.Windows.Controls.Button PurchaseButton;
        internal System.Windows.Controls.ListBox AppList;
        internal System.Windows.Controls.Button BackButton;
        internal System.Windows.Controls.Grid BrowserPanel;
        internal System.Windows.Controls.TextBox UrlTextBox;
        internal System.Windows.Controls.TextBlock HintText;
        internal System.Windows.Controls.ProgressBar PaypalIndicator;
        internal Microsoft.Phone.Controls.WebBrowser PaymentBrowser;
        internal System.Windows.Controls.Grid OverlayPanel;
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/skymanager;component/Trial.xaml", System.UriKind.Relative));
            ExitStoryboard = (System.Windows.Media.Animation.Storyboard)FindName("ExitStoryboard");
            LoadingStoryboard = (System.Windows.Media.Animation.Storyboard)FindName("LoadingStoryboard");
            LayoutRoot = (System.Windows.Controls.Grid)FindName("LayoutRoot");
            FullVersionText = (System.Windows.Controls.TextBlock)FindName("FullVersionText");
            PriceText = (System.Windows.Controls.TextBlock)FindName("PriceText");
            SaleBadgePath = (System.Windows.Controls.Grid)FindName("SaleBadgePath");
            SalePriceText = (System.Windows.Controls.TextBlock)FindName("SalePriceText");
            PremiumBadgePath = (System.Windows.Controls.Grid)FindName("PremiumBadgePath");
            SaleDetailText = (System.Windows.Controls.TextBlock)FindName("SaleDetailText");
            PurchaseGrid = (System.Windows.Controls.Grid)FindName("PurchaseGrid");
            BuyNowText = (System.Windows.Controls.TextBlock)FindName("BuyNowText");
            PurchaseButton = (System.Windows.Controls.Button)FindName("PurchaseButton");
            AppList = (System.Windows.Controls.ListBox)FindName("AppList");
            BackButton = (System.Windows.Controls.Button)FindName("BackButton");
            BrowserPanel = (System.Windows.Controls.Grid)FindName("BrowserPanel");
            UrlTextBox = (System.Windows.Controls.TextBox)FindName("UrlTextBox");
            HintText = (System.Windows.Controls.TextBlock)FindName("HintText");
            PaypalIndicator = (System.Windows.Controls.ProgressBar)FindName("PaypalIndicator");
            PaymentBrowser = (Microsoft.Phone.Controls.WebBrowser)FindName("PaymentBrowser");
            OverlayPanel = (System.Windows.Controls.Grid)FindName("OverlayPanel");
        }
    }
}
