/*
 * Web view that runs JavaScript: ExecuteJavascript hands the script to the platform view through
 * OnExecuteJavascript, and the platform gives the result back to OnJavascriptResultReceived, which
 * raises JavascriptResultReceived.
 */
using System;
using Xamarin.Forms;

namespace Common.Controls
{
	public class ExtendedWebView : WebView
	{
		public event EventHandler<string> OnExecuteJavascript;
		public event EventHandler<string> JavascriptResultReceived;

		public void ExecuteJavascript(string javascript)
		{
			OnExecuteJavascript?.Invoke(this, javascript);
		}

		public void OnJavascriptResultReceived(string result)
		{
			JavascriptResultReceived?.Invoke(this, result);
		}
	}
}
