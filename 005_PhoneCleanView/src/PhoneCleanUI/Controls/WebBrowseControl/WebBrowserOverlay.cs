using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhoneCleanUI.Controls.WebBrowseControl
{
    /// <summary>
    /// A borderless window holding a web browser over a placeholder element of another window
    /// (a web browser can't be drawn inside a transparent window); it follows the placeholder when
    /// its window moves or resizes.
    /// </summary>
    public class WebBrowserOverlay : System.Windows.Window
    {
        private readonly FrameworkElement _placementTarget;
        private readonly System.Windows.Window _owner;
        private readonly double _offsetLeft;
        private readonly double _offsetTop;

        public WebBrowser WebBrowser { get; private set; }

        public WebBrowserOverlay(FrameworkElement placementTarget, double offsetLeft, double offsetTop)
        {
            _placementTarget = placementTarget;
            _offsetLeft = offsetLeft;
            _offsetTop = offsetTop;
            _owner = System.Windows.Window.GetWindow(placementTarget);

            WindowStyle = WindowStyle.None;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
            Background = Brushes.White;
            WebBrowser = new WebBrowser();
            Content = WebBrowser;

            if (_owner != null)
            {
                Owner = _owner;
                _owner.LocationChanged += Owner_LocationChanged;
                _owner.SizeChanged += Owner_SizeChanged;
            }
            _placementTarget.SizeChanged += Owner_SizeChanged;
            OnSizeLocationChanged();
        }

        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            OnSizeLocationChanged();
        }

        private void Owner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnSizeLocationChanged();
        }

        /// <summary>
        /// Puts the overlay over the placeholder again.
        /// </summary>
        public void OnSizeLocationChanged()
        {
            if (_owner == null || !_placementTarget.IsVisible)
            {
                return;
            }
            Point location = _placementTarget.TranslatePoint(new Point(_offsetLeft, _offsetTop), _owner);
            Left = _owner.Left + location.X;
            Top = _owner.Top + location.Y;
            Width = Math.Max(0, _placementTarget.ActualWidth);
            Height = Math.Max(0, _placementTarget.ActualHeight);
        }

        /// <summary>
        /// Stops following the placeholder's window, before the overlay is closed.
        /// </summary>
        public void CleanLocationChanged()
        {
            if (_owner != null)
            {
                _owner.LocationChanged -= Owner_LocationChanged;
                _owner.SizeChanged -= Owner_SizeChanged;
            }
            _placementTarget.SizeChanged -= Owner_SizeChanged;
        }
    }
}
