/*
 * Window whose code-behind holds a rotate-and-fade helper for Border elements, a button handler
 * that reads one string from a local file, and a helper that turns a number into a hex digit
 * character. LoadingControl builds a fresh Storyboard on each call but reuses the single
 * rotateAnimation field. That object therefore carries the From, To and Duration of the latest
 * call.
 */
using PhoneCleanView.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.IO;

namespace PhoneCleanView.View.Windows
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
         
        
        }

        Storyboard rotateStoryboard;
        DoubleAnimation rotateAnimation = new DoubleAnimation();

        /// <summary>
        /// A list of Border elements, initially empty.
        /// </summary>
        List<Border> animationElement = new List<Border>();

        /// <summary>
        /// Rotates rotateBorder from formValue to toValue degrees over time seconds, around its
        /// centre. A collapsed border is made visible first. If isOpacity is true, the border fades
        /// from 1 to 0. Otherwise, a border that is partly transparent fades from 0 to 1. A fully
        /// opaque border gets no fade.
        /// </summary>
        void LoadingControl(Border rotateBorder,double formValue,double toValue,double time,bool isOpacity)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (rotateBorder.Visibility == System.Windows.Visibility.Collapsed)
                {
                    rotateBorder.Visibility = System.Windows.Visibility.Visible;
                }

                rotateStoryboard = new Storyboard();

                rotateAnimation.From = formValue;
                rotateAnimation.To = toValue;
                rotateAnimation.Duration = TimeSpan.FromSeconds(time);

                // The origin (0.5, 0.5) pivots the rotation about the middle of the border rather
                // than its top-left corner.
                rotateBorder.RenderTransformOrigin = new Point(0.5, 0.5);

                Storyboard.SetTarget(rotateAnimation, rotateBorder);
                // The border's RenderTransform must expose an Angle property for this path to
                // resolve.
                Storyboard.SetTargetProperty(rotateAnimation, new PropertyPath("RenderTransform.Angle"));

                rotateStoryboard.Children.Add(rotateAnimation);

                if (isOpacity)
                {
                    DoubleAnimation animation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(time))); 
                    Storyboard.SetTarget(animation, rotateBorder);
                    Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
                    rotateStoryboard.Children.Add(animation);
                }
                else if (rotateBorder.Opacity < 1)
                {
                    DoubleAnimation animation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(time))); 
                    Storyboard.SetTarget(animation, rotateBorder);
                    Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
                    rotateStoryboard.Children.Add(animation);
                }

                rotateBorder.BeginStoryboard(rotateStoryboard);
            }

            );

        }


      

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            
        }
        void StartRotateAnimation(int animationCount)
        {
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed text file for read and write, reads one length-prefixed string with
            // BinaryReader, and discards it. A missing file makes the FileStream constructor
            // throw.
            FileStream f = new FileStream("C:\\Users\\exampleuser\\Desktop\\Note\\1.txt", FileMode.Open, FileAccess.ReadWrite);

            BinaryReader b = new BinaryReader(f);

            b.ReadString();
           
            b.Close();
            f.Dispose();
        }
        /// <summary>
        /// Masks the value to its low four bits, so the result is always one of 0–9 or A–F. For
        /// example, 27 is 0x1B; masking leaves 11, which gives 'A' + 1 = 'B'. Negative input also
        /// lands in 0..15 after the mask.
        /// </summary>
        private static char toHex(int value)
        {
            value &= 0xf;
            if (value >= 0 && value <= 9)
                return (char)('0' + value);
            return (char)('A' + (value - 10));
        }
    }
}
