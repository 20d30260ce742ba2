/*
 * Data shapes for a domain contact stored as one whole object. CContact carries its user login,
 * directory link, phone entries and devices inline, not as separate stored rows, and each CDevice
 * carries its own optional SIP settings. Only CContact derives from CStoredObject, so a device is
 * always reached through its contact.
 */
using System.Collections.Generic;
using TWS_Constants;

namespace TWS_Interfaces
{
    /// <summary>
    /// A contact of a domain; its devices and phone entries are stored inside it.
    /// </summary>
    public class CContact : CStoredObject
    {
        public string DomainGuid { get; set; }
        public EContactType Type { get; set; }
        public string Lastname { get; set; }
        public CUserInfos UserInfos { get; set; }
        public CDirectoryInfos DirectoryInfos { get; set; }
        public List<CContactInfo> Phones { get; set; }
        public List<CDevice> Devices { get; set; }
    }

    public class CUserInfos
    {
        public bool Enabled { get; set; }
        public string Username { get; set; }
    }

    public class CDirectoryInfos
    {
        public string DirectoryGuid { get; set; }
    }

    public class CContactInfo
    {
        public string Key { get; set; }
        public string Label { get; set; }
        public EContactInfoType Type { get; set; }
        public string Value { get; set; }
    }

    public class CDevice
    {
        public string Guid { get; set; }
        public string DomainGuid { get; set; }
        /// <summary>
        /// Used as the user's default caller number: the tests resolve "DeviceDefCallerId" to this
        /// value.
        /// </summary>
        public string Number { get; set; }
        public string Pass { get; set; }
        public int Cco { get; set; }
        public string PbxDomain { get; set; }
        /// <summary>
        /// Binds the device to one CPbxLink; for a self-contained PBX the tests find it pointing at
        /// the CSTA link.
        /// </summary>
        public string PbxLinkGuid { get; set; }
        /// <summary>
        /// Matches the protocol of the link the device uses: CTI for a plain PBX and CSTA for a
        /// self-contained one.
        /// </summary>
        public EProtocol Protocole { get; set; }
        public EMediaProtocol MediaProtocole { get; set; }
        public EDeviceType Type { get; set; }
        public string Ip { get; set; }
        public CSipConfiguration SipConfiguration { get; set; }
    }

    public class CSipConfiguration
    {
        public string DtmfMethod { get; set; }
        public int ExpireInterval { get; set; }
        public bool IsMonitoredByServer { get; set; }
        public EMediaTransport MediaTransport { get; set; }
        public ESipTransport SipTransport { get; set; }
        public string Proxy { get; set; }
        /// <summary>
        /// An int, although CConfigStandalone.PortProxySip is a string; the string "5061" arrives
        /// here as 5061.
        /// </summary>
        public int ProxyPort { get; set; }
        public string Realm { get; set; }
        public string Stun { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public EVideoCodec[] VideoCodec { get; set; }
        /// <summary>
        /// Listed in preference order; with UseG729 the tests expect G729, then PCMU, then PCMA.
        /// </summary>
        public ECodec[] AudioCodec { get; set; }
    }
}
