/*
 * Builds a page shell that stacks a horizontal navigation bar above the view a subclass passes in.
 * The bar holds a tappable left icon, a bold title and an empty right label. Subclasses set
 * OverrideBackButton and then call InitBasePage from their constructor. Tapping the icon either
 * pops the navigation stack or toggles a left menu found through the DependencyService.
 */
using System.Windows.Input;
using RenleDex.Forms.Controls;
using RenleDex.Forms.Interfaces;
using Xamarin.Forms;

namespace RenleDex.Forms.Pages
{
    public class BasePage : ContentPage
    {
        public View MyContent;
        public StackLayout NavBar;

        /// <summary>
        /// Read twice: once in InitBasePage to pick the icon glyph, and again on each tap to pick
        /// the action.
        /// </summary>
        public bool OverrideBackButton { get; set; }

        private readonly ICommand _tapCommand;
        public ICommand LeftIconTappedCommand => _tapCommand;

        public BasePage()
        {
            // Created in the constructor so the command already exists when InitBasePage attaches
            // it to the icon's gesture recognizer.
            _tapCommand = new Command(LeftIconTapped);
        }

        /// <summary>
        /// Call this Method at the end of the Constructor
        /// </summary>
        protected void InitBasePage(View myContent)
        {
            // OnPlatform takes iOS, Android and WinPhone values in that order, so on iOS the bar's
            // height request is 0.
            NavBar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = Device.OnPlatform(0, 50, 57),
                MinimumHeightRequest = Device.OnPlatform(0, 50, 57),
                Spacing = 0,
                Padding = new Thickness(0),
                BackgroundColor = DependencyService.Get<IColorManager>().GetBackgroundColor()
            };

            var bt = new FontAwesomeLabel
            {
                WidthRequest = Device.OnPlatform(0, 40, 57),
                HeightRequest = Device.OnPlatform(0, 40, 57),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start
            };

            // The glyph is fixed here, so changing OverrideBackButton later changes the tap action
            // but not the icon.
            if (OverrideBackButton)
                bt.Text = "\uF104";
            else
                bt.Text = "\uF0C9";

            bt.FontSize = Device.OnPlatform(0, 33, 33);
            bt.TextColor = DependencyService.Get<IColorManager>().GetForegroundColor();
            bt.Margin = Device.OnPlatform(new Thickness(0), new Thickness(10,0,0,0), new Thickness(20, 0, 0, 0));

            var leftTapGestureRecognizer = new TapGestureRecognizer();
            leftTapGestureRecognizer.Command = LeftIconTappedCommand;
            bt.GestureRecognizers.Add(leftTapGestureRecognizer);

            var title = new Label
            {
                BindingContext = BindingContext,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = DependencyService.Get<IColorManager>().GetForegroundColor(),
                FontSize = Device.OnPlatform(0, 20, 20),
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Red
            };
            // The path "Title" resolves against the BindingContext the page had at the time of
            // this call.
            title.SetBinding(Label.TextProperty, "Title");
            var btnRight = new Label();

            NavBar.Children.Add(bt);
            NavBar.Children.Add(title);
            NavBar.Children.Add(btnRight);
            var stack = new StackLayout
            {
                Spacing = 0
            };
            stack.Children.Add(NavBar);
            stack.Children.Add(myContent);
            Content = stack;
        }
        /// <summary>
        /// Virtual so subclasses can replace the default back or menu behaviour.
        /// </summary>
        protected virtual void LeftIconTapped()
        {
            if (OverrideBackButton)
                Navigation.PopAsync();
            else
                DependencyService.Get<ILeftMenuManager>().ToggleMenu();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
