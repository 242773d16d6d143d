namespace RenleDex.Standard.Model
{
    /// <summary>
    /// Points earned under a rule, as IGamification.SavePointsToDB records them: the rule, the
    /// event, the item that earned them and how many times the rule counts.
    /// </summary>
    public class PostGamificationRule
    {
        public int RuleId { get; set; }
        public int EventId { get; set; }
        public string ItemId { get; set; }
        public int MultiplierCount { get; set; }
    }
}
