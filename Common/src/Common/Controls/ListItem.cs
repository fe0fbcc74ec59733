/*
 * Bindable model for one list row. Every property setter stores its value and raises
 * PropertyChanged with its own name, so cells bound to it refresh. Navigate and Checked also
 * announce Accessory, making bound cells re-read it. The Accessory getter then derives the
 * accessory type and, as a side effect, writes AccessoryImage and ShowAccessory, which raise their
 * own notifications. Setters notify even when the value is unchanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Common.Annotations;
using Common.Extensions;
using Xamarin.Forms;

namespace Common.Controls
{
    /// <summary>
    /// Represents an item for a list page.
    /// </summary>
    public class ListItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// ID, MatchName, SearchString, OrderByString and Data are plain auto properties; changing
        /// them raises no notification, so bound views do not update.
        /// </summary>
        public int ID { get; set; }

        public string MatchName { get; set; }

        public string SearchString { get; set; }

        public string OrderByString { get; set; }

        public object Data { get; set; }

        /// <summary>
        /// Determines whether or not the item navigates to a page or provides a callback.
        /// </summary>
        private bool _Navigate;

        public bool Navigate
        {
            get { return _Navigate; }
            set
            {
                _Navigate = value;
                OnPropertyChanged();
                // Accessory is derived from Navigate, so bound cells must be told to read it
                // again.
                OnPropertyChanged("Accessory");
            }
        }

        /// <summary>
        /// The name of the item.
        /// </summary>
        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// A detail for the item. Generally displayed opposite of the name label.
        /// </summary>
        private string _Detail;

        public string Detail
        {
            get { return _Detail; }
            set { _Detail = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The image for the item.
        /// </summary>
        private ImageSource _Image;

        public ImageSource Image
        {
            get { return _Image; }
            set { _Image = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Determines whether or not the cell is busy. Intended to be true when within the selection callback.
        /// </summary>
        private bool _IsBusy;

        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                _IsBusy = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Determines whether or not the cell is checked. Determines checkmark accessory type.
        /// </summary>
        private bool _Checked;

        public bool Checked
        {
            get { return _Checked; }
            set
            {
                _Checked = value;
                OnPropertyChanged();
                OnPropertyChanged("Accessory");
            }
        }

        /// <summary>
        /// Navigate takes precedence over Checked. For example, Navigate false and Checked true
        /// gives Checkmark with "Checkmark.png" and ShowAccessory true. Both true gives
        /// DisclosureIndicator with "DisclosureArrow.png". Both false gives None and ShowAccessory
        /// false. Within this class, only this getter assigns AccessoryImage and ShowAccessory, so
        /// they are refreshed only when it is read.
        /// </summary>
        public AccessoryType Accessory
        {
            get
            {
                var accessory = AccessoryType.None;
                var image = (ImageSource)"";

                if (Navigate)
                {
                    accessory = AccessoryType.DisclosureIndicator;
                    image = "DisclosureArrow.png";
                }
                else if (Checked)
                {
                    accessory = AccessoryType.Checkmark;
                    image = "Checkmark.png";
                }

                AccessoryImage = image;
                ShowAccessory = accessory != AccessoryType.None;
                return accessory;
            }
        }

        /// <summary>
        /// Determines whether or not the accessory image should be shown.
        /// </summary>
        private bool _ShowAccessory;

        public bool ShowAccessory
        {
            get { return _ShowAccessory; }
            set
            {
                _ShowAccessory = value;
                OnPropertyChanged();
            }

        }

        /// <summary>
        /// Determines what image the accessory uses.
        /// </summary>
        private ImageSource _AccessoryImage;

        public ImageSource AccessoryImage
        {
            get { return _AccessoryImage; }
            set
            {
                _AccessoryImage = value;
                OnPropertyChanged();
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
