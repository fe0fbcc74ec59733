/*
 * Shows a form of FormSection objects, each holding FormEntry children, all looked up by UID, as a
 * table. The section and entry methods change Items and, off Android, keep maps from UIDs to
 * TableSections and cells, mostly without touching Root. NotifyItemsChanged then, on the main
 * thread, raises ItemsUpdated on Android or runs UpdateTable, which inserts and removes those
 * sections and cells in Root so only visible ones appear, in Items order. Attached items call it
 * when their visibility changes and ask for a relayout when a cell's size changes. Header and
 * Footer become elements parented to the view, directly or through a template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	public class FormView : TableView
	{
		#region HEADER/FOOTER ELEMENTS

		private Element _HeaderElement;
		public Element HeaderElement { get { return _HeaderElement; } }

		private Element _FooterElement;
		public Element FooterElement { get { return _FooterElement; } }

		public static readonly BindableProperty HeaderProperty = BindableProperty.Create("Header", typeof(object), typeof(FormView), null, validateValue: null, propertyChanged: OnHeaderChanged, defaultBindingMode: BindingMode.OneWay);
		public object Header
		{
			get { return GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}
		static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var tv = (FormView)bindable;
			// templateChanged is false here, so an element already built from the template is
			// rebound to the new value rather than rebuilt.
			tv.OnHeaderOrFooterChanged(ref tv._HeaderElement, nameof(HeaderElement), newValue, tv.HeaderTemplate, false);
		}

		public static readonly BindableProperty FooterProperty = BindableProperty.Create("Footer", typeof(object), typeof(FormView), null, validateValue: null, propertyChanged: OnFooterChanged, defaultBindingMode: BindingMode.OneWay);
		public object Footer
		{
			get { return GetValue(FooterProperty); }
			set { SetValue(FooterProperty, value); }
		}
		static void OnFooterChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var tv = (FormView)bindable;
			tv.OnHeaderOrFooterChanged(ref tv._FooterElement, nameof(FooterElement), newValue, tv.FooterTemplate, false);
		}

		public static readonly BindableProperty HeaderTemplateProperty = BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(FormView), null, defaultBindingMode: BindingMode.OneWay, validateValue: ValidateHeaderFooterTemplate, propertyChanged: OnHeaderTemplateChanged);
		public DataTemplate HeaderTemplate
		{
			get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
			set { SetValue(HeaderTemplateProperty, value); }
		}

		public static readonly BindableProperty FooterTemplateProperty = BindableProperty.Create(nameof(FooterTemplate), typeof(DataTemplate), typeof(FormView), null, defaultBindingMode: BindingMode.OneWay, validateValue: ValidateHeaderFooterTemplate, propertyChanged: OnFooterTemplateChanged);
		public DataTemplate FooterTemplate
		{
			get { return (DataTemplate)GetValue(FooterTemplateProperty); }
			set { SetValue(FooterTemplateProperty, value); }
		}

		static bool ValidateHeaderFooterTemplate(BindableObject bindable, object value)
		{
			if (value == null)
				return true;
			var template = (DataTemplate)value;
			// Builds the template's content once just to check it; a template whose root is not a
			// View fails, which makes SetValue throw ArgumentException. Null passes, and the value
			// is then shown without a template.
			return template.CreateContent() is View;
		}

		static void OnHeaderTemplateChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var target = (FormView)bindable;
			// templateChanged true forces a new element from the new template even when one
			// exists.
			target.OnHeaderOrFooterChanged(ref target._HeaderElement, nameof(HeaderElement), target.Header, (DataTemplate)newValue, templateChanged: true);
		}

		static void OnFooterTemplateChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var target = (FormView)bindable;
			target.OnHeaderOrFooterChanged(ref target._FooterElement, nameof(FooterElement), target.Footer, (DataTemplate)newValue, templateChanged: true);
		}

		void OnHeaderOrFooterChanged(ref Element storage, string property, object dataObject, DataTemplate template, bool templateChanged)
		{
			// A null value clears the element only when the value itself changed; a template
			// change with no value leaves storage as it is.
			if (dataObject == null)
			{
				if (!templateChanged)
				{
					OnPropertyChanging(property);
					storage = null;
					OnPropertyChanged(property);
				}
				return;
			}

			if (template == null)
			{
				var element = dataObject as Element;
				// Without a template an Element is used as is, except a Page; any other value,
				// e.g. the string "Notes", becomes a Label showing its ToString().
				if (element == null || element is Page)
					element = new Label { Text = dataObject.ToString() };

				element.Parent = this;
				OnPropertyChanging(property);
				storage = element;
				OnPropertyChanged(property);

				return;
			}

			// Only create new instance if the templated content has changed, otherwise just reusing the existing storage one
			if (storage == null || templateChanged)
			{
				OnPropertyChanging(property);
				// CreateContent may give a non-Element, leaving storage null; the change is still
				// announced.
				storage = template.CreateContent() as Element;
				if (storage != null)
				{
					storage.BindingContext = dataObject;
					storage.Parent = this;
				}
				OnPropertyChanged(property);
			}
			else
			{
				// Same template and an existing element: only the BindingContext moves to the new
				// value.
				storage.BindingContext = dataObject;
			}
		}

		#endregion

		#region FLOATING_ACTION_BUTTON

		/// <summary>
		/// HasFab, HasMargin and EstimatedRowHeightiOS are only stored by this class, with defaults
		/// false, true and 44.
		/// </summary>
		public static readonly BindableProperty HasFabProperty = BindableProperty.Create("HasFab", typeof(bool), typeof(FormView), false);
		public bool HasFab
		{
			get { return (bool)GetValue(HasFabProperty); }
			set { SetValue(HasFabProperty, value); }
		}

		#endregion

		#region MARGIN

		public static readonly BindableProperty HasMarginProperty = BindableProperty.Create("HasMargin", typeof(bool), typeof(FormView), true);
		public bool HasMargin
		{
			get { return (bool)GetValue(HasMarginProperty); }
			set { SetValue(HasMarginProperty, value); }
		}

		#endregion

		#region ESTIMATED_ROW_HEIGHT_IOS

		public static readonly BindableProperty EstimatedRowHeightiOSProperty = BindableProperty.Create("EstimatedRowHeightiOS", typeof(float), typeof(FormView), 44f);
		public float EstimatedRowHeightiOS
		{
			get { return (float)GetValue(EstimatedRowHeightiOSProperty); }
			set { SetValue(EstimatedRowHeightiOSProperty, value); }
		}

		#endregion

		#region UPDATE_TABLE

		/// <summary>
		/// Serialises the Items setter and UpdateItems; the other section and entry methods take no
		/// lock, and the table work runs later on the main thread.
		/// </summary>
		private object UpdateLock = new object();

		/// <summary>
		/// Set by the Items setter or UpdateItems; until then UpdateTable changes nothing.
		/// </summary>
		bool IsInitialized;
		/// <summary>
		/// Raised instead of UpdateTable on Android, where no TableSections or cells are built
		/// here.
		/// </summary>
		public EventHandler ItemsUpdated;
		public EventHandler RefreshLayoutRequested;
		/// <summary>
		/// When set, OnMeasure replaces the height constraint with its result for the given width
		/// and height constraints.
		/// </summary>
		public Func<double, double, double> GetNativeViewHeight;
		/// <summary>
		/// Set to false to change several visibilities without a table update each, then call
		/// NotifyItemsChanged once.
		/// </summary>
		public bool IsVisibleChangedHandlerEnabled = true;

		/// <summary>
		/// Off Android, UpdateTable and the removal methods read these maps with the indexer, so a
		/// section or entry put into Items or Children without the Add methods makes them throw
		/// KeyNotFoundException.
		/// </summary>
		Dictionary<string, TableSection> FormSectionToTableSection = new Dictionary<string, TableSection>();
		Dictionary<string, Cell> FormEntryToTableCell = new Dictionary<string, Cell>();

		List<FormSection> _Items = new List<FormSection>();
		public List<FormSection> Items
		{
			get { return _Items; }
			set
			{
				lock (UpdateLock)
				{
					// Every current section is removed and disposed, with its entries, before the
					// value's sections are appended to the same list the getter returns.
					RemoveSections(Items.Select(x => x.UID).ToList());
					AddSections(value);

					IsInitialized = true;
					NotifyItemsChanged();
				}
			}
		}

		/// <summary>
		/// Makes the form hold the given sections, in their order: sections already shown stay as
		/// they are, the others are removed and the new ones added.
		/// </summary>
		public void UpdateItems(List<FormSection> sections)
		{
			lock (UpdateLock)
			{
				// With Items [A, B, C] and sections [A, D, C], B is removed, leaving [A, C], then
				// D is inserted at its index in the new list, 1, giving [A, D, C]. Membership
				// follows Contains, so FormSection's equality decides it.
				RemoveSections(Items.Where(x => !sections.Contains(x)).Select(x => x.UID).ToList());
				foreach (var section in sections.Where(x => !Items.Contains(x)).ToList())
					AddSection(section, sections.IndexOf(section));

				IsInitialized = true;
				NotifyItemsChanged();
			}
		}

		public void NotifyItemsChanged()
		{
			// Posted to the main thread, so the caller returns before the table changes.
			Device.BeginInvokeOnMainThread(() =>
			{
				if (Device.RuntimePlatform == Device.Android)
					ItemsUpdated?.Invoke(this, null);
				else
					UpdateTable();

				InvalidateMeasure();
			});
		}

		public void RefreshLayout()
		{
			RefreshLayoutRequested?.Invoke(this, EventArgs.Empty);
			InvalidateMeasure();
		}

		private void UpdateTable()
		{
			if (!IsInitialized)
				return;

			// These hold the position of the last shown section or cell so far, so a newly shown
			// one is inserted right after it. Example: E1 at 0, E2 newly visible, E3 at 1: E1 sets
			// 0, E2 goes in at 1, E3 is now at 2.
			int lastSectionIndex = -1;
			foreach (var formSection in Items)
			{
				int lastRowIndex = -1;
				var tableSection = FormSectionToTableSection[formSection.UID];
				foreach (FormEntry formEntry in formSection.Children)
				{
					var cell = FormEntryToTableCell[formEntry.UID];
					int cellIndex = tableSection.IndexOf(cell);
					bool cellExists = cellIndex != -1;

					if (formEntry.Visible)
					{
						// if cell doesn't already exist, insert it
						if (!cellExists)
						{
							lastRowIndex++;
							tableSection.Insert(lastRowIndex, cell);
						}
						else
						{
							lastRowIndex = cellIndex;
						}
					}
					else
					{
						// The hidden entry's cell stays in FormEntryToTableCell and is reinserted
						// when the entry shows again.
						if (cellExists)
							tableSection.RemoveAt(cellIndex);
					}
				}

				int sectionIndex = Root.IndexOf(tableSection);
				bool sectionExists = sectionIndex != -1;
				// A section shows only if visible and holding at least one visible entry, so an
				// empty section never shows.
				if (formSection.Visible && formSection.Children.Any(x => x.Visible))
				{
					if (!sectionExists)
					{
						lastSectionIndex++;
						Root.Insert(lastSectionIndex, tableSection);
					}
					else
					{
						lastSectionIndex = sectionIndex;
					}
				}
				else
				{
					if (sectionExists)
						Root.RemoveAt(sectionIndex);
				}
			}
		}

		#endregion

		#region SECTION

		public void AddSection(FormSection sectionForm, int? index = null)
		{
			AddSections(new List<FormSection> { sectionForm }, index);
		}

		/// <summary>
		/// Adds without touching Root or notifying; the new sections appear only after a
		/// NotifyItemsChanged.
		/// </summary>
		public void AddSections(List<FormSection> sectionForms, int? index = null)
		{
			if (index != null)
				Items.InsertRange(index.Value, sectionForms);
			else
				Items.AddRange(sectionForms);

			foreach (FormSection sectionForm in sectionForms)
			{
				AttachSection(sectionForm);

				if (Device.RuntimePlatform != Device.Android)
				{
					// The TableSection enters Root only in UpdateTable; a null Title becomes an
					// empty string.
					var tableSection = new TableSection(sectionForm.Title ?? "");
					FormSectionToTableSection[sectionForm.UID] = tableSection;
				}

				foreach (FormEntry formEntry in sectionForm.Children)
				{
					AttachEntry(formEntry);

					if (Device.RuntimePlatform != Device.Android)
					{
						var tableCell = formEntry.GetCell();
						FormEntryToTableCell[formEntry.UID] = tableCell;
					}
				}
			}
		}

		public void RemoveSection(string sectionFormUID)
		{
			RemoveSections(new List<string> { sectionFormUID });
		}

		public void RemoveSections(List<string> sectionFormUIDs)
		{
			// UIDs not in Items are ignored; ToList lets Items change inside the loop.
			foreach (var sectionForm in Items.Where(x => sectionFormUIDs.Contains(x.UID)).ToList())
			{
				// Entries go first, because ClearSectionEntries needs the section in Items and its
				// TableSection in the map.
				ClearSectionEntries(sectionForm.UID);

				DetachSection(sectionForm);
				Items.Remove(sectionForm);

				if (Device.RuntimePlatform != Device.Android)
				{
					var tableSection = FormSectionToTableSection[sectionForm.UID];
					Root.Remove(tableSection);
					FormSectionToTableSection.Remove(sectionForm.UID);
				}
			}
		}

		public void ClearSectionEntries(string sectionFormUID)
		{
			// First throws InvalidOperationException for an unknown UID. The section itself stays
			// in Items and Root, emptied.
			var sectionForm = Items.First(x => x.UID == sectionFormUID);

			foreach (FormEntry formEntry in sectionForm.Children)
			{
				DetachEntry(formEntry);

				if (Device.RuntimePlatform != Device.Android)
				{
					FormEntryToTableCell.Remove(formEntry.UID);
				}
			}
			sectionForm.Children.Clear();

			if (Device.RuntimePlatform != Device.Android)
			{
				var tableSection = FormSectionToTableSection[sectionFormUID];
				tableSection.Clear();
			}
		}

		#endregion

		#region ENTRY

		public void AddEntry(string sectionFormUID, FormEntry entry, int? index = null)
		{
			AddEntries(sectionFormUID, new List<FormEntry> { entry }, index);
		}

		public void AddEntries(string sectionFormUID, List<FormEntry> entries, int? index = null)
		{
			// index counts within Children, hidden entries included; the new cells reach the
			// TableSection only in the next UpdateTable.
			var sectionForm = Items.First(x => x.UID == sectionFormUID);

			if (index != null)
				sectionForm.Children.InsertRange(index.Value, entries);
			else
				sectionForm.Children.AddRange(entries);

			foreach (FormEntry formEntry in entries)
			{
				AttachEntry(formEntry);

				if (Device.RuntimePlatform != Device.Android)
				{
					var tableCell = formEntry.GetCell();
					FormEntryToTableCell[formEntry.UID] = tableCell;
				}
			}
		}

		public void RemoveEntry(string entryFormUID)
		{
			FormSection sectionForm = null;
			FormEntry entryForm = null;
			// break leaves only the inner loop, so a UID found twice resolves to its last match; a
			// UID found nowhere leaves both null and the next lines throw.
			foreach (var section in Items)
				foreach (var entry in section.Children)
					if (entry.UID == entryFormUID)
					{
						sectionForm = section;
						entryForm = entry;
						break;
					}

			if (Device.RuntimePlatform != Device.Android)
			{
				var tableSection = FormSectionToTableSection[sectionForm.UID];
				var tableCell = FormEntryToTableCell[entryForm.UID];
				tableSection.Remove(tableCell);
				FormEntryToTableCell.Remove(entryForm.UID);
			}

			DetachEntry(entryForm);
			sectionForm.Children.Remove(entryForm);
			// A section left with no entries is removed and disposed as well.
			if (sectionForm.Children.Count == 0)
				RemoveSection(sectionForm.UID);
		}

		#endregion

		#region ATTACH/DETACH

		private void AttachSection(FormSection section)
		{
			section.VisibleChanged += Item_VisibleChanged;
		}

		private void DetachSection(FormSection section)
		{
			section.VisibleChanged -= Item_VisibleChanged;

			// Removal always ends with Dispose, after the handlers are unhooked.
			section.Dispose();
		}

		private void AttachEntry(FormEntry entry)
		{
			entry.VisibleChanged += Item_VisibleChanged;
			entry.CellSizeChanged += Entry_CellSizeChanged;
		}

		private void DetachEntry(FormEntry entry)
		{
			entry.VisibleChanged -= Item_VisibleChanged;
			entry.CellSizeChanged -= Entry_CellSizeChanged;

			entry.Dispose();
		}

		private void Entry_CellSizeChanged(object sender, EventArgs e)
		{
			// A size change only relayouts; the table itself is not rebuilt.
			RefreshLayout();
		}

		private void Item_VisibleChanged(object sender, System.EventArgs e)
		{
			if (IsVisibleChangedHandlerEnabled)
				NotifyItemsChanged();
		}

		#endregion

		#region LAYOUT

		public FormView()
		{
			// Uneven rows let each cell take its own height.
			HasUnevenRows = true;
		}

		double ForcedWidth, ForcedHeight;

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			if (GetNativeViewHeight != null)
				heightConstraint = GetNativeViewHeight(widthConstraint, heightConstraint);

			return base.OnMeasure(widthConstraint, heightConstraint);
		}

		#endregion
	}
}
