/*
 * Connects a GPushWrapper to a broker at the second argument's host, or localhost, and waits for
 * the connect callback. It then consumes as a random ten-character user and sends that user one
 * text and the file named by the first argument. The two CountdownEvents hand callback results
 * back to Main. Main waits up to 30 seconds for both arrivals, then disconnects.
 */
using System;
using System.IO;
using System.Threading;
using Prilelix;

namespace Example
{
    // Example.exe FILE [HOST]: consumes as a new user, sends that user a text and FILE, and prints what arrives.
    class Program
    {
        static CountdownEvent connected = new CountdownEvent(1);
        /// <summary>
        /// Two signals are expected, one from the text handler and one from the file handler,
        /// matching the two sends in Main.
        /// </summary>
        static CountdownEvent arrived = new CountdownEvent(2);
        static bool isConnected;

        static void Main(string[] args)
        {
            string filePath = args[0];
            string host = args.Length > 1 ? args[1] : "localhost";

            GPushWrapper push = new GPushWrapper(host, "/");
            push.onConnect += new GPushWrapper.onConnectEvent(push_onConnect);
            push.onReceiveText += new GPushWrapper.OnReceiveTextEvent(push_onReceiveText);
            push.onReceiveFile += new GPushWrapper.OnReceiveFileEvent(push_onReceiveFile);
            push.connect();
            // connect answers only through onConnect, so Main blocks here until push_onConnect has
            // stored the result in isConnected.
            connected.Wait();
            if (!isConnected)
            {
                Console.WriteLine("no broker at " + host);
                return;
            }

            // The "N" format gives 32 hex digits without dashes, and the first ten become the user
            // ID.
            string userID = Guid.NewGuid().ToString("N").Substring(0, 10);
            push.startConsume(userID);
            Thread.Sleep(1000); // the consumer binds its queue in a thread of its own

            push.sendText(userID, "example", "hello from the example");
            push.sendFile(userID, "example", filePath, "a file");
            if (!arrived.Wait(TimeSpan.FromSeconds(30)))
                Console.WriteLine("not everything arrived");
            push.disconnect();
        }

        static void push_onConnect(bool connected)
        {
            isConnected = connected;
            Program.connected.Signal();
        }

        static void push_onReceiveText(string from, string to, string text, DateTime sentTime, bool isGroup)
        {
            Console.WriteLine("text from " + from + ": " + text);
            arrived.Signal();
        }

        static void push_onReceiveFile(string from, string to, string fileName, string filePath, String extraText, DateTime sentTime, bool isGroup)
        {
            Console.WriteLine("file " + fileName + " from " + from + " saved at " + filePath + ", " + new FileInfo(filePath).Length + " bytes");
            arrived.Signal();
        }
    }
}
