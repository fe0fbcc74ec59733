/*
 * Backs the help desk's main page. Each button command only raises a matching event, and
 * navigation is left to whoever subscribes. The logo, info button visibility and contact
 * availability are read from stored settings on every get and are not cached. After login,
 * ReloadAfterLogin raises change notifications so that bindings fetch the new values.
 */
using System;
using System.IO;
using System.Windows.Input;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using FM;
using FM.Common.Models;
using Xamarin.Forms;

namespace HelpDesk.ViewModels
{
    public class HelpDeskMainViewModel : ViewModelBase
    {
        public event EventHandler AddReportingClicked;
        public event EventHandler UserClicked;
        public event EventHandler ContactClicked;
        public event EventHandler InfoClicked;
        public event EventHandler QRClicked;

        private ICommand _userCommand;
        private ICommand _qrCodeClickedCommand;
        private QRObject _scannedQr;

        public HelpDeskMainViewModel()
        {
            PageTitle = "CyvaNix Helpdesk";

            // Most events pass null as their args; only UserClicked passes EventArgs.Empty.
            // Handlers should not read the args.
            AddReportingCommand = new ClickCommand(() => AddReportingClicked?.Invoke(this, null));
            UserCommand = new ClickCommand(() =>
            {
                UserClicked?.Invoke(this, EventArgs.Empty);
            });
            InfoCommand = new ClickCommand(() => InfoClicked?.Invoke(this, null));
            ContactCommand = new ClickCommand(() => ContactClicked?.Invoke(this, null));
            QrCodeClickedCommand = new ClickCommand(() => QRClicked?.Invoke(this, null));
        }

        public ICommand ContactCommand { get; }
        public ICommand InfoCommand { get; }
        public ICommand AddReportingCommand { get; }

        public ICommand UserCommand
        {
            get { return _userCommand; }
            set
            {
                if (Equals(_userCommand, value))
                    return;
                _userCommand = value;
                OnPropertyChanged("UserCommand");
            }
        }

        public ICommand QrCodeClickedCommand
        {
            get { return _qrCodeClickedCommand; }
            set
            {
                if (Equals(_qrCodeClickedCommand, value))
                    return;
                _qrCodeClickedCommand = value;
                OnPropertyChanged("QrCodeClickedCommand");
            }
        }

        /// <summary>
        /// The logo path joins the file-system root folder with the file name stored in settings. A
        /// new image source is created on each get.
        /// </summary>
        public ImageSource CompanyLogo => ImageSource.FromFile(Path.Combine(DependencyServiceFactory.FileSystem.RootFolderPath, FM.Database.Settings.CompanyLogo));

        public bool InfoButtonVisible => FM.Database.Settings.IncludeExtendedInfo;
        public bool HasContactInfo => FM.Database.Settings.HasContactInfo;

        public QRObject ScannedQr
        {
            get { return _scannedQr; }
            set
            {
                if (Equals(_scannedQr, value))
                    return;
                _scannedQr = value;
                OnPropertyChanged("ScannedQr");
            }
        }

        /// <summary>
        /// Nothing changes state here; the method only raises notifications. It is useful only
        /// after the settings behind these three properties have been updated.
        /// </summary>
        public void ReloadAfterLogin()
        {
            OnPropertyChanged("CompanyLogo");
            OnPropertyChanged("InfoButtonVisible");
            OnPropertyChanged("HasContactInfo");
        }
    }
}
