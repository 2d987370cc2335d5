/*
 * End-to-end tests that start the built program under mono with command-line switches, feed it a
 * mail XML file written into a fresh temp directory, and check what reaches a loopback SmtpSink,
 * the exit code and whether the file survives. A few tests instead call Form1 or PLTUtil.Arguments
 * directly. Each test gets its own sink and directory, created in the constructor and removed in
 * Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Xunit;

namespace PLTMail.Tests
{
    /// <summary>
    /// Runs the built PLTMail.exe as a user does, against an SMTP server on loopback.
    /// </summary>
    public class SendMailTests : IDisposable
    {
        private readonly SmtpSink server = new SmtpSink();
        /// <summary>
        /// A unique folder per test instance keeps tests from sharing or overwriting each other's
        /// mail.xml.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public SendMailTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            server.Dispose();
            // Deletes recursively, so attachments and any mail file the program kept go with it.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The extra elements in general come after the defaults inside General, so a test that
        /// repeats ToList or Subject only sees its own value if the later element wins.
        /// SMTPPassword is never a default, so each caller adds it or leaves it out.
        /// </summary>
        private string WriteMail(string general, string attachments = "", string header = "<Program>PLTMail.exe</Program><Version>1.00</Version>")
        {
            string path = Path.Combine(dir, "mail.xml");
            File.WriteAllText(path, "<Mail><General>" + header
                + "<SMTPServer>localhost</SMTPServer><SMTPPort>" + server.Port + "</SMTPPort>"
                + "<SMTPUser>user</SMTPUser><From>from@mail.example</From><ToList>to@mail.example</ToList>"
                + "<Subject>Hello</Subject><Body>Text</Body><IsBodyHtml>0</IsBodyHtml><EnableSsl>0</EnableSsl>"
                + "<UseDefaultCredentials>0</UseDefaultCredentials>" + general + "</General>"
                + "<Attachments>" + attachments + "</Attachments></Mail>");
            return path;
        }

        private static int Run(params string[] args)
        {
            string exe = typeof(Program).Assembly.Location;
            // Each argument is wrapped in double quotes so paths with spaces stay one argument.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
            start.UseShellExecute = false;
            using (Process process = Process.Start(start))
            {
                // After 60 seconds the process is killed and the test fails with a timeout rather
                // than hanging.
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new TimeoutException("PLTMail.exe did not exit");
                }
                return process.ExitCode;
            }
        }

        [Fact]
        public void SendsTheMailOfTheXmlFileAndDeletesIt()
        {
            string first = Path.Combine(dir, "first.txt");
            string second = Path.Combine(dir, "second.txt");
            File.WriteAllText(first, "one");
            File.WriteAllText(second, "two");
            // The body is XML-escaped and must arrive as real HTML. The second path is padded with
            // a newline and spaces, which the program must trim to attach second.txt.
            string mail = WriteMail(
                "<SMTPPassword>pw</SMTPPassword><ToList>a@mail.example,b@mail.example</ToList><CcList>c@mail.example</CcList>"
                + "<Subject>Report</Subject><Body>&lt;b&gt;Hi&lt;/b&gt;</Body><IsBodyHtml>1</IsBodyHtml>",
                "<AttachedFile>" + first + "</AttachedFile><AttachedFile>\n      " + second + "\n    </AttachedFile>");

            // /del asks the program to delete the XML file after a successful send.
            Assert.Equal(0, Run("/xml:" + mail, "/showerrmsg:0", "/del"));

            string received = Assert.Single(server.Received);
            Assert.Contains("RCPT TO:<a@mail.example>", received);
            Assert.Contains("RCPT TO:<b@mail.example>", received);
            Assert.Contains("Cc: c@mail.example", received);
            Assert.Contains("Subject: Report", received);
            Assert.Contains("text/html", received);
            Assert.Contains("<b>Hi</b>", received);
            Assert.Contains("filename=first.txt", received);
            Assert.Contains("filename=second.txt", received);
            Assert.False(File.Exists(mail));
        }

        /// <summary>
        /// Each row breaks one rule: an empty subject, an empty password, a wrong Program header or
        /// an older Version.
        /// </summary>
        [Theory]
        [InlineData("<Subject></Subject>", "<Program>PLTMail.exe</Program><Version>1.00</Version>")]
        [InlineData("<SMTPPassword></SMTPPassword>", "<Program>PLTMail.exe</Program><Version>1.00</Version>")]
        [InlineData("", "<Program>Other.exe</Program><Version>1.00</Version>")]
        [InlineData("", "<Program>PLTMail.exe</Program><Version>0.9</Version>")]
        public void RejectedFileIsNotSentAndKept(string general, string header)
        {
            string mail = WriteMail("<SMTPPassword>pw</SMTPPassword>" + general, "", header);

            // Even with /del, a rejected file must exit 1 and stay on disk.
            Assert.Equal(1, Run("/xml:" + mail, "/showerrmsg:0", "/del"));

            Assert.Empty(server.Received);
            Assert.True(File.Exists(mail));
        }

        [Fact]
        public void AttachmentsStopAtTheLimitAcrossSections()
        {
            string file = Path.Combine(dir, "file.txt");
            File.WriteAllText(file, "one");
            // Three sections of 50 entries give 150 paths. Every slot of form.Attachment must then
            // hold the file, so all slots are filled and the extra entries must not cause an
            // exception.
            string section = "<Attachments>" + string.Concat(Enumerable.Repeat("<AttachedFile>" + file + "</AttachedFile>", 50)) + "</Attachments>";
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Mail>" + section + section + section + "</Mail>");

            Form1 form = new Form1();
            form.ReadMailAttachments(doc);

            Assert.All(form.Attachment, slot => Assert.Equal(file, slot));
        }

        [Fact]
        public void PasswordSwitchSuppliesThePasswordTheXmlLacks()
        {
            // The XML has no SMTPPassword, so the send only succeeds if /pw supplies it. The file
            // is kept because /del is absent.
            Assert.Equal(0, Run("/xml:" + WriteMail(""), "/pw:secret", "/showerrmsg:0"));

            Assert.Single(server.Received);
        }

        [Fact]
        public void RefusedSendExitsOneAndStillDeletesTheFile()
        {
            // Binding port 0 and stopping again yields a port that nothing should be listening on,
            // so the connection is refused.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string mail = WriteMail("<SMTPPassword>pw</SMTPPassword><SMTPPort>" + closedPort + "</SMTPPort>");

            // A failed send exits 1, but unlike a rejected file the XML is still deleted.
            Assert.Equal(1, Run("/xml:" + mail, "/showerrmsg:0", "/del"));

            Assert.False(File.Exists(mail));
        }

        /// <summary>
        /// Index 0 of the array is the program name. The rows show a second colon kept in the
        /// value, '-' and '=' accepted as prefix and separator, an empty value for a bare switch
        /// and null for a missing one.
        /// </summary>
        [Theory]
        [InlineData(@"/xml:C:\mail\a.xml", "xml", @"C:\mail\a.xml")]
        [InlineData("-pw=a:b", "pw", "a:b")]
        [InlineData("/del", "del", "")]
        [InlineData("/del", "xml", null)]
        public void ArgumentsReadTheValueAfterTheFirstSeparator(string arg, string name, string expected)
        {
            Assert.Equal(expected, new PLTUtil.Arguments(new[] { "PLTMail.exe", arg })[name]);
        }
    }
}
