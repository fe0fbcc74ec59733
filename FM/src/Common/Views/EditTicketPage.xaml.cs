/*
 * Drives a Xamarin.Forms page that creates a new help-desk ticket or edits an existing one. Each
 * constructor builds an EditTicketViewModel from whatever context it is given, then calls Init,
 * which wires the view model's events to this page, builds the toolbar items and fills the form
 * through GetFormSections. Picking a topic, room, section or user pushes a selection page whose
 * event handler unsubscribes itself, writes the choice into the view model and pops back. Changing
 * the topic or room rebuilds the form. Saving fills related IDs and raises OnSendCompleted;
 * outside help-desk mode it also adds an Edit TicketAction to the outbox, fires it and closes the
 * page. Deleting asks for confirmation and then adds a Delete action the same way.
 */
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Extensions;
using FM.Common.Caching;
using FM.Common.Controls;
using FM.Common.Helpers;
using FM.Common.Models;
using FM.Common.ViewModels;
using FM.Service;
using FM.PreventiveMaintenance.Caching;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Caching.Synchronization;
using Calbedex.Shared.Geometry2D;
using Common.Utilities;

namespace FM.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditTicketPage : ContentPage
    {
        /// <summary>
        /// A public field, not a property. Every constructor assigns it before calling Init,
        /// because Init and all the handlers read it.
        /// </summary>
        public EditTicketViewModel ViewModel;
        /// <summary>
        /// Raised with the view model's QrObject when the view model reports an info click. The
        /// argument may be null when no QR object is set.
        /// </summary>
        public event EventHandler<QRObject> OnInfoClicked;
        /// <summary>
        /// Raised on every save, in both help-desk and outbox mode, and before the outbox action is
        /// created.
        /// </summary>
        public event EventHandler<EditTicketViewModel> OnSendCompleted;
        /// <summary>
        /// Raised with null event args, after the page has been popped following a confirmed
        /// delete.
        /// </summary>
        public event EventHandler DeleteCompleted;

        private ToolbarItem _sendButton;
        public ToolbarItem SendButton
        {
            get => _sendButton;
            set
            {
                // The setter raises PropertyChanged only when the new value differs by Equals, so
                // assigning the same item twice notifies once.
                if (Equals(_sendButton, value)) return;
                _sendButton = value;
                OnPropertyChanged(nameof(SendButton));
            }
        }

        private ToolbarItem _deleteButton;
        public ToolbarItem DeleteButton
        {
            get => _deleteButton;
            set
            {
                if (Equals(_deleteButton, value)) return;
                _deleteButton = value;
                OnPropertyChanged(nameof(DeleteButton));
            }
        }

        /// <summary>
        /// Created in Init around the ticket's LayerData list, so the layer field entries it builds
        /// read from and write into that list.
        /// </summary>
        private LayerFieldFormViewHelper FormViewHelper;

        /// <summary>
        /// Every constructor except the TicketMobile one calls Init with its default argument, so
        /// those pages open in create mode.
        /// </summary>
        public EditTicketPage(Double2 location, Caching.Lot lot, TopicMobile topic)
        {
            ViewModel = new EditTicketViewModel(topic, location, lot);
            Init();
        }

        public EditTicketPage(Caching.Lot lot, TopicMobile topic)
        {
            ViewModel = new EditTicketViewModel(topic, lot);
            Init();
        }

        public EditTicketPage(QRObject qrObject, Caching.Building building, TopicMobile topic)
        {
            ViewModel = new EditTicketViewModel(topic, qrObject, building);
            Init();
        }

        public EditTicketPage(Double2 location, Caching.Lot lot)
        {
            ViewModel = new EditTicketViewModel(location, lot);
            Init();
        }

        public EditTicketPage(Caching.Lot lot)
        {
            ViewModel = new EditTicketViewModel(lot);
            Init();
        }

        public EditTicketPage(Caching.Building building)
        {
            ViewModel = new EditTicketViewModel(building);
            Init();
        }

        /// <summary>
        /// When no section or user in the organisation cache matches the ticket's master IDs,
        /// FirstOrDefault yields null and that assignment stays empty.
        /// </summary>
        public EditTicketPage(TicketMobile ticketMobile)
        {
            ViewModel = new EditTicketViewModel(ticketMobile);
            ViewModel.Description = ticketMobile.Description;
            ViewModel.PlacementDescription = ticketMobile.PlacementDescription;
            TopicMobile topic = TopicCache.Instance.GetTopic(ticketMobile.TopicMasterID);
            ViewModel.Topic = topic;

            Section section = UserCache.Instance.OrganisationCache.Sections.FirstOrDefault(s => s.MasterID == ticketMobile.AssignedSectionMasterID);
            ViewModel.Section = section;

            SectionUser assignedUser = UserCache.Instance.OrganisationCache.SectionUsers.FirstOrDefault(u => u.MasterID == ticketMobile.AssignedUserMasterID);
            ViewModel.SectionUser = assignedUser;

            // Edit mode needs a positive MasterID. A ticket with MasterID 0 opens in create mode,
            // and if its topic is also missing the topic picker opens at once.
            Init(ticketMobile.MasterID > 0);
        }

        /// <summary>
        /// Takes the caller's view model as is. Init still subscribes this page's handlers to it.
        /// </summary>
        public EditTicketPage(EditTicketViewModel viewModel)
        {
            ViewModel = viewModel;
            Init();
        }

        /// <summary>
        /// IsEditing is set before SetupUI runs, because GetFormSections and SetupUI read it to
        /// decide which entries and toolbar items appear.
        /// </summary>
        private void Init(bool isEditing = false)
        {
            NavigationPage.SetBackButtonTitle(this, L.T("Back"));

            BindingContext = ViewModel;
            ViewModel.InfoButtonClickHandler += InfoButtonClicked;
            ViewModel.HistoryButtonClickHandler += HistoryButtonClicked;
            ViewModel.SendHandler += OnSendClicked;
            ViewModel.DeleteHandler += OnDeleteClicked;
            ViewModel.MissingFieldsHandler += ViewModel_MissingFieldsHandler;
            ViewModel.IsEditing = isEditing;
            InitializeComponent();

            // A null LayerData is replaced with an empty list, so the helper and its form entries
            // always receive a list to work on.
            ViewModel.TicketMobile.LayerData = ViewModel.TicketMobile.LayerData ?? new List<LayerFieldInstanceMobile>();
            FormViewHelper = new LayerFieldFormViewHelper(ViewModel.TicketMobile.LayerData, Navigation);

            // Both buttons are bound to view model commands. SetupUI adds them to the toolbar only
            // in edit mode.
            SendButton = new ToolbarItem
            {
                Text = L.T("Save"),
                Icon = "Save.png",
                Order = ToolbarItemOrder.Primary,
                Priority = 1,
                Command = ViewModel.SendCommand
            };

            DeleteButton = new ToolbarItem
            {
                Text = L.T("Delete"),
                Icon = "TrashWhite.png",
                Order = ToolbarItemOrder.Primary,
                Priority = 1,
                Command = ViewModel.DeleteCommand
            };

            SetupUI();

            // A new ticket without a topic opens the topic picker straight away, since the layer
            // field section depends on the topic.
            if (ViewModel.Topic == null && !isEditing)
            {
                OnTopicClick();
            }
        }

        /// <summary>
        /// Rebuilds both the form and the toolbar from scratch. It is called from Init and again
        /// after a room is chosen, and clearing ToolbarItems first keeps repeated calls from adding
        /// duplicate buttons.
        /// </summary>
        private void SetupUI()
        {
            EditView.Items = GetFormSections();

            ToolbarItems.Clear();
            NavigationPage.SetBackButtonTitle(this, L.T("Back"));
            // On iOS outside help-desk mode, Save shows text instead of an icon and a left-hand
            // Cancel button pops a modal. This assumes the page was pushed modally in that case.
            if (Device.RuntimePlatform == Device.iOS && !WS.IsHelpDesk)
            {
                SendButton.Icon = null;
                ToolbarItem cancelButton = new ToolbarItem
                {
                    Text = L.T("Cancel"),
                    Order = ToolbarItemOrder.Primary,
                    Command = new Command(x => Navigation.PopModalAsyncFixed())
                };
                cancelButton.SetIsLeftBarButton();
                ToolbarItems.Add(cancelButton);
            }
            if (ViewModel.IsEditing)
            {
                ToolbarItems.Add(DeleteButton);
                ToolbarItems.Add(SendButton);
            }
        }

        /// <summary>
        /// Copies the current sections and drops any section whose UID equals that of a freshly
        /// built layer field section. It then appends the new section and pushes the list through
        /// UpdateItems. When the cache holds no help-desk layer fields, it returns without touching
        /// the form.
        /// </summary>
        private void UpdateLayerfields()
        {
            var formSections = new List<FormSection>(EditView.Items);
            List<LayerFieldMobile> layerFields = LayerFieldCache.Instance.GetLayerFields(CyvaNixObjectTypeEnum.OAM_HelpDeskEntry);
            if (layerFields == null || layerFields.Count == 0)
                return;
            FormSection layerFieldSection = FormViewHelper.GetFormSection(layerFields);
            var existingSection = formSections.FirstOrDefault(x => x.UID == layerFieldSection.UID);
            if (existingSection != null)
            {
                formSections.Remove(existingSection);
            }
            formSections.Add(layerFieldSection);
            EditView.UpdateItems(formSections);
        }

        /// <summary>
        /// Returns an empty FormSection when no layer fields exist, so GetFormSections can always
        /// add whatever this returns.
        /// </summary>
        private FormSection GetLayerFieldSection()
        {
            List<LayerFieldMobile> layerFields = LayerFieldCache.Instance.GetLayerFields(CyvaNixObjectTypeEnum.OAM_HelpDeskEntry);
            if (layerFields == null || layerFields.Count == 0)
                return new FormSection();
            return FormViewHelper.GetFormSection(layerFields);
        }

        /// <summary>
        /// Orders the general entries by inserting at fixed indexes. For example, in create mode
        /// with a building that has rooms, no QR object, and complaints included, the order is
        /// Topic, Room, Description, Placement, Complaint, Photos. In edit mode it is Description,
        /// Placement, Photos. The layer field section follows only once a topic is selected, and
        /// the Allocation section appears only when editing.
        /// </summary>
        private List<FormSection> GetFormSections()
        {
            List<FormSection> formSections = new List<FormSection>();

            FormSection generalSection = new FormSection
            {
                Children = new List<FormEntry>
                {
                    new TextMultiLineFormEntry(ViewModel, nameof(EditTicketViewModel.Description), nameof(EditTicketViewModel.TopicSelected))
                    {
                        Label = L.T("Description"),
                        Placeholder = L.T("Description"),
                        MinimumLines = 3,
                        IsRequired = true
                    },
                    new TextMultiLineFormEntry(ViewModel, nameof(EditTicketViewModel.PlacementDescription), nameof(EditTicketViewModel.TopicSelected))
                    {
                        Label = L.T("Placement description"),
                        Placeholder = L.T("Placement description"),
                        MinimumLines = 1,
                    }
                }
            };

            if (!ViewModel.IsEditing)
            {
                generalSection.Children.Insert(0, new NavigateFormEntry(ViewModel, nameof(EditTicketViewModel.TopicName))
                {
                    Label = L.T("Topic"),
                    Placeholder = L.T("Select topic"),
                    Clicked = OnTopicClick,
                    Orientation = NavigateFormEntry.CellOrientation.Right
                });

                // The room entry is shown only for a building with rooms and no QR object. When a
                // QR object is set, it already identifies the object.
                if (ViewModel.Building != null && ViewModel.Building.ContainsRooms && ViewModel.QrObject == null)
                {
                    generalSection.Children.Insert(1, new NavigateFormEntry(ViewModel, nameof(EditTicketViewModel.RoomName))
                    {
                        Label = L.T("Room"),
                        Placeholder = (ViewModel.Topic?.RoomRequired ?? false ? L.T("Select room") : L.T("Select room (optional)")),
                        Clicked = OnRoomClick,
                        Orientation = NavigateFormEntry.CellOrientation.Right,
                        IsRequired = ViewModel.Topic?.RoomRequired ?? false
                    });
                }

                if (ViewModel.IncludeComplaint)
                {
                    generalSection.Children.Add(new BoolFormEntry(ViewModel, nameof(EditTicketViewModel.IsComplaint), nameof(EditTicketViewModel.TopicSelected))
                    {
                        Label = L.T("Complaint")
                    });
                }
            }

            // The photo entry is added after any complaint entry, so it is always the last entry
            // of the general section.
            generalSection.Children.Add(new PhotoFormEntry(this, ViewModel, nameof(ViewModel.Photos), nameof(ViewModel.TopicSelected)));

            formSections.Add(generalSection);

            if (ViewModel.TopicSelected)
            {
                formSections.Add(GetLayerFieldSection());
            }

            if (ViewModel.IsEditing)
            {
                var assignTicketSection = new FormSection
                {
                    Title = L.T("Allocation"),
                    Children = new List<FormEntry>
                    {
                        new NavigateFormEntry(ViewModel, nameof(EditTicketViewModel.SectionName))
                        {
                            Label = L.T("Section"),
                            Orientation = NavigateFormEntry.CellOrientation.Right,
                            Clicked = Section_Tapped
                        },
                        new NavigateFormEntry(ViewModel, nameof(EditTicketViewModel.SectionUserName))
                        {
                            Label = L.T("Responsible"),
                            Orientation = NavigateFormEntry.CellOrientation.Right,
                            Clicked = SectionUser_Tapped
                        }
                    }
                };
                formSections.Add(assignTicketSection);
            }

            return formSections;
        }

        /// <summary>
        /// Subscribes to RoomSelected before pushing the picker. RoomSelectionFinished removes the
        /// subscription once a room is returned.
        /// </summary>
        private async void OnRoomClick()
        {
            var page = new SelectRoomFromListPage(ViewModel.Building, false);
            page.RoomSelected += RoomSelectionFinished;
            await Navigation.PushAsyncFixed(page);
        }

        private async void RoomSelectionFinished(object sender, RoomMobile e)
        {
            await Navigation.PopAsyncFixed();
            ((SelectRoomFromListPage)sender).RoomSelected -= RoomSelectionFinished;

            // A room with MasterID 0 clears the selection. SetupUI then rebuilds the form so the
            // room entry shows the new value.
            ViewModel.Room = e.MasterID == 0 ? null : e;
            SetupUI();
        }

        private void Section_Tapped()
        {
            // The section picker receives the current section's MasterID in both ID arguments, or
            // 0 when no section is set.
            OpenOrganisationPage(new SelectOrganizationPage(OrganisationObjectType.Section, ViewModel.Section?.MasterID ?? 0, ViewModel.Section?.MasterID ?? 0));
        }

        private void SectionUser_Tapped()
        {
            // The user picker receives the current user's MasterID and the current section's
            // MasterID, each 0 when unset.
            OpenOrganisationPage(new SelectOrganizationPage(OrganisationObjectType.SectionUser, ViewModel.SectionUser?.MasterID ?? 0, ViewModel.Section?.MasterID ?? 0));
        }

        /// <summary>
        /// Both handlers are subscribed. Whichever fires first removes both, so one picker page
        /// cannot call back into this page twice.
        /// </summary>
        private async void OpenOrganisationPage(SelectOrganizationPage page)
        {
            page.ItemSelected += OrganisationItemSelected;
            page.ItemRemoved += OrganisationItemRemoved;
            await Navigation.PushAsyncFixed(page);
        }

        private void OrganisationItemSelected(object sender, object e)
        {
            ((SelectOrganizationPage)sender).ItemSelected -= OrganisationItemSelected;
            ((SelectOrganizationPage)sender).ItemRemoved -= OrganisationItemRemoved;

            // Only a Section or SectionUser is stored. Any other object is ignored, but the picker
            // is still popped.
            if (e is Section)
                ViewModel.Section = (Section)e;
            else if (e is SectionUser)
                ViewModel.SectionUser = (SectionUser)e;

            // The pop is not awaited, so this handler returns before the navigation finishes.
            Navigation.PopAsyncFixed();
        }

        private void OrganisationItemRemoved(object sender, OrganisationObjectType e)
        {
            ((SelectOrganizationPage)sender).ItemSelected -= OrganisationItemSelected;
            ((SelectOrganizationPage)sender).ItemRemoved -= OrganisationItemRemoved;

            Navigation.PopAsyncFixed();
        }

        private void InfoButtonClicked(object sender, EventArgs eventArgs)
        {
            OnInfoClicked?.Invoke(this, ViewModel.QrObject);
        }

        private void HistoryButtonClicked(object sender, EventArgs eventArgs)
        {
            // Opens the history of the view model's QR object on the navigation stack. The push is
            // not awaited.
            Navigation.PushAsyncFixed(new FM.PreventiveMaintenance.Views.HistoryPage(ViewModel.QrObject));
        }

        /// <summary>
        /// Chooses the picker's source in a fixed order: a room with helpdesk info first, then a QR
        /// object or building, then a location, then the lot alone. In the first case a new
        /// QRObject is built from the room's info and stored in the view model, replacing any
        /// earlier one.
        /// </summary>
        private void OnTopicClick()
        {
            SelectTopicPage page;
            if (ViewModel.Room != null && ViewModel.Room.HelpdeskInfo != null)
            {
                ViewModel.QrObject = new QRObject()
                {
                    AvailableTopicMasterIds = ViewModel.Room.HelpdeskInfo.AvailableTopicMasterIds,
                    RoomCategory = ViewModel.Room.HelpdeskInfo.RoomCategory,
                    BuildingMasterId = ViewModel.Room.HelpdeskInfo.BuildingMasterId,
                    ObjectType = ViewModel.Room.HelpdeskInfo.ObjectType,
                    MasterID = ViewModel.Room.HelpdeskInfo.MasterID,
                    RoomName = ViewModel.Room.HelpdeskInfo.RoomName,
                };
                page = new SelectTopicPage(ViewModel.QrObject, ViewModel.Building, false);

            }
            else if (ViewModel.QrObject != null || ViewModel.Building != null)
                page = new SelectTopicPage(ViewModel.QrObject, ViewModel.Building, false);
            else if (ViewModel.Location != null)
                page = new SelectTopicPage(ViewModel.Location.Value, ViewModel.Lot, false);
            else
                page = new SelectTopicPage(ViewModel.Lot, false);
            page.TopicSelected += TopicSelected;
            Navigation.PushAsyncFixed(page);
        }

        /// <summary>
        /// The topic is stored before popping. After the pop the layer field section is refreshed
        /// and the whole form rebuilt, so the entries that depend on the topic reflect the new
        /// choice.
        /// </summary>
        private async void TopicSelected(object sender, TopicMobile topic)
        {
            ((SelectTopicPage)sender).TopicSelected -= TopicSelected;

            this.ViewModel.Topic = topic;
            await Navigation.PopAsyncFixed();

            UpdateLayerfields();

            this.EditView.Items = GetFormSections();
        }

        private void ViewModel_MissingFieldsHandler(object sender, List<string> missingFields)
        {
            // Missing "Description" and "Topic" produce the translated prefix, a colon, two line
            // breaks, then "Description, Topic".
            var text = L.T("The following fields are required") + ":\n\n" + string.Join(", ", missingFields);
            DisplayAlert(L.T("Missing fields"), text, L.T("OK"));
        }

        /// <summary>
        /// In create mode the status is set to New, and ObjectMasterID is copied into the related
        /// ID that matches the object type. Object types outside the four cases leave every related
        /// ID untouched.
        /// </summary>
        private async void OnSendClicked(object sender, EventArgs args)
        {
            if (!ViewModel.IsEditing)
            {
                ViewModel.TicketMobile.HDStatus = HelpDeskStatusEnum.New;
                switch ((CyvaNixObjectTypeEnum)ViewModel.TicketMobile.CyvaNixObjectType)
                {
                    case CyvaNixObjectTypeEnum.BP_BuildingPart:
                        ViewModel.TicketMobile.RelatedBuildingPartMasterID = ViewModel.TicketMobile.ObjectMasterID;
                        break;
                    case CyvaNixObjectTypeEnum.Room:
                        ViewModel.TicketMobile.RelatedRoomMasterID = ViewModel.TicketMobile.ObjectMasterID;
                        break;
                    case CyvaNixObjectTypeEnum.Building:
                        ViewModel.TicketMobile.RelatedBuildingMasterID = ViewModel.TicketMobile.ObjectMasterID;
                        break;
                    case CyvaNixObjectTypeEnum.Lot:
                        ViewModel.TicketMobile.LotMasterID = ViewModel.TicketMobile.ObjectMasterID;
                        break;
                }
            }

            // In help-desk mode, raising OnSendCompleted is all that happens, and the subscriber
            // handles storage and navigation.
            if (WS.IsHelpDesk)
            {
                OnSendCompleted?.Invoke(this, ViewModel);
            }
            else
            {
                OnSendCompleted?.Invoke(this, ViewModel);

                // Insert action into Outbox
                TicketAction action = new TicketAction(ViewModel.TicketMobile, TicketMobileAction.Edit);
                // The action is added to the outbox first and Fire is called afterwards, so the
                // fired outbox already contains this edit.
                Outbox<TicketAction>.Instance.AddAction(action);
                Outbox<TicketAction>.Instance.Fire();

                // Navigation is dispatched to the main thread. An existing ticket was pushed onto
                // the stack and is popped; a new one was shown modally and its modal is popped.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (ViewModel.IsEditing)
                        Navigation.PopAsyncFixed();
                    else
                        Navigation.PopModalAsyncFixed();
                });
            }
        }

        private async void OnDeleteClicked(object sender, EventArgs args)
        {
            // Returns without doing anything when the user cancels the confirmation.
            bool answer = await DisplayAlert(L.T("Delete ticket?"), L.T("Are you sure you wish to delete this ticket?"), L.T("Delete"), L.T("Cancel"));
            if (answer)
            {
                TicketAction action = new TicketAction(ViewModel.TicketMobile, TicketMobileAction.Delete);
                Outbox<TicketAction>.Instance.AddAction(action);
                Outbox<TicketAction>.Instance.Fire();

                // The page is popped before DeleteCompleted is raised, so subscribers run after
                // this page has left the stack.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsyncFixed();
                    DeleteCompleted?.Invoke(this, null);
                });
            }
        }
    }
}
