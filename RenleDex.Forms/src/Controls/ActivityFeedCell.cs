/*
 * Builds one list cell for an activity-feed post. The cell lays out a header with the author's
 * picture or initials, name, title and post time, then the post text and optional image, the like
 * and comment counts, and the like and comment buttons. Nearly all content comes from bindings to
 * an ActivityFeedViewModel that the cell inherits as its BindingContext. The tap handlers reach
 * that same model by casting the BindingContext of the tapped view or one of its parents. Liking
 * updates the model at once and sends the change in the background, commenting and editing push a
 * PostPage, and deleting calls the feed client and then removes the model from the hosting
 * ListView's collection.
 */
namespace RenleDex.Forms.Controls {
    using EventApp.Models;
    using FFImageLoading.Forms;
    using FFImageLoading.Transformations;
    using FFImageLoading.Work;
    using RenleDex.Forms.Helpers;
    using RenleDex.Forms.Interfaces;
    using RenleDex.Forms.Pages;
    using RenleDex.Forms.PageModels;
    using RenleDex.Forms.ViewModels;
    using Plugin.Connectivity;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    /// <summary>
    /// Fields hold controls built in the constructor that are used again later: imgLayout gets its
    /// accessible name in OnAppearing, and the like icon and text are grayed out when the user info
    /// is incomplete.
    /// </summary>
    class ActivityFeedCell : ViewCell {
        CachedImage postImg;
        FontAwesomeLabel lblLikeIcon;
        TextLabel lblLikeText;
        StackLayout imgLayout, likeCmntInfoLayout;
        TextLabel lblTitleAndCompany;
        StackLayout likeButtonLayout { get; set; }
        /// <summary>
        /// Builds the whole view tree once and wires its gestures. Nothing is rebuilt when the
        /// BindingContext changes, so per-post content must come from bindings or from reading the
        /// context inside the handlers.
        /// </summary>
        public ActivityFeedCell() {
            // Four rows: a 50-unit header, the message sized to its content, a 20-unit row of
            // counts, and a 40-unit row of like and comment buttons.
            Grid rootLayout = new Grid();
            rootLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            rootLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            rootLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            rootLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            var participantInfoGrid = new Grid();
            // Header columns: 58 units for the picture, the remaining width for the name and
            // title, and whatever width the post-time column needs.
            participantInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(58) });
            participantInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            participantInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            participantInfoGrid.Margin = new Thickness(0, 5, 0, 0);
            imgLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(3, 1, 3, 3)
            };
            // Marks the picture area as a single screen-reader element; its help text is fixed
            // here, while its name is set per post in OnAppearing.
            imgLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            imgLayout.SetValue(AutomationProperties.HelpTextProperty, DependencyService.Get<ITranslationManager>().GetText("viewprofile_label"));
            var pageTapRec = new TapGestureRecognizer();
            pageTapRec.Tapped += ViewProfileGestureRecognizer_Tapped;

            // Button that shows the author's initials over the picture when there is no image; a
            // 41-unit square with a corner radius of 20 draws it as a circle.
            var profileTextImage = new Button {
                TextColor = DependencyService.Get<IColorManager>().GetThemedForegroundColor(),
                BackgroundColor = DependencyService.Get<IColorManager>().GetThemedBackgroundColor(),
                FontSize = 17,
                WidthRequest = 41,
                HeightRequest = 41,
                CornerRadius = 20,
                IsEnabled = true
            };
            // Android gets a larger radius of 30 for the same 41-unit button.
            if (Device.RuntimePlatform == "Android") {
                profileTextImage.CornerRadius = 30;
            }
            profileTextImage.SetBinding(Button.TextProperty, "ParticipantInitials");
            // Clicking the initials opens the profile, just like tapping the name column.
            profileTextImage.Clicked += ViewProfileGestureRecognizer_Tapped;
            // Author picture, cropped to a circle; the placeholder shows while the image loads and
            // when loading fails.
            var profileImage = new CachedImage {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 50,
                IsOpaque = true,
                LoadingPlaceholder = "No_Profile.png",
                ErrorPlaceholder = "No_Profile.png",
                DownsampleToViewSize = true,
                Transformations = new List<ITransformation>() { new CircleTransformation() }
            };
            profileImage.SetBinding(CachedImage.SourceProperty, "ParticipantImage");

            // Both children share the grid's single cell, so the initials button, added second,
            // lies on top of the picture when it is visible.
            var profileLayout = new Grid {
                WidthRequest = 41,
                HeightRequest = 41
            };
            profileLayout.Children.Add(profileImage);
            profileLayout.Children.Add(profileTextImage);

            imgLayout.Children.Add(profileLayout);
            // HasNoParticipantImage decides which of the two shows: the button covers the picture
            // only when the post has no image.
            profileTextImage.SetBinding(VisualElement.IsVisibleProperty, "HasNoParticipantImage");
            var pageTitleAndCompanyLayout = new FlexLayout {
                JustifyContent = FlexJustify.Center,
                AlignItems = FlexAlignItems.Start,
                Direction = FlexDirection.Column,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            // Android tablets shift the name column up by 5 units.
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet) {
                pageTitleAndCompanyLayout.Margin = new Thickness(0, -5, 0, 0);
            }
            var lblParticipantName = new TextLabel {
                LineBreakMode = LineBreakMode.TailTruncation,
                labelTYpe = "participantname",
            };
            // Created here but added to the like button further down; its initial text and color
            // are replaced by the IconType and LikeColor bindings once a context is set.
            lblLikeIcon = new FontAwesomeLabel {
                Text = "\uF164",
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap
            };

            lblParticipantName.SetBinding(Label.TextProperty, "ParticipantName");
            lblParticipantName.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            lblParticipantName.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
            lblTitleAndCompany = new TextLabel {
                LineBreakMode = LineBreakMode.TailTruncation,
                labelTYpe = "participanttitle",
            };
            lblTitleAndCompany.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            lblTitleAndCompany.SetBinding(Label.TextProperty, "ParticipantTitleAndCompany");
            // The title-and-company line is hidden when the model says there is none, which leaves
            // the name alone in the column.
            lblTitleAndCompany.SetBinding(VisualElement.IsVisibleProperty, "HasParticipantTitleAndCompany");
            lblTitleAndCompany.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
            pageTitleAndCompanyLayout.Children.Add(lblParticipantName);
            pageTitleAndCompanyLayout.Children.Add(lblTitleAndCompany);
            // Tapping the name column opens the author's profile.
            pageTitleAndCompanyLayout.GestureRecognizers.Add(pageTapRec);

            var postInfoLayout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.End,
                Spacing = 0,
                Padding = new Thickness(10, 5, 5, 10)
            };

            // Edit glyph, visible only for the current user's own posts.
            var editImg = new FontAwesomeLabel {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                FontSize = 16,
                Text = "\uF141",
                Margin = new Thickness(0, 0, 10, 0)
            };

            editImg.SetBinding(VisualElement.IsVisibleProperty, "IsMyPost");
            editImg.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
            // One recognizer serves both the glyph and the whole post-info column. The sender in
            // EditGestureRecognizer_Tapped is therefore either editImg or postInfoLayout, and
            // these sit one level apart in the tree.
            var editTapRec = new TapGestureRecognizer();
            editTapRec.Tapped += EditGestureRecognizer_Tapped;
            editImg.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            // On iOS the translated text becomes the screen-reader name; on other platforms it
            // goes into AutomationId instead.
            if (Device.RuntimePlatform == "iOS") {
                editImg.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("EditPost"));
            } else {
                editImg.AutomationId = DependencyService.Get<ITranslationManager>().GetText("EditPost");
            }
            editImg.GestureRecognizers.Add(editTapRec);
            var postTimeLabel = new TextLabel {
                HorizontalTextAlignment = TextAlignment.End,
                LineBreakMode = LineBreakMode.NoWrap,
                Margin = new Thickness(0, 0, 10, 0),
                labelTYpe = "posttime",
            };
            postTimeLabel.SetBinding(Label.TextProperty, "TimeSinceLastPost");
            postTimeLabel.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");
            postTimeLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            postInfoLayout.Children.Add(editImg);
            postInfoLayout.Children.Add(postTimeLabel);
            postInfoLayout.GestureRecognizers.Add(editTapRec);
            // BoolInverter turns IsMyPost false into InputTransparent true, so taps on the column
            // do nothing for other people's posts; for the user's own post the column stays
            // tappable.
            postInfoLayout.SetBinding(VisualElement.InputTransparentProperty, "IsMyPost", BindingMode.Default, new BoolInverter());

            participantInfoGrid.Children.Add(imgLayout, 0, 0);
            participantInfoGrid.Children.Add(pageTitleAndCompanyLayout, 1, 0);
            participantInfoGrid.Children.Add(postInfoLayout, 2, 0);

            // Post text, with LinesLimit set to 4 on the LimitedLabel.
            var pageMessageLabel = new LimitedLabel {
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(10, 5),
                LinesLimit = 4
            };
            pageMessageLabel.SetBinding(Label.TextProperty, "PostText");
            pageMessageLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
            // Post image sized to the device width and filling its box; it is shown only for posts
            // that have an image.
            postImg = new CachedImage {
                Aspect = Aspect.AspectFill,
                WidthRequest = DependencyService.Get<IDeviceInfo>().GetWidth(),
                LoadingPlaceholder = "placeholder.png",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsOpaque = true,
                DownsampleToViewSize = true,
                Margin = new Thickness(0, 10, 0, 5)
            };
            // On iOS the height comes from the model's PostImageHeight; on other platforms it
            // follows the layout.
            if (Device.RuntimePlatform == "iOS") {
                postImg.SetBinding(VisualElement.HeightRequestProperty, "PostImageHeight");
            }
            postImg.SetBinding(CachedImage.SourceProperty, "PostImage");
            postImg.SetBinding(VisualElement.IsVisibleProperty, "IsPostWithImage");
            // Holds the text and image at the device width, so the image's width request matches
            // its container.
            var messageLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                WidthRequest = DependencyService.Get<IDeviceInfo>().GetWidth()
            };
            messageLayout.Children.Add(pageMessageLabel);
            messageLayout.Children.Add(postImg);

            var messageLayoutCnt = new StackLayout {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
            };
            postImg.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            messageLayoutCnt.Children.Add(messageLayout);

            // LIKE AND COMENT COUNTS
            likeCmntInfoLayout = new StackLayout();
            likeCmntInfoLayout.Orientation = StackOrientation.Horizontal;
            likeCmntInfoLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            likeCmntInfoLayout.Padding = new Thickness(10, 0, 10, 0);
            // The likes count sits on the left and the comments count on the right, each 150 units
            // wide; both texts are strings already formatted by the model.
            var likesCountLabel = new TextLabel {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalTextAlignment = TextAlignment.Start,
                WidthRequest = 150,
                labelTYpe = "likestext",
            };
            likesCountLabel.SetBinding(Label.TextProperty, "LikesCount");
            likesCountLabel.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");

            var commentsCountLabel = new TextLabel {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalTextAlignment = TextAlignment.End,
                WidthRequest = 150,
                labelTYpe = "likestext",
            };
            commentsCountLabel.SetBinding(Label.TextProperty, "CommentsCount");
            commentsCountLabel.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");

            likeCmntInfoLayout.Children.Add(likesCountLabel);
            likeCmntInfoLayout.Children.Add(commentsCountLabel);

            // LIKE AND COMMENT OPTION
            var SeparatorLayout = new StackLayout();
            SeparatorLayout.Orientation = StackOrientation.Vertical;
            SeparatorLayout.Padding = new Thickness(0, 0);

            var lblCommentAndLikeLayout = new StackLayout();
            lblCommentAndLikeLayout.Orientation = StackOrientation.Horizontal;
            lblLikeIcon.SetBinding(Label.TextColorProperty, "LikeColor");
            lblLikeIcon.SetBinding(Label.TextProperty, "IconType");
            // The like text itself is fixed. Its weight follows LikeFont, which the tap handler
            // switches between "bold" and "normal", and its color follows LikeColor, as the icon's
            // does.
            lblLikeText = new TextLabel {
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Center,
                Text = DependencyService.Get<ITranslationManager>().GetText("TxtLike"),
                WidthRequest = 100,
                labelTYpe = "likebutton",
            };
            lblLikeText.SetBinding(TextLabel.CustomFontSizeProperty, "LikeFont");
            lblLikeText.SetBinding(Label.TextColorProperty, "LikeColor");

            var likeText = new StackLayout() {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(40, 0, 0, 0),
            };
            likeText.Children.Add(lblLikeIcon);
            likeText.Children.Add(lblLikeText);
            // likeButtonLayout is the tap target. Its Parent.Parent is SeparatorLayout, whose
            // inherited BindingContext the handler reads.
            likeButtonLayout = likeText;
            likeButtonLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            likeButtonLayout.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("TxtLike"));
            var likeTapGestureRecognizer = new TapGestureRecognizer();
            likeTapGestureRecognizer.Tapped += (s, e) => {
                try {
                    // A tap made while offline returns at once and leaves the model and the count
                    // untouched.
                    if (!CrossConnectivity.Current.IsConnected) {
                        return;
                    }
                    var stackLayout = (StackLayout)s;
                    // s is likeButtonLayout; going up through lblCommentAndLikeLayout to
                    // SeparatorLayout reaches the cell's inherited ActivityFeedViewModel. A
                    // context of another type throws, and the catch ignores the tap.
                    var fbIdModel = (ActivityFeedViewModel)stackLayout.Parent.Parent.BindingContext;
                    // LikesCount is a formatted string whose first space-separated token is the
                    // number. For "12 Likes" the token is "12", which gives 11 on unlike and 13 on
                    // like.
                    string[] likesCount = fbIdModel.LikesCount.Split(' ');
                    // myInfo describes the current user and fills the entry added to LikeList. If
                    // it is null, the next statement throws and the tap changes nothing.
                    ParticipantInfo myInfo = DependencyService.Get<IDBManager>().GetMyInfo();
                    // The entry is built on both branches but used only when liking. Its Timestamp
                    // and CreatedOn come from the current time, and HasParticipantTitleAndCompany
                    // is true when the title-and-company text is not empty.
                    var likeObj = new LikeCommentViewModel {
                        ParticipantId = myInfo.participantId,
                        Subtext = FeedHelper.GetTitleAndCompany(myInfo),
                        ParticipantImage = string.IsNullOrWhiteSpace(myInfo.IconUrl) ? "No_Profile.png" : myInfo.IconUrl,
                        ParticipantName = myInfo.FirstName + " " + myInfo.LastName,
                        Timestamp = FeedHelper.GetTimeSinceLastPost(DateTime.Now),
                        CreatedOn = DateTime.Now,
                        ParticipantInitials = FeedHelper.GetParticipantNameInitials(null, null, myInfo),
                        HasNoParticipantImage = string.IsNullOrWhiteSpace(myInfo.IconUrl),
                        HasParticipantTitleAndCompany = !FeedHelper.GetTitleAndCompany(myInfo).Equals(string.Empty)
                    };
                    // The handler toggles on the model's current state. The count is parsed after
                    // IsLiked and LikeFont are set, so a first token that is not an integer leaves
                    // those two flipped while the count stays as it was.
                    if (fbIdModel.IsLiked) {
                        fbIdModel.IsLiked = false;
                        fbIdModel.LikeFont = "normal";
                        fbIdModel.LikesCount = FeedHelper.GetLikesCountFormatted(int.Parse(likesCount[0]) - 1);
                        // Unliking removes every LikeList entry that has the user's id, so any
                        // duplicate entries are removed as well.
                        fbIdModel.LikeList.RemoveAll(x => x.ParticipantId == myInfo.participantId);
                        DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("postunliked_event"));
                    } else {
                        fbIdModel.IsLiked = true;
                        fbIdModel.LikeFont = "bold";
                        fbIdModel.LikesCount = FeedHelper.GetLikesCountFormatted(int.Parse(likesCount[0]) + 1);
                        fbIdModel.LikeList.Add(likeObj);
                        DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("postliked_event"));
                    }
                    // The server call is started and not awaited, so the local state is not rolled
                    // back if it fails; the outcome is never shown to the user. It sends the state
                    // of this tap, not that of a later one.
                    var isLiked = fbIdModel.IsLiked;
                    Task.Run(async () => {
                        await DependencyService.Get<IFeedClient>().LikeUnlikePost(fbIdModel.FirebaseId, isLiked);
                    });

                } catch (Exception) {
                }
            };
            // Taps on the icon or text reach this recognizer through their parent layout.
            likeButtonLayout.GestureRecognizers.Add(likeTapGestureRecognizer);

            // COMENT OPTION LABEL
            var lblCommentIcon = new FontAwesomeLabel {
                Text = "\uF075",
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 20
            };
            // The comment icon and text take their color from the TextTernaryColor resource; they
            // have no binding, because commenting has no per-post state here.
            lblCommentIcon.SetDynamicResource(Label.TextColorProperty, "TextTernaryColor");
            // The fixed RGB color is replaced by the TextTernaryColor resource that is set just
            // below.
            var lblComment = new TextLabel {
                TextColor = Color.FromRgb(74, 74, 74),
                VerticalOptions = LayoutOptions.Center,
                Text = DependencyService.Get<ITranslationManager>().GetText("TxtComment"),
                labelTYpe = "commentbutton",
            };
            // On Android the comment label gets a minimum width of 120.
            if (Device.RuntimePlatform == "Android") {
                lblComment.MinimumWidthRequest = 120;
            }
            lblComment.SetDynamicResource(Label.TextColorProperty, "TextTernaryColor");

            // The comment button sits at the right end with 40 units of right padding, matching
            // the like button's 40 units of left padding.
            var commentLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, 0, 40, 0),
                Children = { lblCommentIcon, lblComment }
            };
            commentLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            commentLayout.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("TxtComment"));
            // A one-unit line between the counts and the buttons; its color and background both
            // follow the same resource.
            var lineBoxView = new BoxView {
                HeightRequest = 1,
                Margin = new Thickness(10, 0, 10, 0)
            };
            lineBoxView.SetDynamicResource(BoxView.ColorProperty, "TextSecondaryColor");
            lineBoxView.SetDynamicResource(VisualElement.BackgroundColorProperty, "TextSecondaryColor");
            SeparatorLayout.Children.Add(lineBoxView);

            lblCommentAndLikeLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            lblCommentAndLikeLayout.Children.Add(likeButtonLayout);
            lblCommentAndLikeLayout.Children.Add(commentLayout);
            SeparatorLayout.Children.Add(lblCommentAndLikeLayout);

            //COMMENT TAPGESTURE
            var commentButtonClick = new TapGestureRecognizer();
            // Opens a PostPage in comment mode above the page returned by
            // NavStack.GetNavigationStackTop. The PostPageModel receives the post's view model and
            // its CommentList. The context is read from two parents above the tapped layout, as in
            // the like handler.
            commentButtonClick.Tapped += async (s, e) => {
                var feedModel = (ActivityFeedViewModel)((StackLayout)s).Parent.Parent.BindingContext;
                var current = NavStack.GetNavigationStackTop();

                var postPage = new PostPage();
                postPage.BindingContext = new PostPageModel() {
                    Title = DependencyService.Get<ITranslationManager>().GetText("NewComment"),
                    OverrideBackButton = true,
                    OverrideRightButton = -1,
                    Attach = false,
                    SubmitButton = DependencyService.Get<ITranslationManager>().GetText("postSubmit").ToUpper(),
                    IsComment = true,
                    feedModel = feedModel,
                    CommentList = feedModel.CommentList,
                };
                await current.Navigation.PushAsync(postPage);
            };
            commentLayout.GestureRecognizers.Add(commentButtonClick);

            // Places the header, message, counts and buttons in rows 0 to 3.
            rootLayout.Children.Add(participantInfoGrid, 0, 0);
            rootLayout.Children.Add(messageLayoutCnt, 0, 1);
            rootLayout.Children.Add(likeCmntInfoLayout, 0, 2);
            rootLayout.Children.Add(SeparatorLayout, 0, 3);

            rootLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
            // Like and comment stay enabled only when stored user info exists and has both a first
            // and a last name; otherwise they are disabled and all four of their labels are turned
            // gray. This check runs once per constructed cell, so a name saved later only affects
            // cells built after that.
            var info = DependencyService.Get<IDBManager>().GetMyInfo();
            if (info != null && !string.IsNullOrWhiteSpace(info.FirstName) && !string.IsNullOrWhiteSpace(info.LastName)) {
                likeButtonLayout.IsEnabled = true;
                commentLayout.IsEnabled = true;
            } else {
                likeButtonLayout.IsEnabled = false;
                commentLayout.IsEnabled = false;
                lblLikeIcon.TextColor = Color.Gray;
                lblLikeText.TextColor = Color.Gray;
                lblCommentIcon.TextColor = Color.Gray;
                lblComment.TextColor = Color.Gray;
            }

            // The ContentView adds 10 units of vertical padding. It is also the level between
            // rootLayout and the cell in the parent walks of the delete path.
            View = new ContentView {
                Content = rootLayout,
                Padding = new Thickness(0, 10)
            };
            View.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondarybackgroundColor");
        }

        /// <summary>
        /// Shows an action sheet for the user's own post and acts on the choice by comparing the
        /// returned text with the translated labels. A choice that matches neither label, such as
        /// Cancel, does nothing. Any exception, including the one thrown when the sender is not a
        /// View and feedModel is null, ends with the progress dialog being dismissed.
        /// </summary>
        async void EditGestureRecognizer_Tapped(object sender, EventArgs e) {
            try {
                var current = NavStack.GetNavigationStackTop();
                ActivityFeedViewModel feedModel = sender is View ? ((View)(sender)).BindingContext as ActivityFeedViewModel : null;
                string result;
                // An approved post offers both Edit and Delete; a post not yet approved offers
                // only Delete.
                if (feedModel.IsPostApproved) {
                    result = await PopUpHelper.DisplayCustomActionSheet(current,
                            DependencyService.Get<ITranslationManager>().GetText("ChooseAction"),
                            DependencyService.Get<ITranslationManager>().GetText("Cancel"),
                            null,
                            DependencyService.Get<ITranslationManager>().GetText("EditPost"),
                            DependencyService.Get<ITranslationManager>().GetText("DeletePost"));
                } else {
                    result = await PopUpHelper.DisplayCustomActionSheet(current,
                        DependencyService.Get<ITranslationManager>().GetText("ChooseAction"),
                        DependencyService.Get<ITranslationManager>().GetText("Cancel"),
                        null,
                         DependencyService.Get<ITranslationManager>().GetText("DeletePost"));
                }

                // For Edit, feedModel.PostText prefills the page, while the page model's feedModel
                // comes from the cell's own BindingContext, which the tapped view inherits.
                if (result.Equals(DependencyService.Get<ITranslationManager>().GetText("EditPost"))) {
                    var fbIdModel = (ActivityFeedViewModel)this.BindingContext;

                    var postPage = new PostPage();
                    postPage.BindingContext = new PostPageModel() {
                        Title = DependencyService.Get<ITranslationManager>().GetText("EditPost"),
                        OverrideBackButton = true,
                        OverrideRightButton = -1,
                        Attach = false,
                        EditText = feedModel.PostText,
                        SubmitButton = DependencyService.Get<ITranslationManager>().GetText("TxtEdit").ToUpper(),
                        IsEditPost = true,
                        feedModel = fbIdModel,
                    };
                    await current.Navigation.PushAsync(postPage);
                } else if (result.Equals(DependencyService.Get<ITranslationManager>().GetText("DeletePost"))) {
                    // The progress dialog is shown on the UI thread before the delete request
                    // starts. Success, an error response and an exception in the request each
                    // dismiss it afterwards.
                    Device.BeginInvokeOnMainThread(() => {
                        DependencyService.Get<IShowProgressDialog>().showDialog(DependencyService.Get<ITranslationManager>().GetText("DeletingTxt"));
                    });
                    // The request runs on a worker thread and is awaited, so an exception inside
                    // it reaches the outer catch.
                    await Task.Run(async () => {
                        var response = await DependencyService.Get<IFeedClient>().DeleteFeedPost(feedModel.FirebaseId);
                        if (!response.ErrorOccured) {
                            // For example, from editImg the path runs through postInfoLayout,
                            // participantInfoGrid, rootLayout, the ContentView and the cell to the
                            // ListView, which is six parents; from postInfoLayout the same path is
                            // five parents.
                            var mainView = sender as View;
                            // The ListView is found by walking up the visual tree. Its depth above
                            // the tapped view differs by one level depending on which view raised
                            // the tap, so both depths are tried. If neither matches, lv is null
                            // and reading its items throws inside the task.
                            var lv = (mainView.Parent.Parent.Parent.Parent.Parent.Parent) as ListView;
                            if (lv == null) {
                                lv = (mainView.Parent.Parent.Parent.Parent.Parent) as ListView;
                            }
                            // The list's items change on the UI thread, below.
                            var feedItems = (ObservableCollection<ActivityFeedViewModel>)lv.ItemsSource;
                            // Assumes the cell sits three levels below an ActivityFeedPage (list,
                            // content, page); any other host makes this cast throw.
                            var activityfeedpage = (ActivityFeedPage)this.Parent.Parent.Parent;

                            // The dialog is dismissed and the list refreshed on success; an error
                            // response, or a failure here, only dismisses the dialog.
                            Device.BeginInvokeOnMainThread(async () => {
                                // Removing the model from the bound collection takes the post out
                                // of the list before the page refresh is awaited.
                                feedItems.Remove(feedModel);
                                DependencyService.Get<IShowProgressDialog>().dissmissDialog();
                                if (activityfeedpage != null) {
                                    await activityfeedpage.ActivityListRefresh();
                                }
                            });
                            // The announcement is made from the worker thread right after the UI
                            // update is queued, so it can come before the list changes.
                            DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("feeddeleted_event"));
                        } else {
                            Device.BeginInvokeOnMainThread(() => DependencyService.Get<IShowProgressDialog>().dissmissDialog());
                        }
                    });

                }
            } catch (Exception) {
                Device.BeginInvokeOnMainThread(() => DependencyService.Get<IShowProgressDialog>().dissmissDialog());
            }
        }

        /// <summary>
        /// The sender is the initials button or the name column, and both inherit the post's
        /// context. If the context is not an ActivityFeedViewModel, reading ParticipantId throws
        /// and the tap is ignored.
        /// </summary>
        void ViewProfileGestureRecognizer_Tapped(object sender, EventArgs e) {
            try {
                int participantId = (((View)(sender)).BindingContext as ActivityFeedViewModel).ParticipantId;
                // The page is reached three parents up, as in the delete path; a page that shows
                // the cell's view outside a list (one post) is the top of the navigation stack.
                DependencyService.Get<IUserProfileInformationHelper>().OpenUserProfileInformation(participantId, this.Parent?.Parent?.Parent as ActivityFeedPage ?? NavStack.GetNavigationStackTop());
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Runs each time the cell appears and returns early when the context is not an
        /// ActivityFeedViewModel.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();
            var activityFeed = this.BindingContext as ActivityFeedViewModel;
            if (activityFeed == null) {
                return;
            }
            // Gives the picture area the author's name for screen readers, read from the context
            // that is current when the cell appears.
            imgLayout.SetValue(AutomationProperties.NameProperty, activityFeed.ParticipantName);

            // Assigns IsLiked its own value; since the value does not change, any effect comes
            // from the view model's setter.
            activityFeed.IsLiked = activityFeed.IsLiked;
        }
    }
}
