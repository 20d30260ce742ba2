using System.Linq;
using TWS_Interfaces;

namespace TWS_Context
{
    public class CTokensController
    {
        /// <summary>
        /// The user's stored token, null when the user has none.
        /// </summary>
        public CToken GetTokenByUser(string guidUser)
        {
            return CContext.Database.Queryable<CToken>().FirstOrDefault(t => t.UserGuid == guidUser);
        }
    }
}
