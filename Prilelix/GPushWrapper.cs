/*
 * Gives applications a single object for messaging between the users of a project. The constructor
 * builds an AMQPClient and a Network.Protocol on top of it and re-raises their events as its own,
 * so callers subscribe only here. A user's inbox is the queue projectID + "." + userID, bound
 * under the user ID to the exchange named projectID. Incoming bytes go from onConsume into
 * Protocol.passReceiveData, which decodes them and raises the receive events. Sends start threads
 * that call Protocol, which reports results through the finish events; connect must have succeeded
 * first.
 */
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using System;
using System.Linq;

namespace Prilelix
{
    public class GPushWrapper
    {
        AMQPClient amqpClient;
        string projectPassword;
        Network.Protocol protocol;

        /// <summary>
        /// Replaced by the constructor's _ProductID. Every queue and exchange name this class
        /// builds is derived from it.
        /// </summary>
        string projectID = "schoolbox";

        public string Get_ProductID()
        {
            return projectID;
        }

        public static string gpushURL = "http://push.example:9000/";
        /// <summary>
        /// Only wires up objects and handlers; no network traffic happens until connect. Port 5672
        /// is the standard AMQP port.
        /// </summary>
        public GPushWrapper(string rabitMQhost, string rabitMQVhost, int port = 5672, string _ProductID = "schoolbox", string rabitMQUser = "guest", string rabitMQPassword = "guest")
        {
            projectID = _ProductID;
            amqpClient = new AMQPClient(rabitMQhost, rabitMQVhost, port, rabitMQUser, rabitMQPassword);
            amqpClient.onConnect += new AMQPClient.onConnectEvent(amqpClient_onConnect);
            amqpClient.onConsume += new AMQPClient.onConsumeEvent(amqpClient_onConsume);
            amqpClient.onConsumeFinish += new AMQPClient.onConsumeFinishEvent(amqpClient_onConsumeFinish);
            amqpClient.onDisconnect += new AMQPClient.onDisconnectEvent(amqpClient_onDisconnect);
            // Protocol shares this AMQPClient and therefore its one channel. Its constructor
            // subscribes to onSendResult, which it turns into onSendTextFinish and
            // onSendFileFinish.
            protocol = new Network.Protocol(amqpClient);
            protocol.onReceiveText += new Network.Protocol.OnReceiveTextEvent(protocol_onReceiveText);
            protocol.onRecevingFile += new Network.Protocol.OnRecevingFileEvent(protocol_onRecevingFile);
            protocol.onReceiveFile += new Network.Protocol.OnReceiveFileEvent(protocol_onReceiveFile);
            protocol.onSendTextFinish += new Network.Protocol.OnSendText(protocol_onSendTextFinish);
            protocol.onSendFileFinish += new Network.Protocol.OnSendFile(protocol_onSendFileFinish);
        }

        public delegate void OnSendFile(string from, string to, bool result, int sendingIdx, int totalCnt, string fileName, bool isGroup);
        public event OnSendFile onSendFileFinish;

        /// <summary>
        /// Each forwarding handler here re-raises with the same arguments on whichever worker
        /// thread Protocol or AMQPClient used, so UI handlers must marshal to their own thread.
        /// </summary>
        void protocol_onSendFileFinish(string from, string to, bool result, int sendingIdx, int totalCnt, string fileName, bool isGroup)
        {
            if (onSendFileFinish != null)
            {
                onSendFileFinish(from, to, result, sendingIdx, totalCnt, fileName, isGroup);
            }
        }

        public delegate void OnSendText(string from, string to, bool result, string text, bool isGroup);
        public event OnSendText onSendTextFinish;

        void protocol_onSendTextFinish(string from, string to, bool result, string text, bool isGroup)
        {
            if (onSendTextFinish != null)
            {
                onSendTextFinish(from, to, result, text, isGroup);
            }
        }

        public delegate void OnReceiveFileEvent(string from, string to, string fileName, string filePath, String extraText, DateTime sentTime, bool isGroup);
        public event OnReceiveFileEvent onReceiveFile;

        void protocol_onReceiveFile(string from, string to, string fileName, string filePath, String extraText, DateTime sentTime, bool isGroup)
        {
            if (onReceiveFile != null)
            {
                onReceiveFile(from, to, fileName ,filePath, extraText, sentTime, isGroup);
            }
        }

        public delegate void OnRecevingFileEvent(string from, string to, string fileName, int nowIdx, int totalcount, String extraText, DateTime sentTime, bool isGroup);
        public event OnRecevingFileEvent onRecevingFile;

        void protocol_onRecevingFile(string from, string to, string fileName, int nowIdx, int totalcount, String extraText, DateTime sentTime, bool isGroup)
        {
            if (onRecevingFile != null)
            {
                onRecevingFile(from, to, fileName, nowIdx, totalcount, extraText, sentTime, isGroup);
            }
        }

        public delegate void OnReceiveTextEvent(string from, string to, string text, DateTime sentTime, bool isGroup);
        public event OnReceiveTextEvent onReceiveText;

        void protocol_onReceiveText(string from, string to, string text, DateTime sentTime, bool isGroup)
        {
            if (onReceiveText != null)
            {
                onReceiveText(from, to, text, sentTime, isGroup);
            }
        }

        public delegate void onDisconnectEvent(ShutdownEventArgs e);
        public event onDisconnectEvent onDisconnect;

        void amqpClient_onDisconnect(ShutdownEventArgs e)
        {
            if (onDisconnect != null)
            {
                onDisconnect(e);
            }
        }

        public delegate void onConsumeFinishEvent();
        public event onConsumeFinishEvent onConsumeFinish;

        void amqpClient_onConsumeFinish()
        {
            if (onConsumeFinish != null)
            {
                onConsumeFinish();
            }
        }

        /// <summary>
        /// Not re-raised as an event. The raw bytes go to Protocol, which raises onReceiveText,
        /// onRecevingFile or onReceiveFile instead, and queueName is dropped.
        /// </summary>
        void amqpClient_onConsume(string queueName, byte[] data)
        {
            protocol.passReceiveData(data);
        }

        public delegate void onConnectEvent(bool connected);
        public event onConnectEvent onConnect;
        void amqpClient_onConnect(bool connected)
        {
            if (onConnect != null)
            {
                onConnect(connected);
            }
        }

        public void dispose()
        {
            amqpClient.disconnect();
            amqpClient.dispose();
        }

        public void connect()
        {
            amqpClient.connect();
        }
        public void disconnect()
        {
            amqpClient.disconnect();
        }
        /// <summary>
        /// Example: with userID "u1" and the default project, queue "schoolbox.u1" is bound to
        /// topic exchange "schoolbox" under key "u1". Messages published there with routing key
        /// "u1" land in that queue.
        /// </summary>
        public void startConsume(string userID)
        {
            amqpClient.startConsumeWithDirectBind(projectID,userID, projectID + "." + userID);
        }

        /// <summary>
        /// Returns the first 10 hex digits of a new GUID as the ID. The queue projectID.ID is
        /// declared and consumed but bound to nothing here, so it receives only what a sender binds
        /// or routes to it.
        /// </summary>
        public string startConsumeWithTempUser()
        {
            string userID = Guid.NewGuid().ToString("N").Substring(0, 10);
            amqpClient.startConsume(projectID + "." + userID);
            return userID;
        }

        /// <summary>
        /// Routes by userID on the project exchange. With withThread false it also declares that
        /// user's queue and binds it first.
        /// </summary>
        void sendRawData(string userID, byte[] data, bool withThread = true)
        {
            string eventKey = "";
            amqpClient.sendDataWithEvent(projectID + "." + userID, projectID,userID,data, eventKey, withThread);
        }

        /// <summary>
        /// The thread only calls Protocol.sendText, which starts another thread of its own. So this
        /// returns at once, and results come only through onSendTextFinish.
        /// </summary>
        public void sendText(string targetID, string myID, string text, bool isGroup = false)
        {
            System.Threading.Thread th = new System.Threading.Thread(delegate()
            {
            protocol.sendText(projectID, new string[] { targetID }, myID, text, isGroup);
            });
            th.Start();
        }

        /// <summary>
        /// Protocol publishes one copy per ID, each routed by that ID, and writes only the first ID
        /// into the packet's 'to' field.
        /// </summary>
        public void sendText(string[] targetID, string myID, string text, bool isGroup = false)
        {
            System.Threading.Thread th = new System.Threading.Thread(delegate()
            {
                protocol.sendText(projectID, targetID, myID, text, isGroup);
            });
            th.Start();
        }

        /// <summary>
        /// Protocol.sendFile starts yet another thread, so this returns before the file has even
        /// been opened.
        /// </summary>
        public void sendFile(string targetID, string myID, string filePath, string extraText , bool isGroup = false)
        {
            System.Threading.Thread th = new System.Threading.Thread(delegate()
            {
                protocol.sendFile(projectID, new string[] { targetID }, myID, filePath, extraText, isGroup);
            });
            th.Start();
        }

        /// <summary>
        /// All IDs receive the parts through one temporary fanout exchange per file, as built in
        /// Protocol.fileSendThread.
        /// </summary>
        public void sendFile(string[] targetID, string myID, string filePath, string extraText, bool isGroup = false)
        {
             System.Threading.Thread th = new System.Threading.Thread(delegate()
            {
                protocol.sendFile(projectID, targetID, myID, filePath, extraText, isGroup);
            });
             th.Start();
        }
    }
}
