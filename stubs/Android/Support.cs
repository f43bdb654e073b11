// Stand-in for the Xamarin.Android.Support v4/v7 members the app calls: permission checks (every permission is
// granted off-device), FileProvider URIs, and the v7 AlertDialog.
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>Grants every permission asked for and calls OnRequestPermissionsResult (queued, as on a device).</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            AndroidHost.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }

    public class FileProvider : Java.Lang.Object
    {
        /// <summary>A content:// URI for the file; its LocalPath is the file's path.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            return Android.Net.Uri.Content(authority, file);
        }
    }
}

namespace Android.Support.V4.View
{
    /// <summary>Present so the namespace exists (the app imports it but uses nothing from it).</summary>
    public static class ViewCompat
    {
    }
}

namespace Android.Support.V7.App
{
    public class AlertDialog : Android.App.AlertDialog
    {
        protected internal AlertDialog(Context context) : base(context)
        {
        }

        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(new AlertDialog(context))
            {
            }
        }
    }
}
