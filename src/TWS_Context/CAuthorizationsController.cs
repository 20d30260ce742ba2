using System.Linq;
using TWS_Interfaces;

namespace TWS_Context
{
    public class CAuthorizationsController
    {
        /// <summary>
        /// With skipStored, one equal to a stored one (same who, what and their types) is not stored again.
        /// </summary>
        public void AddAuthorizations(CAuthorization[] authorizations, bool skipStored)
        {
            foreach (CAuthorization a in authorizations)
            {
                if (skipStored && CContext.Database.Queryable<CAuthorization>().Any(s => s.GuidWho == a.GuidWho && s.GuidWhoType == a.GuidWhoType
                    && s.GuidWhat == a.GuidWhat && s.GuidWhatType == a.GuidWhatType))
                    continue;
                CContext.Database.Save(a);
            }
        }
    }
}
