/*
 * Shows a popup that lists the likes on a post. Each row is built in code from an item template
 * bound to properties of the list items, and the list itself is bound to LikeList on the page's
 * binding context. The popup closes on a "ClosePopUp" ChatStartMessage, on the Close button, on
 * the back button, and on iOS whenever it disappears. Tapping outside it does not close it.
 */
using System;
using System.Collections.Generic;
using RenleDex.Forms.Controls;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using RenleDex.Forms.PageModels.Base;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;

namespace RenleDex.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LikeListPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public LikeListPopupPage()
        {
            InitializeComponent();
            // SetUI must run after InitializeComponent, because it uses likesonthispost, closeBtn
            // and likeListView, which the XAML creates.
            SetUI();
        }

        private void SetUI()
        {
            likesonthispost.labelTYpe = "setupprofile";
            closeBtn.labelTYpe = "postsubmit";

            // The factory runs once for each cell the ListView creates, so every row gets its own
            // controls and bindings.
            var lvDataTemplate = new DataTemplate(() =>
            {
                var gricell = new Grid {Margin = new Thickness(0, 5, 0, 0)};
                // There are three columns: a fixed 45-unit avatar column, a star column for the
                // name and title that takes the remaining width, and an auto-sized column for the
                // timestamp. The 42-unit row holds the content, and the 1-unit row stays empty
                // under it.
                gricell.ColumnDefinitions.Add(new ColumnDefinition{Width = 45});
                gricell.ColumnDefinitions.Add(new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)});
                gricell.ColumnDefinitions.Add(new ColumnDefinition{Width = new GridLength(1, GridUnitType.Auto)});
                gricell.RowDefinitions.Add(new RowDefinition{Height = 42});
                gricell.RowDefinitions.Add(new RowDefinition{Height = 1});

                var imgLayout = new StackLayout {Orientation = StackOrientation.Horizontal, Padding = new Thickness(3,0,3,3)};
                var initialsButton = new Button
                {
                    TextColor = DependencyService.Get<IColorManager>().GetThemedForegroundColor(),
                    BackgroundColor =DependencyService.Get<IColorManager>().GetThemedBackgroundColor(),
                    FontSize = 17,
                    WidthRequest = 41,
                    HeightRequest = 30,
                    CornerRadius = 20,
                    IsEnabled = true
                };

                // On Android the round initials button uses a larger corner radius than on other
                // platforms.
                if (Device.RuntimePlatform == "Android")
                {
                    initialsButton.CornerRadius = 30;
                }

                initialsButton.SetBinding(Button.TextProperty, "ParticipantInitials");

                // CircleTransformation crops the loaded participant image into a circle.
                var img = new CachedImage {Aspect = Aspect.AspectFit, HeightRequest = 45, Transformations = new List<FFImageLoading.Work.ITransformation>{ new CircleTransformation() },};
                img.SetBinding(CachedImage.SourceProperty, "ParticipantImage");

                // The image and the initials button share one cell, with the button added last so
                // it draws on top. Because the button's IsVisible is bound to
                // HasNoParticipantImage, the initials show only when there is no picture, and
                // otherwise the image shows.
                var grid = new Grid {WidthRequest = 41, HeightRequest = 30};
                grid.Children.Add(img);
                grid.Children.Add(initialsButton);

                imgLayout.Children.Add(grid);
                initialsButton.SetBinding(IsVisibleProperty, "HasNoParticipantImage");

                var stackLayout = new FlexLayout {JustifyContent = FlexJustify.Center, AlignItems = FlexAlignItems.Start, Direction = FlexDirection.Column, HorizontalOptions = LayoutOptions.Start};

                var nameLabel = new TextLabel {LineBreakMode = LineBreakMode.TailTruncation, labelTYpe = "participantname"};
                nameLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
                nameLabel.SetBinding(Label.TextProperty, "ParticipantName");

                var titleLabel = new TextLabel {LineBreakMode = LineBreakMode.WordWrap, labelTYpe = "participanttitle"};
                titleLabel.SetBinding(Label.TextProperty, "Subtext");
                titleLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
                // The title line is hidden unless HasParticipantTitleAndCompany is true.
                titleLabel.SetBinding(IsVisibleProperty, "HasParticipantTitleAndCompany");

                // EndAndExpand pushes the timestamp to the right edge, and the 10-unit right
                // margin keeps it off the border.
                var postTimeLabel = new TextLabel {HorizontalOptions = LayoutOptions.EndAndExpand, labelTYpe = "posttime", Margin = new Thickness(0, 0, 10, 0)};
                postTimeLabel.SetBinding(Label.TextProperty, "Timestamp");
                postTimeLabel.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");

                stackLayout.Children.Add(nameLabel);
                stackLayout.Children.Add(titleLabel);

                gricell.Children.Add(imgLayout, 0, 0);
                gricell.Children.Add(stackLayout, 1, 0);
                gricell.Children.Add(postTimeLabel, 2, 0);
                
                // Only on iOS when IDeviceInfo reports major version 15 does the cell move up by
                // 10 units.
                if (Device.RuntimePlatform == Device.iOS && (DependencyService.Get<IDeviceInfo>().iOSVersion() == 15))
                {
                    gricell.Margin = new Thickness(0, -10, 0, 0);
                }

                return new ViewCell
                {
                    View = gricell
                };
            });

            // A fixed 65-unit row height leaves room for the 42-unit content row plus margins.
            likeListView.RowHeight = 65;
            likeListView.SeparatorColor = Color.Transparent;
            // Clearing SelectedItem on each tap keeps rows from staying highlighted.
            likeListView.ItemTapped += (s, e) => ((ListView) s).SelectedItem = null;
            likeListView.ItemTemplate = lvDataTemplate;
            likeListView.SetBinding(ListView.ItemsSourceProperty, "LikeList");
            
            // The subscription ends when the popup closes (OnDisappearing), so a later "ClosePopUp"
            // message no longer reaches this page.
            MessagingCenter.Subscribe<ChatStartMessage>(this, "ClosePopUp", (message) =>
            {
                // The message may be sent from any thread, and navigation has to run on the main
                // thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ClosePopUp();
                });
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// A popup disappears when it is removed from the popup stack; it stops answering
        /// "ClosePopUp". On iOS, disappearing also pops the popup stack, so leaving the page by any
        /// route closes the popup.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ChatStartMessage>(this, "ClosePopUp");
            if( Device.RuntimePlatform == "iOS")
            {
                Navigation.PopPopupAsync(true);
            }
        }

        /// <summary>
        /// This handler serves the Close button and is also called from OnBackButtonPressed.
        /// </summary>
        async void OnClose(object sender, EventArgs e)
        {
            // On Android the page is removed from the modal stack. Other platforms pop it from the
            // popup stack with animation.
            if (Device.RuntimePlatform == "Android")
            {
               await Navigation.PopModalAsync();
            }
            else
            {
                await Navigation.PopPopupAsync(true);
            }
        }

		/// <summary>
		/// Returning true stops the default back handling; the page closes as the Close button does.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
            OnClose(this, EventArgs.Empty);
            return true;
		}

        /// <summary>
        /// Returning false keeps the popup open when the area outside it is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        /// <summary>
        /// This runs on the main thread from the "ClosePopUp" handler. The animated pop is started
        /// but not awaited.
        /// </summary>
        void ClosePopUp()
        {
            Navigation.PopPopupAsync(true);
        }
    }
}
