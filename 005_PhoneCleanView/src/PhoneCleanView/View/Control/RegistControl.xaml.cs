/*
 * Runs license-key activation for a registration user control. As the user types, it formats the
 * input into dash-separated groups. On the activate button it shows a spinning loading image and
 * calls RegisterManager.Activate on a separate thread. That thread reports the outcome through
 * SetRegSuccess or SetRegFailed, which switch the visible panels on the UI thread via the
 * application dispatcher. StyleType picks one of two layouts: 0 swaps the regWait, regPanel,
 * regSuccess and regFailed panels, and 1 uses the compact LoadingImge1 spinner and sends error
 * text out through EventErrorText.
 */
using PhoneCleanView.Utilities;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using RegUtil = PhoneCleanView.Utilities.RegisterTools;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// RegistControl.xaml 的交互逻辑
    /// </summary>
    public partial class RegistControl : UserControl
    {
        /// <summary>
        /// Raised on the UI thread, inside SetRegSuccess's dispatcher call, after a key activates.
        /// </summary>
        public delegate void RegistSuccessHandle();
        public event RegistSuccessHandle RegistSuccessEvent;

        /// <summary>
        /// Raised on the UI thread just before the activation thread starts, and only when the key
        /// is not empty.
        /// </summary>
        public event Action EventClickVerfy;
        /// <summary>
        /// Receives an empty string to clear a shown error, both on typing and when the layout-1
        /// spinner starts. In layout 1 it also receives the failure message.
        /// </summary>
        public event Action<string> EventErrorText;

        /// <summary>
        /// 0 selects the panel-switching layout and 1 selects the compact layout with LoadingImge1
        /// and outside error text. SetRegWaiting switches panels only for 0, while SetRegFailed
        /// uses the panel path for every value other than 1.
        /// </summary>
        public int StyleType { get; set; }

        public RegistControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only stores isClip, which txtRegisterKey_Loaded reads to decide whether to build the
        /// rounded clip.
        /// </summary>
        public RegistControl(bool isClip = true)
        {
            this.isClip = isClip;
        }

        /// <summary>
        /// Replaced by a new storyboard on each StartRenderTransform call.
        /// </summary>
        private Storyboard rotateStoryboard;

        private void ActiveBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ActiveSoftwareDate2();
        }

        public bool IsCheckIllegalLicense { get; internal set; } = true;

        /// <summary>
        /// Starts the spinner, then checks the trimmed key; an empty key goes straight to the
        /// failed view with a localized message. Otherwise activation runs on a worker thread so
        /// the blocking Activate call does not freeze the UI. The lambda captures result and
        /// promptString and writes them there.
        /// </summary>
        private void ActiveSoftwareDate2()
        {
            String promptString;
            bool result = false;
            this.SetRegWaiting();
            ToolsHelper.RegisterInfo.SoftwareInfo software = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence();
            String key = txtRegisterKey.Text.Trim();
            if (!String.IsNullOrEmpty(key))
            {
                if (this.EventClickVerfy != null)
                {
                    this.EventClickVerfy();
                }

                string applicationDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
                

                // An empty base directory is treated as a failure before any activation is
                // attempted.
                if (!String.IsNullOrEmpty(applicationDirectory))
                {
                    promptString = "";
                    ThreadStart threadStart = new ThreadStart(() =>
                    {
                        // Everything in this lambda runs on the worker thread. The Set* methods it
                        // calls apply their UI changes through Dispatcher.Invoke, which blocks
                        // this thread until the UI thread has applied them.
                        RegUtil.RegisterManager manager = RegUtil.RegisterManager.CreateInstence();
                        result = manager.Activate(key);
                        // The shared SoftwareInfo instance records the outcome, false included,
                        // overwriting any earlier value.
                        software.IsRegister = result;
                        promptString = manager.ResultMessage;
                        this.SetUpgradeBtnVisual(result);
                        if (result)
                        {
                            this.SetRegSuccess();
                        }
                        else
                        {
                            if (manager.VResult != null)
                            {
                                // A "-110" result code is only logged as a licence location error.
                                // Every failure, this code included, still ends in SetRegFailed
                                // with the manager's message.
                                switch (manager.VResult.Result)
                                {
                                    case "-110":
                                        ToolsHelper.SysLog.LogMessager.WriteInfo("Licence Location Checking Error.");


                                        break;
                                    default:
                                        break;
                                }
                            }

                            this.SetRegFailed(promptString);
                        }

                        return;
                    });
                    // A new Thread is a foreground thread by default, so the process stays alive
                    // until this activation call returns.
                    System.Threading.Thread thread = new Thread(threadStart);
                    thread.Name = "WebRegisterThread";
                    thread.Start();
                }
                else
                {
                    this.SetRegFailed(LangResManager.GetResourceValue("Register_failed_id"));
                }
            }
            else
            {
                //跳转到失败界面:SetRegFailed()
                this.SetRegFailed(LangResManager.GetResourceValue("Register_failed_id"));
            }
        }




        /// <summary>
        /// 激活软件
        /// </summary>
        private void ActiveSoftwareDate()
        {
        }

        /// <summary>
        /// 设置注册中界面
        /// </summary>
        private void SetRegWaiting()
        {
            StartRenderTransform();
            // Only layout 0 switches panels here; layout 1 shows progress only through
            // LoadingImge1.
            if (StyleType == 0)
            {
                this.regSuccess.Visibility = Visibility.Collapsed;
                this.regFailed.Visibility = Visibility.Collapsed;
                this.regPanel.Visibility = Visibility.Collapsed;
                this.regWait.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Spins a loading image by animating RenderTransform.Angle from 0 to 360 degrees each
        /// second, repeating forever. The target image's RenderTransform must therefore have an
        /// Angle property, as a RotateTransform does.
        /// </summary>
        public void StartRenderTransform()
        {
            rotateStoryboard = new Storyboard();
            DoubleAnimation animation = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));

            // In layout 1 the earlier error text is cleared, and LoadingImge1 is shown and
            // animated; any other StyleType animates LoadingImge.
            if (StyleType == 1)
            {
                if (EventErrorText != null)
                {
                    EventErrorText("");
                }
                LoadingImge1.Visibility = Visibility.Visible;
                Storyboard.SetTarget(animation, LoadingImge1);
            }
            else
            {
                Storyboard.SetTarget(animation, LoadingImge);
            }

            Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.Angle"));
            rotateStoryboard.Children.Add(animation);
            rotateStoryboard.RepeatBehavior = RepeatBehavior.Forever;
            
            // Hides LoadingImge1 again in layout 1 when the storyboard completes.
            rotateStoryboard.Completed += (s, e) =>
            {
                if (StyleType == 1)
                {
                    LoadingImge1.Visibility = Visibility.Collapsed;
                }
            };

            // Begins with LoadingImge as the containing object and as controllable, so the
            // storyboard can later be paused or stopped through that object.
            rotateStoryboard.Begin(LoadingImge, true);
        }

        /// <summary>
        /// 设置注册失败界面
        /// </summary>
        private void SetRegFailed(String registerError)
        {
            // Called from the worker thread, or from the UI thread for an empty key. Layout 1
            // raises EventErrorText on the calling thread and then hides LoadingImge1 through the
            // dispatcher. Other layouts show regFailed with the message in regFailedTxt and hide
            // the other three panels.
            if (StyleType == 1)
            {
                if (EventErrorText != null)
                {
                    EventErrorText(registerError);
                }
                
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    LoadingImge1.Visibility = Visibility.Collapsed;
                }));
                
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.regSuccess.Visibility = Visibility.Collapsed;
                    this.regFailed.Visibility = Visibility.Visible;
                    this.regPanel.Visibility = Visibility.Collapsed;
                    this.regWait.Visibility = Visibility.Collapsed;
                    this.regFailedTxt.Text = registerError;
                }));
            }
        }
        /// <summary>
        /// 设置安装成功界面
        /// </summary>
        private void SetRegSuccess()
        {
            // Returns silently when there is no current Application, so no panel changes and
            // RegistSuccessEvent is not raised. Otherwise, on the UI thread, it shows the success
            // panel, sets IsRegister again, calls RadioNotification.getInstence, and then raises
            // RegistSuccessEvent.
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.regSuccess.Visibility = Visibility.Visible;
                this.regFailed.Visibility = Visibility.Collapsed;
                this.regPanel.Visibility = Visibility.Collapsed;
                this.regWait.Visibility = Visibility.Collapsed;
                LoadingImge1.Visibility = Visibility.Collapsed;
                ToolsHelper.RegisterInfo.SoftwareInfo.getInstence().IsRegister = true;
                RadioNotification.getInstence();
                if (this.RegistSuccessEvent != null)
                {
                    this.RegistSuccessEvent();
                }
            }));
        }

        private void SetUpgradeBtnVisual(bool result)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                }));
            }
        }

        private void tryRegBtn_Click(object sender, RoutedEventArgs e)
        {
            SetRegPanel();
        }


        /// <summary>
        /// 设置主界面
        /// </summary>
        private void SetRegPanel()
        {
            // Returns to the key-entry panel from the try-again button; like SetRegSuccess, it
            // does nothing without a current Application.
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.regSuccess.Visibility = Visibility.Collapsed;
                this.regFailed.Visibility = Visibility.Collapsed;
                this.regPanel.Visibility = Visibility.Visible;
                this.regWait.Visibility = Visibility.Collapsed;
            }));
        }
        /// <summary>
        /// When false, txtRegisterKey_Loaded leaves the text box unclipped.
        /// </summary>
        private bool isClip = true;
        /// <summary>
        /// Corner radius of the text box clip.
        /// </summary>
        private double round = 5;
        /// <summary>
        /// Inset of the clip from every edge of the text box.
        /// </summary>
        private double borderT = 1;
        /// <summary>
        /// Clips the key text box to a rounded rectangle inset by borderT, with corners of radius
        /// round, sized from ActualWidth and ActualHeight at load time. The figure starts on the
        /// left edge just below the top-left corner and runs clockwise, with one cubic Bezier per
        /// corner between straight edges. For a 302 by 30 box the top edge runs from (6,1) to
        /// (296,1) and the right edge from (301,6) to (301,24).
        /// </summary>
        private void txtRegisterKey_Loaded(object sender, RoutedEventArgs e)
        {
            if (!isClip)
            {
                return;
            }
            PathGeometry g = new PathGeometry();

            PathFigure f = new PathFigure();
            f.StartPoint = new Point(borderT, borderT + round);
            g.Figures.Add(f);

            txtRegisterKey.Clip = g;
            double width = txtRegisterKey.ActualWidth;
            double height= txtRegisterKey.ActualHeight;

            // Each corner curve puts its first control point on the curve's start and its second
            // on the true corner, bending the path toward that corner.
            BezierSegment bz = new BezierSegment();
            bz.Point1 = new Point(borderT, borderT + round);
            bz.Point2 = new Point(borderT, borderT);
            bz.Point3 = new Point(round + borderT, borderT);
            f.Segments.Add(bz);

            LineSegment seg1 = new LineSegment();
            seg1.Point = new Point(width - round - borderT, borderT);
            f.Segments.Add(seg1);

            bz = new BezierSegment();
            bz.Point1 = new Point(width - round - borderT, borderT);
            bz.Point2 = new Point(width - borderT, borderT);
            bz.Point3 = new Point(width - borderT, round + borderT);
            f.Segments.Add(bz);

            LineSegment seg2 = new LineSegment();
            seg2.Point = new Point(width - borderT, height - round - borderT);
            f.Segments.Add(seg2);

            bz = new BezierSegment();
            bz.Point1 = new Point(width - borderT, height - round - borderT);
            bz.Point2 = new Point(width - borderT, height - borderT);
            bz.Point3 = new Point(width - round - borderT, height - borderT);
            f.Segments.Add(bz);

            LineSegment seg3 = new LineSegment();
            seg3.Point = new Point(round + borderT, height - borderT);
            f.Segments.Add(seg3);

            bz = new BezierSegment();
            bz.Point1 = new Point(round + borderT, height - borderT);
            bz.Point2 = new Point(borderT, height - borderT);
            bz.Point3 = new Point(borderT, height - round - borderT);
            f.Segments.Add(bz);

            LineSegment seg4 = new LineSegment();
            seg4.Point = new Point(borderT, round + borderT);
            f.Segments.Add(seg4);
        }

        /// <summary>
        /// Layout 1 shrinks the button and text box to compact sizes; layout 0 keeps the sizes from
        /// markup.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (StyleType == 1)
            {
                this.ActiveBtn.MinWidth = 80;
                this.ActiveBtn.Height = 28;
                this.ActiveBtn.FontSize = 12;
                txtRegisterKey.Height = 30;
                txtRegisterKey.Width = 302;
                txtRegisterKey.FontSize = 12;
            }
        }

        private void TxtRegisterKey_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter and Space are swallowed so they cannot add line breaks or spaces to the key.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Reformats the key as the user types. Line breaks, tabs and existing dashes are removed,
        /// letters are upper-cased, and a dash goes after each group of four characters, up to five
        /// groups and 24 characters. For example, "abcd1234efgh" becomes "ABCD1234EFGH", gets a
        /// dash at index 4 and then at index 9, and ends as "ABCD-1234-EFGH".
        /// </summary>
        private void TxtRegisterKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            string text = tb.Text;
            if (EventErrorText != null)
            {
                EventErrorText("");
            }

            if (!String.IsNullOrEmpty(text))
            {
                text = text.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace("-", "").ToUpper();

                // Indexes 4, 9, 14 and 19 already count the dashes inserted before them, because
                // each insertion shifts the rest of the text by one.
                if (text.Length >= 5)
                {
                    if (!text[4].Equals('-'))
                    {
                        text = text.Insert(4, "-");
                    }
                }
                if (text.Length >= 10)
                {
                    if (!text[9].Equals('-'))
                    {
                        text = text.Insert(9, "-");
                    }
                }
                if (text.Length >= 15)
                {
                    if (!text[14].Equals('-'))
                    {
                        text = text.Insert(14, "-");
                    }
                }
                if (text.Length >= 20)
                {
                    if (!text[19].Equals('-'))
                    {
                        text = text.Insert(19, "-");
                    }
                }
                // Input past the fifth group is cut off at 24 characters.
                if (text.Length > 24)
                {
                    text = text.Substring(0, 24);
                }



                // Assigning Text runs this handler again; stripping and re-inserting the dashes
                // yields the same string, so the format holds.
                tb.Text = text;
                // Moves the caret to the end, since replacing Text resets it.
                tb.Select(tb.Text.Length, 0);
            }
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// When the bound command's availability is queried and the clipboard text holds a line
        /// break, that text goes straight into the key box with line breaks and spaces removed, and
        /// the event is marked handled. TextChanged then formats it.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            String text = Clipboard.GetText();
            if (!String.IsNullOrEmpty(text))
            {
                if (text.Contains("\n") || text.Contains("\r"))
                {
                    txtRegisterKey.Text = text.Replace("\n", "").Replace("\r", "").Replace(" ", "");
                    e.Handled = true;
                }
            }
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
        }
    }
}
