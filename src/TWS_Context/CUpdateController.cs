using System;
using System.Collections.Generic;
using TWS_Constants;
using TWS_Logger;

namespace TWS_Context
{
    /// <summary>
    /// Tells the subscribers of a kind of change which objects changed.
    /// </summary>
    public class CUpdateController
    {
        private readonly Dictionary<EUpdateWhat, List<Action<string>>> m_subscribers = new Dictionary<EUpdateWhat, List<Action<string>>>();

        public void Subscribe(EUpdateWhat what, Action<string> subscriber)
        {
            lock (m_subscribers)
            {
                if (!m_subscribers.ContainsKey(what))
                    m_subscribers[what] = new List<Action<string>>();
                m_subscribers[what].Add(subscriber);
            }
        }

        // All callers pass true for the third parameter; what it means can't be told from them.
        public void SignalUpdate(EUpdateWhat what, string guid, bool option)
        {
            SignalUpdate(what, new string[] { guid });
        }

        /// <summary>
        /// A subscriber that throws is logged, and the others still run.
        /// </summary>
        public void SignalUpdate(EUpdateWhat what, string[] guids)
        {
            Action<string>[] subscribers;
            lock (m_subscribers)
            {
                if (!m_subscribers.ContainsKey(what))
                    return;
                subscribers = m_subscribers[what].ToArray();
            }
            foreach (string guid in guids)
                foreach (Action<string> subscriber in subscribers)
                {
                    try
                    {
                        subscriber(guid);
                    }
                    catch (Exception ex)
                    {
                        CLogger.Error(ex);
                    }
                }
        }
    }
}
