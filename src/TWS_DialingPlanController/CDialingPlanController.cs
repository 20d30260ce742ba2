/*
 * Normalizes phone numbers for a domain through a per-domain dialing plan of prioritized
 * pattern/value rules, and manages those plans. The domain's plan that has no PBX link is loaded
 * lazily by GetByDomain into a dictionary cache. Save and remove notifications refresh or drop
 * cached entries. NormalizeNumber cleans the input down to digits and a few symbols, then
 * GetNormalizedNumber applies the first matching rule of the requested type and direction, or a
 * built-in prefix fallback when none matches. Plans are built from per-country XML rule files and
 * saved or deleted through the database, and rules can be imported from or exported to XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Data;
using TWS_Constants;
using TWS_Context;
using TWS_ContextSvc;
using TWS_Database;
using TWS_Interfaces;
using TWS_Logger;

namespace TWS_DialingPlanController
{
	public class CDialingPlanController : IDialingPlanController
	{
		/// <summary>
		/// Keyed by domain Guid, with a null domain stored under "". A value may be null when the
		/// query found no plan, and GetByDomain re-queries such entries even when the cache is
		/// allowed.
		/// </summary>
		private Dictionary<string, CDialingPlan> d_dictDialingPlanByDomain;
		private static bool? d_useDialingPlanForShortNumber;
		/// <summary>
		/// Read once from the parameters, default false, and kept for the life of the process. When
		/// false, NormalizeNumber returns outbound numbers no longer than InternalLength without
		/// applying rules.
		/// </summary>
		public static bool DialingPlanForShortNumber { get { return d_useDialingPlanForShortNumber ?? (d_useDialingPlanForShortNumber = CContext.Controllers.Parameters.GetValue<bool>("TWS_DialingPlan_For_Short_Number", false, "", "TWS_DialingPlanController->DialingPlanForShortNumber")).Value; } }

		public CDialingPlanController()
		{
			d_dictDialingPlanByDomain = new Dictionary<string, CDialingPlan>();
			// Save and Delete signal these same update kinds, so cached entries follow plans
			// changed through this controller as well as elsewhere.
			CContext.Controllers.Update.Subscribe(EUpdateWhat.TWS_DialingPlan_Save, UpdateSaveDialingPlan);
			CContext.Controllers.Update.Subscribe(EUpdateWhat.TWS_DialingPlan_Remove, UpdateRemoveDialingPlan);
		}

		//добавлено для приближенного биллинга
		public CDialingPlanRule TransformRule(CDialingPlanRule rule, CDialingPlan dialingPlan)
		{
			// Builds a copy with the plan's prefixes substituted into the placeholders. For
			// example, with ExternalPrefix "9" and InternationalPrefix "00", the pattern
			// "#externalPrefix##internationalPrefix#" becomes "900". Only Priority, Name, Pattern
			// and Value are copied, which is all GetNormalizedNumber reads.
			return new CDialingPlanRule
			{
				Priority = rule.Priority,
				Name = rule.Name,
				Pattern = rule.Pattern.Replace("#internationalPrefix#", dialingPlan.InternationalPrefix)
					.Replace("#localPrefix#", dialingPlan.LocalCountryPrefix).Replace("#externalPrefix#", dialingPlan.ExternalPrefix),
				Value = rule.Value.Replace("#internationalPrefix#", dialingPlan.InternationalPrefix)
					.Replace("#localPrefix#", dialingPlan.LocalCountryPrefix).Replace("#externalPrefix#", dialingPlan.ExternalPrefix)
			};
		}

		//добавлено для приближенного биллинга
		public bool IsNumberExternal(string guidDomain, string number)
		{
			// Asterisks are removed first. An empty remainder, or one longer than InternalLength,
			// counts as external. With InternalLength 4, "*123" gives "123" and is internal, while
			// "12345" is external. With no plan for the domain, the result is false.
			bool isExternal = false;
			CDialingPlan dialPlan = GetByDomain(guidDomain, true);
			if (dialPlan != null)
				isExternal = string.IsNullOrWhiteSpace(number.Replace("*", "").Trim('*'))
					|| number.Replace("*", "").Trim('*').Length > dialPlan.InternalLength;
			return isExternal;
		}

		//implements IDialingPlanController
		public string NormalizeNumberFromPbxToCaller(string guidDomain, string pbxNumber)
		{
			// Inbound direction with ANSBillingReplace rules, using the cache.
			return NormalizeNumber(guidDomain, pbxNumber, EDialingPlanRuleType.ANSBillingReplace, EDialingPlanRuleDirection.In);
		}

		//implements IDialingPlanController
		public string NormalizeNumberFromCallerToPbx(string guidDomain, string dialedNumber)
		{
			// Outbound direction with ANSBillingReplace rules, using the cache.
			return NormalizeNumber(guidDomain, dialedNumber, EDialingPlanRuleType.ANSBillingReplace, EDialingPlanRuleDirection.Out);
		}

		private bool isAlphaNumbers(string e)
		{
			// True when the value contains any Latin letter or an asterisk.
			// NormalizeNumberForReverse returns such values without shortening them.
			return Regex.IsMatch(e, "[a-zA-Z*]");
		}

		//implements IDialingPlanController
		public string NormalizeNumberForReverse(string guidDomain, string number)
		{
			try
			{
				CDialingPlan dialPlan = GetByDomain(guidDomain, true);
				number = NormalizeNumberFromPbxToCaller(guidDomain, number);
				if (isAlphaNumbers(number))
					return number;
				// Keeps only the last InternalReverseLength characters. With 9, the value
				// CreateDefault sets, "79161234567" becomes "161234567".
				if (number != null && number.Length > dialPlan.InternalReverseLength)
					number = number.Substring(number.Length - dialPlan.InternalReverseLength);
				return number;
			}
			catch (Exception ex)
			{
				CLogger.Error(ex);
				// Returns the number as it stood when the error happened, which may already be
				// normalized.
				return number;
			}
		}

		//implements IDialingPlanController
		public string NormlizeNumberForSms(string guidDomain, string number)
		{
			try
			{
				CDialingPlan dialPlan = GetByDomain(guidDomain, true);
				number = NormalizeNumberFromCallerToPbx(guidDomain, number);
				// When the outbound form starts with ExternalPrefix plus InternationalPrefix, that
				// prefix is cut off. Otherwise its first two characters are replaced by
				// LocalCountryPrefix. With "9" and "00", "900441234" gives "441234". With
				// LocalCountryPrefix "7", "94951234567" gives "7951234567".
				string strPrefix = dialPlan.ExternalPrefix + dialPlan.InternationalPrefix;
				if (number.StartsWith(strPrefix))
				{
					number = number.Substring(strPrefix.Length);
				}
				else
				{
					number = dialPlan.LocalCountryPrefix + number.Substring(2);
				}
				CLogger.Info("NormlizeNumberForSms guidDomain: " + guidDomain + "; number: " + number);
				return number;
			}
			catch (Exception ex)
			{
				CLogger.Error(ex);
				return number;
			}
		}

		//implements IDialingPlanController
		public string NormalizeNumber(string guidDomain, string number, EDialingPlanRuleType type, EDialingPlanRuleDirection direction, bool useCache = true)
		{
			try
			{
				// The plan is fetched before the empty check, so even an empty number fills the
				// cache entry for the domain.
				CDialingPlan dialPlan = GetByDomain(guidDomain, useCache);
				string res = "";

				if (string.IsNullOrEmpty(number))
					return "";

				// A number containing '@', or starting with '!' or '?', is returned with every '!'
				// and '?' removed and no rules applied, so "!123" gives "123".
				if (number.IndexOf("@") >= 0 || number.IndexOf("!") == 0 || number.IndexOf("?") == 0)
				{
					number = number.Replace("!", string.Empty);
					number = number.Replace("?", string.Empty);

					return number;
				}

				// A number wrapped in ∑ at both ends is returned with the two wrappers stripped
				// and nothing else changed.
				if (number.IndexOf("∑") == 0 && number.LastIndexOf("∑") == number.Length - 1)
				{
					return number.Substring(1, number.Length - 2);
				}

				if (number == ETWSGlobalName.Vm.ToString())
					number = ResolveVmNumber(guidDomain, "", number);

				// Keeps digits, uppercase letters and the symbols !*#+[](). Square brackets become
				// parentheses so that both spellings mark groups alike.
				number = Regex.Replace(number, @"[^0-9!\*#A-Z\+\[\]\(\)]", "");
				number = number.Replace('[', '(').Replace(']', ')');

				// Digits are kept anywhere. '+', '*' and '#' are kept only in the first position,
				// and parentheses only after it. Letters and '!' are dropped. For example, "A*12#"
				// gives "12", and "+7(916)123" is kept whole.
				for (int i = 0; i < number.Length; i++)
					if (char.IsDigit(number[i]) || (number[i] == '+' && i == 0) || (number[i] == '*' && i == 0) || (number[i] == '#' && i == 0) || (number[i] == '(' && i > 0) || (number[i] == ')' && i > 0))
						res += number[i];

				if (string.IsNullOrEmpty(guidDomain))
					return res;

				// Short outbound numbers, no longer than InternalLength, skip the rules unless
				// DialingPlanForShortNumber is set.
				if (!DialingPlanForShortNumber && res.Length <= dialPlan.InternalLength && direction == EDialingPlanRuleDirection.Out)
					return res;

				res = GetNormalizedNumber(type, direction, dialPlan, res, false);

				return res;
			}
			catch (Exception ex)
			{
				CLogger.Error(ex);
				return number;
			}
		}

		/// <summary>
		/// Every caller passes wasChanged as false. It turns true only when a rule matched, and
		/// that suppresses the fallbacks below.
		/// </summary>
		private string GetNormalizedNumber(EDialingPlanRuleType type, EDialingPlanRuleDirection direction, CDialingPlan dialPlan, string number, bool wasChanged)
		{
			//ищем подходящие для данного номера правила и заменяем
			string resNum = number;
			try
			{
				// Only rules with the requested direction and type take part.
				List<CDialingPlanRule> applicableRules = (from r in dialPlan.DialingPlanRules where r.Direction == direction && r.Type == type select r).OrderBy(r => r.Priority).ToList();
				if (applicableRules != null && applicableRules.Count > 0)
				{
					foreach (CDialingPlanRule cdpr in applicableRules) //further number manipulations
					{
						// Placeholders are substituted on every call, so rules follow the plan's
						// current prefixes.
						CDialingPlanRule itemTransf = TransformRule(cdpr, dialPlan);
						var strRuleRE = "";
						// A pattern wrapped in square brackets is used as a raw regular expression
						// with the brackets removed, so "[^8(\d{10})$]" becomes "^8(\d{10})$". Any
						// other pattern is an escaped literal anchored at the start, so "810"
						// becomes "^810". A pattern of just "[]" is too short and is treated as a
						// literal.
						if (itemTransf.Pattern.Length > 2 && itemTransf.Pattern[0] == '[' && itemTransf.Pattern[itemTransf.Pattern.Length - 1] == ']')
						{
							strRuleRE = itemTransf.Pattern.Substring(1).Remove(itemTransf.Pattern.Length - 2);
						}
						else
							strRuleRE = @"^" + Regex.Escape(itemTransf.Pattern);
						if (Regex.IsMatch(resNum, strRuleRE))
						{
							// Value may refer to captured groups such as $1, and a raw pattern
							// without an anchor replaces every match.
							resNum = Regex.Replace(resNum, strRuleRE, itemTransf.Value);
							wasChanged = true;
							// Rules are tried in ascending Priority, and only the first match is
							// applied.
							break;
						}
					}
				}

				// Parentheses from the input stay visible to rule patterns and are removed only
				// here, after the rules ran.
				resNum = resNum.Replace(@"(", "").Replace(@")", "");

				// Inbound fallback: the plan's Remove prefix is stripped if present, then Add is
				// prepended. With Remove "99" and an empty Add, "99123456" gives "123456".
				if (type == EDialingPlanRuleType.ANSBillingReplace && direction == EDialingPlanRuleDirection.In && !wasChanged && resNum.Length > dialPlan.InternalLength)
				{
					if (!string.IsNullOrWhiteSpace(dialPlan.Remove) && resNum.StartsWith(dialPlan.Remove))
						resNum = resNum.Remove(0, dialPlan.Remove.Length);
					if (!string.IsNullOrWhiteSpace(dialPlan.Add))
						resNum = dialPlan.Add + resNum;
				}

				// The outbound fallback runs only when no rule matched. The order of its steps
				// matters: the trunk form is rewritten first into the international form, then the
				// international plus local-country prefix is stripped, then ExternalPrefix is
				// prepended.
				if (type == EDialingPlanRuleType.ANSBillingReplace && direction == EDialingPlanRuleDirection.Out && !wasChanged && resNum.Length > dialPlan.InternalLength)
				{
					// With InternationalPrefix "00", LocalCountryPrefix "7" and ExternalPrefix
					// "9", "89161234567" becomes "0079161234567", then "9161234567", then
					// "99161234567". A number that fits neither form only gets ExternalPrefix
					// prepended.
					resNum = Regex.Replace(resNum, @"^8([0-9]{10})$", dialPlan.InternationalPrefix + dialPlan.LocalCountryPrefix + "$1");
					resNum = Regex.Replace(resNum, @"^" + dialPlan.InternationalPrefix + dialPlan.LocalCountryPrefix, "");
					resNum = dialPlan.ExternalPrefix + resNum;
				}
			}
			catch (Exception ex)
			{
				CLogger.Error(ex);
			}
			return resNum;
		}

		//implements IDialingPlanController
		public string NormalizeNumberByDialingPlan(string guidDomain, string guidDialingPlan, string number, EDialingPlanRuleType type, EDialingPlanRuleDirection direction, bool useCache = true)
		{
			// Applies rules to the raw number without the cleanup NormalizeNumber does. The plan
			// is chosen by its Guid among all of the domain's plans, PBX-linked ones included. The
			// input is returned unchanged when no plan matches or on error.
			string resNum = number;
			try
			{
				CDialingPlan[] arrDialPlans = GetAllByDomain(guidDomain);
				if (arrDialPlans == null || arrDialPlans.Length == 0)
					return resNum;

				CDialingPlan dialPlan = null;

				foreach (CDialingPlan item in arrDialPlans)
				{
					if (item.Guid == guidDialingPlan)
					{
						dialPlan = item;
						break;
					}
				}

				if (dialPlan == null)
					return resNum;

				resNum = GetNormalizedNumber(type, direction, dialPlan, resNum, false);
			}
			catch (Exception ex)
			{
				CLogger.Error(ex);
			}
			return resNum;
		}

		/// <summary>
		/// Acts only on the Vm name. An empty user Guid, or one equal to the domain, reads the Vm
		/// parameter at domain level. Otherwise the user's token is looked up: with a token, the
		/// domain's toolkit service resolves the number; without one, the user-level parameter is
		/// read, with a default of "".
		/// </summary>
		public string ResolveVmNumber(string guidDomain, string guidUserOrDomain, string number)
		{
			string resultNumber = number;
			if (number == ETWSGlobalName.Vm.ToString())
			{
				CToken token = null;

				if (string.IsNullOrWhiteSpace(guidUserOrDomain) || guidDomain == guidUserOrDomain)
					guidUserOrDomain = guidDomain;
				else
					token = CContext.Controllers.Tokens.GetTokenByUser(guidUserOrDomain);

				if (token != null)
					resultNumber = CContextSvc.Services.Toolkit(guidDomain).TWS_NormalizeNumber(token.Guid, number);
				else
					resultNumber = CContext.Controllers.Parameters.GetValue(ETWSGlobalName.Vm.ToString(), "", guidUserOrDomain, "TWS_DialingPlanController->ResolveVmNumber");
			}
			return resultNumber;
		}

		/// <summary>
		/// Special names are resolved in order, each check seeing the previous result: Vm, then
		/// OutCallerId (falling back to the user's Vm number when blank), then DeviceDefCallerId.
		/// The result is then normalized in the outbound direction.
		/// </summary>
		public string ResolveNumber(string guidDomain, string guidUser, string number)
		{
			if (number == ETWSGlobalName.Vm.ToString())
				number = ResolveVmNumber(guidDomain, guidUser, number);

			if (number == ETWSGlobalName.OutCallerId.ToString())
			{
				number = CContext.Controllers.Parameters.GetValue(ETWSGlobalName.OutCallerId.ToString(), "", guidUser);
				number = string.IsNullOrWhiteSpace(number) ? ResolveVmNumber(guidDomain, guidUser, ETWSGlobalName.Vm.ToString()) : number;
			}

			if (number == ETWSGlobalName.DeviceDefCallerId.ToString())
			{
				number = CContext.Controllers.User.GetActualOutNumber(guidUser);
			}

			number = NormalizeNumberFromCallerToPbx(guidDomain, number);

			return number;
		}

		private void UpdateSaveDialingPlan(string dialPlanGuid)
		{
			// The changed plan is found by its Guid among cached entries, so only domains already
			// in the cache get refreshed. The cache is read and written under GetByDomain's lock.
			lock (this)
			{
				// Only the first cached domain holding a plan with this Guid is refreshed.
				string strDomainGuid = d_dictDialingPlanByDomain.Values.Where(dp => dp != null && dp.Guid == dialPlanGuid).Select(dp => dp.DomainGuid).FirstOrDefault();
				if (strDomainGuid != null)
					d_dictDialingPlanByDomain[strDomainGuid] = GetByDomain(strDomainGuid, false);
			}
		}

		private void UpdateRemoveDialingPlan(string dialPlanGuid)
		{
			lock (this)
			{
				// Dropping the entry makes the next GetByDomain reload it from the database.
				string strDomainGuid = d_dictDialingPlanByDomain.Values.Where(dp => dp != null && dp.Guid == dialPlanGuid).Select(dp => dp.DomainGuid).FirstOrDefault();
				if (strDomainGuid != null)
					d_dictDialingPlanByDomain.Remove(strDomainGuid);
			}
		}

		//implements IDialingPlanController
		public CDialingPlan GetByDomain(string guidDomain, bool useCache)
		{
			try
			{
				if (guidDomain == null)
					guidDomain = "";
				lock (this)
				{
					// Reloads when the cache is bypassed, the key is missing, or a null is cached.
					// The query takes the domain's plan with no PbxLink, and a null result is
					// stored too.
					if (!useCache || !d_dictDialingPlanByDomain.ContainsKey(guidDomain) || d_dictDialingPlanByDomain[guidDomain] == null)
						d_dictDialingPlanByDomain[guidDomain] = CContext.Database.Queryable<CDialingPlan>().Where(dp => dp.DomainGuid == guidDomain && dp.GuidPbxLink == null).FirstOrDefault();
				}
			}
			catch (Exception exc)
			{
				CLogger.Error(exc);
			}
			// A domain whose query failed before it was cached has no entry and gives null.
			CDialingPlan dialPlan;
			lock (this)
				d_dictDialingPlanByDomain.TryGetValue(guidDomain, out dialPlan);
			return dialPlan;
		}

		//implements IDialingPlanController
		public CDialingPlan[] GetAllByDomain(string guidDomain)
		{
			try
			{
				// Returns every plan of the domain, PBX-linked ones included. On error it returns
				// null rather than an empty array.
				return CContext.Database.Queryable<CDialingPlan>().Where(dp => dp.DomainGuid == guidDomain).ToArray();
			}
			catch (Exception exc)
			{
				CLogger.Error(exc);
				return null;
			}
		}

		private CResult<CDialingPlan> CreateFromXmlFile(string country)
		{
			CResult<CDialingPlan> result = new CResult<CDialingPlan>();
			try
			{
				// Looks for <ConfigPath>/TWS/<country>.xml, else the first RU_*.xml in that
				// folder. When neither exists, reading a null path throws, and the error message
				// is returned in the result.
				string strConfigDir = CContext.ConfigPath + Path.DirectorySeparatorChar + "TWS" + Path.DirectorySeparatorChar;
				string strCountryFilePath = strConfigDir + country + ".xml";
				string strFallbackPattern = "RU_*.xml";
				string strFilePath;
				if (File.Exists(strCountryFilePath))
					strFilePath = strCountryFilePath;
				else
					strFilePath = Directory.GetFiles(strConfigDir, strFallbackPattern).FirstOrDefault();
				string strDialingPlanContent = File.ReadAllText(strFilePath);
				// Only the rules are filled in, all typed ANSBillingReplace. CreateDefault sets
				// the remaining fields.
				result.Result = new CDialingPlan() { DialingPlanRules = ParseRules(strDialingPlanContent, EDialingPlanRuleType.ANSBillingReplace) };
			}
			catch (Exception ex)
			{
				CLogger.Error(ex);
				result.ErrorMessage = ex.Message;
			}
			return result;
		}

		private List<CDialingPlanRule> ParseRules(string content, EDialingPlanRuleType type)
		{
			List<CDialingPlanRule> lstDialRules = new List<CDialingPlanRule>();
			// Each child of the root element is one rule. An element named "Out" gives an outbound
			// rule, and any other name gives an inbound one. A missing Guid gets a new lowercase
			// one and a missing Priority becomes 0. A non-numeric Priority makes int.Parse throw,
			// which aborts the whole parse.
			foreach (var item in XDocument.Parse(content).Root.Elements())
			{
				CDialingPlanRule dialRule = new CDialingPlanRule()
				{
					Guid = item.Elements().Where(e => e.Name.LocalName == "Guid").Select(e => e.Value).FirstOrDefault() ?? Guid.NewGuid().ToString().ToLower(),
					Name = item.Elements().Where(e => e.Name.LocalName == "Name").Select(e => e.Value).FirstOrDefault(),
					Priority = item.Elements().Where(e => e.Name.LocalName == "Priority").Select(e => int.Parse(e.Value)).FirstOrDefault(),
					Pattern = item.Elements().Where(e => e.Name.LocalName == "Pattern").Select(e => e.Value).FirstOrDefault(),
					Value = item.Elements().Where(e => e.Name.LocalName == "Value").Select(e => e.Value).FirstOrDefault(),
					Direction = (item.Name.LocalName == "Out" ? EDialingPlanRuleDirection.Out : EDialingPlanRuleDirection.In),
					Type = type
				};
				lstDialRules.Add(dialRule);
			}
			return lstDialRules;
		}

		//implements IDialingPlanController
		public CResult<CDialingPlan> CreateDefault(string guidDomain, int internalLength, string localCountryPrefix,
			string externalPrefix, string internationalPrefix, string pbxLinkGuid = null)
		{
			CResult<CDialingPlan> result = new CResult<CDialingPlan>();
			try
			{
				// The local country prefix doubles as the name of the rule file.
				CResult<CDialingPlan> resDialPlan = CreateFromXmlFile(localCountryPrefix);
				resDialPlan.ThrowIfError();
				CDialingPlan dialPlan = resDialPlan.Result;
				dialPlan.DomainGuid = guidDomain;
				dialPlan.InternalLength = internalLength;
				dialPlan.LocalCountryPrefix = localCountryPrefix;
				dialPlan.ExternalPrefix = externalPrefix;
				dialPlan.InternationalPrefix = internationalPrefix;
				// The "99" strip prefix for the inbound fallback is set only when an external
				// prefix is given.
				dialPlan.Remove = (string.IsNullOrWhiteSpace(externalPrefix)) ? "" : "99";
				dialPlan.Add = "";
				dialPlan.InternalReverseLength = 9;
				// One '#' per internal digit, so an internalLength of 3 gives "###".
				dialPlan.InternalPattern = "".PadLeft(internalLength, '#');
				dialPlan.GuidPbxLink = pbxLinkGuid;
				result = Save(dialPlan);
			}
			catch (Exception exc)
			{
				result.ErrorMessage = exc.Message;
				CLogger.Error(exc);
			}
			return result;
		}

		//implements IDialingPlanController
		public CResult<CDialingPlan> Save(CDialingPlan dialingPlan)
		{
			CResult<CDialingPlan> result = new CResult<CDialingPlan>();
			try
			{
				// Blank rule Guids are filled before saving, so every stored rule has an
				// identifier.
				if (dialingPlan.DialingPlanRules != null)
					foreach (CDialingPlanRule item in dialingPlan.DialingPlanRules)
						if (string.IsNullOrWhiteSpace(item.Guid))
							item.Guid = Guid.NewGuid().ToString().ToLower();
				result = CContext.Database.Save(dialingPlan);
				// The save notification reaches this controller's own subscription, which
				// refreshes the cached domain entry.
				if (result.Result != null)
					CContext.Controllers.Update.SignalUpdate(EUpdateWhat.TWS_DialingPlan_Save, result.Result.Guid, true);
			}
			catch (Exception exc)
			{
				result.ErrorMessage = exc.Message;
				CLogger.Error(exc);
			}
			return result;
		}

		//implements IDialingPlanController
		public CResult Delete(string[] guidsDialingPlans)
		{
			CResult result = new CResult();
			try
			{
				// ThrowIfError jumps to the catch on failure, so the removal is signalled only
				// after a successful delete.
				result = CContext.Database.Delete<CDialingPlan>(guidsDialingPlans, 10000);
				result.ThrowIfError();
				CContext.Controllers.Update.SignalUpdate(EUpdateWhat.TWS_DialingPlan_Remove, guidsDialingPlans);
			}
			catch (Exception exc)
			{
				result.ErrorMessage = exc.Message;
				CLogger.Error(exc);
			}
			return result;
		}

		//implements IDialingPlanController
		public int ImportDialingPlanRules(string guidDomain, EDialingPlanRuleType type, string content)
		{
			try
			{
				CDialingPlan dialPlan = GetByDomain(guidDomain, false);
				List<CDialingPlanRule> lstDialRules = ParseRules(content, type);
				
				// Rules of the imported type are replaced entirely, while rules of other types are
				// kept.
				if (dialPlan.DialingPlanRules == null)
					dialPlan.DialingPlanRules = new List<CDialingPlanRule>();
				dialPlan.DialingPlanRules.RemoveAll(dpr => dpr.Type == type);

				dialPlan.DialingPlanRules.AddRange(lstDialRules);
				Save(dialPlan).ThrowIfError();
				// Returns 0 on success and -10 on any exception, a failed Save included.
				return 0;
			}
			catch (Exception exc)
			{
				CLogger.Error(exc);
				return -10;
			}
		}

		//implements IDialingPlanController
		public int ExportDialingPlanRules(string guidDomain, EDialingPlanRuleType type)
		{
			try
			{
				CDomain domain = CContext.Database.Queryable<CDomain>().Where(d => d.Guid == guidDomain).FirstOrDefault();
				CDialingPlan dialingPlan = GetByDomain(guidDomain, false);
				
				Configuration ds = new Configuration();
				// Rules of the requested type are written to the In or Out table of the
				// Configuration dataset according to their direction.
				foreach (CDialingPlanRule dpr in dialingPlan.DialingPlanRules)
				{
					if (dpr.Type == type)
						if (dpr.Direction == EDialingPlanRuleDirection.In)
							ds.TWS_Rules_In.AddTWS_Rules_InRow(dpr.Guid, dpr.Name, dpr.Priority, dpr.Pattern, dpr.Value);
						else if (dpr.Direction == EDialingPlanRuleDirection.Out)
							ds.TWS_Rules_Out.AddTWS_Rules_OutRow(dpr.Guid, dpr.Name, dpr.Priority, dpr.Pattern, dpr.Value);
				}
				ds.AcceptChanges();
				// The file name is "TWS" joined directly to the domain name, for example
				// <ConfigPath>/TWSMain.xml. The method returns 0 on success and -1 on any error.
				ds.WriteXml(CContext.ConfigPath + Path.DirectorySeparatorChar + @"TWS" + domain.Name + ".xml");
				return 0;
			}
			catch (Exception exc)
			{
				CLogger.Error(exc);
				return -1;
			}
		}
	}
}
