/*
 * Tests three shared pieces: how CCallAction serializes and what reset clears, which endpoints
 * myTcpClient reports for a socket accepted on loopback, and how ConversationQueries picks the
 * current conversation for a set of persons, after TestContext.Start gives CContext.Database a
 * fresh store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using Telvirex.TWS.GenericClass;
using Telvirex.TWS.Server;
using TWS_Context;
using TWS_GenericServicesClass;
using TWS_Interfaces;
using Xunit;

namespace TWS.Tests
{
    public class SharedClassTests
    {
        [Fact]
        public void CallActionSendsOnlyTrueFlagsAndMultiTransfer()
        {
            CCallAction action = new CCallAction() { Answer = true, Hold = true, DivertCall = true, AnswerWithVideo = true };
            DataContractSerializer serializer = new DataContractSerializer(typeof(CCallAction));
            MemoryStream stream = new MemoryStream();

            // The XML is checked as text: MultiTransfer appears though never set, while Release,
            // left false, is not written at all.
            serializer.WriteObject(stream, action);
            string xml = Encoding.UTF8.GetString(stream.ToArray());
            // WriteObject leaves the stream at its end, so it must be rewound before ReadObject
            // can read anything.
            stream.Position = 0;
            CCallAction read = (CCallAction)serializer.ReadObject(stream);

            Assert.Contains("<MultiTransfer>false</MultiTransfer>", xml);
            Assert.DoesNotContain("Release", xml);
            Assert.Equal(new[] { true, true, true, false }, new[] { read.Answer, read.Hold, read.DivertCall, read.Release });
            // The next assertion shows that reset clears Answer and Hold but leaves DivertCall and
            // AnswerWithVideo set.
            read.reset();
            Assert.Equal(new[] { false, false, true, true }, new[] { read.Answer, read.Hold, read.DivertCall, read.AnswerWithVideo });
        }

        [Fact]
        public void TcpClientWrapsAnAcceptedSocket()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint for
            // the connect.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (TcpClient caller = new TcpClient())
                {
                    caller.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    myTcpClient client = new myTcpClient(listener.AcceptSocket());

                    Assert.Equal(listener.LocalEndpoint, client.getIpEndPoint());
                    // The accepted socket's remote end is the caller's local end, so the two
                    // strings match.
                    Assert.Equal(caller.Client.LocalEndPoint.ToString(), client.remoteEndPoint());
                    client.Close();
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void CurrentConversationIsTheNewestHoldingAllPersons()
        {
            TestContext.Start();
            // "other" is the newest but lacks b, and "new" also holds c, so the query returns the
            // latest conversation holding every given person in any order, extras allowed.
            CContext.Database.Save(new CConversation() { Guid = "old", PersonGuids = new List<string>() { "a", "b" }, StartDate = new DateTime(2026, 1, 1) });
            CContext.Database.Save(new CConversation() { Guid = "new", PersonGuids = new List<string>() { "b", "a", "c" }, StartDate = new DateTime(2026, 2, 1) });
            CContext.Database.Save(new CConversation() { Guid = "other", PersonGuids = new List<string>() { "a" }, StartDate = new DateTime(2026, 3, 1) });

            Assert.Equal("new", ConversationQueries.GetCurrentConversationIdByPersonGuids(new[] { "a", "b" }));
            // No conversation holds d, so the result is null.
            Assert.Null(ConversationQueries.GetCurrentConversationIdByPersonGuids(new[] { "a", "d" }));
        }
    }
}
