/*
 * Checks the static HttpClient against local servers: an HttpListener that echoes the method and
 * raw URL, and a bare TCP proxy that echoes the request line. Proxy is static and shared, so each
 * test sets it before its requests, and the proxy test sets it back to null even when its
 * assertion fails.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TodoSoftware.Common;
using Xunit;

namespace TodoSoftware.Tests
{
    public class HttpClientTests
    {
        /// <summary>
        /// Answers each request on 127.0.0.1 with its method and the URL as it came.
        /// </summary>
        private static string Serve(out HttpListener listener)
        {
            // Port 0 lets the system pick a free port; the probe is stopped so that HttpListener
            // can bind the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // A lambda cannot capture an out parameter, so the serving loop uses this copy.
            HttpListener server = listener;
            Task.Run(() =>
            {
                while (server.IsListening)
                {
                    HttpListenerContext context = server.GetContext();
                    byte[] body = Encoding.ASCII.GetBytes(context.Request.HttpMethod + " " + context.Request.RawUrl);
                    // With the length set before writing, the body goes out unchunked; for url
                    // plus a it is GET /a.
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            return url;
        }

        [Fact]
        public void RequestsInARowAreAnswered()
        {
            HttpListener listener;
            string url = Serve(out listener);
            HttpClient.Proxy = null;

            Assert.Equal("GET /a", HttpClient.Get(url + "a"));
            Assert.Equal("GET /b", HttpClient.Get(url + "b"));
            Assert.Equal("POST /c", HttpClient.Post(url + "c"));
            Assert.Equal("GET /d", HttpClient.Get(url + "d"));
            // A HEAD answer carries no body, so the expected text is empty.
            Assert.Equal("", HttpClient.Head(url + "e"));
            listener.Stop();
        }

        [Fact]
        public void RequestGoesThroughTheProxy()
        {
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            Task.Run(() =>
            {
                // Answers the one request it is sent with the request line as it came.
                using (TcpClient client = proxy.AcceptTcpClient())
                using (StreamReader reader = new StreamReader(client.GetStream()))
                using (StreamWriter writer = new StreamWriter(client.GetStream()))
                {
                    string requestLine = reader.ReadLine();
                    // Skips the headers up to the blank line that ends them before answering.
                    while (reader.ReadLine() != "") { }
                    writer.Write("HTTP/1.1 200 OK\r\nContent-Length: " + requestLine.Length + "\r\nConnection: close\r\n\r\n" + requestLine);
                }
            });
            HttpClient.Proxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port + "/");

            try
            {
                // Through a proxy the request line carries the absolute URL; the .invalid domain
                // never resolves, so only the proxy can answer.
                Assert.Equal("GET http://todosoftware.invalid/page HTTP/1.1", HttpClient.Get("http://todosoftware.invalid/page"));
            }
            finally
            {
                HttpClient.Proxy = null;
                proxy.Stop();
            }
        }
    }
}
