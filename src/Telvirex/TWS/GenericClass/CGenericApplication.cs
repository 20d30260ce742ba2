/*
 * Groups a monitor and an event provider, each taken through its interface, into one object that
 * exposes both as public fields.
 */
using TWS_Interfaces;
using TWS_Constants;

namespace Telvirex.TWS.GenericClass
{
    public class CGenericApplication
    {
        public IGenericMonitor m_genericMonitor;

        public IGenericEventProvider m_genericEventProvider;

        public CGenericApplication(IGenericMonitor genericMonitor, IGenericEventProvider genericEventProvider)
        {

            // Both arguments are stored as given with no null check, so passing null leaves that
            // field null.
            m_genericMonitor = genericMonitor;
            m_genericEventProvider = genericEventProvider;

        }
    }
}
