/*
 * Scrollable Android host for a FormView model: a vertical container holding an optional header,
 * one section view per section with visible content, and an optional footer. The whole content is
 * rebuilt from the model on construction, on the model's ItemsUpdated event while the view is
 * visible, and again whenever it becomes visible. HasFab and HasMargin property changes are
 * applied in place without a rebuild. Model subscriptions are removed in Dispose or OnDispose, and
 * OnDispose also drops the model, so later rebuilds leave the form empty.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Droid.Utils;
using Common.Utilities;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
    public class FormView_Android : ScrollView
    {
        LinearLayout TableViewContainer;
        FormView FormView;
        Container Header;
        Container Footer;
        /// <summary>
        /// False while the view is invisible or gone, so ItemsUpdated events are ignored then;
        /// becoming visible again rebuilds to catch up.
        /// </summary>
        bool ListenToUpdates = true;


        public FormView_Android(Context context, FormView formView, Container header, Container footer) : base(context)
        {
            FormView = formView;
            this.Header = header;
            this.Footer = footer;
            init();
            // Content is built before subscribing, so the first build comes only from this call.
            this.ItemsUpdated();
            FormView.ItemsUpdated += FormView_ItemsUpdated;
            FormView.PropertyChanged += FormView_PropertyChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (FormView != null)
                    {
                        FormView.ItemsUpdated -= FormView_ItemsUpdated;
                        FormView.PropertyChanged -= this.FormView_PropertyChanged;
                    }
                }
                catch { }
            }
        }

        void init()
        {
            this.SetBackgroundColor(CalbedexUtil.LightGray.ToAndroid());
            this.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            this.TableViewContainer = new LinearLayout(this.Context);
            this.TableViewContainer.Orientation = global::Android.Widget.Orientation.Vertical;
            this.TableViewContainer.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            this.UpdateHasFab();
            this.AddView(TableViewContainer);
        }

        protected override void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);
            switch (visibility)
            {
                case ViewStates.Visible:
                    ListenToUpdates = true;
                    ItemsUpdated();
                    break;

                case ViewStates.Invisible:
                case ViewStates.Gone:
                    ListenToUpdates = false;
                    break;
            }
        }

            void FormView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FormView.HasFab))
                UpdateHasFab();
            if (e.PropertyName == nameof(FormView.HasMargin))
                UpdateHasMargin();
        }

        void UpdateHasMargin()
        {
            // Only section views respond; the header and footer containers are skipped by the
            // cast.
            for (int i = 0; i < TableViewContainer.ChildCount; i++)
            {
                var child = TableViewContainer.GetChildAt(i) as FormSection_Android;
                child?.UpdateMargin(FormView.HasMargin);
            }
        }

        void UpdateHasFab()
        {
            // Adds 80 dp of bottom padding inside the container when HasFab is set, and removes it
            // otherwise.
            TableViewContainer.SetPadding(0, 0, 0, FormView.HasFab ? CommonUtils.PixelsFromDp(80) : 0);
        }

        public void FormView_ItemsUpdated(object sender, EventArgs e)
        {
            if (ListenToUpdates)
                ItemsUpdated();
        }

        public void OnDispose()
        {
            if (FormView != null)
            {
                FormView.ItemsUpdated -= FormView_ItemsUpdated;
                FormView.PropertyChanged -= FormView_PropertyChanged;
                this.FormView = null;
            }
        }

        void ItemsUpdated()
        {
            // Views are cleared even when the model is gone, so after OnDispose a rebuild leaves
            // the container empty.
            ClearExistingViews();
            if (FormView == null)
                return;
            SetHeaderView();
            AddSections();
            SetFooterView();
        }

        void ClearExistingViews()
        {
            for (int i = 0; i < TableViewContainer.ChildCount; i++)
            {
                var child = TableViewContainer.GetChildAt(i) as IFormViewSection;
                // Sections release their entry subscriptions first; RemoveAllViews then also
                // detaches the header and footer, which must happen before the next rebuild can
                // add them again, since a view can have only one parent.
                child?.DisposeFormSectionView();
            }
            TableViewContainer.RemoveAllViews();
        }

        void AddSections()
        {
            // Only the first section actually added gets the larger top margin; hidden sections
            // and sections whose children are all hidden do not use it up.
            var isFirstSection = true;
            foreach (var section in FormView.Items)
            {
                if (!section.Visible)
                    continue;
                if (!section.Children.Any(x => x.Visible))
                    continue;
                var entry = new FormSection_Android(this.Context, section, isFirstSection, FormView.HasMargin);
                isFirstSection = false; 
                this.TableViewContainer.AddView(entry);
                foreach (var child in section.Children)
                {
                    entry.AddChild(child);
                }
            }
        }

        public void SetFooterView()
        {
            // Views are appended in call order, so the footer lands after every section.
            if (this.Footer != null)
                this.TableViewContainer.AddView(this.Footer);
        }

        public void SetHeaderView()
        {
            if (this.Header != null)
                this.TableViewContainer.AddView(this.Header);
        }
    }
}
