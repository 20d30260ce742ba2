/*
 * Tests the standalone installation save of CAdminController end to end. Two builders make a
 * desk-phone and a softphone configuration. Each fact saves one through SaveConfigStandalone, then
 * checks both the configuration read back and the rows left in CContext.Database. The facts cover
 * a plain PBX with one CTI link, a self-contained PBX with two links and its directories, a
 * softphone with SIP settings and no link, and repeated saves that must update rows in place.
 */
using System;
using System.Linq;
using TWS_AdminController;
using TWS_Constants;
using TWS_Context;
using TWS_Interfaces;
using Xunit;

namespace TWS.Tests
{
    public class AdminTests
    {
        private static CConfigStandalone DeskPhone(EPbxType pbxType)
        {
            // Fills every PBX, user and parameter field; the SIP region and IsSoftPhone keep their
            // defaults.
            return new CConfigStandalone()
            {
                PbxType = pbxType, InternalLength = 3, LocalCountryPrefix = "7", ExternalPrefix = "9", InternationalPrefix = "810",
                PbxIp = "127.0.0.2", PbxPort = 3000, PbxUser = "cti", PbxPassword = "ctipass", PbxDomain = "pbx.local",
                Username = "anna", PhoneNumber = "201", PhonePassword = "201pass", Ip = "127.0.0.3", PbxDirectoryPassword = "ldappass",
                IsActivateTracePdu = true, CommandRef = "CMD-1", DayLeft = 30, IsAutoSyncOutlook = true, IsManualSyncOutlook = true,
                LicenseId = "L-1", SerialNumber = "SN-1", UtilisationType = "Office", IsAutoConnect = true,
            };
        }

        private static CConfigStandalone SoftPhone()
        {
            // Builds on the desk phone, so PBX fields are set as well; the softphone fact checks
            // that no link is saved despite them.
            CConfigStandalone config = DeskPhone(EPbxType.NeoTwsTelephony);
            config.IsSoftPhone = true;
            config.UseTLS = true;
            config.PortProxySip = "5061";
            config.ProxySip = "127.0.0.4";
            config.UserSip = "201";
            config.UserPasswordSip = "sippass";
            config.Realm = "sip.local";
            config.ServerSTUN = "127.0.0.5";
            config.ModeDTMF = "RFC2833";
            config.UseG729 = true;
            config.UseVideo = true;
            return config;
        }

        [Fact]
        public void StandaloneDeskPhoneIsSavedAndReadBack()
        {
            TestContext.Start();

            CResult<CConfigStandalone> result = new CAdminController().SaveConfigStandalone(DeskPhone(EPbxType.NeoTwsTelephony));

            Assert.Null(result.ErrorMessage);
            CConfigStandalone read = result.Result;
            // IsSoftPhone reads back false because the desk-phone builder never sets it.
            Assert.Equal(new object[] { 3, "7", "9", "810", EPbxType.NeoTwsTelephony, "127.0.0.2", 3000, "cti", "ctipass", "pbx.local", "anna", "201", "201pass", "127.0.0.3", false },
                new object[] { read.InternalLength, read.LocalCountryPrefix, read.ExternalPrefix, read.InternationalPrefix, read.PbxType, read.PbxIp, read.PbxPort,
                    read.PbxUser, read.PbxPassword, read.PbxDomain, read.Username, read.PhoneNumber, read.PhonePassword, read.Ip, read.IsSoftPhone });
            Assert.Equal(new object[] { true, "CMD-1", 30, true, true, "L-1", "SN-1", "Office", true },
                new object[] { read.IsActivateTracePdu, read.CommandRef, read.DayLeft, read.IsAutoSyncOutlook, read.IsManualSyncOutlook,
                    read.LicenseId, read.SerialNumber, read.UtilisationType, read.IsAutoConnect });
            // The default dialing plan created by the save holds four rules.
            Assert.Equal(4, read.DialingPlanRules.Count);
            CPbxLink link = CContext.Database.Queryable<CPbxLink>().Single();
            // The single link is site "0" over CTI, and the user's only device uses the same
            // protocol.
            Assert.Equal(new object[] { "0", EProtocol.CTI }, new object[] { link.SiteGrappe, link.Protocol });
            Assert.Equal(EProtocol.CTI, CContext.Database.Queryable<CContact>().Single().Devices.Single().Protocole);
        }

        [Fact]
        public void SelfContainedPbxGetsTwoLinksAndItsDirectories()
        {
            TestContext.Start();

            CConfigStandalone read = new CAdminController().SaveConfigStandalone(DeskPhone(EPbxType.NeoTwsTelephonySelfContained)).Result;

            // Sorting by SiteGrappe puts the CTI link "0" before the CSTA link "1".
            CPbxLink[] links = CContext.Database.Queryable<CPbxLink>().OrderBy(l => l.SiteGrappe).ToArray();
            // The configured port 3000 goes to the CSTA link and the PBX user to the CTI link,
            // which gets port 3211 instead.
            Assert.Equal(new object[] { "0", 3211, EProtocol.CTI, "cti", "1", 3000, EProtocol.CSTA, null },
                new object[] { links[0].SiteGrappe, links[0].Port, links[0].Protocol, links[0].Username, links[1].SiteGrappe, links[1].Port, links[1].Protocol, links[1].Username });
            CDevice device = CContext.Database.Queryable<CContact>().Single().Devices.Single();
            // The device is bound to the CSTA link, not to the CTI one.
            Assert.Equal(new object[] { EProtocol.CSTA, links[1].Guid }, new object[] { device.Protocole, device.PbxLinkGuid });
            // Both the PBX LDAP and the database LDAP directory take PbxDirectoryPassword.
            Assert.Equal(new[] { "ldappass", "ldappass" }, CContext.Database.Queryable<CDirectory>()
                .Where(d => d.ServerType == EDirectoryServerType.PbxLdap || d.ServerType == EDirectoryServerType.DbLdap).Select(d => d.Password));
            // Reading back gives the configured port 3000 and user "cti", not the 3211 stored on
            // the CTI link.
            Assert.Equal(new object[] { EPbxType.NeoTwsTelephonySelfContained, 3000, "cti", "ldappass" },
                new object[] { read.PbxType, read.PbxPort, read.PbxUser, read.PbxDirectoryPassword });
        }

        [Fact]
        public void SoftPhoneGetsItsSipSettingsAndNoLink()
        {
            TestContext.Start();

            CConfigStandalone read = new CAdminController().SaveConfigStandalone(SoftPhone()).Result;

            // A softphone saves no PBX link even though the builder filled the PBX fields.
            Assert.Empty(CContext.Database.Queryable<CPbxLink>());
            CSipConfiguration sip = CContext.Database.Queryable<CContact>().Single().Devices.Single().SipConfiguration;
            // UseTLS selects TLS for signalling and SRTP for media, and the string port "5061"
            // becomes the int 5061.
            Assert.Equal(new object[] { ESipTransport.TLS, EMediaTransport.SRTP, 5061 }, new object[] { sip.SipTransport, sip.MediaTransport, sip.ProxyPort });
            Assert.Equal(new[] { ECodec.G729, ECodec.PCMU, ECodec.PCMA }, sip.AudioCodec);
            // UseVideo yields exactly one video codec.
            Assert.Equal(new[] { EVideoCodec.MP4V_ES }, sip.VideoCodec);
            Assert.Equal(new object[] { true, true, "5061", "127.0.0.4", "201", "sippass", "sip.local", "127.0.0.5", "RFC2833", true, true },
                new object[] { read.IsSoftPhone, read.UseTLS, read.PortProxySip, read.ProxySip, read.UserSip, read.UserPasswordSip, read.Realm,
                    read.ServerSTUN, read.ModeDTMF, read.UseG729, read.UseVideo });
        }

        [Fact]
        public void SecondSaveUpdatesTheSameRowsAndABadPortIsAnError()
        {
            TestContext.Start();
            CAdminController admin = new CAdminController();
            // Null before the first save.
            Assert.Null(admin.GetConfigStandalone());
            // Counts directories and grants, which a repeated save of the same PBX type must not
            // grow.
            Func<int[]> directoriesAndGrants = () => new[] { CContext.Database.Queryable<CDirectory>().Count(), CContext.Database.Queryable<CAuthorization>().Count() };
            admin.SaveConfigStandalone(DeskPhone(EPbxType.NeoTwsTelephony));
            int[] stored = directoriesAndGrants();
            CConfigStandalone config = DeskPhone(EPbxType.NeoTwsTelephony);
            config.PhoneNumber = "202";
            config.PbxPort = 3001;
            // Changes a phone field, a PBX field and a dialing-plan field, so the update reaches
            // the contact, the link and the plan.
            config.InternalLength = 4;

            CConfigStandalone read = admin.SaveConfigStandalone(config).Result;

            Assert.Equal(new object[] { "202", 3001, 4 }, new object[] { read.PhoneNumber, read.PbxPort, read.InternalLength });
            // Still one row of each kind after the second save, so the update happened in place.
            Assert.Equal(new[] { 1, 1, 1, 1, 1 }, new[] { CContext.Database.Queryable<CCompany>().Count(), CContext.Database.Queryable<CDomain>().Count(),
                CContext.Database.Queryable<CContact>().Count(), CContext.Database.Queryable<CPbxLink>().Count(), CContext.Database.Queryable<CDialingPlan>().Count() });
            CContact user = CContext.Database.Queryable<CContact>().Single();
            // The contact's device and phone lists were replaced, not extended.
            Assert.Equal(new[] { 1, 1 }, new[] { user.Devices.Count, user.Phones.Count });
            Assert.Equal(1, CContext.Database.Queryable<CAuthorization>().Count(a => a.GuidWhat == CTwsApplicationsGuids.CAL));
            Assert.Equal(stored, directoriesAndGrants());
            // Switching to self-contained can add directories, so the baseline is taken only after
            // this first self-contained save.
            admin.SaveConfigStandalone(DeskPhone(EPbxType.NeoTwsTelephonySelfContained));
            stored = directoriesAndGrants();
            admin.SaveConfigStandalone(DeskPhone(EPbxType.NeoTwsTelephonySelfContained));
            Assert.Equal(stored, directoriesAndGrants());

            CConfigStandalone bad = SoftPhone();
            // A non-numeric SIP port makes the whole save fail.
            bad.PortProxySip = "sip";
            CResult<CConfigStandalone> result = admin.SaveConfigStandalone(bad);
            Assert.NotEmpty(result.ErrorMessage);
            // No configuration is returned when the save fails.
            Assert.Null(result.Result);
        }
    }
}
