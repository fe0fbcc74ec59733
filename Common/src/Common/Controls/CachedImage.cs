/*
 * Shows an image named by SourceUrl, which is either a local path or a remote address kept in
 * DataCache. Each change of SourceUrl runs LoadAsync. A local path becomes the Source at once, a
 * cached address is shown from its bytes, and any other address is downloaded with
 * DataCache_Completed and DataCache_Failed as callbacks. For non-local loads, ImageLoading stays
 * true until SetImage or DataCache_Failed clears it, and LoadingCompleted or LoadingFailed reports
 * the outcome.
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
    public class CachedImage : Image
    {
        private readonly bool UpdateCache;

        public event EventHandler LoadingCompleted;

        public event EventHandler LoadingFailed;

        public static readonly BindableProperty SourceUrlProperty =
            BindableProperty.Create(
              "SourceUrl",
              typeof(string),
              typeof(CachedImage),
              default(string),
              propertyChanged: async (bindable, value, newValue) =>
              {
                  var control = (CachedImage)bindable;
                  // Exceptions from LoadAsync take the same path as a failed download, so
                  // ImageLoading is cleared and LoadingFailed is raised.
                  try
                  {
                      await control.LoadAsync();
                  }
                  catch (Exception e)
                  {
                      control.DataCache_Failed(e, control.SourceUrl);
                  }
              });

        public static readonly BindableProperty ImageLoadingProperty =
            BindableProperty.Create(
              "ImageLoading",
              typeof(bool),
              typeof(CachedImage),
              default(bool),
              defaultBindingMode: BindingMode.OneWay);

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
        public CachedImage()
        {
        }

        public CachedImage(string url, bool updateCache = false) : this()
        {
            // UpdateCache must be set before SourceUrl, because assigning SourceUrl starts
            // LoadAsync, which reads it; the parameterless constructor leaves it false.
            this.UpdateCache = updateCache;
            this.SourceUrl = url;
        }

        private async Task LoadAsync()
        {
            if (Utilities.Utilities.IsLocalPath(this.SourceUrl))
            {
                // A local path skips the cache and never sets ImageLoading; the string goes
                // through ImageSource's implicit conversion.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.Source = this.SourceUrl;
                    this.LoadingCompleted?.Invoke(this, EventArgs.Empty);
                });

                return;
            }

            ImageLoading = true;

            if (DataCache.Instance.Contains(this.SourceUrl))
            {
                // With UpdateCache the cached image is shown first and the address is fetched
                // again; a completed download then replaces it through DataCache_Completed.
                await Task.Run(() => SetImage(this.SourceUrl, DataCache.Instance.Get(this.SourceUrl)));
                if(UpdateCache)
                    DataCache.Instance.DownloadAndAdd(this.SourceUrl, DataCache_Failed, DataCache_Completed);
            }
            else
            {
                DataCache.Instance.DownloadAndAdd(this.SourceUrl, DataCache_Failed, DataCache_Completed);
            }
            
        }

        private void DataCache_Completed(List<DataCache.StreamResult> res)
        {
            this.SetImage(this.SourceUrl, res.First().GetBytes());
        }

        private void DataCache_Failed(Exception exception, string url)
        {
            ImageLoading = false;
            this.LoadingFailed?.Invoke(this, EventArgs.Empty);
        }

        private void SetImage(string remoteUrl, byte[] imageBytes)
        {
            // The factory opens a new MemoryStream over the same bytes each time the source is
            // read.
            var imageSource = ImageSource.FromStream(() => new MemoryStream(imageBytes));
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    this.Source = imageSource;
                }
                catch (Exception e)
                {
                    // If assigning the stream source throws, the error is reported and the remote
                    // address itself becomes the source.
                    CalbedexUtil.ReportError(e, "CachedImage.SetImage", remoteUrl);
                    this.Source = remoteUrl;
                }

                ImageLoading = false;

                this.LoadingCompleted?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
