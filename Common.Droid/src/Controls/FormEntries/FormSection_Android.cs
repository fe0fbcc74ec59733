/*
 * Builds the native view for one form section: an optional title above a card whose container
 * holds one view per visible entry. AddChild maps each model entry to its Android view by type,
 * falls back to an app-specific resolver from the DependencyService, and separates consecutive
 * children with a thin gray line. Card margins depend on whether the section is first and whether
 * the form wants margins. DisposeFormSectionView lets entry views that support it release their
 * model subscriptions.
 */
using System;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Provider;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Droid.Utilities;
using Common.Droid.Utils;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Orientation = Android.Widget.Orientation;
using View = Android.Views.View;

namespace Common.Droid.Controls.FormEntries
{
    public class FormSection_Android : LinearLayout, IFormViewSection
    {
        TextView tvTitle;
        LinearLayout ChildContainer;
        CardView CardView;
        bool IsFirstSection;
        bool HasMargin;
        /// <summary>
        /// The margin flags must be stored before Init runs, because Init applies them through
        /// UpdateMargin.
        /// </summary>
        public FormSection_Android(Context context, FormSection entry, bool isFirstSection, bool hasMargin) : base(context)
        {
            this.IsFirstSection = isFirstSection;
            this.HasMargin = hasMargin;
            Init();
            SetEntry(entry);
        }

        void Init()
        {
            this.Orientation = Orientation.Vertical;
            this.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            Inflate(this.Context, Resource.Layout.form_section, this);
            tvTitle = this.FindViewById<TextView>(Resource.Id.tvTitle);
            ChildContainer = this.FindViewById<LinearLayout>(Resource.Id.childContainer);
            CardView = this.FindViewById<CardView>(Resource.Id.cardView);
            UpdateMargin(this.HasMargin);
        }

        public void SetEntry(FormSection formSection)
        {
            // A blank title hides the header text so it takes no space.
            tvTitle.Visibility = String.IsNullOrWhiteSpace(formSection.Title) ? ViewStates.Gone : ViewStates.Visible;
            tvTitle.Text = formSection.Title;
        }

        public void UpdateMargin(bool hasMargin)
        {
            this.HasMargin = hasMargin;
            // With T as the 10 dp value, a first section with margins gets T on the sides and top
            // and T/2 at the bottom, and later sections get T/2 on top, so adjacent cards sit T
            // apart; without margins the sides and corner radius are zero.
            var topBottomMargin = CommonUtils.PixelsFromDp(10);
            var sideMargin = this.HasMargin ? topBottomMargin : 0;
            CardView.Radius = this.HasMargin ? CommonUtils.PixelsFromDp(2) : 0;
            Utilities.Utils.SetMargins(CardView, sideMargin, IsFirstSection ? topBottomMargin : (topBottomMargin / 2), sideMargin, topBottomMargin/2);
        }

        /// <summary>
        /// Hidden entries and entries with no view return before any divider is added, so dividers
        /// only ever sit between two added views.
        /// </summary>
        public void AddChild(FormEntry entry)
        {
            if (!entry.Visible)
                return;
            var view = GetView(entry);
            if (view == null)
                return;
            if (ChildContainer.ChildCount > 0)
            {
                var line = new View(this.Context);
                // The divider's height is CommonUtils.GetDpSize cast to whole pixels.
                line.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)CommonUtils.GetDpSize());
                line.SetBackgroundColor(Xamarin.Forms.Color.FromHex("#e0e0e0").ToAndroid());
                this.ChildContainer.AddView(line);
            }
            this.ChildContainer.AddView(view);
        }

        public void DisposeFormSectionView()
        {
            // Only children implementing IFormViewEntry are told to dispose, so dividers and other
            // views are skipped by the cast; a null container ends the loop at once because the
            // lifted comparison is false.
            for (int i = 0; i < ChildContainer?.ChildCount; i++)
            {
                var child = ChildContainer.GetChildAt(i) as IFormViewEntry;
                child?.DisposeFormEntryView();
            }
        }

        /// <summary>
        /// Checks run in this order and the first match wins, so an entry that is also an instance
        /// of an earlier-listed type gets that earlier view.
        /// </summary>
        View GetView(FormEntry entry)
        {
            if (entry is TextFormEntry)
                return new TextFormEntry_Android(this.Context, (TextFormEntry)entry);
            if (entry is IntegerFormEntry)
                return new IntegerFormEntry_Android(this.Context, (IntegerFormEntry)entry);
            if (entry is BigIntegerFormEntry)
                return new BigIntegerFormEntry_Android(this.Context, (BigIntegerFormEntry)entry);
            if (entry is FloatFormEntry)
                return new FloatFormEntry_Android(this.Context, (FloatFormEntry)entry);
            if (entry is BoolFormEntry)
                return new BoolFormEntry_Android(this.Context, (BoolFormEntry)entry);
            if (entry is DateFormEntry)
                return new DateFormEntry_Android(this.Context, (DateFormEntry)entry);
            if (entry is LabelFormEntry)
                return new LabelFormEntry_Android(this.Context, (LabelFormEntry)entry);
            if (entry is TimeDurationFormEntry)
                return new TimeDurationFormEntry_Android(this.Context, (TimeDurationFormEntry)entry);
            if (entry is NavigateFormEntry)
                return new NavigateFormEntry_Android(this.Context, (NavigateFormEntry)entry);
            if (entry is EnumFormEntry)
                return new EnumFormEntry_Android(this.Context, (EnumFormEntry)entry);
            if (entry is PhotoFormEntry)
                return new PhotoFormEntry_Android(this.Context, (PhotoFormEntry)entry);
            if (entry is TextMultiLineFormEntry)
                return new TextMultiLineFormEntry_Android(this.Context, (TextMultiLineFormEntry)entry);
            if (entry is SegmentedControlEntry)
                return new SegmentedControlCell_Android(this.Context, (SegmentedControlEntry)entry);
            if (entry is ButtonFormEntry)
                return new ButtonFormEntry_Android(this.Context, (ButtonFormEntry)entry);
            if (entry is NavigateMultiLineFormEntry)
                return new NavigateMultiLineFormEntry_Android(this.Context, (NavigateMultiLineFormEntry)entry);
            if (entry is TimeFormEntry)
                return new TimeFormEntry_Android(this.Context, (TimeFormEntry)entry);
            
            // Types not handled above go to the app's registered resolver; if none is registered
            // or it returns null, the exception below is thrown.
            var cellView = DependencyService.Get<IAppSpecificFormEntryResolver>()?.GetView(entry);
            if (cellView != null)
            {
                return cellView;
            }

            throw new NotImplementedException("Form entry not implemented for Android");
        }
    }
}
