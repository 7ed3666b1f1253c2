/*
 * Starts a WebListenerServer on a free loopback port and answers each request from its
 * ClientRequestReceived handler through PostResponse, then checks the answers with WebClient and
 * HttpWebRequest. The finally blocks stop and dispose the server even when an assertion fails,
 * which frees the port.
 */
using System.Net;
using global::CommonLibrary.Servers;
using GalteRex.Tests.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    public class ServersWebListenerTests
    {
        [Fact]
        public void WebListenerServerAnswersARequestOnThisMachine()
        {
            int port = TestWait.FreePort();

            WebListenerServer server = new WebListenerServer();
            string received = null;
            server.ClientRequestReceived += (sender, request, requestString) =>
            {
                // The handler records the method and path before PostResponse, so received is
                // already set by the time DownloadString returns the answer.
                received = request.HttpMethod + " " + request.Url.AbsolutePath;
                server.PostResponse(200, "OK", "answer to " + received);
            };
            try
            {
                server.StartListening(new[] { "http://127.0.0.1:" + port + "/" });
                using (WebClient client = new WebClient())
                {
                    string answer = client.DownloadString("http://127.0.0.1:" + port + "/api/v1/status");
                    Assert.Equal("GET /api/v1/status", received);
                    Assert.Equal("answer to GET /api/v1/status", answer);
                }
            }
            finally
            {
                server.StopListening();
                server.Dispose();
            }
        }

        [Fact]
        public void WebListenerServerRefusesAnUnknownMethodAndKeepsServing()
        {
            int port = TestWait.FreePort();

            WebListenerServer server = new WebListenerServer();
            server.ClientRequestReceived += (sender, request, requestString) => server.PostResponse(200, "OK", "fine");
            try
            {
                server.StartListening(new[] { "http://127.0.0.1:" + port + "/" });
                HttpWebRequest unknown = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/api/v1/status");
                unknown.Method = "PROPFIND";
                unknown.Timeout = 5000;
                // An unsupported method makes GetResponse throw WebException carrying a 405
                // response. The GET afterwards shows the server still answers.
                WebException refused = Assert.Throws<WebException>(() => unknown.GetResponse().Close());
                Assert.Equal(HttpStatusCode.MethodNotAllowed, ((HttpWebResponse)refused.Response).StatusCode);

                using (WebClient client = new WebClient())
                {
                    Assert.Equal("fine", client.DownloadString("http://127.0.0.1:" + port + "/api/v1/status"));
                }
            }
            finally
            {
                server.StopListening();
                server.Dispose();
            }
        }
    }
}
