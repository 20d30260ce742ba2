using System.Linq;
using TWS_Constants;
using TWS_Interfaces;

namespace TWS_Context
{
    public class CContactsController
    {
        public CContact[] GetByDomain(string guidDomain, bool usersOnly)
        {
            return CContext.Database.Queryable<CContact>().Where(c => c.DomainGuid == guidDomain && (!usersOnly || c.Type == EContactType.USER)).ToArray();
        }

        // All callers pass true for the second parameter; what it means can't be told from them.
        public CResult<CContact> Save(CContact contact, bool option)
        {
            return CContext.Database.Save(contact);
        }

        /// <summary>
        /// A new directory of that server type, for the caller to fill and save.
        /// </summary>
        public CDirectory GetDiretoryTemplate(EDirectoryServerType serverType)
        {
            return new CDirectory() { Name = serverType.ToString(), ServerType = serverType, Fields = new CDirectoryFields() };
        }
    }
}
