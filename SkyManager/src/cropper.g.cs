namespace SkyManager
{
    public partial class cropper
    {
        internal System.Windows.Controls.Grid RootGrid;
        internal System.Windows.Shapes.Polygon CropHole;
        internal System.Windows.Shapes.Polygon ShadeRight;
        internal System.Windows.Shapes.Polygon ShadeTop;
        internal System.Windows.Shapes.Polygon ShadeBottom;
        internal System.Windows.Shapes.Rectangle HandleTopLeft;
        internal System.Windows.Shapes.Rectangle HandleTopRight;
        internal System.Windows.Shapes.Rectangle HandleBottomRight;
        internal System.Windows.Shapes.Rectangle HandleBottomLeft;
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/skymanager;component/cropper.xaml", System.UriKind.Relative));
            RootGrid = (System.Windows.Controls.Grid)FindName("RootGrid");
            CropHole = (System.Windows.Shapes.Polygon)FindName("CropHole");
            ShadeRight = (System.Windows.Shapes.Polygon)FindName("ShadeRight");
            ShadeTop = (System.Windows.Shapes.Polygon)FindName("ShadeTop");
            ShadeBottom = (System.Windows.Shapes.Polygon)FindName("ShadeBottom");
            HandleTopLeft = (System.Windows.Shapes.Rectangle)FindName("HandleTopLeft");
            HandleTopRight = (System.Windows.Shapes.Rectangle)FindName("HandleTopRight");
            HandleBottomRight = (System.Windows.Shapes.Rectangle)FindName("HandleBottomRight");
            HandleBottomLeft = (System.Windows.Shapes.Rectangle)FindName("HandleBottomLeft");
        }
    }
}
