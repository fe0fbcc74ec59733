/*
 * Shows the service center's contact details from Settings and opens the phone dialer, mail client
 * or native map for them. The constructor builds the formatted text once, as two spans: the center
 * name in bold, then the address, phone and e-mail lines.
 */
using System;
using System.Windows.Input;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using FM.Database;
using Xamarin.Forms;

namespace HelpDesk.ViewModels
{
    public class ContactInfoViewModel : ViewModelBase
    {
        public ICommand CallCommand { get; }
        public ICommand EmailCommand { get; }
        public ICommand ShowLocationCommand { get; }

        private FormattedString contactInfo;
        public FormattedString ContactInfo
        {
            get { return contactInfo; }
            set
            {
                if (Equals(contactInfo, value))
                {
                    return;
                }
                contactInfo = value;
                OnPropertyChanged(nameof(ContactInfo));
            }
        }

        public ContactInfoViewModel()
        {
            PageTitle = L.T("Service center");

            CallCommand = new ClickCommand(OnCallClicked);
            EmailCommand = new ClickCommand(OnEmailClicked);
            ShowLocationCommand = new ClickCommand(OnShowLocationClicked);

            // Settings are read only here, so later changes to them are not reflected in
            // ContactInfo.
            var addressTitle = $"{L.T("Address")}:\n{Settings.CustomerAddress}";
            // The displayed number carries a fixed prefix, while the tel: URI uses the bare
            // number.
            var phone = $"{L.T("Phone")}: +45 {Settings.CustomerPhoneNo}";
            var email = $"{L.T("E-mail")}: {Settings.CustomerEmail}";
            var contact = $"\n{addressTitle}\n\n{phone}\n{email}";

            ContactInfo = new FormattedString
            {
                Spans =
                {
                    new Span
                    {
                        Text = $"{Settings.ServiceCenterName}\n",
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        FontAttributes = FontAttributes.Bold
                    },
                    new Span
                    {
                        Text = contact,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                    }
                }
            };
        }

        private void OnCallClicked()
        {
            // The tel: and mailto: URIs leave it to the platform to choose the app that handles
            // them.
            Device.OpenUri(new Uri($"tel:{Settings.CustomerPhoneNo}"));
        }

        private void OnEmailClicked()
        {
            Device.OpenUri(new Uri($"mailto:{Settings.CustomerEmail}"));
        }

        private void OnShowLocationClicked()
        {
            // The map is launched with the address text, not with coordinates.
            DependencyServiceFactory.AppUtils.LaunchNativeMap(Settings.CustomerAddress);
        }
    }
}
