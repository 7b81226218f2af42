/*
 * Base for detail panes. It stores the parent item a pane shows, copies the item's name, image and
 * description into bindable properties, and switches between a data view and a no-data message.
 * Subclasses read ParentItemVM and override ChangeCheckBoxState. Listeners of
 * NoticeLangUpdateEvent are called after the texts are reset.
 */
using PhoneCleanView.Utilities;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PhoneCleanView.ViewModel.Control.Details {
    public class BaseDetailViewModel : ViewModelBase {

        /// <summary>
        /// Public field with no notification. SetItemDetailInfo and ResetItemNameAndDescription
        /// both overwrite it, even with null.
        /// </summary>
        public ParentItemViewModel ParentItemVM;

        public delegate void NoticeLangUpdateHandler();

        public event NoticeLangUpdateHandler NoticeLangUpdateEvent;

        private string _itemName = "";
        public string ItemName {
            get { return _itemName; }
            set { _itemName = value;
                OnPropertyChanged("ItemName");
            }
        }

        private BitmapSource _itemImgPath;
        public BitmapSource ItemImgPath {
            get { return _itemImgPath; }
            set { _itemImgPath = value;
                OnPropertyChanged("ItemImgPath");
            }
        }

        private string _itemDescription = "";
        public string ItemDescription {
            get { return _itemDescription; }
            set { _itemDescription = value;
                OnPropertyChanged("ItemDescription");
            }
        }

        /// <summary>
        /// Starts as Visible, the enum's zero value, while NoDataBorderVisual starts as Collapsed,
        /// so the data view shows until SetShowNoDataBorder changes it.
        /// </summary>
        private global::System.Windows.Visibility _dataBorderVisual;
        public global::System.Windows.Visibility DataBorderVisual {
            get { return _dataBorderVisual; }
            set { _dataBorderVisual = value;
                OnPropertyChanged("DataBorderVisual");
            }
        }

        private global::System.Windows.Visibility _noDataBorderVisual = Visibility.Collapsed;
        public global::System.Windows.Visibility NoDataBorderVisual {
            get { return _noDataBorderVisual; }
            set { _noDataBorderVisual = value;
                OnPropertyChanged("NoDataBorderVisual");
            }
        }

        private string _noTitleMessage = "";
        public string NoTitleMessage {
            get { return _noTitleMessage; }
            set { _noTitleMessage = value;
                OnPropertyChanged("NoTitleMessage");
            }
        }

        private string _noMessage = "";
        public string NoMessage {
            get { return _noMessage; }
            set { _noMessage = value;
                OnPropertyChanged("NoMessage");
            }
        }

        /// <summary>
        /// 设置要显示的界面信息
        /// </summary>
        /// <param name="parentItemVM"></param>
        public void SetItemDetailInfo(ParentItemViewModel parentItemVM) {
            // A null parent is stored, but the old name, image and description stay on screen.
            this.ParentItemVM = parentItemVM;
            if (parentItemVM != null) {
                ItemName = parentItemVM.ScanName;
                ItemImgPath = parentItemVM.ItemSourceImg;
                ItemDescription = parentItemVM.Description;
            }
        }

        /// <summary>
        /// Works like SetItemDetailInfo, except that the image is left unchanged and
        /// NoticeLangUpdateEvent fires afterwards, even for a null parent.
        /// </summary>
        public void ResetItemNameAndDescription(ParentItemViewModel parentItemVM) {
            this.ParentItemVM = parentItemVM;
            if (parentItemVM != null) {
                ItemName = parentItemVM.ScanName;
                ItemDescription = parentItemVM.Description;
            }
            if (NoticeLangUpdateEvent != null)
                NoticeLangUpdateEvent();
        }

        /// <summary>
        /// With isData false, the method fills the no-data text, passing title as the resource
        /// format's argument, and shows only the no-data border. With true, it shows only the data
        /// border and leaves the old texts in place.
        /// </summary>
        public void SetShowNoDataBorder(string title, bool isData) {
            if (isData == false) {
                NoMessage = string.Format(LangResManager.GetResourceValue("IMB_NoData_Prompt"), title);
                NoTitleMessage = title;
                NoDataBorderVisual = Visibility.Visible;
                DataBorderVisual = Visibility.Collapsed;

                return;
            }
            NoDataBorderVisual = Visibility.Collapsed;
            DataBorderVisual = Visibility.Visible;
        }

        //刷新父项的复选框状态
        public virtual void ChangeCheckBoxState(ParentItemViewModel parentItemVM) {
        }

    }
}
