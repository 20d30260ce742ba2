using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TWS_Interfaces;
using TWS_Logger;

namespace TWS_Context
{
    /// <summary>
    /// Named values for the install (owner "") or for one owner, kept as invariant strings.
    /// </summary>
    public class CParametersController
    {
        public void SetValueForInstall<T>(string name, T value)
        {
            SetValueForUser(name, "", value);
        }

        public void SetValueForUser<T>(string name, string guidUser, T value)
        {
            CParameter parameter = CContext.Database.Queryable<CParameter>().FirstOrDefault(p => p.Name == name && p.OwnerGuid == guidUser)
                ?? new CParameter() { Name = name, OwnerGuid = guidUser };
            parameter.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
            CContext.Database.Save(parameter);
        }

        /// <summary>
        /// The default when no value is stored or the stored one does not convert to T.
        /// </summary>
        public T GetValue<T>(string name, T defaultValue, string guid = "", string caller = null)
        {
            string value = CContext.Database.Queryable<CParameter>().Where(p => p.Name == name && p.OwnerGuid == guid).Select(p => p.Value).FirstOrDefault();
            if (value == null)
                return defaultValue;
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
            }
            catch (Exception)
            {
                CLogger.Info(caller + ": parameter " + name + " value '" + value + "' is not a " + typeof(T).Name);
                return defaultValue;
            }
        }
    }
}
