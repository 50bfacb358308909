/*
 * Shows the folders and files of a cloud drive in a virtualized list that pages its items in on
 * demand, and handles browsing, delete, move, folder creation, photo upload and Start-screen
 * tiles. Loading a folder runs through the shared client in agent.App.SD: gotRoot delivers a
 * folder id and item count, a VirtualizingDataCollection of that size is bound to photoList, its
 * ItemsLoading handler asks getFolders for a range, and received turns the returned page into
 * Thumb items loaded at lastIndex. The fields _requesting, lastIndex and folderId tie these steps
 * together, so only one page request is outstanding at a time and replies for another folder are
 * dropped. Entering a folder pushes the current collection, id and name onto three parallel
 * stacks, and goLevelUp pops them together. App.PHOTOS is rebuilt alongside the listing so the
 * photo viewer can step through the current folder's photos. The nested PinToStart class builds a
 * tile image from up to four pictures and creates the tile.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone;
using Microsoft.Phone.BackgroundTransfer;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System.IO.IsolatedStorage;

namespace SkyManager
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Isolated-storage path where pickImage writes the JPEG and from which the background
        /// transfer uploads it; its directory is created on first use.
        /// </summary>
        const string BACKGROUND_TRANSFER_LOCATION = "/shared/transfers/myfile.txt";

        /// <summary>
        /// Id of the folder being listed; passed to getFolders and compared with each page's
        /// parent_id in received. downloadShared sets it to null to list shared devices.
        /// </summary>
        string folderId = "";
        /// <summary>
        /// Folder id that mnShared_Click returns to when leaving the shared view; it starts from
        /// the saved setting and is updated when the root is first fetched.
        /// </summary>
        string lastParentID = "";
        /// <summary>
        /// Title of the current level; pushed onto backLevelNames when descending, and folderPath
        /// leaves out entries equal to "SkyManager".
        /// </summary>
        string folderName = "SkyManager";
        /// <summary>
        /// Prefix joined to a Thumb's link when a document is opened in the web browser.
        /// </summary>
        string BASE = "https://storage.example/";
        /// <summary>
        /// Collection bound to photoList; its size is the folder's item count and received fills
        /// ranges of it as pages arrive.
        /// </summary>
        VirtualizingDataCollection currentSource;
        bool _shared;
        /// <summary>
        /// True while a getFolders call is outstanding: OnSessions_ItemsLoading starts no second
        /// request, and received ignores any page that arrives while it is false.
        /// </summary>
        bool _requesting;
        /// <summary>
        /// pin_tap opens items only in mode 0, the back key leaves pick mode only in mode 1, and
        /// btnDoMove_Click saves in mode 2 and moves otherwise.
        /// </summary>
        int mode = 0; // 0: normal; 1:move; 2:copysave
        bool _error = false;
        /// <summary>
        /// Start index of the outstanding page request; received loads its items at this index, and
        /// a value of 0 makes received start a new App.PHOTOS.
        /// </summary>
        int lastIndex = 0;
        /// <summary>
        /// The three stacks are pushed together in pin_tap and popped together in goLevelUp, so
        /// they always hold the same number of entries; null means the top level.
        /// </summary>
        Stack<VirtualizingDataCollection> backLevels;
        Stack<string> backParentIDs;
        Stack<string> backLevelNames;
        /// <summary>
        /// Set when leaving the page so that Loaded, which fires again on return, does not
        /// reprocess the query string and reload the list.
        /// </summary>
        bool _returning = false;
        /// <summary>
        /// Ids chosen for delete or move; btnDoMove_Click falls back to pressedItem's id when it is
        /// empty.
        /// </summary>
        string[] marked;

        /// <summary>
        /// The page's original application bar, saved the first time setAppBar switches to the
        /// smaller check-mode bar; null until then.
        /// </summary>
        IApplicationBar old;
        ApplicationBar smaller = new ApplicationBar();
        bool largeView = true; //use to alter the gridview item sizes

        #region "UI virtual properties"

        /// <summary>
        /// Page size of each new VirtualizingDataCollection and of the first getFolders request: 56
        /// in the large grid, 20 in the small list. Changing largeView only affects collections
        /// built afterwards, which is why mnDetails_Click rebuilds the collection.
        /// </summary>
        private int pageSize
        {
            get
            {
                if (largeView) return 56; else return 20;
            }
        }

        /// <summary>
        /// Setting true also clears _requesting and lastIndex, so the next ItemsLoading or refresh
        /// can start a request from index 0; btnRefresh reconnects from scratch while it is true.
        /// </summary>
        private bool error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
                if (_error)
                {
                    _requesting = false;
                    lastIndex = 0;
                }
            }
        }
        #endregion

        /// <summary>
        /// Item under the context menu; set in menu_ItemTapped and used by the move fallback and by
        /// pinReady to name a folder tile.
        /// </summary>
        Thumb pressedItem;

        BackgroundTransferRequest _currentRequest;
        /// <summary>
        /// Queues a worker that waits two seconds and then runs the trial and network check,
        /// restores the last folder id, and, if tile.dat exists, shows that cached listing at once.
        /// Each line of tile.dat holds seven tab-separated fields: id, count, link, name, size, src
        /// and type.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            //working thread for prepping and loading work
            ThreadPool.QueueUserWorkItem(delegate
            {
                Thread.Sleep(2000);
                checkTrial();
            });
            Loaded += MainPage_Loaded;
            InteractionEffectManager.AllowedTypes.Add(typeof(RadDataBoundListBoxItem));

            // An empty saved value leaves folderId empty, so download later falls through to
            // fetching the root folder.
            folderId = lastParentID = agent.App.settings.getSetting(Property.lastFolderId, "");
            titleText.Text = folderName;
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            if (storage.FileExists("tile.dat"))
            {
                App.PHOTOS = new System.Collections.ObjectModel.ObservableCollection<App.photo>();
                ObservableCollection<Thumb> tmp = new ObservableCollection<Thumb>();
                IsolatedStorageFileStream fs = storage.OpenFile("tile.dat", FileMode.Open, FileAccess.Read);
                using (StreamReader reader = new StreamReader(fs))
                {
                    string line = reader.ReadLine();
                    while (line != null)
                    {
                        string[] parts = line.Split('\t');

                        // Empty src and type columns become null, matching how received builds
                        // Thumbs; a null type marks a photo throughout this page.
                        tmp.Add(new Thumb()
                        {
                            id = parts[0],
                            count = parts[1],
                            link = parts[2],
                            name = parts[3],
                            size = parts[4],
                            src = String.IsNullOrEmpty(parts[5]) ? null : new Uri(parts[5]),
                            type = parts[6].Length == 0 ? null : parts[6]
                        });
                        // Photos from the cache also go into App.PHOTOS so the viewer can page
                        // through them before any network reply.
                        if (parts[6].Length == 0)
                        {
                            App.PHOTOS.Add(new App.photo()
                            {
                                id = parts[0],
                                name = parts[3],
                                ImageUri = parts[5]
                            });
                        }
                        line = reader.ReadLine();
                    }
                }
                // The collection is sized to the cached count and filled at index 0 in one call;
                // no ItemsLoading handler is attached, so it fetches nothing more until a later
                // load replaces it.
                this.setStat(tmp.Count);
                currentSource = new VirtualizingDataCollection(tmp.Count, pageSize);
                currentSource.LoadItems(0, tmp);
                photoList.ItemsSource = currentSource;
            }
        }

        /// <summary>
        /// Runs on the thread-pool worker, so both dialogs are marshalled to the UI thread. With a
        /// network, trialCall is shown only when isTrial() returns false; without one, the offline
        /// prompt is shown.
        /// </summary>
        private void checkTrial()
        {
            if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                if (!LicenseManager.isTrial())
                    this.Dispatcher.BeginInvoke(() => trialCall());
            }
            else
                this.Dispatcher.BeginInvoke(() => offlineCall());
        }

        /// <summary>
        /// On OK it opens the offer page or the marketplace, then dims the list, blocks taps on it
        /// and disables the first application bar button; on Cancel it throws an exception with the
        /// message "exit" instead of returning.
        /// </summary>
        private void trialCall()
        {
            if (MessageBox.Show("This version is limited. Would you like to get the full version now?", "Full version", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // A dlStat above 0 sends the user to the offer page instead of the
                // marketplace.
                if (App.dlStat > 0)
                    NavigationService.Navigate(new Uri("/Trial.xaml", UriKind.Relative));
                else
                    LicenseManager.buyMarketplace();
                photoList.Opacity = 0.3;
                photoList.IsHitTestVisible = false;
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = false;
                return;
            }
            throw new Exception("exit");
        }

        /// <summary>
        /// On OK it opens the Wi-Fi connection settings; on Cancel it throws an exception with the
        /// message "exit", like trialCall.
        /// </summary>
        private static void offlineCall()
        {
            if (MessageBox.Show("No network connection is available. The files of your SkyDrive can only be shown while connected. Would you like to open the connection settings?", "No network connection", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                var task = new Microsoft.Phone.Tasks.ConnectionSettingsTask();
                task.ConnectionSettingsType = Microsoft.Phone.Tasks.ConnectionSettingsType.WiFi;
                task.Show();
                return;
            }
            throw new Exception("exit");
        }

        /// <summary>
        /// Touches UI elements, so callers on other threads reach it through
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private void connectionFailed()
        {
            MessageBox.Show("Could not connect to SkyDrive.");
            photoList.EmptyContent = "No connection";
            setProgress(false, null);
        }

        /// <summary>
        /// Only the large view is changed here: more than 12 items use the "fresh" templates, 12 or
        /// fewer use "fresh2" (13 gives fresh, 12 gives fresh2). The shared view gets no loading
        /// template. The small view's templates are set in mnDetails_Click.
        /// </summary>
        private void setStat(int count)
        {
            if (largeView)
            {
                photoList.ItemTemplate = Resources[count > 12 ? "fresh" : "fresh2"] as DataTemplate;
                photoList.ItemLoadingTemplate = _shared ? null : (Resources[count > 12 ? "loadFresh" : "loadFresh2"] as DataTemplate);
            }
        }

        /// <summary>
        /// While busy, idle detection is disabled so the screen does not lock during a long
        /// request. The indicator is created on first use. A label gets " ..." appended, so
        /// "Creating folder" shows "Creating folder ..."; a null label or val false leaves the text
        /// empty.
        /// </summary>
        private void setProgress(bool val, string label)
        {
            PhoneApplicationService.Current.UserIdleDetectionMode = val ? IdleDetectionMode.Disabled : IdleDetectionMode.Enabled;
            if (SystemTray.ProgressIndicator == null)
                SystemTray.ProgressIndicator = new ProgressIndicator();

            SystemTray.ProgressIndicator.IsIndeterminate = val;
            SystemTray.ProgressIndicator.IsVisible = val;
            SystemTray.ProgressIndicator.Text = val && label != null ? label + " ..." : "";
        }

        /// <summary>
        /// With no ID in the query string the root is loaded. An ID, as a pinned tile supplies,
        /// either opens that folder or album directly or rebuilds the item and opens it through
        /// pin_tap. A "delete" key then enters pick mode with moving false, that is mode 2.
        /// </summary>
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (_returning)
                return;

            string data;
            NavigationContext.QueryString.TryGetValue("ID", out data);

            if (data != null)
            {
                string typ;
                NavigationContext.QueryString.TryGetValue("type", out typ);
                // An empty type is turned into null, the marker for a photo.
                if (typ.Length == 0) typ = null;
                if (typ == "folder" || typ == "album")
                {
                    // The old collection is cleared before downloadRoot connects and loads the
                    // folder named by folderId.
                    photoList.ItemsSource = null;
                    if (currentSource != null)
                        currentSource.Clear();
                    folderId = data;
                    downloadRoot();
                }
                else
                {
                    string link;
                    NavigationContext.QueryString.TryGetValue("link", out link);
                    string src;
                    NavigationContext.QueryString.TryGetValue("src", out src);
                    // For a photo tile, a new client is connected with an empty connected handler,
                    // and App.PHOTOS holds just this one photo so the viewer shows only it.
                    if (typ == null)
                    {
                        //minimal live connection
                        agent.App.SD = new Live_BG.SkyDrive();
                        agent.App.SD.connected += delegate(bool val)
                        {
                        };
                        agent.App.SD.Connect();
                        App.PHOTOS = new System.Collections.ObjectModel.ObservableCollection<App.photo>();
                        App.PHOTOS.Add(new App.photo() { id = data, ImageUri = src });
                    }

                    // The Thumb is rebuilt from the query values so pin_tap can route it exactly
                    // as if it had been tapped in the list.
                    Thumb pin = new Thumb()
                    {
                        id = data,
                        type = typ,
                        name = link,
                        link = link,
                        src = src.Length == 0 ? null : new Uri(src)
                    };
                    pin_tap(pin);
                }
            }
            else
                downloadRoot();

            if (NavigationContext.QueryString.Keys.Contains("delete"))
                setPickMode(true, false);
        }

        /// <summary>
        /// Each call creates a new client and attaches the four handlers to it before Connect;
        /// download receives the connection result.
        /// </summary>
        private void downloadRoot()
        {
            setProgress(true, null);
            agent.App.SD = new Live_BG.SkyDrive();
            agent.App.SD.connected += download;
            agent.App.SD.gotFolders += received;
            agent.App.SD.removed += onRemoved;
            agent.App.SD.moved += onMoved;
            agent.App.SD.Connect();
        }

        /// <summary>
        /// Handles the connection result. When connected and a folder id is known, it asks getRoot
        /// for that folder and downloadRoot(aid, tot) receives the answer. Otherwise, when the
        /// connection failed or no folder id is known, it connects through Live.SkyDrive, whose
        /// sd_connectedBG then fetches the root. bg_downloader calls this again with folderId set,
        /// which takes the first branch.
        /// </summary>
        private void download(bool val)
        {
            if (val)
            {
                if (!string.IsNullOrEmpty(folderId))
                {
                    agent.App.SD.gotRoot += downloadRoot;
                    agent.App.SD.getRoot(folderId);
                    return;
                }
            }
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            if (SystemTray.ProgressIndicator == null)
            {
                SystemTray.ProgressIndicator = new ProgressIndicator();
            }

            SystemTray.ProgressIndicator.IsIndeterminate = false;
            SystemTray.ProgressIndicator.Text = "SkyManager Background Agent";
            Live.SkyDrive sd = new Live.SkyDrive();
            sd.connected += sd_connectedBG;
            sd.Connect();
        }

        /// <summary>
        /// Handles gotRoot and detaches itself, so it runs once per getRoot call. An empty aid does
        /// nothing. The collection is built on the UI thread, and _requesting is set before
        /// getFolders so that received accepts the first page and ItemsLoading does not send a
        /// duplicate request.
        /// </summary>
        private void downloadRoot(string aid, int tot)
        {
            agent.App.SD.gotRoot -= downloadRoot;
            if (!string.IsNullOrEmpty(aid))
            {
                Dispatcher.BeginInvoke(() =>
                {
                    currentSource = new VirtualizingDataCollection(tot, pageSize);
                    currentSource.ItemsLoading += OnSessions_ItemsLoading;
                    photoList.ItemsSource = currentSource;
                });
                _requesting = true;
                agent.App.SD.getFolders(aid, 0, pageSize);
            }
        }

        /// <summary>
        /// Stores the access token if one was returned and asks for the root folder, which
        /// bg_downloader handles. On failure the failure message is shown on the UI thread, and
        /// error records whether the connection failed.
        /// </summary>
        void sd_connectedBG(bool val, string access)
        {
            if (val)
            {
                if (!string.IsNullOrEmpty(access))
                {
                    agent.App.SD.accessToken = access;
                }
                agent.App.SD.gotRoot += bg_downloader;
                agent.App.SD.getRoot(null);
            }
            else
            {
                this.Dispatcher.BeginInvoke(() => connectionFailed());
            }
            error = !val;
            setProgress(false, null);
        }

        /// <summary>
        /// Handles the root lookup and detaches itself. With a root id and a count of zero or more,
        /// the root becomes both folderId and lastParentID and is saved so the next start restores
        /// it; download(true) then fetches that folder through getRoot and downloadRoot(aid, tot).
        /// Anything else counts as a failed connection.
        /// </summary>
        void bg_downloader(string aid, int tot)
        {
            agent.App.SD.gotRoot -= bg_downloader;
            if (!string.IsNullOrEmpty(aid))
            {
                if (tot >= 0)
                {
                    folderId = lastParentID = aid;
                    agent.App.settings.setSetting(Property.lastFolderId, aid);
                    currentSource = new VirtualizingDataCollection(tot, pageSize);
                    currentSource.ItemsLoading += OnSessions_ItemsLoading;
                    download(true);
                    return;
                }
            }
            this.Dispatcher.BeginInvoke(() => connectionFailed());
            error = true;
        }

        /// <summary>
        /// The control raises this for a range it has not loaded yet. While a request is
        /// outstanding the event is ignored. e.Count is passed as the count, not an end index; for
        /// example StartIndex 56 and Count 56 call getFolders(folderId, 56, 56) and set lastIndex
        /// to 56.
        /// </summary>
        private void OnSessions_ItemsLoading(object sender, VirtualizingDataCollectionItemsLoadingEventArgs e)
        {
            if (_requesting) return;

            int start = lastIndex = e.StartIndex;
            int end = e.Count;
            // Set before the request, so that a reply arriving at once is accepted.
            _requesting = true;
            agent.App.SD.getFolders(folderId, start, end);
        }

        /// <summary>
        /// Handles gotFolders. A page is dropped when no request is pending or when its first item
        /// belongs to another folder; a null page sets error. Folders and albums come first, sorted
        /// by name, then the other items sorted by when_taken. The finished list is loaded at
        /// lastIndex on the UI thread.
        /// </summary>
        private void received(Live_BG.SkyDrive.Directory page)
        {

            if (!_requesting) return;
            if (page == null)
            {
                error = true;
                return;
            }
            if (page.data.Count > 0 && page.data[0].parent_id != folderId)
                return;

            // Path of the current folder below the root. For example, in Work entered from Docs at
            // the top, backLevelNames holds SkyManager and Docs, so parent is "Docs/Work/".
            string parent = folderPath() + folderName + "/";
            // Only the first page starts a new photo list; later pages append to it.
            if (lastIndex == 0)
            {
                App.PHOTOS = new System.Collections.ObjectModel.ObservableCollection<App.photo>();
            }
            ObservableCollection<Thumb> d = new ObservableCollection<Thumb>();
            foreach (Live_BG.SkyDrive.DirItem f in from item in page.data
                                                   where item.type == "folder" || item.type == "album"
                                                   orderby item.name
                                                   select item)
            {
                // A count of 7 gives "7 items"; the count is also kept as a string so pin_tap can
                // size the folder's collection when it is opened.
                string fc = f.count + " items";
                d.Add(new Thumb { id = f.id, name = f.name, count = f.count.ToString(), size = fc, type = f.type });
            }
            foreach (Live_BG.SkyDrive.DirItem files in from item in page.data
                                                        where item.type != "folder" && item.type != "album"
                                                        orderby item.when_taken
                                                        select item)
            {
                String fsize = "";
                if (files.type == "photo")
                {
                    // Example: 1024 by 768 pixels and 2097152 bytes give "1024 X 768 | 2 MB | "
                    // followed by the time taken. The Thumb gets no type, which marks it as a
                    // photo for pin_tap and goLevelUp.
                    fsize = files.width + " X " + files.height + " | " + (Math.Round((double)files.size / 1048576, 2)) + " MB | " + files.when_taken.ToString("MM/dd/yyyy HH:mm:ss");
                    d.Add(new Thumb
                    {
                        id = files.id,
                        name = this.largeView ? "" : files.name, //only for small view, large file names are ugly
                        src = files.picture == null ? null : new Uri(files.picture),
                        size = fsize
                    });

                    // create the collection of all photo-ids and photo-thumbnails
                    // this is used to link photos into the photo viewer
                    App.PHOTOS.Add(new App.photo() { id = files.id, name = files.name, ImageUri = files.picture });
                }
                else
                {
                    // Other files show their size in MB rounded to two places and their creation
                    // time.
                    fsize = (Math.Round((double)files.size / 1048576, 2)) + " MB | " + files.created_time.ToString("MM/dd/yyyy HH:mm:ss");
                    // The link id is the text between the first and second "!" of the item id, so
                    // "a!b!c" gives "b". An id with fewer than two "!" makes Substring throw.
                    string linkId = files.id;
                    int oi = linkId.IndexOf("!") + 1;
                    linkId = linkId.Substring(oi);
                    linkId = linkId.Substring(0, linkId.IndexOf("!"));
                    // The link is the link id followed by the URL-encoded path of the file, for
                    // example "/Docs/Work/report.docx"; pin_tap appends it to BASE.
                    d.Add(new Thumb
                    {
                        id = files.id,
                        name = files.name,
                        src = GetIcon(files.name + (files.type == "photo" ? ".jpeg" : "")),
                        size = fsize,
                        type = files.type,
                        link = linkId + HttpUtility.UrlEncode("/" + parent + files.name)
                    });
                }
            }

            // The index is copied before _requesting is cleared, because a new ItemsLoading may
            // change lastIndex before the queued UI call runs.
            int index = lastIndex;
            _requesting = false;

            Dispatcher.BeginInvoke(() =>
                {
                    currentSource.LoadItems(index, d);
                    setProgress(false, null);
                });
            error = false;
        }


        // set the file icon image, based on the type
        // i.e. the file extension
        private Uri GetIcon(string fileName)
        {
            // The leading dot is removed, so "report.docx" gives "docx" and the Word icon. A name
            // with no extension gives an empty string and the default icon. Matching is
            // case-sensitive, so "DOCX" also gets the default icon.
            string ext = Path.GetExtension(fileName);
            if (ext.Length > 0)
                ext = ext.Substring(1);
            switch (ext)
            {
                case "doc":
                case "docx":
                    return new Uri("/img/fileIcons/word.png", UriKind.Relative);
                case "xls":
                case "xlsx":
                    return new Uri("/img/fileIcons/excel.png", UriKind.Relative);
                case "pdf":
                    return new Uri("/img/fileIcons/pdf.png", UriKind.Relative);
                case "ppt":
                case "pptx":
                    return new Uri("/img/fileIcons/powerpoint.png", UriKind.Relative);
                case "txt":
                    return new Uri("/img/fileIcons/file_txt_large.png", UriKind.Relative);
                case "zip":
                    return new Uri("/img/fileIcons/file_zip_large.png", UriKind.Relative);
                case "mp3":
                    return new Uri("/img/fileIcons/music.png", UriKind.Relative);

                default:
                    return new Uri("/img/file_other.png", UriKind.Relative);
            }
        }

        /// <summary>
        /// A pending root reply is detached so that it does not rebuild the list after a tap.
        /// Resetting SelectedItem lets the same item be tapped again, and the nested change event
        /// then finds null and does nothing.
        /// </summary>
        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Thumb current = photoList.SelectedItem as Thumb;
            if (current != null)
            {
                agent.App.SD.gotRoot -= downloadRoot;
                pin_tap(current);

                photoList.SelectedItem = null;
            }
        }

        /// <summary>
        /// Photos (null type) open the viewer in mode 0 only. Folders and albums are entered in
        /// every mode, so pick mode can browse to a target. Other files open in mode 0 only.
        /// </summary>
        private void pin_tap(Thumb tile)
        {

            if (tile.type == null)
            {
                if (mode == 0)
                {
                    NavigationService.Navigate(new Uri("/photo.xaml?id=" + tile.id + "&path=" + folderId, UriKind.Relative));
                }
            }
            else
            {
                if (tile.type == "album" || tile.type == "folder")
                {
                    // Cleared so that the new collection's first ItemsLoading sends a request.
                    _requesting = false;
                    setProgress(true, null);
                    if (backLevels == null)
                    {
                        backLevels = new Stack<VirtualizingDataCollection>(5);
                        backParentIDs = new Stack<string>(5);
                        backLevelNames = new Stack<string>(5);
                    }
                    backLevels.Push(currentSource);
                    backParentIDs.Push(folderId);
                    backLevelNames.Push(folderName);
                    folderName = titleText.Text = tile.name;
                    folderId = tile.id;

                    // Entering Work from Docs at the top gives folderPath "Docs/" and the
                    // breadcrumb "location: Docs > ".
                    breadcrumbText.Text = "location: " + folderPath().Replace("/", " > ");

                    navigationIcon.Visibility = Visibility.Visible;

                    // The folder's item count sizes the new collection. With zero items the empty
                    // text is shown and the progress indicator stopped here, since an empty
                    // collection has nothing to request.
                    App.totalPhotos = Convert.ToInt32(tile.count);
                    setStat(App.totalPhotos);
                    currentSource = new VirtualizingDataCollection(App.totalPhotos, pageSize);
                    currentSource.ItemsLoading += OnSessions_ItemsLoading;
                    lastIndex = 0;
                    photoList.ItemsSource = currentSource;
                    if (App.totalPhotos == 0){
                    photoList.EmptyContent = "No Files";
                    setProgress(false, null);}
                    // Re-enabled because btnMove and the context-menu move disable it until the
                    // user opens a target folder.
                    primaryActionButton.IsEnabled = true;
                }
                else
                {
                    if (mode == 0)
                    {
                        string ext = Path.GetExtension(tile.name);
                        // The extension without its dot is looked up in the space-separated list;
                        // documents open in the web browser at BASE plus the Thumb's link.
                        if (ext.Length > 1 && "doc docx xls xlsx ppt pptx pdf txt".Contains(ext.Substring(1)))
                        {
                            var task = new Microsoft.Phone.Tasks.WebBrowserTask();
                            task.Uri = new Uri(BASE + tile.link);
                            task.Show();
                        }
                        else
                            MessageBox.Show("File extension not supported", "SkyManager", MessageBoxButton.OK);
                    }
                }
            }
        }
        public void receive_fb_dialog(bool ok)
        {
        }

        private void emit(bool debug)
        {
        }

        private void showMessage(string msg)
        {
            MessageBox.Show(msg);
        }

        /// <summary>
        /// The back key first closes the create-folder panel, then leaves move mode, then, when
        /// check mode is off, goes up one level. If goLevelUp returns false the back navigation
        /// goes ahead. In save mode it also goes up a level.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (createFolderPanel.Visibility == Visibility.Visible)
            {
                createFolderPanel.Visibility = Visibility.Collapsed;
                e.Cancel = true;
                return;
            }
            if (actionPanel.Visibility == Visibility.Visible)
            {
                if (mode == 1)
                {
                    setPickMode(false, true);
                    e.Cancel = true;
                    return;
                }
            }
            if (!photoList.IsCheckModeActive)
            {
                if (goLevelUp())
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// At the top of the shared view this leaves the shared view. Otherwise it pops the three
        /// stacks together and rebinds the previous collection, whose items are already loaded, and
        /// rebuilds App.PHOTOS from its photos. A count of 1 means the top level was just reached.
        /// Returns true whenever the key press was handled.
        /// </summary>
        private bool goLevelUp()
        {
            int c = backLevels == null ? 0 : backLevels.Count;
            if (_shared && c == 0)
            {
                mnShared_Click(null, null);
                return true;
            }
            if (c > 0)
            {
                lastIndex = 0;
                _requesting = false;
                currentSource = backLevels.Pop();
                folderId = backParentIDs.Pop();
                folderName = titleText.Text = backLevelNames.Pop();
                if (c == 1)
                {
                    navigationIcon.Visibility = Visibility.Collapsed;
                    breadcrumbText.Text = "";
                }
                else
                    breadcrumbText.Text = "location: " + folderPath().Replace("/", " > ");
                //reset the photo set (clear and add the current folder set)
                setStat(currentSource.Count);
                photoList.ItemsSource = currentSource;
                // The viewer's list must match the folder now shown, so it is rebuilt from the
                // photo entries (null type) of the restored collection.
                App.PHOTOS.Clear();

                foreach (Thumb item in currentSource.OfType<Thumb>())
                {

                    // create the collection of all photo-ids and photo-thumbnails
                    // this is used to link photos into the photo viewer
                    if (item.type == null)
                    {
                        App.PHOTOS.Add(new App.photo() { id = item.id, name = item.name, ImageUri = item.src.ToString() });
                    }
                }

                // The flag is consumed once: the first page of the restored folder is requested
                // again from index 0.
                if (App.refreshParent)
                {
                    _requesting = true;
                    agent.App.SD.getFolders(folderId, 0, pageSize);
                    App.refreshParent = false;
                }
            }
            return c > 0;
        }

        /// <summary>
        /// Toggling check mode raises IsCheckModeActiveChanged, which swaps in the smaller
        /// application bar.
        /// </summary>
        private void btnSelect(object sender, EventArgs e)
        {
            photoList.IsCheckModeActive = !photoList.IsCheckModeActive;
        }

        /// <summary>
        /// The checked ids are kept in marked and removed after confirmation; onRemoved handles the
        /// reply.
        /// </summary>
        private void btnRemove(object sender, EventArgs e)
        {
            marked = photoList.CheckedItems.Select(i => (i as Thumb).id).ToArray();
            if (MessageBox.Show(string.Format("Delete {0} selected item(s)?", marked.Length), "Are you sure?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                setProgress(true, "Please wait for completion");
                agent.App.SD.remove(marked);
            }
        }

        /// <summary>
        /// Enumerating a stack goes from the last push to the first, and each name is put in front,
        /// so the outermost folder comes first. For example, pushes SkyManager, A, B give "A/B/";
        /// entries named "SkyManager" are skipped, and a null stack gives "".
        /// </summary>
        private string folderPath()
        {
            string menu = "";
            if (backLevelNames != null)
            {
                IEnumerator<string> step = backLevelNames.GetEnumerator();
                while (step.MoveNext())
                {
                    if (step.Current != "SkyManager")
                    {
                        menu = step.Current + "/" + menu;
                    }
                }
            }
            return menu;
        }

        /// <summary>
        /// val true enters folder-pick mode; moving picks moving (mode 1) or saving (mode 2). val
        /// false leaves the mode and clears the checks.
        /// </summary>
        private void setPickMode(bool val, bool moving)
        {
            // The item count shown is at least 1, because a context-menu move has no checked
            // items. The storyboard runs forward to reveal the action panel.
            if (val)
            {
                titleText.Text = "select folder";
                actionHintText.Text = moving ? "Move items" : "Save files to folder";
                primaryActionButton.Content = moving ? "Move here" : "Save here";
                breadcrumbText.Text = "";
                selectionCountText.Text = moving ? string.Format("{0} item(s) to move", Math.Max(1, photoList.CheckedItems.Count)) : "Browse to the folder where further files should be saved.";
                modeStoryboard.AutoReverse = false;
                modeStoryboard.Begin();
            }
            else
            {
                // Reversing from 700 ms plays the panel animation backwards; all checks are
                // cleared.
                modeStoryboard.AutoReverse = true;
                modeStoryboard.SeekAlignedToLastTick(new TimeSpan(0, 0, 0, 0, 700));
                photoList.CheckedItems.Clear();
            }

            // The 200-pixel bottom margin leaves room for the action panel while in pick mode.
            photoList.Margin = new Thickness(20, 100, 0, val ? 200 : 0);
            mode = val ? (moving ? 1 : 2) : 0;
            // Both application bars are hidden during pick mode and shown again when it ends.
            ApplicationBar.IsVisible = smaller.IsVisible = !val;
            if (old != null)
                old.IsVisible = !val;
        }

        /// <summary>
        /// In save mode the chosen folder's name and id are stored in App and the page goes back to
        /// its caller. Otherwise pick mode ends and marked is moved into the current folder;
        /// onMoved handles the reply.
        /// </summary>
        private void btnDoMove_Click(object sender, RoutedEventArgs e)
        {
            if (mode == 2)
            {
                primaryActionButton.IsEnabled = false;
                App.currentSDfolder = folderName;
                App.currentSDfolderId = folderId;
                NavigationService.GoBack();
            }
            else
            {
                setPickMode(false, true);
                setProgress(true, "Moving folder");
                if (marked == null || marked.Length == 0)
                    marked = new string[] { pressedItem.id };
                agent.App.SD.move(marked, folderId);
            }
        }

        /// <summary>
        /// Going up also re-enables the primary button, because the previous level is a valid
        /// target.
        /// </summary>
        private void backFolder_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            goLevelUp();
            primaryActionButton.IsEnabled = true;
        }

        /// <summary>
        /// Empty names are ignored. The createdFolder handler is attached for this one call and
        /// removes itself when it runs.
        /// </summary>
        private void btnDoCreateFolder_Click(object sender, RoutedEventArgs e)
        {
            if (folderNameBox.Text.Length > 0)
            {
                createFolderPanel.Visibility = Visibility.Collapsed;
                setProgress(true, "Creating folder");
                agent.App.SD.createdFolder += App_createdFolder;
                agent.App.SD.createFolder(folderNameBox.Text, folderId);
                createFolderPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// In pick mode the action panel hidden by btnNewFold_Tap is shown again; the listing is
        /// then refreshed so the new folder appears.
        /// </summary>
        void App_createdFolder(string ReceivedData)
        {
            agent.App.SD.createdFolder -= App_createdFolder;
            if (mode > 0)
                actionPanel.Visibility = Visibility.Visible;
            btnRefresh(null, null);
            pickReward();
        }

        /// <summary>
        /// The upload page reads the target folder from these App fields.
        /// </summary>
        private void btnUpload_Click(object sender, EventArgs e)
        {
            App.currentSDfolderId = folderId;
            App.currentSDfolder = folderName;
            NavigationService.Navigate(new Uri("/uploads.xaml", UriKind.Relative));
        }

        #region "photo upload"
        /// <summary>
        /// The chosen photo is decoded to a bitmap and uploaded by pickImage.
        /// </summary>
        private void pick_Completed(object sender, Microsoft.Phone.Tasks.PhotoResult e)
        {
            if (e.TaskResult == Microsoft.Phone.Tasks.TaskResult.OK)
                this.pickImage(PictureDecoder.DecodeJpeg(e.ChosenPhoto));
        }

        /// <summary>
        /// Runs the UI work through the dispatcher; it refreshes the listing and may show a reward
        /// only when the removal succeeded.
        /// </summary>
        private void onRemoved(bool ok)
        {
            Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show("deleted!...");
                    btnRefresh(null, null);
                    setProgress(false, null);
                    if (ok)
                        pickReward();
                }
            );
        }
        #endregion

        /// <summary>
        /// Resets the paging state first. After an error it reconnects from scratch; in the shared
        /// view it reloads the device list; otherwise getRoot re-reads the current folder's count
        /// and refreshedFolder rebuilds the list.
        /// </summary>
        private void btnRefresh(object sender, EventArgs e)
        {
            setProgress(true, null);

            _requesting = false;
            lastIndex = 0;
            if (error)
            {
                downloadRoot();
                return;
            }
            if (_shared)
            {
                downloadShared();
                return;
            }
            agent.App.SD.gotRoot += refreshedFolder;
            agent.App.SD.getRoot(folderId);
        }

        /// <summary>
        /// Detaches itself. The new collection starts empty, so its first ItemsLoading fetches from
        /// index 0 and received later stops the progress indicator.
        /// </summary>
        private void refreshedFolder(string aid, int tot)
        {
            agent.App.SD.gotRoot -= refreshedFolder;
            if (!string.IsNullOrEmpty(aid))
            {
                lastIndex = 0;
                currentSource = new VirtualizingDataCollection(tot, pageSize);
                currentSource.ItemsLoading += OnSessions_ItemsLoading;
                this.Dispatcher.BeginInvoke(() => photoList.ItemsSource = currentSource);
                return;
            }
            this.Dispatcher.BeginInvoke(() => connectionFailed());
            error = true;
        }

        /// <summary>
        /// The primary button stays disabled until a folder is entered. The ids are taken while the
        /// items are still checked, before check mode is turned off.
        /// </summary>
        private void btnMove(object sender, EventArgs e)
        {
            primaryActionButton.IsEnabled = false;
            setPickMode(true, true);
            marked = photoList.CheckedItems.Select(i => (i as Thumb).id).ToArray();
            photoList.IsCheckModeActive = false;

        }

        /// <summary>
        /// On success the refresh reloads the folder; on failure only the progress indicator is
        /// stopped.
        /// </summary>
        public void onMoved(bool ok)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (ok)
                    btnRefresh(null, null);
                else
                    setProgress(false, null);
            });
        }

        #region iPhone style behaviour

        /// <summary>
        /// On the first call the original bar is saved and the smaller bar gets the delete and move
        /// buttons from the page resources. Each switch disables both buttons until something is
        /// checked; false restores the original bar.
        /// </summary>
        private void setAppBar(bool val)
        {
            if (val)
            {
                if (old == null)
                {
                    old = ApplicationBar;
                    smaller.Buttons.Add(Resources["deleteMenu"] as ApplicationBarIconButton);
                    smaller.Buttons.Add(Resources["moveMenu"] as ApplicationBarIconButton);
                }

                (smaller.Buttons[0] as ApplicationBarIconButton).IsEnabled = false;
                (smaller.Buttons[1] as ApplicationBarIconButton).IsEnabled = false;

                ApplicationBar = smaller;
            }
            else
            {
                ApplicationBar = old;
            }
        }

        private void list_IsCheckModeActiveChanged(object sender, IsCheckModeActiveChangedEventArgs e)
        {
            setAppBar(e.CheckBoxesVisible);
        }

        /// <summary>
        /// Delete and move are enabled only when at least one item is checked and the shared view
        /// is not shown.
        /// </summary>
        private void list_ItemCheckedStateChanged(object sender, ItemCheckedStateChangedEventArgs e)
        {
            bool state = photoList.CheckedItems.Count > 0;
            (smaller.Buttons[0] as ApplicationBarIconButton).IsEnabled = !_shared && state;
            (smaller.Buttons[1] as ApplicationBarIconButton).IsEnabled = !_shared && state;
        }

        #endregion
        #region onnavigated events

        /// <summary>
        /// Marks the page as returning so Loaded skips its work. When this page starts the
        /// navigation, the client's handlers are detached so replies are not handled while away,
        /// and OnNavigatedTo attaches them again. Heading to photo.xaml sets refreshParent.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            setProgress(false, null);
            _returning = true;
            if (e.IsNavigationInitiator)
            {
                agent.App.SD.connected -= download;
                agent.App.SD.gotFolders -= received;
                agent.App.SD.removed -= onRemoved;
                agent.App.SD.moved -= onMoved;
                // Returning from the photo viewer refreshes the parent folder.
                if (e.Uri.ToString().Contains("/photo.xaml"))
                    App.refreshParent = true;
            }
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Creates the client if none exists yet, attaches the four handlers, and refreshes when
        /// refreshParent is set.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (e.IsNavigationInitiator)
            {
                if (agent.App.SD == null) agent.App.SD = new Live_BG.SkyDrive();
                agent.App.SD.connected += download;
                agent.App.SD.gotFolders += received;
                agent.App.SD.removed += onRemoved;
                agent.App.SD.moved += onMoved;

                if (App.refreshParent)
                    btnRefresh(null, null);
            }

            base.OnNavigatedTo(e);
        }


        #endregion

        /// <summary>
        /// Switches between the wrap grid (large view) and the horizontal stack (small view). The
        /// menu item text gets a "• " prefix in the small view, which is removed again on return.
        /// The collection is rebuilt with the same count but the new page size, so items are
        /// fetched again from index 0.
        /// </summary>
        private void mnDetails_Click(object sender, EventArgs e)
        {
            photoList.ItemsSource = null;
            // With no listing yet, the new view starts from an empty one.
            if (currentSource == null)
                currentSource = new VirtualizingDataCollection(0, pageSize);
            var button = base.ApplicationBar.MenuItems[1] as ApplicationBarMenuItem;
            if (photoList.VirtualizationStrategyDefinition is StackVirtualizationStrategyDefinition)
            {
                largeView = true;
                photoList.VirtualizationStrategyDefinition = new WrapVirtualizationStrategyDefinition { Orientation = System.Windows.Controls.Orientation.Vertical };
                setStat(currentSource.Count);
                // Removes the two characters "• " added when the small view was chosen.
                button.Text = button.Text.Substring(2);
            }
            else
            {
 
                largeView = false;
                photoList.VirtualizationStrategyDefinition = new StackVirtualizationStrategyDefinition
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal
                };
                photoList.ItemTemplate = Resources["small"] as DataTemplate;
                photoList.ItemLoadingTemplate = Resources["smallLoad"] as DataTemplate;
                button.Text = "• " + button.Text;

              
            }
            currentSource = new VirtualizingDataCollection(currentSource.Count, pageSize);
            currentSource.ItemsLoading += OnSessions_ItemsLoading;
            lastIndex = 0;
            photoList.ItemsSource = currentSource;
        }

        #region context menus

        /// <summary>
        /// The item comes from the focused element's DataContext, and the action is chosen by the
        /// menu entry's text.
        /// </summary>
        void menu_ItemTapped(object sender, ContextMenuItemSelectedEventArgs e)
        {
            pressedItem = contextMenu.FocusedElement.DataContext as Thumb;
            switch (e.SelectedItem.ToString())
            {
                case "delete":
                    // Deletes just this item, with the same confirmation and reply path as
                    // btnRemove.
                    marked = new string[] { pressedItem.id };
                    if (MessageBox.Show(string.Format("Delete {0} selected item(s)?", marked.Length), "Are you sure?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        setProgress(true, "Please wait for completion");
                        agent.App.SD.remove(marked);
                    }
                    break;
                case "move":
                    // A single-item move; the primary button waits until a target folder is
                    // entered.
                    marked = new string[] { pressedItem.id };
                    primaryActionButton.IsEnabled = false;
                    setPickMode(true, true);
                    break;
                case "open":
                    // Photos go straight to the viewer; everything else goes through pin_tap.
                    if (pressedItem.type == null)
                        NavigationService.Navigate(new Uri("/photo.xaml?id=" + pressedItem.id + "&path=" + folderId, UriKind.Relative));
                    else
                        pin_tap(pressedItem);
                    break;
                case "pin to start":
                    pinItem(pressedItem);
                    break;
            }
        }

        #endregion

        #region "MOVING AND COPYING"

        // internal menu for uploading/creating folders
        private void mnFolder_Click(object sender, EventArgs e)
        {            
            folderNameBox.Text = "";        // clear the textbox
            createFolderPanel.Visibility = Visibility.Visible;       // reveal the panel
            folderNameBox.Focus(); // focus the textbox for text input

        }
        #endregion

        private void mnFacebook_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Facebook.xaml", UriKind.Relative));
        }

        private void mnSettings_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/settings.xaml", UriKind.Relative));
        }

        #region photo upload code
        private void mnUpload_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/photolocal.xaml", UriKind.Relative));
        }

        /// <summary>
        /// The action panel is hidden while the folder name is typed; App_createdFolder shows it
        /// again in pick mode.
        /// </summary>
        private void btnNewFold_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            actionPanel.Visibility = Visibility.Collapsed;
            mnFolder_Click(null,null);
        }

        /// <summary>
        /// A dlStat of -1 turns this off. rnd.Next(10) returns 0 to 9, so only 7, 8 and 9 pass: 3
        /// chances in 10. Without a license, a dlStat of 0 loads ads; otherwise the ad page is
        /// shown when dlStat is 2 and the current second is above 30, and the offer page in all
        /// other cases. Any exception from navigation is caught and ignored.
        /// </summary>
        private void pickReward()
        {

            if (App.dlStat == -1) return;

            Random rnd = new Random();


            if (rnd.Next(10) > 6)
                if (!LicenseManager.hasLicense())
                {

                    if (App.dlStat == 0)
                    {

                        App.getAds();

                    }
                    else
                        try
                        {
                            if (DateTime.Now.Second > 30 && App.dlStat == 2)
                            {
                                NavigationService.Navigate(new Uri("/Ad.xaml", UriKind.Relative));
                            }
                            else
                            {
                                NavigationService.Navigate(new Uri("/Trial.xaml", UriKind.Relative));
                            }

                        }
                        catch { }
                }

        }

        private void pickImage(WriteableBitmap image)
        {
            #region remove caches

            // The queue is copied to a list first so that removing requests does not disturb the
            // enumeration; every queued request is removed, from last to first.
            List<BackgroundTransferRequest> requestsList = BackgroundTransferService.Requests.ToList();
            for (int ra = requestsList.Count; ra > 0; ra--)
            {
                BackgroundTransferService.Remove(requestsList[ra - 1]);
            }

            #endregion

            #region save bmp to stream

            MemoryStream save = new MemoryStream();
            // Encodes the bitmap at full size with quality 90, then rewinds the stream so the byte
            // copy starts at the beginning.
            image.SaveJpeg(save, image.PixelWidth, image.PixelHeight, 0, 90);
            save.Seek(0, System.IO.SeekOrigin.Begin);
            Byte[] buffer = new Byte[save.Length];
            save.Read(buffer, 0, buffer.Length);

            #endregion

            #region save bmp to file

            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Access the BackgroundTransferService shared directory.
                string dir = Path.GetDirectoryName(BACKGROUND_TRANSFER_LOCATION);

                // Create directory if it doesn't exist.
                if (!store.DirectoryExists(dir))
                {
                    store.CreateDirectory(dir);
                }
                // Copy a file to the location that is being shared.
                using (IsolatedStorageFileStream file = store.CreateFile(BACKGROUND_TRANSFER_LOCATION))
                {
                    file.Write(buffer, 0, buffer.Length);
                }
            }

            #endregion

            #region send bmp

            using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The upload URI targets the current folder and carries the client's access token
                // in the query string.
                Uri uploadUri = new Uri("https://apis.live.net/v5.0/" + folderId +
                  "/files/myimage.jpg?access_token=" + agent.App.SD.accessToken + "&ps=bg&format=file", UriKind.Absolute);
                _currentRequest = new BackgroundTransferRequest(uploadUri);
                
                _currentRequest.Method = "POST";

                // The relative path refers to isolated storage; background uploads must come from
                // the /shared/transfers directory.
                _currentRequest.UploadLocation = new Uri(BACKGROUND_TRANSFER_LOCATION, UriKind.Relative);
                _currentRequest.TransferPreferences = TransferPreferences.AllowCellular;
                // Only the status event is handled; each status change is shown in a message box.
                _currentRequest.TransferStatusChanged += new EventHandler<BackgroundTransferEventArgs>(request_TransferStatusChanged);
                BackgroundTransferService.Add(_currentRequest);

            }

            #endregion
        }

        void request_TransferProgressChanged(object sender, BackgroundTransferEventArgs e)
        {
            MessageBox.Show(e.Request.BytesSent.ToString());
        }

        void request_TransferStatusChanged(object sender, BackgroundTransferEventArgs e)
        {
            MessageBox.Show(e.Request.StatusCode.ToString());
        }

        /// <summary>
        /// Helper that creates a byte array that represents the multipart form data.
        /// </summary>
        /// <param name="parameter">The parameters to pass as multipart form data</param>
        /// <param name="boundary">The boundary that is used to seperate items in the multipart form data.</param>
        /// <returns>A byte array that represents all parameters and files for an upload.</returns>
        public byte[] CreateMultipartFormData(Dictionary<string, object> parameter, string boundary)
        {
            // Each parameter is preceded by "--boundary" and a line break, and the body ends with
            // "--boundary--". Stream values are read in full from position 0 in 1024-byte chunks
            // and sent with file headers. Other values are treated as strings. Example: {"title":
            // "x"} with boundary B gives --B, a Content-Disposition line for title, a blank line,
            // x, then --B--.
            List<byte> buffer = new List<byte>();

            foreach (var item in parameter)
            {
                buffer.AddRange(Encoding.UTF8.GetBytes("--" + boundary + "\r\n"));
                if (item.Value is Stream)
                {
                    var file = item.Value as Stream;
                    var fileBytes = new List<byte>();

                    string header = string.Empty;
                    // The stream must support seeking, because it is rewound before reading.
                    file.Seek(0, System.IO.SeekOrigin.Begin);
                    int l= 0;
                    while (true)
                    {
                        Byte[] x = new Byte[1024];
                        l = file.Read(x, 0, 1024);
                        if (l <= 0) break;
                        // Only the l bytes actually read are copied, so the last partial chunk
                        // adds no zero padding.
                        fileBytes.AddRange(x.Take(l));
                    }

                    // The key is used as both the form field name and the file name.
                    header = header.Insert(header.Length, string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{0}\"\r\n", item.Key));
                    header = header.Insert(header.Length, string.Format("Content-Type: application/octet-stream; name=\"{0}\"", item.Key, boundary));
                    header = header.Insert(header.Length, "\r\nContent-Transfer-Encoding: binary\r\n\r\n");

                    buffer.AddRange(Encoding.UTF8.GetBytes(header));
                    buffer.AddRange(fileBytes);
                    buffer.AddRange(Encoding.UTF8.GetBytes("\r\n"));
                }
                else
                {
                    string str = string.Empty;
                    // A value that is not a string becomes null here and is written as empty text.
                    var value = item.Value as string;

                    str = str.Insert(str.Length, string.Format("Content-Disposition: form-data; name=\"{0}\";" +
                        "\r\n\r\n", item.Key));
                    str = str.Insert(str.Length, value + "\r\n");

                    buffer.AddRange(Encoding.UTF8.GetBytes(str));
                }
            }

            buffer.AddRange(Encoding.UTF8.GetBytes("--" + boundary + "--"));

            return buffer.ToArray();
        }

        void _currentRequest_TransferProgressChanged(object sender, BackgroundTransferEventArgs e)
        {
            MessageBox.Show(e.Request.BytesSent.ToString());
        }
        #endregion

        /// <summary>
        /// In the shared view this turns it off: it restores the last normal folder, reloads it
        /// through download(true), clears the back stacks, removes the "• " marker from the third
        /// menu item and re-enables the upload button and first menu item. Otherwise it detaches a
        /// pending root reply and opens the shared view.
        /// </summary>
        private void mnShared_Click(object sender, EventArgs e)
        {
            this.titleText.Text = this.folderName = "SkyManager";

            if (_shared)
            {
                agent.App.SD.shared = _shared = false;
                folderId = lastParentID;
                lastIndex = 0;
                download(true);

                //reset visuals
                backLevels = null;
                backParentIDs = null;
                backLevelNames = null;

                breadcrumbText.Text = "";

                var b = ApplicationBar.MenuItems[2] as ApplicationBarMenuItem;
                b.Text = b.Text.Substring(2);

                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = true;
                //reset mymenu
                (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).IsEnabled = true;
                return;
            }

            agent.App.SD.gotRoot -= downloadRoot;
            // The first time, a new connection asks for the additional scopes, and the setting
            // records that they were granted so later calls go straight to downloadShared.
            if (agent.App.settings.getSetting(Property.sharedDevice, "").Length == 0)
            {
                Live.SkyDrive sd = new Live.SkyDrive();
                sd.scopes = new String[] { "wl.skydrive", "wl.skydrive_update", "wl.signin" };
                sd.connected += delegate(bool ok, string accToken)
                {
                    if (ok)
                    {
                        agent.App.settings.setSetting(Property.sharedDevice, "true");
                        agent.App.SD.accessToken = accToken;
                        downloadShared();
                    }
                };

                sd.ConnectNewScope();
                return;
            }
            downloadShared();
        }

        /// <summary>
        /// A null folderId makes getFolders list shared devices. The count is unknown, so the
        /// collection is given a fixed size of 200. The back stacks are cleared so that back at the
        /// top calls mnShared_Click. The menu marker is added only once, and upload and the first
        /// menu item are disabled while shared.
        /// </summary>
        private void downloadShared()
        {
            breadcrumbText.Text = "";
            titleText.Text = folderName = "This Device: SKY";
            setProgress(true, "retrieving shared devices");
            folderId = null;
            agent.App.SD.shared = _shared = true;

            photoList.ItemLoadingTemplate = null;

            // Set before binding so the new collection's first ItemsLoading does not duplicate the
            // explicit request below.
            _requesting = true;
            currentSource = new VirtualizingDataCollection(200, pageSize);
            currentSource.ItemsLoading += OnSessions_ItemsLoading;
            lastIndex = 0;

            backLevels = null;
            backParentIDs = null;
            backLevelNames = null;

            photoList.ItemsSource = currentSource;
            agent.App.SD.getFolders(null, 0, pageSize);

            ApplicationBarMenuItem b = ApplicationBar.MenuItems[2] as ApplicationBarMenuItem;
            if (!b.Text.StartsWith("• ")) b.Text = "• " + b.Text;

            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = !_shared;
            (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).IsEnabled = !_shared;
        }

        #region convert tile into image
        /// <summary>
        /// A photo pins its own image, with "PreviewThumbnail" in the URL replaced by "Thumbnail".
        /// A folder or album asks for up to 8 thumbnails and builds the tile in pinReady. Any other
        /// file pins its type icon.
        /// </summary>
        private void pinItem(Thumb item)
        {
            setProgress(true, "Pinning Live Tile...");
            if (item.type == null)
            {

                PinToStart p = new PinToStart(item);
                p.name = "SkyPhoto";
                p.urls = new string[] { item.src.ToString().Replace("PreviewThumbnail", "Thumbnail") };
                p.Build();
            }
            else
                if (item.type == "album" || item.type == "folder")
                {
                    // The handlers are swapped so the thumbnail reply goes to pinReady instead of
                    // being added to the listing; pinReady swaps them back.
                    agent.App.SD.gotFolders -= received;
                    agent.App.SD.gotFolders += pinReady;
                    agent.App.SD.getThumbs(item.id, 8);
                }
                else
                {
                    PinToStart p = new PinToStart(item);
                    p.name = item.name;
                    p.urls = new string[] { GetIcon(item.name + (item.type == "photo" ? ".jpeg" : "")).ToString() };
                    p.Build();
                }
        }

        /// <summary>
        /// Restores received as the gotFolders handler before doing anything else, so later pages
        /// reach the listing again.
        /// </summary>
        private void pinReady(Live_BG.SkyDrive.Directory f)
        {
            agent.App.SD.gotFolders -= pinReady;
            agent.App.SD.gotFolders += received;
            Random r = new Random();
            foreach (Live_BG.SkyDrive.DirItem item in f.data)
            {
                item.height = r.Next(30);
            }
            // At most four pictures fit on the tile: 8 thumbnails give 4 URLs, 2 give 2.
            int idCount = Math.Min(4, f.data.Count);
            string[] urls = new string[idCount];
            for (int idx = 0; idx < idCount; idx++)
                urls[idx] = f.data[idx].picture;
            // pressedItem is the item long-pressed in the context menu. Folder pins only come from
            // there, so the tile is named after it.
            PinToStart p = new PinToStart(pressedItem);
            p.name = pressedItem.name;
            p.urls = urls;
            p.Build();

        }

        #endregion
        #region live tiles support
        /// <summary>
        /// Composes a 173 by 173 tile image from the URLs, saves it under Shared/ShellContent, and
        /// creates a secondary Start tile that links back to MainPage. Build hands the work to the
        /// UI thread, where the bitmaps are created.
        /// </summary>
        public class PinToStart
        {
            public PinToStart(Thumb item)
            {
                this._item = item;
            }

            public delegate void _tileCreated();
            public event _tileCreated tileCreated;

            public void Build()
            {
                Deployment.Current.Dispatcher.BeginInvoke(Build_UI);
            }

            #region Instance variables 

            /// <summary>
            /// Images opened so far and images expected; the tile is written once the two are
            /// equal.
            /// </summary>
            private int _urlsProcessed = 0;
            private int _urlsCount = 0;
            private WriteableBitmap _tileImage;
            private Thumb _item;

            #endregion

            public string name;
            public string[] urls;

            /// <summary>
            /// Each opened image is counted. When the last one arrives the image is saved, and ok
            /// is set to false so the same call falls through to creating the tile. With no URLs,
            /// Build_UI calls this with false and the tile is created straight away.
            /// </summary>
            private void OnImageOpened(bool ok)
            {
                _urlsProcessed++;
                // Finished loading the last image
                if (ok)
                {
                    if (_urlsProcessed == _urlsCount)
                    {
                        IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                        // The file is named after the item, and the tile's BackgroundImage points
                        // to the same path.
                        IsolatedStorageFileStream writeFile = store.CreateFile("Shared/ShellContent/" + _item.name + ".jpg");
                        _tileImage.SaveJpeg(writeFile, 173, 173, 0, 90);
                        writeFile.Close();
                        ok = false;
                    }
                }
                if (!ok)
                {
                    StandardTileData liveTile = new StandardTileData();

                    liveTile.BackTitle = "SkyManager";
                    liveTile.Title = name;
                    // The back of the tile reads "screen shot" for a photo (null type), "folder"
                    // for a folder or album, and "file" for anything else.
                    liveTile.BackContent = "source: " + (_item.type == null ? "screen shot" : _item.type == "folder" | _item.type == "album" ? "folder" : "file");
                    liveTile.BackgroundImage = new Uri("isostore:/Shared/ShellContent/" + _item.name + ".jpg");
                    // The tile opens MainPage with id, type, link and src in its query string.
                    // MainPage_Loaded reads these same keys when the app starts from a tile.
                    ShellTile.Create(new Uri("/MainPage.xaml?ID=" + _item.id + "&type=" + _item.type + "&link=" + _item.link + "&src=" + _item.src, UriKind.Relative),
                            liveTile);

                }
            }
            private void Build_UI()
            {
                // Create a black square
                _tileImage = new WriteableBitmap(173, 173);
                // The tile starts filled with the theme's background colour, so the quarters that
                // get no image stay plain.
                _tileImage.FillRectangle(0, 0, 173, 173, (Color)System.Windows.Application.Current.Resources["PhoneBackgroundColor"]);
                _urlsCount = urls.Length;

                if (urls.Length > 0)
                {
                    // A single image fills the whole tile; otherwise each image takes one 86-pixel
                    // quarter.
                    bool single = urls.Length == 1;
                    BitmapImage image = new BitmapImage(new Uri(urls[0], UriKind.RelativeOrAbsolute));
                    // CreateOptions None makes the image load at once, without being displayed, so
                    // ImageOpened fires.
                    image.CreateOptions = BitmapCreateOptions.None;

                    // Once the first image has opened, place it on the tile
                    //  and load the remaining ones into their own quarter.
                    image.ImageOpened += delegate(object s, RoutedEventArgs e)
                    {
                        WriteableBitmap first = new WriteableBitmap(s as BitmapImage);
                        int firstSize = single ? 173 : 86;
                        _tileImage.Blit(new Rect(0, 0, firstSize, firstSize), first, new Rect(0, 0, first.PixelWidth, first.PixelHeight));
                        OnImageOpened(true);

                        // The remaining images are loaded only after the first has opened. Index i
                        // goes to x = (i % 2) * 87 and y = (i / 2) * 87: index 1 at (87, 0), index
                        // 2 at (0, 87), index 3 at (87, 87), leaving a 1-pixel gap between
                        // quarters.
                        for (int i = 1; i < urls.Length; i++)
                        {
                            // A copy of the loop variable, so each handler keeps its own position.
                            int index = i;
                            BitmapImage next = new BitmapImage(new Uri(urls[index], UriKind.RelativeOrAbsolute));
                            next.CreateOptions = BitmapCreateOptions.None;
                            next.ImageOpened += delegate(object s2, RoutedEventArgs e2)
                            {
                                WriteableBitmap part = new WriteableBitmap(s2 as BitmapImage);
                                int x = (index % 2) * 87;
                                int y = (index / 2) * 87;
                                _tileImage.Blit(new Rect(x, y, 86, 86), part, new Rect(0, 0, part.PixelWidth, part.PixelHeight));
                                OnImageOpened(true);
                            };
                        }
                    };
                }
                else
                {
                    OnImageOpened(false);
                }

            }

        }
        #endregion
    }
}
