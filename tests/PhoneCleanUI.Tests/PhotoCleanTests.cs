using System.Data.SQLite;
using System.IO;
using System.Linq;
using PhoneCleanUI.Utilities.PhotosCameraRoll;
using Xunit;

namespace PhoneCleanUI.Tests
{
    /// <summary>
    /// The photo clean's list: the camera-roll album's photos read from the device's photo database
    /// (iOS 7 layout), with their file size.
    /// </summary>
    public class PhotoCleanTests
    {
        [Fact]
        public void CameraRollListsThePhotosOfTheCameraRollAlbumOnly()
        {
            // Version "7.1" selects the iOS 7 photo database layout. No apps are installed.
            using (TestDevice device = new TestDevice("7.1", new string[0]))
            {
                string db = device.Local("Photos.sqlite");
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + db))
                {
                    connection.Open();
                    // Album 5 (kind 1000) holds assets 1 and 2, and album 3 (kind 2) holds asset
                    // 9. Only album 5's photos are expected, with sizes taken from
                    // ZORIGINALFILESIZE.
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

                // Ordered by PhotoKey because the query's row order is not asserted.
                Assert.Equal(new[] { "IMG_0001.JPG:1000", "IMG_0002.JPG:2000" },
                    photos.OrderBy(p => p.PhotoKey).Select(p => p.PhotoName + ":" + p.PhotoSize));
                File.Delete(db);
            }
        }
    }
}
