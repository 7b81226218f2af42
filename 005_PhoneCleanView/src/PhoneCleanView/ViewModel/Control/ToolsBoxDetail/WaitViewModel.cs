/*
 * Drives a wait panel that switches between three states (waiting, complete and no data) through
 * three Visibility properties. SetRestartMessage, SetCompleteMessage and SetNoDataMessage each
 * make exactly one of them visible. The no-data path also clears BaseMessage and closes
 * ParentWindow on the UI thread. SetWaitTipsMessage only replaces BaseMessage.
 */
using System.Windows;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
	public class WaitViewModel : ViewModelBase
	{
		private Window _parentWindow;

		private string _baseMessage = "";

		private string _tipsMessage = "";

		private Visibility _noDataVisible = Visibility.Collapsed;

		private Visibility _completeVisible = Visibility.Collapsed;

		/// <summary>
		/// Has no initializer, so it starts as the enum's default, Visibility.Visible, and the wait
		/// panel shows before any state method runs.
		/// </summary>
		private Visibility _waitVisible;

		public Window ParentWindow
		{
			get
			{
				return _parentWindow;
			}
			set
			{
				_parentWindow = value;
			}
		}

		public string BaseMessage
		{
			get
			{
				return _baseMessage;
			}
			set
			{
				_baseMessage = value;
				OnPropertyChanged("BaseMessage");
			}
		}

		public string TipsMessage
		{
			get
			{
				return _tipsMessage;
			}
			set
			{
				_tipsMessage = value;
				OnPropertyChanged("TipsMessage");
			}
		}

		public Visibility NoDataVisible
		{
			get
			{
				return _noDataVisible;
			}
			set
			{
				_noDataVisible = value;
				OnPropertyChanged("NoDataVisible");
			}
		}

		public Visibility CompleteVisible
		{
			get
			{
				return _completeVisible;
			}
			set
			{
				_completeVisible = value;
				OnPropertyChanged("CompleteVisible");
			}
		}

		public Visibility WaitVisible
		{
			get
			{
				return _waitVisible;
			}
			set
			{
				_waitVisible = value;
				OnPropertyChanged("WaitVisible");
			}
		}

		public void SetNoDataMessage(ToolboxViewType toolboxViewType)
		{
			WaitVisible = Visibility.Collapsed;
			CompleteVisible = Visibility.Collapsed;
			NoDataVisible = Visibility.Visible;
			BaseMessage = "";
			OpenTipsMessageWindow(toolboxViewType);
		}

		/// <summary>
		/// Clears the tips and shows only the wait panel.
		/// </summary>
		public void SetRestartMessage()
		{
			TipsMessage = "";
			WaitVisible = Visibility.Visible;
			CompleteVisible = Visibility.Collapsed;
			NoDataVisible = Visibility.Collapsed;
		}

		private void OpenTipsMessageWindow(ToolboxViewType toolboxViewType)
		{
			// Invoke runs the close on the UI thread, so this step also works when
			// SetNoDataMessage is called from a worker thread; nothing happens when no parent
			// window is set.
			Application.Current.Dispatcher.Invoke(delegate
			{
				if (ParentWindow != null)
				{
					ParentWindow.Close();
				}
			});
		}

		public void SetCompleteMessage()
		{
			WaitVisible = Visibility.Collapsed;
			CompleteVisible = Visibility.Visible;
			NoDataVisible = Visibility.Collapsed;
		}

		public void SetWaitTipsMessage(string message)
		{
			BaseMessage = message;
		}
	}
}
