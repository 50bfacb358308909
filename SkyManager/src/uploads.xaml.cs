/*
 * Shows upload queue counts and album statistics, and starts or stops the shared upload manager.
 * Loading fills the counts, the gallery label, timing figures from stored start and end times, and
 * the background switch; an autostart query string starts uploading at once. While uploading, the
 * page listens to the manager's per-file and finished events, whose handlers update the UI through
 * the dispatcher. isUploading gates the back key, navigation to the other lists and the follow-up
 * after album stats. Album statistics for the third pivot item are computed once and kept until
 * the queue is reset.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Phone.Info;
using agent;
using Telerik.Windows.Controls;
using Microsoft.Phone.BackgroundTransfer;


namespace SkyManager
{
    public partial class uploads : PhoneApplicationPage
    {
        public uploads()
        {
            InitializeComponent();
            this.Loaded += uploads_Loaded;
        }

        


        /// <summary>
        /// When true, Loaded refreshes only the counts and label and skips everything after them.
        /// </summary>
        private bool vue = false;
        /// <summary>
        /// Mirrors whether toggleUpload last started or stopped the manager; the back key, the list
        /// taps and the album stats read it.
        /// </summary>
        private bool isUploading = false;
        /// <summary>
        /// Stays false until Loaded has set the switch from the stored setting.
        /// </summary>
        private bool canSaveSettings = false;
        
        void uploads_Loaded(object sender, RoutedEventArgs e)
        {
            refreshQueueStats();

            summaryText.Text = agent.App.settings.getSetting("label", "random_label") + "'s Gallery";
           


           if(vue) return;
                // An autostart request begins uploading right away. The query is cleared so a
                // later Loaded does not start again, and the back entry is removed so back does
                // not return to the page that asked for it.
                if (NavigationContext.QueryString.ContainsKey("autostart"))
                    {
                        toggleUpload(true);
                        NavigationContext.QueryString.Clear();
                        NavigationService.RemoveBackEntry();
                    }



                // set time stats
                if (agent.App.settings.getSetting("endtime", "").Length > 0)
                {
                    // Both times are stored as text, and DateTime.Parse throws if the start time
                    // is empty or unreadable while an end time exists.
                    DateTime start = DateTime.Parse(agent.App.settings.getSetting("starttime", ""));
                    TimeSpan ep = DateTime.Parse(agent.App.settings.getSetting("endtime", "")) - start;
                    // A zero or negative span shows no timing text.
                    if (ep.TotalSeconds > 0)
                    {
                        int threads = Convert.ToInt32(agent.App.settings.getSetting("threads", "1"));
                        // The whole-upload figure is the elapsed seconds, and the first-part figure
                        // is the same span in minutes. For example, 600 s shows 10m and 600s.
                        timeText.Text = string.Format("File upload started on {0} @ {1} threads\nFirst part took: {2}m\nEntire upload took: {3}s", start.ToString("MMM-dd HH:mm:ss"), threads, Math.Round(ep.TotalMinutes, 1), Math.Round(ep.TotalSeconds));
                    }

                }


                // Setting IsChecked here fires the Checked or Unchecked handler while
                // canSaveSettings is still false, so those handlers only update the switch label
                // and neither write the setting nor show the message.
                backgroundSwitch.IsChecked = agent.App.settings.getSetting("alwaysUpload", "").Length > 0;
                canSaveSettings = true;


        }



        /// <summary>
        /// Starting needs a network connection and a confirmation, and a failure in either returns
        /// before any state changes; stopping needs neither.
        /// </summary>
        void toggleUpload(bool newstate)
        {
            if (newstate)
            {
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    MessageBox.Show("There's no internet connection. Connect to the internet and then press OK to start upload", "No connection", MessageBoxButton.OK);
                    return;
                }
                
                if (MessageBox.Show("Are you sure?", actionButton.Content.ToString(), MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    return;


                // Moves to the second pivot item, where uploadStatusText shows progress.
                mainPivot.SelectedIndex = 1;
                uploadStatusText.Text = "Started";

                // add upload events
                agent.App.uploadManager.finishedOneUpload += uploadManager_finishedOneUpload;
                // Both handlers are added when a run starts and removed when it stops, so they
                // stay attached only while uploading.
                agent.App.uploadManager.finishedUpload += uploadManager_finishedUpload;
                agent.App.uploadManager.startUpload();
            }
            else
            {
                uploadStatusText.Text = "";
                agent.App.uploadManager.stopUpload();
                agent.App.uploadManager.finishedOneUpload -= uploadManager_finishedOneUpload;
                agent.App.uploadManager.finishedUpload -= uploadManager_finishedUpload;
            }


            isUploading = newstate;


            // this won't put the phone into sleep
            PhoneApplicationService.Current.UserIdleDetectionMode = newstate ? IdleDetectionMode.Disabled : IdleDetectionMode.Enabled;


            // show spin on top bar.
            if (SystemTray.ProgressIndicator == null)
                SystemTray.ProgressIndicator = new ProgressIndicator();

            SystemTray.ProgressIndicator.IsIndeterminate = newstate;
            SystemTray.ProgressIndicator.IsVisible = newstate;
            SystemTray.ProgressIndicator.Text = newstate ? "Click phone's back button to cancel upload" : "";

            // During a run the button reads Uploading... and reset is disabled, so the queue
            // cannot be cleared mid-upload.
            actionButton.Content = newstate ? "Uploading..." : "Start upload";
            resetButton.IsEnabled = !newstate;
        }

        /// <summary>
        /// Called when the manager reports the end of a run; the text is updated through the
        /// dispatcher, with check or ERROR appended by outcome, and then setAd runs. It does not
        /// change isUploading.
        /// </summary>
        void uploadManager_finishedUpload(bool yes_no, string newstat)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if(yes_no)
                    uploadStatusText.Text += "check!\n" ;
                else
                    uploadStatusText.Text += "ERROR!\n";
                setAd();
            });
        }

        /// <summary>
        /// After each file the counts are refreshed on the UI thread and App.refreshParent is set.
        /// </summary>
        void uploadManager_finishedOneUpload(bool yes_no, string newstat)
        {
            Dispatcher.BeginInvoke(refreshQueueStats);
            App.refreshParent = true;
        }

        /// <summary>
        /// Fills the two count lines from the manager's getUploaded and getQueued with false;
        /// loadAlbumStats uses the same calls with true.
        /// </summary>
        void refreshQueueStats()
        {

            int atm = agent.App.uploadManager.getUploaded(false);
            uploadedCountText.Text = atm + " files manually uploaded";

            atm = agent.App.uploadManager.getQueued(false);
            queuedCountText.Text = atm + " files in queue";
        }

        /// <summary>
        /// Clearing pendingInfoText marks the album stats as stale, and calling
        /// pivot_SelectionChanged recomputes them at once if the stats item is showing.
        /// </summary>
        private void btnResetQueue_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (MessageBox.Show("Reset the files in queue and also the files that say \"done\"?\n\nThis shouldn't overwrite files already uploaded, but if it does just ignore it.", resetButton.Content.ToString(), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                agent.App.uploadManager.reset();

                refreshQueueStats();
                pendingInfoText.Text = "";

                pivot_SelectionChanged(null, null);
            }
        }

        private void btnUploadnow_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            toggleUpload(!isUploading);
        }

        /// <summary>
        /// Back first closes the confirm panel if it is open. During an upload back asks for
        /// confirmation: cancel keeps the page, OK stops uploading and lets navigation go on.
        /// Otherwise back works as usual.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {

            if (confirmPanel.Visibility == System.Windows.Visibility.Visible)
            {
                confirmPanel.Visibility = System.Windows.Visibility.Collapsed;
                e.Cancel = true;
                return;
            }


            if (isUploading)
            {
                if( MessageBox.Show("Are you sure?", actionButton.Content.ToString(), MessageBoxButton.OKCancel) != MessageBoxResult.OK){
                e.Cancel = true;
                return;
                }

                toggleUpload(false);
            }
        }

        /// <summary>
        /// Album stats load only when the third item is selected and pendingInfoText is empty; that
        /// empty text is the not-yet-loaded marker, so they are computed once until a reset clears
        /// it.
        /// </summary>
        private void pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
                if (mainPivot.SelectedIndex == 2)
                {
                    if (pendingInfoText.Text.Length == 0)
                    {
                        
                            ThreadPool.QueueUserWorkItem(loadAlbumStats);
                        
                    }
                }
        }

       


        /// <summary>
        /// Although queued on the thread pool, all the work, including reading the media library,
        /// runs inside a dispatcher call on the UI thread.
        /// </summary>
        private void loadAlbumStats(Object stateInfo)
        {
            Dispatcher.BeginInvoke(() =>
            {

                // calc size in bytes
                MediaLibrary m = new MediaLibrary();

                // The album named by the camFolder setting is preferred, with skydrive as the
                // default name.
                var album = m.RootPictureAlbum.Albums.FirstOrDefault(pa => pa.Name == agent.App.settings.getSetting("camFolder", "skydrive"));
                // Falls back to the album with the most pictures, or none if the library has no
                // albums at all.
                if (album == null) album = m.RootPictureAlbum.Albums.OrderByDescending(pa => pa.Pictures.Count).FirstOrDefault();
                if (album != null)
                {
                    long fileSize = 0;
                    // Every picture's image stream is opened only to add its length, so the time
                    // taken grows with the size of the album.
                    foreach (var photo in album.Pictures)
                    {
                        using (var image = photo.GetImage()) fileSize += image.Length;
                    }

                    // 1048576 is the number of bytes in a megabyte, so 5,242,880 bytes shows as
                    // 5MB.
                    pendingInfoText.Text = string.Format("Focused on this album:\n{0} files - {1}MB\n\n", album.Pictures.Count, Math.Round((fileSize / 1048576.0), 2));



                    long up = agent.App.uploadManager.getUploadedBytes(true);
                    long wt = agent.App.uploadManager.getQueuedBytes(true);

                    uploadedInfoText.Text = String.Format("{0} files uploaded - {1}MB", agent.App.uploadManager.getUploaded(true), Math.Round((up / 1048576.0), 2));
                    queuedInfoText.Text = String.Format("{0} files in queue - {1}MB", agent.App.uploadManager.getQueued(true), Math.Round((wt / 1048576.0), 2));

                    // The pending count is the album's pictures minus the manager's LOG entries,
                    // and the pending size is what is left after uploaded and queued bytes. For
                    // 500MB of photos with 300MB uploaded and 50MB queued, 150MB shows as pending.
                    ignoredInfoText.Text = string.Format("{0} files pending - {1}MB", (album.Pictures.Count - agent.App.uploadManager.LOG.Count), Math.Round((fileSize - up - wt) / 1048576.0, 2));


                    if(!isUploading)
                        ThreadPool.QueueUserWorkItem(checkState);

                }



            });


        }

        void checkState(object stateInfo)
        {
        }

        private void lbPending_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            mainPivot.SelectedIndex = 0;
        }

       


        /// <summary>
        /// Any non-empty value turns background uploading on, since Loaded checks only the length;
        /// the label changes even when Loaded sets the switch.
        /// </summary>
        private void bgSwitch_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if(canSaveSettings){
                agent.App.settings.setSetting("alwaysUpload", "yandere kawaii so desu chan");
                MessageBox.Show("Remember to keep the App marked as maintenance app using \"Unlocker\" if you want the twittering to work, otherwise you won't receive more updates from this app!", "Thank you for your support!", MessageBoxButton.OK);
            }
            backgroundSwitch.Content = "Background monitoring";
        }

        /// <summary>
        /// An empty value turns it off, matching the length check in Loaded.
        /// </summary>
        private void bgSwitch_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (canSaveSettings)
                agent.App.settings.setSetting("alwaysUpload", "");

            backgroundSwitch.Content = "Not running in background";
        }

        /// <summary>
        /// The ignored list opens only while no upload runs.
        /// </summary>
        private void lbIgnored_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!isUploading)
                NavigationService.Navigate(new Uri("/dejadas.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Only shows the confirm panel; the back key hides it again.
        /// </summary>
        private void btnflush_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            confirmPanel.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// The uploaded list opens only while no upload runs.
        /// </summary>
        private void lbupload_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!isUploading)
                NavigationService.Navigate(new Uri("/subidas.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Does nothing when App.dlStat is -1. Next(10) gives 0 to 9, so only 7, 8 and 9 pass,
        /// about 3 runs in 10. Without a license, a dlStat of 0 calls App.getAds and stops;
        /// otherwise the Ad page opens when the current second is over 30 and dlStat is 2, and the
        /// Trial page opens in every other case.
        /// </summary>
        private void setAd()
        {
            if (App.dlStat == -1)
                    return;

                Random what = new Random();
                if (what.Next(10) > 6)
                {
                    if (!LicenseManager.hasLicense())
                    {

                        if (App.dlStat == 0)
                        {
                            App.getAds();
                            return;
                        }

                        // Any exception from navigating is swallowed, so none escapes the
                        // dispatcher callback in uploadManager_finishedUpload.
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


        }


    }
}
