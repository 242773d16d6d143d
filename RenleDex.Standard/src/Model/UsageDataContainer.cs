using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// One batch of usage events, posted as UsageData[i].Field form values.
    /// </summary>
    public class UsageDataContainer
    {
        public List<UsageData> UsageData { get; set; }
    }
}
