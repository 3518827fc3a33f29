/*
 * Sends blocking HTTP POST and GET requests with HttpWebRequest and returns the response body
 * decoded as UTF-8. POST sends postDataStr as a form-encoded body and uses the static cookie
 * container on every call, so cookies a server sets are sent back on later posts. GET appends
 * postDataStr as the query string and attaches no cookies.
 */
using System.IO;
using System.Net;
using System.Text;

namespace Common
{
    public class HttpHelper
    {
        /// <summary>
        /// Shared by every Post in the process and never cleared here.
        /// </summary>
        public static CookieContainer cookie = new CookieContainer();

        public static string Post(string Url, string postDataStr)
        {
            HttpWebRequest request = (HttpWebRequest) WebRequest.Create(Url);
            request.Method = "POST";
            // postDataStr is sent as given, so the caller must already have URL-encoded it, e.g.
            // 'a=1&b=x%20y'.
            request.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must equal the UTF-8 byte count, not the char count, and the writer
            // adds no byte order mark, or the write fails.
            request.ContentLength = Encoding.UTF8.GetByteCount(postDataStr);
            request.CookieContainer = cookie;
            Stream myRequestStream = request.GetRequestStream();
            StreamWriter myStreamWriter = new StreamWriter(myRequestStream, new UTF8Encoding(false));
            myStreamWriter.Write(postDataStr);
            // Closing the writer flushes the body and closes the request stream, which must happen
            // before GetResponse.
            myStreamWriter.Close();


            // A non-success status code makes GetResponse throw WebException, so no body is
            // returned for it.
            HttpWebResponse response = (HttpWebResponse) request.GetResponse();

            response.Cookies = cookie.GetCookies(response.ResponseUri);

            Stream myResponseStream = response.GetResponseStream();
            // The body is decoded as UTF-8 whatever charset the server declares.
            StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.UTF8);
            string retString = myStreamReader.ReadToEnd();
            myStreamReader.Close();
            myResponseStream.Close();

            return retString;
        }

        public static string Get(string Url, string postDataStr)
        {
            // A '?' is added only for a non-empty postDataStr: 'a=1' gives Url?a=1, and '' leaves
            // Url unchanged.
            HttpWebRequest request = (HttpWebRequest) WebRequest.Create(Url +
                                                                        (postDataStr == "" ? "" : "?") + postDataStr);
            request.Method = "GET";
            request.ContentType = "text/html;charset=UTF-8";

            HttpWebResponse response = (HttpWebResponse) request.GetResponse();
            Stream myResponseStream = response.GetResponseStream();
            StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.UTF8);
            string retString = myStreamReader.ReadToEnd();
            myStreamReader.Close();
            myResponseStream.Close();

            return retString;
        }
    }
}
