/*
 * Loads the data for one scanned QR object and splits it across four child view models: service
 * level, history, master data and notice board. Update checks connectivity and that account
 * information has been loaded, then requests the object's history and data. On success,
 * ParseInfoData builds new child view models. On failure, UpdateFailed carries a message. The four
 * commands only raise events, so the page decides where to navigate.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.Utilities;
using Common.ViewModels;
using FM;
using FM.Common.Models;
using FM.Database;
using FM.Service;
using HelpDesk.Models;
using Plugin.Connectivity;
using HistoryViewModel = FM.PreventiveMaintenance.ViewModel.HistoryViewModel;

namespace HelpDesk.ViewModels
{
    public class InfoViewModel : ViewModelBase
    {
        public event EventHandler ServiceLevelClicked;
        public event EventHandler HistoryClicked;
        public event EventHandler MasterDataClicked;
        public event EventHandler NoticeBoardClicked;

        public ICommand ServiceLevelCommand { get; }

        public ICommand HistoryCommand { get; }
        public ICommand MasterDataCommand { get; }
        public ICommand NoticeBoardCommand { get; }

        /// <summary>
        /// Supplied at construction. Its master id and object type key the request, and the history
        /// view model receives it as well.
        /// </summary>
        private QRObject QrObject;
        private ServiceLevelViewModel _serviceLevelViewModel;
        private HistoryViewModel _historyViewModel;
        private MasterDataViewModel _masterDataViewModel;
        private string _objectDescription;
        private NoticeBoardViewModel _noticeViewModel;

        public event EventHandler<string> UpdateFailed;

        public ServiceLevelViewModel ServiceLevelViewModel
        {
            get { return _serviceLevelViewModel; }
            set
            {
                if (Equals(_serviceLevelViewModel, value))
                    return;
                _serviceLevelViewModel = value;
                OnPropertyChanged("ServiceLevelViewModel");
            }
        }

        public HistoryViewModel HistoryViewModel
        {
            get { return _historyViewModel; }
            set
            {
                if (Equals(_historyViewModel, value))
                    return;
                _historyViewModel = value;
                OnPropertyChanged("HistoryViewModel");
            }
        }

        public MasterDataViewModel MasterDataViewModel
        {
            get { return _masterDataViewModel; }
            set
            {
                if (Equals(_masterDataViewModel, value))
                    return;
                _masterDataViewModel = value;
                OnPropertyChanged("MasterDataViewModel");
            }
        }

        public NoticeBoardViewModel NoticeViewModel
        {
            get
            {
                return _noticeViewModel;
            }

            set
            {
                if (Equals(_noticeViewModel, value))
                    return;
                _noticeViewModel = value;
                OnPropertyChanged("NoticeViewModel");
            }
        }

        public string ObjectDescription
        {
            get { return _objectDescription; }
            set
            {
                if (string.Equals(_objectDescription, value, StringComparison.Ordinal))
                {
                    return;
                }
                _objectDescription = value;
                OnPropertyChanged();
            }
        }

        public InfoViewModel(QRObject qr)
        {
            PageTitle = L.T("Info");
            QrObject = qr;
            ServiceLevelCommand = new ClickCommand(() => { ServiceLevelClicked?.Invoke(this, null); });
            HistoryCommand = new ClickCommand(() => { HistoryClicked?.Invoke(this, null); });
            MasterDataCommand = new ClickCommand(() => { MasterDataClicked?.Invoke(this, null); });
            NoticeBoardCommand = new ClickCommand(() => { NoticeBoardClicked?.Invoke(this, null); });
        }

        public void Update()
        {
            // Both conditions must hold. If account info has not been loaded, the user also gets
            // the no-connection message.
            if (CrossConnectivity.Current.IsConnected && Settings.HasAccountInfoBeenLoaded)
            {
                IsBusy = true;
                // The object type is cast to int for the service call. The busy flag is cleared in
                // both the failure and the success path.
                WS.S.BeginGetObjectHistoryAndData(QrObject.MasterID, (int)QrObject.ObjectType, (e, x) =>
                {
                    IsBusy = false;
                    OnError(L.T("The server could not be reached. Check your internet connection and try again."));
                }, ObjectHistoryAndDataReceived);
            }
            else
            {
                OnError("No internet connection. Please turn on wifi or mobile data and try again.");
            }

        }

        private void OnError(string errorMessage)
        {
            UpdateFailed?.Invoke(this, errorMessage);
        }

        private void ObjectHistoryAndDataReceived(ObjectHistoryAndData result)
        {
            ParseInfoData(result);
            // The busy flag is cleared only after parsing, so the busy state also covers building
            // the child view models.
            IsBusy = false;
        }

        /// <summary>
        /// Each call replaces all four child view models with new instances, and each setter
        /// notifies only if the instance differs.
        /// </summary>
        public void ParseInfoData(ObjectHistoryAndData infoData)
        {

            // The name and description go on two lines: name "Pump 3" with description "Basement"
            // gives "Pump 3\nBasement".
            ObjectDescription = $"{infoData.ObjectName}\n{infoData.ObjectDescription}";
            MasterDataViewModel = new MasterDataViewModel
            {
                MasterData = infoData.MasterData
            };
            ServiceLevelViewModel = new ServiceLevelViewModel
            {
                ServiceLevelItems = new ObservableCollection<Models.ServiceLevelItem>(infoData.ServiceLevelItems.Select(s => new Models.ServiceLevelItem
                {
                    Title = s.Name,
                    Description = s.Description,
                    VideoLink = s.VideoURL
                }))
            };
            HistoryViewModel = new HistoryViewModel(QrObject)
            {
                HistoryItems = new ObservableCollection<FM.Service.HistoryItem>(infoData.HistoryItems)
            };
            NoticeViewModel = new NoticeBoardViewModel
            {
                Notices = new ObservableCollection<Models.Notice>(infoData.Notices.Select(x => new Models.Notice
                {
                    Title = x.Title,
                    Body = x.Body,
                    TimeStamp = x.Timestamp
                }))
            };
        }
    }
}
