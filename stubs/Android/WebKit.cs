// Part of the Mono.Android stand-in: Android.Webkit.WebView. Loads the app's assets (file:///android_asset/...) as
// text; other URLs are only remembered.
using System;
using System.IO;
using Android.Content;
using Android.Util;

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }

        public bool BuiltInZoomControls { get; set; }

        public bool LoadWithOverviewMode { get; set; }

        public bool UseWideViewPort { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
    }

    public class WebView : Android.Views.ViewGroup
    {
        const string AssetPrefix = "file:///android_asset/";

        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        /// <summary>Stand-in only: the HTML loaded (an asset's text or the data given); null for other URLs.</summary>
        public string Html { get; private set; }

        /// <summary>Stand-in only: the loaded HTML as plain text.</summary>
        public string Text => Html == null ? null : Android.Text.Html.FromHtml(Html).ToString();

        /// <summary>
        /// The client is ignored in this stub, unlike Android, which uses it for the page's
        /// navigation and load events.
        /// </summary>
        public void SetWebViewClient(WebViewClient client)
        {
        }

        /// <summary>
        /// Only asset and file URLs are read, into Html; any other URL is just kept in Url, whereas
        /// Android fetches and renders it.
        /// </summary>
        public virtual void LoadUrl(string url)
        {
            Url = url;
            Html = null;
            string path = null;
            if (url != null && url.StartsWith(AssetPrefix, StringComparison.OrdinalIgnoreCase))
                path = Android.Content.Res.ResourceTable.FindAsset(Uri.UnescapeDataString(url.Substring(AssetPrefix.Length)));
            else if (url != null && url.StartsWith("file://"))
                path = Uri.UnescapeDataString(url.Substring("file://".Length));
            if (path != null && File.Exists(path))
                Html = File.ReadAllText(path);
        }

        public void LoadData(string data, string mimeType, string encoding)
        {
            Url = "data:" + mimeType;
            Html = data;
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Url = baseUrl;
            Html = data;
        }

        public void Reload() => LoadUrl(Url);
    }
}
