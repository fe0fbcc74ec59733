/*
 * Makes the native background of an Android EditText transparent, which hides its underline.
 * Controls that are not EditText are left unchanged.
 */
using System;
using Android.Content;
using Android.Widget;
using Common;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using System.Security.Cryptography.X509Certificates;
using Android.Runtime;

namespace Common.Droid.Effects
{
    public class RemoveUnderlineEffectAndroid : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {

                // The cast yields null for any non-EditText control, and the method then returns
                // without changes.
                var editText = Control as EditText;

                if (null == editText)
                {
                    return;
                }

                // The underline is part of the EditText background, so a transparent background
                // color removes it.
                editText.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
            catch (Exception ex)
            {

            }
        }


        protected override void OnDetached()
        {
        }
    }
}
