/*
 * Returns the ID of the current conversation for a set of people by handing their GUID strings to
 * the database object held by the shared context and passing back its string result unchanged.
 */
using TWS_Constants;
using TWS_Interfaces;
using System.ServiceModel;
using TWS_Context;

using TWS_Logger;
using Telvirex.TWS.GenericClass;
using System.Net.Sockets;
using System.ServiceModel.Configuration;

namespace TWS_GenericServicesClass
{
    class ConversationQueries
    {
        public static string GetCurrentConversationIdByPersonGuids(string[] personGuids)
        {
            return TWS_Context.CContext.Database.GetCurrentConversationIdByPersonGuids(personGuids);
        }
    }
}
