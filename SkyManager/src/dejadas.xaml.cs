using System.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Media;

namespace SkyManager
{
    /// <summary>
    /// The pictures of the upload center's album that are not in the upload log.
    /// </summary>
    public partial class dejadas : PhoneApplicationPage
    {
        public dejadas()
        {
            InitializeComponent();
            MediaLibrary m = new MediaLibrary();
            var album = m.RootPictureAlbum.Albums.FirstOrDefault(pa => pa.Name == agent.App.settings.getSetting("camFolder", "skydrive"));
            if (album == null) album = m.RootPictureAlbum.Albums.OrderByDescending(pa => pa.Pictures.Count).FirstOrDefault();
            if (album != null) FileList.ItemsSource = album.Pictures.Select(p => p.Name).Where(n => !agent.App.uploadManager.LOG.ContainsKey(n)).ToList();
        }
    }
}
