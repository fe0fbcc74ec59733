/*
 * Fetches the renderer that Xamarin.Forms Android attaches to a view, by reading the static
 * RendererProperty field of its Platform class through reflection.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.GLRenderer
{
    public static class ViewExtensions
    {
        private static readonly Type _platformType = Type.GetType("Xamarin.Forms.Platform.Android.Platform, Xamarin.Forms.Platform.Android", true);
        private static BindableProperty _rendererProperty;
        public static BindableProperty RendererProperty
        {
            get
            {
                // The field is looked up again on every get, overwriting the stored value.
                _rendererProperty = (BindableProperty)_platformType.GetField("RendererProperty", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                return _rendererProperty;
            }
        }

        public static IVisualElementRenderer GetRenderer(this BindableObject bindableObject)
        {
            var renderer = (IVisualElementRenderer)bindableObject.GetValue(RendererProperty);
            return renderer;
        }

    }
}
