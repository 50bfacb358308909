using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Media.Imaging;
using Live_BG;

namespace agent
{
    /// <summary>
    /// The upload queue. Each queued picture is kept in isolated storage under
    /// /Shared/ShellContent/&lt;name&gt;, where the pages read it back, and LOG keeps the target
    /// folder and state of the album's pictures until they are uploaded or removed; the pictures
    /// queued by hand are kept beside them, in byHand.
    /// </summary>
    public class uploadManager
    {
        public static class FILESTATUS
        {
            public const int UNKNOWN = -1;
            public const int SAVED = 0;
            public const int UPLOADED = 1;
        }

        public class LogEntry
        {
            public string SDpath;
            public string SDname;
            public int state;
            public bool album;
            public long bytes;
        }

        public delegate void _finished(bool ok, string name);
        public event _finished finishedOneUpload;
        public event _finished finishedUpload;

        public const string FOLDER = "/Shared/ShellContent/";
        const string LOGFILE = "uploads.log";

        public Dictionary<string, LogEntry> LOG = new Dictionary<string, LogEntry>();
        readonly Dictionary<string, LogEntry> byHand = new Dictionary<string, LogEntry>();
        Queue<string> pending;
        bool failed;

        public uploadManager()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(LOGFILE)) return;
                using (var reader = new StreamReader(store.OpenFile(LOGFILE, FileMode.Open, FileAccess.Read)))
                    for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                    {
                        string[] p = line.Split('\t');
                        of(p[4] == "1")[p[0]] = new LogEntry { SDpath = p[1], SDname = p[2], state = int.Parse(p[3]), album = p[4] == "1", bytes = long.Parse(p[5]) };
                    }
            }
        }

        Dictionary<string, LogEntry> of(bool album) { return album ? LOG : byHand; }
        IEnumerable<KeyValuePair<string, LogEntry>> all { get { return LOG.Concat(byHand); } }
        LogEntry find(string name)
        {
            LogEntry e;
            return name != null && (LOG.TryGetValue(name, out e) || byHand.TryGetValue(name, out e)) ? e : null;
        }

        // The readers take the writers' lock: the pages write from pool threads.
        public int count { get { lock (LOG) return getQueued(false) + getQueued(true); } }
        public long bytes { get { lock (LOG) return getQueuedBytes(false) + getQueuedBytes(true); } }

        public int getQueued(bool album) { lock (LOG) return of(album).Values.Count(e => e.state == FILESTATUS.SAVED); }
        public int getUploaded(bool album) { lock (LOG) return of(album).Values.Count(e => e.state == FILESTATUS.UPLOADED); }
        public long getQueuedBytes(bool album) { lock (LOG) return of(album).Values.Where(e => e.state == FILESTATUS.SAVED).Sum(e => e.bytes); }
        public long getUploadedBytes(bool album) { lock (LOG) return of(album).Values.Where(e => e.state == FILESTATUS.UPLOADED).Sum(e => e.bytes); }

        /// <summary>-1 when the file is not in the queue, else its state (SAVED or UPLOADED).</summary>
        public int fileStatus(string name)
        {
            lock (LOG)
            {
                LogEntry e = find(name);
                return e != null ? e.state : FILESTATUS.UNKNOWN;
            }
        }

        /// <summary>
        /// Queues a picture of the phone's library from its JPEG stream; a picture wider than
        /// App.Width is scaled down to it first. Answers the number of queued files.
        /// </summary>
        public int addFile(Stream data, string name, string folderId, string unused1, string folderName, string unused2, int width, int height)
        {
            lock (LOG)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var file = store.CreateFile(FOLDER + name))
                {
                    if (App.Width > 0 && width > App.Width)
                    {
                        var bitmap = Microsoft.Phone.PictureDecoder.DecodeJpeg(data);
                        bitmap.SaveJpeg(file, App.Width, height * App.Width / width, 0, 90);
                    }
                    else data.CopyTo(file);
                    return log(name, folderId, folderName, true, file.Length);
                }
            }
        }

        /// <summary>
        /// Queues an edited picture; byHand marks one that did not come from the phone's library.
        /// Answers the number of queued files.
        /// </summary>
        public int addFile(WriteableBitmap bitmap, string name, string folderId, string unused1, string folderName, string unused2, bool byHand)
        {
            lock (LOG)
            {
                int w = bitmap.PixelWidth, h = bitmap.PixelHeight;
                if (App.Width > 0 && w > App.Width) { h = h * App.Width / w; w = App.Width; }
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var file = store.CreateFile(FOLDER + name))
                {
                    bitmap.SaveJpeg(file, w, h, 0, 90);
                    return log(name, folderId, folderName, !byHand, file.Length);
                }
            }
        }

        int log(string name, string folderId, string folderName, bool album, long size)
        {
            of(!album).Remove(name);
            of(album)[name] = new LogEntry { SDpath = folderId, SDname = folderName, state = FILESTATUS.SAVED, album = album, bytes = size };
            save();
            return count;
        }

        /// <summary>Takes the file out of the queue and deletes its stored copy; answers the queued count.</summary>
        public int removeFile(string name)
        {
            lock (LOG)
            {
                if (LOG.Remove(name) | byHand.Remove(name))
                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                        if (store.FileExists(FOLDER + name)) store.DeleteFile(FOLDER + name);
                save();
                return count;
            }
        }

        /// <summary>Points a queued file at another folder.</summary>
        public void editFile(string name, string folderId, string folderName, string unused1, string unused2)
        {
            LogEntry e = find(name);
            if (e == null) return;
            e.SDpath = folderId;
            e.SDname = folderName;
            save();
        }

        /// <summary>Empties the queue and the log, with their stored copies.</summary>
        public void reset()
        {
            lock (LOG)
            {
                foreach (string name in all.Select(p => p.Key).ToList()) removeFile(name);
            }
        }

        /// <summary>
        /// Connects App.SD, then posts the queued files one after another to their folders.
        /// finishedOneUpload follows each file, finishedUpload the end (false when the connection
        /// or any post failed).
        /// </summary>
        public void startUpload()
        {
            pending = new Queue<string>(all.Where(p => p.Value.state == FILESTATUS.SAVED).Select(p => p.Key));
            failed = false;
            if (App.SD == null) App.SD = new SkyDrive();
            App.SD.connected += connected;
            App.SD.Connect();
        }

        public void stopUpload()
        {
            pending = null;
            if (App.SD == null) return;
            App.SD.connected -= connected;
            App.SD.filedone -= filedone;
        }

        void connected(bool ok)
        {
            App.SD.connected -= connected;
            if (!ok)
            {
                pending = null;
                if (finishedUpload != null) finishedUpload(false, "Could not connect to SkyDrive.");
                return;
            }
            App.SD.filedone += filedone;
            next();
        }

        void next()
        {
            var queue = pending;
            if (queue == null) return;
            if (queue.Count == 0)
            {
                App.SD.filedone -= filedone;
                pending = null;
                if (finishedUpload != null) finishedUpload(!failed, "");
                return;
            }
            string name = queue.Peek();
            App.SD.postFromFile(FOLDER + name, find(name).SDpath, name);
        }

        void filedone(bool ok, string name)
        {
            var queue = pending;
            if (queue == null) return;
            queue.Dequeue();
            if (ok) { find(name).state = FILESTATUS.UPLOADED; save(); }
            else failed = true;
            if (finishedOneUpload != null) finishedOneUpload(ok, name);
            next();
        }

        void save()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.CreateFile(LOGFILE)))
                foreach (var p in all)
                    writer.WriteLine(string.Join("\t", p.Key, p.Value.SDpath, p.Value.SDname, p.Value.state, p.Value.album ? "1" : "0", p.Value.bytes));
        }
    }
}
