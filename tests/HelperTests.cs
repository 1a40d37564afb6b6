/*
 * Unit tests for static helpers: hashing, HTTP GET and POST against a local HttpListener, taking a
 * file name from a path, listing files by pattern, and angles. The HTTP test runs its own server
 * thread on a port from Broker.FreePort.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using Elratro;
using Prilelix;
using Xunit;

namespace Tests
{
    public class HelperTests
    {
        [Fact]
        public void ComputeHashIsLowercaseHexSha256OfUtf8()
        {
            Assert.Equal("e8f817f346d1d411cc59d5bdda64fab3763890e1f0f8f4c15805cf78874d68bf", Encrypt.computeHash("안녕"));
        }

        [Fact]
        public void HttpGetAndPostGiveTheTrimmedBody()
        {
            string prefix = "http://127.0.0.1:" + Broker.FreePort() + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            string posted = null;
            // The server thread answers exactly two requests and then ends, so Join returns. It
            // pads each answer with leading spaces and a CRLF, so the assertions show that both
            // helpers trim the body.
            Thread server = new Thread(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext context = listener.GetContext();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    if (context.Request.HttpMethod == "POST")
                        posted = context.Request.ContentType + " " + body;
                    byte[] answer = System.Text.Encoding.UTF8.GetBytes("  " + context.Request.HttpMethod + " answer\r\n");
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    // The response is closed only after posted is set, so HttpPost cannot return
                    // before the POST body is stored.
                    context.Response.Close();
                }
            });
            server.Start();

            Assert.Equal("GET answer", HTTPComm.HttpGet(prefix + "get"));
            Assert.Equal("POST answer", HTTPComm.HttpPost(prefix + "post", "name=kim&age=3"));
            Assert.Equal("application/x-www-form-urlencoded name=kim&age=3", posted);
            server.Join();
            listener.Stop();
        }

        [Fact]
        public void GetFileNameTakesWhatFollowsTheLastSlash()
        {
            Assert.Equal("c.png", Function.GetFileName("http://host/a/c.png"));
            Assert.Equal("c.png", Function.GetFileName("c.png"));
        }

        [Fact]
        public void GetFilesMatchesEachPatternAndSorts()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string name in new[] { "b.png", "a.jpg", "c.png", "d.txt" })
                File.WriteAllText(Path.Combine(folder, name), name);

            // Two patterns are joined by a bar, and d.txt matches neither. The expected order
            // a.jpg, b.png, c.png shows that results from both patterns are merged and sorted by
            // name rather than grouped pattern by pattern.
            string[] files = Function.GetFiles(folder, "*.png|*.jpg", SearchOption.TopDirectoryOnly);
            Assert.Equal(new[] { "a.jpg", "b.png", "c.png" }, Array.ConvertAll(files, Path.GetFileName));
        }

        [Fact]
        public void AnglesAreInDegreesFromZeroTo360()
        {
            // From (0,0), the point (1,-1) is expected at 315 degrees by getAngle, and (1,0) at
            // 180 degrees by getAngleTop. The trailing 9 is the decimal precision Assert.Equal
            // compares to.
            Assert.Equal(315, Function.getAngle(0, 0, 1, -1), 9);
            Assert.Equal(180, Function.getAngleTop(0, 0, 1, 0), 9);
        }
    }
}
