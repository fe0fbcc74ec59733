/*
 * Wraps one service level entry for display and titles the page after it. The video command raises
 * OpenVideo with the entry's link and leaves the opening to whoever handles the event.
 */
using System;
using System.Windows.Input;
using Common.Utilities;
using Common.ViewModels;
using HelpDesk.Models;

namespace HelpDesk.ViewModels
{
    public class ServiceLevelItemViewModel : ViewModelBase
    {
        private ServiceLevelItem _item;
        public ServiceLevelItem Item
        {
            get => _item;
            set
            {
                // ServiceLevelItem does not override Equals, so this compares references.
                if (object.Equals(_item, value))
                    return;

                _item = value;
                OnPropertyChanged();
            }
        }

        public event EventHandler<string> OpenVideo;

        public ICommand OpenVideoCommand { get; }

        public ServiceLevelItemViewModel(ServiceLevelItem item)
        {
            PageTitle = item.Title;
            Item = item;

            OpenVideoCommand = new ClickCommand(OnOpenVideo);
        }

        private void OnOpenVideo()
        {
            // The link is passed as given, which may be null when the item has none.
            OpenVideo?.Invoke(this, Item.VideoLink);
        }
    }
}
