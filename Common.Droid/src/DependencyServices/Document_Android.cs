/*
 * Lets the user pick a single document of any type through Android's content chooser. The chosen
 * content is copied into a local file, and that file's path is passed to the caller's handler. The
 * result arrives through the activity's StartActivity callback, so the handler runs later. It runs
 * only when a file was actually copied.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls;
using Common.Droid.Controls;
using Common.DependencyServices;
using Xamarin.Forms;
using XamarinApplication = Xamarin.Forms.Application;
using AndroidApp = Android.App.Application;
using Java.IO;
using Android.Provider;
using Android.Database;
using Android.Net;
using Common.Droid.Utilities;
using Common.Extensions;
using Common.Droid.Utils;

namespace Common.Droid.DependencyServices
{
    class Document_Android : IDocument
    {
        public void ShowDocumentPicker(Action<string> handler)
        {
            Intent pickerIntent = new Intent(Intent.ActionPick);
            pickerIntent.SetType("*/*");
            // The action is switched to GET_CONTENT and the type set above is kept, so providers
            // such as cloud storage can answer, not only media pickers.
            pickerIntent.SetAction(Intent.ActionGetContent);

            ExtentedFormsAppCompatActivity activity = (ExtentedFormsAppCompatActivity)Forms.Context;

            activity.StartActivity(pickerIntent, (requestCode, resultCode, intent) =>
            {
                if (intent != null)
                {
                    Android.Net.Uri uri = null;
                    ClipData clipData = intent.ClipData;
                    // A single selection arrives in Data. Some providers return ClipData instead,
                    // and then only its first item is used.
                    if (intent.Data != null)
                    {
                        uri = intent.Data;
                    }
                    else if (clipData != null)
                    {
                        ClipData.Item item = clipData.GetItemAt(0);
                        uri = item.Uri;
                    }

                    if (uri != null)
                    {
                        // The content URI is copied to a local file because content URIs can stop
                        // being readable after the callback. A null result, meaning the copy
                        // failed, skips the handler.
                        var file = Utilities.Utils.CopyFileFromUri(uri);
                        if (file != null)
                        {
                            handler.Invoke(file);
                        }
                    }
                }
            });
        }
    }
}
