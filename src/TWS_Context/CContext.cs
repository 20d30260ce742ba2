using System.IO;
using TWS_Database;
using TWS_DialingPlanController;

namespace TWS_Context
{
    /// <summary>
    /// The server's shared state: its config folder, its database and its controllers.
    /// </summary>
    public static class CContext
    {
        public static string ConfigPath { get; private set; }
        public static CDatabase Database { get; private set; }
        public static CControllers Controllers { get; private set; }

        /// <summary>
        /// The dialing plan controller comes last: its constructor subscribes through Controllers.Update.
        /// </summary>
        public static void Initialize(string configPath)
        {
            ConfigPath = configPath;
            Database = new CDatabase(Path.Combine(configPath, "Database"));
            Controllers = new CControllers();
            Controllers.DialingPlan = new CDialingPlanController();
        }
    }
}
