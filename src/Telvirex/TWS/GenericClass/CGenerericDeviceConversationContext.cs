/*
 * Groups one device and one connection into a single object that serves as a device's conversation
 * context.
 */
using TWS_Interfaces;
using Telvirex.TWS.GenericClass;

namespace Telvirex.TWS.GenericClass
{
    public class CGenerericDeviceConversationContext
    {
        public CGenericDevice m_genericDevice;
        public CGenericConnection m_genericConnexion;

        /// <summary>
        /// The ref parameters are only read, so reassigning the caller's variables later does not
        /// change these fields.
        /// </summary>
        public CGenerericDeviceConversationContext(ref CGenericDevice genericDevice, ref CGenericConnection genericConnexion)
        {
            m_genericDevice = genericDevice;
            m_genericConnexion = genericConnexion;
        }
    }
}
