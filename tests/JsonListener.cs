/*
 * Test HTTP server that records what clients post to it. The constructor picks a free loopback
 * port and starts an HttpListener on it. It then starts a background thread that reads each
 * request's path and body into Requests and writes the fixed reply. Tests call WaitFor to poll
 * until enough requests have arrived. Dispose closes the listener, which makes the blocked
 * GetContext throw and ends the thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LanviTro.Auth.Tests
{
    /// <summary>
    /// A System.Net.HttpListener on 127.0.0.1 that keeps each request's path and body and answers
    /// every request with the same reply.
    /// </summary>
    public sealed class JsonListener : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _reply;

        public JsonListener(string reply = "true")
        {
            _reply = reply;
            Url = "http://127.0.0.1:" + FreePort() + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // Background, so a thread blocked in GetContext cannot keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; }

        /// <summary>
        /// The Serve thread adds to this list while the test reads it. Serve takes a lock on the
        /// list for each add.
        /// </summary>
        public List<KeyValuePair<string, string>> Requests { get; } = new List<KeyValuePair<string, string>>();

        public static int FreePort()
        {
            // Binding to port 0 lets the operating system choose a free port. Stopping releases it
            // so HttpListener can bind to it next.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        /// <summary>
        /// Waits up to ten seconds for the given number of requests.
        /// </summary>
        public bool WaitFor(int count)
        {
            // Returns early once the count is reached. The count covers every request since the
            // listener was created.
            for (var i = 0; i < 100 && Requests.Count < count; i++)
            {
                Thread.Sleep(100);
            }
            return Requests.Count >= count;
        }

        private void Serve()
        {
            try
            {
                while (_listener.IsListening)
                {
                    // Blocks until a request arrives. After Dispose it throws instead, and the
                    // catch below ends the loop.
                    var context = _listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        var body = reader.ReadToEnd();
                        lock (Requests)
                        {
                            // AbsolutePath drops scheme, host, port and query, so a post to Url +
                            // "heartbeat" is stored as "/heartbeat".
                            Requests.Add(new KeyValuePair<string, string>(context.Request.Url.AbsolutePath, body));
                        }
                    }
                    // Every request gets the same body, "true" unless the constructor was given
                    // another reply.
                    var bytes = Encoding.UTF8.GetBytes(_reply);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
