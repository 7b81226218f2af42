using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PhoneCleanUI.ViewModel.ViewControlViewModel;

namespace PhoneCleanUI.Animation
{
    /// <summary>
    /// Moves the search image of the panel scan page round a circle while its scan or clean runs
    /// (a wide orbit for the scan, a small one for the clean); it stops when the scan shows its
    /// result or the image is no longer shown.
    /// </summary>
    public class CircularAnimation
    {
        private static CircularAnimation _instence;
        private Image _image;
        private readonly List<Thickness> _orbitList = new List<Thickness>();
        private DispatcherTimer _timer;
        private int _index;

        public ScanProgressViewModel Scanprogressvm { get; set; }

        public static CircularAnimation CreateInstence(Image image)
        {
            if (_instence == null)
            {
                _instence = new CircularAnimation();
            }
            _instence._image = image;
            return _instence;
        }

        public void CreateCircularOrbitList(AnimationType animationType)
        {
            double radius = animationType == AnimationType.Scan ? 20 : 8;
            _orbitList.Clear();
            for (int i = 0; i < 36; i++)
            {
                double angle = i * Math.PI / 18;
                _orbitList.Add(new Thickness(radius * Math.Cos(angle), radius * Math.Sin(angle), 0, 0));
            }
        }

        public void StartAnimation()
        {
            if (_timer == null)
            {
                _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
                _timer.Tick += Timer_Tick;
            }
            _index = 0;
            _timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            bool scanDone = Scanprogressvm != null && Scanprogressvm.ItemPanel == Visibility.Visible;
            if (_image == null || !_image.IsVisible || _orbitList.Count == 0 || scanDone)
            {
                _timer.Stop();
                return;
            }
            _image.Margin = _orbitList[_index];
            _index = (_index + 1) % _orbitList.Count;
        }
    }
}
