/*
 * Image control whose SourceUrl drives loading: a local path is assigned straight to Source, while
 * a remote URL goes through the shared DataCache on a background task. Results are marshalled to
 * the main thread, where ImageLoading and LoadingFailed are updated for bindings. With UpdateCache
 * set, a cached image is shown first and then replaced when a fresh download arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
    public class CachedImage2 : FFImageLoading.Forms.CachedImage
    {
        /// <summary>
        /// Every change of this property, including the one made by the URL constructor, starts a
        /// new load.
        /// </summary>
        public static readonly BindableProperty SourceUrlProperty =
            BindableProperty.Create(
                nameof(SourceUrl),
                typeof(string),
                typeof(CachedImage2),
                default(string),
                propertyChanged: (bindable, value, newValue) =>
              {
                  var control = (CachedImage2)bindable;
                  control.Load();
              });

        /// <summary>
        /// Two-way by default, so a bound view model sees the flag go back to false when loading
        /// ends.
        /// </summary>
        public static readonly BindableProperty ImageLoadingProperty =
            BindableProperty.Create(
                nameof(ImageLoading),
                typeof(bool),
                typeof(CachedImage2),
                default(bool),
                defaultBindingMode: BindingMode.TwoWay);

                public static readonly BindableProperty LoadingFailedProperty =
            BindableProperty.Create(
                nameof(LoadingFailed),
                typeof(bool),
                typeof(CachedImage2),
                default(bool),
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Fixed at construction; when true, a cache hit is followed by a re-download that
        /// refreshes both the cache and the shown image.
        /// </summary>
        private bool UpdateCache;

        public string DiposeTag { get; set; }

        public string SourceUrl
        {
            get => (string)this.GetValue(SourceUrlProperty);
            set => this.SetValue(SourceUrlProperty, value);
        }

        public bool ImageLoading
        {
            get => (bool)this.GetValue(ImageLoadingProperty);
            set => this.SetValue(ImageLoadingProperty, value);
        }

        public bool LoadingFailed
        {
            get => (bool)this.GetValue(LoadingFailedProperty);
            set => this.SetValue(LoadingFailedProperty, value);
        }

        public CachedImage2() : base()
        {
            Init();
        }

        public CachedImage2(string url, bool updateCache = false)
        {
            // Init must run before SourceUrl is set, since the property-changed callback calls
            // Load, which reads UpdateCache.
            Init(updateCache);
            this.SourceUrl = url;
        }

        void Init(bool updateCache = false)
        {
            FixedAndroidMotionEventHandler = false;
            UpdateCache = updateCache;
        }

        void Load()
        {
            // Cleared on every load so an earlier failure doesn't linger; an empty or whitespace
            // URL then leaves Source as it was.
            this.LoadingFailed = false;

            if(String.IsNullOrWhiteSpace(SourceUrl))
            {
                return;
            }

            if (Common.Utilities.Utilities.IsLocalPath(this.SourceUrl))
            {
                // This branch never sets ImageLoading, so that flag is raised only for remote
                // URLs.
                Source = SourceUrl;
            }
            else
            {
                SetImageByUrlAsync();
            }
        }

        private void SetImageByUrlAsync()
        {
            ImageLoading = true;

            Task.Run(() =>
            {
                if (DataCache.Instance.Contains(SourceUrl))
                {
                    SetImageSource(DataCache.Instance.Get(SourceUrl));
                    // Errors from this refresh download are swallowed, because a cached image is
                    // already on screen.
                    if(UpdateCache)
                        DataCache.Instance.DownloadAndAdd(SourceUrl, (Exception e, string s) => { }, (List<DataCache.StreamResult> r) => { SetImageSource(r.First().GetBytes()); });
                }
                else
                {
                    // Only on a cache miss does a download error mark the image as failed; on
                    // success the first returned stream is shown.
                    DataCache.Instance.DownloadAndAdd(SourceUrl, (Exception e, string s) => ShowLoadingFailed(), (List<DataCache.StreamResult> r) => { SetImageSource(r.First().GetBytes()); });
                }
            }).ContinueWith(t =>
            {
                // Runs only when the task body itself throws, such as from the cache lookup.
                CalbedexUtil.ReportError(t);
                ShowLoadingFailed();
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void ShowLoadingFailed()
        {
            // Callers run off the UI thread, so the bindable flags are set on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                ImageLoading = false;
                LoadingFailed = true;
            });
        }

        private void SetImageSource(byte[] imageBytes)
        {
            // The factory wraps the same bytes in a new MemoryStream on each call, so the source
            // can be read more than once.
            var imageSource = ImageSource.FromStream(() => new MemoryStream(imageBytes));
            Device.BeginInvokeOnMainThread(() =>
            {
                Source = imageSource;
                ImageLoading = false;

            });
        }

        public static void DiposeImagesWithTag(string tag)
        {
            // Sends a message named by the tag from a throwaway sender; subscribers to that
            // message name receive it.
            MessagingCenter.Send<object>(new object(), tag);
        }

    }
}
