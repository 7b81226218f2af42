/*
 * Represents one selectable entry in the language window: its language code, folder name, flag
 * image path, resource file path and selection state. Every property except the fixed resource
 * path raises change notification.
 */
namespace PhoneCleanView.ViewModel.Windows
{
   public class LanguageDetailViewModel : ViewModelBase
    {
       /// <summary>
       /// StationName becomes LanguageName, the code matched against the saved culture, such as
       /// "en-us" taken from a file named en-us.xaml.
       /// </summary>
       public LanguageDetailViewModel(string StationName, string FlagPath, string ResourcePath)
       {
           this.LanguageName = StationName;
           this.FlagImgSource = FlagPath;
           this.ResourcePath = ResourcePath;
       }

       #region member
       /// <summary>
       /// Defaults to English until the language window overwrites it with the name of the folder
       /// where the entry was found; the built-in fallback entry keeps the default.
       /// </summary>
       private string _countryName = "English";
       private string _languageName = "";
       private string _flagImgSource;
       private bool _isSelected;
       #endregion

       #region Property

       public string CountryName
       {
           get { return this._countryName; }
           set 
           { 
               this._countryName = value;
               this.OnPropertyChanged("CountryName");
            }
       }

       public string LanguageName
       {
           get { return this._languageName; }
           set 
           { 
               this._languageName = value;
               this.OnPropertyChanged("LanguageName");
            }
       }

       public string FlagImgSource
       {
           get { return this._flagImgSource; }
           set 
           { 
               this._flagImgSource = value;
               this.OnPropertyChanged("FlagImgSource");
            }
       }

       public string ResourcePath { get; private set; }

       public bool IsSelected 
       { 
           get { return this._isSelected; }
           set 
           {
               this._isSelected = value; 
               this.OnPropertyChanged("IsSelected"); 
            }
       }
       #endregion
   }
}
