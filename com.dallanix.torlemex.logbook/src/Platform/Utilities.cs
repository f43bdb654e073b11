/*
 * Android implementation of the platform services that shared code calls through
 * IPlatformUtilities. It covers file I/O rooted at the app's personal folder, the app version,
 * flattening an object's properties into string pairs, handing PDFs and other files to other apps
 * through a FileProvider URI, and BMP to PNG conversion. The context given to the constructor is
 * used only for the package lookup; the share methods take their own context argument and cast it
 * to Context or Activity. SaveFile and SendPDF pass paths through FixPath, so bare file names end
 * up under the personal folder and the target directory exists before anything is written.
 */
using com.dallanix.torlemex.logbook.Platform.Wifi;
using Newtonsoft.Json;
using TorleMex.Mobile.Shared;
using TorleMex.Mobile.Shared.Utilities;
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Collections.Generic;
using Android.Content;
using System.Net.Http;
using System.Net.Http.Headers;
using Android.Content.PM;
using Android.Net;
using Environment = System.Environment;
using Path = System.IO.Path;
using Android.Support.V4.Content;
using Android.Widget;
using System.Reflection;
using Android.Graphics;

namespace com.dallanix.torlemex.logbook.Platform
{
    public class Utilities : IPlatformUtilities
    {
        private Context _context;

        public Utilities(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// Sleeps 200 ms on a thread-pool thread and then returns true, so awaiting callers pause
        /// without blocking the calling thread.
        /// </summary>
        public async Task<bool> BackgroundSleepOperation()
        {
            return await Task.Run<bool>(() =>
            {
                System.Threading.Thread.Sleep(200);
                return true;
            });
        }

        public string GetVersion()
        {
            try
            {
                // Looks up this app's own package by its fixed name. Any exception returns the
                // placeholder version string instead of propagating.
                return _context.PackageManager.GetPackageInfo("com.dallanix.torlemex.logbook", PackageInfoFlags.Activities)
                    .VersionName;
            }
            catch (System.Exception)
            {
                return "X.XX";
            }
        }

        public PlatformType PlatformType
        {
            get { return PlatformType.Android; }
        }

        public void Delete(string path)
        {
            System.IO.File.Delete(path);
        }


        public string GetDatabasePath()
        {
            // The same personal folder is also the default root that FixPath uses for bare file
            // names.
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        public string[] GetFiles(string path, string searchPattern)
        {
            return Directory.GetFiles(path, searchPattern);
        }

        public bool DoesFileExist(string filePath)
        {
           return File.Exists(filePath);
        }

        /// <summary>
        /// Returns the path that was actually written, which may differ from the argument, so
        /// callers should keep the returned value.
        /// </summary>
        public string SaveFile(string filePath, byte[] data)
        {
            filePath = FixPath(filePath);
            File.WriteAllBytes(filePath, data);
            return filePath;
        }
       
        public byte[] ReadFile(string file)
        {
            return File.ReadAllBytes(file);
        }
  
        /// <summary>
        /// A path with a directory part keeps that directory and creates it if it is missing. A
        /// bare name such as "report.pdf" becomes "&lt;personal&gt;/report.pdf", and the personal
        /// folder is created if needed.
        /// </summary>
        private string FixPath(string filePath)
        {
            string directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            else
            {
                filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filePath);
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }
            return filePath;
        }

        /// <summary>
        /// Reads the public properties of the compile-time type T, not the runtime type of obj.
        /// Properties whose value is null are left out. For example, Name="A" with Count=null
        /// yields only ("Name","A").
        /// </summary>
        public List<KeyValuePair<string, string>> ObjectToValuePairs<T>(T obj)
        {
            var ret = new List<KeyValuePair<string, string>>();
            var fields = typeof(T).GetProperties();

            foreach (var key in fields)
            {
                var value = key.GetValue(obj);
                if (value != null)
                {
                    var svalue = value.ToString();
                    ret.Add(new KeyValuePair<string, string>(key.Name, svalue));
                }
            }

            return ret;
        }

        /// <summary>
        /// Copies the file into the public Downloads folder, replacing any file with the same name
        /// there. It then opens the copy through a FileProvider URI with a read grant. If no app
        /// can view PDFs, it shows a toast. The Downloads path is returned in both cases.
        /// </summary>
        public string ShowPDF(object context, string fileName, string fileNameOnly)
        {
            var bytes = File.ReadAllBytes(fileName);
            var outfile = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, Path.GetFileName(fileName));
            File.WriteAllBytes(outfile, bytes);
            var f = new Java.IO.File(outfile);
            f.SetReadable(true);
            // The authority string must match a FileProvider declared in the app manifest, or
            // GetUriForFile throws.
            var uri = FileProvider.GetUriForFile((Context)context, "com.dallanix.torlemex.logbook.fileprovider", f);
            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, "application/pdf");
            intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NoHistory | ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
            try
            {
                (context as Context).StartActivity(intent);
            }
            catch (Exception e)
            {
                Toast.MakeText((context as Context), "No Application Available to View PDF", ToastLength.Short).Show();
            }
            return outfile;
        }

        /// <summary>
        /// Reads the source after FixPath, writes a private copy named fileName into the app's
        /// internal files directory, and offers it through a share chooser. The returned path is
        /// built from the personal folder and fileName, not from the stream path that is shared.
        /// </summary>
        public string SendPDF(object context, string fileName, string privateFilePath)
        {           
            privateFilePath = FixPath(privateFilePath);
            var bytes = File.ReadAllBytes(privateFilePath);

            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);

            // The context must be an Activity for this cast. Private mode replaces any existing
            // internal file with the same name.
            var fos = (context as Android.App.Activity).OpenFileOutput(fileName, Android.Content.FileCreationMode.Private);
            fos.Write(bytes, 0, bytes.Length);
            fos.Close();

            Intent sendIntent = new Intent(Intent.ActionSend);
            sendIntent.SetType("application/pdf");

            Android.Net.Uri uri = FileProvider.GetUriForFile((Context)context, "com.dallanix.torlemex.logbook.fileprovider", Android.App.Application.Context.GetFileStreamPath(fileName));
            sendIntent.PutExtra(Intent.ExtraStream, uri);
            sendIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

            (context as Context).StartActivity(Android.Content.Intent.CreateChooser(sendIntent, "Options"));
            return filePath;
        }

        /// <summary>
        /// Follows the same copy-and-share steps as SendPDF, with a generic binary MIME type. The
        /// source path is used as given, without FixPath.
        /// </summary>
        public string SendFile(object context, string fileName, string privateFilePath)
        {
            var bytes = File.ReadAllBytes(privateFilePath);
            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);

            var fos = (context as Android.App.Activity).OpenFileOutput(fileName, Android.Content.FileCreationMode.Private);
            fos.Write(bytes, 0, bytes.Length);
            fos.Close();

            Intent sendIntent = new Intent(Intent.ActionSend);
            sendIntent.SetType("application/octet-stream");

            Android.Net.Uri uri = FileProvider.GetUriForFile((Context)context, "com.dallanix.torlemex.logbook.fileprovider", Android.App.Application.Context.GetFileStreamPath(fileName));
            sendIntent.PutExtra(Intent.ExtraStream, uri);
            sendIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

            (context as Context).StartActivity(Android.Content.Intent.CreateChooser(sendIntent, "Options"));
            return filePath;
        }

        /// <summary>
        /// Returns null for null input. The quality argument is ignored for PNG because PNG is
        /// lossless.
        /// </summary>
        public byte[] BmpToPng(byte[] bmpData)
        {
            if (bmpData == null)
                return null;

            using (var bitmap = BitmapFactory.DecodeByteArray(bmpData, 0, bmpData.Length))
            {
                using (var ms = new MemoryStream())
                {
                    bitmap.Compress(Bitmap.CompressFormat.Png, 0, ms);
                    return ms.ToArray();
                }
            }
        }
    }
}
