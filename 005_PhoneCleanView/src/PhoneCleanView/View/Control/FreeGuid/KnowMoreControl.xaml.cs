/*
 * Plays an intro animation when the control loads and handles its two buttons. A DispatcherTimer
 * advances a step counter, and each step redraws five path figures so their lines grow from fixed
 * start points. Once the counter passes 60, the timer is stopped and dropped, and five images are
 * faded and scaled in through shared storyboards. The buy button logs an analytics action, picks a
 * purchase URL and opens it. Both buttons can raise CloseWindowEvent with true so the host can
 * close.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PhoneCleanView.Utilities;
using PhoneCleanView.Utilities.GoogleSubmite;
using GoogleTracing;

namespace PhoneCleanView.View.Control.FreeGuid
{
    /// <summary>
    /// Interaction logic for KnowMoreControl.xaml
    /// </summary>
    public partial class KnowMoreControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Signature of CloseWindowEvent; both button handlers in this control pass true.
        /// </summary>
        public delegate void CloseWindowHandle(bool isCloseWindow);
        public event CloseWindowHandle CloseWindowEvent;

        private DispatcherTimer startTimer;
        /// <summary>
        /// Counts timer steps from 1 up to 61; DynamicLine receives it as the drawing progress, and
        /// the tick after it reaches 61 ends the line animation.
        /// </summary>
        private int second = 0;

        /// <summary>
        /// Shared by every ApearImg call: opacity animations go into the first storyboard,
        /// ScaleX/ScaleY animations into the second.
        /// </summary>
        Storyboard apearImgStoryboard;
        Storyboard expandStoryboard;

        public KnowMoreControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The timer is created lazily; when the animation finishes the field is set to null,
            // so a later Loaded builds a new one.
            if (startTimer == null)
            {
                startTimer = new DispatcherTimer();
            }

            // DispatcherTimer does not guarantee so short an interval, so the 61 drawing steps run
            // at the dispatcher's pace rather than finishing in 61 ms.
            startTimer.Interval = TimeSpan.FromMilliseconds(1);
            startTimer.Tick += new EventHandler(startTimer_Tick);

            startTimer.Start();
        }

        private void startTimer_Tick(object sender, EventArgs e)
        {
            // Steps 1 to 61 draw the lines; the tick that finds second at 61 shows the images,
            // stops the timer and clears the field, so no further ticks reach DynamicLine.
            if (second > 60)
            {
                ApearImg(this.image1);
                ApearImg(this.image2);
                ApearImg(this.image4);
                ApearImg(this.image5);
                ApearImg(this.image3);

                startTimer.Stop();
                startTimer = null;
            }
            else
            {
                second++;
                DynamicLine(second);
            }
        }

        private void DynamicLine(int per)
        {
            pathFigure1.StartPoint = new Point(252, 100);
            if (per <= 50)
            {
                // For per = 50 this ends at (202, 100).
                Point point = new Point(252 - per, 100);
                PointCollection collection = new PointCollection();
                collection.Add(point);
                this.lineSegment1.Points = collection;
            }
            else
            {
                Point point = new Point(192, 100);
                // The vertical run grows downward by 0.6 per step; at per = 61 the end is (192,
                // 106.6).
                Point point2 = new Point(192, 100 + (per - 50) * 0.6);
                PointCollection collection = new PointCollection();
                collection.Add(point);
                collection.Add(point2);
                this.lineSegment1.Points = collection;
            }

            pathFigure2.StartPoint = new Point(263, 66);
            if (per <= 50)
            {
                Point point = new Point(263 - per, 66);
                PointCollection collection = new PointCollection();
                collection.Add(point);
                this.lineSegment2.Points = collection;
            }
            else
            {
                Point point = new Point(183, 66);
                // Runs upward one unit per step; at per = 61 the end is (183, 55).
                Point point2 = new Point(183, 66 - (per - 50));
                PointCollection collection = new PointCollection();
                collection.Add(point);
                collection.Add(point2);
                this.lineSegment2.Points = collection;
            }


            pathFigure3.StartPoint = new Point(296, 52);
            // Moves upward by 0.3 per step over the whole range; at per = 61 the end is (296,
            // 33.7).
            Point point3 = new Point(296, 52 - per * 0.3);
            PointCollection collection2 = new PointCollection();
            collection2.Add(point3);
            this.lineSegment3.Points = collection2;

            pathFigure4.StartPoint = new Point(328, 66);
            if (per <= 50)
            {
                Point point = new Point(328 + per, 66);
                PointCollection collection = new PointCollection();
                collection.Add(point);
                this.lineSegment4.Points = collection;
            }
            else
            {
                Point point = new Point(408, 66);
                // Moves upward by 1.5 per step; at per = 61 the end is (408, 49.5).
                Point point2 = new Point(408, 66 - (per - 50) * 1.5);
                PointCollection collection = new PointCollection();
                collection.Add(point);
                collection.Add(point2);
                this.lineSegment4.Points = collection;
            }

            pathFigure5.StartPoint = new Point(340, 100);
            // Grows to the right one unit per step, reaching (401, 100) at per = 61.
            Point point4 = new Point(340 + per, 100);
            PointCollection collection3 = new PointCollection();
            collection3.Add(point4);
            this.lineSegment5.Points = collection3;
        }

        /// <summary>
        /// Fades img to opacity 1 and scales it to 1 on both axes over half a second. Both
        /// storyboards are fields whose children are never cleared, so each call begins them with
        /// the animations added for earlier images too, restarting those images toward the same end
        /// values. The ScaleX/ScaleY paths assume the image's RenderTransform has those properties,
        /// as a ScaleTransform does.
        /// </summary>
        private void ApearImg(Image img)
        {
            if (apearImgStoryboard == null)
            {
                apearImgStoryboard = new Storyboard();
            }

            if (expandStoryboard == null)
            {
                expandStoryboard = new Storyboard();
            }

            DoubleAnimation animation = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(0.5)));
            Storyboard.SetTarget(animation, img);
            Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
            apearImgStoryboard.Children.Add(animation);
            img.BeginStoryboard(apearImgStoryboard);

            DoubleAnimation widthAimat = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(0.5)));
            Storyboard.SetTarget(widthAimat, img);
            Storyboard.SetTargetProperty(widthAimat, new PropertyPath("RenderTransform.ScaleX"));
            expandStoryboard.Children.Add(widthAimat);

            DoubleAnimation heightAimat = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(0.5)));
            Storyboard.SetTarget(heightAimat, img);
            Storyboard.SetTargetProperty(heightAimat, new PropertyPath("RenderTransform.ScaleY"));
            expandStoryboard.Children.Add(heightAimat);

            // SnapshotAndReplace starts the new animations from the current animated values and
            // replaces any running ones.
            img.BeginStoryboard(expandStoryboard, HandoffBehavior.SnapshotAndReplace);
        }

        private void buyBtn_Click(object sender, RoutedEventArgs e)
        {
            // With the default domain the formatted text becomes "Software language:
            // en#status=guidewindow".
            string str_info = "Software language: {0}#status={1}";
            string lang = LangResManager.GetCultureDomainName();
            // "com" is reported as "en", which also routes it to url_buy_com below.
            if (lang == "com")
            {
                lang = "en";
            }
            str_info = string.Format(str_info, lang, "guidewindow");
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.ClickBuy, "Click to buy PhoneClean for Windows",str_info);
            AgentsCustom custom = AgentsCustom.CreateInstence();
            string url = custom.GetProductAssignUrl("BuyUrl");
            // Non-affiliate builds choose a localized purchase URL and fill its placeholders;
            // affiliate builds open the BuyUrl value unchanged and do not raise CloseWindowEvent.
            if (custom.IsAffiliate == false)
            {
                // Contains rather than equality, so any language code holding "en" or "jp" takes
                // that branch.
                if (lang.Contains("en"))
                {
                    url = LangResManager.GetResourceValue("url_buy_com");
                }
                else if (lang.Contains("jp"))
                {
                    url = LangResManager.GetResourceValue("url_buy_jp");
                }
                else
                {
                    url = LangResManager.GetResourceValue("url_buy");
                }
                string version = LangResManager.GetResourceValue("Product_Version_GA");
                if (string.IsNullOrEmpty(version))
                {
                    version = "4.0.0";
                }

                string cultureDomain = custom.GetCultureDomain();


                if (!string.IsNullOrEmpty(url))
                {
                    string urlArgument = GoogleSubmitManager.urlArgument;
                    // Placeholders are {0} culture domain, {1} version and {2} the shared Google
                    // URL argument; string.Format ignores unused extra values.
                    ToolsHelperView.OpenWebPage(string.Format(url, cultureDomain, version, urlArgument));

                    // The host is asked to close only when a URL was opened; an empty resource
                    // leaves the window open.
                    if (CloseWindowEvent != null)
                    {
                        CloseWindowEvent(true);
                    }
                }
            }
            else
            {
                ToolsHelperView.OpenWebPage(url);
            }
        }

        /// <summary>
        /// Closes without any purchase step; the null check skips the call when no host has
        /// subscribed.
        /// </summary>
        private void continueBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CloseWindowEvent != null)
            {
                CloseWindowEvent(true);
            }
        }
    }
}
