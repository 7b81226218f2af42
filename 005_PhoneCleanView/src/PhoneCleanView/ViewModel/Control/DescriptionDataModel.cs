/*
 * Holds one entry of a description list as bindable properties: an image path, a title, a
 * description and a margin. Each setter stores the value and then raises a change notification
 * through the base class under the property's own name, on every assignment, even of an equal
 * value.
 */
using System.Windows;

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    ///     DescriptionDataModel
    /// </summary>
    public class DescriptionDataModel : ViewModelBase
    {
        /// <summary>
        /// Text fields start as empty strings, so readers get "" rather than null before the first
        /// assignment.
        /// </summary>
        private string _imagePath = "";

        /// <summary>
        ///     Gets or sets ImagePath
        /// </summary>
        public string ImagePath
        {
            get
            {
                return this._imagePath;
            }
            set
            {
                this._imagePath = value;
                this.OnPropertyChanged("ImagePath");
            }
        }

        private string _itemTitle = "";

        /// <summary>
        ///     Gets or sets ItemTitle
        /// </summary>
        public string ItemTitle
        {
            get
            {
                return this._itemTitle;
            }
            set
            {
                this._itemTitle = value;
                this.OnPropertyChanged("ItemTitle");
            }
        }

        private string _description = "";

        /// <summary>
        ///     Gets or sets Description
        /// </summary>
        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
                this.OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// The default margin is 54 on the right and 0 on the other sides. DescriptionViewModel
        /// sets it to 0 only on the final entry of each list it builds, so there is a gap between
        /// entries but none after the last one.
        /// </summary>
        private Thickness _itemThickness = new Thickness(0, 0, 54, 0);

        /// <summary>
        ///     Gets or sets ItemThickness
        /// </summary>
        public Thickness ItemThickness
        {
            get
            {
                return this._itemThickness;
            }
            set
            {
                this._itemThickness = value;
                this.OnPropertyChanged("ItemThickness");
            }
        }
    }
}
