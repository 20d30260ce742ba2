/*
 * Contract of the administration controller. One pair of calls saves and reads the whole
 * standalone installation, and the rest save, list and delete per-domain objects. Saves return a
 * CResult carrying ErrorMessage and the stored object, list calls return arrays filtered by domain
 * Guid, and deletes take arrays of Guids.
 */
using TWS_Constants;

namespace TWS_Interfaces
{
    /// <summary>
    /// The server's administration: the installation, its companies, domains and their lists.
    /// </summary>
    public interface IAdminController
    {
        /// <summary>
        /// In the tests, a second save updates the same company, domain, contact, link and plan
        /// rows instead of adding new ones.
        /// </summary>
        CResult<CConfigStandalone> SaveConfigStandalone(CConfigStandalone config);
        /// <summary>
        /// Returns null until a standalone configuration has been saved.
        /// </summary>
        CConfigStandalone GetConfigStandalone();
        CCompany[] GetCompanies();
        CResult<CCompany> SaveCompany(CCompany company);
        CDomain[] GetDomainsByCompany(string guidCompany);
        /// <summary>
        /// Takes the dialing-plan values together with the domain.
        /// </summary>
        CResult<CDomain> SaveDomain(CDomain domain, int internalLength, string localCountryPrefix, string externalPrefix, string internationalPrefix);
        CDirectory[] GetDirectoriesByDomain(string guidDomain);
        CResult<CDirectory> SaveDirectory(CDirectory directory);
        CScript[] GetScriptsByDomain(string guidDomain);
        CResult<CScript> SaveScript(CScript script);
        CResult DeleteScripts(string[] guidsScripts);
        CCollaborationServer[] GetCollaborationServersByDomain(string guidDomain);
        /// <summary>
        /// Returns null for an unknown Guid.
        /// </summary>
        CCollaborationServer GetCollaborationServerByGuid(string guidCollaborationServer);
        CResult<CCollaborationServer> SaveCollaborationServer(CCollaborationServer collaborationServer);
        CResult DeleteCollaborationServers(string[] guidsCollaborationServers);
        CIntercomGroup[] GetIntercomGroupsByDomain(string guidDomain);
        CResult<CIntercomGroup> SaveIntercomGroup(CIntercomGroup intercomGroup);
        CResult DeleteIntercomGroups(string[] guidsIntercomGroups);
        /// <summary>
        /// Keeps the single group row for the object named by guid; type says what kind of object
        /// that is.
        /// </summary>
        CResult SaveBoundGroup(string guid, EGuidType type, string name, string guidDomain);
        CResult DeleteBoundGroups(string[] guids, EGuidType type);
        CMailServer[] GetMailServersByDomain(string guidDomain);
        CResult<CMailServer> SaveMailServer(CMailServer mailServer);
        CResult DeleteMailServers(string[] guidsMailServers);
        CSmsProvider[] GetSmsProvidersByDomain(string guidDomain);
        CResult<CSmsProvider> SaveSmsProvider(CSmsProvider smsProvider);
        CResult DeleteSmsProviders(string[] guidsSmsProviders);
        CPbxLink[] GetPbxLinksByDomain(string guidDomain);
        /// <summary>
        /// Returns only the domain's links that use the given protocol.
        /// </summary>
        CPbxLink[] GetPbxLinksByProtocol(string guidDomain, EProtocol protocol);
        CResult<CPbxLink> SavePbxLink(CPbxLink pbxLink);
    }
}
