/*
 * Test window with one action on the IPod passed to its constructor and one on built-in data.
 * button1_Click loads the photo library through PhotoLibraryManage, marks the first photo,
 * subscribes to the manager's finish and failure events and asks it to delete; the two handlers
 * only show a message box. btnCreatePID_Click holds three parallel sets of product IDs, each kept
 * both as an array and as an ID-to-name dictionary. It checks position by position that each pair
 * agrees, writes the matching rows to a text file and reports success or a mismatch. TestModel is
 * a plain holder of name, age, sex and icon values.
 */
using CalrivioPodLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// Window2.xaml 的交互逻辑
    /// </summary>
    public partial class Window2 : System.Windows.Window
    {
        /// <summary>
        /// Set only by the IPod constructor; with the parameterless constructor it stays null, and
        /// that null is what button1_Click hands to PhotoLibraryManage.
        /// </summary>
        private IPod _ipod;
        private List<TestModel> TestList = new List<TestModel>();
        public Window2()
        {
            InitializeComponent();
        }

        public Window2(IPod ipod)
        {
            _ipod = ipod;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // A new manager is made on each click, so the handlers subscribed below belong to that
            // click only; PhotoList is read only after ReadPhotoLibraryItems has been called.
            Utilities.PhotosLibrary.PhotoLibraryManage pm = new Utilities.PhotosLibrary.PhotoLibraryManage(_ipod);
            pm.ReadPhotoLibraryItems();
            List<Utilities.PhotosLibrary.PhotoModel> the_plist = pm.PhotoList;
            // A null or empty list ends the click silently: no delete is requested and no message
            // appears.
            if (the_plist != null && the_plist.Count > 0)
            {
                var first_p = the_plist.First();
                // Only the first photo in list order is marked checked before the delete is
                // requested.
                first_p.IsChecked = true;
                // Both handlers are attached before DeletePhotoItems, so a finish or failure
                // raised during that call is not missed.
                pm.SyncFinishedEvent += new Utilities.PhotosLibrary.PhotoLibraryManage.SyncFinishedHandler(PhotoManage_SyncFinishedEvent);
                pm.FailedMsgEvent += new Utilities.PhotosLibrary.PhotoLibraryManage.FailedMsgHandler(PhotoManage_FailedMsgEvent);
                pm.DeletePhotoItems();
            }
        }

        private void PhotoManage_SyncFinishedEvent()
        {
            MessageBox.Show("Delete Photo Complete!");
        }

        private void PhotoManage_FailedMsgEvent()
        {
            MessageBox.Show("Delete Photo Failed!");
        }

        /// <summary>
        /// Builds a report by walking each dictionary in enumeration order and comparing its entry
        /// n with element n of the matching array, which relies on the dictionary yielding entries
        /// in the order they were added.
        /// </summary>
        private void btnCreatePID_Click(object sender, RoutedEventArgs e)
        {
            // Each array's order must equal the order of the Add calls for the same set below;
            // this one has 21 entries and the other two have 19, matching their dictionaries.
            string[] avangate_pids = new string[] { "4603035", "4556969", "4603036", "4582427", "4573023", "4582428", "4607011", "4607012", "4607013", "4607014", "4607015", "4607016", "4607005", "4607006", "4607007", "4607008", "4607009", "4607010", "4556968", "4594684", "4556967" };
            string[] mycommerce_pids = new string[] { "39968-1", "39968-2", "39968-3", "39968-4", "39968-5", "39968-6", "39968-7", "39968-8", "39968-9", "39968-10", "39968-11", "39968-12", "39968-13", "39968-14", "39968-15", "39968-16", "39968-17", "39968-18", "39968-19" }; 
            string[] shareit_pids = new string[] { "300614071", "300614070", "300614074", "300614072", "300614092", "300614094", "300614095", "300614096", "300614097", "300614098", "300614090", "300614091", "300614088", "300614089", "300614077", "300614086", "300614065", "300614075", "300590816" };

            // A duplicate key here would throw from Add before the report file is touched.
            Dictionary<string, string> mycommerce_products=new Dictionary<string,string>();
            mycommerce_products.Add("39968-1", "PodTrans Pro");
            mycommerce_products.Add("39968-2", "PhoneTrans Pro");
            mycommerce_products.Add("39968-3", "AnyTrans for Windows");
            mycommerce_products.Add("39968-4", "AnyTrans for Mac");
            mycommerce_products.Add("39968-5", "PhoneClean Pro for Windows - (personal license - 1 year subscription)");
            mycommerce_products.Add("39968-6", "PhoneClean Pro for Windows - (personal license - lifetime)");
            mycommerce_products.Add("39968-7", "PhoneClean Pro for Windows - (family license - 1 year subscription)");
            mycommerce_products.Add("39968-8", "PhoneClean Pro for Windows - (family license - lifetime)");
            mycommerce_products.Add("39968-9", "PhoneClean Pro for Windows - (business license - 1 year subscription)");
            mycommerce_products.Add("39968-10", "PhoneClean Pro for Windows - (business license - lifetime)");
            mycommerce_products.Add("39968-11", "PhoneClean Pro for Mac - (personal license - 1 year subscription)");
            mycommerce_products.Add("39968-12", "PhoneClean Pro for Mac - (personal license - lifetime)");
            mycommerce_products.Add("39968-13", "PhoneClean Pro for Mac - (family license - 1 year subscription)");
            mycommerce_products.Add("39968-14", "PhoneClean Pro for Mac - (family license - lifetime) ");
            mycommerce_products.Add("39968-15", "PhoneClean Pro for Mac - (business license - 1 year subscription)");
            mycommerce_products.Add("39968-16", "PhoneClean Pro for Mac - (business license - lifetime)");
            mycommerce_products.Add("39968-17", "AppTrans for Windows");
            mycommerce_products.Add("39968-18", "AppTrans for Mac");
            mycommerce_products.Add("39968-19", "PhotoTrans for Windows");
            Dictionary<string, string> avangate_products = new Dictionary<string, string>();
            avangate_products.Add("4603035", "AnyTrans for Mac");
            avangate_products.Add("4556969", "AnyTrans for Windows");
            avangate_products.Add("4603036", "AnyTrans Pack");
            avangate_products.Add("4582427", "AppTrans for Mac");
            avangate_products.Add("4573023", "AppTrans for Windows");
            avangate_products.Add("4582428", "AppTrans Pack");
            avangate_products.Add("4607011", "PhoneClean Pro for Mac (personal license - 1 year subscription)");
            avangate_products.Add("4607012", "PhoneClean Pro for Mac (family license - 1 year subscription)");
            avangate_products.Add("4607013", "PhoneClean Pro for Mac (business license - 1 year subscription)");
            avangate_products.Add("4607014", "PhoneClean Pro for Mac (personal license - lifetime)");
            avangate_products.Add("4607015", "PhoneClean Pro for Mac (family license - lifetime)");
            avangate_products.Add("4607016", "PhoneClean Pro for Mac (business license - lifetime)");
            avangate_products.Add("4607005", "PhoneClean Pro for Windows (personal license - 1 year subscription)");
            avangate_products.Add("4607006", "PhoneClean Pro for Windows (family license - 1 year subscription)");
            avangate_products.Add("4607007", "PhoneClean Pro for Windows (business license - 1 year subscription)");
            avangate_products.Add("4607008", "PhoneClean Pro for Windows (personal license - lifetime)");
            avangate_products.Add("4607009", "PhoneClean Pro for Windows (family license - lifetime)");
            avangate_products.Add("4607010", "PhoneClean Pro for Windows (business license - lifetime)");
            avangate_products.Add("4556968", "PhoneTrans Pro");
            avangate_products.Add("4594684", "PhotoTrans");
            avangate_products.Add("4556967", "PodTrans Pro");

            Dictionary<string, string> shareit_products = new Dictionary<string, string>();
            shareit_products.Add("300614071", "AnyTrans for Mac");
            shareit_products.Add("300614070", "AnyTrans for Windows");
            shareit_products.Add("300614074", "AppTrans for Mac");
            shareit_products.Add("300614072", "AppTrans for Windows");
            shareit_products.Add("300614092", "PhoneClean Pro for Mac - (business license - 1 year subscription)");
            shareit_products.Add("300614094", "PhoneClean Pro for Mac - (business license - lifetime)");
            shareit_products.Add("300614095", "PhoneClean Pro for Mac - (family license - 1 year subscription)");
            shareit_products.Add("300614096", "PhoneClean Pro for Mac - (family license - lifetime)");
            shareit_products.Add("300614097", "PhoneClean Pro for Mac - (personal license - 1 year subscription)");
            shareit_products.Add("300614098", "PhoneClean Pro for Mac - (personal license - lifetime)");
            shareit_products.Add("300614090", "PhoneClean Pro for Windows - (business license - 1 year subscription)");
            shareit_products.Add("300614091", "PhoneClean Pro for Windows - (business license - lifetime)");
            shareit_products.Add("300614088", "PhoneClean Pro for Windows - (family license - 1 year subscription)");
            shareit_products.Add("300614089", "PhoneClean Pro for Windows - (family license - lifetime)");
            shareit_products.Add("300614077", "PhoneClean Pro for Windows - (personal license - 1 year subscription)");
            shareit_products.Add("300614086", "PhoneClean Pro for Windows - (personal license - lifetime)");
            shareit_products.Add("300614065", "PhoneTrans Pro");
            shareit_products.Add("300614075", "PhotoTrans for Windows");
            shareit_products.Add("300590816", "PodTrans Pro");
            var filePath = "C:\\Users\\sample user\\Desktop\\PID-Info.txt";
            // Any earlier report is deleted first because FileMode.CreateNew throws when the file
            // already exists.
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
            System.IO.FileStream fs=new System.IO.FileStream(filePath,System.IO.FileMode.CreateNew,System.IO.FileAccess.ReadWrite);
            System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
            // i is the position shared by the array and the dictionary walk; failCount totals
            // mismatches from all three sections, so one bad entry anywhere turns the final
            // message into an error.
            int i = 0;
            int failCount = 0;
            //MyCommerce
            sw.WriteLine("MyCommerce PID Info  - Product Count:"+mycommerce_products.Count);
            sw.WriteLine("---------------------------------------------------------------------------");
            // Rows are 1-based: position i is printed as i + 1, so the first matching pair prints
            // Index: 1 and PID: 39968-1.
            var format = "Index: {0}          PID: {1}          ProductName: {2}";
            foreach (var key in mycommerce_products)
            {
                string matchPID = "";
                try
                {
                    // When the dictionary has more entries than the array, this read goes past the
                    // end and throws, counting one failure and stopping the section; when the
                    // array is longer, its extra entries are never compared.
                    matchPID = mycommerce_pids[i];
                }
                catch (Exception ex)
                {
                    failCount+=1;
                    break;
                }
                // A mismatch is counted but not written, and i still advances, so the printed
                // indexes skip that position.
                if (matchPID == key.Key)
                {
                    sw.WriteLine(string.Format(format, i + 1,matchPID,key.Value));
                }
                else
                {
                    //不匹配
                    failCount+=1;
                }
                i++;
            }

            //Avangate
            sw.WriteLine("\r\n");
            // The preceding write of \r\n plus the line terminator leaves two blank lines between
            // sections; the header shows the dictionary's count, not how many rows matched.
            sw.WriteLine("Avangate PID Info - Product Count:" + avangate_products.Count);
            sw.WriteLine("---------------------------------------------------------------------------");
            // Position restarts at zero for each section while failCount keeps accumulating.
            i = 0;
            foreach (var key in avangate_products)
            {
                string matchPID = "";
                try
                {
                    // Same positional check as the first section: an array that is too short ends
                    // the section with one failure.
                    matchPID = avangate_pids[i];
                }
                catch (Exception ex)
                {
                    failCount+=1;
                    break;
                }
                if (matchPID == key.Key)
                {
                    sw.WriteLine(string.Format(format, i + 1, matchPID, key.Value));
                }
                else
                {
                    //不匹配
                    failCount+=1;
                }
                i++;
            }

            //ShareIT
            sw.WriteLine("\r\n");
            sw.WriteLine("ShareIT PID Info - Product Count:" + shareit_products.Count);
            sw.WriteLine("---------------------------------------------------------------------------");
            // Reset again so the third section compares from its first array element.
            i = 0;
            foreach (var key in shareit_products)
            {
                string matchPID = "";
                try
                {
                    matchPID = shareit_pids[i];
                }
                catch (Exception ex)
                {
                    failCount+=1;
                    break;
                }
                if (matchPID == key.Key)
                {
                    sw.WriteLine(string.Format(format, i + 1, matchPID, key.Value));
                }
                else
                {
                    //不匹配
                    failCount+=1;
                }
                i++;
            }
            // Closing the writer flushes its buffered text into the file; rows still held in the
            // buffer would otherwise not reach the report.
            sw.Close();
            fs.Close();
            // When all three sections match entry for entry (19, 21 and 19 rows), failCount stays
            // 0 and success is shown; the file is written in either case, holding only the matched
            // rows.
            if (failCount > 0)
            {
                MessageBox.Show("Create Error! Array Data Not Match.");
            }
            else
            {
                MessageBox.Show("Create Success!");
            }
        }
    }

    /// <summary>
    /// Plain holder with no change notification; the string properties start as empty strings,
    /// TestAge at 0 and UserIcon at null.
    /// </summary>
    public class TestModel
    {
        private string _testName = "";
        public string TestName
        {
            get
            {
                return _testName;
            }
            set { _testName = value; }
        }

        private int _testAge;
        public int TestAge
        {
            get
            {
                return _testAge;
            }
            set { _testAge = value; }
        }

        private string _testSex = "";
        public string TestSex {
            get
            {
                return _testSex;
            }
            set { _testSex = value; }
        }

        private BitmapSource _userIcon;
        public BitmapSource UserIcon
        {
            get { return _userIcon; }
            set { _userIcon = value; }
        }
    }
}
