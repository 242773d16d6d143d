/*
 * Mutable value type for an item linked to a dialogue; its dates are nullable, and as a struct it
 * is copied on assignment.
 */
using System;
using RenleDex.Standard.Model;

namespace RenleDex.Standard
{
    public struct DialogueLinkedItemModel
    {
        public int EntityId;
        public string Title;
        public EntityType EntityType;
        public DateTime? StartDate;
        public DateTime? EndDate;
        public bool HideEndTimeDuration;
        public string ImageUrl;
        public string IanaTimeZone;
    }
}
