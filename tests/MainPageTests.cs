/*
 * Drives MainPage through xUnit facts on the simulated phone. Each fact resets the phone, writes
 * the cached five-row listing and starts the app. It then acts on the page through its private
 * fields and methods, and checks the results from host output lines, live tiles, isolated storage
 * and page fields. The facts cover view switching, opening by extension, uploads, pinning, the
 * context menu, folder browsing and paging, save-to-folder mode, sign-in, icons and the storage
 * client's parser.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using PhoneHost;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Xunit;

namespace SkyManager.Tests
{
    public class MainPageTests
    {
        /// <summary>
        /// The order matters: Clean empties the store and statics, CachedListing then writes
        /// tile.dat for the page to read, and only then does Start build a new App. The result is
        /// null if the frame shows another page type.
        /// </summary>
        static MainPage StartMainPage(string uri = "/MainPage.xaml")
        {
            Phone.Clean();
            Phone.CachedListing();
            Phone.Start(uri);
            return Phone.Page<MainPage>();
        }

        /// <summary>
        /// Finds an entry by name among photoList's current items. First throws
        /// InvalidOperationException when no item has that name, so a misspelled name fails the
        /// fact here.
        /// </summary>
        static Thumb Item(MainPage page, string name)
        {
            return Phone.Field<RadDataBoundListBox>(page, "photoList").ItemsSource.Cast<Thumb>().First(t => t.name == name);
        }

        [Fact]
        public void DetailsToggleSwitchesTemplatesAndPageSize()
        {
            var page = StartMainPage();
            var list = Phone.Field<RadDataBoundListBox>(page, "photoList");
            // The page starts with the large "fresh2" template.
            Assert.Same(page.Resources["fresh2"], list.ItemTemplate);
            var details = (ApplicationBarMenuItem)page.ApplicationBar.MenuItems[1];
            // Menu item 1 toggles the view. The first click switches to the small templates with
            // 20 items per page and puts a bullet before the text. The second click goes back to
            // wrap virtualization with 56 per page and plain text.
            details.PerformClick();
            Assert.Same(page.Resources["small"], list.ItemTemplate);
            Assert.Same(page.Resources["smallLoad"], list.ItemLoadingTemplate);
            Assert.Equal(20, ((VirtualizingDataCollection)list.ItemsSource).PageSize);
            Assert.Equal("• details", details.Text);
            details.PerformClick();
            Assert.IsType<WrapVirtualizationStrategyDefinition>(list.VirtualizationStrategyDefinition);
            Assert.Equal(56, ((VirtualizingDataCollection)list.ItemsSource).PageSize);
            Assert.Equal("details", details.Text);
        }

        [Fact]
        public void ADocumentOpensInTheBrowserAndAnotherExtensionIsRefused()
        {
            var page = StartMainPage();
            var list = Phone.Field<RadDataBoundListBox>(page, "photoList");
            // Setting SelectedItem is how a tap reaches the page. The .docx row opens the browser
            // task with that row's escaped link appended, while the .mp3 row only gets the message
            // box.
            list.SelectedItem = Item(page, "report.docx");
            Assert.True(Phone.Printed("Task: web browser https://storage.example/ABC%2Freport.docx"));
            list.SelectedItem = Item(page, "song.mp3");
            Assert.True(Phone.Printed("MessageBox: [SkyManager] File extension not supported"));
        }

        [Fact]
        public void APickedPhotoIsQueuedForTheBackgroundUploadAsAJpeg()
        {
            var page = StartMainPage();
            // pickImage is invoked directly with a 40x30 bitmap, so no chooser runs. Decoding the
            // queued transfer file back to width 40 shows it was written as a JPEG at full size.
            Phone.Call(page, "pickImage", new System.Windows.Media.Imaging.WriteableBitmap(40, 30));
            Assert.True(Phone.Printed("Background transfer queued: POST"));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.Equal(40, Microsoft.Phone.PictureDecoder.DecodeJpeg(store.OpenFile("/shared/transfers/myfile.txt", System.IO.FileMode.Open)).PixelWidth);
        }

        [Fact]
        public void PinToStartCreatesTheTileAndItsPicture()
        {
            var page = StartMainPage();
            // Open(item, header) runs that menu entry for that item. Phone.Run waits because the
            // tile only appears after dispatcher work.
            Phone.Field<RadContextMenu>(page, "contextMenu").Open(Item(page, "report.docx"), "pin to start");
            Assert.True(Phone.Run(() => ShellTile.ActiveTiles.Count == 1));
            var tile = ShellTile.ActiveTiles[0];
            // The tile URI carries d1's id, its type and its link column from the cached listing.
            // src is empty because d1's picture column is empty.
            Assert.Equal("/MainPage.xaml?ID=d1&type=file&link=ABC%2Freport.docx&src=", tile.NavigationUri.OriginalString);
            Assert.Equal("report.docx", tile.Data.Title);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.True(store.FileExists("Shared/ShellContent/report.docx.jpg"));
        }

        [Fact]
        public void ContextMenuActsOnTheItemItWasOpenedOn()
        {
            var page = StartMainPage();
            var menu = Phone.Field<RadContextMenu>(page, "contextMenu");
            var beach = Item(page, "beach.jpg");
            // Cancel is queued as the next message box answer, so the delete prompt for
            // report.docx is declined and the item stays.
            MessageBox.NextAnswers.Enqueue(MessageBoxResult.Cancel);
            menu.Open(Item(page, "report.docx"), "delete");
            menu.Open(Item(page, "song.mp3"), "move");
            // Move shows actionPanel. Back then closes the panel instead of leaving the page, and
            // the application bar shows again.
            Assert.Equal(Visibility.Visible, Phone.Field<StackPanel>(page, "actionPanel").Visibility);
            Phone.App.RootFrame.PressBack();
            Assert.Same(page, Phone.Page<MainPage>());
            Assert.True(page.ApplicationBar.IsVisible);
            menu.Open(Item(page, "song.mp3"), "move");
            // With Work chosen as target, marked holds d2, the id of the item the second move was
            // opened on. It does not hold report.docx from the earlier delete.
            Phone.Field<RadDataBoundListBox>(page, "photoList").SelectedItem = Item(page, "Work");
            // The storage client's request throws on its empty hidden header name, after the move has its ids.
            Assert.Throws<ArgumentNullException>(() => Phone.Field<Button>(page, "primaryActionButton").PerformClick());
            Assert.Equal(new[] { "d2" }, Phone.Field<string[]>(page, "marked"));

            // Open on beach.jpg navigates to the photo page with id p1 and sets App.refreshParent.
            menu.Open(beach, "open");
            Assert.True(Phone.Run(() => Phone.Page<photo>() != null));
            Assert.Equal("p1", Phone.Page<photo>().NavigationContext.QueryString["id"]);
            Assert.True(App.refreshParent);
        }

        [Fact]
        public void BrowsingFoldersKeepsTheBreadcrumbAndTheBackKeyClimbsUp()
        {
            var page = StartMainPage();
            // Selecting Holidays enters f1. pin_tap with an album thumb goes one level deeper, so
            // the breadcrumb lists the parent "Holidays > ". Because the album's count is "0", the
            // list shows "No Files".
            Phone.Field<RadDataBoundListBox>(page, "photoList").SelectedItem = Item(page, "Holidays");
            Phone.Call(page, "pin_tap", new Thumb { id = "f3", name = "2012", count = "0", type = "album" });
            Assert.Equal("2012", Phone.Field<TextBlock>(page, "titleText").Text);
            Assert.Equal("location: Holidays > ", Phone.Field<TextBlock>(page, "breadcrumbText").Text);
            Assert.Equal("No Files", Phone.Field<RadDataBoundListBox>(page, "photoList").EmptyContent);
            // Each back press climbs one level. At the root the title is the app name again and
            // navigationIcon collapses.
            Phone.App.RootFrame.PressBack();
            Assert.Equal("Holidays", Phone.Field<TextBlock>(page, "titleText").Text);
            Assert.Equal("location: ", Phone.Field<TextBlock>(page, "breadcrumbText").Text);
            Phone.App.RootFrame.PressBack();
            Assert.Equal("SkyManager", Phone.Field<TextBlock>(page, "titleText").Text);
            Assert.Equal(Visibility.Collapsed, Phone.Field<Image>(page, "navigationIcon").Visibility);
            // Back at the root, App.PHOTOS holds only the root's one photo row, p1.
            Assert.Equal(new[] { "p1" }, App.PHOTOS.Select(p => p.id));
        }

        [Fact]
        public void AFolderPageWithADocumentListsItAndItsTapOpensIt()
        {
            var page = StartMainPage();
            var list = Phone.Field<RadDataBoundListBox>(page, "photoList");
            list.SelectedItem = Item(page, "Holidays");
            // The reply holds a subfolder and a file. Invoking the client's callbackGotFolders
            // field by reflection delivers it as if it came from the network.
            var reply = Live_BG.SkyDrive.Deserialize<Live_BG.SkyDrive.Directory>("{\"data\":[" +
                "{\"id\":\"folder.abc!X1!202\",\"name\":\"2012\",\"type\":\"folder\",\"count\":0,\"parent_id\":\"f1\"}," +
                "{\"id\":\"file.abc!X1!203\",\"name\":\"notes.txt\",\"type\":\"file\",\"size\":2048,\"parent_id\":\"f1\"}]}");
            // The page's request flag is set as OnSessions_ItemsLoading sets it; the reply comes through the client's callback.
            page.GetType().GetField("_requesting", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(page, true);
            Phone.Field<Live_BG.SkyDrive._gotFolders>(agent.App.SD, "callbackGotFolders")(reply);
            Assert.True(Phone.Run(() => list.ItemsSource.Cast<Thumb>().Count() == 2));
            list.SelectedItem = Item(page, "notes.txt");
            // The printed link joins X1 from the file's id, the folder name Holidays and the file
            // name, with escaped slashes between them.
            Assert.True(Phone.Printed("Task: web browser https://storage.example/X1%2FHolidays%2Fnotes.txt"));
            // A page asked beyond the real items comes back empty; it adds nothing and frees the next request.
            page.GetType().GetField("_requesting", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(page, true);
            Phone.Field<Live_BG.SkyDrive._gotFolders>(agent.App.SD, "callbackGotFolders")(new Live_BG.SkyDrive.Directory { data = new System.Collections.Generic.List<Live_BG.SkyDrive.DirItem>() });
            Assert.False(Phone.Field<bool>(page, "_requesting"));
        }

        [Fact]
        public void SaveToFolderModeHandsTheChosenFolderBack()
        {
            // This fact builds its own start because photolocal needs a picture library. One 64x48
            // Camera Roll JPEG is created, and FileId selects it.
            Phone.Clean();
            Phone.CachedListing();
            Phone.Pictures("Camera Roll", 64, 48);
            Phone.Start("/photolocal.xaml?FileId=Camera Roll/IMG_0.jpg");
            var local = Phone.Page<photolocal>();
            Phone.Field<Button>(local, "folderButton").PerformClick();
            Assert.True(Phone.Run(() => Phone.Page<MainPage>() != null));
            var page = Phone.Page<MainPage>();
            // folderButton reopens MainPage in save-to-folder mode, as the hint text shows.
            Assert.Equal("Save files to folder", Phone.Field<TextBlock>(page, "actionHintText").Text);
            Phone.Field<RadDataBoundListBox>(page, "photoList").SelectedItem = Item(page, "Holidays");
            // The primary button returns to photolocal with f1 as current folder and the folder
            // name on the button.
            Phone.Field<Button>(page, "primaryActionButton").PerformClick();
            Assert.True(Phone.Run(() => Phone.Page<photolocal>() != null));
            Assert.Equal("f1", App.currentSDfolderId);
            Assert.Equal("в папку: Holidays", Phone.Field<Button>(local, "folderButton").Content);
        }

        [Fact]
        public void FacebookMenuShowsTheSignInPageOnceItHasLoaded()
        {
            var page = StartMainPage();
            ((ApplicationBarMenuItem)page.ApplicationBar.MenuItems[5]).PerformClick();
            Assert.True(Phone.Run(() => Phone.Page<Facebook>() != null));
            Assert.True(Phone.Printed("WebBrowser: https://graph.facebook.com/oauth/authorize?client_id="));
            Assert.Equal(Visibility.Visible, Phone.Field<Microsoft.Phone.Controls.WebBrowser>(Phone.Page<Facebook>(), "LoginBrowser").Visibility);
        }

        [Fact]
        public void FileIconsFollowTheExtension()
        {
            var page = StartMainPage();
            // Call picks GetIcon by name and argument count. Office extensions map to their icons,
            // while .jpeg and a name without an extension both fall back to file_other.png.
            Assert.Equal("/img/fileIcons/word.png", Phone.Call(page, "GetIcon", "a.docx").ToString());
            Assert.Equal("/img/fileIcons/excel.png", Phone.Call(page, "GetIcon", "a.xls").ToString());
            Assert.Equal("/img/file_other.png", Phone.Call(page, "GetIcon", "photo.jpeg").ToString());
            Assert.Equal("/img/file_other.png", Phone.Call(page, "GetIcon", "noextension").ToString());
        }

        [Fact]
        public void StorageClientReadsAListingAndRefusesAnEmptyRemove()
        {
            // The one folder entry has no picture, size or when_taken in the JSON, so those keep
            // their defaults: null, 0 and DateTime.MinValue.
            var dir = Live_BG.SkyDrive.Deserialize<Live_BG.SkyDrive.Directory>(
                "{\"data\":[{\"id\":\"folder.1\",\"name\":\"Docs\",\"type\":\"folder\",\"count\":3,\"parent_id\":\"root\",\"from\":{\"id\":\"u1\",\"name\":\"Ann\"}}]}");
            var item = Assert.Single(dir.data);
            Assert.Equal("Docs", item.name);
            Assert.Equal(3, item.count);
            Assert.Equal("Ann", item.from.name);
            Assert.Null(item.picture);
            Assert.Equal(0, item.size);
            Assert.Equal(DateTime.MinValue, item.when_taken);
            Phone.Clean();
            // remove with an empty id array throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new Live_BG.SkyDrive().remove(new string[0]));
        }
    }
}
