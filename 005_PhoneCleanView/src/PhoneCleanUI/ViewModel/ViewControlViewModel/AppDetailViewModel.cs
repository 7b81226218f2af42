/*
 * Wraps an AppInfo for binding in the app detail list. The name, key, size and count properties
 * read and write straight through to the wrapped AppInfo, and raise PropertyChanged only when the
 * value actually changes. IsChecked and AppIcon keep their own fields with the same equality
 * guard. The styling and state properties raise on every set. Changes made directly to the
 * AppInfo, not through these setters, are never announced.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using PhoneClean.Model;

namespace PhoneCleanUI.ViewModel.ViewControlViewModel
{
   public class AppDetailViewModel : ViewModelBase
   {
       /// <summary>
       /// Public field; the setters below write into this same object, so any other holder of it
       /// sees those changes.
       /// </summary>
       public AppInfo _appInfo;
       private BitmapSource _appIcon;
       /// <summary>
       /// Left at its default, Visibility.Visible, until set.
       /// </summary>
       private Visibility _checkBoxVisibility;
       /// <summary>
       /// Items start checked.
       /// </summary>
       private bool _isChecked = true;
       /// <summary>
       /// A hex color string, bound as text.
       /// </summary>
       private string _borderBackground = "#F3F3F3";
       private string _scanState = "";
       private string _stateString = "";
       
       /// <summary>
       /// appItem is not null-checked; with null, every forwarded getter throws.
       /// </summary>
       public AppDetailViewModel(AppInfo appItem)
       {
           this._appInfo = appItem;
       }

       public string[] FolderPath {
           get {
               // Returns the array held by the AppInfo; the property is read-only and never raises
               // a change.
               return this._appInfo.ScanFolderPath;
           }
       }
       public string AppName
       {
           get
           {
               return _appInfo.AppName;
           }
           set
           {
               // Setting the same name returns early, so no redundant notification is raised.
               if (value == this._appInfo.AppName)
                   return;
               this._appInfo.AppName = value;
               OnPropertyChanged("AppName");
           }
       }
       public string AppKey
       {
           get
           {
               return _appInfo.AppKey;
           }
           set
           {
               if (value == this._appInfo.AppKey)
                   return;
               this._appInfo.AppKey = value;
               OnPropertyChanged("AppKey");
           }
       }

       public long AppFileSize
       {
           get
           {
               return _appInfo.AppFileSize;
           }
           set
           {
               // Sizes are compared as long values; an equal size causes no notification.
               if (value == this._appInfo.AppFileSize)
                   return;
               this._appInfo.AppFileSize = value;
               OnPropertyChanged("AppFileSize");
           }
       }
       public string StrAppFileSize
       {
           get
           {
               // The display string is stored apart from AppFileSize, and setting either one
               // leaves the other unchanged.
               return this._appInfo.StrAppFileSize;
           }
           set
           {
               if (value == this._appInfo.StrAppFileSize)
                   return;
               this._appInfo.StrAppFileSize = value;
               OnPropertyChanged("StrAppFileSize");
           }
       }
       public int AppFileCount
       {
           get
           {
               return _appInfo.AppFileCount;
           }
           set
           {
               if (value == this._appInfo.AppFileCount)
                   return;
               this._appInfo.AppFileCount = value;
               OnPropertyChanged("AppFileCount");
           }
       }
       public string StrAppFileCount
       {
           get
           {
               // Like StrAppFileSize, this text is kept separate from AppFileCount and not derived
               // from it.
               return this._appInfo.StrAppFileCount;
           }
           set
           {
               if (value == this._appInfo.StrAppFileCount)
                   return;
               this._appInfo.StrAppFileCount = value;
               OnPropertyChanged("StrAppFileCount");
           }
       }

       public bool IsChecked
       {
           get
           {
               return _isChecked;
           }
           set
           {
               if (value == this._isChecked)
                   return;
               this._isChecked = value;
               OnPropertyChanged("IsChecked");
           }
       }
       public BitmapSource AppIcon
       {
           get
           {
               return this._appIcon;
           }
           set
           {
               // BitmapSource values are compared by reference, so a new bitmap with the same
               // pixels still raises the event.
               if (value == this._appIcon)
                   return;
               this._appIcon = value;
               OnPropertyChanged("AppIcon");
           }
       }
       public string BorderBackground
       {
           get {
               return this._borderBackground;
           }
           set {
               // No equality guard: setting the same color again still raises PropertyChanged.
               this._borderBackground = value;
               OnPropertyChanged("BorderBackground");
           }
       }
       public Visibility CheckBoxVisibility
       {
           get {
               return this._checkBoxVisibility;
           }
           set {
               this._checkBoxVisibility = value;
               OnPropertyChanged("CheckBoxVisibility");
           }
       }
       public string ScanState {
           get {
               return this._scanState;
           }
           set {
               // Raises on every set, including repeats of the same value.
               this._scanState = value;
               OnPropertyChanged("ScanState");
           }                
       }
       public string StateString
       {
           get
           {
               return this._stateString;
           }
           // Raises "StateString", so a binding on StateString refreshes when this is set.
           set
           {
               this._stateString = value;
               OnPropertyChanged("StateString");
           }
       }
   }
}
