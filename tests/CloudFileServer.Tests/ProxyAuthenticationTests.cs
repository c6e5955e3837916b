/*
 * Checks that ProxyAuthentication.IsProxyAuthenticationRequired recognises a 407 response, also
 * when it is wrapped in other exceptions. It must reject other statuses, failures without a
 * response and plain exceptions. RequestAnswering produces real WebExceptions by answering one
 * request from a local HttpListener with a chosen status.
 */
using System;
using System.Net;
using System.Threading;
using NorvaBex.Lib.Proxy;
using Xunit;

namespace CloudFileServer.Tests
{
    public class ProxyAuthenticationTests
    {
        private static WebException RequestAnswering(HttpStatusCode status)
        {
            var listener = new HttpListener();
            // The port is picked at random from 20000 to 29999 on the loopback address.
            var prefix = "http://127.0.0.1:" + new Random().Next(20000, 30000) + "/";
            listener.Prefixes.Add(prefix);
            listener.Start();
            // The server thread answers exactly one request with the given status and closes the
            // response.
            var server = new Thread(() =>
            {
                var context = listener.GetContext();
                context.Response.StatusCode = (int)status;
                context.Response.Close();
            });
            server.Start();
            try
            {
                // Error statuses make GetResponse throw WebException, which is returned; a success
                // status returns null.
                WebRequest.CreateHttp(prefix).GetResponse().Dispose();
                return null;
            }
            catch (WebException ex)
            {
                return ex;
            }
            finally
            {
                // Waits at most 5 seconds for the server thread before stopping the listener.
                server.Join(5000);
                listener.Stop();
            }
        }

        [Fact]
        public void A407FromTheProxyIsAChallengeAlsoWhenWrapped()
        {
            var challenge = RequestAnswering(HttpStatusCode.ProxyAuthenticationRequired);

            Assert.True(ProxyAuthentication.IsProxyAuthenticationRequired(challenge));
            // The 407 must still be found two InnerException levels down.
            Assert.True(ProxyAuthentication.IsProxyAuthenticationRequired(
                new InvalidOperationException("outer", new Exception("middle", challenge))));
        }

        [Fact]
        public void OtherStatusesAndFailuresAreNoChallenge()
        {
            Assert.False(ProxyAuthentication.IsProxyAuthenticationRequired(RequestAnswering(HttpStatusCode.Forbidden)));
            // A timeout WebException carries no response, so it counts as no challenge.
            Assert.False(ProxyAuthentication.IsProxyAuthenticationRequired(
                new WebException("timeout", WebExceptionStatus.Timeout)));
            Assert.False(ProxyAuthentication.IsProxyAuthenticationRequired(new Exception("plain")));
        }
    }
}
