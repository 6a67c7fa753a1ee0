/*
 * Replaces the Android renderer for every Xamarin.Forms WebView with one that configures the
 * native WebView and sends page file-upload requests to an image chooser. When a page asks for a
 * file, the chrome client passes the WebView's upload callback to a lambda. The lambda stores that
 * callback and a target photo URI in MainActivity's static fields, then starts a chooser offering
 * the image picker plus the camera, using request code 1.
 */
using Android.Content;
using Android.Webkit;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System;
using Android.OS;
using Java.Interop;
using Android.Net;

[assembly: ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(Brilenor.Ems.Mobile.CustomWebViewRenderer))]

namespace Brilenor.Ems.Mobile
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        Context _context;

        public CustomWebViewRenderer(Context context) : base(context)
        {
            // The cast makes construction throw InvalidCastException when the context is not an
            // Activity.
            Android.App.Activity activity = (Android.App.Activity)context;
            _context = context;
        }
        static int FILECHOOSER_RESULTCODE = 1;
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            var settings = Control.Settings;
            settings.JavaScriptEnabled = true;
            settings.DomStorageEnabled = true;
            // MixedContentMode exists only from API 21, so older versions keep their default
            // handling.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                settings.MixedContentMode = MixedContentHandling.NeverAllow;
            }
            settings.BuiltInZoomControls = true;
            settings.UseWideViewPort = true;
            settings.SetSupportZoom(true);
            settings.DisplayZoomControls = false;
            settings.LoadWithOverviewMode = true;
            // Appends an app marker and the version code so pages can detect the app; version code
            // 42 adds " BrilenorEmsApp/42 " to the existing string.
            settings.UserAgentString = settings.UserAgentString + " BrilenorEmsApp/" + Global.AppVersion.GetVersionCode()+" ";
            settings.SetPluginState(WebSettings.PluginState.On);

            FileChooserWebChromeClient fileChooser = new FileChooserWebChromeClient((uploadMsg, acceptType, capture) =>
                                   {
                                       // The upload callback must be kept so the chosen file can
                                       // be handed back to the page after the chooser activity
                                       // returns.
                                       MainActivity.UploadMessage = uploadMsg;

                                       // create a File reference for our photo file  
                                       var photoFile = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), "MyAppFolder");

                                       // Creates the picture folder on first use, so the camera
                                       // has a directory to write into.
                                       if (!photoFile.Exists())
                                       {
                                           photoFile.Mkdirs();
                                       }
                                       //   //Defines the name or direction of the url  
                                       MainActivity.mCapturedImageURI = Android.Net.Uri.FromFile(new Java.IO.File(photoFile + Java.IO.File.Separator + "IMG_"
                                                + DateTime.Now.Ticks.ToString() + ".jpg"));
                                       //  // create a camera intent and provide the file that gets created for the captured photo  
                                       var cameraIntent = new Android.Content.Intent(Android.Provider.MediaStore.ActionImageCapture);
                                       // With this extra the camera app saves the photo at the
                                       // stored URI instead of returning it inline. The tick count
                                       // in the name keeps each request's file distinct.
                                       cameraIntent.PutExtra(Android.Provider.MediaStore.ExtraOutput, MainActivity.mCapturedImageURI);
                                       ////Create an Intent selection  
                                       var contentSelectionIntent = new Android.Content.Intent(Android.Content.Intent.ActionGetContent);
                                       contentSelectionIntent.AddCategory(Android.Content.Intent.CategoryOpenable);
                                       contentSelectionIntent.SetType("image/*");
                                       var intentArray = new Android.Content.Intent[] { cameraIntent };
                                       // The openable image picker is the chooser's main intent,
                                       // and the camera is added as an extra initial option.
                                       var chooserIntent = Android.Content.Intent.CreateChooser(contentSelectionIntent, "Choose image");
                                       chooserIntent.PutExtra(Android.Content.Intent.ExtraInitialIntents, intentArray);
                                       ((Android.App.Activity)Xamarin.Forms.Forms.Context).StartActivityForResult(chooserIntent, FILECHOOSER_RESULTCODE);
                                   });

            Control.SetWebChromeClient(fileChooser);
        }

    }

    public class FileChooserWebChromeClient : WebChromeClient
    {
        /// <summary>
        /// Receives the upload callback, accept type and capture value; both entry points below
        /// forward to it.
        /// </summary>
        Action<IValueCallback, Java.Lang.String, Java.Lang.String> FileCallback = null;

        public FileChooserWebChromeClient(Action<IValueCallback, Java.Lang.String, Java.Lang.String> callback)
        {
            this.FileCallback = callback;
        }

        /// <summary>
        /// Export makes the method visible to Java under this exact name, so the WebView can call
        /// it; it forwards all three arguments unchanged.
        /// </summary>
        [Export]
        public void openFileChooser(IValueCallback uploadMsg, Java.Lang.String acceptType, Java.Lang.String capture)
        {
            FileCallback.Invoke(uploadMsg, acceptType, capture);
        }

        /// <summary>
        /// Returning true tells the WebView the result will come through uploadMsg. If the callback
        /// throws, the request is cancelled through uploadMsg at once.
        /// </summary>
        public override bool OnShowFileChooser(Android.Webkit.WebView webView, IValueCallback uploadMsg, FileChooserParams fileChooserParams)
        {
            try
            {
                FileCallback.Invoke(uploadMsg, null, null);
            }catch(Exception ex)
            {
                uploadMsg.OnReceiveValue(null);
            }

            return true;
        }
    }
}
