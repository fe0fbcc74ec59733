/*
 * Loads the history of one scanned object and exposes it as a bindable list. Update schedules the
 * fetch on the main thread, asks the service using the object's master ID and numeric type, and
 * replaces HistoryItems, which raises a change notification. A failure is passed to UpdateFailed
 * with the exception message instead of being thrown.
 */
using System;
using System.Collections.ObjectModel;
using Common.Utilities;
using Common.ViewModels;
using FM.Service;
using Xamarin.Forms;
using static FM.Service.WS;
using FM.Common.Models;

namespace FM.PreventiveMaintenance.ViewModel
{
    public class HistoryViewModel : ViewModelBase
    {
        public event EventHandler<string> UpdateFailed;

        private ObservableCollection<HistoryItem> historyItems;
        public ObservableCollection<HistoryItem> HistoryItems 
        {
            get
            {
                return historyItems;
            }
            set
            {
                // Assigning the same reference, or null over null, raises no notification.
                if (Object.Equals(historyItems, value))
                    return;
                historyItems = value;
                this.OnPropertyChanged("HistoryItems");
            }
        }

        private QRObject QrObject;

        public HistoryViewModel(QRObject obj)
        {
            PageTitle = L.T(@"History");
            QrObject = obj;
        }

        public void Update()
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        var data = await S.GetObjectHistoryAndDataAsync(QrObject.MasterID, (int)QrObject.ObjectType);
                        HistoryItems = new ObservableCollection<HistoryItem>(data.HistoryItems);
                    }
                    catch (Exception ex)
                    {
                        // The awaited call runs after Update has returned, so its exceptions
                        // surface here and not in the outer try.
                        UpdateFailed?.Invoke(this, ex.Message);
                    }
                });
            }
            catch (Exception)
            {
            }
        }
    }
}
