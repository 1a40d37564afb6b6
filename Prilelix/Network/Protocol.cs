/*
 * Encodes and decodes the JSON messages carried over AMQPClient and turns them into text and file
 * events. Outgoing text becomes one framed packet of type 1. An outgoing file is cut into
 * filePartSize chunks sent as type 3 packets through a temporary fanout exchange. passReceiveData
 * raises events for type 1 and 2 directly. It writes type 3 parts into a temp file named by the
 * sender's key, which carries a trailing table of one byte per part. Once every part has arrived,
 * the file is moved and announced. Each publish is registered under a random key so that
 * amqpClient_onSendResult can raise the matching finish event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prilelix.Network;
using System.Net.Json;
using System.Timers;
using System.Threading;
using RabbitMQ.Client;

namespace Prilelix.Network
{
    class Protocol
    {
        AMQPClient amqpClient;

        /// <summary>
        /// Pending sends keyed by the 10-character event key given to AMQPClient. An entry is
        /// removed on its first result, so a key raises at most one finish event. Both dictionaries
        /// are shared across threads and locked on themselves.
        /// </summary>
        Dictionary<string, JsonObjectCollection> sendTextEventKey = new Dictionary<string, JsonObjectCollection>();
        Dictionary<string, JsonObjectCollection> sendFileEventKey = new Dictionary<string, JsonObjectCollection>();

        public Protocol(AMQPClient amqpClient)
        {
            amqpClient.onSendResult += new AMQPClient.onSendResultEvent(amqpClient_onSendResult);
            this.amqpClient = amqpClient;
        }

        
        /// <summary>
        /// Static, so Set_FilePartSize changes the chunk size for every Protocol in the process.
        /// Sender and receiver must agree on it, because the receiver places part i at offset i *
        /// filePartSize (102,400 bytes by default).
        /// </summary>
        static int filePartSize = 102400;


        public void Set_FilePartSize(int _value)
        {
            Protocol.filePartSize = _value;
        }

        public int Get_FilePartSize()
        {
            return Protocol.filePartSize;
        }
        static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Milliseconds since the Unix epoch in UTC, the form of sendTimeStamp. passReceiveData
        /// turns it back with AddMilliseconds and ToLocalTime.
        /// </summary>
        static long currentTimeMillis()
        {
            return (long)((DateTime.UtcNow - Jan1st1970).TotalMilliseconds);
        }

        /// <summary>
        /// Raised from AMQPClient's threads and also called directly by sendText's catch; a key
        /// found in neither table is ignored. The finish events take from, to and the text or part
        /// details from the stored JSON, not from the send result.
        /// </summary>
        void amqpClient_onSendResult(string eventKey, bool result)
        {
            lock (sendTextEventKey)
            {
                if (sendTextEventKey.ContainsKey(eventKey))
                {
                    if (onSendTextFinish != null)
                    {
                        JsonObjectCollection response = sendTextEventKey[eventKey];
                        onSendTextFinish((String)response["from"].GetValue(),(String)response["to"].GetValue(),result,(String)response["data"].GetValue(),((JsonBooleanValue)response["isGroup"]).Value.Value);
                    }
                    sendTextEventKey.Remove(eventKey);
                }
            }
            
            lock (sendFileEventKey)
            {
                if (sendFileEventKey.ContainsKey(eventKey))
                {
                    if (onSendFileFinish != null)
                    {
                        JsonObjectCollection response = sendFileEventKey[eventKey];
                        onSendFileFinish((String)response["from"].GetValue(), (String)response["to"].GetValue(), result,(int)((JsonNumericValue)response["filePartIndex"]).Value,(int)((JsonNumericValue)response["filePartCount"]).Value,(String)response["fileName"].GetValue(),
                            ((JsonBooleanValue)response["isGroup"]).Value.Value
                            );
                    }
                    sendFileEventKey.Remove(eventKey);
                }
            }
        }

        public delegate void OnSendFile(string from, string to, bool result, int sendingIdx, int totalCnt, string fileName, bool isGroup);
        public event OnSendFile onSendFileFinish;
        public delegate void OnSendText(string from, string to, bool result, string text, bool isGroup);
        public event OnSendText onSendTextFinish;
        public delegate void OnReceiveTextEvent(string from, string to, string text, DateTime sentTime, bool isGroup);
        public event OnReceiveTextEvent onReceiveText;
        public delegate void OnReceiveFileEvent(string from, string to, string fileName, string filePath, String extraText, DateTime sentTime,bool isGroup);
        public event OnReceiveFileEvent onReceiveFile;
        public delegate void OnRecevingFileEvent(string from, string to, string fileName, int nowIdx, int totalcount, String extraText, DateTime sentTime, bool isGroup);
        public event OnRecevingFileEvent onRecevingFile;

        /// <summary>
        /// Returns silently when readPacket rejects the frame. Malformed JSON or a missing field
        /// throws out of this method up to HandleBasicDeliver, where the ack is then skipped.
        /// </summary>
        public void passReceiveData(byte[] data)
        {
            string headerData;
            byte[] extraData;
            if (Packet.readPacket(data, out headerData, out extraData))
            {
                if (extraData == null) extraData = new byte[0]; // an empty file's part has no body
                JsonTextParser parser = new JsonTextParser();
                JsonObjectCollection collection = (JsonObjectCollection)parser.Parse(headerData);
                long sendtimestamp = (long)(((JsonNumericValue)collection["sendTimeStamp"]).Value);
                DateTime sendTime = Jan1st1970.AddMilliseconds(sendtimestamp).ToLocalTime(); 

                if (((JsonNumericValue)collection["type"]).Value == 1) //text message
                {
                    if (onReceiveText != null)
                    {
                        onReceiveText((String)collection["from"].GetValue(), (String)collection["to"].GetValue(), (String)collection["data"].GetValue(), sendTime, ((JsonBooleanValue)collection["isGroup"]).Value.Value);
                    }
                }
                else if (((JsonNumericValue)collection["type"]).Value == 2) //file
                {
                    // The new GUID prefix keeps two received files of the same name from
                    // overwriting each other, and GetFileName strips any directory part from
                    // 'data'.
                    string tempFilePath = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + System.IO.Path.GetFileName((String)collection["data"].GetValue());

                    System.IO.File.WriteAllBytes(tempFilePath, extraData);

                    if (onReceiveFile != null)
                    {
                        onReceiveFile((String)collection["from"].GetValue(), (String)collection["to"].GetValue(), (String)collection["data"].GetValue(), tempFilePath, (String)collection["extraText"].GetValue(), sendTime, ((JsonBooleanValue)collection["isGroup"]).Value.Value);
                    }
                } //type 3 이후메시지
                else if (((JsonNumericValue)collection["type"]).Value == 3)
                {
                    string fileName = (String)collection["fileName"].GetValue();
                    long fileLength = (long)(((JsonNumericValue)collection["fileLength"]).Value);
                    int filePartIndex = (int)(((JsonNumericValue)collection["filePartIndex"]).Value);
                    int filePartCount = (int)(((JsonNumericValue)collection["filePartCount"]).Value);
                    string key = (String)collection["key"].GetValue();
                    // Every part of one transfer carries the same sender key, so all of them write
                    // into this one temp file.
                    string tempFilePath = System.IO.Path.GetTempPath()+System.IO.Path.GetFileName(key);

                    System.IO.FileStream fs = null;
                    bool fileComplete = true;
                    try
                    {
                        if (!System.IO.File.Exists(tempFilePath))
                        {
                            // A new file holds fileLength content bytes followed by filePartCount
                            // zero bytes, one per part. Example: 250,000 bytes in 102,400-byte
                            // parts gives 3 parts, a 250,003-byte file and a table starting at
                            // offset 250,000.
                            System.IO.FileOptions options = System.IO.FileOptions.RandomAccess;
                            fs = System.IO.File.Create(tempFilePath, filePartSize, options);
                            fs.SetLength(fileLength + filePartCount);                       
                            fs.Seek(fileLength, System.IO.SeekOrigin.Begin);
                            fs.Write(new byte[filePartCount], 0, filePartCount);

                        }
                        else
                        {
                            fs = System.IO.File.Open(tempFilePath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
                        }

                        // The long cast keeps the offset from overflowing int. At the default
                        // size, part 20,972 already starts past 2,147,483,647.
                        fs.Seek((long)filePartIndex * filePartSize, System.IO.SeekOrigin.Begin);
                        fs.Write(extraData, 0, extraData.Length);
                        // Marks this part's slot in the trailing table as received.
                        fs.Seek(fileLength + filePartIndex, System.IO.SeekOrigin.Begin);
                        fs.WriteByte(0x01);


                        // The whole table is scanned each time, so completion does not depend on
                        // arrival order, and a part delivered twice only rewrites the same bytes
                        // and slot.
                        byte[] readBuffer = new byte[filePartCount];
                        fs.Seek(fileLength, System.IO.SeekOrigin.Begin);
                        fs.Read(readBuffer, 0, filePartCount);
                        for (int i = 0; i < filePartCount; i++)
                        {
                            if (readBuffer[i] != 0x01)
                            {
                                fileComplete = false;
                                break;
                            }
                        }

                        if (fileComplete)
                        {
                            // Truncating drops the table, so the finished file holds only its
                            // content bytes.
                            fs.SetLength(fileLength);
                        }
                        fs.Flush();
                    }
                    finally
                    {
                        if (fs != null) fs.Close();
                    }
                    

                    // Raised for every part, including the last, before any completion event.
                    if (onRecevingFile != null)
                    {
                        onRecevingFile((String)collection["from"].GetValue(), (String)collection["to"].GetValue(), fileName, filePartIndex, filePartCount, (String)collection["extraText"].GetValue(), sendTime, ((JsonBooleanValue)collection["isGroup"]).Value.Value);
                    }

                    if (fileComplete)
                    {
                        // Moving frees the key-named temp path. It also gives the finished file a
                        // GUID-prefixed name built from the sender's fileName, the same naming
                        // type 2 uses.
                        string newFilePath = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + System.IO.Path.GetFileName(fileName);
                        System.IO.File.Move(tempFilePath, newFilePath);
                        if (onReceiveFile != null)
                        {
                            onReceiveFile((String)collection["from"].GetValue(), (String)collection["to"].GetValue(), fileName, newFilePath, (String)collection["extraText"].GetValue(), sendTime, ((JsonBooleanValue)collection["isGroup"]).Value.Value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs on its own thread. The packet is registered before publishing because SendMQMessage
        /// with false raises the result during the call. Every target shares one key, so the first
        /// result removes the entry and only one onSendTextFinish fires for all targets.
        /// </summary>
        public void sendText(string projectID, string[] targetID, string from, string str,bool isGroup = false)
        {
            System.Threading.Thread th = new System.Threading.Thread(delegate()
            {
                string key = "";
                try
                {
                    JsonObjectCollection textPacket = new JsonObjectCollection();
                    textPacket.Add(new JsonStringValue("data", str));
                    textPacket.Add(new JsonStringValue("from", from));
                    textPacket.Add(new JsonStringValue("to", targetID[0]));
                    textPacket.Add(new JsonBooleanValue("isGroup", isGroup));
                    textPacket.Add(new JsonNumericValue("type", 1));//1: text , 2: file
                    textPacket.Add(new JsonNumericValue("version", 1));
                    textPacket.Add(new JsonNumericValue("sendTimeStamp", currentTimeMillis()));
                    key = Guid.NewGuid().ToString("N").Substring(0, 10);
                    lock (sendTextEventKey)
                    {
                        sendTextEventKey[key] = textPacket;
                    }
                    // sendMQData locks the same object again, which Monitor allows on the same
                    // thread, so the channel stays held until every target has been published.
                    lock (amqpClient.channel)
                    {
                        foreach (string userID in targetID)
                        {
                            // Publishes to the project exchange with the target ID as routing key,
                            // which matches the binding that GPushWrapper.startConsume makes for
                            // that user.
                            amqpClient.SendMQMessage(projectID + "." + targetID[0], projectID, userID, Packet.createPacket(textPacket.ToString(), null), key, false);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Failures go through the same path as a broker result, so a registered send
                    // ends with onSendTextFinish reporting false.
                    amqpClient_onSendResult(key, false);
                }
            });
            th.Start();
        }

        /// <summary>
        /// Exceptions from fileSendThread, such as a missing file, are swallowed here, so the
        /// caller gets no finish event for them.
        /// </summary>
        public void sendFile(string projectID, string[] targetID, string from, string filePath, string extraText, bool isGroup = false)
        {
            System.Threading.Thread th = new System.Threading.Thread(delegate()
            {
                try
                {
                    fileSendThread(amqpClient, projectID, targetID, from, filePath, extraText, isGroup);
                }
                catch (Exception e)
                {
                }
            });
            th.Start();
        }
        /// <summary>
        /// Declares a non-durable fanout exchange under a random name, then declares each target's
        /// queue and binds it there. It publishes every part and deletes the exchange in finally,
        /// whether or not sending succeeded. For a group, the parts go instead to the exchange
        /// named projectID + "." + targetID[0].
        /// </summary>
        private void fileSendThread(AMQPClient amqpClient, string projectID, string[] targetID, string myID, string filePath, string extraText, bool isGroup = false)
        {
            //targetID는 개인의 id 또는 Group의 id..
            string fileName = System.IO.Path.GetFileName(filePath);
            System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
            long fileLength = fi.Length;

            byte[] buffer = new byte[Protocol.filePartSize];
            System.IO.FileStream fs = System.IO.File.OpenRead(filePath);
            int len = 10;
            // eventKey is shared by all parts and becomes the 'key' field that the receiver uses
            // to name its temp file. The exchange name is a separate random value.
            string eventKey = Guid.NewGuid().ToString("N").Substring(0, len);
            string exchangeName = Guid.NewGuid().ToString("N").Substring(0, len);

            try
            {
                //create random echange 
                lock (amqpClient.channel)
                {
                    // A fanout exchange ignores routing keys, so the empty binding key below still
                    // delivers every part to every bound queue.
                    amqpClient.channel.ExchangeDeclare(exchangeName, "fanout"); //임시 익스체인지
                    foreach (String userID in targetID)
                    {
                        amqpClient.channel.QueueDeclare(projectID + "." + userID, true, false, false, AMQPClient.ququeArgs);
                        amqpClient.channel.QueueBind(projectID + "." + userID, exchangeName, "");
                    }
                }
                
                

                // The i == 0 term makes an empty file still send one part, with index 0 and count
                // 0, which the receiver treats as complete at once.
                for (long i = 0; i < fileLength || i == 0; i += Protocol.filePartSize)
                {
                    JsonObjectCollection filePacket = new JsonObjectCollection();

                    filePacket.Add(new JsonNumericValue("version", 1));
                    filePacket.Add(new JsonStringValue("fileName", System.IO.Path.GetFileName(fileName)));
                    filePacket.Add(new JsonNumericValue("fileLength", fileLength));
                    filePacket.Add(new JsonNumericValue("filePartIndex", i / Protocol.filePartSize));
                    filePacket.Add(new JsonStringValue("to", targetID[0]));
                    filePacket.Add(new JsonBooleanValue("isGroup", isGroup));
                    // Ceiling division. Example: 250,000 / 102,400 = 2, plus 1 gives 3. For
                    // exactly 204,800 bytes the remainder is 0 and the count drops to 2.
                    int cnt = (int)(fileLength / Protocol.filePartSize + 1);
                    if (fileLength % Protocol.filePartSize == 0) cnt -= 1;
                    filePacket.Add(new JsonNumericValue("filePartCount",cnt));
                    filePacket.Add(new JsonStringValue("key", eventKey));
                    filePacket.Add(new JsonNumericValue("type", 3));
                    filePacket.Add(new JsonStringValue("from", myID));
                    filePacket.Add(new JsonStringValue("extraText", extraText));
                    filePacket.Add(new JsonNumericValue("sendTimeStamp", currentTimeMillis()));
                    int readBytes = fs.Read(buffer, 0, Protocol.filePartSize);
   
                    // On a short read the buffer is shrunk, so the packet body is exactly
                    // readBytes long; partLength records the same count.
                    if (Protocol.filePartSize != readBytes)
                        Array.Resize(ref buffer, readBytes);
                    filePacket.Add(new JsonNumericValue("partLength", readBytes));
                    
                    // Each part gets its own result key, so onSendFileFinish fires once per part
                    // with that part's index.
                    string key = Guid.NewGuid().ToString("N").Substring(0, len);
                    lock (sendFileEventKey)
                    {
                        sendFileEventKey.Add(key, filePacket);
                    }
                    // withThread false publishes on this thread, so parts go out in order and each
                    // result arrives before the next read. It also declares projectID.targetID[0]
                    // and binds it to the chosen exchange with an empty routing key.
                    amqpClient.sendDataWithEvent(projectID + "." + targetID[0], isGroup ? projectID + "." + targetID[0] : exchangeName, "", Packet.createPacket(filePacket.ToString(), buffer), key, false);
                }
            }
            finally
            {
                fs.Close();

                // Deleting the exchange after the last publish leaves the messages already routed
                // to the bound queues in place.
                lock (amqpClient.channel)
                {
                    amqpClient.channel.ExchangeDelete(exchangeName);
                }
            }
        }
    }
}
