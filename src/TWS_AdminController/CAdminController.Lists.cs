/*
 * CRUD-style admin operations for companies, domains, directories, scripts, collaboration servers,
 * intercom groups, bound groups, mail servers, SMS providers and PBX links, all through
 * CContext.Database. Readers return an array, or null after logging when the query throws. Savers
 * and deleters never throw; they return a CResult whose ErrorMessage holds any caught exception's
 * message. Each domain-scoped saver rejects an object without DomainGuid before touching the
 * store. Saving a new domain also builds its dialing plan and AD LDAP directory. Saving or
 * deleting intercom groups keeps their bound groups in step and signals subscribers through the
 * update controller.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Runtime.CompilerServices;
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
        #region Companies

        /// <summary>
        /// Reads every stored company with no filter, so the result is an empty array when none are
        /// stored and null only when the read throws.
        /// </summary>
        public CCompany[] GetCompanies()
        {
            CCompany[] result = null;

            try
            {
                // Queryable deserializes a fresh list from the type's XML file under the store
                // lock, so the returned objects are copies that change nothing until saved.
                result = CContext.Database.Queryable<CCompany>().ToArray();
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Unlike the domain-scoped savers, this checks no field before saving, so a company with
        /// any content is accepted.
        /// </summary>
        public CResult<CCompany> SaveCompany(CCompany company)
        {
            CResult<CCompany> result = new CResult<CCompany>();

            try
            {
                // Save gives the company a new lower-case Guid when its Guid is empty, otherwise
                // replaces the stored row with the same Guid or adds it.
                result = CContext.Database.Save(company);
            }
            catch (Exception ex)
            {
                // Only reached on a throw; the result built above then has no Result, just this
                // message.
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        #endregion Companies

        #region Domains

        /// <summary>
        /// An exact string match on CompanyGuid; a guid that matches no domain gives an empty
        /// array, not null.
        /// </summary>
        public CDomain[] GetDomainsByCompany(string guidCompany)
        {
            CDomain[] result = null;

            try
            {
                result = CContext.Database.Queryable<CDomain>().Where(d => d.CompanyGuid == guidCompany).ToArray();
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// A domain saved for the first time also gets its default dialing plan, made from these
        /// values, and its AD LDAP directory.
        /// </summary>
        public CResult<CDomain> SaveDomain(CDomain domain, int internalLength, string localCountryPrefix, string externalPrefix, string internationalPrefix)
        {
            CResult<CDomain> result = new CResult<CDomain>();

            try
            {
                // Taken before Save because Save writes a new Guid into this same object, after
                // which the domain would no longer look new.
                bool isNew = string.IsNullOrEmpty(domain.Guid);

                // From here on the result holds the stored domain, so if a later step throws, the
                // catch adds a message to a result whose domain is already saved.
                result = CContext.Database.Save(domain);

                if (isNew)
                {
                    // ThrowIfError turns a failed dialing plan into an exception, so no directory
                    // is created and the domain stays saved without its directory.
                    CContext.Controllers.DialingPlan.CreateDefault(domain.Guid, internalLength, localCountryPrefix, externalPrefix, internationalPrefix).ThrowIfError();

                    // The template is named after the server type, has that ServerType and empty
                    // fields; only its domain has to be set before saving.
                    CDirectory adLdap = CContext.Controllers.Contacts.GetDiretoryTemplate(EDirectoryServerType.AdLdap);
                    adLdap.DomainGuid = domain.Guid;
                    // Goes through SaveDirectory, which reports errors in its result instead of
                    // throwing, so ThrowIfError is what brings a failure into the catch.
                    SaveDirectory(adLdap).ThrowIfError();
                }
            }
            catch (Exception ex)
            {
                // Example: a new domain saves and gets a Guid, then the dialing plan fails; the
                // caller gets the domain plus this message, and saving it again will not retry the
                // defaults because its Guid is no longer empty.
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        #endregion Domains

        #region Directories

        /// <summary>
        /// Returns only directories whose DomainGuid equals the given one; an unknown domain gives
        /// an empty array, a throwing read gives null.
        /// </summary>
        public CDirectory[] GetDirectoriesByDomain(string guidDomain)
        {
            CDirectory[] result = null;

            try
            {
                result = CContext.Database.Queryable<CDirectory>().Where(d => d.DomainGuid == guidDomain).ToArray();
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// A directory must name its domain; otherwise nothing is stored and the returned result
        /// carries the message below.
        /// </summary>
        public CResult<CDirectory> SaveDirectory(CDirectory directory)
        {
            CResult<CDirectory> result = new CResult<CDirectory>();

            try
            {
                if (string.IsNullOrEmpty(directory.DomainGuid))
                {
                    // Thrown rather than returned so the same catch sets ErrorMessage and logs it
                    // as it does for store failures.
                    throw new CTwsException("Domain Guid must not be empty when saving directory!");
                }

                result = CContext.Database.Save(directory);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        #endregion Directories

        #region Scripts

        /// <summary>
        /// Returns null, not an empty array, when the query throws; the error is only logged, so
        /// callers must tell null (failure) apart from an empty array (no scripts in the domain).
        /// </summary>
        public CScript[] GetScriptsByDomain(string guidDomain)
        {
            CScript[] result = null;

            try
            {
                result = CContext.Database.Queryable<CScript>().Where(s => s.DomainGuid == guidDomain).ToArray();
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Errors never escape: any exception, including a missing domain guid, ends up in
        /// ErrorMessage of the returned result and is logged.
        /// </summary>
        public CResult<CScript> SaveScript(CScript script)
        {
            CResult<CScript> result = new CResult<CScript>();

            try
            {
                // Checked before touching the database, so a script without a domain is never
                // stored and could not be found again by GetScriptsByDomain.
                if (string.IsNullOrEmpty(script.DomainGuid))
                {
                    throw new CTwsException("Domain Guid must not be empty when saving script!");
                }

                // The result is replaced by the one from Save; the one built above only carries
                // the error message when Save or the check throws.
                result = CContext.Database.Save(script);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Removes every stored script whose Guid is in the array; guids that match nothing are
        /// skipped without an error.
        /// </summary>
        public CResult DeleteScripts(string[] guidsScripts)
        {
            CResult result = new CResult();

            try
            {
                // Whatever Delete reports is passed on as is; this method adds only the catch for
                // thrown exceptions.
                result = CContext.Database.Delete<CScript>(guidsScripts);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        #endregion Scripts

        #region Collaboration Servers

        /// <summary>
        /// Same pattern as the other domain readers: empty array when the domain has none, null
        /// after a logged failure.
        /// </summary>
        public CCollaborationServer[] GetCollaborationServersByDomain(string guidDomain)
        {
            CCollaborationServer[] result = null;

            try
            {
                result = CContext.Database.Queryable<CCollaborationServer>().Where(c => c.DomainGuid == guidDomain).ToArray();
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }

            return result;
        }

        public CCollaborationServer GetCollaborationServerByGuid(string guidCollaborationServer)
        {
            CCollaborationServer result = null;

            try
            {
                // Yields null both when no server has this guid and when the query throws, so the
                // two cases look alike to the caller.
                result = CContext.Database.Queryable<CCollaborationServer>().FirstOrDefault(c => c.Guid == guidCollaborationServer);
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Like the other domain-scoped savers, a missing DomainGuid is rejected before the store
        /// is touched.
        /// </summary>
        public CResult<CCollaborationServer> SaveCollaborationServer(CCollaborationServer collaborationServer)
        {
            CResult<CCollaborationServer> result = new CResult<CCollaborationServer>();

            try
            {
                if (string.IsNullOrEmpty(collaborationServer.DomainGuid))
                {
                    throw new CTwsException("Domain Guid must not be empty when saving collaboration server!");
                }

                result = CContext.Database.Save(collaborationServer);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Delete waits for the store lock without a time limit here, so its result has an error
        /// only if it reports one itself.
        /// </summary>
        public CResult DeleteCollaborationServers(string[] guidsCollaborationServers)
        {
            CResult result = new CResult();

            try
            {
                result = CContext.Database.Delete<CCollaborationServer>(guidsCollaborationServers);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        #endregion Collaboration Servers

        #region Intercom Groups

        public CIntercomGroup[] GetIntercomGroupsByDomain(string guidDomain)
        {
            CIntercomGroup[] result = null;

            try
            {
                result = CContext.Database.Queryable<CIntercomGroup>().Where(i => i.DomainGuid == guidDomain).ToArray();
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// The order is save, signal, then bound group, so subscribers may see the group before its
        /// bound group is updated.
        /// </summary>
        public CResult<CIntercomGroup> SaveIntercomGroup(CIntercomGroup intercomGroup)
        {
            CResult<CIntercomGroup> result = new CResult<CIntercomGroup>();

            try
            {
                if (string.IsNullOrEmpty(intercomGroup.DomainGuid))
                {
                    throw new CTwsException("Domain Guid must not be empty when saving intercom group!");
                }

                result = CContext.Database.Save(intercomGroup);
				// A failed save stops here and keeps its own error in ErrorMessage.
				result.ThrowIfError();

                // The update is signalled only when Save returned a stored group.
                if (result.Result != null)
                {
                    // This overload wraps the guid in a one-item array; subscriber exceptions are
                    // logged inside the update controller, so signalling cannot fail the save.
                    CContext.Controllers.Update.SignalUpdate(EUpdateWhat.IntercomGroup, result.Result.Guid, true);
                }

				// A bound group failure becomes an exception, so the returned result carries an
				// error although the intercom group itself is already saved and signalled.
				SaveBoundGroup(result.Result.Guid, EGuidType.IntercomGroup, result.Result.Name, result.Result.DomainGuid).ThrowIfError();
			}
			catch (Exception ex)
            {
                // After a successful Save the result already holds the stored group, so the caller
                // gets both the group and the bound group error.
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// The requested guids drive all three steps, so the signal and the bound group cleanup use
        /// the same list passed to Delete.
        /// </summary>
        public CResult DeleteIntercomGroups(string[] guidsIntercomGroups)
        {
            CResult result = new CResult();

            try
            {
                // Deleting comes first and must succeed; on failure ThrowIfError stops here, so no
                // delete is signalled and the bound groups stay.
                result = CContext.Database.Delete<CIntercomGroup>(guidsIntercomGroups);
				result.ThrowIfError();

                // Signalled with the requested guids, not a list of the rows actually removed.
                CContext.Controllers.Update.SignalUpdate(EUpdateWhat.IntercomGroupDeleted, guidsIntercomGroups);

                // Bound groups are removed after the signal; if this fails the intercom groups are
                // already gone and the error is reported on the result returned from Delete.
                DeleteBoundGroups(guidsIntercomGroups, EGuidType.IntercomGroup).ThrowIfError();
			}
			catch (Exception ex)
            {
                // Sets the message on whichever result Delete returned, so a Delete error is kept
                // and a later bound group error overwrites it.
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        #endregion Intercom Groups

        #region Bound Groups

        /// <summary>
        /// One bound group a bound object: saving again updates the same row.
        /// </summary>
        public CResult SaveBoundGroup(string guid, EGuidType type, string name, string guidDomain)
        {
            // Starts as an empty success; replaced by Save's result, or given a message when the
            // lookup or save throws.
            CResult result = new CResult();

            try
            {
                // Matched on the pair of bound guid and type; a new row has an empty Guid, so Save
                // assigns it one and later saves find and update it.
                CBoundGroup boundGroup = CContext.Database.Queryable<CBoundGroup>().FirstOrDefault(b => b.BoundGuid == guid && b.BoundType == type)
                    ?? new CBoundGroup() { BoundGuid = guid, BoundType = type };
                // Name and domain are overwritten on every call, so renaming or moving the bound
                // object carries over to its bound group.
                boundGroup.Name = name;
                boundGroup.DomainGuid = guidDomain;

                result = CContext.Database.Save(boundGroup);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Maps bound object guids to bound group Guids and deletes those rows. Example: guids
        /// ["a"] with a stored row {Guid "x", BoundGuid "a", BoundType IntercomGroup} deletes
        /// ["x"]; no match gives an empty list, and Delete then stores the list unchanged without
        /// an error.
        /// </summary>
        public CResult DeleteBoundGroups(string[] guids, EGuidType type)
        {
            CResult result = new CResult();

            try
            {
                // The type is part of the filter, so a bound group for the same guid under another
                // EGuidType is kept.
                string[] guidsBoundGroups = CContext.Database.Queryable<CBoundGroup>().Where(b => b.BoundType == type && guids.Contains(b.BoundGuid)).Select(b => b.Guid).ToArray();

                result = CContext.Database.Delete<CBoundGroup>(guidsBoundGroups);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        #endregion Bound Groups

        #region Mail Servers

        /// <summary>
        /// Filters mail servers by exact DomainGuid; null only when the read throws.
        /// </summary>
        public CMailServer[] GetMailServersByDomain(string guidDomain)
        {
            CMailServer[] result = null;

            try
            {
                result = CContext.Database.Queryable<CMailServer>().Where(m => m.DomainGuid == guidDomain).ToArray();
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Refuses a mail server without DomainGuid; otherwise Save adds it or replaces the row
        /// with its Guid.
        /// </summary>
        public CResult<CMailServer> SaveMailServer(CMailServer mailServer)
        {
            CResult<CMailServer> result = new CResult<CMailServer>();

            try
            {
                if (string.IsNullOrEmpty(mailServer.DomainGuid))
                {
                    throw new CTwsException("Domain Guid must not be empty when saving mail server!");
                }

                result = CContext.Database.Save(mailServer);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Passes Delete's result through; only a thrown exception adds a message here.
        /// </summary>
        public CResult DeleteMailServers(string[] guidsMailServers)
        {
            CResult result = new CResult();

            try
            {
                result = CContext.Database.Delete<CMailServer>(guidsMailServers);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        #endregion Mail Servers

        #region Sms Providers

        /// <summary>
        /// Filters SMS providers by exact DomainGuid; null only when the read throws.
        /// </summary>
        public CSmsProvider[] GetSmsProvidersByDomain(string guidDomain)
        {
            CSmsProvider[] result = null;

            try
            {
                result = CContext.Database.Queryable<CSmsProvider>().Where(s => s.DomainGuid == guidDomain).ToArray();
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Refuses a provider without DomainGuid; the message text calls it a message provider.
        /// </summary>
        public CResult<CSmsProvider> SaveSmsProvider(CSmsProvider smsProvider)
        {
            CResult<CSmsProvider> result = new CResult<CSmsProvider>();

            try
            {
                if (string.IsNullOrEmpty(smsProvider.DomainGuid))
                {
                    throw new CTwsException("Domain Guid must not be empty when saving message provider!");
                }

                result = CContext.Database.Save(smsProvider);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Same delete pattern as the other lists: matching guids are removed, unknown ones
        /// ignored.
        /// </summary>
        public CResult DeleteSmsProviders(string[] guidsSmsProviders)
        {
            CResult result = new CResult();

            try
            {
                result = CContext.Database.Delete<CSmsProvider>(guidsSmsProviders);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        #endregion Sms Providers

        #region Pbx Links

        /// <summary>
        /// Returns every PBX link of the domain, whatever its protocol; see GetPbxLinksByProtocol
        /// to narrow by protocol.
        /// </summary>
        public CPbxLink[] GetPbxLinksByDomain(string guidDomain)
        {
            CPbxLink[] result = null;

            try
            {
                result = CContext.Database.Queryable<CPbxLink>().Where(p => p.DomainGuid == guidDomain).ToArray();
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Both domain and protocol must match; like the other readers it returns null on a query
        /// failure.
        /// </summary>
        public CPbxLink[] GetPbxLinksByProtocol(string guidDomain, EProtocol protocol)
        {
            CPbxLink[] result = null;

            try
            {
                // Example: for protocol CSTA, a link in the same domain with protocol SIP is left
                // out.
                result = CContext.Database.Queryable<CPbxLink>().Where(p => p.DomainGuid == guidDomain && p.Protocol == protocol).ToArray();
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Refuses a PBX link without DomainGuid; nothing else is checked, so the protocol is
        /// stored as given.
        /// </summary>
        public CResult<CPbxLink> SavePbxLink(CPbxLink pbxLink)
        {
            CResult<CPbxLink> result = new CResult<CPbxLink>();

            try
            {
                if (string.IsNullOrEmpty(pbxLink.DomainGuid))
                {
                    throw new CTwsException("Domain Guid must not be empty when saving pbx link!");
                }

                result = CContext.Database.Save(pbxLink);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;

                CLogger.Error(ex);
            }

            return result;
        }

        #endregion Pbx Links
    }
}
