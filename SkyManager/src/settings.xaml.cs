/*
 * Edits upload preferences kept in agent.App.settings: the camera album, the maximum picture size
 * and a width. The constructor fills the pickers from the saved values. Only the save button
 * writes them back, updates agent.App.Width and returns, so leaving by Back discards edits. Menu
 * handlers open the about page or start the purchase.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using Telerik.Windows.Controls;

namespace SkyManager
{
    public class settings : PhoneApplicationPage
    {
        internal StackPanel LayoutRoot;
        internal RadNumericUpDown QualityPicker;
        internal RadListPicker AlbumPicker;
        internal RadNumericUpDown WidthPicker;
        internal Button DecideButton;
        internal ApplicationBarIconButton SaveButton;
        internal ApplicationBarMenuItem AboutMenuItem;
        internal ApplicationBarMenuItem GetFullMenuItem;
        private bool contentLoaded;

        public settings()
        {
            InitializeComponent();

            var mediaLibrary = new MediaLibrary();
            AlbumPicker.ItemsSource = mediaLibrary.RootPictureAlbum.Albums;
            // Falls back to a null selection when the saved album name no longer exists; Save then
            // keeps the saved name.
            AlbumPicker.SelectedItem = mediaLibrary.RootPictureAlbum.Albums.FirstOrDefault(album => album.Name == agent.App.settings.getSetting("camFolder", "Camera Roll"));

            // Saved strings are parsed with Convert.ToInt16, so a value that is not a number
            // within the 16-bit range throws while the page is built.
            QualityPicker.Value = Convert.ToInt16(agent.App.settings.getSetting("maxPictureSize", "1024"));
            // A stored -1, the default, means no width was saved, and the picker keeps its
            // declared starting value.
            int max = Convert.ToInt16(agent.App.settings.getSetting("width","-1"));
            if (max != -1)
            {
                WidthPicker.Value = max;
            }

            if (LicenseManager.hasLicense())
            {
                // Licensed users lose whichever application bar menu item is second, so this
                // depends on the order of the menu items.
                ApplicationBar.MenuItems.RemoveAt(1);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (AlbumPicker.SelectedItem != null)
                agent.App.settings.setSetting("camFolder", (AlbumPicker.SelectedItem as PictureAlbum).Name);
            agent.App.settings.setSetting("maxPictureSize", QualityPicker.Value.ToString());
            agent.App.settings.setSetting("width", WidthPicker.Value.ToString());
            
            // Also copied into the running app, so the new width applies without reloading the
            // settings; the cast drops any fraction.
            agent.App.Width = (int)WidthPicker.Value;

            NavigationService.GoBack();
        }

        private void decide_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Passes the current, possibly unsaved, width to the size preview page.
            NavigationService.Navigate(new Uri("/decide.xaml?width=" + WidthPicker.Value.ToString(), UriKind.Relative));
        }

        private void maxWidth_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // The warning fires only when a drag on the width picker ends at exactly 2048.
            if (WidthPicker.Value == 2048)
            {
                MessageBox.Show("This will limit both photo quality and size");
            }
        }

        private void mnAbout_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/about.xaml", UriKind.Relative));
        }

        private void mnGetfull_Click(object sender, EventArgs e)
        {
            // Same rule as the about page: a positive App.dlStat opens a new settings page instead
            // of a purchase.
            if (App.dlStat > 0)
            {
                NavigationService.Navigate(new Uri("/settings.xaml", UriKind.Relative));
                return;
            }
            LicenseManager.buyMarketplace();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (contentLoaded)
                return;
            contentLoaded = true;

            Application.LoadComponent(this, new Uri("/skymanager;component/settings.xaml", UriKind.Relative));
            LayoutRoot = (StackPanel)FindName("LayoutRoot");
            QualityPicker = (RadNumericUpDown)FindName("txtPixels");
            AlbumPicker = (RadListPicker)FindName("lstFolder");
            WidthPicker = (RadNumericUpDown)FindName("maxWidth");
            DecideButton = (Button)FindName("DecideButton");
            SaveButton = (ApplicationBarIconButton)FindName("SaveButton");
            AboutMenuItem = (ApplicationBarMenuItem)FindName("AboutMenuItem");
            GetFullMenuItem = (ApplicationBarMenuItem)FindName("GetFullMenuItem");
        }
    }
}
