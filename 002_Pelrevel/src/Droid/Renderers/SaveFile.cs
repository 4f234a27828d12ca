/*
 * Saves a byte array as a file and opens it in another app. SaveFiles writes the bytes under the
 * app's personal folder after awaiting a storage permission prompt. OpenFile then reads that file
 * back, writes a second copy to external storage, builds a URI for the copy and starts a view
 * intent whose MIME type follows the file extension. The returned path is the personal-folder
 * copy. Failures of the writes, the read, the permission check and the activity launch are caught
 * and written to the console or shown as toasts.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidX.Core.Content;
using Pelrevel.Controls;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using File = Java.IO.File;
using Uri = Android.Net.Uri;

[assembly: Xamarin.Forms.Dependency(typeof(Pelrevel.Droid.Renderers.SaveFile))]
namespace Pelrevel.Droid.Renderers
{
    /// <summary>
    /// The assembly attribute registers this class with DependencyService, so shared code obtains
    /// it through ISaveFile.
    /// </summary>
    class SaveFile : ISaveFile
    {
        public async Task<string> SaveFiles(string filename, byte[] bytes)
        {
            // SpecialFolder.Personal resolves to the app's private files directory on Android.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string filePath = Path.Combine(path, filename);

            // The prompt is awaited first, but its outcome does not stop the write and open that
            // follow.
            await AskPermissionsAsync();

            try
            {
                // A failed write is only logged; OpenFile still runs and the path is still
                // returned.
                System.IO.File.WriteAllBytes(filePath, bytes);
            }
            catch (Exception ex)
            {
                Console.Write(ex.InnerException);
            }

            OpenFile(filePath, filename);

            return filePath;
        }

        public async Task AskPermissionsAsync()
        {
            try
            {
                // If permission is already granted, no request dialog is shown.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();

                if (status != PermissionStatus.Granted)
                {
                    status = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                }

                // Unknown passes silently. Any other non-granted result, such as Denied, shows the
                // storage-access-denied toast, posted to the main thread.
                if (status != PermissionStatus.Unknown && status != PermissionStatus.Granted)
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        Toast.MakeText(Android.App.Application.Context, ResX.AppResources.SmoothStorageAccessDenied, ToastLength.Long).Show();
                    });
                    return;
                }
            }
            catch (Exception ex)
            {
                // Errors from the permission plugin are shown as a short toast with the full
                // exception text.
                Toast.MakeText(Android.App.Application.Context, ex.ToString(), ToastLength.Short).Show();
            }
        }

        public void OpenFile(string filePath, string filename)
        {
            byte[] bytes = null;

            try
            {
                // The contents are re-read from the private copy. If that fails, bytes stays null,
                // and the external write below throws and is caught there.
                bytes = System.IO.File.ReadAllBytes(filePath);
            }
            catch (Exception ex)
            {
                Console.Write(ex.InnerException);
            }


            string state = Android.OS.Environment.ExternalStorageState;
            string mimeType = "";
            string extension = System.IO.Path.GetExtension(filePath);

            switch (extension.ToLower())
            {
                case ".doc":
                case ".docx":
                    mimeType = "application/msword";
                    break;
                case ".pdf":
                    mimeType = "application/pdf";
                    break;
                case ".xls":
                case ".xlsx":
                    mimeType = "application/vnd.ms-excel";
                    break;
                case ".jpg":
                case ".png":
                case ".jpeg":
                    mimeType = "image/jpeg";
                    break;
                default:
                    mimeType = "*/*";
                    break;
            }

            var filePathAndroid = string.Empty;
            // API 30 and later use the app-specific external Downloads folder; older versions use
            // the root of shared external storage.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 30)
            {
                filePathAndroid = Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads).AbsolutePath + "/" + filename;
            }
            else
            {
                filePathAndroid = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/" + filename;
            }

            File file = new File(filePathAndroid);
            file.SetReadable(true);
            Uri path = null;
            if ((int)Android.OS.Build.VERSION.SdkInt <= 23)
            {
                path = Uri.FromFile(file);
            }
            else
            {
                path = Uri.FromFile(file);
                try
                {
                    // The authority is the package name plus ".fileprovider" and has to match a
                    // provider declared for the app.
                    path = FileProvider.GetUriForFile(Android.App.Application.Context, Android.App.Application.Context.PackageName + ".fileprovider", file);
                }
                catch (Exception ex)
                {
                    var msg = ex.ToString();
                }
            }

            try
            {
                System.IO.File.WriteAllBytes(filePathAndroid, bytes);
            }
            catch (Exception ex)
            {
                Console.Write(ex.StackTrace);
            }

            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(path, mimeType);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            // SetFlags replaces the flag added just before, so the read grant is included again.
            // NewTask is required when starting an activity from the application context.
            intent.SetFlags(ActivityFlags.NewTask |
                                 ActivityFlags.NewDocument |
                                 ActivityFlags.GrantReadUriPermission);
            try
            {
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (Android.OS.FileUriExposedException ex)
            {
                Toast.MakeText(Android.App.Application.Context, ResX.AppResources.NoAppsToOpenFile, ToastLength.Short).Show();
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(Android.App.Application.Context, ResX.AppResources.NoAppsToOpenFile, ToastLength.Short).Show();
            }
        }
    }
}
