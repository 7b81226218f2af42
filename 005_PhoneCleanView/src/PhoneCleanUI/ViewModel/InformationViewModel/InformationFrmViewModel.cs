/*
 * View model for an information window that sizes itself around a web page control. LoadControl
 * sets the window size to a fixed 500 by 300 page plus a 10-unit margin on each side. Until
 * LoadControl runs, both sizes stay at 300. Only WebPageView raises a property-change
 * notification; the size setters just store their value.
 */
using PhoneCleanUI.View.Information;
using System.Windows;

namespace PhoneCleanUI.ViewModel.InformationViewModel
{
    public class InformationFrmViewModel:ViewModelBase
    {
        private double _winHeigth = 300;
        private double _winWidth = 300;

        private WebPageControl _webPageView;
        public WebPageControl WebPageView
        {
            get { return _webPageView; }
            set
            {
                _webPageView = value;
                base.OnPropertyChanged(() => WebPageView);
            }
        }


        public double WinHeigth
        {
            get { return _winHeigth; }
            set { _winHeigth = value; }
        }

        public double WinWidth
        {
            get { return _winWidth; }
            set { _winWidth = value; }
        }      


        public InformationFrmViewModel()
        {

            
        }


        public void DownLoadInfomerContent()
        {
          
        
        }

        public void LoadControl()
        {
            LoadWebPageControl();
        }

        private void LoadInformationControl()
        {
        }

        private void LoadWebPageControl()
        {
            // Each side adds 10, so the width is 500 + 10 + 10 = 520 and the height is 300 + 10 +
            // 10 = 320.
            double Width = 500;
            double Height = 300;
            Thickness thickness = new Thickness(10);
             
            double topValue = thickness.Top;
            double leftValue = thickness.Left;
            double rightValue = thickness.Right;
            double bottomValue = thickness.Bottom;

            double windowWidth = Width + leftValue + rightValue;

            double windowHeight = Height + topValue + bottomValue;

            WinWidth = windowWidth;

            WinHeigth = windowHeight;
        }

    }
}
