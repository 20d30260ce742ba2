// STAND-IN for the toolkit web service of the telephony server, which runs on a server that is
// not here. It does the same job in this process: it normalises a number from the PBX to the caller
// through the domain's dialing plan (CContext.Controllers.DialingPlan). The token that would name
// the caller to the service is not needed for that.
using TWS_Context;

namespace TWS_ContextSvc
{
    public static class CContextSvc
    {
        public static class Services
        {
            public static CToolkit Toolkit(string guidDomain)
            {
                return new CToolkit(guidDomain);
            }
        }
    }

    public class CToolkit
    {
        private readonly string m_guidDomain;

        public CToolkit(string guidDomain)
        {
            m_guidDomain = guidDomain;
        }

        public string TWS_NormalizeNumber(string guidToken, string number)
        {
            return CContext.Controllers.DialingPlan.NormalizeNumberFromPbxToCaller(m_guidDomain, number);
        }
    }
}
