/*
 * Tests feed packets built with Packet.createPacket straight into Protocol.passReceiveData and
 * check the events it raises, with no broker message involved. The Protocol wraps an AMQPClient
 * that is never connected. xUnit makes a new instance of the class for each test, so each test has
 * its own Protocol and handlers. The cases are text, a one-packet file, a file in parts arriving
 * out of order, an empty file, and readPacket's framing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Prilelix;
using Prilelix.Network;
using Xunit;

namespace Tests
{
    // What arrives, handed to the protocol without the broker.
    public class ProtocolTests
    {
        Protocol protocol = new Protocol(new AMQPClient("localhost", "/", 5672, "guest", "guest"));

        [Fact]
        public void TextRaisesOnReceiveTextWithItsSentTime()
        {
            List<string> got = new List<string>();
            // sendTimeStamp 1000 is expected to become one second after the Unix epoch in local
            // time, so the stamp is read as milliseconds. The date-like text in data must come
            // back unchanged.
            protocol.onReceiveText += (from, to, text, sentTime, isGroup) => got.Add(string.Join(" ", from, to, text, isGroup, sentTime == new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc).ToLocalTime()));
            protocol.passReceiveData(Packet.createPacket("{\"data\":\"안녕 2026-12-13T10:00:00\",\"from\":\"kim\",\"to\":\"lee\",\"isGroup\":true,\"type\":1,\"version\":1,\"sendTimeStamp\":1000}"));
            Assert.Equal(new[] { "kim lee 안녕 2026-12-13T10:00:00 True True" }, got);
        }

        [Fact]
        public void OnePieceFileIsWrittenToATempFile()
        {
            List<string> got = new List<string>();
            protocol.onReceiveFile += (from, to, fileName, filePath, extraText, sentTime, isGroup) =>
                got.Add(string.Join(" ", from, to, fileName, extraText, filePath.EndsWith("photo.png"), string.Join(",", File.ReadAllBytes(filePath))));
            // This is a type 2 packet whose body is the file. The event keeps fileName as sent,
            // with its folder, while filePath ends in photo.png and holds the bytes 1, 2 and 3.
            protocol.passReceiveData(Packet.createPacket("{\"data\":\"pictures/photo.png\",\"from\":\"kim\",\"to\":\"lee\",\"extraText\":\"look\",\"isGroup\":false,\"type\":2,\"sendTimeStamp\":0}", new byte[] { 1, 2, 3 }));
            Assert.Equal(new[] { "kim lee pictures/photo.png look True 1,2,3" }, got);
        }

        [Fact]
        public void PartsInAnyOrderGiveTheFileAfterTheLast()
        {
            int size = protocol.Get_FilePartSize();
            byte[] data = new byte[size * 2 + 10];
            new Random().NextBytes(data);
            string key = Guid.NewGuid().ToString("N");
            List<string> got = new List<string>();
            protocol.onRecevingFile += (from, to, fileName, nowIdx, totalcount, extraText, sentTime, isGroup) => got.Add(nowIdx + "/" + totalcount);
            protocol.onReceiveFile += (from, to, fileName, filePath, extraText, sentTime, isGroup) =>
                got.Add(fileName + " " + File.ReadAllBytes(filePath).SequenceEqual(data));

            // Parts are fed in the order 2, 0, 1. Each raises onRecevingFile with its own index as
            // it comes, and onReceiveFile fires only after the third, with the bytes joined in
            // index order. With size*2+10 bytes, the last part holds only 10. The fresh key ties
            // the three parts together.
            foreach (int index in new[] { 2, 0, 1 })
            {
                byte[] part = data.Skip(index * size).Take(size).ToArray();
                string header = "{\"fileName\":\"a.bin\",\"fileLength\":" + data.Length + ",\"filePartIndex\":" + index + ",\"filePartCount\":3,\"key\":\"" + key
                    + "\",\"type\":3,\"from\":\"kim\",\"to\":\"lee\",\"extraText\":\"\",\"isGroup\":false,\"sendTimeStamp\":0}";
                protocol.passReceiveData(Packet.createPacket(header, part));
            }
            Assert.Equal(new[] { "2/3", "0/3", "1/3", "a.bin True" }, got);

            // An empty file is sent as one part with no body.
            data = new byte[0];
            got.Clear();
            // filePartCount is 0 and the body is empty, yet one progress event 0/0 is still
            // expected, followed by the file, whose bytes equal the empty array.
            protocol.passReceiveData(Packet.createPacket("{\"fileName\":\"empty.bin\",\"fileLength\":0,\"filePartIndex\":0,\"filePartCount\":0,\"key\":\"" + Guid.NewGuid().ToString("N")
                + "\",\"type\":3,\"from\":\"kim\",\"to\":\"lee\",\"extraText\":\"\",\"isGroup\":false,\"sendTimeStamp\":0}", data));
            Assert.Equal(new[] { "0/0", "empty.bin True" }, got);
        }

        [Fact]
        public void ReadPacketRejectsUnframedInputAndGivesNoBodyWithoutOne()
        {
            string header;
            byte[] body;
            // Plain UTF-8 of a header, a control character and a body is not read as a packet, so
            // readPacket gives false.
            Assert.False(Packet.readPacket(Encoding.UTF8.GetBytes("{}\u0003body"), out header, out body));

            // A packet made from a header alone reads back with that exact header and a null body,
            // not an empty array.
            Assert.True(Packet.readPacket(Packet.createPacket("{\"type\":1}"), out header, out body));
            Assert.Equal("{\"type\":1}", header);
            Assert.Null(body);
        }
    }
}
