/*
 * Backs a guide window that shows one of four pages, each a user control with a localized title
 * and description. ChangeCleanTypeControl picks the page by number, creates its control on first
 * use and reuses it later, then publishes it through CleanTypeControl for the window to display.
 * The fourth page's control can ask for the window to close. This class handles that request by
 * stopping the window's timer and then closing the window.
 */
using System.Windows.Controls;
using PhoneCleanView.Properties;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control.FreeGuid;
using PhoneCleanView.View.Windows;

namespace PhoneCleanView.ViewModel.Windows
{
    public class FreeGuidViewModel : ViewModelBase
    {
        /// <summary>
        /// The owning window must assign this; while it is null, a close request from the fourth
        /// page is ignored.
        /// </summary>
        public FreeGuideWindow freeGuideInstance;

        #region properties

        private string _cleanTypeText;

        public string CleanTypeText
        {
            get { return _cleanTypeText; }
            set { _cleanTypeText = value; OnPropertyChanged("CleanTypeText"); }
        }

        private string _cleanTypeDescription;

        public string CleanTypeDescription
        {
            get { return _cleanTypeDescription; }
            set { _cleanTypeDescription = value; OnPropertyChanged("CleanTypeDescription"); }
        }

        private UserControl _cleanTypeControl;

        public UserControl CleanTypeControl
        {
            get { return _cleanTypeControl; }
            set { _cleanTypeControl = value; OnPropertyChanged("CleanTypeControl"); }
        }

        private SilentCleanGuideControl _silentCleanGuide;

        public SilentCleanGuideControl SilentCleanGuide
        {
            get { return _silentCleanGuide; }
            set { _silentCleanGuide = value; OnPropertyChanged("SilentCleanGuide"); }
        }

        private SafeDeletionGuideControl _safeDeletionGuide;

        public SafeDeletionGuideControl SafeDeletionGuide
        {
            get { return _safeDeletionGuide; }
            set { _safeDeletionGuide = value; OnPropertyChanged("SafeDeletionGuide"); }
        }

        private FasterCleanUpControl _fasterCleanControl;

        public FasterCleanUpControl FasterCleanControl
        {
            get { return _fasterCleanControl; }
            set { _fasterCleanControl = value; OnPropertyChanged("FasterCleanControl"); }
        }

        private KnowMoreControl _goBuyControl;

        public KnowMoreControl GoBuyControl
        {
            get { return _goBuyControl; }
            set { _goBuyControl = value; OnPropertyChanged("GoBuyControl"); }
        }

        private int _pageIndex;

        /// <summary>
        /// Only records the last requested page; it raises no change notification.
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }
        #endregion

        /// <summary>
        /// Pages 1 to 4 each set the title, description and control. Any other number, such as 0 or
        /// 5, shows the silent-clean control but keeps the previous title and description.
        /// </summary>
        public void ChangeCleanTypeControl(int pageNum)
        {
            PageIndex = pageNum;
            if (pageNum == 1)
            {
                // Controls are created lazily and kept in their own properties, so returning to a
                // page shows the same instance along with its state.
                if (FasterCleanControl == null)
                {
                    FasterCleanControl = new FasterCleanUpControl();
                }
                // Texts are looked up by key through LangResManager, so they follow the currently
                // loaded language.
                CleanTypeText = LangResManager.GetResourceValue("freeGuide_fastercleanup");
                CleanTypeDescription = LangResManager.GetResourceValue("freeGuide_fastercleanupdescription");
                CleanTypeControl = FasterCleanControl;
            }
            else if (pageNum == 2)
            {
                if (SilentCleanGuide == null)
                {
                    SilentCleanGuide = new SilentCleanGuideControl();
                }
                CleanTypeText = LangResManager.GetResourceValue("freeGuide_silentclean");
                CleanTypeDescription = LangResManager.GetResourceValue("freeGuide_silentcleandescription");
                CleanTypeControl = SilentCleanGuide;
            }
            else if (pageNum == 3)
            {
                if (SafeDeletionGuide == null)
                {
                    SafeDeletionGuide = new SafeDeletionGuideControl();
                }
                CleanTypeText = LangResManager.GetResourceValue("freeGuide_safedeletion");
                CleanTypeDescription = LangResManager.GetResourceValue("freeGuide_safedeletiondescription");
                CleanTypeControl = SafeDeletionGuide;
            }
            else if (pageNum == 4)
            {
                if (GoBuyControl == null)
                {
                    GoBuyControl = new KnowMoreControl();
                }
                // This subscription lets the know-more control ask the view model to close the
                // guide window.
                this.GoBuyControl.CloseWindowEvent += new KnowMoreControl.CloseWindowHandle(GoBuyControl_CloseWindowEvent);

                CleanTypeText = LangResManager.GetResourceValue("freeGuide_knowmore");
                CleanTypeDescription = LangResManager.GetResourceValue("freeGuide_knowmoredescription");
                CleanTypeControl = GoBuyControl;
            }
            else
            {
                if (SilentCleanGuide == null)
                {
                    SilentCleanGuide = new SilentCleanGuideControl();
                }
                CleanTypeControl = SilentCleanGuide;
            }
        }

        private void GoBuyControl_CloseWindowEvent(bool isCloseWindow)
        {
            // A false argument is ignored; only true closes the window.
            if (isCloseWindow)
            {
                if (this.freeGuideInstance != null)
                {
                    // The window's timer is stopped and cleared before Close, so it is not left
                    // running on a closed window.
                    if (freeGuideInstance.dispatcherTimer != null)
                    {
                        freeGuideInstance.dispatcherTimer.Stop();
                        freeGuideInstance.dispatcherTimer = null;
                    }
                    this.freeGuideInstance.Close();
                }
            }
        }
    }
}
