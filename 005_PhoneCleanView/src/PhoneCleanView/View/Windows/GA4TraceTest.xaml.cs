/*
 * Shows each payload that GA4Service reports through TestAction in a growing text box. Each entry
 * gets a timestamped header, and the Clear button empties the box.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.View.Windows
{
    /// <summary>
    /// GA4TraceTest.xaml 的交互逻辑
    /// </summary>
    public partial class GA4TraceTest : Window
    {
        public GA4TraceTest()
        {
            InitializeComponent();
            Core.Tracing.GA4.GA4Service.Instance.TestAction += s =>
            {
                // Dispatcher.Invoke runs the text update on the window's own thread, whichever
                // thread raises TestAction.
                Dispatcher.Invoke(() =>
                {
                    GoogleGA.Text += "\r\n\r\n===========" + DateTime.Now.ToString() + "===========\r\n";
                    // Breaks the payload before every ampersand, so each query-style parameter
                    // appears on its own line.
                    GoogleGA.Text += s.Replace("&", "\r\n&");
                    GoogleGA.ScrollToEnd();
                });
            };
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            GoogleGA.Text = "";
        }
    }
}
