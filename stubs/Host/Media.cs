// Stand-in for the phone's picture library (Microsoft.Xna.Framework.Media): a folder (Host.PicturesPath)
// whose subfolders are albums and whose JPEGs are pictures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkiaSharp;
using PhoneHost;

namespace Microsoft.Xna.Framework.Media
{
    public class Picture
    {
        internal string Path;
        public string Name { get { return System.IO.Path.GetFileName(Path); } }
        public DateTime Date { get { return File.GetLastWriteTime(Path); } }
        public int Width { get { using (var c = SKCodec.Create(Path)) return c.Info.Width; } }
        public int Height { get { using (var c = SKCodec.Create(Path)) return c.Info.Height; } }
        public Stream GetImage() { return new MemoryStream(File.ReadAllBytes(Path)); }
        public Stream GetThumbnail()
        {
            using (var b = SKBitmap.Decode(Path))
            {
                double f = 99.0 / Math.Max(b.Width, b.Height);
                using (var small = b.Resize(new SKImageInfo(Math.Max(1, (int)(b.Width * f)), Math.Max(1, (int)(b.Height * f))), new SKSamplingOptions(SKFilterMode.Linear)))
                using (var data = SKImage.FromBitmap(small).Encode(SKEncodedImageFormat.Jpeg, 80))
                    return new MemoryStream(data.ToArray());
            }
        }
    }

    public class PictureCollection : List<Picture> { }
    public class PictureAlbumCollection : List<PictureAlbum> { }

    public class PictureAlbum
    {
        internal string Path;
        public string Name { get { return System.IO.Path.GetFileName(Path); } }
        public PictureAlbumCollection Albums
        {
            get
            {
                var list = new PictureAlbumCollection();
                if (Directory.Exists(Path)) list.AddRange(Directory.GetDirectories(Path).OrderBy(d => d).Select(d => new PictureAlbum { Path = d }));
                return list;
            }
        }
        public PictureCollection Pictures
        {
            get
            {
                var list = new PictureCollection();
                if (Directory.Exists(Path))
                    list.AddRange(Directory.GetFiles(Path).Where(f => f.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
                        .OrderBy(f => f).Select(f => new Picture { Path = f }));
                return list;
            }
        }
        public override string ToString() { return Name; }
    }

    public class MediaLibrary
    {
        public PictureAlbum RootPictureAlbum { get { return new PictureAlbum { Path = Host.PicturesPath }; } }
        /// <summary>The token is the picture's path inside the library, as "album/name.jpg".</summary>
        public Picture GetPictureFromToken(string token)
        {
            string p = Path.Combine(Host.PicturesPath, token);
            return File.Exists(p) ? new Picture { Path = p } : null;
        }
        public Picture SavePicture(string name, Stream source)
        {
            string dir = Path.Combine(Host.PicturesPath, "Saved Pictures");
            Directory.CreateDirectory(dir);
            string p = Path.Combine(dir, name);
            using (var f = File.Create(p)) source.CopyTo(f);
            Host.Print("Picture saved: Saved Pictures/" + name);
            return new Picture { Path = p };
        }
    }
}
