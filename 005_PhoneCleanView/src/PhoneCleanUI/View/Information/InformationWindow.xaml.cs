/*
 * Shows one notification described by a TriggerInfo in a frameless, draggable window, and records
 * how many times that notification has been shown. The constructor stores the trigger, parses its
 * numeric settings and picks the language entry that matches the current UI culture. That entry
 * sets the title and header size, and the load mode decides which content control fills the
 * header. On closing, a per-notification counter in an INI file under the roaming folder is raised
 * toward the Display limit. Closing then restarts the informer's timed dialog and activates the
 * main window.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PhoneCleanUI.Controls;
using PhoneCleanUI.Model;
using PhoneCleanUI.Utilities;
using ToolsHelper.RegisterInfo;
using System.IO;
using ToolsHelper;
using ToolsHelper.Tool;
using System.Windows.Threading;
using CommonTools = PhoneCleanUI.Utilities.CommonTools;

namespace PhoneCleanUI.View.Information
{
    /// <summary>
    ///     Interaction logic for InformationWindow.xaml
    /// </summary>
    public partial class InformationWindow : System.Windows.Window
    {
        private int wait;

        /// <summary>
        /// Upper limit for the INI show counter written in Window_Closing; 0 when Display is empty,
        /// so a stored count is never raised past 0.
        /// </summary>
        private int display;

        private double width;

        private double heigth;

        private DispatcherTimer timer;

        /// <summary>
        /// Countdown used by OnTick; it stays 0 unless set elsewhere.
        /// </summary>
        private int timerval;

        private TriggerInfo triggeritem;

        private string newsId = "";

        public InformationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The trigger must be non-null: its fields are read during construction and again on
        /// closing.
        /// </summary>
        public InformationWindow(TriggerInfo TriggerItem,WindowLoadMode windowloadmode)
        {
            InitializeComponent();
            LoadWindowDateMode(TriggerItem,windowloadmode);
        }

        private void LoadWindowDateMode(TriggerInfo TriggerItem,WindowLoadMode loadmode)
        {
            triggeritem = TriggerItem;
            InitLoadNeedInfo(TriggerItem,loadmode);
        }

        private void InitLoadNeedInfo(TriggerInfo TriggerItem, WindowLoadMode loadmode)
        {
            GetWindowDurationAndSkip(TriggerItem);
            SetWindowDuration();
            var item = ComputeFrameWindowSize();
            if (item != null)
            {
                LoadXMLModeContent(item,loadmode);
            }
            if(timer!=null)
                timer.Start();
        }

        private void GetWindowDurationAndSkip(TriggerInfo TriggerItem)
        {
            newsId = TriggerItem.NewsId;
            // Empty or null strings become 0, but non-numeric text makes Convert.ToInt32 throw
            // FormatException and the window fails to construct.
            wait = !string.IsNullOrEmpty(TriggerItem.Wait) ? Convert.ToInt32(TriggerItem.Wait) : 0;
            display = !string.IsNullOrEmpty(TriggerItem.Display) ? Convert.ToInt32(TriggerItem.Display) : 0;
        }

        private LanguageMode ComputeFrameWindowSize()
        {
            LanguageMode LangItem = null;
            string Culture = Thread.CurrentThread.CurrentUICulture.Name;
            // With no culture name or no ModeItem, null is returned, so no content is loaded and
            // the header keeps its XAML size and title.
            if (!string.IsNullOrEmpty(Culture) && triggeritem.ModeItem!=null)
            {
                display = !string.IsNullOrEmpty(triggeritem.Display) ? Convert.ToInt32(triggeritem.Display) : 0;
                // Any English culture, for example "en-US", uses the "default" entry; "zh-CN" is
                // looked up as "zh-cn" and falls back to "default" if it has no entry.
                if (Culture.ToLower().Contains("en-"))
                {
                    Culture = "default";
                }
                LangItem = triggeritem.ModeItem.QueryLanguageModeItem(Culture.ToLower());
                if (LangItem == null)
                {
                    LangItem = triggeritem.ModeItem.QueryLanguageModeItem("default");
                }
                if (LangItem != null)
                {
                    this.lblTitle.Content = LangItem.Head;
                    this.HeaderControl.Width = LangItem.Width;
                    this.HeaderControl.Height = LangItem.Heigth;
                    // Each call adds ContentPanel's margins to width and heigth, plus 5 extra on
                    // the height.
                    width = width + this.ContentPanel.Margin.Left + this.ContentPanel.Margin.Right;
                    heigth = heigth + this.ContentPanel.Margin.Top + this.ContentPanel.Margin.Bottom + 5;
                }

            }

            return LangItem;
        }

        private void SetWindowDuration()
        {
            // The close button is usable at once, before any timer runs.
            CloseBtn.IsEnabled = true;
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Example with timerval 2: the ticks leave 1, then 0, and the third tick stops the
            // timer and enables close, leaving -1.
            if (timerval == 0)
            {
                timer.Stop();
                timer = null;
                CloseBtn.IsEnabled = true;
            }
            timerval--;
        }

        private void LoadXMLModeContent(LanguageMode langmode,WindowLoadMode loadmode)
        {
            switch (loadmode)
            {
                case WindowLoadMode.WebPage:
                    
                    WebPageControl webpageControl = new WebPageControl(langmode);
                    this.HeaderControl.Content = webpageControl;
                    break;
                case WindowLoadMode.TextContent:
                    InformationControl control = new InformationControl(langmode);
                    // Text content is drawn with no outer border, unlike web content.
                    BorderControl.BorderThickness = new Thickness(0);
                    this.HeaderControl.Content = control;
                    break;
                // Other and unknown modes leave the header empty.
                case WindowLoadMode.Other:
                    break;
                default:
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // A shadow depth of 0 gives an even glow on all sides; this one is weaker than the
            // blur of 8 used while active.
            var myDropShadowEffect = new DropShadowEffect();
            myDropShadowEffect.Color = Colors.Black;
            myDropShadowEffect.BlurRadius = 5.0;
            myDropShadowEffect.ShadowDepth = 0.0;
            MainPanel.Effect = myDropShadowEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            var myDropShadowEffect = new DropShadowEffect();
            myDropShadowEffect.Color = Colors.Black;
            myDropShadowEffect.BlurRadius = 8.0;
            myDropShadowEffect.ShadowDepth = 0.0;
            MainPanel.Effect = myDropShadowEffect;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void HeadStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SoftwareInfo soft = SoftwareInfo.getInstence();
            string appname = soft.ProgramBaseInfo.AppName.ToString();
            StringBuilder itemdisplay = new StringBuilder(300);
            StringBuilder counter = new StringBuilder();

            string key = triggeritem.NewsId;
            string configRegPath = System.IO.Path.Combine(CommonTools.GetRoamingCatalogue(),"calriVioConfig\\ConfigReg.ini");

            // If the INI file is missing, nothing is recorded for this notification.
            if (System.IO.File.Exists(configRegPath))
            {
                 // Reads at most 300 characters; a missing key leaves the buffer empty, which
                 // takes the else branch and writes 1.
                 Win32API.GetPrivateProfileString(appname, key, null, itemdisplay, 300, System.IO.Path.Combine(CommonTools.GetRoamingCatalogue(), "calriVioConfig\\ConfigReg.ini"));
                if (itemdisplay != null && !string.IsNullOrEmpty(itemdisplay.ToString()))
                {
                    // A non-numeric stored value throws FormatException here, inside the Closing
                    // handler.
                    int itemcount = Convert.ToInt32(itemdisplay.ToString());
                    // Example with display 3: a stored "2" is rewritten as "3", while a stored "3"
                    // is left unchanged, so the count stops at the limit.
                    if (itemcount < display)
                    {
                        counter.Append(itemcount + 1);
                        Win32API.WritePrivateProfileString(appname, key, counter.ToString(), System.IO.Path.Combine(CommonTools.GetRoamingCatalogue(), "calriVioConfig\\ConfigReg.ini"));
                    }
                }
                else
                {
                    counter.Append(1);
                    Win32API.WritePrivateProfileString(appname, key, counter.ToString(), System.IO.Path.Combine(CommonTools.GetRoamingCatalogue(), "calriVioConfig\\ConfigReg.ini"));
                }
            }

            // Puts the informer back into non-dialog mode and restarts its timed dialog now that
            // this window is closing.
            SingletonInfomer informer = SingletonInfomer.CreateInstence();
            informer.IsDialogInformer = false;
            informer.StartTimeDialog();

          
            // Gives focus back to the main window when one exists.
            MainWindow window = MainWindowManager.CreateInstence().MainWindowObject;
            if (window != null)
            {
                window.Activate();
            }
          
        }
    }
}
