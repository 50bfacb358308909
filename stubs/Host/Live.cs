// Stand-in for the Live sign-in SDK (Microsoft.Live). The sign-in service is not rebuilt: the
// client always answers that the user is not signed in.
using System;
using System.Windows;

namespace Microsoft.Live
{
    public enum LiveConnectSessionStatus { Unknown, Connected, NotConnected }
    public class LiveConnectSession
    {
        public string AccessToken { get; internal set; }
        public string RefreshToken { get; internal set; }
    }
    public class LoginCompletedEventArgs : EventArgs
    {
        public Exception Error { get; internal set; }
        public LiveConnectSessionStatus Status { get; internal set; }
        public LiveConnectSession Session { get; internal set; }
    }
    public class LiveConnectClient { public LiveConnectClient(LiveConnectSession session) { Session = session; } public LiveConnectSession Session { get; private set; } }

    public class LiveAuthClient
    {
        public LiveAuthClient(string clientId, string clientSecret) { }
        public event EventHandler<LoginCompletedEventArgs> InitializeCompleted;
        public event EventHandler<LoginCompletedEventArgs> LoginCompleted;
        public void InitializeAsync() { Answer(() => InitializeCompleted); }
        public void LoginAsync(string[] scopes) { PhoneHost.Host.Print("Sign-in: not signed in"); Answer(() => LoginCompleted); }
        void Answer(Func<EventHandler<LoginCompletedEventArgs>> handler)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                var h = handler();
                // Every answer reports NotConnected with no session or error. The Live SDK would
                // report Connected with a session after a successful sign-in.
                if (h != null) h(this, new LoginCompletedEventArgs { Status = LiveConnectSessionStatus.NotConnected });
            });
        }
    }
}
