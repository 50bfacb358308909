// Does the phone's part: starts the app, opens its first page, MainPage (with a live tile's query
// string when given one, as the tile would), runs the UI thread for some seconds, then prints what
// the page shows.
using System;
using System.Windows;
using Microsoft.Phone.Controls;

class Program
{
    static void Main(string[] args)
    {
        string query = args.Length > 0 && args[0].Contains("?") ? args[0].Substring(args[0].IndexOf('?')) : "";
        string uri = "/MainPage.xaml" + query;
        int seconds = args.Length > 1 ? int.Parse(args[1]) : 5;
        var app = new SkyManager.App();
        app.RootFrame.Navigate(new Uri(uri, UriKind.Relative));
        Deployment.Current.Dispatcher.Run(TimeSpan.FromSeconds(seconds));
        if (app.RootFrame.Content != null) PhoneHost.Screen.Print((UIElement)app.RootFrame.Content);
    }
}
