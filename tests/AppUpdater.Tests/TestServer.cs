/*
 * Runs an HttpListener on a background thread and hands each request to the thread pool, so one
 * delayed answer does not hold up the next request. Tests fill Files before making requests, read
 * Requests afterwards and set DelayMs to slow down 404 answers. Dispose closes the listener, which
 * ends the accept loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace AppUpdater.Tests
{
    /// <summary>
    /// Serves Files by path on 127.0.0.1 at a free port; any other path answers 404, after
    /// DelayMs. Records the paths asked for.
    /// </summary>
    public class TestServer : IDisposable
    {
        private HttpListener listener = new HttpListener();
        public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public List<string> Requests = new List<string>();
        public int DelayMs;
        public string BaseUrl;

        public TestServer()
        {
            // Binding to port 0 makes the system pick a free port; the probe is stopped so the
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener requires a prefix that ends in "/".
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Thread loop = new Thread(Serve);
            loop.IsBackground = true;
            loop.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    // Blocks until a request arrives, and throws once the listener is closed,
                    // which leaves the loop through the catch.
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(delegate { Answer(context); });
                }
            }
            catch (Exception) { }   // the listener was stopped
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            byte[] body;
            // Answer runs on several pool threads at once, so adds to Requests are locked.
            lock (Requests) Requests.Add(path);
            try
            {
                if (Files.TryGetValue(path, out body))
                {
                    // The length is set before the body is written, so the client gets a
                    // Content-Length, which DownloadEngine uses as the item total.
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    // Only unserved paths are delayed.
                    Thread.Sleep(DelayMs);
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
            catch (Exception) { }   // the client gave up
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
