/*
 * Full-screen viewer over the shared App.PHOTOS list, opened with a photo id and album path in the
 * query string. Selecting a photo updates itemid and shows StatusGrid when the upload manager
 * reports the file as SAVED. Nearing the end of the loaded list asks agent.App.SD for more, which
 * SD_gotFolders appends. The same SD object deletes the photo, with SD_removed going back or
 * reporting failure. Its two handlers, attached in the constructor, are detached on a Back
 * navigation. Downloads decode the full image, may shrink it, and save it as JPEG into the media
 * library.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Telerik.Windows.Controls.SlideView;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using Live_BG;
using System.Linq;
using SkyManager.locals;

namespace SkyManager
{
    public partial class photo : PhoneApplicationPage
    {
	/// <summary>
	/// Id of the photo on screen, updated on every selection and used by delete, edit and download.
	/// </summary>
	string itemid = "";
	string itempath = "";


         public photo()
         {
             InitializeComponent();
	     this.SlideView.ItemsSource=App.PHOTOS;
        agent.App.SD.gotFolders += SD_gotFolders;
        agent.App.SD.removed += SD_removed;


        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            itemid = NavigationContext.QueryString["id"];
	    itempath = NavigationContext.QueryString["path"];
        
        // The id must exist in App.PHOTOS, as First throws when no item matches.
        App.photo f = App.PHOTOS.First(o => o.id == itemid);
            this.SlideView.SelectedItem = f;
            if (agent.App.uploadManager.fileStatus( f.name) == agent.uploadManager.FILESTATUS.SAVED)
            {
                this.StatusGrid.Visibility = Visibility.Visible;
            }

            base.OnNavigatedTo(e);
        }


      private void slide_SelectionChanged(object sender, SelectionChangedEventArgs e)
         {


            // More photos are fetched only while the total exceeds the loaded count and the
            // selection reaches the third-to-last item: with 20 loaded, index 17 calls getFolders
            // with 20 and 20.
            if (App.totalPhotos > App.PHOTOS.Count)
            {
                if (App.PHOTOS.IndexOf(this.SlideView.SelectedItem as App.photo) == App.PHOTOS.Count - 3)
                {
                    agent.App.SD.getFolders(this.itempath, App.PHOTOS.Count, 20);
                }
            }
            // f is null when the selection is cleared, and StatusGrid is then left as it was.
            App.photo f = this.SlideView.SelectedItem as App.photo;
            if (f != null)
            {
                itemid = f.id;
                this.StatusGrid.Visibility =  agent.App.uploadManager.fileStatus(f.name) == agent.uploadManager.FILESTATUS.SAVED ? Visibility.Visible : Visibility.Collapsed;
            }
         }


        void SD_gotFolders(SkyDrive.Directory dir)
        {


            // A null directory adds nothing; each item is appended with its id, name and picture
            // address as ImageUri.
            if (dir != null)
            {

                foreach (SkyDrive.DirItem item in dir.data)
                {

                    
                            App.PHOTOS.Add(new App.photo { id = item.id, name = item.name, ImageUri = item.picture });
                        

                }

            }

        }


        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // The page keeps its handlers while another page (the editor) is over it, and drops
            // them when it is left for good.
            if (e.NavigationMode == NavigationMode.Back)
            {
                agent.App.SD.gotFolders -= SD_gotFolders;
                agent.App.SD.removed -= SD_removed;
            }
            base.OnNavigatedFrom(e);
        }

  void SD_removed(bool success)
        {
            // The result is handled through the page's Dispatcher so that navigation and the
            // message box run on the UI thread.
            this.Dispatcher.BeginInvoke(() =>
                {

                    if (success) NavigationService.GoBack();
                    else MessageBox.Show("Could not delete the photo.");
                });

        }








        private void mnDelete_Click(object sender, EventArgs e)
        {

            // The delete prompt is formatted with a count of 1, and OK sends just this photo's id
            // to SD.remove.
            MessageBoxResult result = MessageBox.Show(String.Format(AppResources.headDelFile, 1), AppResources.MsgDelete, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {

                agent.App.SD.remove(new string[] { itemid });


            }
        }

        private void mnEdit_Click(object sender, EventArgs e)
        {

            this.ApplicationBar.Mode = ApplicationBarMode.Default;

            NavigationService.Navigate(new Uri("/edit.xaml?id=" + itemid + "&album=" + itempath, UriKind.Relative));


        }

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {

		// While OverlayPanel is open, the back key closes it, re-enables the menu and the second
		// app bar button, and stays on the page; this needs at least two buttons.
		if(this.OverlayPanel.Visibility==System.Windows.Visibility.Visible)
		{
		this.OverlayPanel.Visibility=System.Windows.Visibility.Collapsed;
		this.ApplicationBar.IsMenuEnabled=true;
		(this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled=true;
  		 e.Cancel = true;    
		}



        }

        private void mnDownload_Click(object sender, EventArgs e)
        {
            DownLoadImage(true);
        }



        /// <summary>
        /// resizes is true from mnDownload_Click and false from mnDownloadFull_Click.
        /// </summary>
        void DownLoadImage(bool resizes)
        {
            SystemTray.IsVisible = true;
            SystemTray.ProgressIndicator = new ProgressIndicator();
            SystemTray.ProgressIndicator.Text = AppResources.downloadHead;
            SystemTray.ProgressIndicator.IsVisible = true;
            SystemTray.ProgressIndicator.IsIndeterminate = true;


            WebClient wc = new WebClient();
            wc.OpenReadCompleted += new System.Net.OpenReadCompletedEventHandler(delegate(object s, OpenReadCompletedEventArgs e)
            {
                // BitmapImage and WriteableBitmap are created on the UI thread, reached here
                // through the Dispatcher.
                this.Dispatcher.BeginInvoke(() =>
                {
                if (e.Error == null)
                {
                    using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        BitmapImage source = new BitmapImage();
                        source.SetSource(e.Result);
                        WriteableBitmap newImage = new WriteableBitmap(source);
                        e.Result.Close();

                        // Only with resizes and more than 3,000,000 pixels is the long side scaled
                        // to 1000: 4000×3000 has 12,000,000 pixels, so scale is 0.25 and the
                        // result is 1000×750, while 2000×1500 is exactly 3,000,000 and is kept.
                        if (resizes && (newImage.PixelHeight * newImage.PixelWidth > 3000000))
                        {
                            double scale = 1000.0 / Math.Max(newImage.PixelWidth, newImage.PixelHeight);
                            newImage = newImage.Resize((int)(newImage.PixelWidth * scale), (int)(newImage.PixelHeight * scale), WriteableBitmapExtensions.Interpolation.Bilinear);

                        }
                        if (isf.FileExists("/Shared/ShellContent/tempimg.jpg"))
                            isf.DeleteFile("/Shared/ShellContent/tempimg.jpg");


                        using IsolatedStorageFileStream isfs = isf.CreateFile("/Shared/ShellContent/tempimg.jpg");

                        newImage.SaveJpeg(isfs, newImage.PixelWidth, newImage.PixelHeight, 0, 90);

                        // SaveJpeg leaves the stream at its end, so it is rewound before
                        // SavePicture reads it.
                        isfs.Position = 0;
                        MediaLibrary library = new MediaLibrary();
                        library.SavePicture("tempimg.jpg", isfs);

                        isfs.Close();
                    }
                    SystemTray.IsVisible = false;
                }
                else
                {
                    SystemTray.IsVisible = false;
                    MessageBox.Show(AppResources.downloadFail);
                }
                });
            });
            wc.OpenReadAsync(App.PHOTOS.First(k => k.id == itemid).full);


        }
        private void mnDownloadFull_Click(object sender, EventArgs e)
        {

            DownLoadImage(false);
        }

    }
}
