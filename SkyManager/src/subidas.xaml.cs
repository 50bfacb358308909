using System.Linq;
using Microsoft.Phone.Controls;
using agent;

namespace SkyManager
{
    /// <summary>
    /// The album's files that the upload center has uploaded.
    /// </summary>
    public partial class subidas : PhoneApplicationPage
    {
        public subidas()
        {
            InitializeComponent();
            FileList.ItemsSource = agent.App.uploadManager.LOG.Where(f => f.Value.album && f.Value.state == uploadManager.FILESTATUS.UPLOADED).Select(f => f.Key).ToList();
        }
    }
}
