/*
 * Runs the quick-clean junk items against a throwaway device folder built by QuickCleanDevice.
 * Each test lays down files or fixture databases, scans junk items by class name, and checks the
 * sizes, counts and file lists they report. It then cleans them and checks what is left on disk
 * and in the phone's databases. Clean runs each item's own clean and requires an empty failure
 * list. Photo tests follow it with RestorePhotos, since their database changes are checked only
 * after the edited photo database is pushed back. The index-based assertions rely on Scan
 * returning items in the order their names were given.
 */
using System.Collections.Generic;
using System.Linq;
using PhoneCleanView.DataAccess;
using PhoneCleanView.DataAccess.QuickClean.PhotoClean;
using PhoneCleanView.Utilities;
using ToolsHelper.RegisterInfo;
using Xunit;

namespace PhoneCleanView.Tests
{
    /// <summary>
    /// The quick clean on a phone's device folder: each item found by the scan with its size,
    /// then removed by the clean (files deleted, rows gone from the phone's databases).
    /// </summary>
    public class QuickCleanTests
    {
        /// <summary>
        /// Cleans the items one at a time, in list order. It fails the test at the first item whose
        /// clean left entries in CleanFailedList, so later items in the list are not cleaned once
        /// one has failed.
        /// </summary>
        private static void Clean(IEnumerable<AbstractDeviceJunk> items)
        {
            foreach (AbstractDeviceJunk item in items)
            {
                item.CleanJunkFilesData();
                // Checked per item, right after its own clean, so a failure is pinned to the item
                // that caused it rather than to the batch.
                Assert.Empty(item.CleanFailedList);
            }
        }

        /// <summary>After the photo items the result screen pushes the edited database back and moves the files.</summary>
        private static void RestorePhotos(QuickCleanDevice device)
        {
            // The restore result is asserted before the device content is updated. A failed push
            // of the database stops the test before the photo files are moved to match it.
            PhotoDBTool tool = PhotoDBTool.CreateInstence();
            Assert.True(tool.RestorePhotoSqliteToDevice(device.Phone));
            tool.UpdateDevicePhotoContent(device.Phone);
        }

        [Fact]
        public void UserJunk_AppCachesCookiesTempCrashLogsDownloadsRadioAndStorage_AreFoundAndCleaned()
        {
            // Disposing the device at the end of the using block releases the folder the test
            // built, even when an assertion fails.
            using (QuickCleanDevice device = new QuickCleanDevice())
            {
                // The file contents only set byte sizes: "1234" is 4 bytes, which is what the
                // cache item must report.
                device.File("Applications/com.example.notes/Library/Caches/web/x.bin", "1234");
                device.File("Applications/com.example.notes/Library/Cookies/Cookies.binarycookies", "12");
                device.File("Applications/com.example.notes/tmp/t.tmp", "123");
                device.File("CrashReporter/app.ips", "crash");
                device.File("CrashReporter/Retired/old.ips", "crash2");
                device.File("Media/Downloads/part.tmp", "12345");
                device.File("Media/general_storage/g.dat", "gg");
                // Sets up the radio database whose ZSKIPHISTORY rows the radio item clears; it
                // adds no file of its own.
                device.Radio();

                List<AbstractDeviceJunk> items = device.Scan("UserJunk.AppCachesJunk", "UserJunk.AppCookiesJunk", "UserJunk.AppTempJunk",
                    "UserJunk.CrashLogJunk", "UserJunk.DownloadTempJunk", "UserJunk.RadioTempJunk", "UserJunk.StorageJunk");

                // Sizes follow the scan order. The crash-log item is 5 + 6 = 11, from "crash" and
                // "crash2" in the top folder and in Retired. The radio item reports 0 bytes but
                // one entry, so it is counted by rows rather than by file size.
                Assert.Equal(new long[] { 4, 2, 3, 11, 5, 0, 2 }, items.Select(i => i.FileSize));
                // The crash-log item is the only one with two files, because the file under
                // Retired is collected along with the top-level log.
                Assert.Equal(new[] { 1, 1, 1, 2, 1, 1, 1 }, items.Select(i => i.FileCount));
                // The cache item also groups its findings per app, and the single app found under
                // the notes bundle is reported by display name.
                Assert.Equal("Notes", items[0].ScanAppResult.Single().AppName);

                Clean(items);

                Assert.False(device.Exists("Applications/com.example.notes/Library/Caches/web/x.bin"));
                Assert.False(device.Exists("Applications/com.example.notes/Library/Cookies/Cookies.binarycookies"));
                Assert.False(device.Exists("Applications/com.example.notes/tmp/t.tmp"));
                Assert.False(device.Exists("CrashReporter/app.ips"));
                Assert.False(device.Exists("CrashReporter/Retired/old.ips"));
                Assert.False(device.Exists("Media/Downloads/part.tmp"));
                // The radio history is cleared from the database rather than deleted as a file, so
                // the check counts rows in ZSKIPHISTORY.
                Assert.Equal(0, device.Count("Media/Radio/Radio.db", "ZSKIPHISTORY"));
                // General storage is listed unchecked; the user ticks it in the review.
                Assert.True(device.Exists("Media/general_storage/g.dat"));
            }
        }

        [Fact]
        public void InvalidData_BooksMediaAndPhotosNoLibraryLists_AreFoundAndDeleted()
        {
            using (QuickCleanDevice device = new QuickCleanDevice())
            {
                // The plist lists only listed.epub, so any other file in the Books folder counts
                // as invalid data.
                device.File("Media/Books/Books.plist", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict><key>Books</key>"
                    + "<array><dict><key>Path</key><string>listed.epub</string></dict></array></dict></plist>");
                device.File("Media/Books/listed.epub", "book");
                device.File("Media/Books/orphan.pdf", "pdfpdf");
                // Builds the music library fixture, which includes F00/song.mp3 as a known track;
                // orphan.mp3 below has no library row.
                device.MediaLibrary();
                device.File("Media/iTunes_Control/Music/F00/orphan.mp3", "orphan");
                // Builds the photo fixture, whose known assets include IMG_0001.JPG; IMG_9999.JPG
                // has no asset row, so it is an orphan.
                device.Photos();
                device.File("Media/DCIM/100APPLE/IMG_9999.JPG", "orphanphoto");

                AbstractDeviceJunk invalid = device.Scan("InvalidData.InvalidDataJunk").Single();

                // Paths are reported relative to the Media folder and begin with a slash. The
                // order is books, then music, then photos.
                Assert.Equal(new[] { "/Books/orphan.pdf", "/iTunes_Control/Music/F00/orphan.mp3", "/DCIM/100APPLE/IMG_9999.JPG" },
                    invalid.ScanFileList.Select(f => f.FilePath));
                // The bytes of "pdfpdf", "orphan" and "orphanphoto": 6 + 6 + 11 = 23.
                Assert.Equal(6 + 6 + 11, invalid.FileSize);

                Clean(new[] { invalid });

                Assert.False(device.Exists("Media/Books/orphan.pdf"));
                Assert.False(device.Exists("Media/iTunes_Control/Music/F00/orphan.mp3"));
                Assert.False(device.Exists("Media/DCIM/100APPLE/IMG_9999.JPG"));
                // The three known files must survive, which shows the clean removed only the
                // listed orphans.
                Assert.True(device.Exists("Media/Books/listed.epub"));
                Assert.True(device.Exists("Media/iTunes_Control/Music/F00/song.mp3"));
                Assert.True(device.Exists("Media/DCIM/100APPLE/IMG_0001.JPG"));
            }
        }

        [Fact]
        public void InvalidData_MusicWithoutWalFile_IsCheckedAgainstTheLibrary()
        {
            using (QuickCleanDevice device = new QuickCleanDevice())
            {
                device.MediaLibrary();
                // After a checkpoint the phone keeps no -wal file beside the library.
                System.IO.File.Delete(device.Path("Media/iTunes_Control/iTunes/MediaLibrary.sqlitedb-wal"));
                device.File("Media/iTunes_Control/Music/F00/orphan.mp3", "orphan");

                AbstractDeviceJunk invalid = device.Scan("InvalidData.InvalidDataJunk").Single();

                // Only the orphan is reported, so the library's own tracks were still matched with
                // no -wal present.
                Assert.Equal(new[] { "/iTunes_Control/Music/F00/orphan.mp3" }, invalid.ScanFileList.Select(f => f.FilePath));
            }
        }

        [Fact]
        public void InvalidData_MediaLibraryWithoutItemTable_ReportsNoMusic()
        {
            using (QuickCleanDevice device = new QuickCleanDevice())
            {
                // A library with no item table gives nothing to match against, and the scan must
                // then report no music at all rather than every file.
                device.Sql("Media/iTunes_Control/iTunes/MediaLibrary.sqlitedb", "CREATE TABLE base_location(base_location_id INTEGER PRIMARY KEY, path TEXT)");
                device.File("Media/iTunes_Control/Music/F00/song.mp3", "song");

                AbstractDeviceJunk invalid = device.Scan("InvalidData.InvalidDataJunk").Single();

                Assert.Empty(invalid.ScanFileList);
            }
        }

        [Fact]
        public void InvalidData_PhotoLibraryWithoutAssetTable_ReportsNoPhoto()
        {
            using (QuickCleanDevice device = new QuickCleanDevice())
            {
                // Same rule for photos: with no asset table, no DCIM file is reported as invalid.
                device.Sql("Media/PhotoData/Photos.sqlite", "CREATE TABLE Z_METADATA(Z_VERSION INTEGER)");
                device.File("Media/DCIM/100APPLE/IMG_0001.JPG", "photo");

                AbstractDeviceJunk invalid = device.Scan("InvalidData.InvalidDataJunk").Single();

                Assert.Empty(invalid.ScanFileList);
            }
        }

        [Fact]
        public void ArtworkCaches_FilesInSubfolders_AreListedOnceAndCleaned()
        {
            using (QuickCleanDevice device = new QuickCleanDevice())
            {
                // The file sits two folder levels under Caches, so this checks that nested files
                // are collected.
                device.File("Media/iTunes_Control/iTunes/Artwork/Caches/320x320/a/c2.jpg", "art2");

                AbstractDeviceJunk artwork = device.Scan("PhotoClean.ArtworkCachesJunk").Single();

                // Exactly one file and 4 bytes ("art2"), so the nested file is not counted a
                // second time by the walk through its parent folders.
                Assert.Equal(1, artwork.FileCount);
                Assert.Equal(4, artwork.FileSize);
                Clean(new[] { artwork });
                Assert.False(device.Exists("Media/iTunes_Control/iTunes/Artwork/Caches/320x320/a/c2.jpg"));
            }
        }

        [Fact]
        public void FilteredPhoto_OriginalAndEditChecked_RemovesItsOwnAssetRow()
        {
            using (QuickCleanDevice device = new QuickCleanDevice())
            {
                device.Photos();

                AbstractDeviceJunk filter = device.Scan("PhotoClean.FilterPhotoJunk").Single();
                // Ticks the thumbnail flag on the one filtered photo. With it, the clean removes
                // the photo file and its own asset row, as the asserts below show.
                filter.PhotoCleanDatas.Single().IsThumCheck = true;
                Clean(new[] { filter });
                // The asset row is removed in the local copy of the photo database, so the counts
                // below are only true after it is pushed back.
                RestorePhotos(device);

                Assert.False(device.Exists("Media/DCIM/100APPLE/IMG_0006.JPG"));
                Assert.Equal(0, device.Count("Media/PhotoData/Photos.sqlite", "ZASSET WHERE Z_PK = 6"));
                // The fixture starts with six asset rows; removing row 6 leaves 5, so no other row
                // was touched.
                Assert.Equal(5, device.Count("Media/PhotoData/Photos.sqlite", "ZASSET"));
            }
        }

        [Fact]
        public void Scan_ItemThatCannotBeCreated_IsPassedOverAndTheScanCompletes()
        {
            using (QuickCleanDevice device = new QuickCleanDevice())
            {
                device.File("Media/Downloads/part.tmp", "12345");
                List<ScanItemModel> list = new List<ScanItemModel>
                {
                    new ScanItemModel { ClassName = "UserJunk.NoSuchJunk", AssemblyPath = "PhoneCleanView.DataAccess.QuickClean.UserJunk.NoSuchJunk" },
                    new ScanItemModel { ClassName = "UserJunk.DownloadTempJunk", AssemblyPath = "PhoneCleanView.DataAccess.QuickClean.UserJunk.DownloadTempJunk" }
                };
                List<AbstractDeviceJunk> scanned = new List<AbstractDeviceJunk>();
                bool complete = false;
                ScanDeviceData scan = new ScanDeviceData(list, device.Phone);
                // Collects each item as the scan raises it; the missing class must add nothing
                // here.
                scan.ScanItemCompleteEvent += (model, junk) => scanned.Add(junk);
                scan.ScanCompleteEvnet += () => complete = true;
                // The assertions read the flag and list straight after LoopScan returns, so the
                // test relies on the events being raised before it returns.
                scan.LoopScan();

                Assert.True(complete);
                // One item only, the downloads item, with the 5 bytes of "12345".
                Assert.Equal(5, scanned.Single().FileSize);
            }
        }

        [Fact]
        public void Photos_CachesArtworkOtherTrashAndEdited_AreFoundAndRemovedFromDeviceAndDatabase()
        {
            using (QuickCleanDevice device = new QuickCleanDevice())
            {
                device.File("Media/Books/Backup/b.bak", "bak");
                device.File("Media/iTunes_Control/iTunes/Artwork/Caches/c1.jpg", "art");
                device.File("Media/Books/Thumbnails/t.jpg", "thumb");
                device.Photos();

                List<AbstractDeviceJunk> items = device.Scan("PhotoClean.PhotoCachesJunk", "PhotoClean.ArtworkCachesJunk",
                    "PhotoClean.OtherPhotoJunk", "PhotoClean.PhotosTrashJunk", "PhotoClean.FilterPhotoJunk");

                // The first two are the byte lengths of "bak" (3) and of "art" plus "thumb" (3 + 5
                // = 8). The other three sizes come from the photo fixture.
                Assert.Equal(new long[] { 3, 8, 300, 400, 600 }, items.Select(i => i.FileSize));
                // Saved pictures and screenshots; the camera photo (its header names the maker) is kept.
                Assert.Equal(new[] { "IMG_0002.JPG", "IMG_0003.PNG" }, items[2].ScanFileList.Select(f => f.FileName));
                // IMG_0004.JPG is the one photo found in the trash.
                Assert.Equal("IMG_0004.JPG", items[3].ScanFileList.Single().FileName);
                Assert.Equal("IMG_0006.JPG", items[4].PhotoCleanDatas.Single().FileName);
                // Ticks every file of the other-photo item, as the user would in the review, so
                // the clean deletes IMG_0002 and IMG_0003 below.
                items[2].ChangeFilesCheckStatus(true);

                Clean(items);
                RestorePhotos(device);

                Assert.False(device.Exists("Media/Books/Backup/b.bak"));
                Assert.False(device.Exists("Media/iTunes_Control/iTunes/Artwork/Caches/c1.jpg"));
                Assert.False(device.Exists("Media/Books/Thumbnails/t.jpg"));
                Assert.False(device.Exists("Media/DCIM/100APPLE/IMG_0002.JPG"));
                Assert.False(device.Exists("Media/DCIM/100APPLE/IMG_0003.PNG"));
                Assert.False(device.Exists("Media/DCIM/100APPLE/IMG_0004.JPG"));
                Assert.True(device.Exists("Media/DCIM/100APPLE/IMG_0001.JPG"));
                // The edited photo keeps its edit in place of the original.
                Assert.Equal("edited", device.Read("Media/DCIM/100APPLE/IMG_0006.JPG"));
                Assert.False(device.Exists("Media/PhotoData/Mutations/DCIM/100APPLE/IMG_0006/Adjustments/FullSizeRender.jpg"));
                // Six asset rows less the three photos removed (IMG_0002, IMG_0003, IMG_0004)
                // leaves 3. The edited photo keeps its row.
                Assert.Equal(3, device.Count("Media/PhotoData/Photos.sqlite", "ZASSET"));
                Assert.Equal(3, device.Count("Media/PhotoData/Photos.sqlite", "ZADDITIONALASSETATTRIBUTES"));
                // The rows that tie assets to Z_28ASSETS and the edit's ZUNMANAGEDADJUSTMENT rows
                // are all cleared along with the assets.
                Assert.Equal(0, device.Count("Media/PhotoData/Photos.sqlite", "Z_28ASSETS"));
                Assert.Equal(0, device.Count("Media/PhotoData/Photos.sqlite", "ZUNMANAGEDADJUSTMENT"));
            }
        }

        [Fact]
        public void OtherPhotos_MakerTextRightAfterTheFirstHeader_KeepsTheCameraPhoto()
        {
            using (QuickCleanDevice device = new QuickCleanDevice())
            {
                device.Photos();
                // The maker text begins 2 bytes into the 8 bytes that follow the 144-byte header.
                device.File("Media/DCIM/100APPLE/IMG_0001.JPG", new string('x', 146) + "Apple" + new string('x', 100));

                AbstractDeviceJunk other = device.Scan("PhotoClean.OtherPhotoJunk").Single();

                // The camera photo stays out of the list, so the maker text was found at that
                // offset.
                Assert.Equal(new[] { "IMG_0002.JPG", "IMG_0003.PNG" }, other.ScanFileList.Select(f => f.FileName));
            }
        }

        [Fact]
        public void LargeMediaAndLargePhotoVideos_AreFoundAndRemovedFromDeviceAndDatabases()
        {
            using (QuickCleanDevice device = new QuickCleanDevice())
            {
                device.MediaLibrary();
                device.Photos();

                List<AbstractDeviceJunk> items = device.Scan("LargeVideo.LargeMediaJunk", "LargeVideo.LargePhotoJunk");

                // Only the video in F01 counts as large media. The F00 song is not listed.
                Assert.Equal("/iTunes_Control/Music/F01/movie.m4v", items[0].ScanFileList.Single().FilePath);
                Assert.Equal(9, items[0].FileSize);
                Assert.Equal("/DCIM/100APPLE/IMG_0005.MOV", items[1].ScanFileList.Single().FilePath);
                Assert.Equal(900, items[1].FileSize);

                Clean(items);
                RestorePhotos(device);

                Assert.False(device.Exists("Media/iTunes_Control/Music/F01/movie.m4v"));
                Assert.True(device.Exists("Media/iTunes_Control/Music/F00/song.mp3"));
                // The library keeps one item row, the song, after the video's row is removed with
                // its file.
                Assert.Equal(1, device.Count("Media/iTunes_Control/iTunes/MediaLibrary.sqlitedb", "item"));
                Assert.False(device.Exists("Media/DCIM/100APPLE/IMG_0005.MOV"));
                // Six fixture assets less the one video leaves 5.
                Assert.Equal(5, device.Count("Media/PhotoData/Photos.sqlite", "ZASSET"));
            }
        }

        [Fact]
        public void RadioHistory_IsStillCleaned_WhenAPhotoItemWasScannedAfterIt()
        {
            using (QuickCleanDevice device = new QuickCleanDevice())
            {
                device.Radio();
                device.Photos();

                // The photo trash item is scanned after the radio item but never cleaned. Only the
                // radio item's clean runs.
                List<AbstractDeviceJunk> items = device.Scan("UserJunk.RadioTempJunk", "PhotoClean.PhotosTrashJunk");
                // Called directly, without Clean, so a failure list is not checked here; only the
                // database result is.
                items[0].CleanJunkFilesData();

                Assert.Equal(0, device.Count("Media/Radio/Radio.db", "ZSKIPHISTORY"));
                // Both the skip history and the station rows must be empty after the radio clean,
                // even with the photo scan in between.
                Assert.Equal(0, device.Count("Media/Radio/Radio.db", "ZSTATION"));
            }
        }

        [Fact]
        public void UnregisteredCopy_ProItemsAreUncheckedAndKeepTheirFiles_OthersAreCleaned()
        {
            // The test needs an unregistered copy; with a registered one the PRO items would not
            // be unchecked and the asserts on kept files would not hold.
            Assert.False(SoftwareInfo.getInstence().IsRegister);
            CleanPROConfig pro = CleanPROConfig.CreateInstence();
            // The PRO settings are loaded before the checks below ask which items are PRO.
            pro.GetWebPhoneCleanPROSettings();
            using (QuickCleanDevice device = new QuickCleanDevice())
            {
                device.File("Media/Downloads/part.tmp", "12345");
                device.File("Media/Books/Backup/b.bak", "bak");
                device.File("Media/iTunes_Control/iTunes/Artwork/Caches/c1.jpg", "art");
                device.File("Media/Books/orphan.pdf", "pdfpdf");

                List<AbstractDeviceJunk> items = device.Scan("UserJunk.DownloadTempJunk", "PhotoClean.PhotoCachesJunk",
                    "PhotoClean.ArtworkCachesJunk", "InvalidData.InvalidDataJunk");
                // As the clean does for an unregistered copy: every PRO item is unchecked first.
                foreach (AbstractDeviceJunk item in items.Where(i => pro.CheckCleanItemIsPRO(i.GetType().Name)))
                    item.ChangeFilesCheckStatus(false);
                // The downloads item is the only non-PRO item of the four, so it is the only one
                // left checked.
                Assert.Equal(new[] { false, true, true, true }, items.Select(i => pro.CheckCleanItemIsPRO(i.GetType().Name)));
                Assert.False(pro.CheckCleanItemIsPRO("PhotosTrashJunk"));
                Assert.False(pro.CheckCleanItemIsPRO("LargeMediaJunk"));

                Clean(items);

                // The free item's file is deleted, while every PRO item's file is left on the
                // device.
                Assert.False(device.Exists("Media/Downloads/part.tmp"));
                Assert.True(device.Exists("Media/Books/Backup/b.bak"));
                Assert.True(device.Exists("Media/iTunes_Control/iTunes/Artwork/Caches/c1.jpg"));
                Assert.True(device.Exists("Media/Books/orphan.pdf"));
            }
        }
    }
}
