/*
 * Hands PDF files to other apps through chooser intents on the current activity. SharePDF sends
 * the file as a stream extra with a subject and text, while OpenPDF asks for a viewer. Both add
 * the read-URI permission grant, except on the pre-30 path of OpenPDF.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Java.IO;
using Android.Runtime;
using VelmeLia.Interfaces;
using Plugin.CurrentActivity;

namespace VelmeLia.Droid.Utils
{
    public class ShareService : IShareService
    {
        public void SharePDF(string file, string subject, string text)
        {
            Intent intent = new Intent(Intent.ActionSend);
            File documentPath = new File(file);

            intent.SetType("application/pdf");

            // The file string is parsed directly as the stream URI, and read permission is granted
            // to the receiving app.
            intent.PutExtra(Intent.ExtraStream, Android.Net.Uri.Parse(file));
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);

            intent.PutExtra(Intent.ExtraSubject, subject);
            intent.PutExtra(Intent.ExtraText, text);

            var intentChange = Intent.CreateChooser(intent, "Compartilhar...");
            CrossCurrentActivity.Current.Activity.StartActivity(intentChange);
        }

        public void OpenPDF(string file, string subject, string text)
        {
            Intent intent = new Intent(Intent.ActionView);
            File documentPath = new File(file);

            if ((int)Build.VERSION.SdkInt < 30)
            {
                if (documentPath.Exists())
                {
                    intent.SetDataAndType(Android.Net.Uri.Parse("file://" + file), "application/pdf");
                    var intentChange = Intent.CreateChooser(intent, "Abrir...");
                    CrossCurrentActivity.Current.Activity.StartActivity(intentChange);
                }
            }
      else
            {
                // At API level 30 and above, the path is parsed as given without an existence
                // check, and read permission is granted to the viewer.
                intent.SetDataAndType(Android.Net.Uri.Parse(file), "application/pdf")
                   .AddFlags(ActivityFlags.GrantReadUriPermission);
                var intentChange = Intent.CreateChooser(intent, "Abrir...");
                CrossCurrentActivity.Current.Activity.StartActivity(intentChange);
            }
        }
    }
}
