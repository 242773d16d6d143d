/*
 * Internal interface declaring two methods, Run and ShowPrompt, each taking an Android Activity as
 * its only argument.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Util;

namespace EventApp.RateTheApp
{
    interface IAuditPrompt
    {
        void Run(Activity activity);
        void ShowPrompt(Activity activity);
    }
}
