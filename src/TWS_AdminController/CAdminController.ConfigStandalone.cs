/*
 * Writes a single-user standalone installation into the database and reads it back as one
 * CConfigStandalone. SaveConfigStandalone, under a lock, records the server variant. It then
 * reuses or creates the first company and domain, and updates the domain's dialing plan and, for
 * desk phones, its PBX links. Next it saves the user with one device and one phone number, ensures
 * the directories exist, and writes parameters and authorizations. The order matters: the domain
 * needs the company Guid, the device needs a link Guid, and parameters and authorizations need the
 * saved user's Guid. GetConfigStandalone walks the same first company, domain, user and device to
 * rebuild the config, and SaveConfigStandalone returns that rebuilt config.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceProcess;
using TWS_Constants;
using TWS_Context;
using TWS_Database;
using TWS_Interfaces;
using TWS_Logger;

namespace TWS_AdminController
{
    public partial class CAdminController : IAdminController

    {
        #region Private Fields

        /// <summary>
        /// Taken by SaveConfigStandalone around all of its writes, so two saves cannot interleave.
        /// GetConfigStandalone does not take it, so the read-back at the end of a save runs after
        /// the lock is released.
        /// </summary>
        private readonly object _lockObject = new object();

        #endregion //Private Fields

        #region Public Methods
        /// <summary>
        /// Returns the stored configuration as read back by GetConfigStandalone. Any exception,
        /// including the CTwsException checks below and parse errors, is logged and turned into
        /// ErrorMessage instead of propagating. When that happens, the records saved before the
        /// failing step are not rolled back by this method.
        /// </summary>
        public CResult<CConfigStandalone> SaveConfigStandalone(CConfigStandalone config)
        {
            CResult<CConfigStandalone> result = new CResult<CConfigStandalone>();
            try
            {
                lock (_lockObject)
                {
                    // Only a NeoTwsTelephonySelfContained PBX maps to the self-contained variant;
                    // every other PbxType, SkypeForBusiness included, stores NeoTwsTelephony.
                    // GetConfigStandalone later reads this value back to give a softphone its PBX
                    // type.
                    InitDefaultData(config.PbxType == EPbxType.NeoTwsTelephonySelfContained ? ETwsVariant.NeoTwsTelephonySelfContained : ETwsVariant.NeoTwsTelephony);

                    CCompany company = null;
                    CDomain domain = null;
                    CPbxLink pbxLeftLink = null, pbxRightLink = null;
                    CContact user;
                    CDevice device;
                    CDirectory pbxLdap, dbLDAP, dbManager;

                    CCompany[] companies = GetCompanies();
                    // A null array aborts the save, while an empty array means no company exists
                    // yet and leads to creating one.
                    if (companies == null)
                        throw new CTwsException("Erreur company SaveConfigStandalone");

                    if (companies.Length > 0)
                        company = companies[0];

                    if (company == null)
                    {
                        // Creates the default company when none exists. Later steps read
                        // company.Guid from the object SaveCompany returns, not from this local
                        // instance.
                        company = new CCompany();
                        company.Name = "Ixvaza";

                        CResult<CCompany> resultCompany = SaveCompany(company);
                        resultCompany.ThrowIfError();

                        company = resultCompany.Result;
                    }

                    // Only the first domain of the first company is ever used, both here and in
                    // GetConfigStandalone.
                    CDomain[] domains = GetDomainsByCompany(company.Guid);
                    if (domains == null)
                        throw new CTwsException("Erreur domain SaveConfigStandalone");

                    if (domains.Length > 0)
                        domain = domains[0];

                    if (domain == null)
                    {
                        domain = new CDomain();
                        domain.Name = "Ixvaza";
                        domain.CompanyGuid = company.Guid;

                        // A new domain is saved together with the dialing plan values. Those
                        // values are written again through the dialing plan below, so they apply
                        // the same way to existing domains.
                        CResult<CDomain> resultDomain = SaveDomain(domain, config.InternalLength, config.LocalCountryPrefix, config.ExternalPrefix, config.InternationalPrefix);
                        resultDomain.ThrowIfError();

                        domain = resultDomain.Result;
                    }

                    CDialingPlan dialingPlan = CContext.Controllers.DialingPlan.GetByDomain(domain.Guid);
                    // The dialing plan must already exist for the domain, whether the domain is
                    // old or was just created above; otherwise the save stops here.
                    if (dialingPlan == null)
                        throw new CTwsException("Erreur de DialingPlan");

                    dialingPlan.InternalLength = config.InternalLength;
                    dialingPlan.LocalCountryPrefix = config.LocalCountryPrefix;
                    dialingPlan.ExternalPrefix = config.ExternalPrefix;
                    dialingPlan.InternationalPrefix = config.InternationalPrefix;
                    dialingPlan.DomainGuid = domain.Guid;
                    // A null rule set leaves the stored rules unchanged, while any non-null value
                    // replaces them, even an empty one.
                    if (config.DialingPlanRules != null)
                        dialingPlan.DialingPlanRules = config.DialingPlanRules;

                    CResult<CDialingPlan> resultDialingPlan = CContext.Controllers.DialingPlan.Save(dialingPlan);
                    resultDialingPlan.ThrowIfError();
                    dialingPlan = resultDialingPlan.Result;

                    CPbxLink[] pbxLinks;
                    // A softphone skips the PBX links entirely, so pbxLeftLink and pbxRightLink
                    // stay null. The device below then keeps whatever PbxLinkGuid it already had.
                    if (!config.IsSoftPhone)
                    {
                        pbxLinks = GetPbxLinksByDomain(domain.Guid);
                        if (pbxLinks == null)
                            throw new CTwsException("Erreur de PABxLinks");

                        if (config.PbxType == EPbxType.NeoTwsTelephonySelfContained)
                        {
                            // Links are found by their SiteGrappe tag: "1" for the self-contained
                            // right link and "0" for the left link. Saving the same config twice
                            // updates the same two records instead of adding new ones.
                            pbxRightLink = pbxLinks.FirstOrDefault(pbx => pbx.SiteGrappe == "1");
                            if (pbxRightLink == null)
                                pbxRightLink = new CPbxLink();

                            pbxRightLink.Ip = config.PbxIp;
                            pbxRightLink.Port = config.PbxPort;
                            pbxRightLink.PbxType = config.PbxType;
                            // Inside this branch the condition is always true, so the right link
                            // is always CSTA.
                            pbxRightLink.Protocol = config.PbxType == EPbxType.NeoTwsTelephonySelfContained ? EProtocol.CSTA : EProtocol.CTI;
                            pbxRightLink.SiteGrappe = "1";
                            // Capacity and Audit are fixed values that the config cannot change;
                            // the left link gets the same ones.
                            pbxRightLink.Capacity = 250;
                            pbxRightLink.Audit = 5000;
                            pbxRightLink.PbxDomain = config.PbxDomain;
                            pbxRightLink.DomainGuid = domain.Guid;

                            CResult<CPbxLink> resultPbxRightLink = SavePbxLink(pbxRightLink);
                            resultPbxRightLink.ThrowIfError();
                            pbxRightLink = resultPbxRightLink.Result;
                        }

                        // The left link is written for every desk phone. Only this link receives
                        // the PBX username and password, and GetConfigStandalone reads the
                        // credentials back from it.
                        pbxLeftLink = pbxLinks.FirstOrDefault(pbx => pbx.SiteGrappe == "0");
                        if (pbxLeftLink == null)
                            pbxLeftLink = new CPbxLink();
                        pbxLeftLink.Ip = config.PbxIp;

                        // With a self-contained PBX, the configured port goes to the right link
                        // and the left link gets a fixed 3211. For example, PbxPort 5000 gives
                        // right 5000/CSTA and left 3211/CTI. For other PBX types the left link
                        // takes PbxPort directly.
                        if (config.PbxType == EPbxType.NeoTwsTelephonySelfContained)
                            pbxLeftLink.Port = 3211;
                        else
                            pbxLeftLink.Port = config.PbxPort;
                        pbxLeftLink.PbxType = config.PbxType;
                        pbxLeftLink.Protocol = EProtocol.CTI;
                        pbxLeftLink.SiteGrappe = "0";
                        pbxLeftLink.Username = config.PbxUser;
                        pbxLeftLink.Password = config.PbxPassword;
                        pbxLeftLink.Capacity = 250;
                        pbxLeftLink.Audit = 5000;
                        pbxLeftLink.PbxDomain = config.PbxDomain;
                        pbxLeftLink.DomainGuid = domain.Guid;

                        CResult<CPbxLink> resultPbxLeftLink = SavePbxLink(pbxLeftLink);
                        resultPbxLeftLink.ThrowIfError();
                        pbxLeftLink = resultPbxLeftLink.Result;
                    }

                    // Only a null array aborts the save. An empty one means no user exists yet,
                    // and a new contact is created below.
                    CContact[] users = CContext.Controllers.Contacts.GetByDomain(domain.Guid, true);
                    if (users == null)
                        throw new CTwsException("Erreur d'enregistrement du User");

                    // The user's directory reference and phone key both need the domain's AdLdap
                    // directory. If it is absent, the save stops before the user is touched.
                    string directoryGuid = CContext.Database.Queryable<CDirectory>().Where(d => d.DomainGuid == domain.Guid && d.ServerType == EDirectoryServerType.AdLdap).Select(d => d.Guid).FirstOrDefault();
                    if (directoryGuid == null)
                        throw new CTwsException("Error SaveConfigStandalone : directory guid not found");

                    // The first user of the domain is reused and overwritten. Username also
                    // becomes the contact's last name.
                    user = users.Length > 0 ? users[0] : new CContact();
                    user.Lastname = config.Username;
                    user.Type = EContactType.USER;
                    user.DomainGuid = domain.Guid;

                    // Fills in any missing sub-objects so the assignments below do not throw on a
                    // new contact or on one loaded without them.
                    if (user.UserInfos == null) user.UserInfos = new CUserInfos();
                    if (user.DirectoryInfos == null) user.DirectoryInfos = new CDirectoryInfos();
                    if (user.Phones == null) user.Phones = new List<CContactInfo>();
                    if (user.Devices == null) user.Devices = new List<CDevice>();

                    user.DirectoryInfos.DirectoryGuid = directoryGuid;
                    user.UserInfos.Enabled = true;
                    user.UserInfos.Username = config.Username;

                    // The first device is reused. A new device gets a lower-case Guid generated
                    // here and is added to the user's list, so it is saved together with the user.
                    device = null;
                    if (user.Devices.Count > 0)
                        device = user.Devices[0];
                    else
                    {
                        device = new CDevice();
                        device.Guid = Guid.NewGuid().ToString().ToLower();
                        user.Devices.Add(device);
                    }

                    device.Number = config.PhoneNumber;
                    device.Pass = config.PhonePassword;
                    // Cco is always set to 3, regardless of the config.
                    device.Cco = 3;
                    device.PbxDomain = config.PbxDomain;
                    // A softphone uses SIP and a SimpleSoftPhone type, with no link. A
                    // self-contained desk phone uses CSTA and points at the right link. Any other
                    // desk phone uses CTI and points at the left link. GetConfigStandalone treats
                    // Protocole == SIP as the sign of a softphone.
                    if (!config.IsSoftPhone)
                        device.PbxLinkGuid = config.PbxType == EPbxType.NeoTwsTelephonySelfContained ? pbxRightLink.Guid : pbxLeftLink.Guid;
                    if (config.IsSoftPhone)
                        device.Protocole = EProtocol.SIP;
                    else
                        device.Protocole = config.PbxType == EPbxType.NeoTwsTelephonySelfContained ? EProtocol.CSTA : EProtocol.CTI;
                    device.MediaProtocole = EMediaProtocol.RTP;
                    if (config.IsSoftPhone)
                        device.Type = EDeviceType.SimpleSoftPhone;
                    else
                        device.Type = EDeviceType.Phone;
                    device.DomainGuid = domain.Guid;
                    device.Ip = config.Ip;
                    if (config.IsSoftPhone)
                    {
                        // A fresh SipConfiguration replaces any previous one, so SIP settings that
                        // are not set here do not survive a save.
                        device.SipConfiguration = new CSipConfiguration();
                        device.SipConfiguration.DtmfMethod = config.ModeDTMF;
                        device.SipConfiguration.ExpireInterval = 120;
                        device.SipConfiguration.IsMonitoredByServer = false;

                        // TLS also switches media to SRTP; without TLS, the pair is UDP and RTP.
                        // GetConfigStandalone recovers UseTLS from SipTransport alone.
                        if (config.UseTLS)
                        {
                            device.SipConfiguration.MediaTransport = EMediaTransport.SRTP;
                            device.SipConfiguration.SipTransport = ESipTransport.TLS;
                            if (config.PortProxySip == "5061")
                                device.SipConfiguration.ProxyPort = 5061;
                        }
                        else
                        {
                            device.SipConfiguration.MediaTransport = EMediaTransport.RTP;
                            device.SipConfiguration.SipTransport = ESipTransport.UDP;
                        }
                        device.SipConfiguration.Password = config.UserPasswordSip;
                        device.SipConfiguration.Proxy = config.ProxySip;
                        // int.Parse throws on a null or non-numeric PortProxySip. That ends the
                        // save in the catch block after the company, domain, dialing plan and any
                        // PBX links have already been saved.
                        device.SipConfiguration.ProxyPort = int.Parse(config.PortProxySip);
                        device.SipConfiguration.Realm = config.Realm;
                        device.SipConfiguration.Stun = config.ServerSTUN;
                        device.SipConfiguration.Username = config.UserSip;

                        // Video is either exactly one codec or null. GetConfigStandalone reports
                        // UseVideo as true for any non-empty array.
                        if (config.UseVideo)
                            device.SipConfiguration.VideoCodec = new EVideoCodec[] { EVideoCodec.MP4V_ES };
                        else
                            device.SipConfiguration.VideoCodec = null;

                        // G729 goes first when enabled. UseG729 true gives [G729, PCMU, PCMA];
                        // false gives [PCMU, PCMA].
                        List<ECodec> aCodecs = new List<ECodec>();
                        aCodecs.Add(ECodec.PCMU);
                        aCodecs.Add(ECodec.PCMA);
                        if (config.UseG729)
                            aCodecs.Insert(0, ECodec.G729);

                        device.SipConfiguration.AudioCodec = aCodecs.ToArray();
                    }

                    // All existing phone entries are dropped and replaced by a single "Local"
                    // number. Its key combines a fixed prefix with the AdLdap directory Guid.
                    user.Phones.Clear();
                    user.Phones.Add(new CContactInfo()
                    {
                        Key = "PHN" + directoryGuid,
                        Label = "Local",
                        Type = EContactInfoType.TEL,
                        Value = config.PhoneNumber
                    });

                    // The returned contact replaces the local one, because every parameter and
                    // authorization below is keyed by user.Guid.
                    CResult<CContact> resultUser = CContext.Controllers.Contacts.Save(user, true);
                    resultUser.ThrowIfError();
                    user = resultUser.Result;

                    // Directories are read once, here. The lookups below search this array, so a
                    // directory saved in this pass is not in it.
                    CDirectory[] directories = GetDirectoriesByDomain(domain.Guid);
                    pbxLdap = null;
                    dbLDAP = null;
                    dbManager = null;

                    if (directories == null)
                        throw new CTwsException("SaveConfigStandalone : No directories");

                    // The two PBX directories exist only for the self-contained PBX. For other
                    // types, pbxLdap and dbLDAP stay null and get no authorization.
                    if (config.PbxType == EPbxType.NeoTwsTelephonySelfContained)
                    {
                        // The PbxLdap directory is matched on ServerType alone, while the DbLdap
                        // one below must also have Type PBX. Both are built from the template for
                        // their server type when missing.
                        pbxLdap = directories.Where(dir => dir.ServerType == EDirectoryServerType.PbxLdap).FirstOrDefault();
                        if (pbxLdap == null)
                            pbxLdap = CTools.CopyObject<CDirectory, CDirectory>(CContext.Controllers.Contacts.GetDiretoryTemplate(EDirectoryServerType.PbxLdap));

                        pbxLdap.Type = EDirectoryType.PBX;
                        pbxLdap.Host = config.PbxIp;
                        pbxLdap.DomainGuid = domain.Guid;
                        // The Picture field mapping is cleared on every save, for existing and
                        // templated directories alike.
                        pbxLdap.Fields.Picture = string.Empty;
                        pbxLdap.Password = config.PbxDirectoryPassword;

                        CResult<CDirectory> resultPbxLdap = SaveDirectory(pbxLdap);
                        resultPbxLdap.ThrowIfError();
                        pbxLdap = resultPbxLdap.Result;

                        dbLDAP = directories.Where(dir => dir.Type == EDirectoryType.PBX && dir.ServerType == EDirectoryServerType.DbLdap).FirstOrDefault();
                        if (dbLDAP == null)
                            dbLDAP = CTools.CopyObject<CDirectory, CDirectory>(CContext.Controllers.Contacts.GetDiretoryTemplate(EDirectoryServerType.DbLdap));

                        dbLDAP.Type = EDirectoryType.PBX;
                        dbLDAP.Host = config.PbxIp;
                        dbLDAP.DomainGuid = domain.Guid;
                        dbLDAP.Password = config.PbxDirectoryPassword;

                        CResult<CDirectory> resultDbLDAP = SaveDirectory(dbLDAP);
                        resultDbLDAP.ThrowIfError();
                        dbLDAP = resultDbLDAP.Result;
                    }

                    // The NeoTwsUser directory is ensured for every PBX type and for softphones.
                    // If none exists, it is created from its template.
                    dbManager = directories.Where(dir => dir.Type == EDirectoryType.INTERDOMAIN && dir.ServerType == EDirectoryServerType.NeoTwsUser).FirstOrDefault();
                    if (dbManager == null)
                        dbManager = CTools.CopyObject<CDirectory, CDirectory>(CContext.Controllers.Contacts.GetDiretoryTemplate(EDirectoryServerType.NeoTwsUser));
                    dbManager.Type = EDirectoryType.INTERDOMAIN;
                    dbManager.DomainGuid = domain.Guid;

                    CResult<CDirectory> resultDbManager = SaveDirectory(dbManager);
                    resultDbManager.ThrowIfError();
                    dbManager = resultDbManager.Result;

                    // Event viewer is matched by the Type and ServerType it is saved with below.
                    CDirectory eventViewer = directories.Where(dir => dir.Type == EDirectoryType.INTERDOMAIN && dir.ServerType == EDirectoryServerType.XDds).FirstOrDefault();
                    if (eventViewer == null)
                        eventViewer = new CDirectory();
                    // Unlike the other directories, the event viewer is built from an empty
                    // CDirectory, not a template. Only its name, server type, type and domain are
                    // set.
                    eventViewer.Name = "Event viewer";
                    eventViewer.ServerType = EDirectoryServerType.XDds;
                    eventViewer.Type = EDirectoryType.INTERDOMAIN;
                    eventViewer.DomainGuid = domain.Guid;

                    CResult<CDirectory> resultEventViewer = SaveDirectory(eventViewer);
                    resultEventViewer.ThrowIfError();
                    eventViewer = resultEventViewer.Result;

                    // Save UserInfo
                    CContext.Controllers.Parameters.SetValueForInstall<bool>("ActivateTracePdu", config.IsActivateTracePdu);
                    // Both install-level trace flags take the same IsActivateTracePdu value;
                    // GetConfigStandalone reads back only ActivateTracePdu.
                    CContext.Controllers.Parameters.SetValueForInstall<bool>("ActivateTrace", config.IsActivateTracePdu);
                    // Per-user values are stored under the saved user's Guid. IsFirstOpening and
                    // LastDocumentUsedOpened are reset on every save and are not read back by
                    // GetConfigStandalone.
                    CContext.Controllers.Parameters.SetValueForUser("CommandRef", user.Guid, config.CommandRef);
                    CContext.Controllers.Parameters.SetValueForUser("DayLeft", user.Guid, config.DayLeft);
                    CContext.Controllers.Parameters.SetValueForUser("IsAutoSyncOutlook", user.Guid, config.IsAutoSyncOutlook);
                    CContext.Controllers.Parameters.SetValueForUser("IsManualSyncOutlook", user.Guid, config.IsManualSyncOutlook);
                    CContext.Controllers.Parameters.SetValueForUser("LicenseId", user.Guid, config.LicenseId);
                    CContext.Controllers.Parameters.SetValueForUser("SerialNumber", user.Guid, config.SerialNumber);
                    CContext.Controllers.Parameters.SetValueForUser("UtilisationType", user.Guid, config.UtilisationType);
                    CContext.Controllers.Parameters.SetValueForUser("IsAutoConnect", user.Guid, config.IsAutoConnect);
                    CContext.Controllers.Parameters.SetValueForUser("IsFirstOpening", user.Guid, false);
                    CContext.Controllers.Parameters.SetValueForUser("LastDocumentUsedOpened", user.Guid, "");
                    // This override must come after the IsManualSyncOutlook write above. For
                    // SkypeForBusiness, false replaces whatever the config asked for.
                    if (config.PbxType == EPbxType.SkypeForBusiness)
                        CContext.Controllers.Parameters.SetValueForUser("IsManualSyncOutlook", user.Guid, false);

                    // Set Authorization SIMPLE
                    List<CAuthorization> authorizations = new List<CAuthorization>();

                    // Callog
                    CAuthorization callogAuth = new CAuthorization();
                    // The call log entry grants an application and is the only one added
                    // unconditionally. It sets no GuidWhatDomainGuid.
                    callogAuth.GuidWhat = CTwsApplicationsGuids.CAL;
                    callogAuth.GuidWhatType = EGuidType.APPLICATION;
                    callogAuth.GuidWho = user.Guid;
                    callogAuth.GuidWhoType = EGuidType.USER;
                    callogAuth.GuidWhoDomainGuid = domain.Guid;
                    authorizations.Add(callogAuth);

                    //  LDAP PBX
                    if (pbxLdap != null)
                    {
                        // Each DB entry grants the saved user one directory. GuidWhat is the
                        // directory Guid and both domain Guids are the current domain; the blocks
                        // below repeat this pattern.
                        CAuthorization pbxLdapAuth = new CAuthorization();
                        pbxLdapAuth.GuidWhat = pbxLdap.Guid;
                        pbxLdapAuth.GuidWhatType = EGuidType.DB;
                        pbxLdapAuth.GuidWhatDomainGuid = domain.Guid;
                        pbxLdapAuth.GuidWho = user.Guid;
                        pbxLdapAuth.GuidWhoType = EGuidType.USER;
                        pbxLdapAuth.GuidWhoDomainGuid = domain.Guid;
                        authorizations.Add(pbxLdapAuth);
                    }

                    if (dbLDAP != null)
                    {
                        CAuthorization dbLdapAuth = new CAuthorization();
                        dbLdapAuth.GuidWhat = dbLDAP.Guid;
                        dbLdapAuth.GuidWhatType = EGuidType.DB;
                        dbLdapAuth.GuidWhatDomainGuid = domain.Guid;
                        dbLdapAuth.GuidWho = user.Guid;
                        dbLdapAuth.GuidWhoType = EGuidType.USER;
                        dbLdapAuth.GuidWhoDomainGuid = domain.Guid;
                        authorizations.Add(dbLdapAuth);
                    }

                    if (dbManager != null)
                    {
                        CAuthorization dbManagerAuth = new CAuthorization();
                        dbManagerAuth.GuidWhat = dbManager.Guid;
                        dbManagerAuth.GuidWhatType = EGuidType.DB;
                        dbManagerAuth.GuidWhatDomainGuid = domain.Guid;
                        dbManagerAuth.GuidWho = user.Guid;
                        dbManagerAuth.GuidWhoType = EGuidType.USER;
                        dbManagerAuth.GuidWhoDomainGuid = domain.Guid;
                        authorizations.Add(dbManagerAuth);
                    }

                    // Event viewer
                    if (eventViewer != null)
                    {
                        CAuthorization eventViewerAuth = new CAuthorization();
                        eventViewerAuth.GuidWhat = eventViewer.Guid;
                        eventViewerAuth.GuidWhatType = EGuidType.DB;
                        eventViewerAuth.GuidWhatDomainGuid = domain.Guid;
                        eventViewerAuth.GuidWho = user.Guid;
                        eventViewerAuth.GuidWhoType = EGuidType.USER;
                        eventViewerAuth.GuidWhoDomainGuid = domain.Guid;
                        authorizations.Add(eventViewerAuth);
                    }

                    // Unlike the lookups above, these two queries do not filter by DomainGuid, so
                    // the first matching Ldap directory in the whole table is used. The domain
                    // recorded in the authorization is still the current one.
                    string pbxLdapDbGuid = CContext.Database.Queryable<CDirectory>().Where(d => d.ServerType == EDirectoryServerType.Ldap && d.Type == EDirectoryType.INTERDOMAIN).Select(d => d.Guid).FirstOrDefault();
                    string adLdapDbGuid = CContext.Database.Queryable<CDirectory>().Where(d => d.ServerType == EDirectoryServerType.Ldap && d.Type == EDirectoryType.PBX).Select(d => d.Guid).FirstOrDefault();

                    if (pbxLdapDbGuid != null)
                    {
                        CAuthorization pbxLdapDbAuth = new CAuthorization();
                        pbxLdapDbAuth.GuidWhat = pbxLdapDbGuid;
                        pbxLdapDbAuth.GuidWhatType = EGuidType.DB;
                        pbxLdapDbAuth.GuidWhatDomainGuid = domain.Guid;
                        pbxLdapDbAuth.GuidWho = user.Guid;
                        pbxLdapDbAuth.GuidWhoType = EGuidType.USER;
                        pbxLdapDbAuth.GuidWhoDomainGuid = domain.Guid;
                        authorizations.Add(pbxLdapDbAuth);
                    }

                    if (adLdapDbGuid != null)
                    {
                        CAuthorization adLdapDbAuth = new CAuthorization();
                        adLdapDbAuth.GuidWhat = adLdapDbGuid;
                        adLdapDbAuth.GuidWhatType = EGuidType.DB;
                        adLdapDbAuth.GuidWhatDomainGuid = domain.Guid;
                        adLdapDbAuth.GuidWho = user.Guid;
                        adLdapDbAuth.GuidWhoType = EGuidType.USER;
                        adLdapDbAuth.GuidWhoDomainGuid = domain.Guid;
                        authorizations.Add(adLdapDbAuth);
                    }

                    // Every authorization built above is submitted in one call, after the user and
                    // all directories have been saved.
                    CContext.Controllers.Authorizations.AddAuthorizations(authorizations.ToArray(), true);
                }

                // Runs after the lock is released. If the read-back fails, GetConfigStandalone
                // logs the error and returns null, so Result is null while ErrorMessage stays
                // unset.
                result.Result = GetConfigStandalone();
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
                // Result keeps its default here; callers tell failure apart by ErrorMessage.
                result.ErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// The installation that SaveConfigStandalone stored, read back: the first company, its first
        /// domain and that domain's first user and device. Null when nothing is configured yet, or
        /// when a read fails (logged).
        /// </summary>
        public CConfigStandalone GetConfigStandalone()
        {
            // A null array from any lookup makes FirstOrDefault throw, which lands in the catch
            // block and returns null, just like an unconfigured install.
            try
            {
                CCompany company = GetCompanies().FirstOrDefault();
                CDomain domain = company == null ? null : GetDomainsByCompany(company.Guid).FirstOrDefault();
                CContact user = domain == null ? null : CContext.Controllers.Contacts.GetByDomain(domain.Guid, true).FirstOrDefault();
                // An install without a user, or a user without a device, counts as not configured.
                if (user == null || user.Devices == null || user.Devices.Count == 0)
                    return null;

                CDevice device = user.Devices[0];
                // A missing dialing plan throws when its fields are read below, so the whole read
                // returns null.
                CDialingPlan dialingPlan = CContext.Controllers.DialingPlan.GetByDomain(domain.Guid);
                CPbxLink[] pbxLinks = GetPbxLinksByDomain(domain.Guid);
                CDirectory pbxLdap = GetDirectoriesByDomain(domain.Guid).FirstOrDefault(dir => dir.ServerType == EDirectoryServerType.PbxLdap);

                CConfigStandalone config = new CConfigStandalone();
                config.InternalLength = dialingPlan.InternalLength;
                config.LocalCountryPrefix = dialingPlan.LocalCountryPrefix;
                config.ExternalPrefix = dialingPlan.ExternalPrefix;
                config.InternationalPrefix = dialingPlan.InternationalPrefix;
                config.DialingPlanRules = dialingPlan.DialingPlanRules;

                // The config is treated as a softphone exactly when the saved device uses SIP,
                // mirroring how SaveConfigStandalone sets Protocole.
                config.IsSoftPhone = device.Protocole == EProtocol.SIP;
                config.Username = user.UserInfos.Username;
                config.PhoneNumber = device.Number;
                config.PhonePassword = device.Pass;
                config.Ip = device.Ip;
                config.PbxDomain = device.PbxDomain;
                if (pbxLdap != null)
                    config.PbxDirectoryPassword = pbxLdap.Password;

                // A desk phone's device link is "1" on the self-contained PBX and "0" otherwise;
                // only "0" holds the credentials. A softphone has no link, so its PBX type is the
                // stored variant.
                CPbxLink deviceLink = config.IsSoftPhone ? null : pbxLinks.FirstOrDefault(pbx => pbx.Guid == device.PbxLinkGuid);
                // The left link is looked up separately because it carries the credentials, even
                // when the device itself points at the right link.
                CPbxLink pbxLeftLink = pbxLinks.FirstOrDefault(pbx => pbx.SiteGrappe == "0");
                if (deviceLink != null)
                {
                    // PbxIp and PbxPort come from the device's link. On a self-contained PBX that
                    // is the right link, which holds the configured port, not the fixed 3211 of
                    // the left link.
                    config.PbxType = deviceLink.PbxType;
                    config.PbxIp = deviceLink.Ip;
                    config.PbxPort = deviceLink.Port;
                }
                else
                    config.PbxType = (EPbxType)Enum.Parse(typeof(EPbxType), CContext.Controllers.Parameters.GetValue("TwsVariant", ETwsVariant.NeoTwsTelephony).ToString());
                // Credentials are read only for desk phones, and only if a "0" link exists.
                if (!config.IsSoftPhone && pbxLeftLink != null)
                {
                    config.PbxUser = pbxLeftLink.Username;
                    config.PbxPassword = pbxLeftLink.Password;
                }

                // SIP fields are reported only for a softphone whose device still has a
                // SipConfiguration; otherwise they keep the CConfigStandalone defaults.
                if (config.IsSoftPhone && device.SipConfiguration != null)
                {
                    CSipConfiguration sip = device.SipConfiguration;
                    config.ModeDTMF = sip.DtmfMethod;
                    config.UseTLS = sip.SipTransport == ESipTransport.TLS;
                    config.ProxySip = sip.Proxy;
                    // The port comes back as a string because the config holds it as text, and
                    // SaveConfigStandalone parses it again.
                    config.PortProxySip = sip.ProxyPort.ToString();
                    config.Realm = sip.Realm;
                    config.ServerSTUN = sip.Stun;
                    config.UserSip = sip.Username;
                    config.UserPasswordSip = sip.Password;
                    // UseG729 depends only on whether G729 is present, not on its position in the
                    // codec list.
                    config.UseG729 = sip.AudioCodec != null && sip.AudioCodec.Contains(ECodec.G729);
                    config.UseVideo = sip.VideoCodec != null && sip.VideoCodec.Length > 0;
                }

                // The install-level trace flag is read without a user Guid. The per-user values
                // below fall back to these defaults (null, 0 or false) when unset.
                config.IsActivateTracePdu = CContext.Controllers.Parameters.GetValue("ActivateTracePdu", false);
                config.CommandRef = CContext.Controllers.Parameters.GetValue<string>("CommandRef", null, user.Guid);
                config.DayLeft = CContext.Controllers.Parameters.GetValue("DayLeft", 0, user.Guid);
                config.IsAutoSyncOutlook = CContext.Controllers.Parameters.GetValue("IsAutoSyncOutlook", false, user.Guid);
                config.IsManualSyncOutlook = CContext.Controllers.Parameters.GetValue("IsManualSyncOutlook", false, user.Guid);
                config.LicenseId = CContext.Controllers.Parameters.GetValue<string>("LicenseId", null, user.Guid);
                config.SerialNumber = CContext.Controllers.Parameters.GetValue<string>("SerialNumber", null, user.Guid);
                config.UtilisationType = CContext.Controllers.Parameters.GetValue<string>("UtilisationType", null, user.Guid);
                config.IsAutoConnect = CContext.Controllers.Parameters.GetValue("IsAutoConnect", false, user.Guid);
                return config;
            }
            catch (Exception ex)
            {
                // Every failure, including a missing dialing plan or an unknown variant name, is
                // logged here and reported as null, the same value as "not configured".
                CLogger.Error(ex);
                return null;
            }
        }

        #endregion //Public Methods

        #region Private Methods

        /// <summary>
        /// Stores the variant the server runs as the install parameter "TwsVariant".
        /// </summary>
        private void InitDefaultData(ETwsVariant variant)
        {
            // Called on every save, so the last saved PBX type always decides the stored variant.
            CContext.Controllers.Parameters.SetValueForInstall("TwsVariant", variant);
        }

        #endregion //Private Methods
    }
}
