/*
 * Tests the per-domain lists of CAdminController against CContext.Database, and each fact begins
 * with TestContext.Start. A generic helper drives the save, list-by-domain and delete calls of
 * each object type through the same steps. Separate facts cover refusing a row without a domain,
 * intercom groups with their update signals and single bound group, and PBX links filtered by
 * protocol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TWS_AdminController;
using TWS_Constants;
using TWS_Context;
using TWS_Interfaces;
using Xunit;

namespace TWS.Tests
{
    public class AdminListTests
    {
        /// <summary>
        /// xUnit builds a new class instance for every fact, so each fact gets its own controller.
        /// </summary>
        private readonly CAdminController m_admin = new CAdminController();

        /// <summary>
        /// Saves two rows in domain "d1", deletes the first, and checks what the domain's list holds after each step.
        /// </summary>
        private static void SaveTwoReadDeleteOne<T>(Func<T, CResult<T>> save, Func<string, T[]> byDomain, Func<string[], CResult> delete) where T : CStoredObject, new()
        {
            TestContext.Start();
            T first = new T(), second = new T();
            foreach (T item in new[] { first, second })
            {
                // Set by reflection because CStoredObject has no DomainGuid; every T used here
                // declares one.
                typeof(T).GetProperty("DomainGuid").SetValue(item, "d1");
                // Save fills the Guid of the passed object, which the list checks below compare
                // against.
                Assert.Null(save(item).ErrorMessage);
            }

            // The list must keep save order: first, then second.
            Assert.Equal(new[] { first.Guid, second.Guid }, byDomain("d1").Select(i => i.Guid));
            // An empty list for another domain shows that the list filters by domain rather than
            // returning everything.
            Assert.Empty(byDomain("d2"));
            Assert.Null(delete(new[] { first.Guid }).ErrorMessage);
            // Deleting one Guid leaves the other row in place.
            Assert.Equal(new[] { second.Guid }, byDomain("d1").Select(i => i.Guid));
        }

        [Fact]
        public void ScriptsAreListedByDomain()
        {
            SaveTwoReadDeleteOne<CScript>(m_admin.SaveScript, m_admin.GetScriptsByDomain, m_admin.DeleteScripts);
        }

        [Fact]
        public void CollaborationServersAreListedByDomainAndFoundByGuid()
        {
            SaveTwoReadDeleteOne<CCollaborationServer>(m_admin.SaveCollaborationServer, m_admin.GetCollaborationServersByDomain, m_admin.DeleteCollaborationServers);
            // After the helper only the second server remains, so Single finds it.
            string guid = m_admin.GetCollaborationServersByDomain("d1").Single().Guid;
            Assert.Equal(guid, m_admin.GetCollaborationServerByGuid(guid).Guid);
            // An unknown Guid yields null, not an exception.
            Assert.Null(m_admin.GetCollaborationServerByGuid("none"));
        }

        [Fact]
        public void MailServersAreListedByDomain()
        {
            SaveTwoReadDeleteOne<CMailServer>(m_admin.SaveMailServer, m_admin.GetMailServersByDomain, m_admin.DeleteMailServers);
        }

        [Fact]
        public void SmsProvidersAreListedByDomain()
        {
            SaveTwoReadDeleteOne<CSmsProvider>(m_admin.SaveSmsProvider, m_admin.GetSmsProvidersByDomain, m_admin.DeleteSmsProviders);
        }

        [Fact]
        public void ARowWithoutDomainIsRefused()
        {
            TestContext.Start();

            CResult<CScript> result = m_admin.SaveScript(new CScript());

            Assert.Equal("Domain Guid must not be empty when saving script!", result.ErrorMessage);
            // A refused save stores nothing.
            Assert.Empty(CContext.Database.Queryable<CScript>());
        }

        [Fact]
        public void IntercomGroupsSignalTheirChangesAndKeepOneBoundGroup()
        {
            TestContext.Start();
            List<string> signals = new List<string>();
            CContext.Controllers.Update.Subscribe(EUpdateWhat.IntercomGroup, guid => signals.Add("saved " + guid));
            // This subscriber always throws; the later checks show that saves still succeed and
            // the other subscribers still get their signals.
            CContext.Controllers.Update.Subscribe(EUpdateWhat.IntercomGroup, guid => { throw new InvalidOperationException("a failing subscriber"); });
            CContext.Controllers.Update.Subscribe(EUpdateWhat.IntercomGroupDeleted, guid => signals.Add("deleted " + guid));
            CIntercomGroup group = new CIntercomGroup() { DomainGuid = "d1", Name = "Floor 1" };

            Assert.Null(m_admin.SaveIntercomGroup(group).ErrorMessage);
            group.Name = "Floor 2";
            Assert.Null(m_admin.SaveIntercomGroup(group).ErrorMessage);
            // A second group in the same domain, so the counts below have to tell the two groups
            // apart.
            m_admin.SaveIntercomGroup(new CIntercomGroup() { DomainGuid = "d1", Name = "Floor 3" });

            // Each save of the same group signals its Guid once, even though a subscriber throws.
            Assert.Equal(new[] { "saved " + group.Guid, "saved " + group.Guid }, signals.Take(2));
            Assert.Equal(2, m_admin.GetIntercomGroupsByDomain("d1").Length);
            // Two saves of the group leave exactly one bound group for it, carrying the latest
            // name "Floor 2".
            CBoundGroup bound = CContext.Database.Queryable<CBoundGroup>().Single(b => b.BoundGuid == group.Guid);
            Assert.Equal(new object[] { EGuidType.IntercomGroup, "Floor 2", "d1" }, new object[] { bound.BoundType, bound.Name, bound.DomainGuid });

            Assert.Null(m_admin.DeleteIntercomGroups(new[] { group.Guid }).ErrorMessage);
            // The delete signal arrives after all the save signals.
            Assert.Equal("deleted " + group.Guid, signals.Last());
            Assert.Single(m_admin.GetIntercomGroupsByDomain("d1"));
            Assert.DoesNotContain(CContext.Database.Queryable<CBoundGroup>(), b => b.BoundGuid == group.Guid);
            // Only the bound group of "Floor 3" is left.
            Assert.Single(CContext.Database.Queryable<CBoundGroup>());
        }

        [Fact]
        public void PbxLinksAreListedByDomainAndProtocol()
        {
            TestContext.Start();
            CPbxLink cti = m_admin.SavePbxLink(new CPbxLink() { DomainGuid = "d1", Protocol = EProtocol.CTI }).Result;
            CPbxLink csta = m_admin.SavePbxLink(new CPbxLink() { DomainGuid = "d1", Protocol = EProtocol.CSTA }).Result;
            // A CSTA link in d2, which the d1 protocol filter must leave out.
            m_admin.SavePbxLink(new CPbxLink() { DomainGuid = "d2", Protocol = EProtocol.CSTA });

            Assert.Equal(new[] { cti.Guid, csta.Guid }, m_admin.GetPbxLinksByDomain("d1").Select(l => l.Guid));
            // The CTI link in d1 is filtered out by protocol.
            Assert.Equal(new[] { csta.Guid }, m_admin.GetPbxLinksByProtocol("d1", EProtocol.CSTA).Select(l => l.Guid));
        }
    }
}
