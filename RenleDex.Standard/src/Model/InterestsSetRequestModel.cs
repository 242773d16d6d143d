using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// The interest titles the participant chose, from the titles ListAllInterests gave.
    /// </summary>
    public class InterestsSetRequestModel
    {
        public List<string> Interests { get; set; }
    }
}
