/*
 * Defines the stored row types. Each derives from CStoredObject and carries a string Guid, and
 * most also carry a DomainGuid that the admin lists filter on. They are plain data: rules such as
 * a required domain or a single bound group per intercom group are enforced by the controllers
 * that save them.
 */
using System;
using System.Collections.Generic;
using TWS_Constants;

namespace TWS_Interfaces
{
    /// <summary>
    /// What CContext.Database stores: every stored object is found again by its Guid.
    /// </summary>
    public class CStoredObject
    {
        /// <summary>
        /// Filled by the save when it is empty; the tests read it from the object they passed in
        /// right after saving.
        /// </summary>
        public string Guid { get; set; }
    }

    public class CCompany : CStoredObject
    {
        public string Name { get; set; }
    }

    public class CDomain : CStoredObject
    {
        public string Name { get; set; }
        public string CompanyGuid { get; set; }
    }

    public class CPbxLink : CStoredObject
    {
        public string DomainGuid { get; set; }
        /// <summary>
        /// The tests find "0" on the CTI link and "1" on the CSTA link, and sort the links by this
        /// field.
        /// </summary>
        public string SiteGrappe { get; set; }
        public string Ip { get; set; }
        /// <summary>
        /// For a self-contained PBX the tests find 3211 on the CTI link, while the configured
        /// PbxPort goes to the CSTA link.
        /// </summary>
        public int Port { get; set; }
        public EPbxType PbxType { get; set; }
        public EProtocol Protocol { get; set; }
        public int Capacity { get; set; }
        public int Audit { get; set; }
        public string PbxDomain { get; set; }
        /// <summary>
        /// Empty on the CSTA link of a self-contained PBX; only the CTI link carries the PBX user.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class CAuthorization : CStoredObject
    {
        /// <summary>
        /// Grants GuidWho access to GuidWhat, and each side records its kind and domain; the tests
        /// count the grants whose GuidWhat is CTwsApplicationsGuids.CAL.
        /// </summary>
        public string GuidWho { get; set; }
        public EGuidType GuidWhoType { get; set; }
        public string GuidWhoDomainGuid { get; set; }
        public string GuidWhat { get; set; }
        public EGuidType GuidWhatType { get; set; }
        public string GuidWhatDomainGuid { get; set; }
    }

    public class CScript : CStoredObject
    {
        public string DomainGuid { get; set; }
    }

    public class CCollaborationServer : CStoredObject
    {
        public string DomainGuid { get; set; }
    }

    public class CIntercomGroup : CStoredObject
    {
        public string DomainGuid { get; set; }
        public string Name { get; set; }
    }

    public class CMailServer : CStoredObject
    {
        public string DomainGuid { get; set; }
    }

    public class CSmsProvider : CStoredObject
    {
        public string DomainGuid { get; set; }
    }

    public class CToken : CStoredObject
    {
        public string UserGuid { get; set; }
    }

    /// <summary>
    /// A named value, for the install (OwnerGuid "") or for one owner; Value is an invariant string.
    /// </summary>
    public class CParameter : CStoredObject
    {
        /// <summary>
        /// Stored as text. When the text does not parse, the tests get the caller's default back,
        /// so "many" read with default 7 gives 7.
        /// </summary>
        public string Name { get; set; }
        public string OwnerGuid { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The group row that stands for a bound object, such as an intercom group.
    /// </summary>
    public class CBoundGroup : CStoredObject
    {
        /// <summary>
        /// Guid of the object this group stands for; the tests find one row per intercom group,
        /// carrying that group's latest name.
        /// </summary>
        public string BoundGuid { get; set; }
        public EGuidType BoundType { get; set; }
        public string Name { get; set; }
        public string DomainGuid { get; set; }
    }

    public class CConversation : CStoredObject
    {
        public List<string> PersonGuids { get; set; }
        public DateTime StartDate { get; set; }
    }

    public class CDirectory : CStoredObject
    {
        public string Name { get; set; }
        public string DomainGuid { get; set; }
        public EDirectoryServerType ServerType { get; set; }
        public EDirectoryType Type { get; set; }
        public string Host { get; set; }
        public string Password { get; set; }
        public CDirectoryFields Fields { get; set; }
    }

    /// <summary>
    /// The directory attributes that contact fields are read from.
    /// </summary>
    public class CDirectoryFields
    {
        public string Picture { get; set; }
    }
}
