using System.Collections.Generic;
using System.Linq;
using ImobiePodLib;
using PhoneClean.Model.Entity;
using JunkMediaRepository = PhoneClean.Model.ModelAccess.JunkMediaRepository;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// A media file no library track points at.
    /// </summary>
    public class MediaFileViewModel : ViewModelBase
    {
        /// <summary>
        /// New items start checked, so a clean removes every listed file unless it is unticked.
        /// </summary>
        private bool _isChecked = true;
        public bool IsChecked { get { return _isChecked; } set { _isChecked = value; OnPropertyChanged("IsChecked"); } }
        public MediaInfo Media { get; set; }
    }

    /// <summary>
    /// The media clean tool: media files left in the music folders without a library track.
    /// </summary>
    public class MediaCleanViewModel : ToolListViewModel<MediaFileViewModel>
    {
        public MediaCleanViewModel(IPod ipod)
            : base(ipod)
        {
            // The read starts as soon as the tool is built and fills the list later, on the UI
            // thread.
            ReadJunkMedia();
        }

        protected override bool? IsItemChecked(MediaFileViewModel item)
        {
            return item.IsChecked;
        }

        protected override void SetItemChecked(MediaFileViewModel item, bool isChecked)
        {
            item.IsChecked = isChecked;
        }

        public void ReadJunkMedia()
        {
            RunInBackground(() =>
            {
                List<MediaFileViewModel> medias = new List<MediaFileViewModel>();
                JunkMediaRepository repository = new JunkMediaRepository(_ipod);
                // Collects each file the repository reports while GetJunkMedias runs. The list
                // reaches the UI only after that call returns.
                repository.JunkMediaEvent += media => medias.Add(new MediaFileViewModel { Media = media });
                repository.GetJunkMedias();
                ShowItems(medias, ToolboxViewType.MediaClean);
            });
        }

        public void DeleteCheckedMedia()
        {
            JunkMediaRepository repository = new JunkMediaRepository(_ipod);
            // ToList takes a snapshot, because items are removed from ItemList inside the loop.
            foreach (MediaFileViewModel item in ItemList.Where(i => i.IsChecked).ToList())
            {
                repository.DeleteFile(item.Media.FilePath);
                ItemList.Remove(item);
            }
            UpdateBaseCheckbox();
        }
    }
}
