/*
 * Shows a ranking dialogue as one header row followed by a row per option, so positions run one
 * ahead of the options list. The header raises ImageClick through a callback handed to its holder.
 * setIsCardEnabled only stores flags that later binds read; it does not refresh rows already
 * shown.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using EventApp.Models;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.Common
{
    /// <summary>
    /// A ranking dialogue: its header (time, title, image, description) and then its options in
    /// the list's order, each ranked by its place.
    /// </summary>
    public class RankingDialogueAdapter : RecyclerView.Adapter
    {
        private const int HeaderType = 0, OptionType = 1;
        private readonly List<NotificationOption> options;
        private readonly DialogueItemModel dialogueItem;
        /// <summary>
        /// isCardEnabled starts false and isQuestionLayout true until setIsCardEnabled is called.
        /// </summary>
        private bool isCardEnabled, isQuestionLayout = true;

        public event EventHandler ImageClick;

        public RankingDialogueAdapter(List<NotificationOption> options, DialogueItemModel dialogueItem)
        {
            this.options = options;
            this.dialogueItem = dialogueItem;
        }

        public void setIsCardEnabled(bool enabled, bool isQuestionLayout)
        {
            isCardEnabled = enabled;
            this.isQuestionLayout = isQuestionLayout;
        }

        /// <summary>
        /// One more than the options, for the header, so an empty options list still shows the
        /// header.
        /// </summary>
        public override int ItemCount => options.Count + 1;

        /// <summary>
        /// Only position 0 is the header. Position 3, for example, is an option row bound to
        /// options[2] with rank 2.
        /// </summary>
        public override int GetItemViewType(int position) => position == 0 ? HeaderType : OptionType;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            if (viewType == HeaderType)
            {
                return new RankingDialogHeaderHolder(inflater.Inflate(Resource.Layout.ranking_dialog_header, parent, false), () => ImageClick?.Invoke(this, EventArgs.Empty));
            }
            return new RankingDialogListingHolder(inflater.Inflate(Resource.Layout.ranking_dialog_item, parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is RankingDialogHeaderHolder header)
            {
                header.BindText(dialogueItem, isQuestionLayout);
            }
            else
            {
                // The option's rank is its place among the options, under the header.
                ((RankingDialogListingHolder)holder).BindText(options[position - 1], isCardEnabled, position - 1);
            }
        }
    }
}
