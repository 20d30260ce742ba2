using System.Collections.Generic;
using TWS_Constants;

namespace TWS_Interfaces
{
    /// <summary>
    /// A domain's numbering settings and the rules that rewrite its numbers.
    /// </summary>
    public class CDialingPlan : CStoredObject
    {
        public string DomainGuid { get; set; }
        public string GuidPbxLink { get; set; }
        public int InternalLength { get; set; }
        public int InternalReverseLength { get; set; }
        public string InternalPattern { get; set; }
        public string LocalCountryPrefix { get; set; }
        public string ExternalPrefix { get; set; }
        public string InternationalPrefix { get; set; }
        public string Remove { get; set; }
        public string Add { get; set; }
        public List<CDialingPlanRule> DialingPlanRules { get; set; }
    }

    /// <summary>
    /// Stored inside its plan. A Pattern in square brackets is a regular expression, any other a
    /// literal prefix; both may hold #internationalPrefix#, #localPrefix# and #externalPrefix#.
    /// </summary>
    public class CDialingPlanRule : CStoredObject
    {
        public string Name { get; set; }
        public int Priority { get; set; }
        public string Pattern { get; set; }
        public string Value { get; set; }
        public EDialingPlanRuleDirection Direction { get; set; }
        public EDialingPlanRuleType Type { get; set; }
    }
}
