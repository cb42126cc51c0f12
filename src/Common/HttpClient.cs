/*
 * Sends a GET, POST or HEAD request to a URL and returns the response body as a string, through
 * the proxy held in static shared state. The three public methods differ only in the verb they
 * pass to MakeRequest. MakeRequest builds the request, reads the response stream in chunks and
 * decodes them with a single UTF-8 decoder.
 */
using System.Text;
using System.Net;
using System.IO;

namespace TodoSoftware.Common
{
	public static class HttpClient
    {
        #region Fields
        private static IWebProxy proxy;
        #endregion

        #region Methods
        /// <summary>
        /// The whole body is read into memory and decoded as UTF-8, a character split between
        /// two 8192-byte chunks included.
        /// </summary>
        private static string MakeRequest(string url, string method)
        {
            byte[] buffer = new byte[8192];
            // Sized for the most characters that 8192 bytes can decode to, so GetChars never needs
            // more room than this array.
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
            Decoder decoder = Encoding.UTF8.GetDecoder();
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = method;
            if (method == "POST")
            {
                // An empty body, sent with its length, as servers refuse a POST without one.
                req.ContentLength = 0;
            }
            // Every request reads the current static value; a null proxy sends the request
            // directly.
            req.Proxy = Proxy;
            // A non-success status throws WebException.
            HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
            Stream responseStream = resp.GetResponseStream();
            int count = 0;
            StringBuilder sb = new StringBuilder();
            do
            {
                // Read can return fewer than 8192 bytes before the end, and it returns 0 only at
                // the end of the stream, which ends the loop.
                count = responseStream.Read(buffer, 0, buffer.Length);
                if (count != 0)
                {
                    sb.Append(chars, 0, decoder.GetChars(buffer, 0, count, chars, 0));
                }
            }
            while (count > 0);
            // The stream is closed before the response that owns it.
            responseStream.Close();
            resp.Close();

            return sb.ToString();
        }

        public static string Get(string url)
        {
            return MakeRequest(url, "GET");
        }

        public static string Post(string url)
        {
            return MakeRequest(url, "POST");
        }

        public static string Head(string url)
        {
            return MakeRequest(url, "HEAD");
        } 
        #endregion

        #region Properties
        public static IWebProxy Proxy
        {
            get { return proxy; }
            set { proxy = value; }
        }
        #endregion
    }
}
