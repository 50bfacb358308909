/*
 * Connects the app to a remote file-storage web service and performs folder listing, deletes,
 * moves, folder creation and file uploads there. Connect trades a stored refresh token for an
 * access token, and every request URL then embeds accessToken. Each operation is asynchronous and
 * reports only through a private delegate exposed as an event, so handlers must be attached before
 * the call. remove and move share the filerems stack, filepending counter and filerem_err flag
 * under filelock, so starting a second batch before the first reports replaces its stack. Uploads
 * build multipart bodies with the nested DataContractMultiPartSerializer, and JSON replies are
 * parsed by Deserialize into the nested data classes.
 */
using System;
using System.Net;
using System.IO;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Net.NetworkInformation;
using agent;

namespace Live_BG
{
    public sealed class SkyDrive
    {
        /// <summary>
        /// Field names match the JSON member names of the token reply, because
        /// DataContractJsonSerializer maps plain public fields by name; only access_token and
        /// refresh_token are read here.
        /// </summary>
        public sealed class Token
        {
            public string access_token;
            public int expires_in;
            public string refresh_token;
            public string scope;
            public string token_type;
        }
        /// <summary>
        /// Wrapper for a listing reply, whose entries arrive under the data member.
        /// </summary>
        public sealed class Directory
        {
            public List<DirItem> data;
        }
        /// <summary>
        /// One entry of a listing or the root reply; members absent from the JSON keep their
        /// default values, and getRoot reads only id and count.
        /// </summary>
        public sealed class DirItem
        {
            public string id;
            public DirItem_From from;
            public string name;
            public string description;
            public string parent_id;
            public string upload_location;
            public Int32 count;
            public string link;
            public string source;
            public string type;
            public string shared_with;
            public DateTime when_taken;
            public DateTime created_time;
            public DateTime updated_time;
            public string picture;
            public Int32 size;
            public Int32 height;
            public Int32 width;
        }
        public sealed class DirItem_From
        {
            public string id;
            public string name;
        }

        /// <summary>
        /// _result carries a single success flag and is used for connect, remove and move.
        /// </summary>
        public delegate void _result(bool ok);
        public delegate void _filedone(bool ok, string name);

        public delegate void _gotRoot(string rootID, int items);
        public delegate void _gotFolders(Directory folders);
        /// <summary>
        /// _createdFolderData passes null when the upload reports no error and a fixed non-null
        /// string otherwise.
        /// </summary>
        public delegate void _createdFolder(string folderID);
        public delegate void _gotFile(MemoryStream data);

        /// <summary>
        /// Passed with refreshToken as the format arguments of refreshTokenURL in Connect; the
        /// constructor overwrites both initial empty values.
        /// </summary>
        private string resolveURL = "";
        private string refreshTokenURL = "";
        private string siteURL;
        /// <summary>
        /// Chooses which default path getFolders uses when folder is null.
        /// </summary>
        public bool shared;
        /// <summary>
        /// Set by _downloadStringClient and appended to every request URL, so requests made before
        /// a successful Connect carry whatever value it holds.
        /// </summary>
        public string accessToken;
        /// <summary>
        /// Restored from settings in the constructor and written back after each successful token
        /// exchange.
        /// </summary>
        private string refreshToken;
        private string createName;
        private string createID;

        private _result callbackConnect;
        private _result callbackRemoved;
        private _result callbackMoved;
        private _filedone callbackFiledone;
        private _gotRoot callbackGotRoot;
        private _gotFolders callbackGotFolders;
        private _createdFolder callbackCreatedFolder;
        private _gotFile callbackGotFile;

        /// <summary>
        /// IDs still to be sent in the current remove or move batch; null before any batch and
        /// again once a batch has reported.
        /// </summary>
        private Stack<string> filerems;
        private bool filerem_err;
        /// <summary>
        /// Number of requests still in flight once the stack is empty; the completion that brings
        /// it to zero reports the batch.
        /// </summary>
        private int filepending;
        private readonly object filelock = new object();
        /// <summary>
        /// Kept so follow-on moves started from _movedFile use the same destination as the batch.
        /// </summary>
        private string movedest;

        /// <summary>
        /// Custom accessors forward to the private delegates. connected must have a handler before
        /// Connect is called, since Connect and _downloadStringClient invoke it directly.
        /// </summary>
        public event _result connected { add { callbackConnect += value; } remove { callbackConnect -= value; } }
        public event _result removed { add { callbackRemoved += value; } remove { callbackRemoved -= value; } }
        public event _result moved { add { callbackMoved += value; } remove { callbackMoved -= value; } }
        public event _filedone filedone { add { callbackFiledone += value; } remove { callbackFiledone -= value; } }
        
        public event _gotRoot gotRoot { add { callbackGotRoot += value; } remove { callbackGotRoot -= value; } }
        public event _gotFolders gotFolders { add { callbackGotFolders += value; } remove { callbackGotFolders -= value; } }
        public event _createdFolder createdFolder { add { callbackCreatedFolder += value; } remove { callbackCreatedFolder -= value; } }
        public event _gotFile gotFile { add { callbackGotFile += value; } remove { callbackGotFile -= value; } }

        /// <summary>
        /// A missing stored refresh token comes back as the empty default, which Connect treats as
        /// not connectable.
        /// </summary>
        public SkyDrive()
        {
            resolveURL = LiveOS._S(0xbff);
            refreshTokenURL = LiveOS._S(0xc20);
            siteURL = LiveOS._S(0xd24);
            refreshToken = App.settings.getSetting(LiveOS._S(0xbea), "");
        }
        /// <summary>
        /// Fails at once when there is no network or no refresh token; otherwise downloads the
        /// formatted token URL, and _downloadStringClient finishes the exchange.
        /// </summary>
        public void Connect()
        {
            if (NetworkInterface.GetIsNetworkAvailable() == false) { callbackConnect(false); return; }
            if (refreshToken.Length > 0)
            {
                WebClient wc = new WebClient();
                wc.DownloadStringCompleted += _downloadStringClient;
                wc.DownloadStringAsync(new Uri(string.Format(refreshTokenURL, resolveURL, refreshToken)));
            }
            else callbackConnect(false);
        }

        /// <summary>
        /// The URL is siteURL plus url, then one of two separator strings chosen by whether url
        /// already contains the first, then the access token part. The request is passed as
        /// AsyncState so the completion handler can cast it back and end the call.
        /// </summary>
        private void makeRequest(AsyncCallback callback, string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(siteURL + url + (url.Contains(LiveOS._S(0x548)) ? LiveOS._S(0x54b) : LiveOS._S(0x548)) + LiveOS._S(0x54e) + accessToken + LiveOS._S(0x98d));
            request.Method = LiveOS._S(0x569);
            // Advertises an encoding that the handlers check for in Content-Encoding before
            // choosing GZipDecompressor.
            request.Headers[HttpRequestHeader.AcceptEncoding] = LiveOS._S(0x9a8);
            request.BeginGetResponse(callback, request);
        }
        /// <summary>
        /// Same URL as makeRequest but with another method and no body; remove uses it and counts
        /// only a NoContent reply as success.
        /// </summary>
        private void makeRequestPut(AsyncCallback callback, string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(siteURL + url + (url.Contains(LiveOS._S(0x548)) ? LiveOS._S(0x54b) : LiveOS._S(0x548)) + LiveOS._S(0x54e) + accessToken + LiveOS._S(0x98d));
            request.Method = LiveOS._S(0x9b1);
            request.BeginGetResponse(callback, request);
        }
        /// <summary>
        /// Sends content with the header set below through WebClient, so completion arrives as
        /// UploadStringCompleted rather than an IAsyncResult; move uses it.
        /// </summary>
        private void makeRequestPut(UploadStringCompletedEventHandler callback, string url, string content)
        {
            var wc = new WebClient();
            wc.Headers[LiveOS._S(0x570)] = LiveOS._S(0x9be);
            wc.UploadStringCompleted += callback;
            wc.UploadStringAsync(new Uri(siteURL + url + (url.Contains(LiveOS._S(0x548)) ? LiveOS._S(0x54b) : LiveOS._S(0x548)) + LiveOS._S(0x54e) + accessToken + LiveOS._S(0x98d)), LiveOS._S(0x9fd), content);
        }
        /// <summary>
        /// Unlike the other builders, this URL ends right after accessToken without the final
        /// suffix; createFolder uses it.
        /// </summary>
        private void makeRequestPost(UploadStringCompletedEventHandler callback, string url, string content)
        {
            var wc = new WebClient();
            wc.Headers[LiveOS._S(0x570)] = LiveOS._S(0x9be);
            wc.UploadStringCompleted += callback;
            wc.UploadStringAsync(new Uri(siteURL + url + (url.Contains(LiveOS._S(0x548)) ? LiveOS._S(0x54b) : LiveOS._S(0x548)) + LiveOS._S(0x54e) + accessToken), LiveOS._S(0x5cc), content);
        }
        /// <summary>
        /// Get the users root folder.
        /// </summary>
        public void getRoot(string id)
        {
            // A null id falls back to a fixed default path.
            makeRequest(_gotRootData, id == null ? LiveOS._S(0xa06) : id);
        }
        /// <summary>
        /// Reads the whole body, decompressing when Content-Encoding matches the value requested,
        /// deserializes a DirItem and reports its id and count. A non-OK status reports nothing,
        /// and any exception reports an empty id and zero.
        /// </summary>
        private void _gotRootData(IAsyncResult result)
        {
            var request = (HttpWebRequest)result.AsyncState;
            try
            {
                using var response = (HttpWebResponse)request.EndGetResponse(result);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string jsonresult = "";
                    if (response.Headers[HttpRequestHeader.ContentEncoding] == LiveOS._S(0x9a8))
                        jsonresult = new StreamReader(new GZipDecompressor(response.GetResponseStream())).ReadToEnd();
                    else jsonresult = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    DirItem root = Deserialize<DirItem>(jsonresult);
                    if (callbackGotRoot != null) callbackGotRoot(root.id, root.count);
                }
            }
            catch { callbackGotRoot("", 0); }
        }

        /// <summary>
        /// Get the users folders. Subfolders are in Directory.data
        /// </summary>
        public void getFolders(string folder, int startFrom, int totalItems)
        {
            // The item count is always appended, the offset only when startFrom is above zero, so
            // startFrom 0 asks for the first page. In shared mode only null selects the default
            // path, so an empty folder string is used as given; otherwise null and empty both
            // select it.
            if (shared) makeRequest(_gotFoldersData, (folder == null ? LiveOS._S(0xa1d) : folder) + LiveOS._S(0xa42) + totalItems + (startFrom > 0 ? LiveOS._S(0xa5d) + startFrom : ""));
            else makeRequest(_gotFoldersData, (string.IsNullOrEmpty(folder) ? LiveOS._S(0xa6e) : folder)
                            + LiveOS._S(0xa42) + totalItems + (startFrom > 0 ? LiveOS._S(0xa5d) + startFrom : ""));
        }
        /// <summary>
        /// Uses the same completion handler, so thumbnail results arrive through gotFolders as a
        /// Directory.
        /// </summary>
        public void getThumbs(string folder, int totalItems)
        {
            makeRequest(_gotFoldersData, (string.IsNullOrEmpty(folder) ? LiveOS._S(0xa6e) : folder)
                + LiveOS._S(0xa73) + totalItems);
        }
        /// <summary>
        /// Delivers the parsed Directory on an OK reply, null on any exception, and nothing for
        /// other statuses.
        /// </summary>
        private void _gotFoldersData(IAsyncResult result)
        {
            var request = (HttpWebRequest)result.AsyncState;
            try
            {
                using var response = (HttpWebResponse)request.EndGetResponse(result);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string jsonresult = "";
                    if (response.Headers[HttpRequestHeader.ContentEncoding] == LiveOS._S(0x9a8))
                        jsonresult = new StreamReader(new GZipDecompressor(response.GetResponseStream())).ReadToEnd();
                    else jsonresult = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    Directory f = Deserialize<Directory>(jsonresult);
                    if (callbackGotFolders != null) callbackGotFolders(f);
                }
            }
            catch { if (callbackGotFolders != null) callbackGotFolders(null); }
        }

        /// <summary>
        /// Remove one or more files by their ID.
        /// </summary>
        public void remove(string[] fileIDs)
        {
            // The Stack constructor pushes IDs in array order, so the last ID is sent first. One
            // delete starts, plus two more when over two IDs remain after the first pop. With 5
            // IDs: pop one (4 left), 4 > 2 so pop two more, filepending 3, two left for
            // completions to pop. With 3 IDs, only one runs at a time. An empty array makes the
            // first Pop throw.
            lock (filelock)
            {
                filerems = new Stack<string>(fileIDs);
                filerem_err = false;
                filepending = 1;
                makeRequestPut(_removedFile, filerems.Pop());
                if (filerems.Count > 2)
                {
                    filepending = 3;
                    makeRequestPut(_removedFile, filerems.Pop());
                    makeRequestPut(_removedFile, filerems.Pop());
                }
            }
        }
        /// <summary>
        /// Each completion either starts the next delete, keeping the same number in flight, or,
        /// once the stack is empty, counts itself off filepending. With 5 IDs and three started,
        /// the first two completions pop the last IDs and the fifth completion reports.
        /// </summary>
        private void _removedFile(IAsyncResult result)
        {
            var request = (HttpWebRequest)result.AsyncState;
            try
            {
                using var response = (HttpWebResponse)request.EndGetResponse(result);
                if (response.StatusCode != HttpStatusCode.NoContent) filerem_err = true;
            }
            catch { filerem_err = true; }
            lock (filelock)
            {
                // A batch that has already reported leaves later completions nothing to do.
                if (filerems == null) return;
                // Once the last ID has been popped, the outcome is reported by the last delete
                // still in flight. filerem_err stays true if any delete failed.
                if (filerems.Count == 0)
                {
                    if (--filepending > 0) return;
                    callbackRemoved(filerem_err == false);
                    // Cleared so any completion arriving afterwards returns at the null check.
                    filerems = null;
                    return;
                }
                makeRequestPut(_removedFile, filerems.Pop());
            }
        }

        /// <summary>
        /// Move one or more files to another folder by ID.
        /// </summary>
        public void move(string[] fileIDs, string destinationID)
        {
            // Same scheduling as remove, but each request body wraps destinationID between two
            // fixed strings.
            lock (filelock)
            {
                filerems = new Stack<string>(fileIDs);
                filerem_err = false;
                movedest = destinationID;
                filepending = 1;
                makeRequestPut(_movedFile, filerems.Pop(), LiveOS._S(0xaaa) + destinationID + LiveOS._S(0xacb));
                if (filerems.Count > 2)
                {
                    filepending = 3;
                    makeRequestPut(_movedFile, filerems.Pop(), LiveOS._S(0xaaa) + destinationID + LiveOS._S(0xacb));
                    makeRequestPut(_movedFile, filerems.Pop(), LiveOS._S(0xaaa) + destinationID + LiveOS._S(0xacb));
                }
            }
        }
        /// <summary>
        /// Any transport error marks the batch as failed; no status code is checked here.
        /// </summary>
        private void _movedFile(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error != null) filerem_err = true;
            lock (filelock)
            {
                if (filerems == null) return;
                if (filerems.Count == 0)
                {
                    if (--filepending > 0) return;
                    callbackMoved(filerem_err == false);
                    filerems = null;
                    return;
                }
                // The event arguments carry no destination, so the stored movedest is used.
                makeRequestPut(_movedFile, filerems.Pop(), LiveOS._S(0xaaa) + movedest + LiveOS._S(0xacb));
            }
        }

        /// <summary>
        /// Create a folder in a folder with the specified name.
        /// </summary>
        public void createFolder(string name, string parentid)
        {
            createName = name;
            createID = parentid;
            // Backslashes are escaped before quotes so the name can sit inside a JSON string
            // literal; reversing the order would double the backslashes added for quotes. For
            // example a"b becomes a\"b. The request is posted to parentid as the path.
            makeRequestPost(_createdFolderData, parentid, LiveOS._S(0xad0) + name.Replace("\\", "\\\\").Replace("\"", "\\\"") + LiveOS._S(0xae5));
        }
        private void _createdFolderData(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error != null) { callbackCreatedFolder(LiveOS._S(0xb60)); return; }
            callbackCreatedFolder(null);
        }

        /// <summary>
        /// Put (upload) a file to the server.
        /// </summary>
        /// <param name="data">The file to upload</param>
        /// <param name="folder">The folder to upload to - ID, or specialname</param>
        /// <param name="filename">The file name to use when uploading *to the server*</param>
        public void postFile(Stream data, string folder, string filename)
        {
            // This URL is built as folder plus a fixed suffix and the token, without the separator
            // choice used by the request builders.
            string uri = siteURL + folder + LiveOS._S(0xb65) + accessToken;
            var request = (HttpWebRequest)WebRequest.Create(new Uri(uri, UriKind.Absolute));
            // Rewinds so the whole stream is uploaded whatever its position was.
            data.Seek(0, SeekOrigin.Begin);

            var requestObject = new Dictionary<string, object>();
            // WriteObject turns this entry into one file part named by the upload file name.
            requestObject.Add(filename, data);
            request.Method = LiveOS._S(0x5cc);
            // A fixed prefix plus the current tick count, so the boundary differs between uploads.
            var boundary = LiveOS._S(0xb8e) + DateTime.Now.Ticks.ToString();
            request.ContentType = LiveOS._S(0xbad) + boundary;
            // Writes the body once the request stream is available, closes it, then awaits the
            // reply. Only 201 Created counts as success; any other status or exception reports
            // false, always with filename so callers can tell concurrent uploads apart.
            request.BeginGetRequestStream(delegate(IAsyncResult requestState)
            {
                try
                {
                    var serializer = new DataContractMultiPartSerializer(boundary);
                    var request1 = (HttpWebRequest)requestState.AsyncState;
                    var stream = request1.EndGetRequestStream(requestState);
                    serializer.WriteObject(stream, requestObject);
                    stream.Close();

                    request1.BeginGetResponse(delegate(IAsyncResult responseState)
                    {
                        try
                        {
                            var request2 = (HttpWebRequest)responseState.AsyncState;
                            using HttpWebResponse response = (HttpWebResponse)request2.EndGetResponse(responseState);
                            if (response.StatusCode == HttpStatusCode.Created) { callbackFiledone(true, filename); return; }
                            callbackFiledone(false, filename);
                        }
                        catch { callbackFiledone(false, filename); }
                    }, request1);
                }
                catch { callbackFiledone(false, filename); }
            }, request);
        }
        /// <summary>
        /// Put (upload) a file from local storage to the server.
        /// </summary>
        /// <param name="sourcefile">The local file to upload</param>
        /// <param name="folder">The folder to upload to - ID, or specialname</param>
        /// <param name="filename">The file name to use when uploading *to the server*</param>
        public void postFromFile(string sourcefile, string folder, string filename)
        {
            string uri = siteURL + folder + LiveOS._S(0xb65) + accessToken;
            var request = (HttpWebRequest)WebRequest.Create(new Uri(uri, UriKind.Absolute));
            request.Method = LiveOS._S(0x5cc);
            request.AllowReadStreamBuffering = false;
            // Here the boundary is the tick count alone, without the prefix postFile uses.
            var boundary = DateTime.Now.Ticks.ToString();
            request.ContentType = LiveOS._S(0xbad) + boundary;
            request.BeginGetRequestStream(delegate(IAsyncResult requestState)
            {
                try
                {
                    var request1 = (HttpWebRequest)requestState.AsyncState;
                    var stream = request1.EndGetRequestStream(requestState);

                    var serializer = new DataContractMultiPartSerializer(boundary);
                    // writeStream writes the complete body, closing boundary included, straight
                    // from isolated storage.
                    serializer.writeStream(stream, sourcefile, filename);
                    stream.Close();

                    request1.BeginGetResponse(delegate(IAsyncResult responseState)
                    {
                        try
                        {
                            var request2 = (HttpWebRequest)responseState.AsyncState;
                            using HttpWebResponse response = (HttpWebResponse)request2.EndGetResponse(responseState);
                            if (response.StatusCode == HttpStatusCode.Created) { callbackFiledone(true, filename); return; }
                            callbackFiledone(false, filename);
                        }
                        catch { callbackFiledone(false, filename); }
                    }, request1);
                }
                catch { callbackFiledone(false, filename); }
            }, request);
        }

        /// <summary>
        /// Deserialize a JSON response into an expected object type.
        /// </summary>
        /// <typeparam name="T">The expected type</typeparam>
        /// <param name="jsonString">The JSON response from the server</param>
        public static T Deserialize<T>(string jsonString)
        {
            // The string is encoded as UTF-16 bytes, an encoding DataContractJsonSerializer
            // detects on reading. Malformed JSON throws, which the listing handlers catch and
            // report as failure.
            using (var ms = new MemoryStream(Encoding.Unicode.GetBytes(jsonString)))
            {
                var serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(ms);
            }
        }

        /// <summary>
        /// Writes multipart form bodies using the given boundary. WriteObject serializes an
        /// in-memory dictionary; writeStream copies a file from isolated storage.
        /// </summary>
        public sealed class DataContractMultiPartSerializer
        {
            private string boundary;

            public DataContractMultiPartSerializer(string boundary)
            {
                this.boundary = boundary;
            }
           
            #region AppendField
            /// <summary>
            /// Null values are skipped. A Stream value gets its header lines and then raw bytes in
            /// 4096-byte chunks; any other value gets a different header line and its ToString
            /// text.
            /// </summary>
            private void AppendField(StreamWriter writer, string tagName, object value)
            {
                if (value == null) return;
                writer.Write(LiveOS._S(0xd5b));
                writer.WriteLine(boundary);
                if (value is Stream)
                {
                    Stream filestream = value as Stream;
                    writer.WriteLine(LiveOS._S(0xd60), tagName);
                    writer.WriteLine(LiveOS._S(0xdd7));
                    writer.WriteLine();
                    // StreamWriter buffers text, so it is flushed before raw bytes go to
                    // BaseStream; otherwise the headers would land after the file data.
                    writer.Flush();
                    Stream sourceStream = writer.BaseStream;
                    byte[] buffer = new byte[4096];
                    int byteCount = filestream.Read(buffer, 0, buffer.Length);
                    while (byteCount > 0)
                    {
                        sourceStream.Write(buffer, 0, byteCount);
                        byteCount = filestream.Read(buffer, 0, buffer.Length);
                    }
                    sourceStream.Flush();
                    // This line break stays in the writer's buffer until WriteObject's final
                    // Flush.
                    writer.WriteLine();
                    return;
                }
                writer.WriteLine(LiveOS._S(0xe24), tagName);
                writer.WriteLine();
                writer.WriteLine(value.ToString());
            }
            #endregion

            #region WriteObject
            /// <summary>
            /// Writes each text piece as UTF-8 bytes straight to the stream, without a
            /// StreamWriter, then copies the file in 200000-byte chunks and ends with the closing
            /// boundary.
            /// </summary>
            public void writeStream(Stream writer, string filesource, string filename)
            {
                // The store is disposed right after the file is opened. The opened stream is read
                // afterwards, and closed when this returns.
                var store = IsolatedStorageFile.GetUserStoreForApplication();
                using var sourceStream = store.OpenFile(filesource, FileMode.Open, FileAccess.Read);
                store.Dispose();

                var data = Encoding.UTF8.GetBytes(LiveOS._S(0xd5b) + boundary + LiveOS._S(0xe79));
                writer.Write(data, 0, data.Length);
                data = Encoding.UTF8.GetBytes(string.Format(LiveOS._S(0xe7e), filename));
                writer.Write(data, 0, data.Length);
                data = Encoding.UTF8.GetBytes(LiveOS._S(0xef9));
                writer.Write(data, 0, data.Length);

                byte[] buffer = new byte[200000];
                int byteCount = 0;
                do
                {
                    byteCount = sourceStream.Read(buffer, 0, 200000);
                    // Each chunk is flushed as soon as it is written.
                    if (byteCount > 0) { writer.Write(buffer, 0, byteCount); writer.Flush(); }
                } while (byteCount > 0);

                data = Encoding.UTF8.GetBytes(LiveOS._S(0xf4e) + boundary + LiveOS._S(0xf57));
                writer.Write(data, 0, data.Length);
                writer.Flush();
            }
            /// <summary>
            /// Writes the entries of a dictionary as multipart fields,
            /// followed by the closing boundary
            /// </summary>
            /// <param name="stream">Output stream</param>
            /// <param name="data">Object graph to serialize</param>
            public void WriteObject(Stream stream, object data)
            {
                // The writer is not disposed, so the caller's stream stays open; postFile closes
                // it afterwards.
                StreamWriter writer = new StreamWriter(stream);

                // Data that is null or not a dictionary yields only the closing boundary.
                if (data != null && data is Dictionary<string, object>)
                {
                    foreach (var item in data as Dictionary<string, object>)
                    {
                        AppendField(writer, item.Key, item.Value);
                    }
                }
                // The closing delimiter wraps the boundary between two copies of the same marker
                // string.
                writer.Write(LiveOS._S(0xd5b));
                writer.Write(boundary);
                writer.WriteLine(LiveOS._S(0xd5b));
                writer.Flush();
            }
            #endregion
        }

        /// <summary>
        /// On success stores the new access token, persists the refresh token and reports true; any
        /// download error reports false and leaves both tokens unchanged.
        /// </summary>
        private void _downloadStringClient(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                string jsonresult = e.Result;
                Token json = Deserialize<Token>(jsonresult);
                accessToken = json.access_token;
                // A refresh token in the response replaces the one held; otherwise the held one is
                // kept.
                if (!string.IsNullOrEmpty(json.refresh_token)) refreshToken = json.refresh_token;
                App.settings.setSetting(LiveOS._S(0xbea), refreshToken);
                callbackConnect(true);
                return;
            }
            callbackConnect(false);
        }
    }
}
