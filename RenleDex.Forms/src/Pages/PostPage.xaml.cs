/*
 * Builds a page where the user writes a new feed post, comments on a post, or edits a post or
 * comment, then sends the result through the feed client. The constructor builds the whole layout
 * in code with SetUI, and the PostPageModel in BindingContext supplies the editor text, titles and
 * the flags that choose a flow. BtnSubmit_Clicked checks IsComment, then IsCommentUpdate, then
 * IsEditPost, and creates a new feed post when none is set. The comment and edit flows leave the
 * page after the server accepts the change, while the new-post flow leaves before its upload ends.
 * AddPhoto fills the imageBytes field, ShowAttachedPhotoOnPage swaps the attach button for a
 * preview, and RemovePhoto swaps it back, so these three share imageBytes and the child order of
 * attachStack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FFImageLoading.Forms;
using RenleDex.Forms.Controls;
using RenleDex.Forms.Helpers;
using Plugin.Media;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EventApp.Models;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.ViewModels;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Media.Abstractions;
using System.Threading.Tasks;

namespace RenleDex.Forms.Pages
{
    /// <summary>
    /// Page for creating or editing an activity feed post or comment.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostPage : TemplatedBasePage
    {
        public ContentPage MainPage { get; private set; }

        /// <summary>
        /// Type of post to submit
        /// </summary>
        public enum FeedPostType
        {
            /// <summary>
            /// Image Post
            /// </summary>
            Image,

            /// <summary>
            /// Image with comment Post
            /// </summary>
            ImageWithComment,

            /// <summary>
            /// Text Post
            /// </summary>
            Comment
        };

        /// <summary>
        /// Folder name passed as the Directory for photos taken with Plugin.Media on platforms
        /// other than Android.
        /// </summary>
        private const string CONST_TAKE_PHOTO_FOLDER_NAME = "Feed_Photos";

        /// <summary>
        /// The translated button texts are read once, when the page is created. AddPhoto shows them
        /// in its action sheet and then compares the chosen text with fresh GetText calls for the
        /// same keys, ChooseGallery and TakePhoto.
        /// </summary>
        private string CONST_TAKE_PHOTO_BUTTON_FROM_GALLERY = DependencyService.Get<ITranslationManager>().GetText("ChooseGallery");
        private string CONST_TAKE_PHOTO_BUTTON_TAKE_PHOTO = DependencyService.Get<ITranslationManager>().GetText("TakePhoto");

        /// <summary>
        /// Root layout built in SetUI: row 0 holds the scrolling editor and attach area, and row 1
        /// holds the submit button.
        /// </summary>
        private Grid grid;
        private ActivityIndicator activityIndicator;
        /// <summary>
        /// Its Text is bound to the model's EditText. The new-post flow reads EditText, while the
        /// comment and edit flows read editor.Text directly.
        /// </summary>
        public PlaceholderEditor editor;
        private TextLabel attachLabel;
        private FontAwesomeLabel attachButton;
        private CachedImage attachImage;
        private StackLayout attachStack;
        private Button btnSubmit;
        /// <summary>
        /// The chosen photo as raw bytes, or null when there is none. AddPhoto sets it, while
        /// RemovePhoto, a cancelled choice and an oversized photo clear it. The new-post flow reads
        /// it for the post type, the upload and the compression flag.
        /// </summary>
        private byte[] imageBytes;
        /// <summary>
        /// These flags are copied from the binding context on each submit tap, so the model's
        /// current values decide the flow.
        /// </summary>
        bool IsComment;
        bool IsCommentUpdate;
        bool IsEditPost;
        /// <summary>
        /// The feed item this page works on. OnAppearing sets it from PostPageModel.feedModel, and
        /// BtnSubmit_Clicked sets it again before the comment and edit flows use its FirebaseId,
        /// count and lists.
        /// </summary>
        private ActivityFeedViewModel fbModel;
        PostPageModel postModel;
        /// <summary>
        /// Profile of the current user, read once from the database manager in SetUI. It is used to
        /// build the local entry for a newly posted comment.
        /// </summary>
        ParticipantInfo myInfo;
        /// <summary>
        /// Static, so one value is shared by every PostPage instance. This page only reads it: in
        /// the iOS checks of the comment and new-post flows, and when asking FeedHelper for the
        /// post type.
        /// </summary>
        public static bool IsPlaceHolder;
        /// <summary>
        /// Bottom margin for the submit area on Android. On other platforms it keeps the default
        /// zero thickness, and OnPlatform does not use it there.
        /// </summary>
        Thickness droidThickness;
        /// <summary>
        /// Vertical stack inside the ScrollView that holds the editor frame and then attachStack.
        /// </summary>
        StackLayout scrollStack;

        //defines the image size from which more compression is requested
        public const int maxImageSize = 5000000;

        //defines the maximum image size to allow user to post
        public  const int maxSizeAllowed = 20000000;
        /// <summary>
        /// Constructor for PostPage.
        /// </summary>
        public PostPage()
        {
            // The compiled XAML is loaded before SetUI builds the rest of the page in code.
            InitializeComponent();
            // A dynamic resource is used rather than a fixed color, so the background follows the
            // "backgroundColor" entry if the resource dictionary changes. The other colors on this
            // page use the same pattern.
            SetDynamicResource(BackgroundColorProperty, "backgroundColor");

            //Bindings
            this.SetBinding(TitleProperty, TitleProperty.PropertyName);
            // Title and RightButton come from the binding context, so they fill in once a
            // PostPageModel is assigned as BindingContext after construction.
            this.SetBinding(RightButtonProperty, "RightButton");

            // SetUI creates every control. The bindings set there stay unresolved until
            // BindingContext is assigned.
            SetUI();
        }

        /// <summary>
        /// Setting UI for postpage.
        /// </summary>
        private void SetUI()
        {

            // layout for the page.
            grid = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = 0,
                RowSpacing = 0,
                RowDefinitions = {
                    new RowDefinition() { Height = GridLength.Star },
                    new RowDefinition() { Height = GridLength.Auto }
                },
                ColumnDefinitions = {
                    new ColumnDefinition() { Width = GridLength.Star },
                },
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                grid.Padding = new Thickness(0, 10, 0, 0);
            }

            //Defining edit box for writing comments.
            editor = new PlaceholderEditor()
            {
                Placeholder = DependencyService.Get<ITranslationManager>().GetText("PlaceHolderText"),
                Keyboard = Keyboard.Create(KeyboardFlags.All),
                Margin = new Thickness(0),
                HeightRequest = 100
            };

            // This replaces the iOS top padding of 10 set above with 10 on all sides.
            if (Device.RuntimePlatform == Device.iOS)
            {
                grid.Padding = new Thickness(10);

            }

            // Each time the editor gains focus, the platform keyboard helper is asked to open the
            // keyboard.
            editor.Focused += Editor_Focused;

            //Binding editor to viewmodel property.
            editor.SetBinding(Editor.TextProperty, "EditText");
            editor.SetDynamicResource(BackgroundColorProperty, "backgroundColor");

            // The editor sits in its own Grid, so the height request can be set on the container
            // from the device height instead of on the editor.
            Grid newGrid = new Grid();
            newGrid.Children.Add(editor);
            // The editor area is 35% of the device height, for example 700 × .35 = 245.
            newGrid.HeightRequest = DependencyService.Get<IDeviceInfo>().GetHeight() * .35;

            // The Frame gives the editor area a padding and margin of 10 and an outline in
            // TextSecondaryColor, with no shadow.
            Frame frame = new Frame
            {
                Content = newGrid,
                Padding = 10,
                Margin = new Thickness(10),
                HasShadow = false
            };
            frame.SetDynamicResource(Frame.OutlineColorProperty, "TextSecondaryColor");
            frame.SetDynamicResource(BackgroundColorProperty, "backgroundColor");


            scrollStack = new StackLayout();
            scrollStack.Orientation = StackOrientation.Vertical;
            // The frame is added first, so it sits above the attach area inside the scroll view.
            scrollStack.Children.Add(frame);

            //Label for the attach photo.
            attachLabel = new TextLabel();
            attachLabel.Text = DependencyService.Get<ITranslationManager>().GetText("AttachText");
            attachLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
            attachLabel.labelTYpe = "postattach";

            //Button to attach photo.
            attachButton = new FontAwesomeLabel
            {
                Text = "\uF03E",
                Margin = new Thickness(5, 2, 2, 2),
                FontSize = 50,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand

            };

            attachButton.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

            //Grid containing Label and button for attachments.
            attachStack = new StackLayout();
            // Order matters here: the label is child 0 and the attach button is child 1.
            // ShowAttachedPhotoOnPage and RemovePhoto remove and replace child 1 by index.
            attachStack.Children.Add(attachLabel);
            attachStack.Children.Add(attachButton);
            attachStack.Margin = new Thickness(10);
            // The attach control is a label, not a button, so it is added to the accessibility
            // tree and given a translated name for screen readers.
            attachButton.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            attachButton.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("attachapicture_label"));

            scrollStack.Children.Add(attachStack);

            //Main scrollview.
            var scrollView = new ScrollView();
            scrollView.Content = scrollStack;
            // The scroll view fills the star row 0, taking whatever height the Auto button row
            // leaves.
            grid.Children.Add(scrollView, 0, 0);

            //Defining Activity Indicator.
            this.activityIndicator = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.DimGray,
                IsVisible = false,
                IsRunning = false
            };

            //Adding Tap gestures for adding photos.
            TapGestureRecognizer recognizer = new TapGestureRecognizer();
            // Tapping the attach button runs AddPhoto. ShowAttachedPhotoOnPage removes this
            // recognizer, and RemovePhoto adds a new one.
            recognizer.Tapped += AddPhoto;
            attachButton.GestureRecognizers.Add(recognizer);

            //Binding to viewmodel property.
            attachStack.SetBinding(IsVisibleProperty, "Attach");

            //Defining the submit button.
            btnSubmit = new TextButton()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                labelTYpe = "postsubmit"
            };
            // The button background and text colors follow the theme's button resources.
            btnSubmit.SetDynamicResource(BackgroundColorProperty, "ButtonBackgroundColor");

            btnSubmit.SetDynamicResource(Button.TextColorProperty, "ButtonForegroundColor");

            //Binding submit buttn text.
            btnSubmit.SetBinding(Button.TextProperty, "SubmitButton");

            // Makes the submit button an accessibility element. Its visible text comes from the
            // model's SubmitButton binding.
            btnSubmit.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            //Tapping event for submit button.
            btnSubmit.Clicked += BtnSubmit_Clicked;

            //For android buttons
            if (Device.RuntimePlatform == Device.Android)
            {
                // Starts at zero, so the margin is defined even when no soft keys are reported.
                droidThickness = new Thickness(0, 0, 0, 0);
                float height = 0;
                // With on-screen navigation keys, the submit button's bottom margin is the
                // navigation bar height, so the bar does not cover it.
                if (DependencyService.Get<ICheckSoftKeys>().HasSoftKeys() == true)
                {
                    // Height of the on-screen navigation bar, taken from the platform helper.
                    height = DependencyService.Get<ICheckSoftKeys>().CalculateNavigationBarHeight();

                    droidThickness = new Thickness(0, 0, 0, height);
                }
                else
                {
                    droidThickness = new Thickness(0, 0, 0, 0);
                }
            }

            //Grid for containing submit button.
            StackLayout buttonsHolder = new StackLayout()
            {
                Children = { btnSubmit },
                Margin = Device.OnPlatform(new Thickness(0, 0, 0, 0), droidThickness, new Thickness(0, 0, 0, 0))

            };

            // The button holder goes in row 1, the Auto row, so it keeps its own height below the
            // scroll view. Its margin comes from Device.OnPlatform, whose arguments are for iOS,
            // Android and WinPhone, so droidThickness applies only on Android.
            grid.Children.Add(buttonsHolder, 0, 1);

            // myInfo gives the name and icon for a comment added locally after posting.
            myInfo = DependencyService.Get<IDBManager>().GetMyInfo();
            
            // The grid is wrapped in a StackLayout that becomes the page Content.
            StackLayout mainLayout = new StackLayout();
            mainLayout.Children.Add(grid);

            Content = mainLayout ;
            // The content background follows the same theme resource as the page.
            Content.SetDynamicResource(BackgroundColorProperty, "backgroundColor");
        }

        /// <summary>
        /// Handler for the editor's Focused event, wired in SetUI.
        /// </summary>
        private void Editor_Focused(object sender, FocusEventArgs e)
        {
            DependencyService.Get<IKeyboardHelper>().OpenKeyboard();
        }

        protected override void OnAppearing()
        {
            // BindingContext must be a PostPageModel before the page appears, or this cast throws.
            postModel = (PostPageModel)BindingContext;
            // fbModel is set here so it is ready before any tap, and BtnSubmit_Clicked sets it
            // again from the same model.
            fbModel = postModel.feedModel;

            //For making change in the requestlayoutmethod to render edit box

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Only the two edit modes start with text already in the editor, so only they get
                // the layout nudge below.
                if (postModel.IsCommentUpdate || postModel.IsEditPost)
                {
                    // TimeSpan(500) counts 100-nanosecond ticks, so the delay is 0.05 ms and the
                    // timer runs close to once, returning false to stop.
                    Device.StartTimer(new TimeSpan(500), () =>
                    {
                       

                        // Clearing the text and setting it back makes the iOS editor lay out again
                        // and show prefilled text.
                        var oldEditorText = editor.Text;
                        editor.Text = "";
                        editor.Text = oldEditorText;
                        // Returning false stops the timer after this run.
                        return false;
                    });
                }
            }
        }

        protected override void OnDisappearing()
        {
            // The keyboard is hidden whenever the page leaves the screen, including after a submit
            // flow navigates away.
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
        }

        /// <summary>
        /// Tap event for submit button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void BtnSubmit_Clicked(object sender, EventArgs e)
        {
      


            // The first try block covers the new-comment and comment-update flows. An exception
            // there dismisses the progress dialog and ends the handler.
            try
            {
                var model = (PostPageModel)BindingContext;
                // IsComment is tested before IsCommentUpdate, so when the model sets both, only a
                // new comment is posted.
                IsComment = model.IsComment;
                fbModel = model.feedModel;
                IsCommentUpdate = model.IsCommentUpdate;

                if (IsComment)
                {
                    // When offline, control goes to the else branch further down, which shows the
                    // NoInternet message through ShowToast.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        if (!string.IsNullOrEmpty(editor.Text) && !string.IsNullOrWhiteSpace(editor.Text))
                        {
                            // On iOS the editor may hold only the placeholder text, which passes
                            // the non-blank check, so it is rejected here.
                            if (Device.RuntimePlatform == Device.iOS && IsPlaceHolder)
                            {
                                await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("CommentValidationMsg"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                                return;
                            }

                            // The progress dialog is queued on the main thread before the request.
                            // Every path after this point dismisses it, either directly or in the
                            // catch block.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IShowProgressDialog>().showDialog(DependencyService.Get<ITranslationManager>().GetText("postingTxt"));
                            });
                            // resp is declared outside the lambda, so the result is still visible
                            // after the awaited Task.Run, where the failure check reads it.
                            ResponseModel resp = null;
                            // The request and the local updates run on a worker thread. Awaiting
                            // the task means the code below runs only after both have finished.
                            await Task.Run(async () =>
                            {
                                // The post is identified by its FirebaseId, and the type string is
                                // the enum name "Comment".
                                resp = await DependencyService.Get<IFeedClient>().PostComments(fbModel.FirebaseId, PostPage.FeedPostType.Comment.ToString(), editor.Text);
                                // CommentsCount is a formatted string whose first space-separated
                                // part must be an integer, or Int32.Parse throws.
                                var commentValues = fbModel.CommentsCount.Split(' ');

                                // The count and the comment list change only after a successful
                                // response, so a failed post leaves both as they were.
                                if (resp != null && resp.ErrorOccured == false)
                                {
                                    // For example, if the first part of CommentsCount is "3",
                                    // Int32.Parse gives 3, the new count is 4, and FeedHelper
                                    // formats it back into the display string.
                                    fbModel.CommentsCount = FeedHelper.GetCommentsCountFormatted(Int32.Parse(commentValues[0]) + 1);
                                    // The new comment is built from local data instead of being
                                    // reloaded. Its id is parsed from FeedPostCommentId, which
                                    // must hold integer text. The image falls back to
                                    // No_Profile.png when IconUrl is blank, HasNoParticipantImage
                                    // uses the same blank test, and the timestamp comes from the
                                    // current time.
                                    model.CommentList.Add(new LikeCommentViewModel()
                                    {
                                        CommentId = Int32.Parse(resp.FeedPostCommentId),
                                        ParticipantImage = string.IsNullOrWhiteSpace(myInfo.IconUrl) ? "No_Profile.png" : myInfo.IconUrl,
                                        ParticipantName = myInfo.FirstName + " " + myInfo.LastName,
                                        Subtext = editor.Text,
                                        IsMyComment = true,
                                        Timestamp = FeedHelper.GetTimeSinceLastPost(DateTime.Now),
                                        ParticipantInitials = FeedHelper.GetParticipantNameInitials(null, null, myInfo),
                                        HasNoParticipantImage = string.IsNullOrWhiteSpace(myInfo.IconUrl) ? true : false
                                    });
                                }
                            });

                            // A comment the server did not take stays in the editor.
                            if (resp == null || resp.ErrorOccured)
                            {
                                // On this path the dialog is dismissed and the ServerError alert
                                // is shown, then the handler returns without navigating.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    DependencyService.Get<IShowProgressDialog>().dissmissDialog();
                                });
                                await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("ServerError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                                return;
                            }

                            // After a successful comment, the user goes to a SinglePostPage whose
                            // model is built from fbModel, carrying its like list, comment list
                            // and large image URL.
                            var singlePostPage = new SinglePostPage()
                            {
                                BindingContext = new SinglePostPageModel()
                                {
                                    Title = DependencyService.Get<ITranslationManager>().GetText("ViewPost"),
                                    OverrideBackButton = true,
                                    OverrideRightButton = -1,
                                    Post = fbModel,
                                    LikeList = fbModel.LikeList,
                                    CommentList = fbModel.CommentList,
                                    LargeImageUrl = fbModel.LargeImage
                                }
                            };

                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                // On iOS the platform navigation handler must get the new page
                                // before it is pushed.
                                DependencyService.Get<IHandleNavigationiOS>().PassContext(singlePostPage);
                            }

                            // The push is awaited first; then the dialog is dismissed and this
                            // page is removed, in that order.
                            await Navigation.PushAsync(singlePostPage);

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IShowProgressDialog>().dissmissDialog();

                            });
                            // This page is removed after the push so Back from SinglePostPage
                            // skips the editor.
                            Navigation.RemovePage(this);
                            // A screen-reader announcement reports the posted comment once the
                            // navigation is done.
                            DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("cmntposted_event"));
                        }
                        else
                        {
                            // Blank or whitespace-only text gets the CommentValidationMsg alert,
                            // and no request is sent.
                            await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("CommentValidationMsg"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                        }
                    }
                    else
                    {
                        // ShowToast shows the NoInternet alert and, on Android, also pops this
                        // page.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ShowToast(DependencyService.Get<ITranslationManager>().GetText("NoInternet"));
                        });
                    }

                    // Returning here keeps a new comment from also running the update, edit and
                    // new-post flows below.
                    return;
                }

                if (IsCommentUpdate)
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        // cmntModel is the comment view model being edited. Its CommentId is sent
                        // to the server as a string.
                        var cmntModel = model.cmntModel;

                        if (!string.IsNullOrEmpty(editor.Text) && !string.IsNullOrWhiteSpace(editor.Text))
                        {
                            // The dialog shows UpdatingTxt and is dismissed on success, on
                            // failure, or in the catch block.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IShowProgressDialog>().showDialog(DependencyService.Get<ITranslationManager>().GetText("UpdatingTxt"));
                            });
                            ResponseModel resp = null;
                            // Only the request runs on the worker thread here, and the result is
                            // handled after the await.
                            await Task.Run(async () =>
                            {
                                resp = await DependencyService.Get<IFeedClient>().UpdateComments(cmntModel.CommentId.ToString(), PostPage.FeedPostType.Comment.ToString(), editor.Text);
                            });

                            // The comment text changes locally only when the server reports no
                            // error.
                            if (resp != null && resp.ErrorOccured == false)
                            {
                                // Setting Subtext on the existing view model changes the text
                                // wherever that object is shown, without reloading the comments.
                                cmntModel.Subtext = editor.Text;

                                // Same SinglePostPage setup as in the new-comment flow, built from
                                // fbModel.
                                var singlePostPage = new SinglePostPage()
                                {
                                    BindingContext = new SinglePostPageModel()
                                    {
                                        Title = DependencyService.Get<ITranslationManager>().GetText("ViewPost"),
                                        OverrideBackButton = true,
                                        OverrideRightButton = -1,
                                        Post = fbModel,
                                        LikeList = fbModel.LikeList,
                                        CommentList = fbModel.CommentList,
                                        LargeImageUrl = fbModel.LargeImage
                                    }

                                };

                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    DependencyService.Get<IHandleNavigationiOS>().PassContext(singlePostPage);
                                }

                                // Unlike the new-comment flow, the announcement is made before the
                                // dialog is dismissed and this page is removed.
                                await Navigation.PushAsync(singlePostPage);

                                DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("cmntedited_event"));
                                // Editor text was already checked as non-blank above, so this
                                // branch is always taken here.
                                if (!string.IsNullOrEmpty(editor.Text) && !string.IsNullOrWhiteSpace(editor.Text))
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        DependencyService.Get<IShowProgressDialog>().dissmissDialog();

                                    });
                                    Navigation.RemovePage(this);
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        DependencyService.Get<IShowProgressDialog>().dissmissDialog();

                                    });
                                    await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("CommentValidationMsg"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                                }
                            }
                            else
                            {
                                // On server failure the dialog is dismissed and ServerError is
                                // shown. The page stays open with the edited text.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    DependencyService.Get<IShowProgressDialog>().dissmissDialog();

                                });
                                await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("ServerError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                            }
                        }
                        else
                        {
                            // Blank edited text gets the validation alert, and the comment is not
                            // changed.
                            await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("CommentValidationMsg"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                        }
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ShowToast(DependencyService.Get<ITranslationManager>().GetText("NoInternet"));
                        });
                    }

                    // Without a comment update, control goes on to the edit-post and new-post flows.
                    return;
                }
            }
            catch (Exception ex)
            {
                // The exception is neither rethrown nor shown; only the progress dialog is
                // dismissed. Returning skips the edit-post and new-post flows.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DependencyService.Get<IShowProgressDialog>().dissmissDialog();
                });
                return;
            }

            // The second try block is reached only when neither comment flag was set.
            try
            {
                // fbModel here is the value set from the model at the start of this handler.
                IsEditPost = ((PostPageModel)BindingContext).IsEditPost;

                if (IsEditPost)
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        if (!string.IsNullOrEmpty(editor.Text) && !string.IsNullOrWhiteSpace(editor.Text))
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IShowProgressDialog>().showDialog(DependencyService.Get<ITranslationManager>().GetText("UpdatingTxt"));
                            });

                            // The request, the local change and the queued main-thread work all
                            // start on a worker thread. On success, the await ends once the
                            // navigation is queued, not once it has run.
                            await Task.Run(async () =>
                            {
                                // The post is edited by its FirebaseId with the editor text, and
                                // the type passed is "Comment" in every case.
                                var resp = await DependencyService.Get<IFeedClient>().EditFeedPost(fbModel.FirebaseId, PostPage.FeedPostType.Comment.ToString(), editor.Text);
                                if (resp != null && resp.ErrorOccured == false)
                                {
                                    // PostText changes on the feed item only after a successful
                                    // response.
                                    fbModel.PostText = editor.Text;

                                    // Navigation must run on the main thread because this code
                                    // runs inside Task.Run. Back to the feed, which shows the new text.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        // PopAsync is not awaited, so the dialog dismissal and the
                                        // feededited announcement follow right after the pop
                                        // starts.
                                        Navigation.PopAsync();
                                        DependencyService.Get<IShowProgressDialog>().dissmissDialog();

                                        DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("feededited_event"));
                                    });
                                }
                                else
                                {

                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        DependencyService.Get<IShowProgressDialog>().dissmissDialog();

                                    });
                                    // The alert is awaited from inside Task.Run, which is off the
                                    // main thread.
                                    await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("ServerError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                                }
                            });
                        }
                        else
                        {
                            // Blank text gets the validation alert, and the post is not edited.
                            await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("CommentValidationMsg"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                        }
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ShowToast(DependencyService.Get<ITranslationManager>().GetText("NoInternet"));
                        });
                    }

                    // Returning here keeps an edited post from also being created as a new post.
                    return;
                }
            }
            catch (Exception ex)
            {

                // As in the first catch, the exception is dropped after the dialog is dismissed.
                Device.BeginInvokeOnMainThread(() =>
                      {
                          DependencyService.Get<IShowProgressDialog>().dissmissDialog();
                      
                      });
                return;
            }


            #region Feed post
            // New-post flow, reached when none of the three flags is set.
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The post text comes from the model's EditText, which the editor binding
                    // fills, not from editor.Text.
                    PostPageModel postPageCntx = (PostPageModel)BindingContext;
                    // "Invalid" is the only value rejected here, and the feed validation message
                    // is shown for it.
                    var postType = FeedHelper.GetFeedPostType(postPageCntx.EditText, imageBytes, IsPlaceHolder);

                    if (postType != "Invalid")
                    {
                        // On iOS, IsPlaceHolder marks placeholder text in the editor, so that text
                        // alone does not count as content.
                        if (Device.RuntimePlatform == Device.iOS && IsPlaceHolder && imageBytes==null)
                        {
                            await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("CommentValidationMsg"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                            return;
                        }

                        var oldContent = Content;

                        // The handler is still on the main thread here, so the dialog is shown
                        // directly, without BeginInvokeOnMainThread.
                        DependencyService.Get<IShowProgressDialog>().showDialog(DependencyService.Get<ITranslationManager>().GetText("postingTxt"));

                        // StartNew with an async lambda returns a Task<Task>; Unwrap makes this
                        // await end after the upload, so its failure reaches the catch below.
                        await Task.Factory.StartNew(async() =>
                        {
                            // A new FeedPost is built with Id 0 and the post type chosen above.
                            var fp = new FeedPost();
                            fp.Id = 0;
                            fp.PostType = postType;
                            fp.Comment = postPageCntx.EditText;

                            // On iOS, placeholder text is never sent as the post's comment.
                            if (Device.RuntimePlatform == Device.iOS && IsPlaceHolder)
                            {
                                fp.Comment = null;
                            }

                            // The raw photo bytes go into the post as they are, with no resizing
                            // in this method.
                            fp.Photo = imageBytes;
                            // DoMoreCompress is true from maxImageSize upward. A 6000000-byte
                            // photo gives true, a 4999999-byte photo gives false, and no photo
                            // gives false.
                            if (imageBytes != null)
                                fp.DoMoreCompress = imageBytes.Length < maxImageSize ? false : true;
                            else
                                fp.DoMoreCompress = false;

                            //Dismiss progress and move out before uploading;

                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // The navigation and dialog dismissal run before
                                // CreateActivityFeedPost is awaited below, so the user leaves the
                                // page while the upload is still in progress.
                                MessagingCenter.Send<PostPage>(this, "StartPosting");
                                DependencyService.Get<IShowProgressDialog>().dissmissDialog();
                                // The page is popped inside the main-thread callback, and the
                                // worker code below continues without waiting for it.
                                await Navigation.PopAsync();

                                // On iOS the navigation handler gets a plain Page whose
                                // BindingContext is a new ActivityFeedPageModel with the feed
                                // title and button settings.
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    ActivityFeedPageModel activityFeedModel = new ActivityFeedPageModel()
                                    {
                                        Title = DependencyService.Get<ITranslationManager>().GetText("Slider_ActivityFeed"),
                                        OverrideBackButton = false,
                                        OverrideRightButton = 2
                                    };

                                    Page navpage = new Page();
                                    navpage.BindingContext = activityFeedModel;
                                    DependencyService.Get<IHandleNavigationiOS>().PassContext(navpage);
                                }
                            });

                            // This runs on a worker thread, and by now the page has already been
                            // popped.
                            var model = await DependencyService.Get<IFeedClient>().CreateActivityFeedPost(fp);
                            // The event id decides whether gamification is on and is passed along
                            // when points are saved.
                            var eventId = DependencyService.Get<IUserSettingsManager>().GetEventId();
                            
                            // Save points for gaining something
                            if(DependencyService.Get<IGamification>().GetIfGamificationEnabled(eventId))
                            {
                                // A Comment post saves points under 6, an Image post under 7, and
                                // ImageWithComment saves both.
                                if(fp.PostType.Equals("Comment"))
                                {
                                    DependencyService.Get<IGamification>().SavePointsToDB(6, eventId, string.Empty, true, 1);
                                }
                                else if(fp.PostType.Equals("Image"))
                                {
                                    DependencyService.Get<IGamification>().SavePointsToDB(7, eventId, string.Empty, true, 1);
                                }
                                else if(fp.PostType.Equals("ImageWithComment"))
                                {
                                    DependencyService.Get<IGamification>().SavePointsToDB(6, eventId, string.Empty, true, 1);
                                    DependencyService.Get<IGamification>().SavePointsToDB(7, eventId, string.Empty, true, 1);
                                }
                                // A post type other than the three names saves no points, but this
                                // threshold check still runs. A reached threshold queues the
                                // rewards toast on the main thread, because this code runs on a
                                // worker thread.
                                if(DependencyService.Get<IGamification>().IsAThresHoldAchieved(eventId))
                                {
                                    Device.BeginInvokeOnMainThread(()=>DependencyService.Get<IDisplayToastRewards>().DisplayRewardsToast());
                                }
                            }
                            // Listeners get the server response only through this message, because
                            // the page is gone by the time the upload ends.
                            MessagingCenter.Send<PostPage, BaseResponseModel>(this, "SubmitPostCompleted", model);
                        }).Unwrap();
                    }
                    else
                    {
                        // An "Invalid" type gets FeedValidationMsg before any dialog is shown or
                        // request is made.
                        await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("FeedValidationMsg"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                          {
                              ShowToast(DependencyService.Get<ITranslationManager>().GetText("NoInternet"));
                          
                          });
                }
            }
            catch (Exception ex)
            {
                // This also catches failures of the upload task, which Unwrap passes to the await.
                // The dialog is dismissed and the exception is dropped.
                Device.BeginInvokeOnMainThread(() =>
                      {
                          DependencyService.Get<IShowProgressDialog>().dissmissDialog();

                      });
            }
            #endregion
        }

        /// <summary>
        /// Shows a message as an OK alert. Its callers use it for the NoInternet message, so on
        /// Android an offline submit also leaves the page.
        /// </summary>
        async void ShowToast(string text)
        {
            try
            {
                await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", text, DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                // On Android, closing the alert also pops this page.
                if (Device.RuntimePlatform == Device.Android)
                {
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // The method is async void, so its callers do not await it, and this rethrow does
                // not reach the code that called it.
                throw;
            }
        }

        /// <summary>
        /// Converts image bytes.
        /// </summary>
        /// <returns>The bytes.</returns>
        /// <param name="input">Input.</param>
        public static byte[] ConvertToBytes(MediaFile input)
        {
            // The whole photo is copied into a MemoryStream and returned as a new array, so the
            // bytes do not depend on the MediaFile afterwards.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The MediaFile is disposed after copying, so it cannot be read again by the
                // caller.
                input.GetStream().CopyTo(memoryStream);
                input.Dispose();
                return memoryStream.ToArray();
            }
        }


        /// <summary>
        /// Event for adding photo to a post.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arguments.</param>
        public async void AddPhoto(object sender, EventArgs e)
        {
            // file stays null if the picker or camera returns nothing. In that case imageBytes
            // keeps its earlier value.
            MediaFile file = null;
            string imgName = string.Empty;
            string filePath;

            // The sheet offers the take-photo and gallery texts read at construction. Any other
            // result, such as the cancel text, falls through to the last branch.
            var action = await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomActionSheet(this, DependencyService.Get<ITranslationManager>().GetText("AddPhoto"), DependencyService.Get<ITranslationManager>().GetText("Cancel"), null, new string[] { CONST_TAKE_PHOTO_BUTTON_TAKE_PHOTO, CONST_TAKE_PHOTO_BUTTON_FROM_GALLERY });

            try
            {
                // The chosen action is matched by its translated text, so the same keys must name
                // the sheet's buttons.
                if (action == DependencyService.Get<ITranslationManager>().GetText("ChooseGallery"))
                {
                    // Android uses the platform media handler instead of Plugin.Media, and the
                    // progress dialog stays up until the finally block.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // On Android the dialog is opened here and closed only in the finally
                        // block, which runs on every exit from the try.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DependencyService.Get<IShowProgressDialog>().showDialog(string.Empty);
                        });
                        var MediaInstace = DependencyService.Get<IMediaHandler>();
                        // StartMediaActivity with "Gallery" returns a file path, and GetFileBytes
                        // reads that file into imageBytes.
                        filePath = await MediaInstace.StartMediaActivity("Gallery");
                        this.imageBytes = await MediaInstace.GetFileBytes(filePath);
                    }
                    else
                    {
                        // Both permissions are checked first. If either one is missing, both are
                        // requested, even if the other was already granted.
                        var photosPermissions = await CrossPermissions.Current.CheckPermissionStatusAsync<PhotosPermission>();
                        var storagePermissions = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();

                        if (photosPermissions != PermissionStatus.Granted || storagePermissions != PermissionStatus.Granted)
                        {
                            photosPermissions = await CrossPermissions.Current.RequestPermissionAsync<PhotosPermission>();
                            storagePermissions = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                        }

                        // Without permission, app settings open and the picker is not shown.
                        if (photosPermissions != Plugin.Permissions.Abstractions.PermissionStatus.Granted ||
                            storagePermissions != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                        {
                            // A refused permission opens the app settings with the
                            // PermissionPhotos message, and no photo is chosen.
                            DependencyService.Get<IDeviceInfo>().OpenAppSettings(DependencyService.Get<ITranslationManager>().GetText("PermissionPhotos"));
                            return;
                        }

                        // When picking is not supported, the PhotoPermission alert is shown and
                        // the method ends.
                        if (!CrossMedia.Current.IsPickPhotoSupported)
                        {
                            await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("PhotoPermission"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                            return;
                        }

                        try
                        {
                            // Picked photos are requested at large size and compression quality
                            // 30, without metadata.
                            file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                            {
                                CompressionQuality = 30,
                                PhotoSize = PhotoSize.Large,
                                SaveMetaData = false
                            });
                        }
                        catch (Exception ex)
                        {
                            // A picker failure ends the method quietly and leaves imageBytes
                            // unchanged.
                            return;
                        }

                        if (file != null)
                        {
                            this.imageBytes = ConvertToBytes(file);
                        }
                    }
                    // This is called with the current imageBytes even when the pick was cancelled,
                    // and a null array makes it do nothing.
                    ShowAttachedPhotoOnPage(this.imageBytes);
                }
                else if (action == DependencyService.Get<ITranslationManager>().GetText("TakePhoto"))
                {
                    // Initialize must finish before IsCameraAvailable is read.
                    if (await CrossMedia.Current.Initialize() && !CrossMedia.Current.IsCameraAvailable)
                    {
                        await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, string.Empty, DependencyService.Get<ITranslationManager>().GetText("NoCameraError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                        return;
                    }
                    
                    // The Android camera path uses the same platform media handler as the gallery
                    // path, with "Camera" instead of "Gallery".
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DependencyService.Get<IShowProgressDialog>().showDialog(string.Empty);
                        });
                        var MediaInstace = DependencyService.Get<IMediaHandler>();
                        var photoPath = await MediaInstace.StartMediaActivity("Camera");
                        this.imageBytes = await MediaInstace.GetFileBytes(photoPath);
                    }
                    else
                    {
                        // Camera, storage and photos permissions are checked. If any one is
                        // missing, all three are requested, in the order photos, storage, camera.
                        var cameraPermissions = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
                        var storagePermissions = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
                        var photosPermissions = await CrossPermissions.Current.CheckPermissionStatusAsync<PhotosPermission>();

                        if (cameraPermissions != PermissionStatus.Granted ||
                            storagePermissions != PermissionStatus.Granted ||
                            photosPermissions != PermissionStatus.Granted)
                        {
                            photosPermissions = await CrossPermissions.Current.RequestPermissionAsync<PhotosPermission>();
                            storagePermissions = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                            cameraPermissions = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
                        }

                        if (cameraPermissions != PermissionStatus.Granted ||
                            storagePermissions != PermissionStatus.Granted ||
                            photosPermissions != PermissionStatus.Granted)
                        {
                            // Any refused permission opens the app settings with the
                            // PermissionPhotos message and stops.
                            DependencyService.Get<IDeviceInfo>().OpenAppSettings(DependencyService.Get<ITranslationManager>().GetText("PermissionPhotos"));
                            return;
                        }

                        try
                        {
                            // "hh" is the 12-hour clock, so times twelve hours apart give the same
                            // name.
                            imgName = string.Format("img_{0}.png", DateTime.UtcNow.ToString("yyyyMMddhhmmss"));


                            // The photo is saved to the album in the Feed_Photos folder under
                            // imgName, with the same size, quality and metadata settings as a
                            // picked photo. For example, a capture at 14:05:09 UTC gets the time
                            // part 020509.
                            file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                            {

                                DefaultCamera = CameraDevice.Rear,
                                SaveToAlbum = true,
                                Directory = CONST_TAKE_PHOTO_FOLDER_NAME,
                                Name = imgName,
                                PhotoSize = PhotoSize.Large,
                                CompressionQuality = 30,
                                SaveMetaData = false
                            });

                            // A cancelled capture returns null and leaves imageBytes as it was.
                            if (file != null)
                            {
                                this.imageBytes = ConvertToBytes(file);
                            }
                        }
                        catch (Exception ex)
                        {
                            return;
                        }
                    }

                    // Same preview step as in the gallery branch; it does nothing for a null
                    // array.
                    ShowAttachedPhotoOnPage(this.imageBytes);
                }
                else
                {
                    // A cancelled or unknown choice clears any photo already chosen.
                    imageBytes = null;
                    return;
                }

            }
            catch (Exception ex)
            {
                // An exception from either branch is dropped, and the finally block still
                // dismisses the Android dialog.
                return;
            }
            finally
            {
                // Only Android opened the progress dialog in this method.
                if (Device.RuntimePlatform == Device.Android)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<IShowProgressDialog>().dissmissDialog();
                    });
                }
            }
        }
        
        /// <summary>
        /// The method is async void, so callers do not wait for the size alert. The preview is
        /// built only for a non-empty array that fits within maxSizeAllowed.
        /// </summary>
        private async void ShowAttachedPhotoOnPage(byte[] ImgBytes)
        {
            // A null or empty array, such as after a cancelled pick, leaves the page unchanged.
            if (ImgBytes != null && ImgBytes.Any())
            {
                // maxSizeAllowed is 20000000 bytes, so a 20000000-byte photo is accepted and a
                // 20000001-byte photo is dropped with an error.
                if (ImgBytes.Length <= maxSizeAllowed)
                {
                    try
                    {


                        // Child 1 is the attach button added in SetUI, so this swaps the button
                        // for the preview; a second call here would remove the preview instead.
                        attachStack.Children.RemoveAt(1);
                        // The attach button is detached from the stack, and RemovePhoto attaches a
                        // new tap recognizer when it puts the button back, so dropping the old one
                        // keeps one handler per tap.
                        attachButton.GestureRecognizers.RemoveAt(0);

                        // A second icon label, aligned to the end, removes the photo when tapped.
                        FontAwesomeLabel removePhotoButton = new FontAwesomeLabel
                        {
                            Text = "\uF057",
                            FontSize = 40,
                            HorizontalOptions = LayoutOptions.End
                        };
                        removePhotoButton.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

                        TapGestureRecognizer recognizer = new TapGestureRecognizer();
                        recognizer.Tapped += RemovePhoto;
                        removePhotoButton.GestureRecognizers.Add(recognizer);

                        // The factory builds a new MemoryStream on every call, so the image source
                        // can be read more than once without reusing a consumed stream.
                        attachImage = new CachedImage { Source = ImageSource.FromStream(() => new MemoryStream(ImgBytes)), DownsampleToViewSize = true, Aspect = Aspect.AspectFill };

                        // The remove button and the image share one vertical stack. That stack
                        // takes slot 1 of attachStack, which RemovePhoto later removes by index.
                        StackLayout previewStack = new StackLayout() { Orientation = StackOrientation.Vertical };
                        previewStack.Children.Add(removePhotoButton);
                        previewStack.Children.Add(attachImage);
                        attachStack.Children.Add(previewStack);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    // The field is cleared so an oversized photo never reaches the upload.
                    imageBytes = null;

                    // imageBytes is cleared before the alert is awaited, so a submit tapped during
                    // the alert finds no photo.
                    await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("ImageSizeError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                }
            }
        }

        /// <summary>
        /// Handler for the remove button's tap. It undoes what ShowAttachedPhotoOnPage did to
        /// attachStack.
        /// </summary>
        private void RemovePhoto(object sender, EventArgs e)
        {
            try
            {
                // Child 1 is the preview stack added by ShowAttachedPhotoOnPage, and the attach
                // button goes back into that same slot.
                attachStack.Children.RemoveAt(1);
                imageBytes = null;

                // The attach button returns as child 1, so the next ShowAttachedPhotoOnPage can
                // remove it by index again.
                attachStack.Children.Add(attachButton);
                // A new recognizer is needed because ShowAttachedPhotoOnPage removed the old one.
                // Tapping the button again runs AddPhoto.
                TapGestureRecognizer recognizer = new TapGestureRecognizer();
                recognizer.Tapped += AddPhoto;
                attachButton.GestureRecognizers.Add(recognizer);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
