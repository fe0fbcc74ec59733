/*
 * Renders a TreeViewCell as an indented row for the TreeNode taken from the cell's binding
 * context. Nodes with descendants show a bold title and an arrow that points down when expanded
 * and right when collapsed. Leaves show a normal title and no expand area. Taps on the row go to
 * the node's OnClicked, and taps on the arrow area go to OnExpand.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Common.Controls;
using Common.Controls.Tree;
using Common.Droid.CustomRenderers;
using Common.Droid.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;
using ListView = Android.Widget.ListView;

namespace Common.Droid.CustomRenderers
{
    class TreeViewCellRenderer : CellRenderer
    {
        private TreeViewCell cell;
        /// <summary>
        /// Node of the row bound most recently; the click handlers forward to whichever node is
        /// held here at the moment they fire.
        /// </summary>
        private TreeNode node;

        protected override View GetCellCore(Xamarin.Forms.Cell item, View convertView, ViewGroup parent, Context context)
        {
            // Null if the item is not a TreeViewCell or its binding context is not a TreeNode.
            node = (item as TreeViewCell)?.BindingContext as TreeNode;

            var listView = (ListView)parent;
            listView.SetSelector(Resource.Drawable.selectable_item_background);
            listView.SetDrawSelectorOnTop(true);

            var view = convertView;

            // A new view is inflated on every call, replacing convertView, so handlers and
            // settings from earlier bindings never carry over.
            view = (context as Activity).LayoutInflater.Inflate(Resource.Layout.TreeViewCell, null);


            var indentView = view.FindViewById<View>(Resource.Id.treeviewIndentView);
            var container = view.FindViewById<LinearLayout>(Resource.Id.treeviewContainer);
            var tvTitle = view.FindViewById<TextView>(Resource.Id.treeviewTitle);
            var expandContainer = view.FindViewById<LinearLayout>(Resource.Id.treeviewExpandContainer);
            var expandBtn = view.FindViewById<ImageView>(Resource.Id.treeviewExpandBtn);


            if (node.DescendantIncluded)
            {
                expandContainer.Click += OnExpand;
                container.Click += OnClicked;
            }
            else
            {
                container.Click += OnClicked;
            }

            if (tvTitle != null)
            {
                tvTitle.Text = node.Title;
            }

            if (indentView != null)
            {
                // IndentWidth is truncated to whole dp before conversion to pixels; for example,
                // 32.9 becomes 32 dp.
                indentView.LayoutParameters.Width = CommonUtils.PixelsFromDp((int)node.IndentWidth);
            }

            if (expandBtn != null)
            {
                // The typeface is set in both branches because a bound view's bold state depends
                // only on whether the node has descendants.
                if (node.DescendantIncluded)
                {
                    tvTitle.SetTypeface(null, TypefaceStyle.Bold);
                    if (node.IsExpanded)
                    {
                        expandBtn.SetImageResource(Resource.Drawable.Tree_ArrowDown);
                    }
                    else
                    {
                        expandBtn.SetImageResource(Resource.Drawable.Tree_ArrowRight);
                    }
                }
                else
                {
                    tvTitle.SetTypeface(null, TypefaceStyle.Normal);
                    // Gone removes the expand area from the layout, so it takes no space on leaf
                    // rows.
                    expandContainer.Visibility = ViewStates.Gone;
                }
            }

            return view;

        }

        private void OnClicked(object sender, EventArgs e)
        {
            node.OnClicked(null);
        }
        private void OnExpand(object sender, EventArgs e)
        {
            node.OnExpand();
        }
    }
}
