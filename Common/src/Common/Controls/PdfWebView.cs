/*
 * Web view that shows a local document file, e.g. a PDF, with zooming left to the platform view.
 */
using Xamarin.Forms;

namespace Common.Controls
{
	public class PdfWebView : WebView
	{
		public void SetSource(string localPath)
		{
			Source = new UrlWebViewSource { Url = new System.Uri(localPath).AbsoluteUri };
		}
	}
}
