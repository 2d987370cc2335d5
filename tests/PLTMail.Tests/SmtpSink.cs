/*
 * Minimal SMTP server on a background thread that replies success to everything and records each
 * session's raw lines for the tests to inspect.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PLTMail.Tests
{
    /// <summary>
    /// An SMTP server on loopback that takes every mail; Received holds each session as the client
    /// wrote it. (netDumbster fails on any attachment under Mono: its parser reads a Content-ID
    /// that Mono leaves null.)
    /// </summary>
    public sealed class SmtpSink : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port, which Port reads back after Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Each entry holds every line of the session up to the end of DATA, so envelope commands
        /// such as RCPT TO appear alongside the headers.
        /// </summary>
        public readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();

        public SmtpSink()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        private void Serve()
        {
            try
            {
                // Clients are served one at a time. Dispose stops the listener, and the resulting
                // socket or disposal exception ends the loop and the thread.
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        Session(client.GetStream());
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Session(Stream stream)
        {
            StreamReader reader = new StreamReader(stream);
            StreamWriter writer = new StreamWriter(stream) { NewLine = "\r\n", AutoFlush = true };
            StringBuilder session = new StringBuilder();
            writer.WriteLine("220 sink");
            for (string line = reader.ReadLine(); line != null && line != "QUIT"; line = reader.ReadLine())
            {
                session.AppendLine(line);
                // Any command except DATA gets 250, which lets the client continue.
                if (line != "DATA")
                {
                    writer.WriteLine("250 OK");
                    continue;
                }
                writer.WriteLine("354 go on");
                // Message lines are read until the lone "." terminator and stored as sent, without
                // removing dot-stuffing.
                for (line = reader.ReadLine(); line != "."; line = reader.ReadLine())
                {
                    session.AppendLine(line);
                }
                Received.Enqueue(session.ToString());
                writer.WriteLine("250 OK");
            }
            writer.WriteLine("221 bye");
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
