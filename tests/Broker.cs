using System;
using System.Net.Sockets;
using System.Threading;
using Prilelix;
using RabbitMQ.Client;
using RabbitMQ.Client.Exceptions;
using Xunit;

namespace Tests
{
    // The broker on localhost as the tests see it: fresh IDs (its queues are durable), connected clients,
    // and waits for what the client does there.
    static class Broker
    {
        public const string Product = "schoolbox";

        public static string NewID()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        public static GPushWrapper Connect()
        {
            GPushWrapper client = new GPushWrapper("localhost", "/");
            bool connected = false;
            CountdownEvent answered = new CountdownEvent(1);
            client.onConnect += result => { connected = result; answered.Signal(); };
            client.connect();
            Wait(answered);
            Assert.True(connected);
            return client;
        }

        public static IConnection Open()
        {
            return new ConnectionFactory { HostName = "localhost" }.CreateConnection();
        }

        // Polls a queue until the test holds true for it; a queue that is not there yet counts as not ready.
        public static void WaitForQueue(string userID, Func<QueueDeclareOk, bool> ready)
        {
            using (IConnection connection = Open())
            {
                for (int i = 0; i < 300; i++)
                {
                    using (IModel model = connection.CreateModel())
                    {
                        try
                        {
                            if (ready(model.QueueDeclarePassive(Product + "." + userID)))
                                return;
                        }
                        catch (OperationInterruptedException)
                        {
                        }
                    }
                    Thread.Sleep(100);
                }
            }
            Assert.Fail("queue " + userID + " not ready");
        }

        // The user's queue is bound and consumed once the consumer stands.
        public static void WaitForConsumer(string userID)
        {
            WaitForQueue(userID, queue => queue.ConsumerCount > 0);
        }

        public static void Wait(CountdownEvent events)
        {
            Assert.True(events.Wait(TimeSpan.FromSeconds(30)), events.CurrentCount + " events still missing");
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
