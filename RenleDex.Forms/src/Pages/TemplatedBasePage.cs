using System;
using System.Globalization;
using RenleDex.Forms.Controls;
using RenleDex.Forms.PageModels.Base;
using Xamarin.Forms;

namespace RenleDex.Forms.Pages
{
    /// <summary>
    /// A page under BasePage's nav bar, built once its BindingContext (a BasePageModel) says back or
    /// menu, and again over each Content the page sets. The bar's right holds the right button
    /// (RightButton 2: new post) and the interactions bubble.
    /// </summary>
    public class TemplatedBasePage : BasePage
    {
        public static readonly BindableProperty RightButtonProperty = BindableProperty.Create(nameof(RightButton), typeof(int), typeof(TemplatedBasePage), -1);
        public static readonly BindableProperty BubbleCountLabelProperty = BindableProperty.Create(nameof(BubbleCountLabel), typeof(string), typeof(TemplatedBasePage));
        public static readonly BindableProperty IsVisibleBubbleCountProperty = BindableProperty.Create(nameof(IsVisibleBubbleCount), typeof(bool), typeof(TemplatedBasePage), false);

        public int RightButton { get => (int)GetValue(RightButtonProperty); set => SetValue(RightButtonProperty, value); }
        public string BubbleCountLabel { get => (string)GetValue(BubbleCountLabelProperty); set => SetValue(BubbleCountLabelProperty, value); }
        public bool IsVisibleBubbleCount { get => (bool)GetValue(IsVisibleBubbleCountProperty); set => SetValue(IsVisibleBubbleCountProperty, value); }

        View wrapped;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (NavBar != null || !(BindingContext is BasePageModel model))
                return;
            OverrideBackButton = model.OverrideBackButton;
            Wrap();
        }

        /// <summary>
        /// A page that sets its Content gets it under the bar again, once its own change is done.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Content) && NavBar != null && wrapped != null && Content != wrapped)
                Device.BeginInvokeOnMainThread(Wrap);
        }

        void Wrap()
        {
            if (wrapped != null && Content == wrapped)
                return;
            var content = Content ?? new StackLayout();
            wrapped = null;
            // Off the page first, so that setting the bar's stack as Content leaves it in the stack.
            Content = null;
            InitBasePage(content);

            var bubble = new FontAwesomeLabel { VerticalOptions = LayoutOptions.Center };
            bubble.SetBinding(Label.TextProperty, new Binding(nameof(BubbleCountLabel), source: this, stringFormat: "\uF0F3 {0}"));
            bubble.SetBinding(IsVisibleProperty, new Binding(nameof(IsVisibleBubbleCount), source: this));
            bubble.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(BubbleTapped) });
            NavBar.Children.Insert(2, bubble);

            var right = (Label)NavBar.Children[3];
            right.FontFamily = "FontAwesome";
            right.VerticalOptions = LayoutOptions.Center;
            right.SetBinding(Label.TextProperty, new Binding(nameof(RightButton), source: this, converter: new RightGlyph()));
            right.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(RightIconTapped) });
            wrapped = Content;
        }

        /// <summary>
        /// The right button (new post on the feed).
        /// </summary>
        protected virtual void RightIconTapped()
        {
        }

        /// <summary>
        /// The interactions bubble.
        /// </summary>
        protected virtual void BubbleTapped()
        {
        }

        class RightGlyph : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (int)value == 2 ? "\uF044" : "";

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        }
    }
}
