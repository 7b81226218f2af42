/*
 * Shows an advert popup whose title, size and embedded web page come from the advert record chosen
 * for a trigger. The constructor starts a background thread that fetches the record and picks the
 * text entry for the current UI culture. It then marshals the layout and browser setup onto the UI
 * dispatcher. In delayed mode the browser loads hidden and the window appears two seconds after
 * navigation completes; otherwise the window sizes and centres itself around the content border.
 * Closing disposes the browser.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using ToolsHelper.SysLog;
using SyncPhotoUI.Controls.WebBrowseControl;
using PhoneCleanUI.Controls.WebBrowseControl;
using PhoneCleanUI.Utilities;
using System.Windows.Threading;

namespace PhoneCleanUI.View.Window
{
	/// <summary>
	/// Interaction logic for AdWindow.xaml
	/// </summary>
	public partial class AdWindow
	{
		/// <summary>
		/// Selects which advert record FindDisplayData returns; it is fixed at construction.
		/// </summary>
		private TriggerEnum _triggerEnum;
		/// <summary>
		/// Browser taken from the overlay in LoadAdvertBrowsers and disposed in Window_Closing, so
		/// it stays null until an advert URL is loaded.
		/// </summary>
		private WebBrowser wb;
		private WebBrowserOverlay wbo;

		private int _displayCount;
		public int DisplayCount
		{
			get { return _displayCount; }
			set { _displayCount = value; }
		}
		/// <summary>
		/// When true, the window stays hidden until the page has navigated, and
		/// ContentBorder_SizeChanged leaves size and position alone.
		/// </summary>
		private bool _isDelayed;
		public bool IsDelayed
		{
			get { return _isDelayed; }
			set { _isDelayed = value; }
		}

		/// <summary>
		/// AdWindow
		/// </summary>
		/// <param name="triggerEnum"></param>
		/// <param name="isDelayed"></param>
		public AdWindow(TriggerEnum triggerEnum, bool isDelayed)
		{
			InitializeComponent();
			_isDelayed = isDelayed;
			_triggerEnum = triggerEnum;
			// Loading runs asynchronously, so the constructor returns before any advert content is
			// set.
			LoadAdervetMain();
		}
		/// <summary>
		/// Window_Loaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}
		/// <summary>
		/// Load data
		/// </summary>
		public void LoadAdervetMain()
		{
			// Runs off the UI thread so the record lookup does not block the window; UI changes
			// are marshalled in InitWindowData.
			var thread = new Thread(() =>
			{
				DisplayCount = 0;
				LoadAdvertData();
			});
			thread.Start();
		}

		private void Window_Deactivated(object sender, EventArgs e)
		{
			// A softer shadow (blur 5, versus 8 when active) marks the window as inactive.
			var dsf = new System.Windows.Media.Effects.DropShadowEffect
			{
				Color = Colors.Black,
				BlurRadius = 5,
				ShadowDepth = 0
			};
			MainPanel.Effect = dsf;
		}

		private void Window_Activated(object sender, EventArgs e)
		{
			var dsf = new System.Windows.Media.Effects.DropShadowEffect
			{
				Color = Colors.Black,
				BlurRadius = 8,
				ShadowDepth = 0
			};
			MainPanel.Effect = dsf;
		}

		private void CloseBtn_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void MinBtn_Click(object sender, RoutedEventArgs e)
		{
			// Minimizes the owning window, not this one, so Owner must be set before this button
			// is used.
			Owner.WindowState = WindowState.Minimized;
		}

		private void HeadStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Lets the header act as a title bar for moving the window.
			DragMove();
		}
		#region Advert
		/// <summary>
		/// Advert Load
		/// </summary>
		public void LoadAdvertData()
		{
			var analyzeAdvert = AnalyzeAdvert.CreateInstence();
			// A null result means no advert for this trigger, and then nothing is shown or
			// recorded.
			AdvertDataModel advertDataModel = analyzeAdvert.FindDisplayData(_triggerEnum);
			if (advertDataModel != null)
			{
				DisplayCount = advertDataModel.DisplayCount;
				string language = LanguageResManager.Culture;
				AdvertTextModel advertTextModel = null;
				// Any culture other than en-US first looks for an entry whose Language contains
				// the culture name, ignoring case; for example "zh-cn" matches "zh-CN", and no
				// match falls back to the entry containing "default". en-US uses the default entry
				// directly. If neither is found, advertTextModel stays null and InitWindowData
				// does nothing.
				if (language.ToLower() != "en-us")
				{
					advertTextModel = advertDataModel.AdvertTextList.Find(a => a.Language.ToLower().Contains(language.ToLower()));
					if (advertTextModel == null)
					{
						advertTextModel = advertDataModel.AdvertTextList.Find(a => a.Language.Contains("default"));
					}
				}
				else
				{
					advertTextModel = advertDataModel.AdvertTextList.Find(a => a.Language.Contains("default"));
				}
				InitWindowData(advertTextModel);
				// Dispatcher.Invoke in InitWindowData has returned by this point, so the config
				// update for NewsID comes after the window setup; a display count of zero skips
				// it.
				if (DisplayCount > 0)
				{
					analyzeAdvert.UpdateAdvertConfigIniFile(advertDataModel.NewsID);
				}
			}
		}
		/// <summary>
		/// Init Data
		/// </summary>
		/// <param name="advertItem"></param>
		private void InitWindowData(AdvertTextModel advertItem)
		{
			if (advertItem != null)
			{
				// Invoke blocks this background thread until the controls are updated, because WPF
				// elements can only be changed on the UI thread.
				Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					advertBrowsers.Width = advertItem.Width;
					advertBrowsers.Height = advertItem.Height;
					lblTitle.Content = advertItem.HeadText;
					// With no URL the window shows only the title and the sized area, with no
					// browser.
					if (!string.IsNullOrEmpty(advertItem.Url))
					{
						LoadAdvertBrowsers(advertItem.Width, advertItem.Height, advertItem.Url);
					}
				}));
			}
		}
		/// <summary>
		/// 广告浏览器控件
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="url"></param>
		private void LoadAdvertBrowsers(double width, double height, string url)
		{
		    try
		    {
		        // Delayed mode creates the browser hidden and lets wb_Navigated reveal the window
		        // once the page has loaded.
		        if (IsDelayed)
		        {
		            //构建透明控件
		            wbo = new WebBrowserOverlay(advertBrowsers, 0, 0);
		            wb = wbo.WebBrowser;
		            wb.Width = width + 50; //这里+50是为了让浏览器控件大一点，让水平垂直滚动条隐藏掉
		            // The height follows the content border rather than the advert height, plus
		            // the same 50-unit margin.
		            wb.Height = ContentBorder.Height + 50;
		            //浏览器加载广告页面完成
		            wb.Navigated += wb_Navigated;
		            //加载广告页面
		            wb.Navigate(new Uri(url));
		            wb.Visibility = Visibility.Hidden;
		        }
		        else
		        {
		            var point = SetLoctionXY();
		            double left = this.Left + point.X + this.Owner.Left;
		            double top = this.Top + point.Y + this.Owner.Top;
		            //构建透明控件
		            wbo = new WebBrowserOverlay(advertBrowsers, 0, 0);
		            wb = wbo.WebBrowser;
		            wb.Width = width + 50; //这里+50是为了让浏览器控件大一点，让水平垂直滚动条隐藏掉
		            wb.Height = ContentBorder.Height + 50;
		            //加载广告页面
		            wb.Navigate(new Uri(url));
		            // Positions the overlay over advertBrowsers right away, because in this mode
		            // the window does not wait for navigation.
		            wbo.OnSizeLocationChanged();
		        }
		    }
		    catch (Exception ex)
		    {
		        // Failures while creating or navigating the browser are logged, and the window
		        // keeps its title and size.
		        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
		    }
		}

		void wb_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
		    // Each navigation starts its own timer, and the two-second wait gives the page time to
		    // render before the window appears.
		    var timer = new DispatcherTimer();
		    timer.Tick += TimerOnTick;
            timer.Interval=TimeSpan.FromSeconds(2);
            timer.Start();
		}

	    private void TimerOnTick(object sender, EventArgs e)
	    {
	        var dpTimer = sender as DispatcherTimer;
	        // Stopping on the first tick makes each timer fire only once.
	        dpTimer.Stop();
            try
            {
                // Topmost puts the delayed advert in front of other windows when it finally shows.
                Topmost = true;
                Show();
                wb.Visibility = Visibility.Visible;
            }
            catch (Exception exception)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exception.StackTrace, exception.Message), LogMessager.LogMessageType.ERROR);
            }

	    }

	    private Point SetLoctionXY()
		{
			// Offset of the advert area's top-left corner relative to this window.
			var point = advertBrowsers.TranslatePoint(new Point(0, 0), this);
			return point;
		}

		private void ContentBorder_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (IsDelayed)
				return;
			//调整窗口的大小和位置，使它良好的居中
			this.Width = e.NewSize.Width + 10;
			this.Height = e.NewSize.Height + BottomBorder.ActualHeight + HeadPanel.ActualHeight + 10;
			// The working area is that of the primary screen and excludes the taskbar.
			double width = System.Windows.Forms.SystemInformation.WorkingArea.Width;
			double height = System.Windows.Forms.SystemInformation.WorkingArea.Height;
			this.Top = height / 2 - this.Height / 2;
			this.Left = width / 2 - this.Width / 2;
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (wb != null)
			{
				// Releases the hosted browser; setting it to null stops a second dispose.
				wb.Dispose();
				wb = null;
			}
		}
		#endregion
	}
}
