namespace TWS_Interfaces
{
    /// <summary>
    /// A monitor that a CGenericApplication watches through.
    /// </summary>
    public interface IGenericMonitor
    {
    }

    /// <summary>
    /// A source of events for a CGenericApplication.
    /// </summary>
    public interface IGenericEventProvider
    {
    }
}
