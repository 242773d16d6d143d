/*
 * Builds the page for a single post the first time its BindingContext becomes a
 * SinglePostPageModel. It reuses the feed's ActivityFeedCell layout for the post, adds a likes
 * label bound to model.Post, and lays out model.CommentList through BindableLayout. Tapping the
 * likes opens LikeListPopupPage as a popup with the same page model. Tapping a comment calls
 * EditComment, which opens PostPage in comment-update mode only for the user's own comments and
 * then takes this page off the stack.
 */
using RenleDex.Forms.Controls;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace RenleDex.Forms.Pages
{
    /// <summary>
    /// One post (its cell), its likes count, which opens the list of likes, and its comments; a tap
    /// on one of my comments edits it.
    /// </summary>
    public class SinglePostPage : TemplatedBasePage
    {
        /// <summary>
        /// Set on the first build; later BindingContext changes never rebuild, so the page stays
        /// bound to the first model it received.
        /// </summary>
        bool built;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other context, including null, leaves the page empty until a SinglePostPageModel
            // is assigned.
            if (!(BindingContext is SinglePostPageModel model) || built)
                return;
            built = true;
            NavigationPage.SetHasNavigationBar(this, false);
            SetDynamicResource(BackgroundColorProperty, "backgroundColor");
            this.SetBinding(Page.TitleProperty, new Binding("Title"));
            this.SetBinding(RightButtonProperty, new Binding("RightButton"));

            // The View is taken out of a new cell because the cell is used outside a ListView
            // here; that is also why its BindingContext must be set by hand.
            var post = new ActivityFeedCell().View;
            post.BindingContext = model.Post;

            var likes = new TextLabel { labelTYpe = "likestext", Margin = new Thickness(10, 5) };
            // The binding source is model.Post itself, so the label follows LikesCount changes
            // raised by ActivityFeedViewModel.Set.
            likes.SetBinding(Label.TextProperty, new Binding("LikesCount", source: model.Post));
            likes.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");
            likes.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await Navigation.PushPopupAsync(new LikeListPopupPage { BindingContext = model }))
            });

            var comments = new StackLayout { Padding = new Thickness(10, 0) };
            // BindableLayout calls this factory once per comment and sets each row's
            // BindingContext to its LikeCommentViewModel.
            BindableLayout.SetItemTemplate(comments, new DataTemplate(() =>
            {
                var name = new TextLabel { labelTYpe = "participantname" };
                name.SetBinding(Label.TextProperty, "ParticipantName");
                var text = new TextLabel();
                text.SetBinding(Label.TextProperty, "Subtext");
                var time = new TextLabel { labelTYpe = "posttime" };
                time.SetBinding(Label.TextProperty, "Timestamp");
                var row = new StackLayout { Children = { name, text, time } };
                // The row's BindingContext is read when the tap happens, so the command always
                // acts on the item the row currently shows.
                row.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => EditComment((LikeCommentViewModel)row.BindingContext, model)) });
                return row;
            }));
            BindableLayout.SetItemsSource(comments, model.CommentList);

            Content = new ScrollView { Content = new StackLayout { Children = { post, likes, comments } } };
        }

        /// <summary>
        /// Comments by other users are ignored. For the user's own comment, PostPage gets the
        /// current text, the comment and the post, so the edit can be applied to both.
        /// </summary>
        async void EditComment(LikeCommentViewModel comment, SinglePostPageModel model)
        {
            if (!comment.IsMyComment)
                return;
            await Navigation.PushAsync(new PostPage
            {
                BindingContext = new PostPageModel
                {
                    Title = DependencyService.Get<ITranslationManager>().GetText("TxtEdit"),
                    OverrideBackButton = true,
                    EditText = comment.Subtext,
                    SubmitButton = DependencyService.Get<ITranslationManager>().GetText("TxtEdit").ToUpper(),
                    IsCommentUpdate = true,
                    cmntModel = comment,
                    feedModel = model.Post
                }
            });
            // This runs after the push, when this page lies beneath PostPage; removing it means
            // going back from the edit skips the single-post page.
            Navigation.RemovePage(this);
        }
    }
}
