using RenleDex.Forms.ViewModels;

namespace RenleDex.Forms.PageModels.Base
{
    /// <summary>
    /// The nav bar of a page: its title, back (true) or menu button, and the right button
    /// (OverrideRightButton: -1 none, 2 new post), which the page binds as RightButton.
    /// </summary>
    public class BasePageModel : BaseViewModel
    {
        string bubbleCountLabel;
        bool isVisibleBubbleCount;

        public string Title { get; set; }
        public bool OverrideBackButton { get; set; }
        public int OverrideRightButton { get; set; } = -1;
        public int RightButton => OverrideRightButton;
        public string BubbleCountLabel { get => bubbleCountLabel; set => Set(ref bubbleCountLabel, value); }
        public bool IsVisibleBubbleCount { get => isVisibleBubbleCount; set => Set(ref isVisibleBubbleCount, value); }
    }
}
