/*
 * Renders a TaskViewCell as a native list row from the TaskViewCell layout, filling in title,
 * detail, date and a coloured circle marker. An existing convertView is rebound rather than
 * inflated again. Each text and marker view is filled only if the layout contains it.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Common.Controls;
using Common.Droid.CustomRenderers;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.CustomRenderers
{
    class TaskViewCellRenderer : CellRenderer
    {
        private TaskViewCell cell;

        protected override View GetCellCore(Xamarin.Forms.Cell item, View convertView, ViewGroup parent, Context context)
        {
            cell = (TaskViewCell)item;

            // Sets the owning ListView's selector on every call, drawing the selectable background
            // on top of the rows.
            var listView = (ListView)parent;
            listView.SetSelector(Resource.Drawable.selectable_item_background);
            listView.SetDrawSelectorOnTop(true);

            var view = convertView;

            if (view == null)
            {
                // Inflated without a parent; the cast requires the context to be an Activity.
                view = (context as Activity).LayoutInflater.Inflate(Resource.Layout.TaskViewCell, null);
            }

            var circle = view.FindViewById<View>(Resource.Id.circle);
            var tvTitle = view.FindViewById<TextView>(Resource.Id.tvTitle);
            var tvDetail = view.FindViewById<TextView>(Resource.Id.tvDetail);
            var tvDate = view.FindViewById<TextView>(Resource.Id.tvDate);

            if (tvTitle != null)
            {
                tvTitle.Text = cell.Text;
            }

            if (tvDetail != null)
            {
                tvDetail.Text = cell.Detail;
                // The deadline goes on a second line of the detail; for example, detail "Pump
                // check" with deadline "Due soon" shows as two lines.
                if(!string.IsNullOrEmpty(cell.DeadlineText))
                {
                    tvDetail.Text = tvDetail.Text + "\n" + cell.DeadlineText;
                }
            }

            if (tvDate != null)
            {
                tvDate.Text = cell.DateText;
            }

            if (circle != null)
            {
                var frm_color = cell.TaskColor;
                // The marker is hidden when the colour is white or when its red, green and blue
                // components are all zero.
                var iswhite = frm_color == Xamarin.Forms.Color.White || (frm_color.R == 0 && frm_color.G == 0 && frm_color.B == 0);

                if(iswhite)
                {
                    circle.Visibility = ViewStates.Invisible;
                }
                else
                {
                    // Mutate gives this row its own drawable state, so recolouring one circle does
                    // not change others that share the resource. The circle's background must be a
                    // GradientDrawable.
                    var Background = (GradientDrawable)circle.Background.Mutate();
                    Background.SetColor(Xamarin.Forms.Platform.Android.ColorExtensions.ToAndroid(frm_color));
                    Background.InvalidateSelf();
                }
            }

            return view;
        }
    }
}
