// Stand-in for the phone's imaging (BitmapImage, WriteableBitmap, SaveJpeg, PictureDecoder) and
// for WriteableBitmapEx's extensions (Resize, Crop, Blit, FillRectangle); the pixel work is
// handed on to SkiaSharp.
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using SkiaSharp;
using PhoneHost;

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions { None, DelayCreation, IgnoreImageCache, BackgroundCreation }

    public class BitmapSource : ImageSource
    {
        internal SKBitmap Bitmap;
        public int PixelWidth { get { return Bitmap == null ? 0 : Bitmap.Width; } }
        public int PixelHeight { get { return Bitmap == null ? 0 : Bitmap.Height; } }
        public virtual void SetSource(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            var decoded = SKBitmap.Decode(copy);
            if (decoded == null) throw new Exception("The image could not be decoded.");
            Bitmap = decoded;
        }
    }

    /// <summary>Reads its Uri (relative: the app's content folder; isostore:, a file path) on the UI queue, or loads
    /// it (http, https) with .NET's HTTP client, then raises ImageOpened or ImageFailed on the UI queue.</summary>
    public class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uri)
        {
            UriSource = uri;
            Deployment.Current.Dispatcher.BeginInvoke(Open);
        }
        /// <summary>
        /// Only the Uri constructor starts a load here. Setting UriSource on an existing image just
        /// stores the Uri, whereas the phone's BitmapImage starts loading the new source.
        /// </summary>
        public Uri UriSource { get; set; }
        /// <summary>
        /// CreateOptions is stored but never read, so DelayCreation does not hold back the load
        /// that the Uri constructor queues. On the phone, DelayCreation defers decoding until the
        /// image is needed.
        /// </summary>
        public BitmapCreateOptions CreateOptions { get; set; }
        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        static readonly System.Net.Http.HttpClient web = new System.Net.Http.HttpClient();

        void Open()
        {
            if (UriSource.IsAbsoluteUri && (UriSource.Scheme == "http" || UriSource.Scheme == "https"))
                web.GetByteArrayAsync(UriSource).ContinueWith(t => Deployment.Current.Dispatcher.BeginInvoke(() => Opened(() => new MemoryStream(t.Result))));
            else
                Opened(() => OpenUri(UriSource));
        }

        void Opened(Func<Stream> open)
        {
            try
            {
                using (var s = open()) SetSource(s);
            }
            catch (Exception e)
            {
                if (ImageFailed != null) ImageFailed(this, new ExceptionRoutedEventArgs(e));
                return;
            }
            if (ImageOpened != null) ImageOpened(this, new RoutedEventArgs());
        }

        static Stream OpenUri(Uri uri)
        {
            string s = uri.OriginalString;
            if (s.StartsWith("isostore:"))
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    return new MemoryStream(ReadAll(store.OpenFile(s.Substring(9), FileMode.Open, FileAccess.Read)));
            if (uri.IsAbsoluteUri && uri.IsFile) return File.OpenRead(uri.LocalPath);
            if (uri.IsAbsoluteUri) throw new IOException("The phone stand-in can't open " + s);
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, s.TrimStart('/')));
        }

        static byte[] ReadAll(Stream s) { using (s) { var m = new MemoryStream(); s.CopyTo(m); return m.ToArray(); } }
    }

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public ExceptionRoutedEventArgs(Exception e) { ErrorException = e; }
        public Exception ErrorException { get; private set; }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int width, int height) { Bitmap = new SKBitmap(Math.Max(width, 1), Math.Max(height, 1)); Bitmap.Erase(SKColors.Transparent); }
        public WriteableBitmap(BitmapSource source)
        {
            Bitmap = source.Bitmap == null ? new SKBitmap(1, 1) : source.Bitmap.Copy();
        }
        internal WriteableBitmap(SKBitmap bitmap) { Bitmap = bitmap; }
        /// <summary>
        /// Does nothing here, because the drawing methods write straight into the bitmap's pixels.
        /// On the phone, Invalidate asks for the changed bitmap to be redrawn on screen.
        /// </summary>
        public void Invalidate() { }
    }

    public static class Extensions
    {
        /// <summary>Encodes the bitmap, scaled to width x height, as JPEG into the stream.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream target, int targetWidth, int targetHeight, int orientation, int quality)
        {
            SKBitmap b = bitmap.Bitmap;
            if (b.Width != targetWidth || b.Height != targetHeight)
                b = b.Resize(new SKImageInfo(Math.Max(targetWidth, 1), Math.Max(targetHeight, 1)), new SKSamplingOptions(SKFilterMode.Linear));
            using (var image = SKImage.FromBitmap(b))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, Math.Min(100, Math.Max(0, quality))))
                data.SaveTo(target);
        }
    }

    /// <summary>WriteableBitmapEx's extension methods, through SkiaSharp.</summary>
    public static class WriteableBitmapExtensions
    {
        public enum Interpolation { NearestNeighbor, Bilinear }

        public static WriteableBitmap Resize(this WriteableBitmap bmp, int width, int height, Interpolation interpolation)
        {
            var mode = interpolation == Interpolation.Bilinear ? SKFilterMode.Linear : SKFilterMode.Nearest;
            return new WriteableBitmap(bmp.Bitmap.Resize(new SKImageInfo(width, height), new SKSamplingOptions(mode)));
        }

        public static WriteableBitmap Crop(this WriteableBitmap bmp, Rect region)
        {
            var r = SKRectI.Intersect(new SKRectI(0, 0, bmp.PixelWidth, bmp.PixelHeight),
                SKRectI.Create((int)region.X, (int)region.Y, (int)region.Width, (int)region.Height));
            var result = new SKBitmap(Math.Max(r.Width, 1), Math.Max(r.Height, 1));
            if (r.Width > 0 && r.Height > 0) bmp.Bitmap.ExtractSubset(result, r);
            return new WriteableBitmap(result.Copy());
        }

        public static void Blit(this WriteableBitmap bmp, Rect destRect, WriteableBitmap source, Rect sourceRect)
        {
            using (var canvas = new SKCanvas(bmp.Bitmap))
                canvas.DrawBitmap(source.Bitmap, SKRect.Create((float)sourceRect.X, (float)sourceRect.Y, (float)sourceRect.Width, (float)sourceRect.Height),
                    SKRect.Create((float)destRect.X, (float)destRect.Y, (float)destRect.Width, (float)destRect.Height));
        }

        public static void FillRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            using (var canvas = new SKCanvas(bmp.Bitmap))
            using (var paint = new SKPaint { Color = new SKColor(color.R, color.G, color.B, color.A) })
                canvas.DrawRect(SKRect.Create(x1, y1, x2 - x1, y2 - y1), paint);
        }
    }
}

namespace Microsoft.Phone
{
    public static class PictureDecoder
    {
        public static WriteableBitmap DecodeJpeg(Stream source)
        {
            var b = new WriteableBitmap(1, 1);
            b.SetSource(source);
            return b;
        }
    }
}
