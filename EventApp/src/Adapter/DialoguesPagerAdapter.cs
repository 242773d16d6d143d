using System.Collections.Generic;
using AndroidX.ViewPager2.Adapter;
using EventApp.DialogueViews;
using EventApp.Models;
using RenleDex.Standard.HelperClasses;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace EventApp.Adapter
{
    /// <summary>
    /// The pages of the dialogue pager: a ranking card for a ranking, an information card for any
    /// other kind (the app has no other card).
    /// </summary>
    public class DialoguesPagerAdapter : FragmentStateAdapter
    {
        private readonly List<DialogueItemModel> items;

        public DialoguesPagerAdapter(Fragment fragment, List<DialogueItemModel> items) : base(fragment)
        {
            this.items = items;
        }

        public override int ItemCount => items.Count;

        public override Fragment CreateFragment(int position)
        {
            var item = items[position];
            if (EnumUtil.ParseItemType(item.DialogueType) == DialoguesItemType.RankingAction)
            {
                return new RankingDialogDetailFragment(item);
            }
            return new DialogInformationFragment(item);
        }
    }
}
