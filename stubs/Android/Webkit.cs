// Stands in for Android.Webkit: a web view that keeps the URL it was asked to load (nothing is fetched or
// drawn) and the client that the app hands its navigations to.
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	[Register("android/webkit/WebView")]
	public class WebView : ViewGroup
	{
		public WebView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public string Url { get; private set; }

		public WebSettings Settings { get; } = new WebSettings();

		internal WebViewClient Client { get; private set; }

		public void SetWebViewClient(WebViewClient client) => Client = client;

		internal IDictionary<string, string> Headers { get; private set; }

		public void LoadUrl(string url) => LoadUrl(url, null);

		public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
		{
			Url = url;
			Headers = additionalHttpHeaders;
			HostState = "url=" + url;
		}
	}

	public interface IWebResourceRequest
	{
		Android.Net.Uri Url { get; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
		{
		}

		public virtual void OnPageFinished(WebView view, string url)
		{
		}

		public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
	}
}
