/*
 * Shows one photo for editing, lets the user crop it, and queues the result for upload. On load,
 * the photo is picked by the id in the query string. It is read from isolated storage when the
 * upload manager reports it saved, and from its full URI otherwise. Entering crop mode lays a
 * cropper over the host grid and swaps the app bar buttons. Accepting leaves that mode and has
 * updateImage map the crop rectangle back to source pixels and replace the viewer's image.
 * app_state, the offsets and cropBox carry state between these steps, so crop mode must start
 * before accept runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Telerik.Windows.Controls.SlideView;
using Telerik.Windows.Controls;
using System.Threading;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using agent;


namespace SkyManager
{
    public partial class PhotoEditPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set by edit_Loaded from the query string and the matching photo; name and album are
        /// passed to addFile when saving.
        /// </summary>
        string id;
        string name;
        string album;


        /// <summary>
        /// Created anew each time crop mode starts; the reference outlives its removal from the
        /// grid, because updateImage still reads its CropRect afterwards.
        /// </summary>
        cropper cropBox;
        /// <summary>
        /// 0 is normal mode and 1 is crop mode; the back key and accept handlers branch on it.
        /// </summary>
        int app_state = 0;

        /// <summary>
        /// Screen distance from the viewer's edge to the shown image's edge, captured when crop
        /// mode starts and reused by updateImage to turn crop coordinates into image coordinates.
        /// </summary>
        double offsetX;
        double offsetY;

        public PhotoEditPage()
        {
            InitializeComponent();
            this.Loaded += edit_Loaded;
            
            
            
            // Normal mode starts with crop and save, and changeMode rebuilds the same pair, so
            // index 1 is the save button whenever the page is not cropping.
            this.ApplicationBar.Buttons.Add(Resources["crop"] as ApplicationBarIconButton);

            this.ApplicationBar.Buttons.Add(Resources["save"] as ApplicationBarIconButton);
            
        }

        private void edit_Loaded(object sender, RoutedEventArgs e)
        {
                // TryGetValue leaves id null when the key is absent, and then nothing is loaded;
                // First throws if no photo in App.PHOTOS has this id.
                this.NavigationContext.QueryString.TryGetValue("id", out id);

                if (id != null)
                {
                    var a = App.PHOTOS.First(b => b.id == id);
                    // A saved file is read from the shared shell content folder in isolated
                    // storage; any other status loads the photo's full URI instead.
                    if (agent.App.uploadManager.fileStatus(a.name) == uploadManager.FILESTATUS.SAVED)
                    {
                        BitmapImage bi = new BitmapImage();
                        
                        using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            using (var imageFileStream = isf.OpenFile(@"/Shared/ShellContent/" + a.name, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                            { bi.SetSource(imageFileStream); }
                            
                        }
                        

                        photoViewer.Source = bi;

                    }
                    else
                    {
                        photoViewer.Source = new BitmapImage(a.full);
                    }
                    name = App.PHOTOS.First(b => b.id == id).name;
                    // The indexer throws when the key is missing, so any navigation with an id
                    // must also carry an album.
                    album = this.NavigationContext.QueryString["album"];
                }
        }

        private void btnCrop_Click(object sender, EventArgs e)
        {
            changeMode(true);
        }

        
        /// <summary>
        /// Switches between crop mode (true) and normal mode (false). The buttons are cleared first
        /// so each mode adds only its own pair, and the menu is enabled only in normal mode.
        /// </summary>
        private void changeMode(bool newmode)
        {
            ApplicationBar.Buttons.Clear();
            ApplicationBar.IsMenuEnabled = !newmode;

            if (newmode)
            {
                app_state = 1;


                // The Image inside the viewer is found by walking the visual tree; its ActualWidth
                // and ActualHeight are the shown size, not the bitmap's pixel size.
                var image = ElementTreeHelper.FindVisualDescendant<Image>(photoViewer, null);

               

                // Centring gap on each side: a 480x800 viewer showing an image 480x360 gives
                // offsetX (480-480)/2 = 0 and offsetY (800-360)/2 = 220.
                offsetX = (photoViewer.ActualWidth - image.ActualWidth) / 2;
                offsetY = (photoViewer.ActualHeight - image.ActualHeight) / 2;

                // The cropper covers the whole host grid and is told where the image sits inside
                // it and how large it is shown.
                cropBox = new cropper();
                cropBox.Width = cropHostGrid.ActualWidth;
                cropBox.Height = cropHostGrid.ActualHeight;


                cropBox.calibrate(offsetX, offsetY, image.ActualWidth,  image.ActualHeight);
                cropHostGrid.Children.Add(cropBox);

                // The second button gets the same icon that btnProp_Click shows when LockAspect is
                // false, and that handler later switches this button's icon.
                this.ApplicationBar.Buttons.Add(Resources["accept"] as ApplicationBarIconButton);
                this.ApplicationBar.Buttons.Add(Resources["cancel"] as ApplicationBarIconButton);
                (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new Uri(@"Images/appbar.unpinned.rest.png", UriKind.Relative);
            }
            else
            {
                app_state = 0;

                // Only the cropper is taken off the grid; the field and the offsets keep their
                // values so a queued updateImage can still read them.
                cropHostGrid.Children.Remove(cropBox);

              

                this.ApplicationBar.Buttons.Add(Resources["crop"] as ApplicationBarIconButton);
                this.ApplicationBar.Buttons.Add(Resources["save"] as ApplicationBarIconButton);
            }
        }


        /// <summary>
        /// In crop mode the back key leaves that mode and cancels navigation, so the page stays
        /// open; in state 0 navigation goes ahead.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            if (app_state == 1)
            {
                changeMode(false);

                e.Cancel = true;
                return;
            }
            if (app_state == 2)
            {
                changeMode(false);

                
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Acts only in crop mode. displayMessage runs before changeMode, so the app bar is already
        /// hidden while changeMode re-adds the normal buttons, and it stays hidden until
        /// updateImage calls displayMessage(null).
        /// </summary>
        private void btnAccept_Click(object sender, EventArgs e)
        {
            if (app_state == 1)
            {
                displayMessage("updating image, don't do anything...");
                changeMode(false);    

                // updateImage is queued on the thread pool, but all of its work is posted back to
                // the UI thread through the dispatcher.
                ThreadPool.QueueUserWorkItem(updateImage);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Queues a bitmap copy of whatever the viewer shows, cropped or not, under the photo's
            // name and album; the save button is then disabled so the same image is not queued
            // twice, and updateImage enables it again after another crop.
            agent.App.uploadManager.addFile(new WriteableBitmap(photoViewer.Source as BitmapSource), name, album, "", "100", "", true);
            (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = false ;



            progressGrid.Visibility = System.Windows.Visibility.Visible;
            
        }

        private void btnLater_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            this.NavigationService.GoBack();
        }



        /// <summary>
        /// A null text undoes a message: the overlay returns to full opacity, takes taps again and
        /// the app bar reappears. Any other text is shown over an overlay dimmed to 0.4 that
        /// ignores taps, with the app bar hidden.
        /// </summary>
        private void displayMessage(string text)
        {
            // clear
            if (text == null)
            {
                overlayGrid.Opacity = 1;
                overlayGrid.IsHitTestVisible = true;

                ApplicationBar.IsVisible = true;

                statusText.Text = String.Empty;    
                return;
            }

            statusText.Text = text;
            overlayGrid.Opacity = 0.4;
            overlayGrid.IsHitTestVisible = false;

            ApplicationBar.IsVisible = false;
        }

        private void btnUploadNow_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            progressGrid.Visibility = System.Windows.Visibility.Collapsed;
            // The progress grid is hidden before leaving, so it is not still showing if the user
            // comes back to this page.
            NavigationService.Navigate(new Uri("/uploads.xaml", UriKind.Relative));
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            // Reloads the photo from its source, dropping any crop made so far; edit_Loaded never
            // reads its arguments, so nulls are accepted.
            edit_Loaded(null, null);
        }

        private void btnProp_Click(object sender, EventArgs e)
        {
            // Flips the aspect lock and picks a matching icon: the .resized variant when locked,
            // the plain one when not.
            cropBox.LockAspect = !cropBox.LockAspect;
            (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new Uri(@"Images/appbar.unpinned.rest" + (cropBox.LockAspect ? ".resized" : "" ) + ".png", UriKind.Relative);    
        }

        
        void updateImage(Object stateInfo)
        {
                Dispatcher.BeginInvoke(() =>
                    {

                        var image = ElementTreeHelper.FindVisualDescendant<Image>(photoViewer, null);


                        CompositeTransform tr = (image.RenderTransform as CompositeTransform);

                        // Screen pixels per source pixel: shown width over bitmap width, times the
                        // zoom. A 3264-pixel-wide photo shown 480 wide gives about 0.147, and at
                        // ScaleX 2 about 0.294, so a crop 100 screen pixels wide covers about 340
                        // source pixels.
                        double scale = (image.ActualWidth / (photoViewer.Source as BitmapSource).PixelWidth) * tr.ScaleX;


                        // The crop rectangle is in host-grid coordinates. The image offset and the
                        // pan translation, both on screen, are removed, and the result is divided
                        // by the scale to get source pixels.
                        double x = (cropBox.CropRect.Left - offsetX - tr.TranslateX) / scale;
                        double y = (cropBox.CropRect.Top - offsetY - tr.TranslateY) / scale;


                        // Size needs only the scale, because the offsets and translation move the
                        // rectangle without changing its size.
                        double width = cropBox.CropRect.Width / scale;
                        double height = cropBox.CropRect.Height / scale;


                        // A writable copy of the current source is cropped to the computed
                        // rectangle, which is in source pixels.
                        WriteableBitmap editorimage = new WriteableBitmap(photoViewer.Source as BitmapSource);
                        editorimage  = editorimage.Crop(new Rect(x, y, width, height));


                         MemoryStream stream = new MemoryStream();
                         // Encodes at the cropped size with JPEG quality 90. The stream is rewound
                         // so that SetSource reads it from the start.
                         editorimage.SaveJpeg(stream, (int)width, (int)height, 0, 90);  
                         stream.Seek(0, SeekOrigin.Begin);
                         BitmapImage cropped = new BitmapImage();
                         cropped.SetSource(stream);


                        

                        // From here the viewer holds the decoded JPEG, so a later crop or save
                        // works on the cropped image.
                        photoViewer.Source = cropped;
                        // The new bitmap is the cropped region, so the zoom and pan are reset to
                        // show it at its base size and place.
                        tr.ScaleX = 1;
                        tr.ScaleY = 1;
                        tr.TranslateX = 0;
                        tr.TranslateY = 0;


                        (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = true;
                        // changeMode(false) has already run, so index 1 is the save button again;
                        // it is re-enabled just before the overlay and app bar come back.
                        displayMessage(null);
                    });

        }
    }
}
