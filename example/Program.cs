// Does the phone's part: starts the app, opens its first page (or the URI given, as a live tile
// would), runs the UI thread for some seconds, then prints what the page shows.
using System;
using System.Windows;
using Microsoft.Phone.Controls;

class Program
{
    static void Main(string[] args)
    {
        string uri = args.Length > 0 ? args[0] : "/MainPage.xaml";
        int seconds = args.Length > 1 ? int.Parse(args[1]) : 5;
        var app = new SkyManager.App();
        app.RootFrame.Navigate(new Uri(uri, UriKind.Relative));
        Deployment.Current.Dispatcher.Run(TimeSpan.FromSeconds(seconds));
        if (app.RootFrame.Content != null) PhoneHost.Screen.Print((UIElement)app.RootFrame.Content);
    }
}
