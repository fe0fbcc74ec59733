/*
 * Holds the notices for the notice board page, which InfoViewModel replaces with a new collection
 * each time it parses object data. The setter notifies only when a different collection instance
 * is assigned.
 */
using System.Collections.ObjectModel;
using Common.Utilities;
using Common.ViewModels;
using HelpDesk.Models;

namespace HelpDesk.ViewModels
{
    public class NoticeBoardViewModel : ViewModelBase
    {
        private ObservableCollection<Notice> _notices;

        public ObservableCollection<Notice> Notices
        {
            get { return _notices; }
            set
            {
                if (Equals(_notices, value))
                    return;
                _notices = value;
                OnPropertyChanged();
            }
        }

        public NoticeBoardViewModel()
        {
            PageTitle = L.T("Notice board");
        }
    }
}
