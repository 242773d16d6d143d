using System.Collections.Generic;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace RenleDex.Standard.ViewModels.Dialogues
{
    /// <summary>
    /// The response to one step of a survey: the step's dialogue id, its kind and its options as
    /// the participant left them (given rank, selection, scale value).
    /// </summary>
    public class Item
    {
        public int NotificationId { get; set; }
        public DialoguesItemType Type { get; set; }
        public List<NotificationOption> Options { get; set; }
    }
}
