/*
 * Integration tests drive GPushWrapper against a RabbitMQ broker on localhost through the Broker
 * helpers. A typical test connects, starts consuming as a fresh user ID and waits until the broker
 * reports a consumer on that user's queue before sending. Results arrive through wrapper events on
 * other threads. Handlers therefore add to lists under a lock and count down CountdownEvents,
 * which the test waits on before asserting. SendFileAndCheck is shared by the direct, temp-user
 * and group file tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Prilelix;
using RabbitMQ.Client;
using Xunit;

namespace Tests
{
    public class MessagingTests
    {
        [Fact]
        public void ConnectAnswersTrueFromTheBrokerAndFalseWhereNoneListens()
        {
            Broker.Connect().dispose();

            // FreePort gives a port that was just closed, so nothing listens there. The second
            // client reaches the broker on 5672 but passes "wrong" as its last credential.
            GPushWrapper client = new GPushWrapper("127.0.0.1", "/", Broker.FreePort());
            GPushWrapper wrongPassword = new GPushWrapper("localhost", "/", 5672, Broker.Product, "guest", "wrong");
            List<bool> results = new List<bool>();
            CountdownEvent answered = new CountdownEvent(2);
            client.onConnect += connected => { lock (results) results.Add(connected); answered.Signal(); };
            wrongPassword.onConnect += connected => { lock (results) results.Add(connected); answered.Signal(); };
            client.connect();
            wrongPassword.connect();
            Broker.Wait(answered);
            // Both answers must be false, so the order in which the two callbacks ran does not
            // affect this comparison.
            Assert.Equal(new[] { false, false }, results);
        }

        [Fact]
        public void TextReachesEachTargetWithSenderAndText()
        {
            string first = Broker.NewID(), second = Broker.NewID(), sender = Broker.NewID();
            CountdownEvent arrived = new CountdownEvent(2);
            List<string> got = new List<string>();
            GPushWrapper firstClient = Broker.Connect(), secondClient = Broker.Connect(), sending = Broker.Connect();
            // Only the first handler records to and isGroup, so the two expected strings differ in
            // shape. The leading 1 or 2 keeps them apart after sorting.
            firstClient.onReceiveText += (from, to, text, sentTime, isGroup) => { lock (got) got.Add("1 " + from + " " + to + " " + text + " " + isGroup); arrived.Signal(); };
            secondClient.onReceiveText += (from, to, text, sentTime, isGroup) => { lock (got) got.Add("2 " + from + " " + text); arrived.Signal(); };
            firstClient.startConsume(first);
            secondClient.startConsume(second);
            Broker.WaitForConsumer(first);
            Broker.WaitForConsumer(second);

            CountdownEvent finished = new CountdownEvent(1);
            bool sent = false;
            sending.onSendTextFinish += (from, to, result, text, isGroup) => { sent = result; finished.Signal(); };
            // One call sends to both targets. The text mixes Korean characters with escaped
            // quotes, so the assertion also checks that these survive the round trip.
            // onSendTextFinish is expected once for the whole call, since finished counts one.
            sending.sendText(new[] { first, second }, sender, "안녕 \"hello\"");
            Broker.Wait(arrived);
            Broker.Wait(finished);

            Assert.True(sent);
            // The two clients' handlers may run in either order, so got is sorted first, putting
            // the "1 ..." entry ahead of "2 ...".
            Assert.Equal(new[] { "1 " + sender + " " + first + " 안녕 \"hello\" False", "2 " + sender + " 안녕 \"hello\"" }, got.OrderBy(g => g));
            firstClient.dispose();
            secondClient.dispose();
            sending.dispose();
        }

        [Fact]
        public void FileInPartsArrivesWhole()
        {
            GPushWrapper client = Broker.Connect();
            string userID = Broker.NewID();
            client.startConsume(userID);
            Broker.WaitForConsumer(userID);
            SendFileAndCheck(client, userID, false);
            client.dispose();

            // Without a connection the send fails in its own thread, leaving the process up and the file free.
            string path = Path.GetTempFileName();
            new GPushWrapper("localhost", "/").sendFile(userID, "sender", path, "");
            // The second gives the send thread time to fail. Opening with FileShare.None then
            // throws if anything still holds the file.
            Thread.Sleep(1000);
            using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }

        [Fact]
        public void TempUserConsumesItsQueue()
        {
            GPushWrapper client = Broker.Connect();
            string userID = client.startConsumeWithTempUser();
            // The returned ID is the user the client now consumes as, and the test sends to it
            // without calling WaitForConsumer first.
            Assert.Equal(10, userID.Length);
            SendFileAndCheck(client, userID, false);
            client.dispose();
        }

        [Fact]
        public void GroupFileReachesEachMember()
        {
            string group = Broker.NewID(), member = Broker.NewID(), other = Broker.NewID();
            GPushWrapper client = Broker.Connect();
            client.startConsume(member);
            Broker.WaitForConsumer(member);
            // The push server keeps the group's exchange and binds its members' queues to it.
            using (IConnection connection = Broker.Open())
            using (IModel model = connection.CreateModel())
            {
                // Arguments are durable false and auto-delete true: a fanout exchange that copies
                // each message to every bound queue.
                model.ExchangeDeclare(Broker.Product + "." + group, "fanout", false, true, null);
                // Nothing consumes other's queue, so the messages fanned out to it stay there and
                // can be counted afterwards.
                model.QueueDeclare(Broker.Product + "." + other, true, false, false, AMQPClient.ququeArgs);
                model.QueueBind(Broker.Product + "." + member, Broker.Product + "." + group, "");
                model.QueueBind(Broker.Product + "." + other, Broker.Product + "." + group, "");
            }

            SendFileAndCheck(client, group, true);
            // The file goes out as three parts, so the unconsumed member's queue must hold exactly
            // three messages.
            Broker.WaitForQueue(other, queue => queue.MessageCount == 3);
            client.dispose();
        }

        // Sends a file of three parts to targetID and checks what the client, consuming as its target, gets.
        static void SendFileAndCheck(GPushWrapper client, string targetID, bool isGroup)
        {
            // The data is two blocks of 102400 bytes plus 5000 more, and the assertions below
            // expect it to travel as exactly three parts.
            byte[] data = new byte[102400 * 2 + 5000];
            new Random().NextBytes(data);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(path, data);

            List<string> parts = new List<string>(), sentParts = new List<string>(), files = new List<string>();
            // received counts the single assembled file, while sent counts one onSendFileFinish
            // per part.
            CountdownEvent received = new CountdownEvent(1), sent = new CountdownEvent(3);
            client.onRecevingFile += (from, to, fileName, nowIdx, totalcount, extraText, sentTime, group) => { lock (parts) parts.Add(nowIdx + "/" + totalcount); };
            client.onReceiveFile += (from, to, fileName, filePath, extraText, sentTime, group) =>
            {
                lock (files) files.Add(string.Join(" ", from, to, fileName, extraText, group, File.ReadAllBytes(filePath).SequenceEqual(data)));
                received.Signal();
            };
            client.onSendFileFinish += (from, to, result, sendingIdx, totalCnt, fileName, group) => { lock (sentParts) sentParts.Add(result + " " + sendingIdx + "/" + totalCnt); sent.Signal(); };
            client.sendFile(targetID, "sender", path, "extra", isGroup);
            Broker.Wait(received);
            Broker.Wait(sent);

            // Parts may be reported in any order, so both part lists are sorted before comparing.
            // The file event must fire exactly once with the sender, target, file name, extra
            // text, group flag and identical bytes.
            Assert.Equal(new[] { "0/3", "1/3", "2/3" }, parts.OrderBy(p => p));
            Assert.Equal(new[] { string.Join(" ", "sender", targetID, Path.GetFileName(path), "extra", isGroup, true) }, files);
            Assert.Equal(new[] { "True 0/3", "True 1/3", "True 2/3" }, sentParts.OrderBy(p => p));
        }

        [Fact]
        public void DisconnectEndsTheConsumerAndTheConnection()
        {
            GPushWrapper client = Broker.Connect();
            string userID = Broker.NewID();
            client.startConsume(userID);
            Broker.WaitForConsumer(userID);
            CountdownEvent consumeFinished = new CountdownEvent(1), disconnected = new CountdownEvent(1);
            // disconnect must raise both onConsumeFinish for the running consumer and onDisconnect
            // for the connection, and each is waited for separately.
            client.onConsumeFinish += () => consumeFinished.Signal();
            client.onDisconnect += e => disconnected.Signal();
            client.disconnect();
            Broker.Wait(consumeFinished);
            Broker.Wait(disconnected);
        }
    }
}
