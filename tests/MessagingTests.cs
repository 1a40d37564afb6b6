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
        public void TextReachesEachTargetWithSenderAndText()
        {
            string first = Broker.NewID(), second = Broker.NewID(), sender = Broker.NewID();
            CountdownEvent arrived = new CountdownEvent(2);
            List<string> got = new List<string>();
            GPushWrapper firstClient = Broker.Connect(), secondClient = Broker.Connect(), sending = Broker.Connect();
            firstClient.onReceiveText += (from, to, text, sentTime, isGroup) => { lock (got) got.Add("1 " + from + " " + to + " " + text + " " + isGroup); arrived.Signal(); };
            secondClient.onReceiveText += (from, to, text, sentTime, isGroup) => { lock (got) got.Add("2 " + from + " " + text); arrived.Signal(); };
            firstClient.startConsume(first);
            secondClient.startConsume(second);
            Broker.WaitForConsumer(first);
            Broker.WaitForConsumer(second);

            CountdownEvent finished = new CountdownEvent(1);
            bool sent = false;
            sending.onSendTextFinish += (from, to, result, text, isGroup) => { sent = result; finished.Signal(); };
            sending.sendText(new[] { first, second }, sender, "안녕 \"hello\"");
            Broker.Wait(arrived);
            Broker.Wait(finished);

            Assert.True(sent);
            Assert.Equal(new[] { "1 " + sender + " " + first + " 안녕 \"hello\" False", "2 " + sender + " 안녕 \"hello\"" }, got.OrderBy(g => g));
            firstClient.dispose();
            secondClient.dispose();
            sending.dispose();
        }
    }
}
