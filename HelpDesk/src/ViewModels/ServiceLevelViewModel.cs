/*
 * Page model for the service level list, titled through the localizer. ServiceLevelItems starts
 * null, and nothing here fills it.
 */
using System.Collections.ObjectModel;
using Common.Utilities;
using Common.ViewModels;
using HelpDesk.Models;

namespace HelpDesk.ViewModels
{
    public class ServiceLevelViewModel : ViewModelBase
    {
        private ObservableCollection<ServiceLevelItem> _serviceLevelItems;
        public ObservableCollection<ServiceLevelItem> ServiceLevelItems
        {
            get { return _serviceLevelItems; }
            set
            {
                // Only a new collection instance raises a change here; edits to its items rely on
                // the ObservableCollection's own notifications.
                if (object.Equals(_serviceLevelItems, value))
                    return;

                _serviceLevelItems = value;
                OnPropertyChanged();
            }
        }

        public ServiceLevelViewModel()
        {
            PageTitle = L.T("Service level");
        }
    }
}
