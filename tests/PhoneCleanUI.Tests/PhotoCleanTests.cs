/*
 * Tests build small photo databases on a TestDevice and check what the photo clean reads from them
 * or writes back. Two tests fill a Photos.sqlite at the device's top level and expect
 * CameraRollManage to list the photos of one album with their original file sizes, under two
 * device versions whose join tables are numbered differently. The third builds the library
 * database under Media/PhotoData, checks one photo through PhotoLibraryManage and reads the sync
 * plist left afterwards to see which assets remain.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using PhoneCleanUI.Utilities.PhotosCameraRoll;
using PhoneCleanUI.Utilities.PhotosLibrary;
using ToolsHelper.Plist;
using Xunit;

namespace PhoneCleanUI.Tests
{
    /// <summary>
    /// The photo clean's list: the camera-roll album's photos read from the device's photo database
    /// (iOS 7 layout), with their file size; the photo library's checked photos left out of the sync.
    /// </summary>
    public class PhotoCleanTests
    {
        [Fact]
        public void CameraRollListsThePhotosOfTheCameraRollAlbumOnly()
        {
            // Version 7.1 is paired here with the Z_11ASSETS join table; the 9.3 test below uses
            // Z_16ASSETS instead, so the reader is expected to pick table names by the device's
            // version.
            using (TestDevice device = new TestDevice("7.1", new string[0]))
            {
                string db = device.Local("Photos.sqlite");
                // The connection is disposed at the end of this block, so the database is closed
                // before CameraRollManage opens the same file.
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + db))
                {
                    connection.Open();
                    // Album 5 links assets 1 and 2, while asset 9 is linked only to album 3 and
                    // must not appear; each size comes from ZADDITIONALASSETATTRIBUTES matched on
                    // ZASSET.
                    using (SQLiteCommand command = new SQLiteCommand(
                        "create table ZGENERICALBUM (Z_PK integer, ZKIND integer);"
                        + "create table Z_11ASSETS (Z_11ALBUMS integer, Z_17ASSETS integer);"
                        + "create table ZGENERICASSET (Z_PK integer, ZFILENAME text, ZDIRECTORY text, ZDATECREATED real);"
                        + "create table ZADDITIONALASSETATTRIBUTES (ZASSET integer, ZORIGINALFILESIZE integer);"
                        + "insert into ZGENERICALBUM values (3, 2), (5, 1000);"
                        + "insert into Z_11ASSETS values (5, 1), (5, 2), (3, 9);"
                        + "insert into ZGENERICASSET values (1, 'IMG_0001.JPG', 'DCIM/100APPLE', 400000000), (2, 'IMG_0002.JPG', 'DCIM/100APPLE', 400000100), (9, 'IMG_0009.JPG', 'DCIM/100APPLE', 400000200);"
                        + "insert into ZADDITIONALASSETATTRIBUTES values (1, 1000), (2, 2000), (9, 9000);", connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }

                var photos = new CameraRollManage(device.Pod, db).QueryCameraRollData();

                // Sorted by PhotoKey so the check does not depend on query order; each entry pairs
                // the file name with its attribute size, for example IMG_0002.JPG with 2000.
                Assert.Equal(new[] { "IMG_0001.JPG:1000", "IMG_0002.JPG:2000" },
                    photos.OrderBy(p => p.PhotoKey).Select(p => p.PhotoName + ":" + p.PhotoSize));
                // The database file is removed inside the using block, before the TestDevice is
                // disposed.
                File.Delete(db);
            }
        }

        [Fact]
        public void CameraRollOfANewerVersionIsReadWithTheLatestKnownTables()
        {
            // Version 9.3 comes with Z_16ASSETS and Z_23ASSETS and two extra asset columns,
            // ZTRASHEDSTATE and ZAVALANCHEPICKTYPE, both 0 for the one photo.
            using (TestDevice device = new TestDevice("9.3", new string[0]))
            {
                string db = device.Local("Photos.sqlite");
                QuickCleanTests.Execute(db, "create table ZGENERICALBUM (Z_PK integer, ZKIND integer);"
                    + "create table Z_16ASSETS (Z_16ALBUMS integer, Z_23ASSETS integer);"
                    + "create table ZGENERICASSET (Z_PK integer, ZFILENAME text, ZDIRECTORY text, ZDATECREATED real, ZTRASHEDSTATE integer, ZAVALANCHEPICKTYPE integer);"
                    + "create table ZADDITIONALASSETATTRIBUTES (ZASSET integer, ZORIGINALFILESIZE integer);"
                    + "insert into ZGENERICALBUM values (5, 1000);"
                    + "insert into Z_16ASSETS values (5, 1);"
                    + "insert into ZGENERICASSET values (1, 'IMG_0001.JPG', 'DCIM/100APPLE', 400000000, 0, 0);"
                    + "insert into ZADDITIONALASSETATTRIBUTES values (1, 1000);");

                var photos = new CameraRollManage(device.Pod, db).QueryCameraRollData();

                // The single linked photo with size 1000 is the whole expected list, so reading
                // this layout must neither fail nor drop the row.
                Assert.Equal(new[] { "IMG_0001.JPG:1000" }, photos.Select(p => p.PhotoName + ":" + p.PhotoSize));
            }
        }

        [Fact]
        public void TheCheckedPhotoIsLeftOutOfThePhotoListSyncedToTheDevice()
        {
            using (TestDevice device = new TestDevice("7.1", new string[0]))
            {
                // Unlike the camera-roll tests, the database lies under Media/PhotoData, and
                // PhotoLibraryManage is given only the device.
                string db = device.Local("Media/PhotoData/Photos.sqlite");
                // The subfolder must exist before SQLite can create the file in it.
                Directory.CreateDirectory(Path.GetDirectoryName(db));
                // Three photos with 16-byte ZUUID blobs and matching attribute rows; album 5 links
                // only asset 2, and Z_PRIMARYKEY is left empty.
                QuickCleanTests.Execute(db, "create table ZGENERICALBUM (Z_PK integer, Z_ENT integer, ZKIND integer, ZTITLE text, ZUUID blob);"
                    + "create table Z_PRIMARYKEY (Z_ENT integer, Z_NAME text);"
                    + "create table Z_METADATA (Z_UUID text);"
                    + "create table Z_11ASSETS (Z_11ALBUMS integer, Z_17ASSETS integer);"
                    + "create table ZGENERICASSET (Z_PK integer, ZSAVEDASSETTYPE integer, ZDATECREATED real, ZMODIFICATIONDATE real, ZDIRECTORY text, ZFILENAME text, ZADDITIONALATTRIBUTES integer, ZUUID blob, ZTHUMBNAILINDEX integer);"
                    + "create table ZADDITIONALASSETATTRIBUTES (Z_PK integer, ZORIGINALORIENTATION integer, ZORIGINALFILESIZE integer, ZORIGINALHEIGHT integer, ZORIGINALWIDTH integer);"
                    + "insert into ZGENERICALBUM values (5, 2, 1550, 'Trips', zeroblob(16));"
                    + "insert into Z_METADATA values ('library');"
                    + "insert into Z_11ASSETS values (5, 2);"
                    + "insert into ZGENERICASSET values (1, 0, 400000000, 400000000, 'DCIM/100APPLE', 'IMG_0001.JPG', 1, x'01000000000000000000000000000000', 0),"
                    + " (2, 0, 400000100, 400000100, 'DCIM/100APPLE', 'IMG_0002.JPG', 2, x'02000000000000000000000000000000', 1),"
                    + " (3, 0, 400000200, 400000200, 'DCIM/100APPLE', 'IMG_0003.JPG', 3, x'03000000000000000000000000000000', 2);"
                    + "insert into ZADDITIONALASSETATTRIBUTES values (1, 1, 1000, 480, 640), (2, 1, 2000, 480, 640), (3, 1, 3000, 480, 640);");

                PhotoLibraryManage manage = new PhotoLibraryManage(device.Pod);
                manage.ReadPhotoLibraryItems();
                // Z_key matches the asset's Z_PK, so this checks photo 1 alone.
                manage.PhotoList.Single(p => p.Z_key == 1).IsChecked = true;
                // The result is checked through the sync plist that this call leaves under
                // Media/PhotoData/Sync.
                manage.DeletePhotoItems();

                var plist = (Dictionary<string, object>)PListReadWrite.readPlist(device.Local("Media/PhotoData/Sync/PhotoLibrary.plist"));
                // Only the Asset entries of updates are compared, lower-cased and sorted; the
                // expected UUIDs are those of assets 2 and 3, so the checked photo 1 is absent.
                Assert.Equal(new[] { "00000002-0000-0000-0000-000000000000", "00000003-0000-0000-0000-000000000000" },
                    ((List<object>)plist["updates"]).Cast<Dictionary<string, object>>().Where(u => (string)u["itemType"] == "Asset")
                        .Select(u => ((string)u["uuid"]).ToLower()).OrderBy(u => u));
            }
        }
    }
}
