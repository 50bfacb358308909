// Stand-in of the maker's app service (appSoap, SOAP 1.1 over HTTP), which can't be had. It
// answers the operations the app calls from apps.csv: getother (the other apps as
// "name,id,path"), adget (a blank image of the asked size, the store id of one of the other
// apps, and the asking app's pay-online flag and sale price); cilger and cilsah, the licence server, always refuse. Loopback only, at the address of
// ServiceReferences.ClientConfig.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using SkiaSharp;

namespace AppService
{
    public sealed class AppServiceStub : IDisposable
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Tempuri = "http://tempuri.org/";
        readonly HttpListener listener = new HttpListener();
        readonly string[][] apps;
        readonly Random random = new Random();

        public AppServiceStub()
        {
            var config = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "ServiceReferences.ClientConfig"));
            var address = new Uri((string)config.Descendants("endpoint").First(e => (string)e.Attribute("contract") == "ws.appSoap").Attribute("address"));
            if (!address.IsLoopback) throw new InvalidOperationException("The app-service stand-in listens on loopback only.");
            apps = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "apps.csv")).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split(',')).ToArray();
            listener.Prefixes.Add(address.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            Address = address;
        }

        public Uri Address { get; private set; }
        /// <summary>The operations asked for, in order.</summary>
        public readonly System.Collections.Generic.List<string> Operations = new System.Collections.Generic.List<string>();

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch { return; }
                try { Answer(context); } catch (Exception e) { Console.Error.WriteLine(e.Message); }
            }
        }

        void Answer(HttpListenerContext context)
        {
            string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
            var request = XDocument.Load(context.Request.InputStream).Descendants(Soap + "Body").Elements().First();
            string operation = action.Substring(action.LastIndexOf('/') + 1);
            Console.WriteLine("app service: " + operation);
            lock (Operations) Operations.Add(operation);
            XElement reply;
            switch (operation)
            {
                case "getother":
                    string caller = (string)request.Element(Tempuri + "app");
                    reply = Reply("getother", new XElement(Tempuri + "getotherResult",
                        apps.Where(a => a[0] != caller).Select(a => new XElement(Tempuri + "string", a[1] + "," + a[2] + "," + a[3]))));
                    break;
                case "adget":
                    string client = (string)request.Element(Tempuri + "cId");
                    int size = Math.Max(1, (int)request.Element(Tempuri + "size"));
                    var others = apps.Where(a => a[0] != client).ToArray();
                    var asking = apps.FirstOrDefault(a => a[0] == client);
                    reply = Reply("adget", new XElement(Tempuri + "adgetResult", Convert.ToBase64String(BlankImage(size))),
                        new XElement(Tempuri + "uri", others[random.Next(others.Length)][2]),
                        new XElement(Tempuri + "PP", asking != null && asking[4] == "true"),
                        asking == null || asking[5] == "" ? null : new XElement(Tempuri + "sale", asking[5]));
                    break;
                case "cilger":
                case "cilsah":
                    reply = Reply(operation, new XElement(Tempuri + (operation + "Result"), false));
                    break;
                default:
                    context.Response.StatusCode = 500;
                    reply = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Unknown operation " + operation));
                    break;
            }
            var body = Encoding.UTF8.GetBytes(new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", reply))).ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        static XElement Reply(string operation, params object[] content)
        {
            return new XElement(Tempuri + (operation + "Response"), content);
        }

        static byte[] BlankImage(int size)
        {
            using (var bitmap = new SKBitmap(size, size))
            {
                bitmap.Erase(SKColors.White);
                using (var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100)) return data.ToArray();
            }
        }

        public void Dispose() { listener.Close(); }

        static void Main()
        {
            using (var service = new AppServiceStub())
            {
                Console.WriteLine("app service stand-in at " + service.Address + " (Ctrl+C ends it)");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
