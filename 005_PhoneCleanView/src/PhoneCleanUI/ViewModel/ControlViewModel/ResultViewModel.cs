/*
 * Drives the result screen shown after cleaning: it lists the cleaned items with their totals and
 * moves back to the device options or on to deep clean through the shared FrameSliderAnimation.
 * The constructor registers this view model on the WindowObjectManage singleton as ResultVM and
 * marks ResultView as the current view. It then refreshes the device info and fills
 * CleanResultList on the UI dispatcher. Leaving the screen through backView or StartDeepClean may
 * first close the browser window held in WindowObjectManage.wbo.
 */
using ImobiePodLib;
using PhoneCleanUI.Animation;
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View;
using PhoneCleanUI.View.Control;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.ViewModel.ControlViewModel
{
	public class ResultViewModel : ViewModelBase
	{
		public IPod ipodObject;

		private FrameSliderAnimation frameSlider;

		private ObservableCollection<CleanDataModel> _cleanResultList = new ObservableCollection<CleanDataModel>();

		public ResultControl resultObject;

		private ICommand _backCommand;

		private int _totalCount;

		private long _totalSize;

		public ScanType ScanResult = ScanType.None;

		public ObservableCollection<CleanDataModel> CleanResultList
		{
			get
			{
				return this._cleanResultList;
			}
			set
			{
				this._cleanResultList = value;
				this.OnPropertyChanged("CleanResultList");
			}
		}

		public ICommand BackCommand
		{
			get
			{
				return new RelayCommand(delegate(object param)
				{
					this.backView();
				});
			}
			set
			{
				this._backCommand = value;
			}
		}

		public int TotalCount
		{
			get
			{
				return this._totalCount;
			}
			set
			{
				this._totalCount = value;
				this.OnPropertyChanged("TotalCount");
			}
		}

		public long TotalSize
		{
			get
			{
				return this._totalSize;
			}
			set
			{
				this._totalSize = value;
				this.OnPropertyChanged("TotalSize");
			}
		}

		public ResultViewModel(List<CleanDataModel> cleanDataList, ScanType scanType)
		{
			LogMessager.WriteInfo("===================================Enter PhoneClean - 3 Result View===================================");
			WindowObjectManage windowObjectManage = WindowObjectManage.CreateInstence();
			this.ScanResult = scanType;
			this.ipodObject = windowObjectManage.GetSelectDevicePodObject();
			windowObjectManage.StayView = CurrentStayView.ResultView;
			windowObjectManage.ResultVM = this;
			if (windowObjectManage.MainViewModelObject != null)
			{
				windowObjectManage.MainViewModelObject.IsScanView = false;
			}
			// frameSlider must be assigned before RefreshDeviceInfo, which reads its FrameView.
			this.frameSlider = FrameSliderAnimation.CreateInstence();
			this.RefreshDeviceInfo();
			this.CreateResultList(cleanDataList);
		}

		private void CreateResultList(List<CleanDataModel> cleanDataList)
		{
			if (cleanDataList != null && cleanDataList.Count > 0)
			{
				// Enumerable.Sum over int and long throws OverflowException rather than wrapping
				// if a total exceeds its type.
				this.TotalCount = (from c in cleanDataList
				select c.CleanItemCount).Sum();
				this.TotalSize = (from c in cleanDataList
				select c.CleanItemSize).Sum();
				using (List<CleanDataModel>.Enumerator enumerator = cleanDataList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						CleanDataModel item = enumerator.Current;
						// Dispatcher.Invoke runs each add synchronously on the dispatcher's
						// thread, so the ObservableCollection changes there and items keep the
						// list's order.
						Application.Current.Dispatcher.Invoke(new Action(delegate
						{
							this.CleanResultList.Add(item);
						}), new object[0]);
					}
					// Returns after a non-empty list, so the zero totals below apply only to a
					// null or empty list.
					return;
				}
			}
			this.TotalSize = 0L;
			this.TotalCount = 0;
		}

		public void CloseWebBrowse()
		{
			WindowObjectManage windowObjectManage = WindowObjectManage.CreateInstence();
			if (windowObjectManage.wbo != null)
			{
				try
				{
					LogMessager.WriteInfo("Close Result View Like WebBrowse");
					// IsCleanBrowse is set before CleanLocationChanged and Close run; any
					// exception from them is logged and swallowed, so leaving the view goes on.
					windowObjectManage.IsCleanBrowse = true;
					windowObjectManage.wbo.CleanLocationChanged();
					windowObjectManage.wbo.Close();
				}
				catch (Exception ex)
				{
					LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
				}
			}
		}

		private void backView()
		{
			this.CloseWebBrowse();
			LogMessager.WriteInfo("[Result View] Back Device View");
			// The handler runs when the slide back to the options view completes and resets the
			// device frame's button state.
			this.frameSlider.AnimationCompleteEvent += new FrameSliderAnimation.AnimationCompleteHandler(this.frameSlider_AnimationCompleteEvent);
			this.frameSlider.ReturnFirstView(true);
			this.frameSlider.StartSliderAnimation(this.frameSlider.FrameViewStruce.OptionsView);
			SliderAnimation sliderAnimation = SliderAnimation.CreateInstence();
			sliderAnimation.StartSliderBottomBorderAnimation();
		}

		private void frameSlider_AnimationCompleteEvent()
		{
			DeviceFrameView frameView = this.frameSlider.FrameView;
			if (frameView != null)
			{
				frameView.SetButtonInteriorImage();
				if (frameView.DataContext != null)
				{
					DeviceFrameViewModel deviceFrameViewModel = frameView.DataContext as DeviceFrameViewModel;
					if (deviceFrameViewModel != null)
					{
						deviceFrameViewModel.DeviceBtnImg = "/Resources/Image/DeviceImage/device_button.png";
						// The device button is enabled only with more than one menu entry;
						// ScanControlView is cleared either way once a DeviceFrameViewModel is
						// found.
						if (deviceFrameViewModel.MenuCollection != null && deviceFrameViewModel.MenuCollection.Count > 1)
						{
							deviceFrameViewModel.IsDeviceBtnEnabled = true;
						}
						deviceFrameViewModel.ScanControlView = null;
					}
				}
			}
		}

		public void StartDeepClean(bool isCloseBrowse)
		{
			if (isCloseBrowse)
			{
				this.CloseWebBrowse();
			}
			FrameSliderAnimation frameSliderAnimation = FrameSliderAnimation.CreateInstence();
			DeviceFrameView frameView = frameSliderAnimation.FrameView;
			// Deep scan options are loaded and placed into illusionContent before
			// StartSliderToDeepClean is called.
			OptionsContentViewModel optionsContentViewModel = new OptionsContentViewModel();
			optionsContentViewModel.LoadOptionsContentViewData(ScanType.Deep);
			frameView.illusionContent.Content = optionsContentViewModel;
			frameSliderAnimation.StartSliderToDeepClean();
		}

		private void RefreshDeviceInfo()
		{
			if (this.frameSlider.FrameView != null)
			{
				// Invoke blocks until the refresh finishes on the UI thread; nothing happens when
				// the frame view has no DeviceFrameViewModel.
				Application.Current.Dispatcher.Invoke(new Action(delegate
				{
					DeviceFrameView frameView = this.frameSlider.FrameView;
					if (frameView.DataContext != null)
					{
						DeviceFrameViewModel deviceFrameViewModel = frameView.DataContext as DeviceFrameViewModel;
						if (deviceFrameViewModel != null)
						{
							deviceFrameViewModel.RefreshDeviceInfoMethod();
						}
					}
				}), new object[0]);
			}
		}
	}
}
