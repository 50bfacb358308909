/*
 * Exercises the upload queue in agent.App.uploadManager, the isolated-storage folder it writes
 * pictures into, and the cropper control. Each test begins with Phone.Clean() so that queue
 * entries and stored files from earlier tests do not carry over. The first test takes files
 * through add, edit, remove and reset. It checks counts and byte totals for both queue states, and
 * that a newly built uploadManager reads back what was saved. The other tests cover scaling
 * against App.Width, a failed upload, the multipart body writer and crop geometry.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Media.Imaging;
using agent;
using Xunit;

namespace SkyManager.Tests
{
    public class QueueTests
    {
        /// <summary>
        /// Phone.MakeJpeg writes a JPEG of the given size to a temp file, and its bytes come back
        /// as a MemoryStream for the stream overload of addFile.
        /// </summary>
        static MemoryStream Jpeg(int w, int h)
        {
            string f = Path.GetTempFileName();
            Phone.MakeJpeg(f, w, h);
            return new MemoryStream(File.ReadAllBytes(f));
        }

        [Fact]
        public void QueueKeepsEachFileItsFolderStateAndBytes()
        {
            Phone.Clean();
            // The scaling test sets Width to 100 and then back to -1, so every test here runs with
            // -1 apart from that one.
            agent.App.Width = -1;
            var q = agent.App.uploadManager;
            // addFile returns the running count, 1 and then 2; the stream overload takes the
            // picture's width and height, and the bitmap overload ends with a bool.
            Assert.Equal(1, q.addFile(Jpeg(64, 48), "a.jpg", "f1", "", "Holidays", "", 64, 48));
            Assert.Equal(2, q.addFile(new WriteableBitmap(32, 32), "b.jpg", "f2", "", "Work", "", true));
            Assert.Equal(1, q.getQueued(true));
            Assert.Equal(1, q.getQueued(false));
            // Only a.jpg has a LOG entry, although b.jpg is counted under getQueued(false).
            Assert.Equal(new[] { "a.jpg" }, q.LOG.Keys);
            Assert.Equal(uploadManager.FILESTATUS.SAVED, q.fileStatus("a.jpg"));
            // A name that was never added reports UNKNOWN rather than failing.
            Assert.Equal(uploadManager.FILESTATUS.UNKNOWN, q.fileStatus("c.jpg"));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.Equal(store.OpenFile(uploadManager.FOLDER + "a.jpg", FileMode.Open).Length, q.getQueuedBytes(true));
            // q.bytes is the sum of both groups.
            Assert.Equal(q.getQueuedBytes(true) + q.getQueuedBytes(false), q.bytes);

            q.editFile("a.jpg", "f9", "Other", "", "");
            Assert.Equal("Other", q.LOG["a.jpg"].SDname);
            // A new uploadManager sees the changed path, so editFile must have persisted the
            // change and not only updated memory.
            Assert.Equal("f9", new uploadManager().LOG["a.jpg"].SDpath);
            Assert.Equal(1, new uploadManager().getQueued(false));

            // removeFile returns the count left, which is 1, and b.jpg's bytes leave the false
            // group.
            Assert.Equal(1, q.removeFile("b.jpg"));
            Assert.Equal(0, q.getQueuedBytes(false));
            // reset clears the count and the LOG and deletes the stored file.
            q.reset();
            Assert.Equal(0, q.count);
            Assert.Empty(q.LOG);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.False(store.FileExists(uploadManager.FOLDER + "a.jpg"));
        }

        [Fact]
        public void QueueScalesPicturesWiderThanTheSetWidth()
        {
            Phone.Clean();
            agent.App.Width = 100;
            var q = agent.App.uploadManager;
            // A 400x300 picture against Width 100 is stored at 100x75: 300 * 100 / 400 = 75, so
            // the aspect ratio is kept.
            q.addFile(Jpeg(400, 300), "wide.jpg", "f1", "", "A", "", 400, 300);
            // At 50 pixels this picture is narrower than the limit and keeps its size.
            q.addFile(new WriteableBitmap(50, 40), "small.jpg", "f1", "", "A", "", false);
            // Width is restored before the asserts, so a failing assert cannot leave 100 in place
            // for other tests.
            agent.App.Width = -1;
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                var wide = Microsoft.Phone.PictureDecoder.DecodeJpeg(store.OpenFile(uploadManager.FOLDER + "wide.jpg", FileMode.Open));
                Assert.Equal(new[] { 100, 75 }, new[] { wide.PixelWidth, wide.PixelHeight });
                var small = Microsoft.Phone.PictureDecoder.DecodeJpeg(store.OpenFile(uploadManager.FOLDER + "small.jpg", FileMode.Open));
                Assert.Equal(50, small.PixelWidth);
            }
            // Both files are in the true group. Read with the first test, this shows the bitmap
            // overload with false queues like the stream overload, while true puts the file in the
            // other group.
            Assert.Equal(2, q.getQueued(true));
        }

        [Fact]
        public void UploadThatCannotConnectReportsFailure()
        {
            Phone.Clean();
            var q = agent.App.uploadManager;
            q.addFile(new WriteableBitmap(8, 8), "x.jpg", "f1", "", "A", "", true);
            bool? result = null;
            q.finishedUpload += (ok, text) => result = ok;
            // No handler waits here, so finishedUpload must already have fired with false by the
            // time startUpload returns.
            q.startUpload();
            Assert.False(result);
            // The failed file stays SAVED rather than being dropped.
            Assert.Equal(uploadManager.FILESTATUS.SAVED, q.fileStatus("x.jpg"));
        }

        [Fact]
        public void AnUploadBodyCarriesTheQueuedFileAndLeavesItClosed()
        {
            Phone.Clean();
            agent.App.uploadManager.addFile(new WriteableBitmap(8, 8), "x.jpg", "f1", "", "A", "", true);
            var body = new MemoryStream();
            // writeStream copies the stored file into the body, using "b" as the boundary, so the
            // body must be longer than the file.
            new Live_BG.SkyDrive.DataContractMultiPartSerializer("b").writeStream(body, uploadManager.FOLDER + "x.jpg", "x.jpg");
            // Opening with FileShare.None succeeds only if writeStream released its handle on the
            // file.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = store.OpenFile(uploadManager.FOLDER + "x.jpg", FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.True(body.Length > file.Length);
        }

        [Fact]
        public void CropRectFollowsCalibrationAndAHandleMove()
        {
            Phone.Clean();
            Phone.Start("/about.xaml");
            var crop = new cropper { Width = 480, Height = 800 };
            // Calibrating to 480x800 insets the rect by a tenth on each side: 48 = 480 * 0.1 and
            // 80 = 800 * 0.1, with a size of 384 x 640.
            crop.calibrate(0, 0, 480, 800);
            Assert.Equal(new Rect(48, 80, 384, 640), crop.CropRect);
            // Moving the top-left handle by (10, 20) moves the corner to (58, 100) and shrinks the
            // size by the same amounts to 374 x 620, so the bottom-right stays at (432, 720).
            Phone.Field<System.Windows.Shapes.Rectangle>(crop, "HandleTopLeft").PerformManipulationDelta(10, 20);
            Assert.Equal(new Rect(58, 100, 374, 620), crop.CropRect);
        }
    }
}
