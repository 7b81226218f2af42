/*
 * Builds the toolbox screen's two button lists, regular-phone tools and jailbreak tools, and opens
 * the window each button stands for. ToolBoxInitViewData clears both collections and fills the key
 * lists through CreateToolboxOptions on the calling thread. A worker thread then turns each key
 * into a ToolBoxButtonModel whose label, style and event name come from LanguageResManager, adds
 * it through the UI dispatcher, and enables every button at the end. A click routes the resolved
 * event name through ButtonCommandMethod to a per-tool method, which may first run a check
 * (iCloud, network, jailbreak or device support) and then shows the tool window modally. Every
 * tool shares the device object _ipod, which SetDevicePod and CreateToolboxOptions refresh from
 * WindowObjectManage.
 */
using PhoneCleanUI.Animation;
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Dialog;
using PhoneCleanUI.View.Window;
using PhoneCleanUI.View.Window.ToolBoxWindow;
using PhoneCleanUI.ViewModel.Dialog;
using PhoneCleanUI.ViewModel.Window;
using PhoneCleanUI.ViewModel.Window.ToolBoxViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.ViewModel.ControlViewModel
{
	public class ToolBoxViewModel : ViewModelBase
	{
		#region ToolBoxViewModel构造函数实现
		//登记设备
		private ImobiePodLib.IPod _ipod;
		/// <summary>
		/// CreateToolboxOptions sets this to Visible only when it adds jailbreak keys, and to
		/// Collapsed otherwise.
		/// </summary>
		private System.Windows.Visibility _jailPanelVisible;
		public System.Windows.Visibility JailPanelVisible
		{
			get { return _jailPanelVisible; }
			set
			{
				_jailPanelVisible = value;
				OnPropertyChanged("JailPanelVisible");
			}
		}

		//苹果手机工具选项
		private List<string> iPhoneList = new List<string>();
		//越狱手机工具选项
		private List<string> JailbreakList = new List<string>();

		/// <summary>
		/// These collection instances are kept across reinitialisation and cleared in place, and
		/// items are added only on the UI thread through the dispatcher.
		/// </summary>
		private ObservableCollection<ToolBoxButtonModel> _iPhoneToolList = new ObservableCollection<ToolBoxButtonModel>();
		private ObservableCollection<ToolBoxButtonModel> _jailBreakToolList = new ObservableCollection<ToolBoxButtonModel>();

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		public ToolBoxViewModel()
		{

		}
		#endregion
		#region 设置登记设备
		/// <summary>
		/// 设置登记设备
		/// </summary>
		public void SetDevicePod()
		{
			WindowObjectManage windowObjManage = WindowObjectManage.CreateInstence();
			// Tool windows opened later act on the device read here.
			_ipod = windowObjManage.GetSelectDevicePodObject();

			// With no main view model the navigation state is left alone. With one, the toolbox is
			// recorded as the current view and scan mode is turned off.
			if (windowObjManage.MainViewModelObject != null)
			{
				windowObjManage.StayView = CurrentStayView.ToolBoxView;
				windowObjManage.MainViewModelObject.IsScanView = false;
			}
		}
		#endregion
		#region 根据创建工具选项
		/// <summary>
		///  根据创建工具选项
		/// </summary>
		void CreateToolboxOptions()
		{
			// Both key lists are rebuilt from scratch on each call, so repeated initialisation
			// never duplicates entries.
			if (iPhoneList.Count > 0)
			{
				iPhoneList.Clear();
			}
			if (JailbreakList.Count > 0)
			{
				JailbreakList.Clear();
			}
			WindowObjectManage windowObjManage = WindowObjectManage.CreateInstence();
			// The device is fetched again here, so the version check below sees the current
			// selection even if SetDevicePod was not called.
			_ipod = windowObjManage.GetSelectDevicePodObject();

			// Base resource keys. Each later becomes three lookups by suffix: tb_phone_contact
			// gives tb_phone_contact_n (label), tb_phone_contact_s (style) and tb_phone_contact_e
			// (event name).
			iPhoneList.Add("tb_phone_contact");
			iPhoneList.Add("tb_phone_note");
			iPhoneList.Add("tb_phone_calendar");
			iPhoneList.Add("tb_phone_app");
			WindowObjectManage windowObjectManag = WindowObjectManage.CreateInstence();
			

			// Jailbreak keys are added only when IsJpVersion is false and CheckDeviceIos5 returns
			// false. In every other case the jailbreak list stays empty and the panel is
			// collapsed.
			if (!windowObjectManag.IsJpVersion)
			{
				if (!CheckDeviceIos5())
				{
					JailPanelVisible = Visibility.Visible;
					JailbreakList.Add("tb_jb_system");
					JailbreakList.Add("tb_jb_app");
				}
				else
				{
					JailPanelVisible = Visibility.Collapsed;
				}
			}
			else
			{
				JailPanelVisible = Visibility.Collapsed;
			}
		}

		private bool CheckDeviceIos5()
		{
			// Returns true only for a present device whose version string is non-empty and
			// contains "5.0", as "5.0.1" does. A null device or an empty version gives false,
			// which lets the jailbreak tools show.
			bool bChk = false;
			//ipod.DeviceInfo.RestorePublicName合并的版本不支持5.0，会升级到ios8+.现找不到方法可以得到恢复出厂设置之前的手机版本，先取版本号。
			if (_ipod == null)
			{
				return bChk;
			}
			string deviceVersion = _ipod.DeviceInfo.Version;
			if (!string.IsNullOrEmpty(deviceVersion))
			{
				if (deviceVersion.Contains("5.0"))
				{
					bChk = true;
				}
			}
			return bChk;
		}

		#endregion
		#region 备份
		/// <summary>
		///  备份
		/// </summary>
		private ICommand _backUpCommand;
		public ICommand BackUpCommand
		{
			get
			{
				// Each read creates a fresh RelayCommand that runs BackupView.
				return new RelayCommand(param => BackupView());
			}
			set
			{
				_backUpCommand = value;
			}
		}
		#endregion

		/// <summary>
		///  苹果手机工具选项属性
		/// </summary>
		public ObservableCollection<ToolBoxButtonModel> IPhoneToolList
		{
			get { return _iPhoneToolList; }
			set
			{
				_iPhoneToolList = value;
				OnPropertyChanged("IPhoneToolList");
			}
		}

		/// <summary>
		/// 越狱手机工具选项属性
		/// </summary>
		public ObservableCollection<ToolBoxButtonModel> JailBreakToolList
		{
			get { return _jailBreakToolList; }
			set
			{
				_jailBreakToolList = value;
				OnPropertyChanged("JailBreakToolList");
			}
		}
		/// <summary>
		/// 工具箱模块按钮初始化信息
		/// <summary>
		public void ToolBoxInitViewData()
		{
			// Clearing before rebuilding keeps the bound collections from growing when
			// initialisation is called again.
			if (IPhoneToolList != null && IPhoneToolList.Count > 0)
			{
				IPhoneToolList.Clear();
			}
			if (JailBreakToolList != null && JailBreakToolList.Count > 0)
			{
				JailBreakToolList.Clear();
			}
			//创建工具默认的选项集
			CreateToolboxOptions();

			// The method returns before any button exists. Because each Add is marshalled
			// synchronously to the UI thread, enabling runs only after both lists are fully built,
			// so buttons appear disabled until the whole set is in place.
			System.Threading.Thread thr = new System.Threading.Thread(() =>
				{
					//创建iPhone工具按钮集合
					CreateiPhoneToolItemList();
					//创建越狱Iphone工具按钮集合
					CreateJailbreakToolItemList();
					//设置按钮是否可以点击的状态
					UpdateButtonEnabledState();
				});
			thr.Start();
		}
		#region 寻找资源替换显示名称
		/// <summary>
		/// 寻找资源替换显示名称
		/// </summary>
		public void ReGetNameSource()
		{
			//苹果工具
			if (IPhoneToolList != null && IPhoneToolList.Count() > 0)
			{
				// Only ButtonName is refreshed, from the stored NameKey, against whatever
				// resources LanguageResManager now returns. Style and command keep their creation
				// values, and items without a key keep their label.
				foreach (ToolBoxButtonModel toolItem in IPhoneToolList)
				{
					if (!string.IsNullOrEmpty(toolItem.NameKey))
					{
						toolItem.ButtonName = LanguageResManager.GetResourceValue(toolItem.NameKey);
					}
				}
			}
			//越狱工具
			if (JailBreakToolList != null && JailBreakToolList.Count() > 0)
			{
				foreach (ToolBoxButtonModel toolItem in JailBreakToolList)
				{
					if (!string.IsNullOrEmpty(toolItem.NameKey))
					{
						toolItem.ButtonName = LanguageResManager.GetResourceValue(toolItem.NameKey); ;
					}
				}
			}
		}
		#endregion
		#region 根据登记选项集合，创建苹果手机工具选项集合
		/// <summary>
		/// 根据登记选项集合，创建苹果手机工具选项集合
		/// </summary>
		void CreateiPhoneToolItemList()
		{
			// Traced for tb_phone_note: the label comes from tb_phone_note_n and the style from
			// tb_phone_note_s. The value of tb_phone_note_e becomes the event name used both for
			// the limit check and for dispatch on click.
			foreach (string ParentValue in iPhoneList)
			{
				//创建工具选项具体信息
				ToolBoxButtonModel toolBoxButtonItem = new ToolBoxButtonModel();

				string nameValue = string.Format("{0}_n", ParentValue);
				toolBoxButtonItem.NameKey = nameValue;
				toolBoxButtonItem.ButtonName = LanguageResManager.GetResourceValue(nameValue);

				string styleValue = string.Format("{0}_s", ParentValue);
				toolBoxButtonItem.StyleName = LanguageResManager.GetResourceValue(styleValue);

				string eventValue = string.Format("{0}_e", ParentValue);
				string eventName = LanguageResManager.GetResourceValue(eventValue);
				toolBoxButtonItem.IsCharge = VerifyIsIsLimit(eventName);
				// The closure captures this item's eventName and the item itself, so a click
				// dispatches by the resolved event name and reads IsCharge from the item at click
				// time.
				toolBoxButtonItem.ButtonCommand = new RelayCommand(param =>
				{
					ButtonCommandMethod(eventName, toolBoxButtonItem);
				});
				// Dispatcher.Invoke blocks this worker thread until the UI thread has added the
				// item, so items appear in key order.
				Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					//添加工具选项
					IPhoneToolList.Add(toolBoxButtonItem);
				}), new object[] { });
			}
		}
		#endregion

		#region 根据登记选项集合，创建越狱手机工具选项集合
		/// <summary>
		/// 根据登记选项集合，创建越狱手机工具选项集合
		/// </summary>
		void CreateJailbreakToolItemList()
		{
			// Same construction as the iPhone list, applied to the jailbreak keys. Nothing is
			// built when CreateToolboxOptions left this list empty.
			foreach (string ParentValue in JailbreakList)
			{
				//创建工具选项具体信息
				ToolBoxButtonModel toolBoxButtonItem = new ToolBoxButtonModel();

				string nameValue = string.Format("{0}_n", ParentValue);
				toolBoxButtonItem.NameKey = nameValue;
				toolBoxButtonItem.ButtonName = LanguageResManager.GetResourceValue(nameValue);

				string styleValue = string.Format("{0}_s", ParentValue);
				toolBoxButtonItem.StyleName = LanguageResManager.GetResourceValue(styleValue);

				string eventValue = string.Format("{0}_e", ParentValue);				
				string eventName = LanguageResManager.GetResourceValue(eventValue);
				toolBoxButtonItem.IsCharge = VerifyIsIsLimit(eventName);
				toolBoxButtonItem.ButtonCommand = new RelayCommand(param =>
				{
					ButtonCommandMethod(eventName, toolBoxButtonItem);
				});
				Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					//添加工具选项
					JailBreakToolList.Add(toolBoxButtonItem);
				}), new object[] { });
			}
		}
		#endregion
		#region 设置按钮是否可以点击的状态
		/// <summary>
		/// 设置按钮是否可以点击的状态
		/// </summary>
		void UpdateButtonEnabledState()
		{
			//苹果工具
			if (IPhoneToolList != null && IPhoneToolList.Count > 0)
			{
				// Every button is enabled regardless of IsCharge, which does not affect the
				// enabled state.
				foreach (ToolBoxButtonModel toolBoxItem in IPhoneToolList)
				{
					toolBoxItem.IsBtnEnabled = true;
				}
			}
			//越狱工具
			if (JailBreakToolList != null && JailBreakToolList.Count > 0)
			{
				foreach (ToolBoxButtonModel toolBoxItem in JailBreakToolList)
				{
					toolBoxItem.IsBtnEnabled = true;
				}
			}
		}
		#endregion
		#region 工具选项的按钮响应事件
		/// <summary>
		/// 工具选项的按钮响应事件
		/// </summary>
		/// <param name="EventName">响应事件的名称</param>
		void ButtonCommandMethod(string EventName, ToolBoxButtonModel toolBoxItem)
		{
			// An empty or unmatched event name does nothing. Each tool method receives the item's
			// IsCharge, except the recordings tool, which takes no argument.
			if (!string.IsNullOrEmpty(EventName))
			{
				switch (EventName)
				{
					case "ContactEvent":
						ContactCleanMethod(toolBoxItem.IsCharge);
						break;
					case "NotesEvent":
						NoteCleanMethod(toolBoxItem.IsCharge);
						break;
					case "CalendarEvent":
						CalendarCleanMethod(toolBoxItem.IsCharge);
						break;
					case "MediaCleanEvent":
						MediaCleanMethod(toolBoxItem.IsCharge);
						break;
					case "MediaRepairEvent":
						MediaRepairMethod(toolBoxItem.IsCharge);
						break;
					case "AppCleanEvent":
						AppCleanMethod(toolBoxItem.IsCharge);
						break;
					case "JBSystemCleanEvent":
						JBSCleanMethod(toolBoxItem.IsCharge);
						break;
					case "AppShrinkEvent":
						AppShrinkMethod(toolBoxItem.IsCharge);
						break;
					// Photo cleaning is the only tool whose window view model receives IsCharge.
					case "PhotoCleanEvent":
						PhotoCleanMethod(toolBoxItem.IsCharge);
						break;
					case "RecordingsEvent":
						RecordingCleanMethod();
						break;
					default:
						break;
				}
			}
		}
		/// <summary>
		/// 验证当前工具按钮是否受限
		/// </summary>
		/// <param name="EventName">工具按钮的名称</param>
		/// <returns>true:免费；false:收费;</returns>
		bool VerifyIsIsLimit(string EventName)
		{
			// With an event name, the result comes from ConfigDataManage's limit lookup for the
			// toolbox function type. With an empty one the result is true.
			if (!string.IsNullOrEmpty(EventName))
			{
				ConfigDataManage configDataM = ConfigDataManage.CreateInstence();
				return configDataM.FindAttachedLimit(FunctionType.Toolbox, EventName);
			}

			return true;
		}
		/// <summary>
		/// 备份
		/// </summary>
		internal static void BackupView()
		{
			// Button images are set only when a frame view exists, but the slide to the options
			// view and the bottom-border animation run either way.
			FrameSliderAnimation frameView = FrameSliderAnimation.CreateInstence();
			if (frameView.FrameView != null)
			{
				frameView.FrameView.SetButtonInteriorImage();
			}

			frameView.StartSliderAnimation(frameView.FrameViewStruce.OptionsView);

			SliderAnimation silderAnimation = SliderAnimation.CreateInstence();
			silderAnimation.StartSliderBottomBorderAnimation();
		} 
		#endregion

		#region 联系人
		/// <summary>
		/// 初始化联系人模型数据，验证是否有iCloud帐号处理事件
		/// </summary>
		/// <returns></returns>
		bool InitContactViewModel(PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.ContactViewModel contactvm, bool IsCharge)
		{
			// When verification fails, a modal iCloud tip window opens. If the user continues,
			// ContactCleanMethod starts over with a new view model, while this call still returns
			// false so its caller opens no window. Another failure shows the tip again.
			bool isVerifySucceed = contactvm.VerifyDeviceOpeniCloudService();
			if (!isVerifySucceed)
			{
				//打开提示窗口
				iCloudWindowViewModel iCloudWindowVM = new iCloudWindowViewModel(TipType.Contact);
				iCloudWindow iCloudwindow = new iCloudWindow();
				iCloudwindow.DataContext = iCloudWindowVM;
				WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();
				if (windowObjM.MainWindowObject != null)
				{
					iCloudwindow.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
				}
				
				iCloudwindow.ShowDialog();
				if (iCloudwindow.IsContinue)
				{
					ContactCleanMethod(IsCharge);
				}
			}
			return isVerifySucceed;
		}
		/// <summary>
		/// 联系人工具按钮响应事件
		/// </summary>
		void ContactCleanMethod(bool IsCharge)
		{
			LogMessager.WriteInfo("----------Contact Clean 1---------");
			// A new view model is built from the shared device on each click. The contact window
			// opens only when this call's iCloud check passed.
			PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.ContactViewModel contactVM = new PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.ContactViewModel(_ipod);
			if (InitContactViewModel(contactVM, IsCharge))
			{
				PhoneCleanUI.View.Window.ToolBoxWindow.ContactWindow contactWindow = new ContactWindow();
				contactWindow.DataContext = contactVM;
				WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();
				if (windowObjM.MainWindowObject != null)
				{
					// Owning the dialog by the main window ties it to that window; with no
					// registered main window the dialog opens unowned.
					contactWindow.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
				}
				// ShowDialog blocks until the window closes, so the second log line marks the end
				// of the tool session.
				contactWindow.ShowDialog();
			}
			LogMessager.WriteInfo("----------Contact Clean 2---------");
		}
		#endregion

		#region 便笺
		/// <summary>
		/// 初始化便笺模型数据，验证是否有iCloud帐号处理事件
		/// </summary>
		/// <returns></returns>
		bool InitNoteViewModel(PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.NotesViewModel notesvm, bool IsCharge)
		{
			// Same flow as the contact check, with the note tip type and NoteCleanMethod as the
			// retry.
			bool isVerifySucceed = notesvm.VerifyDeviceOpeniCloudService();
			if (!isVerifySucceed)
			{
				//打开提示窗口
				iCloudWindowViewModel iCloudWindowVM = new iCloudWindowViewModel(TipType.Note);
				iCloudWindow iCloudwindow = new iCloudWindow();
				iCloudwindow.DataContext = iCloudWindowVM;
				WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();
				if (windowObjM.MainWindowObject != null)
				{
					iCloudwindow.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
				}
				
				iCloudwindow.ShowDialog();
				if (iCloudwindow.IsContinue)
				{
					NoteCleanMethod(IsCharge);
				}
			}
			return isVerifySucceed;
		}
		/// <summary>
		/// 便笺按钮响应事件
		/// </summary>
		void NoteCleanMethod(bool IsCharge)
		{
			PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.NotesViewModel notesVM = new PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.NotesViewModel(_ipod);
			if (InitNoteViewModel(notesVM, IsCharge))
			{
				LogMessager.WriteInfo("----------Note Clean 1---------");
				NotesWindow notesWindow = new NotesWindow();
				notesWindow.DataContext = notesVM;
				WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();
				if (windowObjM.MainWindowObject != null)
				{
					notesWindow.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
				}
				notesWindow.ShowDialog();
				LogMessager.WriteInfo("----------Note Clean 2---------");
			}
		}
		#endregion
		#region 日程
		/// <summary>
		/// 初始化日程模型数据，验证是否有iCloud帐号处理事件
		/// </summary>
		/// <returns></returns>
		bool InitCalendarViewModel(PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.CalendarViewModel calendarvm, bool IsCharge)
		{
			// Same flow for calendars: on continue, CalendarCleanMethod restarts, and this call
			// returns false.
			bool isVerifySucceed = calendarvm.VerifyDeviceOpeniCloudService();
			if (!isVerifySucceed)
			{
				//打开提示窗口
				iCloudWindowViewModel iCloudWindowVM = new iCloudWindowViewModel(TipType.Calendar);
				iCloudWindow iCloudwindow = new iCloudWindow();
				iCloudwindow.DataContext = iCloudWindowVM;
				WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();
				if (windowObjM.MainWindowObject != null)
				{
					iCloudwindow.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
				}
				
				iCloudwindow.ShowDialog();
				if (iCloudwindow.IsContinue)
				{
					CalendarCleanMethod(IsCharge);
				}
			}
			return isVerifySucceed;
		}
		/// <summary>
		///  日程按钮响应事件
		/// </summary>
		void CalendarCleanMethod(bool IsCharge)
		{
			PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.CalendarViewModel calendarVM = new PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.CalendarViewModel(_ipod);

			if (InitCalendarViewModel(calendarVM, IsCharge))
			{
				LogMessager.WriteInfo("----------Calendar Clean 1---------");
				CalendarWindow calendarWindow = new CalendarWindow();
				calendarWindow.DataContext = calendarVM;
				WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();
				if (windowObjM.MainWindowObject != null)
				{
					calendarWindow.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
				}
				calendarWindow.ShowDialog();
				LogMessager.WriteInfo("----------Calendar Clean 2---------");
			}
		}


		#endregion
		#region Apps
		/// <summary>
		/// Apps 按钮响应事件
		/// </summary>
		void AppCleanMethod(bool IsCharge)
		{
			LogMessager.WriteInfo("----------App Clean 1---------");

			// Apps opens with no pre-check of any kind.
			AppManagerWindow AppManagerWindow = new AppManagerWindow();

			PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.AppManagerViewModel AppManagerViewModel = new PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.AppManagerViewModel(_ipod);

			AppManagerWindow.DataContext = AppManagerViewModel;

			WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();

			if (windowObjM.MainWindowObject != null)
			{
				AppManagerWindow.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
			}

			AppManagerWindow.ShowDialog();
			LogMessager.WriteInfo("----------App Clean 2---------");

		}
		#endregion
		#region 媒体修复
		/// <summary>
		/// 媒体修复 按钮响应事件
		/// </summary>
		void MediaRepairMethod(bool IsCharge)
		{
			// The connectivity check decides whether the repair window opens at all; when offline,
			// only the text_id_282 message box is shown.
			if (VerifyIsInternet())
			{
				LogMessager.WriteInfo("----------Media Repair 1---------");

				PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.MediaRepairViewModel mediaCleanViewModel = new PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.MediaRepairViewModel(_ipod);
				MediaRepairWindow mediaCleanWindow = new MediaRepairWindow();
				mediaCleanWindow.DataContext = mediaCleanViewModel;
				WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();
				if (windowObjM.MainWindowObject != null)
				{
					mediaCleanWindow.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
				}
				mediaCleanWindow.ShowDialog();

				mediaCleanViewModel = null;

				LogMessager.WriteInfo("----------Media Repair 2---------");
			}
			else
			{
				string messageTips = LanguageResManager.GetResourceValue("text_id_282");//当前电脑未连接互联网，无法使用媒体文件修复功能！
				OpenMessageWindow(messageTips, ButtonType.Ok);
			}
		}
		#endregion
		#region 媒体整理
		/// <summary>
		/// 媒体媒体整理按钮响应事件
		/// </summary>
		void MediaCleanMethod(bool IsCharge)
		{
			// Same network gate and message as media repair.
			if (VerifyIsInternet())
			{
				LogMessager.WriteInfo("----------Media Clean 1---------");

				MediaCleanWindow mediaCleanWindow = new MediaCleanWindow();
				MediaCleanViewModel mediaCleanViewModel = new MediaCleanViewModel(_ipod);
				mediaCleanWindow.DataContext = mediaCleanViewModel;

				WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();
				if (windowObjM.MainWindowObject != null)
				{
					mediaCleanWindow.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
				}
				mediaCleanWindow.ShowDialog();
				LogMessager.WriteInfo("----------Media Clean 2---------");
			}
			else
			{
				string messageTips = LanguageResManager.GetResourceValue("text_id_282");//当前电脑未连接互联网，无法使用媒体文件修复功能！
				OpenMessageWindow(messageTips, ButtonType.Ok);
			}
		}

		/// <summary>
		/// 验证当前网络状态
		/// </summary>
		/// <returns></returns>
		bool VerifyIsInternet()
		{
			// Starts true, so an exception from the connectivity check is logged at debug level
			// and treated as connected. Only an IsConnected result of false blocks the media
			// tools.
			bool IsNetwork = true;
			try
			{
				VerifyInternet verifyInternet = VerifyInternet.CreateInstence();
				IsNetwork = verifyInternet.IsConnected();
			}
			catch (Exception ex)
			{
				LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Debug);
			}
			return IsNetwork;
		}
		#endregion
		#region 越狱系统垃圾
		/// <summary>
		/// 初始化越狱系统垃圾模型数据，验证设备越狱状态处理事件
		/// </summary>
		/// <returns></returns>
		bool InitJailbreakCleanViewModel(PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.JailbreakCleanViewModel JailbreakCleanVm)
		{
			bool isVerifySucceed = false;
			// A false result shows the text_id_225 message and stops the window from opening, with
			// no retry.
			isVerifySucceed = JailbreakCleanVm.VerifyIosIsJailbreak();

			if (!isVerifySucceed)
			{
				string messageTips = LanguageResManager.GetResourceValue("text_id_225");//未检测到设备已越狱
				OpenMessageWindow(messageTips, ButtonType.Ok);
			}
			return isVerifySucceed;
		}
		/// <summary>
		///  越狱系统垃圾按钮响应事件
		/// </summary>
		void JBSCleanMethod(bool IsCharge)
		{
			PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.JailbreakCleanViewModel JailbreakCleanVm = new PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.JailbreakCleanViewModel(_ipod);

			if (InitJailbreakCleanViewModel(JailbreakCleanVm))
			{
				LogMessager.WriteInfo("----------Jailbreak System Clean 1---------");

				JailbreakCleanWindow jailbreakCleanWindow = new JailbreakCleanWindow();
				jailbreakCleanWindow.DataContext = JailbreakCleanVm;
				WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();
				if (windowObjM.MainWindowObject != null)
				{
					jailbreakCleanWindow.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
				}
				jailbreakCleanWindow.ShowDialog();

				JailbreakCleanVm = null;

				LogMessager.WriteInfo("----------Jailbreak System Clean 2---------");
			}

		}
		#endregion
		#region App瘦身
		/// <summary>
		/// 初始化App瘦身模型数据，验证设备越狱状态处理事件
		/// </summary>
		/// <returns></returns>
		bool InitAppShrinkViewModel(PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.AppShrinkViewModel appShrinkVM)
		{
			bool isVerifySucceed = false;
			// Same gate as the jailbreak system tool, but through AppShrinkViewModel's own
			// jailbreak check.
			isVerifySucceed = appShrinkVM.VerifyIOSIsJailbreaked();

			if (!isVerifySucceed)
			{
				string messageTips = LanguageResManager.GetResourceValue("text_id_225");//未检测到设备已越狱
				OpenMessageWindow(messageTips, ButtonType.Ok);
			}
			return isVerifySucceed;
		}

		/// <summary>
		///  App瘦身按钮响应事件
		/// </summary>
		void AppShrinkMethod(bool IsCharge)
		{
			PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.AppShrinkViewModel appShrinkVM = new PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.AppShrinkViewModel(_ipod);
			
			if (InitAppShrinkViewModel(appShrinkVM))
			{
				LogMessager.WriteInfo("----------App Shrink Clean 1---------");

				AppShrinkWindow appShrinkWindow = new AppShrinkWindow();
				appShrinkWindow.DataContext = appShrinkVM;
				WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();
				if (windowObjM.MainWindowObject != null)
				{
					appShrinkWindow.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
				}
				appShrinkWindow.ShowDialog();

				appShrinkVM = null; 

				LogMessager.WriteInfo("----------App Shrink Clean 2---------");
			}
		}
		#endregion

		#region 图片清理
		/// <summary>
		/// 图片清理按钮响应事件
		/// </summary>
		void PhotoCleanMethod(bool IsCharge)
		{
			LogMessager.WriteInfo("----------Photo Clean 1---------");
			PhotoCleanWindow photoCleanWindow = new PhotoCleanWindow();
			PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.PhotoCleanViewModel PhotoCleanViewModel = new PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.PhotoCleanViewModel(_ipod, IsCharge);
			photoCleanWindow.DataContext = PhotoCleanViewModel;
			WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();
			if (windowObjM.MainWindowObject != null)
			{
				photoCleanWindow.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
			}
			photoCleanWindow.ShowDialog();
			LogMessager.WriteInfo("----------Photo Clean 2---------");

		}
		#endregion
		#region 语音备忘
		/// <summary>
		/// 语音备忘按钮响应事件
		/// </summary>
		void RecordingCleanMethod()
		{
			// Support is read straight from the device info of _ipod. An unsupported device gets
			// the text_id_447 message and no window.
			bool IsSupportRingtone = this._ipod.DeviceInfo.IsSupportRingtone;
			if (IsSupportRingtone)
			{
				LogMessager.WriteInfo("----------Recording Clean 1---------");

				RecordingWindow recordingWindow = new RecordingWindow();
				PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.RecordingViewModel recordingViewModel = new PhoneCleanUI.ViewModel.Window.ToolBoxViewModel.RecordingViewModel(_ipod);


				recordingWindow.DataContext = recordingViewModel;

				WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();
				if (windowObjM.MainWindowObject != null)
				{
					recordingWindow.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
				}
				recordingWindow.ShowDialog();

				LogMessager.WriteInfo("----------Recording Clean 1---------");
			}
			else
			{
				OpenMessageWindow(LanguageResManager.GetResourceValue("text_id_447"),//此功能不支持你的iOS版本，请升级到iOS 8
					ButtonType.Ok);
			}
		}
		#endregion


		/// <summary>
		/// 打开消息提示框
		/// </summary>
		///<param name="MessageTips">消息提示框的标题</param>
		///<param name="buttonType">消息提示框的按钮样式</param>
		bool OpenMessageWindow(string MessageTips, ButtonType buttonType)
		{
			// Shows a modal message box and returns its view model's dialog result once the box
			// closes. The tool methods here ignore the returned value.
			bool isSucceed = false;
			WindowObjectManage windowObjM = WindowObjectManage.CreateInstence();
			MessageViewModel messageViewModel = new MessageViewModel(MessageTips, buttonType);
			MessageView messageView = new MessageView();
			messageView.DataContext = messageViewModel;
			if (windowObjM.MainWindowObject != null)
			{
				messageView.Owner = (System.Windows.Window)windowObjM.MainWindowObject;
			}
			messageView.ShowDialog();
			if (messageViewModel.DiaResult.Value)
			{
				isSucceed = true;
			}
			else
			{
				isSucceed = false;
			}
			return isSucceed;
		}
		#endregion
	}
}
