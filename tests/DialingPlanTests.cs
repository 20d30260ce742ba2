/*
 * Tests the dialing-plan controller reached through CContext.Controllers.DialingPlan. The facts
 * cover default plans built from rule files in the config folder, the cache staying in step with
 * saves and deletes, outbound and inbound normalisation by rules and fallbacks, marked numbers
 * that skip the plan, named numbers resolved from parameters, tokens and devices, and rule export
 * and import between domains. SavePlan fixes the prefixes of domain d1, so every expected number
 * can be traced by hand.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TWS_Constants;
using TWS_Context;
using TWS_DialingPlanController;
using TWS_Interfaces;
using Xunit;

namespace TWS.Tests
{
    public class DialingPlanTests
    {
        private static IDialingPlanController Plans { get { return CContext.Controllers.DialingPlan; } }

        private static CDialingPlanRule Rule(EDialingPlanRuleDirection direction, int priority, string pattern, string value)
        {
            // Name is set to the pattern so that rules stay distinguishable when compared.
            return new CDialingPlanRule() { Direction = direction, Priority = priority, Pattern = pattern, Value = value, Name = pattern };
        }

        /// <summary>
        /// Domain "d1": internal length 3, external prefix 9, international 810, country 7, and the given rules.
        /// </summary>
        private static CDialingPlan SavePlan(params CDialingPlanRule[] rules)
        {
            // Remove "99" and Add "" drive the inbound fallback, and InternalReverseLength 9
            // drives reverse lookup: 79161234567 keeps its last nine digits, 161234567.
            CDialingPlan plan = new CDialingPlan() { DomainGuid = "d1", InternalLength = 3, InternalReverseLength = 9, LocalCountryPrefix = "7",
                ExternalPrefix = "9", InternationalPrefix = "810", Remove = "99", Add = "", DialingPlanRules = rules.ToList() };
            return Plans.Save(plan).Result;
        }

        [Fact]
        public void CreateDefaultLoadsTheShippedRulesAndNormalisesThroughThem()
        {
            string folder = TestContext.Start();
            // A rule file with one Out rule; the plan later created with country prefix "1" holds
            // exactly that rule, while d1 gets four default rules.
            File.WriteAllText(Path.Combine(folder, "TWS", "1.xml"), "<Configuration><Out><Pattern>+1</Pattern><Value>9011</Value></Out></Configuration>");

            CResult<CDialingPlan> created = Plans.CreateDefault("d1", 3, "7", "9", "810");

            Assert.Null(created.ErrorMessage);
            CDialingPlan plan = Plans.GetByDomain("d1");
            Assert.Equal(created.Result.Guid, plan.Guid);
            // One # per internal digit, so length 3 gives ###.
            Assert.Equal("###", plan.InternalPattern);
            Assert.Equal(new[] { plan }.Select(p => p.Guid), Plans.GetAllByDomain("d1").Select(p => p.Guid));
            // Punctuation is dropped, the local country +7 becomes 8, and the external prefix 9 is
            // put in front: +7 (495) 123-45-67 becomes 984951234567.
            Assert.Equal("984951234567", Plans.NormalizeNumberFromCallerToPbx("d1", "+7 (495) 123-45-67"));
            // Inbound, the national 8 is turned back into +7.
            Assert.Equal("+74951234567", Plans.NormalizeNumberFromPbxToCaller("d1", "84951234567"));
            Assert.Equal("9011", Plans.CreateDefault("d2", 3, "1", "9", "011").Result.DialingPlanRules.Single().Value);
        }

        [Fact]
        public void SaveAndDeleteKeepTheCachedPlanInStep()
        {
            TestContext.Start();
            CDialingPlan plan = SavePlan();
            // The cached entry for an unknown domain must not hide the plan of d1.
            Assert.Equal("", Plans.NormalizeNumberFromCallerToPbx("unknown", "")); // caches "no plan" for a domain
            Assert.Equal(3, Plans.GetByDomain("d1").InternalLength);

            plan.InternalLength = 5;
            Plans.Save(plan);
            // Save refreshes the cached plan, so the new length is seen without bypassing the
            // cache.
            Assert.Equal(5, Plans.GetByDomain("d1").InternalLength);

            Assert.Null(Plans.Delete(new[] { plan.Guid }).ErrorMessage);
            // Delete clears the cache as well as the store.
            Assert.Null(Plans.GetByDomain("d1"));
            Assert.Empty(Plans.GetAllByDomain("d1"));
        }

        [Fact]
        public void OutboundNumbersTakeTheFirstMatchingRuleElseTheFallback()
        {
            TestContext.Start();
            // Out rules are tried by ascending priority and the first match wins: +44123 hits
            // "+44" at priority 1, while +331234 falls to "+" at priority 2, giving 9 + 810 +
            // 331234. The [^...] wrapper marks a regular expression whose groups fill $1 and $2.
            // The In rule must not affect outbound numbers.
            SavePlan(Rule(EDialingPlanRuleDirection.Out, 2, "+", "#externalPrefix##internationalPrefix#"),
                Rule(EDialingPlanRuleDirection.Out, 1, "+44", "0044"),
                Rule(EDialingPlanRuleDirection.Out, 1, "+#localPrefix#", "#externalPrefix#8"),
                Rule(EDialingPlanRuleDirection.Out, 3, @"[^(\d{3})(\d{4})$]", "9$1-$2"),
                Rule(EDialingPlanRuleDirection.In, 1, "1", "xx"));

            Assert.Equal("0044123", Plans.NormalizeNumberFromCallerToPbx("d1", "+44123"));
            Assert.Equal("9810331234", Plans.NormalizeNumberFromCallerToPbx("d1", "+331234"));
            Assert.Equal("9123-4567", Plans.NormalizeNumberFromCallerToPbx("d1", "1234567"));
            // Three digits match the internal length, so the number passes unchanged.
            Assert.Equal("123", Plans.NormalizeNumberFromCallerToPbx("d1", "123"));
            // No rule matches, so the fallback cleans the number and adds the external prefix: 8
            // (495) 123-45-67 becomes 9 + 4951234567.
            Assert.Equal("94951234567", Plans.NormalizeNumberFromCallerToPbx("d1", "8 (495) 123-45-67"));
            // 810 followed by the local country 7 is treated as a local number: 810 7 123456
            // becomes 9 + 123456.
            Assert.Equal("9123456", Plans.NormalizeNumberFromCallerToPbx("d1", "8107123456"));
            Assert.Equal("74951234567", Plans.NormlizeNumberForSms("d1", "+74951234567"));
            // For SMS the leading + is dropped and nothing else changes.
            Assert.Equal("331234", Plans.NormlizeNumberForSms("d1", "+331234"));
            // Without a domain plan, only the non-digits are removed.
            Assert.Equal("12345", Plans.NormalizeNumber("", "12-ab-345", EDialingPlanRuleType.ANSBillingReplace, EDialingPlanRuleDirection.Out));
            Assert.True(((CDialingPlanController)Plans).IsNumberExternal("d1", "1234"));
            // 1234 is longer than the internal length and counts as external, while *123* does
            // not.
            Assert.False(((CDialingPlanController)Plans).IsNumberExternal("d1", "*123*"));
        }

        [Fact]
        public void InboundNumbersTakeTheRulesElseRemoveAndAdd()
        {
            TestContext.Start();
            CDialingPlan plan = SavePlan(Rule(EDialingPlanRuleDirection.In, 1, "#internationalPrefix#", "+"));

            // The In rule replaces the international prefix 810 with +.
            Assert.Equal("+441234", Plans.NormalizeNumberFromPbxToCaller("d1", "810441234"));
            // With no matching rule, the Remove prefix 99 is cut and the empty Add leaves
            // 4951234567.
            Assert.Equal("4951234567", Plans.NormalizeNumberFromPbxToCaller("d1", "994951234567"));
            Assert.Equal("201", Plans.NormalizeNumberFromPbxToCaller("d1", "201"));
            Assert.Equal("161234567", Plans.NormalizeNumberForReverse("d1", "79161234567"));
            Assert.Equal("+441234", Plans.NormalizeNumberByDialingPlan("d1", plan.Guid, "810441234", EDialingPlanRuleType.ANSBillingReplace, EDialingPlanRuleDirection.In));
            // A plan Guid that does not exist leaves the number unchanged.
            Assert.Equal("810441234", Plans.NormalizeNumberByDialingPlan("d1", "other", "810441234", EDialingPlanRuleType.ANSBillingReplace, EDialingPlanRuleDirection.In));
        }

        [Fact]
        public void MarkedNumbersBypassThePlan()
        {
            TestContext.Start();
            // An empty pattern matches every number, so unmarked numbers get X in front.
            SavePlan(Rule(EDialingPlanRuleDirection.Out, 1, "", "X"));

            // A number with @ passes as is, and the ! and ? marks are removed, leaving the digits
            // without the rule applied.
            Assert.Equal("201@pbx.local", Plans.NormalizeNumberFromCallerToPbx("d1", "201@pbx.local"));
            Assert.Equal("12345", Plans.NormalizeNumberFromCallerToPbx("d1", "!123!45"));
            Assert.Equal("12345", Plans.NormalizeNumberFromCallerToPbx("d1", "?12345"));
            // Text between ∑ marks is kept verbatim, spaces and brackets included.
            Assert.Equal("+7 (495)", Plans.NormalizeNumberFromCallerToPbx("d1", "∑+7 (495)∑"));
            Assert.Equal("X12345", Plans.NormalizeNumberFromCallerToPbx("d1", "12345"));
        }

        [Fact]
        public void NamedNumbersResolveFromParametersTokensAndDevices()
        {
            TestContext.Start();
            CDialingPlanController plans = (CDialingPlanController)Plans;
            SavePlan();
            // Vm is set for the domain owner d1 and for user u2, and OutCallerId only for u1; u3
            // exists only through a token.
            CContext.Controllers.Parameters.SetValueForUser("Vm", "d1", "84950001122");
            CContext.Controllers.Parameters.SetValueForUser("Vm", "u2", "8 812 333 44 55");
            CContext.Controllers.Parameters.SetValueForUser("OutCallerId", "u1", "84951112233");
            CContext.Database.Save(new CContact() { Guid = "u2", Devices = new List<CDevice>() { new CDevice() { Number = "204" } } });
            CContext.Database.Save(new CToken() { UserGuid = "u3" });

            // Resolved values are normalised outbound: 84950001122 becomes 9 + 4950001122. With no
            // user or no own value, the domain's Vm is used.
            Assert.Equal("94950001122", plans.ResolveNumber("d1", "", "Vm"));
            Assert.Equal("94950001122", plans.ResolveNumber("d1", "u3", "Vm"));
            // ResolveVmNumber gives an empty string for u1, which has no Vm of its own.
            Assert.Equal("", plans.ResolveVmNumber("d1", "u1", "Vm"));
            Assert.Equal("94951112233", plans.ResolveNumber("d1", "u1", "OutCallerId"));
            // Without its own OutCallerId, u3 falls back to the domain Vm and u2 to its own Vm.
            Assert.Equal(new[] { "94950001122", "98123334455" }, new[] { "u3", "u2" }.Select(u => plans.ResolveNumber("d1", u, "OutCallerId")));
            // DeviceDefCallerId resolves to the number of the user's device.
            Assert.Equal("204", plans.ResolveNumber("d1", "u2", "DeviceDefCallerId"));
            // A dialled name such as Vm is resolved before normalisation.
            Assert.Equal("94950001122", plans.NormalizeNumberFromCallerToPbx("d1", "Vm"));
            CContext.Controllers.Parameters.SetValueForUser("DayLeft", "u1", "many");
            Assert.Equal(7, CContext.Controllers.Parameters.GetValue("DayLeft", 7, "u1"));
        }

        [Fact]
        public void ExportedRulesImportIntoAnotherDomain()
        {
            TestContext.Start();
            // The domain's name "Main" gives the exported file name TWSMain.xml.
            CContext.Database.Save(new CDomain() { Guid = "d1", Name = "Main" });
            Plans.CreateDefault("d1", 3, "7", "9", "810");
            Plans.CreateDefault("d2", 3, "7", "9", "810");
            // Gives d2 a rule that differs from d1, which the later import must replace.
            Plans.ImportDialingPlanRules("d2", EDialingPlanRuleType.ANSBillingReplace, "<Configuration><Out><Priority>1</Priority><Pattern>1</Pattern><Value>2</Value></Out></Configuration>");

            Assert.Equal(0, Plans.ExportDialingPlanRules("d1", EDialingPlanRuleType.ANSBillingReplace));
            string exported = File.ReadAllText(Path.Combine(CContext.ConfigPath, "TWSMain.xml"));
            Assert.Equal(0, Plans.ImportDialingPlanRules("d2", EDialingPlanRuleType.ANSBillingReplace, exported));

            var rules = new[] { "d1", "d2" }.Select(d => Plans.GetByDomain(d).DialingPlanRules
                .Select(r => r.Direction + r.Name + r.Priority + r.Pattern + r.Value + r.Guid).OrderBy(r => r)).ToArray();
            Assert.Equal(4, rules[0].Count());
            // After the import, d2's rules equal d1's down to their Guids, so the import replaced
            // the rules rather than appending to them.
            Assert.Equal(rules[0], rules[1]);
            // A non-numeric priority makes the import fail with -10.
            Assert.Equal(-10, Plans.ImportDialingPlanRules("d2", EDialingPlanRuleType.ANSBillingReplace, exported.Replace("<Priority>1<", "<Priority>x<")));
            // Reading past the cache shows that d2 still holds its four imported rules.
            Assert.Equal(4, Plans.GetByDomain("d2", false).DialingPlanRules.Count);
        }
    }
}
