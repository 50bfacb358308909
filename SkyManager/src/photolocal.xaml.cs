/*
 * Shows media-library photos for queuing to the upload manager: either one photo opened by a
 * FileId token (bState 0), or a whole album as a date-grouped jump list (bState 1) that opens a
 * slide view on a tap (bState 2). ImageWrapper adapts each Picture for binding, loading full
 * images lazily through the dispatcher and holding them only by weak reference. Fill switches
 * between the list and slide modes and rebuilds the picture list when it is null or the page was
 * in single mode. Cropping lays a cropper over the current slide; accepting it runs cropImage on
 * the UI thread, which cuts the source JPEG and replaces the preview. Outside single mode
 * cropImage also queues the result, while single mode queues its photo on upload through process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.Animation;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.SlideView;
using Microsoft.Phone.Controls;
using System.Threading;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Threading;
using System.ComponentModel;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;

namespace SkyManager
{
	public partial class photolocal : PhoneApplicationPage
	{
		/// <summary>
		/// Holds the cropped JPEG written by cropImage; process() reads it back from the start, and
		/// while it is null process() queues the untouched original instead.
		/// </summary>
		Stream jpeg;
        /// <summary>
        /// Binding adapter over a media-library Picture for the jump list and the slide view;
        /// _isLocal decides whether the full image is read from the upload queue's isolated-storage
        /// folder or from the library.
        /// </summary>
        public class ImageWrapper : INotifyPropertyChanged
        {
			 public string name { get { return _picture.Name; } }
            Picture _picture;
			bool _isLocal;
			/// <summary>
			/// Day in dd.MM.yyyy form, taken once at construction; it is the jump list's group key
			/// and has the same format as the picker entries it is matched against.
			/// </summary>
			public string date;
            /// <summary>
            /// queued sets the check state without touching the upload manager, unlike the selected
            /// setter.
            /// </summary>
            public ImageWrapper(Picture picture, bool queued, bool local)
            {
                _picture = picture;
				_selected = queued;
				_isLocal = local;
				date = _picture.Date.ToString("dd.MM.yyyy");
			}
			public bool isLocal { set { _isLocal=value; } }
			/// <summary>
			/// Decodes a fresh thumbnail on every read; nothing is cached.
			/// </summary>
			public ImageSource thumb
			{
				get
				{
					WriteableBitmap bi = new WriteableBitmap(100, 100);
					
					using (Stream thumbnail = _picture.GetThumbnail()) bi.SetSource(thumbnail);
					return bi;
				}
			}
			public int Width { get { return _picture.Width; } }
			public int Height { get { return _picture.Height; } }
            /// <summary>
            /// Decodes the full library JPEG on each read; cropImage crops this bitmap, so every
            /// crop starts from the library original rather than from an earlier crop.
            /// </summary>
            public WriteableBitmap RAW
	        {
				get
				{
		            return Microsoft.Phone.PictureDecoder.DecodeJpeg(_picture.GetImage());
				}
	        }
            /// <summary>
            /// Returns a new library stream on each read; process() hands it to the upload manager.
            /// </summary>
            public Stream STREAM
            {
                get
                {
                    return _picture.GetImage();
                }
            }
			/// <summary>
			/// Weak, so the garbage collector can reclaim full-size bitmaps of slides that are off
			/// screen; the image getter then loads them again.
			/// </summary>
			WeakReference _image;
			/// <summary>
			/// When nothing is cached, returns an empty placeholder at once and queues LoadImage,
			/// whose change notification makes bindings read again and receive the loaded bitmap.
			/// </summary>
			public ImageSource image
			{
				get
				{
					if (_image == null || !_image.IsAlive)
					{
					    ThreadPool.QueueUserWorkItem(new WaitCallback(LoadImage));
					    return new BitmapImage();
					}
					if (_image.IsAlive)
					    return _image.Target as ImageSource;
					return null;
				}
				set
				{
					_image = new WeakReference(value);
					OnPropertyChanged("image");
				}
			}
			/// <summary>
			/// Check state; the selected setter keeps it in step with the upload queue, while
			/// select and unselect change only the field.
			/// </summary>
			bool _selected;
			public bool selected
			{ 
				get { return _selected; }
				// True queues the library original on a pool thread into the current folder; false
				// removes the entry at once and clears _isLocal so later loads read the library
				// again. Neither branch raises PropertyChanged.
				set
				{
					_selected = value;
					if (value)
					{
						ThreadPool.QueueUserWorkItem(delegate(object p)
							{
								agent.App.uploadManager.addFile(_picture.GetImage(), _picture.Name, App.currentSDfolderId, "", App.currentSDfolder, "", _picture.Width, _picture.Height);
							}
						);
					}
					else
					{
						agent.App.uploadManager.removeFile(_picture.Name);
						_isLocal = false;
					}
				}
			}
			/// <summary>
			/// Called after the queue was already changed elsewhere (chkQueue_Tap, cropImage);
			/// raising the image change makes bound views re-read the preview.
			/// </summary>
			public void select()
			{
				_selected = true;
				OnPropertyChanged("image");
			}
			public void unselect()
			{
				_selected = false;
				OnPropertyChanged("image");
			}
			/// <summary>
			/// Holds a visibility name as a string, "Visible" or "Collapsed", set from the file
			/// status in Fill.
			/// </summary>
			string _checkVis;
			public string checkVis { get { return _checkVis; } set { _checkVis = value; } }
            public event PropertyChangedEventHandler PropertyChanged;
            void OnPropertyChanged(string name)
            {
                // The handler is copied first so that a subscriber removed between the null check
                // and the call cannot lead to a call on null.
                PropertyChangedEventHandler propertyChanged = PropertyChanged;
                if (propertyChanged != null)
                {
                    propertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
			/// <summary>
			/// Runs on a pool thread only to post the work back to the dispatcher, because
			/// BitmapImage must be created and filled on the UI thread; the result is cached weakly
			/// and announced.
			/// </summary>
			void LoadImage(object p)
			{
				Deployment.Current.Dispatcher.BeginInvoke(delegate()
				{
					BitmapImage bi = new BitmapImage();

					// A photo marked local is read from the upload queue's copy in isolated storage,
					// where a cropped version may live, instead of from the media library.
					if (_isLocal)
					{
						using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
						{
							try
							{
								// The queued copy is looked up by the photo's name inside the
								// upload manager's FOLDER; if opening fails, the bitmap is left
								// without a source.
								using (IsolatedStorageFileStream src = store.OpenFile(agent.uploadManager.FOLDER + _picture.Name, FileMode.Open, FileAccess.Read))
									bi.SetSource(src);
							}
							catch {}

						}
					}
					else
					{
						using (Stream original = _picture.GetImage()) bi.SetSource(original);
					}
					_image = new WeakReference(bi);
					OnPropertyChanged("image");
				});
			}
        }
        /// <summary>
        /// pictures is shared by the jump list, the slide view and process(); setting it to null
        /// makes the next Fill rebuild it. id is the FileId token from the query string.
        /// </summary>
        List<ImageWrapper> pictures; string id;
        /// <summary>
        /// Set before leaving to choose a folder, so the next OnNavigatedTo only refreshes the
        /// folder controls instead of loading photos.
        /// </summary>
        bool selManualFolder;
        /// <summary>
        /// 0 is one photo opened by token, 1 the album jump list, 2 the slide view reached from the
        /// list; it is set in OnNavigatedTo and Fill.
        /// </summary>
        int bState;
        /// <summary>
        /// The crop overlay stays referenced after its removal from mainGrid, because cropImage
        /// reads its CropRect afterwards.
        /// </summary>
        cropper cr;
        /// <summary>
        /// Offsets of the fitted image inside its PanAndZoomImage, measured when cropping starts
        /// and subtracted in cropImage.
        /// </summary>
        double marginX, marginY;
        MediaLibrary _library = new MediaLibrary();
        public photolocal()
        {
			InitializeComponent();
            ApplicationBar.Buttons.Insert(0, Resources["buttonCloseTR"] as ApplicationBarIconButton);
        }
		/// <summary>
		/// Guards slide_SelectionChanged; it stays false while the slide view is being filled
		/// without a chosen photo.
		/// </summary>
		bool bLoaded = false;
		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
		    if (selManualFolder)
		    {
		        folderButton.Content = "в папку: " + App.currentSDfolder;
		        // The queued entry for the current photo moves to the newly chosen folder only in
		        // slide mode with the check box on.
		        if (uploadCheckBox.IsChecked.Value && bState == 2)
		        {
		            ImageWrapper pi = slideView.SelectedItem as ImageWrapper;
		            agent.App.uploadManager.editFile(pi.name, App.currentSDfolderId, App.currentSDfolder, "", "");
		        }
		    }
		    else
		    {
		        NavigationContext.QueryString.TryGetValue("FileId", out id);
		        if (id != null)
		        {
                    // Single mode: the token names one library photo, the list holds only that
                    // photo, and the binding is deferred to the dispatcher.
                    Picture picture = _library.GetPictureFromToken(id);
					ImageWrapper startup = new ImageWrapper(picture, false, false);
                    pictures = new List<ImageWrapper>(1);
                    pictures.Add(startup);
		            slideView.Visibility = Visibility.Visible;
					Dispatcher.BeginInvoke(new Action(Bind));
					actionGrid.Visibility = Visibility.Collapsed;
                    
                    bState = 0; //режим одиночной загрузки
					//Установка начальных значений параметрам бэкапа
                    App.currentSDfolderId = agent.App.settings.getSetting("sdFolderId", agent.App.settings.getSetting("deviceId", ""));
                    // With the id set just before, the upload target comes from settings; the id
                    // falls back to the device id and then to an empty string.
                    App.currentSDfolder = agent.App.settings.getSetting("sdFolder", "Фотографии");
                    folderButton.Content = "в папку: " + App.currentSDfolder;
                    SetSelectMode(true);
                    statusText.Visibility = Visibility.Collapsed;
                    ApplicationBar.Buttons.Add(Resources["buttonCropTR"] as ApplicationBarIconButton);
                    ApplicationBar.Buttons.Add(Resources["buttonAcceptTR"] as ApplicationBarIconButton);
		        }
		        else
		        {
		            Fill(true);
		        }
		    }

            base.OnNavigatedTo(e);

		}
        /// <summary>
        /// True switches to the jump list (bState 1) and clears the slide view's items; false
        /// prepares the slide view (bState 2). Because the list is rebuilt only when it is null or
        /// the page comes from single mode, returning from the slide view keeps the existing list.
        /// </summary>
        void Fill(bool slideVis)
        {
			if (slideVis)
			{
				slideView.ItemsSource = null;
				slideView.Visibility = Visibility.Collapsed;
			}
			SetSelectMode(false); //Скрываем панель выбора фотографий
            if (pictures == null || bState == 0)  //Список выбранных фотографий пуст
            {
                pictures = new List<ImageWrapper>();
				string preferedAlbum = agent.App.settings.getSetting("camFolder", "Camera Roll"); //ищем название альбома
				// Requires an exact match with the album name saved in settings.
				PictureAlbum PhoneCameraAlbum = _library.RootPictureAlbum.Albums.FirstOrDefault(album => album.Name == preferedAlbum);
				if (PhoneCameraAlbum == null)
				{
				    // When the preferred album is absent, the album with the most pictures is
				    // used; a library with no albums at all leaves it null.
				    PhoneCameraAlbum = _library.RootPictureAlbum.Albums.OrderByDescending(album => album.Pictures.Count).FirstOrDefault();
				}
                if (PhoneCameraAlbum != null && PhoneCameraAlbum.Pictures.Count > 0)
				{
					foreach(Picture picture in PhoneCameraAlbum.Pictures)
					{
						int state = agent.App.uploadManager.fileStatus(picture.Name);
						// A SAVED (queued) photo starts checked; an UPLOADED one hides the check box;
						// any state but UNKNOWN marks the photo as having a local copy.
						pictures.Add(new ImageWrapper(picture, state == agent.uploadManager.FILESTATUS.SAVED, state > agent.uploadManager.FILESTATUS.UNKNOWN) {checkVis=state == agent.uploadManager.FILESTATUS.UPLOADED ? "Collapsed":"Visible"});
					}
					DateTime dtMin = PhoneCameraAlbum.Pictures.Min(p => p.Date), dtMax = PhoneCameraAlbum.Pictures.Max(p => p.Date);
					List<string> oPickerItemsSource = new List<string>();
					// Picker entries step one month at a time from the earliest date, keeping the
					// day of the first photo, and stop before the latest date. For dates 15.01 and
					// 20.03 it yields 15.01, 15.02 and 15.03.yyyy. All photos on one day give no
					// entries.
					for ( ;dtMin < dtMax; dtMin = dtMin.AddMonths(1))
					{
						oPickerItemsSource.Add(dtMin.ToString("dd.MM.yyyy"));
					}
					groupJumpList.GroupPickerItemsSource = oPickerItemsSource;

                    // Groups by each wrapper's day string, so group keys share the dd.MM.yyyy form
                    // of the picker entries.
                    GenericGroupDescriptor<ImageWrapper, string> groupDescriptor = new GenericGroupDescriptor<ImageWrapper, string>(w => w.date);
                    groupJumpList.GroupDescriptors.Clear();
                    groupJumpList.GroupDescriptors.Add(groupDescriptor);

					groupJumpList.ItemsSource = pictures;
				}
				else
				{
					groupJumpList.EmptyContent = "Папка с альбомами пуста или отсутствует. Пока для загрузки можно использовать форму, которая открывается нажатием кнопки Диспетчер закачек.";
					MessageBox.Show("Невозможно найти ни одного альбома. Возможно этот телефон не поддерживает загрузку фотографий или вы не разрешили SkyManger'у доступ к файлам or phone camera roll is empty.");
				}
				// Shows bytes in megabytes rounded to two places; for example, 3,670,016 bytes
				// gives 3.5.
				statusText.Text = "загружается: " + agent.App.uploadManager.count + " (" + Math.Round((agent.App.uploadManager.bytes / 1048576.0), 2) + "Mb)"; //Показываем в интрефейсе сколько фоток в очереди на закачку
            }
            bState = slideVis ? 1 : 2; //Запоминаем в каком режиме работаем, Одиночный просмотр или просмотр альбома
            actionGrid.Visibility = slideVis ? Visibility.Collapsed : Visibility.Visible;
            statusText.Visibility = Visibility.Visible;
			groupJumpList.Visibility = jumpListHost.Visibility = slideVis ? Visibility.Visible : Visibility.Collapsed; //Показываем элемент управления контрольным списком в зависимости от режима

            (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).IsEnabled = !slideVis; //Разрешаем пункт меню выбрать папку в зависимости от режима

            // List mode ends with crop and accept only; slide mode puts close before them.
            ApplicationBar.Buttons.Clear(); //Перерисовываем кнопки подвала
            if (slideVis)
			{
                bLoaded = false;
                overlayGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                ApplicationBar.Buttons.Add(Resources["buttonCloseTR"] as ApplicationBarIconButton);
            }
            ApplicationBar.Buttons.Add(Resources["buttonCropTR"] as ApplicationBarIconButton);
            ApplicationBar.Buttons.Add(Resources["buttonAcceptTR"] as ApplicationBarIconButton);
        }
		/// <summary>
		/// Picker entries step by month, so many match no photo day; tapping such an entry, or a
		/// group with no items, closes the picker instead of jumping.
		/// </summary>
		void OnJumpList_GroupPickerItemTap(object sender, GroupPickerItemTapEventArgs e)
		{
			DataGroup tapItem = null;
			foreach (DataGroup gr in groupJumpList.Groups)
            {
		    	if (Equals(gr.Key, e.DataItemToNavigate))
		        	{
		        		tapItem = gr;
		        		break;
		      		}
		    }
			if (tapItem != null && tapItem.Items.Count() > 0)
			{
				e.DataItemToNavigate = tapItem;
			}
			else
			{
				e.ClosePicker = true;
			}
		}
        private void slide_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!bLoaded) //Показ слайдов при загрузке списка без показа первого кадра - запрещаем
                return;
            //слайд выбран - разворачиваем для него свойства
            ImageWrapper piNow = slideView.SelectedItem as ImageWrapper;
            if (piNow == null)
                return;
            // The status is read fresh from the upload manager on each slide change, so the check
            // box follows the queue and not the wrapper's selected field.
            int piStatus = agent.App.uploadManager.fileStatus(piNow.name);
            // An uploaded photo shows the overlay and hides the queue controls.
            if (piStatus == agent.uploadManager.FILESTATUS.UPLOADED)
            {
                overlayGrid.Visibility = Visibility.Visible;
                actionGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                overlayGrid.Visibility = Visibility.Collapsed;
                uploadCheckBox.IsChecked = (piStatus == agent.uploadManager.FILESTATUS.SAVED);
                actionGrid.Visibility = Visibility.Visible;
            }
        }
        private void btnFolder_Click(object sender, EventArgs e)
        {
            ApplicationBar.Mode = ApplicationBarMode.Default;
            ApplicationBar.IsMenuEnabled = false;
            (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = false;
            folderPanel.Visibility = Visibility.Visible;
        }
		private void btnUpload_Click(object sender, EventArgs e)
		{
            // Only single mode queues here; in album modes photos were already queued when they
            // were checked or cropped.
            if (bState == 0)
            {
                process();
            }
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack(); //Идем на главный экран.
            }
            else
            {
                // Opened as the first page (for one photo from outside the app), the main screen
                // is opened instead.
                NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            }
		}
		private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // In single mode the back key is left to the system.
            if (bState == 0)
                return;

			// Back first closes the folder panel, then the cropper, then leaves the slide view for
			// the list; only when none of these applies does the page go back.
			if (folderPanel.Visibility == Visibility.Visible)
			{
				SetSelectMode(false);
				e.Cancel = true;
			}
			else if (mainGrid.Children.IndexOf(cr) > -1)
			{
				Cropping(false);
				e.Cancel = true;
			}
			else if (slideView.Visibility == Visibility.Visible)
			{
				Fill(true);
				e.Cancel = true;
			}
        }
		/// <summary>
		/// True shows the folder panel and hides dimImage; false does the opposite.
		/// </summary>
		void SetSelectMode(bool bMode)
		{
			folderPanel.Visibility = bMode ? Visibility.Visible : Visibility.Collapsed;
            dimImage.Visibility = bMode ? Visibility.Collapsed : Visibility.Visible;
		}

        //Выбрали фотографию через JumpList
        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ImageWrapper selected = groupJumpList.SelectedItem as ImageWrapper;
            if (selected != null)
            {
                // Fill(false) sets bState 2 and keeps the existing list, which Bind then hands to
                // the slide view.
                Fill(false);
				Dispatcher.BeginInvoke(() =>
				{
					// Allowed before binding: the slide view's first item becomes current as it
					// is bound, and choosing that same photo raises no further event.
					bLoaded = true;
					Bind();
					slideView.SelectedItem = selected;
				});
                slideView.Visibility = Visibility.Visible;
                actionGrid.Visibility = Visibility.Visible;
            }
        }
        private void mnBulk_Click(object sender, EventArgs e)
        {
			// Takes bulkText out of the grid before the list is shown.
			mainGrid.Children.Remove(bulkText);
            cropPanel.Visibility = Visibility.Visible;
            Fill(true); //Показать панель загрузки фотографий
        }
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
			// bulkTask waits 500 ms on a pool thread, then refreshes the count on the UI thread;
			// the selected setter also queues its addFile on the pool, so the count is not read at
			// the moment of the click.
			ThreadPool.QueueUserWorkItem(new WaitCallback(bulkTask));
        }
        private void mnUplCenter_Click(object sender, EventArgs e)
        {
            // Null forces a rebuild when the page is shown again, picking up status changes made
            // on the uploads page.
            pictures = null;
			NavigationService.Navigate(new Uri("/uploads.xaml", UriKind.Relative));
        }
        /// <summary>
        /// Single mode only, where pictures[0] is the one photo. An uncropped photo is queued as
        /// its library stream with its size, a cropped one as the bitmap decoded from jpeg, which
        /// is rewound first because cropImage already read it for the preview.
        /// </summary>
        void process()
        {
            if (jpeg == null)
            {
                ImageWrapper pi = slideView.SelectedItem as ImageWrapper;
                agent.App.uploadManager.addFile(pi.STREAM, pictures[0].name, App.currentSDfolderId, "", App.currentSDfolder, "", pi.Width, pi.Height);
            }
            else
            {
                jpeg.Seek(0, SeekOrigin.Begin);
                agent.App.uploadManager.addFile(Microsoft.Phone.PictureDecoder.DecodeJpeg(jpeg), pictures[0].name, App.currentSDfolderId, "", App.currentSDfolder, "", false);
            }
        }
        private void btnUploadNow_Click(object sender, EventArgs e)
        {
            if (bState == 0)
            {
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = false;
                process();
            }
			pictures = null;
			NavigationService.Navigate(new Uri("/uploads.xaml?autostart=1", UriKind.Relative));
        }
        private void btnSelFolder_Click(object sender, RoutedEventArgs e)
        {
			selManualFolder = true;
			NavigationService.Navigate(new Uri("/MainPage.xaml?delete=1", UriKind.Relative));
        }
        /// <summary>
        /// In album modes, touching the slide dims the check box and closes the folder panel;
        /// slide_MouseLeftButtonUp restores full opacity.
        /// </summary>
        private void slide_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (bState > 0)
            {
                uploadCheckBox.Opacity = 0.5;
                SetSelectMode(false);
            }
        }
        private void selFolder_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ImageWrapper piCur = slideView.SelectedItem as ImageWrapper;
            string s = "";
			// The photo's queue entry, if any, supplies the folder name; an empty name falls back
			// to the current folder.
			if (agent.App.uploadManager.LOG.ContainsKey(piCur.name))
				s = agent.App.uploadManager.LOG[piCur.name].SDname;
            if (s.Length == 0) { s = App.currentSDfolder; }
            folderButton.Content = "в папку: " + s;
            SetSelectMode(true);
        }
		void slide_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
			uploadCheckBox.Opacity = 1.0;
        }
        void Cropping(bool crop)
        {
            ApplicationBar.Buttons.Clear();
            ApplicationBar.IsMenuEnabled = !crop;
            if (crop)
            {
				// Works on the image inside the current slide. Each margin is half the space left
				// around the fitted image; a 480-wide container holding a 360-wide image gives a
				// marginX of 60.
				PanAndZoomImage scv = slideView.SelectedItemContainer.FindVisualDescendant<PanAndZoomImage>();
                Image piCur = scv.FindVisualDescendant<Image>();

				marginX = (scv.ActualWidth - piCur.ActualWidth) / 2;
				marginY = (scv.ActualHeight - piCur.ActualHeight) / 2;

                // The cropper covers all of mainGrid and is calibrated with the image's offsets
                // and displayed size.
                cr = new cropper(); cr.Width = mainGrid.ActualWidth; 
				cr.Height = mainGrid.ActualHeight; cr.calibrate(marginX, marginY, piCur.ActualWidth, piCur.ActualHeight);
                mainGrid.Children.Add(cr);

                ApplicationBar.Buttons.Add(Resources["buttonCollageTR"] as ApplicationBarIconButton);
                ApplicationBar.Buttons.Add(Resources["buttonAcceptTR"] as ApplicationBarIconButton);
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new System.Uri(@"/icons/appbar.save.rest.png", System.UriKind.Relative);

                // While cropping, the crop, folder and action panels are hidden.
                cropPanel.Visibility = folderPanel.Visibility = actionGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                // On leaving crop mode, single mode shows the folder panel again, and album modes
                // show the crop and action panels.
                mainGrid.Children.Remove(cr);
                ApplicationBar.Buttons.Add(Resources["buttonCloseTR"] as ApplicationBarIconButton);
                ApplicationBar.Buttons.Add(Resources["buttonCropTR"] as ApplicationBarIconButton);
                ApplicationBar.Buttons.Add(Resources["buttonAcceptTR"] as ApplicationBarIconButton);
                if (bState == 0)
                {
                    folderPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    cropPanel.Visibility = actionGrid.Visibility = Visibility.Visible;
                }
            }
        }
		/// <summary>
		/// Only null versus non-null matters: any message shows busyGrid and hides the app bar, and
		/// null undoes both; the text itself is not displayed here.
		/// </summary>
		void ProgressLog(string msg)
		{
			if (msg == null)
			{
				busyGrid.Visibility= Visibility.Collapsed;
				ApplicationBar.IsVisible = true;
			}
			else
			{
				busyGrid.Visibility=Visibility.Visible;
				ApplicationBar.IsVisible = false;
			}
		}
        private void btnCrop_Click(object sender, EventArgs e)
        {
            Cropping(true);
        }
        private void btnAccept_Click(object sender, EventArgs e)
        {
			ProgressLog("применяем фильтры");
            Cropping(false);
            // Cropping(false) runs first, yet cropImage still reads cr's rectangle. The pool hop
            // makes cropImage run in a later dispatcher pass, after the busy grid has had a chance
            // to draw.
            ThreadPool.QueueUserWorkItem(new WaitCallback(startCrop));
        }
        private void chkQueue_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Queues a WriteableBitmap copy of the current preview (pi.image), not the library
            // file; unchecking removes the entry. The value returned by addFile or removeFile is
            // shown where other handlers show uploadManager.count.
            ImageWrapper pi = slideView.SelectedItem as ImageWrapper;
            if (this.uploadCheckBox.IsChecked.Value)
            {
               statusText.Text = "загружается: " + agent.App.uploadManager.addFile(new WriteableBitmap(pi.image as BitmapSource), pi.name, App.currentSDfolderId, "", App.currentSDfolder, "", false) + " (" + Math.Round((agent.App.uploadManager.bytes / 1048576.0), 2) + "Mb)";
                pi.select();
            }
            else
            {
              statusText.Text = "загружается: " + agent.App.uploadManager.removeFile(pi.name) + " (" + Math.Round((agent.App.uploadManager.bytes / 1048576.0), 2) + "Mb)";
                pi.unselect();
            }
        }
        private void pnDisabled_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
			selManualFolder = true;
			NavigationService.Navigate(new Uri("/uploads.xaml", UriKind.Relative));
        }
        /// <summary>
        /// Toggles the aspect lock and swaps the first button's icon; in crop mode that button is
        /// the one added from buttonCollageTR.
        /// </summary>
        private void btnProp_Click(object sender, EventArgs e)
        {
            cr.LockAspect = !cr.LockAspect;
			(ApplicationBar.Buttons[0] as ApplicationBarIconButton).IconUri = new System.Uri("/icons/appbar.crop" + (cr.LockAspect ? ".ar" : "") + ".rest.png", System.UriKind.Relative);
        }
		/// <summary>
		/// Both callers reach this through the dispatcher, after the surrounding visibility
		/// changes.
		/// </summary>
		void Bind()
		{
			slideView.ItemsSource = pictures;
		}
		/// <summary>
		/// The work is posted back to the dispatcher because statusText may only be touched on the
		/// UI thread.
		/// </summary>
		void bulkTask(object context)
		{
			Thread.Sleep(500);
			Dispatcher.BeginInvoke(new Action(BulkTap));
		}
		void BulkTap()
		{
			statusText.Text = "загружается: " + agent.App.uploadManager.count + " (" + Math.Round((agent.App.uploadManager.bytes / 1048576.0), 2) + "Mb)";
		}
		void startCrop(object p)
		{
			Dispatcher.BeginInvoke(new Action(cropImage));
        }
        /// <summary>
        /// Maps the cropper's screen rectangle to pixels of the library JPEG. fScale is screen
        /// pixels per source pixel: a fitted width of 480 for a 1920-wide photo zoomed 2x gives
        /// 0.25 × 2 = 0.5.
        /// </summary>
        void cropImage()
        {
            PanAndZoomImage scv = slideView.SelectedItemContainer.FindVisualDescendant<PanAndZoomImage>();
            Image piCur = scv.FindVisualDescendant<Image>();
            CompositeTransform ct = piCur.RenderTransform as CompositeTransform;
            ImageWrapper pi = slideView.SelectedItem as ImageWrapper;
			double fScale;
            fScale = (piCur.ActualWidth / pi.Width) * ct.ScaleX;
            
            // Crop left edge in source pixels: strip the margin and the pan offset, both on
            // screen, then divide by the scale.
            double ol_x = (cr.CropRect.Left - marginX - ct.TranslateX) / fScale;
            double ol_y = (cr.CropRect.Top - marginY - ct.TranslateY) / fScale;
            // At scale 0.5, a 200-wide frame covers 400 source pixels; with Left 100, marginX 0
            // and TranslateX −40, ol_x is (100 − 0 + 40) / 0.5 = 280.
            double ol_width = cr.CropRect.Width / fScale;
            double ol_height = cr.CropRect.Height / fScale;
            // The crop is applied to a fresh decode of the library original.
            WriteableBitmap ol = pi.RAW;
            ol = ol.Crop(new Rect(ol_x, ol_y, ol_width, ol_height));
            jpeg = new MemoryStream();
            // Saved at JPEG quality 90; the stream keeps the cropped result for process() in
            // single mode.
            ol.SaveJpeg(jpeg, (int)ol_width, (int)ol_height, 0, 90);
            jpeg.Seek(0, SeekOrigin.Begin);
            BitmapImage bi = new BitmapImage();
            // The preview is built from the cropped bytes; assigning it to image raises the image
            // change for the slide view.
            bi.SetSource(jpeg);
            (slideView.SelectedItem as ImageWrapper).image = bi;
            // The zoom and pan are reset because the preview now shows only the cropped area.
            ct.ScaleX = 1.0;
            ct.ScaleY = 1.0;
            ct.TranslateX = 0;
            ct.TranslateY = 0;
            // In album modes the crop is queued at once, into the folder of the photo's existing
            // queue entry if there is one, otherwise the current folder. Setting isLocal makes
            // later LoadImage calls read from the upload folder in isolated storage.
            if (bState > 0)
            {
                string folderId = App.currentSDfolderId;
                string folder = App.currentSDfolder;
				if (agent.App.uploadManager.LOG.ContainsKey(pi.name))
				{
					folderId = agent.App.uploadManager.LOG[pi.name].SDpath;
                	folder = agent.App.uploadManager.LOG[pi.name].SDname;
				}
                pi.select();
                pi.isLocal = true;
                uploadCheckBox.IsChecked = true;
                statusText.Text = "загружается: " + agent.App.uploadManager.addFile(ol, pi.name, folderId, "", folder, "", false) + " (" + Math.Round((agent.App.uploadManager.bytes / 1048576.0), 2) + "Mb)";
            }
            // Hides the busy grid and brings the app bar back.
            ProgressLog(null);
        }
    }
}
