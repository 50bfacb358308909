/*
 * Facts for the photo pages: settings, the size preview, the local album grouped by day, single
 * photos from outside the app, cropping in the local viewer and the editor, and the upload center.
 * Each fact starts from Phone.Clean, usually with a generated picture library. They check
 * agent.App settings and upload manager state, stored JPEG sizes and pixel colours. Generated
 * JPEGs have a red right half, so a red pixel shows a crop came from the right side.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using PhoneHost;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.SlideView;
using Xunit;

namespace SkyManager.Tests
{
    public class PhotoTests
    {
        /// <summary>
        /// Takes the bar as object and casts it to IApplicationBar, then clicks the entry at index
        /// in its Buttons list.
        /// </summary>
        static void Click(object bar, int index) { ((ApplicationBarMenuItem)((IApplicationBar)bar).Buttons[index]).PerformClick(); }

        [Fact]
        public void SettingsSaveTheAlbumSizesAndWidth()
        {
            Phone.Clean();
            // Camera Roll has one photo and Screenshots stays empty. The album picker still lists
            // both, in that order.
            string root = Phone.Pictures("Camera Roll", 64, 48);
            Directory.CreateDirectory(Path.Combine(root, "Screenshots"));
            Phone.Start("/MainPage.xaml");
            ((ApplicationBarMenuItem)Phone.Page<MainPage>().ApplicationBar.MenuItems[4]).PerformClick();
            Assert.True(Phone.Run(() => Phone.Page<settings>() != null));
            var page = Phone.Page<settings>();
            Assert.Equal(new[] { "Camera Roll", "Screenshots" }, Phone.Field<RadListPicker>(page, "AlbumPicker").ItemsSource.Cast<PictureAlbum>().Select(a => a.Name));
            Phone.Field<RadNumericUpDown>(page, "WidthPicker").Value = 800;
            // Button 0 saves and returns to MainPage. It stores the album, width "800" and
            // maxPictureSize "1024", which the fact never set, and sets agent.App.Width.
            Click(page.ApplicationBar, 0);
            Assert.True(Phone.Run(() => Phone.Page<MainPage>() != null));
            Assert.Equal("Camera Roll", agent.App.settings.getSetting("camFolder"));
            Assert.Equal("800", agent.App.settings.getSetting("width"));
            Assert.Equal("1024", agent.App.settings.getSetting("maxPictureSize"));
            Assert.Equal(800, agent.App.Width);
            // Clean does not reset agent.App.Width, so the fact sets it back to -1 itself.
            agent.App.Width = -1;

            // A saved album that is gone from the library stays saved.
            agent.App.settings.setSetting("camFolder", "Gone");
            ((ApplicationBarMenuItem)Phone.Page<MainPage>().ApplicationBar.MenuItems[4]).PerformClick();
            Assert.True(Phone.Run(() => Phone.Page<settings>() != null));
            Click(Phone.Page<settings>().ApplicationBar, 0);
            Assert.True(Phone.Run(() => Phone.Page<MainPage>() != null));
            Assert.Equal("Gone", agent.App.settings.getSetting("camFolder"));
            agent.App.Width = -1;
        }

        [Fact]
        public void SizePreviewShowsTheOriginalAndTheResizedPicture()
        {
            Phone.Clean();
            Phone.Pictures("Camera Roll", 64, 48);
            // The chooser returns this 4000x3000 JPEG instead of asking.
            Host.ChosenPhoto = Path.GetTempFileName();
            Phone.MakeJpeg(Host.ChosenPhoto, 4000, 3000);
            Phone.Start("/settings.xaml");
            Phone.Field<RadNumericUpDown>(Phone.Page<settings>(), "WidthPicker").Value = 800;
            Phone.Field<Button>(Phone.Page<settings>(), "DecideButton").PerformTap();
            // Run waits for decide to fill the resized size, which is computed after the image
            // loads.
            Assert.True(Phone.Run(() => Phone.Page<decide>() != null && Phone.Field<TextBlock>(Phone.Page<decide>(), "ResizedDimensionsText").Text.Length > 0));
            var page = Phone.Page<decide>();
            Assert.Equal("4000x3000像素", Phone.Field<TextBlock>(page, "DimensionsText").Text);
            // Width 800 keeps the 4:3 ratio: 3000*800/4000 = 600.
            Assert.Equal("800x600像素", Phone.Field<TextBlock>(page, "ResizedDimensionsText").Text);
            // Back from the chooser, the page loads again and keeps the result.
            lock (Host.Output) Host.Output.Clear();
            // RaiseLoaded repeats the page's load event. No new chooser task is printed and the
            // result stays.
            page.RaiseLoaded();
            Phone.RunFor(0.2);
            Assert.False(Phone.Printed("Task: photo chooser"));
            Assert.Equal(new Point(400, 300), page.getImageSize(400, 300));
            // 400x300 is already within width 800 and stays as it is. 1500x500 is scaled to width
            // 800: 500*800/1500 = 266.67, truncated to 266.
            Assert.Equal(new Point(800, 266), page.getImageSize(1500, 500));
        }

        [Fact]
        public void LocalPhotosGroupByDayAndCheckingQueues()
        {
            Phone.Clean();
            string root = Phone.Pictures("Camera Roll", 64, 48, 64, 48);
            // The dates are two months apart, which shows that groups exist only for days that
            // have photos.
            File.SetLastWriteTime(Path.Combine(root, "Camera Roll", "IMG_0.jpg"), new DateTime(2012, 1, 15, 10, 0, 0));
            File.SetLastWriteTime(Path.Combine(root, "Camera Roll", "IMG_1.jpg"), new DateTime(2012, 3, 20, 10, 0, 0));
            Phone.Start("/photolocal.xaml");
            var page = Phone.Page<photolocal>();
            var jump = Phone.Field<RadJumpList>(page, "groupJumpList");
            Assert.Equal(new[] { "15.01.2012", "20.03.2012" }, jump.Groups.Select(g => g.Key));
            // The group picker instead steps one month at a time from the first group, keeping day
            // 15.
            Assert.Equal(new[] { "15.01.2012", "15.02.2012", "15.03.2012" }, jump.GroupPickerItemsSource.Cast<string>());
            var tap = jump.TapGroupPickerItem(jump.GroupPickerItemsSource.Cast<string>().First());
            // Tapping a picker entry leaves the picker open and navigates to the matching group.
            Assert.False(tap.ClosePicker);
            Assert.Equal("15.01.2012", ((Telerik.Windows.Data.DataGroup)tap.DataItemToNavigate).Key);

            var first = jump.ItemsSource.Cast<photolocal.ImageWrapper>().First();
            first.selected = true;
            // Checking a photo queues it. Run waits because the count changes after dispatcher
            // work.
            Assert.True(Phone.Run(() => agent.App.uploadManager.count == 1));
            // CheckBox_Click gets null sender and arguments. The status text counts one file and
            // 0Mb for the small 64x48 image.
            Phone.Call(page, "CheckBox_Click", null, null);
            var status = Phone.Field<TextBlock>(page, "statusText");
            Assert.True(Phone.Run(() => status.Text == "загружается: 1 (0Mb)"));
            jump.SelectedItem = first;
            // Opening the queued photo shows it with its upload box checked.
            Assert.True(Phone.Run(() => Phone.Field<CheckBox>(page, "uploadCheckBox").IsChecked == true));

            // A queued photo whose stored copy is gone shows an empty picture.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication()) store.DeleteFile(agent.uploadManager.FOLDER + first.name);
            // The wrapper gets the library's first picture with both flags true. image is set at
            // once, and PropertyChanged fires once loading ends.
            var copy = new photolocal.ImageWrapper(new MediaLibrary().RootPictureAlbum.Albums.First().Pictures.First(), true, true);
            bool loaded = false;
            copy.PropertyChanged += (o, e) => loaded = true;
            Assert.NotNull(copy.image);
            Assert.True(Phone.Run(() => loaded));
            first.selected = false;
            // Unchecking removes the photo from the queue.
            Assert.Equal(0, agent.App.uploadManager.count);
        }

        [Fact]
        public void AnEmptyAlbumOrNoAlbumAtAllShowsTheMessage()
        {
            // The first root holds an empty Camera Roll album. The second root is that album
            // folder itself, which has no album folders. Clean does not touch PHONE_PICTURES, so
            // each pass sets it after Clean.
            foreach (var root in new[] { Phone.Pictures("Camera Roll"), Phone.Pictures("Camera Roll") + "/Camera Roll" })
            {
                Phone.Clean();
                Environment.SetEnvironmentVariable("PHONE_PICTURES", root);
                Phone.Start("/photolocal.xaml");
                Assert.True(Phone.Printed("MessageBox: Невозможно найти ни одного альбома."));
            }
        }

        [Fact]
        public void ASinglePhotoFromOutsideTheAppIsQueuedAndTheMainScreenOpens()
        {
            Phone.Clean();
            Phone.Pictures("Camera Roll", 64, 48);
            Phone.Start("/photolocal.xaml?FileId=Camera Roll/IMG_0.jpg");
            // Start opened MainPage first. Removing that back entry leaves the photo page alone on
            // the stack, as when it is opened from outside the app.
            Phone.App.RootFrame.RemoveBackEntry();
            var page = Phone.Page<photolocal>();
            Assert.True(Phone.Run(() => Phone.Field<RadSlideView>(page, "slideView").SelectedItem != null));
            // Button 0 queues the shown photo and opens the main screen.
            Click(page.ApplicationBar, 0);
            Assert.True(Phone.Run(() => Phone.Page<MainPage>() != null));
            Assert.Equal(1, agent.App.uploadManager.count);
        }

        [Fact]
        public void CroppingALocalPhotoQueuesTheCroppedPictureAndUploadNowStarts()
        {
            Phone.Clean();
            Phone.Pictures("Camera Roll", 640, 480);
            Phone.Start("/photolocal.xaml");
            var page = Phone.Page<photolocal>();
            var picture = Phone.Field<RadJumpList>(page, "groupJumpList").ItemsSource.Cast<photolocal.ImageWrapper>().First();
            Phone.Field<RadJumpList>(page, "groupJumpList").SelectedItem = picture;
            Assert.True(Phone.Run(() => Phone.Field<RadSlideView>(page, "slideView").SelectedItem == picture));
            var shown = (PanAndZoomImage)Phone.Field<RadSlideView>(page, "slideView").SelectedItemContainer.Content;
            // Waits until the full 640-pixel image is decoded, so the crop works on the real size.
            Assert.True(Phone.Run(() => ((BitmapSource)shown.Source).PixelWidth == 640));
            // The first click on button 1 shows the cropper, and the second applies it.
            Click(page.ApplicationBar, 1);
            // The whole picture on screen, zoomed twice and panned to the lower right: that quarter is queued.
            var crop = Phone.Field<cropper>(page, "cr");
            var r = crop.CropRect;
            // The cropper starts a tenth inside each edge, so r is 0.8 of the view. Growing it by
            // an eighth on every side gives 0.8*1.25 = 1.0, the whole view.
            crop.CropRect = new Rect(r.X - r.Width / 8, r.Y - r.Height / 8, r.Width * 1.25, r.Height * 1.25);
            var pan = (System.Windows.Media.CompositeTransform)shown.Image.RenderTransform;
            pan.ScaleX = pan.ScaleY = 2;
            // At scale 2, moving by one full view width and height shows the lower-right quarter.
            pan.TranslateX = -r.Width * 1.25;
            pan.TranslateY = -r.Height * 1.25;
            Click(page.ApplicationBar, 1);
            Assert.True(Phone.Run(() => agent.App.uploadManager.fileStatus("IMG_0.jpg") == 0));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                var quarter = Microsoft.Phone.PictureDecoder.DecodeJpeg(store.OpenFile(agent.uploadManager.FOLDER + "IMG_0.jpg", FileMode.Open));
                // The quarter of 640x480 is 320x240.
                Assert.Equal(new[] { 320, 240 }, new[] { quarter.PixelWidth, quarter.PixelHeight });
                // It starts at x=320 of the source, inside the red half.
                Assert.True(quarter.Bitmap.GetPixel(20, 120).Red > 200);
            }
            Assert.True(Phone.Field<CheckBox>(page, "uploadCheckBox").IsChecked);
            Assert.Equal(1, agent.App.uploadManager.getQueued(true));

            ((Button)Phone.Field<StackPanel>(page, "folderPanel").Children[1]).PerformClick();
            Assert.True(Phone.Run(() => Phone.Page<uploads>() != null));
            var status = Phone.Field<TextBlock>(Phone.Page<uploads>(), "uploadStatusText");
            // With no connection, either the page status shows ERROR! or the host prints the
            // no-internet message. Either outcome passes.
            Assert.True(Phone.Run(() => status.Text.Contains("ERROR!") || Phone.Printed("There's no internet connection")));
        }

        [Fact]
        public void EditorCropsThePhotoAndSaveQueuesIt()
        {
            Phone.Clean();
            string file = Path.GetTempFileName();
            // A 2000x1600 file is added as photo p9 with a file URI. The viewer opens it with
            // folder f1.
            Phone.MakeJpeg(file, 2000, 1600);
            App.PHOTOS.Add(new App.photo { id = "p9", name = "pic.jpg", ImageUri = new Uri(file).AbsoluteUri });
            Phone.Start("/MainPage.xaml");
            Phone.App.RootFrame.Navigate(new Uri("/photo.xaml?id=p9&path=f1", UriKind.Relative));
            Assert.True(Phone.Run(() => Phone.Page<photo>() != null));
            var viewer = Phone.Page<photo>();
            // StatusGrid stays hidden until an upload for this photo is queued.
            Assert.Equal(Visibility.Collapsed, Phone.Field<Grid>(viewer, "StatusGrid").Visibility);
            Click(viewer.ApplicationBar, 0);
            Assert.True(Phone.Run(() => Phone.Page<PhotoEditPage>() != null));
            var editor = Phone.Page<PhotoEditPage>();
            var image = Phone.Field<PanAndZoomImage>(editor, "photoViewer");
            // Waits for the full-size image before cropping.
            Assert.True(Phone.Run(() => ((BitmapSource)image.Source).PixelWidth == 2000));
            var original = image.Source;
            Click(editor.ApplicationBar, 0);
            // Crop mode leaves two buttons on the bar.
            Assert.Equal(2, editor.ApplicationBar.Buttons.Count);
            // The whole picture: the cropper starts a tenth inside each of its edges.
            var crop = Phone.Field<cropper>(editor, "cropBox");
            var r = crop.CropRect;
            crop.CropRect = new Rect(r.X - r.Width / 8, r.Y - r.Height / 8, r.Width * 1.25, r.Height * 1.25);
            Click(editor.ApplicationBar, 0);
            Assert.True(Phone.Run(() => image.Source != original));
            // Cropping the whole picture keeps 2000x1600 but replaces the source.
            Assert.Equal(new[] { 2000, 1600 }, new[] { ((BitmapSource)image.Source).PixelWidth, ((BitmapSource)image.Source).PixelHeight });
            // Zoomed twice and panned to the lower right, the same on-screen rectangle crops that quarter.
            original = image.Source;
            Click(editor.ApplicationBar, 0);
            crop = Phone.Field<cropper>(editor, "cropBox");
            crop.CropRect = new Rect(r.X - r.Width / 8, r.Y - r.Height / 8, r.Width * 1.25, r.Height * 1.25);
            var pan = (System.Windows.Media.CompositeTransform)image.Image.RenderTransform;
            pan.ScaleX = pan.ScaleY = 2;
            pan.TranslateX = -r.Width * 1.25;
            pan.TranslateY = -r.Height * 1.25;
            Click(editor.ApplicationBar, 0);
            Assert.True(Phone.Run(() => image.Source != original));
            var quarter = ((BitmapSource)image.Source).Bitmap;
            // Half of 2000x1600 is 1000x800.
            Assert.Equal(new[] { 1000, 800 }, new[] { quarter.Width, quarter.Height });
            // x=100 in the quarter is x=1100 in the source, inside the red half.
            Assert.True(quarter.GetPixel(100, 400).Red > 200);
            // After the crop, the transform returns to scale 1 with no translation.
            Assert.Equal(new[] { 1.0, 0, 0 }, new[] { pan.ScaleX, pan.TranslateX, pan.TranslateY });
            // Button 1 saves the edit and queues pic.jpg with status 0.
            Click(editor.ApplicationBar, 1);
            Assert.Equal(0, agent.App.uploadManager.fileStatus("pic.jpg"));
            Assert.Equal(1, agent.App.uploadManager.getQueued(false));
            Assert.Equal(Visibility.Visible, Phone.Field<Grid>(editor, "progressGrid").Visibility);
            // The tap opens the upload center.
            Phone.Field<Button>(editor, "uploadNowButton").PerformTap();
            Assert.True(Phone.Run(() => Phone.Page<uploads>() != null));

            Phone.App.RootFrame.PressBack();
            // Two back presses return to the viewer, whose StatusGrid now shows because pic.jpg is
            // queued.
            Phone.App.RootFrame.PressBack();
            Assert.True(Phone.Run(() => Phone.Page<photo>() != null));
            Assert.Equal(Visibility.Visible, Phone.Field<Grid>(viewer, "StatusGrid").Visibility);
            ((ApplicationBarMenuItem)viewer.ApplicationBar.MenuItems[0]).PerformClick();
            // Menu item 0 saves to the picture library under that name.
            Assert.True(Phone.Run(() => Phone.Printed("Picture saved: Saved Pictures/tempimg.jpg")));
            var saved = new MediaLibrary().RootPictureAlbum.Albums.First(a => a.Name == "Saved Pictures").Pictures.Single();
            // The saved picture is the 1000x800 cropped version.
            Assert.Equal(new[] { 1000, 800 }, new[] { saved.Width, saved.Height });

            // Edited again, the queued copy is queued once more under its name.
            Click(viewer.ApplicationBar, 0);
            Assert.True(Phone.Run(() => Phone.Page<PhotoEditPage>() != null));
            // Saving again queues pic.jpg under the same name, and the count stays 1.
            Click(Phone.Page<PhotoEditPage>().ApplicationBar, 1);
            Assert.Equal(0, agent.App.uploadManager.fileStatus("pic.jpg"));
            Assert.Equal(1, agent.App.uploadManager.count);

            // Back from the editor, the viewer still takes a further page of photos and a delete's outcome.
            Phone.App.RootFrame.PressBack();
            Assert.True(Phone.Run(() => Phone.Page<photo>() != null));
            // Invoking the callback field appends the page's item to App.PHOTOS.
            Phone.Field<Live_BG.SkyDrive._gotFolders>(agent.App.SD, "callbackGotFolders")(new Live_BG.SkyDrive.Directory { data = new System.Collections.Generic.List<Live_BG.SkyDrive.DirItem> { new Live_BG.SkyDrive.DirItem { id = "p10", name = "more.jpg" } } });
            Assert.Contains(App.PHOTOS, p => p.id == "p10");
            var removed = Phone.Field<Live_BG.SkyDrive._result>(agent.App.SD, "callbackRemoved");
            // A failed removal shows a message. A successful one navigates back to MainPage.
            removed(false);
            Assert.True(Phone.Run(() => Phone.Printed("MessageBox: Could not delete the photo.")));
            removed(true);
            Assert.True(Phone.Run(() => Phone.Page<MainPage>() != null));
        }

        [Fact]
        public void UploadCenterShowsTheQueueTheAlbumAndResets()
        {
            Phone.Clean();
            // Camera Roll holds IMG_0.jpg and IMG_1.jpg. Screenshots holds three 8x8 files that
            // are not in the focused album.
            string root = Phone.Pictures("Camera Roll", 64, 48, 64, 48);
            Directory.CreateDirectory(Path.Combine(root, "Screenshots"));
            for (int i = 0; i < 3; i++) Phone.MakeJpeg(Path.Combine(root, "Screenshots", i + ".jpg"), 8, 8);
            agent.App.settings.setSetting("camFolder", "Camera Roll");
            // Two files are queued with opposite last flags, and only one of them counts toward "1
            // files in queue".
            agent.App.uploadManager.addFile(new WriteableBitmap(8, 8), "IMG_0.jpg", "f1", "", "A", "", false);
            agent.App.uploadManager.addFile(new WriteableBitmap(8, 8), "manual.jpg", "f1", "", "A", "", true);
            Phone.Start("/MainPage.xaml");
            Phone.App.RootFrame.Navigate(new Uri("/uploads.xaml", UriKind.Relative));
            Assert.True(Phone.Run(() => Phone.Page<uploads>() != null));
            var page = Phone.Page<uploads>();
            Assert.Equal("1 files in queue", Phone.Field<TextBlock>(page, "queuedCountText").Text);

            // The info texts fill only after pivot item 2 is selected, so Run waits for them.
            Phone.Field<Microsoft.Phone.Controls.Pivot>(page, "mainPivot").SelectedIndex = 2;
            var queued = Phone.Field<TextBlock>(page, "queuedInfoText");
            Assert.True(Phone.Run(() => queued.Text.Length > 0));
            Assert.Equal("1 files in queue - 0MB", queued.Text);
            // The focused album, Camera Roll, has 2 files.
            Assert.StartsWith("Focused on this album:\n2 files", Phone.Field<TextBlock>(page, "pendingInfoText").Text);
            Assert.StartsWith("1 files pending", Phone.Field<TextBlock>(page, "ignoredInfoText").Text);

            Phone.Field<TextBlock>(page, "ignoredInfoText").PerformTap();
            Assert.True(Phone.Run(() => Phone.Page<dejadas>() != null));
            // Only IMG_1.jpg is listed as pending. The queued IMG_0.jpg is left out.
            Assert.Equal(new[] { "IMG_1.jpg" }, Phone.Field<ListBox>(Phone.Page<dejadas>(), "FileList").ItemsSource.Cast<string>());
            Phone.App.RootFrame.PressBack();
            Assert.True(Phone.Run(() => Phone.Page<uploads>() != null));

            Phone.Field<RadToggleSwitch>(page, "backgroundSwitch").Toggle();
            // Toggling the background switch stores a non-empty alwaysUpload setting.
            Assert.NotEqual("", agent.App.settings.getSetting("alwaysUpload"));
            // Reset empties the queue count and the upload log.
            Phone.Field<Button>(page, "resetButton").PerformTap();
            Assert.Equal("0 files in queue", Phone.Field<TextBlock>(page, "queuedCountText").Text);
            Assert.Empty(agent.App.uploadManager.LOG);
        }
    }
}
