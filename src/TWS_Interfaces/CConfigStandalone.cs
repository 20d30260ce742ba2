/*
 * Flat data object holding every setting of a single-site installation, grouped into dialing plan,
 * PBX, user and device, SIP and parameter regions; it has no behaviour of its own.
 */
using System.Collections.Generic;
using TWS_Constants;

namespace TWS_Interfaces
{
    /// <summary>
    /// A whole single-site installation in one object, as CAdminController saves and reads it.
    /// </summary>
    public class CConfigStandalone
    {
        #region Dialing plan
        public int InternalLength { get; set; }
        public string LocalCountryPrefix { get; set; }
        public string ExternalPrefix { get; set; }
        public string InternationalPrefix { get; set; }
        /// <summary>
        /// Filled when the configuration is read back; after a default save the tests find four
        /// rules here.
        /// </summary>
        public List<CDialingPlanRule> DialingPlanRules { get; set; }
        #endregion

        #region PBX
        /// <summary>
        /// Chooses the link layout in the tests: NeoTwsTelephony saves one CTI link, while
        /// NeoTwsTelephonySelfContained saves a CTI and a CSTA link plus directories that take
        /// PbxDirectoryPassword.
        /// </summary>
        public EPbxType PbxType { get; set; }
        public string PbxIp { get; set; }
        public int PbxPort { get; set; }
        public string PbxUser { get; set; }
        public string PbxPassword { get; set; }
        public string PbxDomain { get; set; }
        public string PbxDirectoryPassword { get; set; }
        #endregion

        #region User and device
        public string Username { get; set; }
        public string PhoneNumber { get; set; }
        public string PhonePassword { get; set; }
        public string Ip { get; set; }
        /// <summary>
        /// When true, the tests find no PBX link saved, and the user's device gets a SIP
        /// configuration built from the SIP region.
        /// </summary>
        public bool IsSoftPhone { get; set; }
        #endregion

        #region SIP
        public string ModeDTMF { get; set; }
        public bool UseTLS { get; set; }
        public string ProxySip { get; set; }
        /// <summary>
        /// Kept as a string but stored on the device as an int port; a non-numeric value makes the
        /// save return an error and a null result.
        /// </summary>
        public string PortProxySip { get; set; }
        public string Realm { get; set; }
        public string ServerSTUN { get; set; }
        public string UserSip { get; set; }
        public string UserPasswordSip { get; set; }
        public bool UseG729 { get; set; }
        public bool UseVideo { get; set; }
        #endregion

        #region Parameters
        public bool IsActivateTracePdu { get; set; }
        public string CommandRef { get; set; }
        public int DayLeft { get; set; }
        public bool IsAutoSyncOutlook { get; set; }
        public bool IsManualSyncOutlook { get; set; }
        public string LicenseId { get; set; }
        public string SerialNumber { get; set; }
        public string UtilisationType { get; set; }
        public bool IsAutoConnect { get; set; }
        #endregion
    }
}
