/*
 * Wraps a RabbitMQ connection and one shared channel behind events, so callers can connect,
 * consume and publish without blocking. Connect, disconnect, each consumer setup and each threaded
 * send run on a new thread and report back through onConnect, onDisconnect, onConsume,
 * onConsumeFinish and onSendResult. Every part uses the public channel field, and most calls on it
 * first lock that channel object. So onConnect(true) must have fired before any consume or send.
 * Queues declared with the static ququeArgs have messages and idle queues that expire after two
 * weeks.
 */
using System;
using System.Collections.Generic;
using RabbitMQ.Client.Events;
using RabbitMQ.Client;

namespace Prilelix
{
    public class AMQPClient
    {
        /// <summary>
        /// Connection settings are captured by the constructor and read only when connectThread
        /// builds its ConnectionFactory.
        /// </summary>
        string hostName;
        string vhostName;
        int port;
        string username;
        string password;

        /// <summary>
        /// connection is the single socket. channel is the one model shared by every consumer and
        /// sender, and other classes lock on it before use. It is null until connectThread succeeds
        /// and again after disconnectThread.
        /// </summary>
        IConnection connection;
        public IModel channel;

        /// <summary>
        /// Passed to every QueueDeclare in the document, so a queue is always declared with the
        /// same arguments; RabbitMQ refuses a redeclare whose arguments differ from those of the
        /// existing queue.
        /// </summary>
        public static Dictionary<string, object> ququeArgs = new Dictionary<string, object>();

        static AMQPClient()
        {
             // 1000*60*60*24*7*2 = 1,209,600,000 ms, which still fits in an int (maximum
             // 2,147,483,647).
             ququeArgs["x-message-ttl"] = 1000 * 60 * 60 * 24 * 7 * 2; // 메시지 2주 뒤 메모리에서 delete
             // x-expires deletes the queue once it has gone unused, with no consumers and no
             // redeclare, for that same 1,209,600,000 ms.
             ququeArgs["x-expires"] = 1000 * 60 * 60 * 24 * 7 * 2;  // delete queue after TTL on TTL checked this time
        }

        public AMQPClient(string hostName, string vhostname, int port, string username, string password)
        {
            this.hostName = hostName;
            this.vhostName = vhostname;
            this.port = port;
            this.username = username;
            this.password = password;
        }

        public delegate void onConnectEvent(Boolean connected);
        public event onConnectEvent onConnect;

        public delegate void onDisconnectEvent(ShutdownEventArgs e);
        public event onDisconnectEvent onDisconnect;

        public delegate void onConsumeEvent(string queueName, byte[] data);
        public event onConsumeEvent onConsume;

        public delegate void onConsumeFinishEvent();
        public event onConsumeFinishEvent onConsumeFinish;

        /// <summary>
        /// eventKey is whatever the caller passed to a send, handed back unchanged so the result
        /// can be matched to its request.
        /// </summary>
        public delegate void onSendResultEvent(string eventKey, bool result);
        public event onSendResultEvent onSendResult;

        /// <summary>
        /// Runs on the thread started by connect. Any failure, such as an unreachable host or
        /// rejected credentials, is caught and reported as onConnect(false) instead of being
        /// thrown.
        /// </summary>
        void connectThread()
        {
            try
            {
                ConnectionFactory cf = new ConnectionFactory();
                cf.HostName = hostName;
                if (!string.IsNullOrEmpty(vhostName))
                    cf.VirtualHost = vhostName;
                cf.Port = port;
                cf.Password = password;
                cf.UserName = username;

                // Returns without raising onConnect when a connection is already open, so a
                // repeated connect() gives listeners no second callback.
                if (connection != null && connection.IsOpen) return;

                connection = cf.CreateConnection();

                // Forwards every later shutdown of this connection to onDisconnect, whether it
                // comes from disconnect or from the broker.
                connection.ConnectionShutdown += new EventHandler<ShutdownEventArgs>(connection_ConnectionShutdown);

                channel = connection.CreateModel();
                
                 if (onConnect != null)
                    {
                        onConnect(true);
                    }
            }
            catch (Exception e)
            {
                if (onConnect != null)
                {
                    onConnect(false);
                }
            }
        }

        void connection_ConnectionShutdown(object connection, ShutdownEventArgs reason)
        {
            if (onDisconnect != null)
            {
                onDisconnect(reason);
            }
        }
        /// <summary>
        /// Returns at once. The outcome arrives only through onConnect, raised on the worker thread
        /// and not on the caller's.
        /// </summary>
        public void connect()
        {
            System.Threading.Thread th = new System.Threading.Thread(connectThread);
            th.Start();
        }

        /// <summary>
        /// Only starts the threaded disconnect and does not wait for the close to complete.
        /// </summary>
        public void dispose()
        {
            disconnect();
        }

        /// <summary>
        /// Close errors, for example on a connection already closed, are swallowed. The finally
        /// clears both fields so connectThread's IsOpen check finds nothing and builds a new
        /// connection.
        /// </summary>
        void disconnectThread()
        {
            try
            {
                channel.Close();
                connection.Close();
            }
            catch (Exception e)
            {

            }
            finally
            {
                channel = null;
                connection = null;
            }
        }

        public void disconnect()
        {
            System.Threading.Thread th = new System.Threading.Thread(disconnectThread);
            th.Start();
        }

        /// <summary>
        /// Per-queue consumer. Its Thread method declares, optionally binds and subscribes the
        /// queue, after which the client library calls HandleBasicDeliver for each message.
        /// </summary>
        class ConsumeThread : IBasicConsumer
        {
            public AMQPClient amqpClient;
            public string queueName;
            public string exchangeName = null;
            public string routingKey;
            public IModel Model
            {
                get
                {
                    lock (amqpClient.channel)
                        return amqpClient.channel;
                }
            }

            public event EventHandler<ConsumerEventArgs> ConsumerCancelled;

            /// <summary>
            /// Broker cancel and consume confirmations are ignored; only deliveries and channel
            /// shutdown reach the AMQPClient events.
            /// </summary>
            public void HandleBasicCancel(string consumerTag)
            {
            }

            public void HandleBasicCancelOk(string consumerTag)
            {
            }

            public void HandleBasicConsumeOk(string consumerTag)
            {
            }

            /// <summary>
            /// ToArray copies the body into a new array that handlers may keep after this call
            /// returns. The ack comes only after onConsume returns, because BasicConsume used
            /// manual acks; if a handler throws, the ack is skipped.
            /// </summary>
            public void HandleBasicDeliver(string consumerTag, ulong deliveryTag, bool redelivered, string exchange, string routingKey, IBasicProperties properties, ReadOnlyMemory<byte> body)
            {
                if (amqpClient.onConsume != null)
                {
                    amqpClient.onConsume(queueName, body.ToArray());
                }
                lock (amqpClient.channel)
                {
                    // multiple = false acknowledges only this delivery tag, not earlier unacked
                    // ones.
                    amqpClient.channel.BasicAck(deliveryTag, false);
                }
            }

            /// <summary>
            /// A shutdown of the shared channel ends every consumer on it, so listeners may get one
            /// onConsumeFinish per started consumer.
            /// </summary>
            public void HandleModelShutdown(object model, ShutdownEventArgs reason)
            {
                if (amqpClient.onConsumeFinish != null)
                {
                    amqpClient.onConsumeFinish();
                }
            }

            /// <summary>
            /// Declares the queue durable, non-exclusive and not auto-deleted with ququeArgs, binds
            /// it only when an exchange was set, then subscribes with manual acks. All of this
            /// holds the channel lock so no publish interleaves on the shared channel.
            /// </summary>
            public void Thread()
            {
                try
                {
                    lock (amqpClient.channel)
                    {
                        amqpClient.channel.QueueDeclare(queueName, true, false, false, ququeArgs);
                        if (exchangeName != null)
                        {
                            amqpClient.channel.QueueBind(queueName, exchangeName, routingKey);
                        }
                        amqpClient.channel.BasicConsume(queueName, false, this);
                    }
                }
                catch (Exception e)
                {
                    // Any failure is reported through onConsumeFinish, including a declare refused
                    // because the existing queue has other arguments.
                    amqpClient.onConsumeFinish();
                }
            }
        }

        /// <summary>
        /// Declares and consumes the queue with no binding, so it receives only what is routed to
        /// that queue name by other means.
        /// </summary>
        public void startConsume(string queueName)
        {
            ConsumeThread th = new ConsumeThread();
            th.queueName = queueName;
            System.Threading.Thread thread = new System.Threading.Thread(th.Thread);

            // Setting amqpClient after the Thread object is built is fine, because only
            // thread.Start below runs the method.
            th.amqpClient = this;
            thread.Start();
        }

        /// <summary>
        /// The exchange is declared durable and of type topic on the caller's thread, so routingKey
        /// acts as a topic binding pattern. If connect has not succeeded yet, channel is null and
        /// lock throws ArgumentNullException here.
        /// </summary>
        public void startConsumeWithDirectBind(string exchangeName, string routingKey ,string queueName)
        {
            lock (channel)
            {
                channel.ExchangeDeclare(exchangeName, "topic", true);
            }

            ConsumeThread th = new ConsumeThread();
            th.queueName = queueName;
            System.Threading.Thread thread = new System.Threading.Thread(th.Thread);

            th.amqpClient = this;
            th.routingKey = routingKey;
            th.exchangeName = exchangeName;
            thread.Start();
        }

        /// <summary>
        /// Publishes one persistent message to exchageName with routingKey and reports the outcome
        /// under eventKey. Unlike sendData it declares nothing, so the message reaches only queues
        /// that are already bound.
        /// </summary>
        void sendMQData(string queueName, string exchageName, string routingKey, string eventKey,byte[] data, bool queueDeclare)
        {
            try
            {
                lock (channel)
                {
                    IBasicProperties messageProperty = channel.CreateBasicProperties();
                    // Persistent sets delivery mode 2, so durable queues keep the message across a
                    // broker restart.
                    messageProperty.Persistent = true;
                    channel.BasicPublish(exchageName, routingKey, messageProperty, data);
                }
                // Success only means BasicPublish returned without throwing. No publisher confirm
                // is requested, so it does not prove the broker stored the message.
                if (onSendResult != null)
                {
                    onSendResult(eventKey, true);
                }
            }
            catch (Exception e)
            {
                if (onSendResult != null)
                {
                    onSendResult(eventKey, false);
                }
            }
        }

        /// <summary>
        /// With queueDeclare set, the queue is declared durable with ququeArgs and bound by
        /// routingKey inside the same lock as the publish, so the binding exists before the message
        /// is routed.
        /// </summary>
        void sendData(string queueName,string exchageName, string routingKey, string eventKey, byte[] data,bool queueDeclare)
        {
            try
            {
                lock (channel)
                {
                    if (queueDeclare)
                    {
                        channel.QueueDeclare(queueName, true, false, false, ququeArgs);
                        channel.QueueBind(queueName, exchageName, routingKey);
                    }
                    IBasicProperties messageProperty = channel.CreateBasicProperties();
                    messageProperty.Persistent = true;
                    channel.BasicPublish(exchageName, routingKey, messageProperty, data);
                }
                if (onSendResult != null)
                {
                    onSendResult(eventKey, true);
                }
            }
            catch (Exception e)
            {
                if (onSendResult != null)
                {
                    onSendResult(eventKey, false);
                }
            }
        }

        /// <summary>
        /// withThread true publishes on a new thread and returns at once. False publishes on the
        /// caller's thread, so onSendResult has already fired when this returns.
        /// </summary>
        public void SendMQMessage(string queueName, string exchageName, string routingKey, byte[] data, string eventKey, bool withThread = true)
        {
            if (withThread)
            {
                System.Threading.Thread th = new System.Threading.Thread(() => sendMQData(queueName,exchageName, routingKey,eventKey,data, false));
                th.Start();
            }
            else
            {
                sendMQData(queueName, exchageName, routingKey, eventKey, data, true);
            }
        }
        /// <summary>
        /// Only the synchronous path passes queueDeclare true, so only it declares and binds the
        /// queue before publishing; the threaded path publishes straight to the exchange.
        /// </summary>
        public void sendDataWithEvent(string queueName,string exchageName, string routingKey, byte[] data, string eventKey, bool withThread = true)
        {
            if (withThread)
            {
                System.Threading.Thread th = new System.Threading.Thread(() => sendData(queueName,exchageName, routingKey,eventKey,data, false));
                th.Start();
            }
            else
            {
                sendData(queueName, exchageName, routingKey, eventKey, data, true);
            }
        }
    }
}
