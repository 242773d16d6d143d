using System;

namespace RenleDex.Standard.HelperClasses
{
    public static class EnumUtil
    {
        /// <summary>
        /// The dialogue kind named by a Notification's NotificationType text; NoAction for any other
        /// text.
        /// </summary>
        public static DialoguesItemType ParseItemType(string type)
        {
            return Enum.TryParse(type, out DialoguesItemType itemType) ? itemType : DialoguesItemType.NoAction;
        }
    }
}
