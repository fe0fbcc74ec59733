/*
 * Holds the master data text for one object, which InfoViewModel assigns when object data arrives.
 * The setter notifies only when the text differs under ordinal comparison.
 */
using System;
using Common.Utilities;
using Common.ViewModels;
using FM.Service;

namespace HelpDesk.ViewModels
{
    public class MasterDataViewModel : ViewModelBase
    {
        private string _masterData;

        public string MasterData
        {
            get { return _masterData; }
            set
            {
                if (string.Equals(_masterData, value, StringComparison.Ordinal))
                {
                    return;
                }
                _masterData = value;
                OnPropertyChanged();
            }
        }

        public MasterDataViewModel()
        {
            PageTitle = L.T("Main data");
        }

    }
}
