/*
 * Extends the generic provider contract with one settable, untyped provider key.
 */
namespace Telvirex.TWS.Server
{
    public partial interface IProvider : Telvirex.TWS.GenericClass.IGenericProvider
    {
        object m_providerKey { get; set; }
    }
}
