using System.Linq;
using TWS_Interfaces;

namespace TWS_Context
{
    public class CUserController
    {
        /// <summary>
        /// The number of the user's first device; "" when the user has none.
        /// </summary>
        public string GetActualOutNumber(string guidUser)
        {
            CContact user = CContext.Database.Queryable<CContact>().FirstOrDefault(c => c.Guid == guidUser);
            return user?.Devices?.FirstOrDefault()?.Number ?? "";
        }
    }
}
