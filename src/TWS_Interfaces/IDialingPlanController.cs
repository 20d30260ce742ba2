/*
 * Contract of the dialing-plan controller. It reads and saves one plan per domain and runs numbers
 * through that plan's rules in either direction, by rule type and direction. Plans can also be
 * created with defaults, deleted, and have their rules exported to or imported from XML.
 */
using TWS_Constants;

namespace TWS_Interfaces
{
    /// <summary>
    /// The dialing plans of the domains and the normalisation of numbers through them.
    /// </summary>
    public interface IDialingPlanController
    {
        string NormalizeNumberFromPbxToCaller(string guidDomain, string pbxNumber);
        string NormalizeNumberFromCallerToPbx(string guidDomain, string dialedNumber);
        string NormalizeNumberForReverse(string guidDomain, string number);
        string NormlizeNumberForSms(string guidDomain, string number);
        /// <summary>
        /// With useCache false, the stored plan is read instead of the cached one; the tests pass
        /// false to see rules right after a failed import.
        /// </summary>
        string NormalizeNumber(string guidDomain, string number, EDialingPlanRuleType type, EDialingPlanRuleDirection direction, bool useCache = true);
        string NormalizeNumberByDialingPlan(string guidDomain, string guidDialingPlan, string number, EDialingPlanRuleType type, EDialingPlanRuleDirection direction, bool useCache = true);
        CDialingPlan GetByDomain(string guidDomain, bool useCache = true);
        CDialingPlan[] GetAllByDomain(string guidDomain);
        CResult<CDialingPlan> CreateDefault(string guidDomain, int internalLength, string localCountryPrefix,
            string externalPrefix, string internationalPrefix, string pbxLinkGuid = null);
        CResult<CDialingPlan> Save(CDialingPlan dialingPlan);
        CResult Delete(string[] guidsDialingPlans);
        /// <summary>
        /// Returns 0 on success. The tests get -10 when an imported priority is not a number, and
        /// the domain's rules stay unchanged in that case.
        /// </summary>
        int ImportDialingPlanRules(string guidDomain, EDialingPlanRuleType type, string content);
        int ExportDialingPlanRules(string guidDomain, EDialingPlanRuleType type);
    }
}
