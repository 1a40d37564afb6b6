/*
 * Performs blocking HTTP requests and returns the whole response body as a trimmed string. HttpGet
 * sends a plain GET. HttpPost sends Parameters as a form-encoded body with an exact
 * Content-Length. The using blocks dispose the response even if reading throws. Non-success status
 * codes surface as a WebException from GetResponse, not as a returned body.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace Prilelix
{
    class HTTPComm
    {
        

        public static string HttpGet(string URI)
        {
            WebRequest req = WebRequest.Create(URI);
            using (WebResponse resp = req.GetResponse())
            using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
            {
                return sr.ReadToEnd().Trim();
            }
        }

        public static string HttpPost(string URI, string Parameters)
        {
            System.Net.WebRequest req = System.Net.WebRequest.Create(URI);
            //Add these, as we're doing a POST
            req.ContentType = "application/x-www-form-urlencoded";
            req.Method = "POST";
            //We need to count how many bytes we're sending.
            //Post'ed Faked Forms should be name=value&
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(Parameters);
            // ASCII turns any non-ASCII character into '?', so Parameters must already be
            // URL-encoded. The byte count then equals the character count.
            req.ContentLength = bytes.Length;
            using (System.IO.Stream os = req.GetRequestStream())
            {
                os.Write(bytes, 0, bytes.Length); //Push it out there
            }
            using (System.Net.WebResponse resp = req.GetResponse())
            {
                if (resp == null) return null;
                using (System.IO.StreamReader sr = new System.IO.StreamReader(resp.GetResponseStream()))
                {
                    return sr.ReadToEnd().Trim();
                }
            }
        }
    }
}
