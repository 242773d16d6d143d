/*
 * Shows a loading page that sends a "GoNext" ChatStartMessage every time it appears, so any
 * subscriber can move on from it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RenleDex.Forms.Models;

namespace RenleDex.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage
    {
        public LoadingPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Send(new ChatStartMessage { }, "GoNext");
        }
    }
}
