/*
 * Signs the user in to Live Connect and reports the result through the connected event. Connect
 * first tries to restore a session with InitializeAsync and falls back to an interactive
 * LoginAsync over scopes when that errors or is not connected. ConnectNewScope skips straight to
 * the login. Each attempt builds a fresh LiveAuthClient, so no client state carries between calls.
 */
using System;
using Microsoft.Live;
using agent;
using System.Windows.Resources;
using Microsoft.Phone.Tasks;
using Telerik.Windows.Controls;
using System.Runtime.Serialization.Json;

namespace Live
{
    public class SkyDrive
    {
        //configuration
        private static readonly string clientId = "YOUR_CLIENT_ID";
        private static readonly string clientSecret = "YOUR_CLIENT_SECRET";

        //client variables
        public LiveConnectClient session = null;
        public string[] scopes = new string[] { "wl.skydrive_update", "wl.offline_access" };
        public event _connected connected;
        /// <summary>
        /// Subscribe before calling Connect or ConnectNewScope, because both completion handlers
        /// invoke the event directly.
        /// </summary>
        public delegate void _connected(bool ok, string token);

        public SkyDrive()
        {
        }

        public void Connect()
        {
            LiveAuthClient auth = new LiveAuthClient(clientId, clientSecret);
            auth.InitializeCompleted += new EventHandler<LoginCompletedEventArgs>(auth_InitializeCompleted);
            auth.InitializeAsync();
        }

        public void ConnectNewScope()
        {
            LiveAuthClient auth = new LiveAuthClient(clientId, clientSecret);
            auth.LoginCompleted += new EventHandler<LoginCompletedEventArgs>(auth_LoginCompleted);
            auth.LoginAsync(scopes);
        }

        void auth_InitializeCompleted(object sender, LoginCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                if (e.Status == LiveConnectSessionStatus.Connected)
                {
                    // A restored session reports success with a null token and leaves session
                    // unassigned; only the login path fills both.
                    connected(true, null);
                }
                else
                {
                    LiveAuthClient auth = new LiveAuthClient(clientId, clientSecret);
                    auth.LoginCompleted += new EventHandler<LoginCompletedEventArgs>(auth_LoginCompleted);
                    auth.LoginAsync(scopes);
                }
            }
            else
            {
                LiveAuthClient auth = new LiveAuthClient(clientId, clientSecret);
                auth.LoginCompleted += new EventHandler<LoginCompletedEventArgs>(auth_LoginCompleted);
                auth.LoginAsync(scopes);
            }
        }

        void auth_LoginCompleted(object sender, LoginCompletedEventArgs e)
        {
            // On success the refresh token is saved under liveToken before subscribers run, so a
            // handler can already read it.
            if (e.Error == null && e.Status == LiveConnectSessionStatus.Connected)
            {
                session = new LiveConnectClient(e.Session);
                agent.App.settings.setSetting("liveToken", e.Session.RefreshToken);
                connected(true, e.Session.AccessToken);
            }
            else
                connected(false, null);
        }
    }
}
