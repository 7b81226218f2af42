/*
 * Holds the web addresses the app links to, each preset in a field and exposed as a property;
 * every one but the mail address can be replaced at run time.
 */
namespace PhoneClean.Model
{
    public class UrlEntity
    {
        /// <summary>
        /// Each default below applies to every new instance until a setter overwrites it.
        /// </summary>
        private string _iTunesDownLoadUrl = "http://www.apple.com/itunes/download/";
        private string _faceBookPage = "http://www.facebook.com/ExampleVendor";
        private string _phoneCleanPage = "http://www.vendor.example/phoneclean/";
        private string _homePage = "http://www.vendor.example/";
        private string _email = "mailto:support@vendor.example";
        private string _guideUrl = "   http://www.vendor.example/phoneclean/guide.htm";
        
        public string ITunesDownLoadUrl
        {
            get { return _iTunesDownLoadUrl; }
            set { _iTunesDownLoadUrl = value; }
        }

       

        public string FaceBookPage
        {
            get { return _faceBookPage; }
            set { _faceBookPage = value; }
        }

        public string PhoneCleanPage
        {
            get { return _phoneCleanPage; }
            set { _phoneCleanPage = value; }
        }

        public string HomePage
        {
            get { return _homePage; }
            set { _homePage = value; }
        }

        /// <summary>
        /// Getter only, so unlike the other links the mailto address can be read but not replaced.
        /// </summary>
        public string Email
        {
            get { return _email; }
        }

        public string GuideUrl
        {
            get { return _guideUrl; }
            set { _guideUrl = value; }
        }
   
    }
}
