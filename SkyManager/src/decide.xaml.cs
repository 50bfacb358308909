/*
 * Lets the user pick a photo and shows it beside a copy scaled down to a maximum width read from
 * the page's "width" query parameter. On first load the page opens the photo chooser; cancelling
 * it navigates back. A picked JPEG is decoded, its pixel size and file size are shown, and if it
 * is wider than the limit it is resized bilinearly, keeping its aspect ratio. The resized copy is
 * shown with its dimensions and its size when re-encoded as JPEG at quality 90. Double-tapping
 * either image zooms both together.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Phone;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using System.Windows.Resources;
using System.Xml.Linq;
using Microsoft.Live;
using agent;
using System.Windows.Media;

namespace SkyManager
{
	public partial class decide : PhoneApplicationPage
	{
		
		 /// <summary>
		 /// Maximum width in pixels, set in decide_Loaded; getImageSize depends on it being set
		 /// before a photo is processed.
		 /// </summary>
		 int wt;
         /// <summary>
         /// Zoom state shared by both images; false means both fill their area.
         /// </summary>
         bool enlarge;
        
        public decide()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(decide_Loaded);
        }

        void decide_Loaded(object sender, RoutedEventArgs e)
        {
            wt = Convert.ToInt32(NavigationContext.QueryString["width"]);
            // The chooser opens by itself only on the first load, not again on the return from it.
            Loaded -= decide_Loaded;
            btnPick_Click(null, null);
        }

        void btnPick_Click(object sender, EventArgs e)
        {
            PhotoChooserTask ts = new PhotoChooserTask();
            ts.ShowCamera = false;
            ts.Completed += new EventHandler<PhotoResult>(pick_Completed);
            ts.Show();
        }

        void pick_Completed(object sender, PhotoResult e)
        {
            PhotoChooserTask ts = sender as PhotoChooserTask;
            ts.Completed -= pick_Completed;

            if (e.TaskResult == TaskResult.OK)
            {
                WriteableBitmap ss = PictureDecoder.DecodeJpeg(e.ChosenPhoto);
                SourceImage.Source = ss;
                DimensionsText.Text = ss.PixelWidth + "x" + ss.PixelHeight+"像素";
                // Bytes are converted to megabytes with two decimals, e.g. 1,572,864 bytes gives
                // "1.50MB".
                FileSizeText.Text = Math.Round(e.ChosenPhoto.Length/(1024*1024*1.0) ,2).ToString("0.00")+"MB";


                Point size = getImageSize(ss.PixelWidth, ss.PixelHeight);
                // Only the width is compared, because getImageSize changes both dimensions only
                // when the width is over the limit.
                if(size.X!=ss.PixelWidth)
                    ss = ss.Resize((int)size.X, (int)size.Y,WriteableBitmapExtensions.Interpolation.Bilinear);
                MemoryStream sm = new MemoryStream();
                // The image is encoded only to measure the size of the resized JPEG; the stream is
                // then discarded.
                ss.SaveJpeg(sm, (int)size.X, (int)size.Y, 0, 90);
                ResizedImage.Source = ss;
                ResizedSizeText.Text = Math.Round(sm.Length / (1024 * 1024 * 1.0), 2).ToString("0.00") + "MB";
                ResizedDimensionsText.Text = size.X + "x" + size.Y + "像素";
                sm.Close();
                
            }
            else
            {
                // Navigation is queued on the dispatcher rather than run directly inside the
                // chooser's completion callback.
                Dispatcher.BeginInvoke(() => {
                    NavigationService.GoBack();
                });
            }
        }

        /// <summary>
        /// Integer arithmetic truncates the height, e.g. 3000x2000 with wt 800 gives 800x533.
        /// </summary>
        public Point getImageSize(int w, int h)
        {
            if(w<=wt)
                return new Point(w,h);
            return new Point(wt, h * wt / w);
        }

       void toggleZoom(){
            enlarge = !enlarge;
            // None shows the image at its pixel size; UniformToFill fills the control and may
            // crop.
            SourceImage.Stretch = enlarge?Stretch.None:Stretch.UniformToFill;
            ResizedImage.Stretch = enlarge ? Stretch.None : Stretch.UniformToFill;
        }
        private void img_DoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            toggleZoom();
        }

        private void img2_DoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            toggleZoom();
        }


    }
}
