/*
 * Binds one media file's details to a list row. Four properties read and write straight through to
 * the wrapped MediaInfo, so edits land in that shared entity. Check state, border color, check box
 * visibility and scan state live only here. Each wrapped setter and IsChecked returns early on an
 * unchanged value and otherwise raises a change notification, while the other local setters always
 * notify.
 */
using PhoneClean.Model.Entity;
using System;
using System.Windows;

using PhoneClean.Model.Entity;

namespace PhoneCleanUI.ViewModel.ViewControlViewModel
{
    public class MediaDetailViewModel : ViewModelBase
    {
        private MediaInfo _mediaItem = null;

        /// <summary>
        /// The item is stored as given; every wrapped property dereferences it, so it must not be
        /// null.
        /// </summary>
        public MediaDetailViewModel(MediaInfo mediaItem)
        {
            _mediaItem = mediaItem;
        }

        public String MediaName
        {
            get { return _mediaItem.FileName; }
            set
            {
                if (value == _mediaItem.FileName)
                    return;
                _mediaItem.FileName = value;
                base.OnPropertyChanged(() => this.MediaName);
            }
        }

        /// <summary>
        /// FileSize exposes the entity's numeric MediaFileSize, while MediaFileSize below exposes
        /// the entity's text FileSize.
        /// </summary>
        public long FileSize
        {
            get { return _mediaItem.MediaFileSize; }
            set
            {
                if (value == _mediaItem.MediaFileSize)
                    return;
                _mediaItem.MediaFileSize = value;
                base.OnPropertyChanged(() => this.FileSize);
            }
        }

        public string MediaFileSize
        {
            get { return _mediaItem.FileSize; }
            set
            {
                if (value == _mediaItem.FileSize)
                    return;
                _mediaItem.FileSize = value;
                base.OnPropertyChanged(() => this.MediaFileSize);
            }
        }

        public String MediaFilePath 
        {
            get { return _mediaItem.FilePath; }
            set
            {
                if (value == _mediaItem.FilePath)
                    return;
                _mediaItem.FilePath = value;
                base.OnPropertyChanged(() => this.MediaFilePath);
            }
        }

        /// <summary>
        /// New rows start checked.
        /// </summary>
        private bool _isChecked = true;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value == _isChecked)
                    return;
                _isChecked = value;
                base.OnPropertyChanged(() => this.IsChecked);
            }
        }

        private string _borderBackground = "#F3F3F3";
        public string BorderBackground
        {
            get { return _borderBackground; }
            set
            {
               _borderBackground = value;
                base.OnPropertyChanged(() => this.BorderBackground);
            }
        }


        /// <summary>
        /// Stays at the enum default, which is Visible, until a caller sets it.
        /// </summary>
        private Visibility _checkBoxVisibility;
        public Visibility CheckBoxVisibility
        {
            get { return _checkBoxVisibility; }
            set
            {
                _checkBoxVisibility = value;
                base.OnPropertyChanged(() => this.CheckBoxVisibility);
            }
        }

        private string _scanState = "";
        public string ScanState
        {
            get { return _scanState; }
            set 
            { 
             _scanState = value;
             base.OnPropertyChanged(() => this.ScanState);
            }
        }
    }
}
