/*
 * Builds the checkable list of web mail messages for one scan item and keeps that item's clean
 * count in step with the checks. The constructor turns each MailModel's MailMsgList into child
 * rows of MailDataList and takes SourceEmailCount from the models' EmailCount values. Each check
 * method writes the change into the rows and their MailMessage or MailModel. It then recounts
 * checked child rows through UpdateBaseCheckBoxState and ComputeCheckItemCount, which set
 * EmailCount and copy it into the ScanItemModel.
 */
using PhoneCleanUI.Command;
using PhoneCleanUI.DataAccess.DeepClean.SafariWebEmail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
	public class WebMailViewModel : ViewModelBase
	{
		private ScanViewModel _scanVm;

		private ScanItemModel _scanItem;

		private ObservableCollection<MailDataViewModel> _mailDataList = new ObservableCollection<MailDataViewModel>();

		private List<MailModel> _mailModelList;

		/// <summary>
		/// State of the select-all box; starts true, matching the EmailCount set equal to
		/// SourceEmailCount at construction.
		/// </summary>
		private bool _baseCheckBox = true;

		private int _sourceEmailCount;

		private int _emailCount;

		private string _titleName = "";

		private ICommand _backCommand;

		public ObservableCollection<MailDataViewModel> MailDataList
		{
			get
			{
				return this._mailDataList;
			}
			set
			{
				this._mailDataList = value;
				this.OnPropertyChanged("MailDataList");
			}
		}

		public bool BaseCheckBox
		{
			get
			{
				return this._baseCheckBox;
			}
			set
			{
				this._baseCheckBox = value;
				this.OnPropertyChanged("BaseCheckBox");
			}
		}

		public int SourceEmailCount
		{
			get
			{
				return this._sourceEmailCount;
			}
			set
			{
				this._sourceEmailCount = value;
			}
		}

		public int EmailCount
		{
			get
			{
				return this._emailCount;
			}
			set
			{
				this._emailCount = value;
				this.OnPropertyChanged("EmailCount");
			}
		}

		public string TitleName
		{
			get
			{
				return this._titleName;
			}
			set
			{
				this._titleName = value;
				this.OnPropertyChanged("TitleName");
			}
		}

		public WebMailViewModel(List<MailModel> MailModelList, ScanViewModel scanVM, ScanItemModel scanitem)
		{
			this._scanVm = scanVM;
			this._scanItem = scanitem;
			this._mailModelList = MailModelList;
			// Reads ScanName straight away, so a null scanitem throws here, though later methods
			// test _scanItem for null.
			this.TitleName = this._scanItem.ScanName;
			this.CreateMailDataCollection();
		}

		private void CreateMailDataCollection()
		{
			if (this._mailModelList != null && this._mailModelList.Count > 0)
			{
				// Example: models with EmailCount 3 and 2 give SourceEmailCount 5, and EmailCount
				// starts at 5 as if all were checked; this total is read from the models, not
				// counted from MailMsgList.
				this.SourceEmailCount = (from m in this._mailModelList
				select m.EmailCount).Sum();
				this.EmailCount = this.SourceEmailCount;
				using (List<MailModel>.Enumerator enumerator = this._mailModelList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						MailModel item = enumerator.Current;
						if (item.MailMsgList != null && item.MailMsgList.Count > 0)
						{
							foreach (MailMessage mailMessage in item.MailMsgList)
							{
								MailDataViewModel msg = new MailDataViewModel();
								msg.MailMessage = mailMessage;
								// Only child rows are made here; DbGuid and ParentGuid are not
								// set, so they stay 0 on each row.
								msg.IsChildData = true;
								msg.RowHeight = 50;
								if (!string.IsNullOrEmpty(mailMessage.Subject))
								{
									// Prefixes the subject for display; a null or empty subject
									// stays empty instead of showing a bare label.
									msg.Subject = string.Format("Subject: {0}", mailMessage.Subject);
								}
								else
								{
									msg.Subject = "";
								}
								msg.FromEmailAddress = mailMessage.FromEmail;
								msg.ToEmailAddress = mailMessage.ToEmail;
								msg.ReceivedDate = mailMessage.ReceivedDateStr;
								msg.EmailType = mailMessage.EmailDBType;
								msg.ParentContentVisible = Visibility.Collapsed;
								msg.ChildContentVisible = Visibility.Visible;
								this.MailDataList.Add(msg);
							}
						}
					}
				}
			}
		}

		public ICommand BackCommand
		{
			get
			{
				return new RelayCommand(delegate(object param)
				{
					this.BackScanCompleteView();
				});
			}
			set
			{
				this._backCommand = value;
			}
		}

		private void BackScanCompleteView()
		{
			if (this._scanVm != null)
			{
				// Hands control back to the ScanViewModel's animations; nothing happens when no
				// scan view model was given.
				this._scanVm.StartAnimation(0);
				this._scanVm.StartListTitleBg(700.0);
			}
		}

		public void ControlListViewExpandShrink(MailDataViewModel mailitem, Visibility visibility)
		{
			// Applies the visibility to every row whose ParentGuid equals the item's DbGuid; the
			// item's own row is left unchanged.
			int dbId = mailitem.DbGuid;
			IEnumerable<MailDataViewModel> enumerable = from c in this.MailDataList
			where c.ParentGuid == dbId
			select c;
			if (enumerable != null && enumerable.Count<MailDataViewModel>() > 0)
			{
				using (IEnumerator<MailDataViewModel> enumerator = enumerable.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						MailDataViewModel item = enumerator.Current;
						item.ContentRowVisible = visibility;
					}
				}
			}
		}

		public void BaseCheckBoxMethod(bool isChecked)
		{
			if (this.MailDataList != null && this.MailDataList.Count > 0)
			{
				foreach (MailDataViewModel current in this.MailDataList)
				{
					// Child rows carry the check into their MailMessage, other rows into their
					// MailModel as a definite true or false.
					if (current.IsChildData)
					{
						if (current.MailMessage != null)
						{
							current.MailMessage.IsChecked = isChecked;
						}
					}
					else if (current.MailModelItem != null)
					{
						current.MailModelItem.IsChecked = new bool?(isChecked);
					}
					current.IsChecked = new bool?(isChecked);
				}
				// Checking all restores the full source total; unchecking all sets the count to
				// zero through ComputeCheckItemCount. Size is always written as 0 for mail.
				if (isChecked)
				{
					this.EmailCount = this.SourceEmailCount;
					if (this._scanItem != null)
					{
						this._scanItem.CleanFileCount = this.EmailCount;
						this._scanItem.CleanFileSize = 0L;
						this._scanItem.FileCountText = this.EmailCount.ToString();
					}
				}
				else
				{
					this.ComputeCheckItemCount(null);
				}
			}
		}

		public void UpdateBaseCheckBoxState()
		{
			// Counts only checked child rows; a null IsChecked counts as unchecked through
			// GetValueOrDefault.
			IEnumerable<MailDataViewModel> enumerable = from m in this.MailDataList
			where m.IsChecked.GetValueOrDefault() == true && m.IsChildData
			select m;
			if (enumerable != null && enumerable.Count<MailDataViewModel>() > 0)
			{
				// Example: with SourceEmailCount 5, five checked child rows set BaseCheckBox true
				// and EmailCount 5; four set it false and EmailCount 4.
				if (this.SourceEmailCount == enumerable.Count<MailDataViewModel>())
				{
					this.BaseCheckBox = true;
				}
				else
				{
					this.BaseCheckBox = false;
				}
				this.ComputeCheckItemCount(enumerable);
			}
			else
			{
				this.BaseCheckBox = false;
				this.ComputeCheckItemCount(null);
			}
		}

		public void ControlParentCheckBoxState(int parentGuid)
		{
			if (this.MailDataList != null && this.MailDataList.Count > 0)
			{
				// First throws InvalidOperationException when no row has this DbGuid, so the
				// caller must pass the key of a listed row.
				MailDataViewModel mailDataViewModel = (from m in this.MailDataList
				where m.DbGuid == parentGuid
				select m).First<MailDataViewModel>();
				if (mailDataViewModel != null)
				{
					IEnumerable<MailDataViewModel> enumerable = from m in this.MailDataList
					where m.ParentGuid == parentGuid && m.IsChecked.GetValueOrDefault() == true
					select m;
					if (enumerable != null && enumerable.Count<MailDataViewModel>() > 0)
					{
						// Example: a parent with MailCount 3 becomes true with 3 checked children,
						// null with 1 or 2, and false with none; the same value goes into its
						// MailModel.
						if (enumerable.Count<MailDataViewModel>() == mailDataViewModel.MailCount)
						{
							mailDataViewModel.IsChecked = new bool?(true);
							if (mailDataViewModel.MailModelItem != null)
							{
								mailDataViewModel.MailModelItem.IsChecked = new bool?(true);
							}
						}
						else
						{
							mailDataViewModel.IsChecked = null;
							if (mailDataViewModel.MailModelItem != null)
							{
								mailDataViewModel.MailModelItem.IsChecked = null;
							}
						}
					}
					else
					{
						mailDataViewModel.IsChecked = new bool?(false);
						if (mailDataViewModel.MailModelItem != null)
						{
							mailDataViewModel.MailModelItem.IsChecked = new bool?(false);
						}
					}
				}
				this.UpdateBaseCheckBoxState();
			}
		}

		public void ControlChildCheckBoxState(int DbGuid, bool IsChecked)
		{
			// Sets every child of the given parent to the new check, row and MailMessage alike;
			// with no children nothing changes and totals are not recounted.
			IEnumerable<MailDataViewModel> enumerable = from m in this.MailDataList
			where m.ParentGuid == DbGuid
			select m;
			if (enumerable != null && enumerable.Count<MailDataViewModel>() > 0)
			{
				foreach (MailDataViewModel current in enumerable)
				{
					if (IsChecked)
					{
						current.IsChecked = new bool?(true);
						if (current.MailMessage != null)
						{
							current.MailMessage.IsChecked = IsChecked;
						}
					}
					else
					{
						current.IsChecked = new bool?(false);
						if (current.MailMessage != null)
						{
							current.MailMessage.IsChecked = IsChecked;
						}
					}
				}
				this.UpdateBaseCheckBoxState();
			}
		}

		private void ComputeCheckItemCount(IEnumerable<MailDataViewModel> CheckMailDataList)
		{
			// Takes the count of the passed rows, or 0 for null or empty, and copies it into the
			// scan item as its clean count and count text.
			if (CheckMailDataList != null && CheckMailDataList.Count<MailDataViewModel>() > 0)
			{
				this.EmailCount = CheckMailDataList.Count<MailDataViewModel>();
			}
			else
			{
				this.EmailCount = 0;
			}
			if (this._scanItem != null)
			{
				this._scanItem.CleanFileCount = this.EmailCount;
				this._scanItem.CleanFileSize = 0L;
				this._scanItem.FileCountText = this.EmailCount.ToString();
			}
		}
	}
}
