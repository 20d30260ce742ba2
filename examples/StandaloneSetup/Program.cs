/*
 * Saves a standalone softphone installation from the command line and prints what the store gives
 * back. Main first points CContext at the folder in the first argument and saves one
 * CConfigStandalone through CAdminController. If the save succeeds, it prints every public
 * property of the returned configuration by reflection. It then prints each further argument
 * normalised in both directions through the shared dialing-plan controller.
 */
using System;
using System.Reflection;
using TWS_AdminController;
using TWS_Context;
using TWS_Interfaces;

namespace StandaloneSetup
{
    /// <summary>
    /// Usage: StandaloneSetup.exe CONFIG_FOLDER [NUMBER ...]
    /// Saves a standalone softphone installation in a copy of config/, prints what comes back, then
    /// each number normalised from caller to PBX and from PBX to caller.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Must run before anything else, because both the admin controller and
            // CContext.Controllers.DialingPlan are used through this context.
            CContext.Initialize(args[0]);
            CAdminController admin = new CAdminController();

            CResult<CConfigStandalone> result = admin.SaveConfigStandalone(new CConfigStandalone()
            {
                IsSoftPhone = true,
                InternalLength = 3,
                LocalCountryPrefix = "7",
                ExternalPrefix = "9",
                InternationalPrefix = "810",
                Username = "operator",
                PhoneNumber = "201",
                PhonePassword = "201pass",
                Ip = "127.0.0.1",
                ProxySip = "127.0.0.1",
                PortProxySip = "5060",
                UserSip = "201",
                UserPasswordSip = "sippass",
                ModeDTMF = "RFC2833",
                UseG729 = true,
            });
            // A non-empty ErrorMessage is the only failure signal checked; exit code 1 reports it,
            // and 0 is returned only after all numbers are printed.
            if (!string.IsNullOrEmpty(result.ErrorMessage))
            {
                Console.WriteLine("Error: " + result.ErrorMessage);
                return 1;
            }
            foreach (PropertyInfo property in typeof(CConfigStandalone).GetProperties())
                Console.WriteLine(property.Name + " = " + property.GetValue(result.Result));

            // The domain used for normalisation is the first domain of the first company that the
            // save left in the store.
            string guidDomain = admin.GetDomainsByCompany(admin.GetCompanies()[0].Guid)[0].Guid;
            for (int i = 1; i < args.Length; i++)
                Console.WriteLine(args[i] + ": to PBX " + CContext.Controllers.DialingPlan.NormalizeNumberFromCallerToPbx(guidDomain, args[i])
                    + ", to caller " + CContext.Controllers.DialingPlan.NormalizeNumberFromPbxToCaller(guidDomain, args[i]));
            return 0;
        }
    }
}
