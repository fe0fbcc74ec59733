/*
 * Forces every label it renders onto a single line. The setting is reapplied after the base
 * handling of an element change and of each LineBreakMode change, so it always comes after the
 * base renderer's own work for that property.
 */
using System;
using Android.Content;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Text;
using System.ComponentModel;
using AndroidRes = Android.Resource;

namespace Common.Droid.CustomRenderers
{	
    public class SingleLineLabelRenderer : LabelRenderer
    {
		public SingleLineLabelRenderer() : base()
		{

		}

		/// <summary>
		/// Constructor for the Android runtime's Java-handle path; both constructors build the
		/// renderer the same way.
		/// </summary>
		public SingleLineLabelRenderer(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base()
		{

		}

		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);
			RefreshSingleLineProperty();
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			if (e.PropertyName == "LineBreakMode")
				RefreshSingleLineProperty();
		}

        private void RefreshSingleLineProperty()
        {
			Control?.SetSingleLine(true);
        }
    }
}
