/*
 * Exposes two buttons of the contact page as commands that only raise events, each with null args.
 * The page therefore decides what calling the emergency line and showing the contact info actually
 * do.
 */
using System;
using System.Windows.Input;
using Common.Utilities;
using Common.ViewModels;


namespace HelpDesk.ViewModels
{
    public class ContactViewModel : ViewModelBase
    {
        public ICommand CallEmergencyCommand { get; }
        public event EventHandler CallEmergencyClicked;

        public ICommand ShowContactInfoCommand { get; }
        public event EventHandler ShowContactInfoClicked;

        public ContactViewModel()
        {
            PageTitle = L.T("Contact");

            CallEmergencyCommand = new ClickCommand(() =>
            {
                CallEmergencyClicked?.Invoke(this, null);
            });

            ShowContactInfoCommand = new ClickCommand(() =>
            {
                ShowContactInfoClicked?.Invoke(this, null);
            });
        }
    }
}
