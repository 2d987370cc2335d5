/*
 * Tests Program's MAPIEx routines against the XML store stub. Each test writes a fresh copy of
 * StoreXml to its own temp file and points MAPIEX_STORE at it. It then runs a routine with console
 * output captured, compares the printed text, and reloads the file to check what was added, moved
 * or removed. Run brackets a routine with Init, Login, Logout and Term, so changes reach the file
 * before Store reads it. SendMailMAPI is captured without Run, and the failed-login test expects
 * it to log in by itself.
 */
using System;
using System.IO;
using System.Xml;
using MAPIEx;
using Xunit;

namespace PLTMail.Tests
{
    /// <summary>
    /// Runs Program's MAPIEx routines on a store file of their own and reads what they print and
    /// what they leave in the file.
    /// </summary>
    public class MapiTests : IDisposable
    {
        /// <summary>
        /// Inbox has three messages, two of them unread, whose Received order differs from their
        /// document order, so sorted walks are told apart from plain ones. Contacts lists the
        /// alphabetically later name first, and the two appointments have different start times.
        /// </summary>
        private const string StoreXml =
            "<Store ProfileName='Test Profile' ProfileEmail='me@mail.example'>"
            + "<Folder Name='Inbox'>"
            + "<Message EntryID='M1' Subject='Old' SenderName='Ann' SenderEmail='ann@mail.example' Received='2026-12-01T09:30:00' Unread='false'><Body>read</Body></Message>"
            + "<Message EntryID='M2' Subject='Newest' SenderName='Bob' SenderEmail='bob@mail.example' Received='2026-12-03T08:00:00' Unread='true'><Body>Hello</Body><Attachment Path='a.txt' Name='a.txt' ContentID=''/></Message>"
            + "<Message EntryID='M3' Subject='Middle' SenderName='Cid' SenderEmail='cid@mail.example' Received='2026-12-02T10:00:00' Unread='true'/>"
            + "<Folder Name='Projects'><Folder Name='Archive'/></Folder>"
            + "</Folder>"
            + "<Folder Name='Outbox'/><Folder Name='Sent Items'/>"
            + "<Folder Name='Contacts'>"
            + "<Contact Name='Zed' Email='zed@mail.example'/>"
            + "<Contact Name='Amy' Email='amy@mail.example' Categories='Work' Street='1 Main St' City='Springfield' StateOrProvince='IL' Country='USA' PostalCode='62701' Phone='555-0100' Notes='Met at the fair' HasPicture='true'/>"
            + "</Folder>"
            + "<Folder Name='Calendar'>"
            + "<Appointment EntryID='A1' Subject='Sooner' Start='2026-12-15T09:00:00' End='2026-12-15T10:00:00'/>"
            + "<Appointment EntryID='A2' Subject='Later' Location='Room 1' Start='2026-12-20T09:00:00' End='2026-12-20T10:00:00'/>"
            + "</Folder>"
            + "</Store>";

        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own file name.
        /// </summary>
        private readonly string storePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

        public MapiTests()
        {
            File.WriteAllText(storePath, StoreXml);
            // The variable is process-wide; this works because xUnit runs the tests of one class
            // one after another.
            Environment.SetEnvironmentVariable("MAPIEX_STORE", storePath);
        }

        public void Dispose()
        {
            // File.Delete does not throw for a missing file, which the failed-login test relies
            // on.
            File.Delete(storePath);
        }

        private static string Capture(Action action)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                // Restoring in finally keeps a failing assertion inside action from leaving later
                // output captured.
                Console.SetOut(console);
            }
            // Carriage returns are dropped so the expected strings can use "\n" whatever the
            // platform newline is.
            return output.ToString().Replace("\r", "");
        }

        /// <summary>
        /// Runs routine between Login and Logout, as SendMailMAPI does for SendTest.
        /// </summary>
        private static string Run(Action<NetMAPI> routine)
        {
            return Capture(() =>
            {
                Assert.True(NetMAPI.Init());
                NetMAPI mapi = new NetMAPI();
                Assert.True(mapi.Login());
                routine(mapi);
                // Logout is what saves the store, so Store sees the routine's changes only after
                // this call.
                mapi.Logout();
                NetMAPI.Term();
            });
        }

        /// <summary>
        /// Reloads the file on each call, giving the state on disk rather than anything held in
        /// memory.
        /// </summary>
        private XmlElement Store()
        {
            XmlDocument store = new XmlDocument();
            store.Load(storePath);
            return store.DocumentElement;
        }

        [Fact]
        public void SendMailMAPIPrintsTheProfileAndSendsToTwoRecipients()
        {
            string output = Capture(Program.SendMailMAPI);

            Assert.Equal("Profile Name: Test Profile\nProfile Email: me@mail.example\nSent Successfully\n", output);
            XmlElement sent = (XmlElement)Store().SelectSingleNode("Folder[@Name='Sent Items']/Message");
            Assert.Equal("Subject", sent.GetAttribute("Subject"));
            Assert.Equal("me@mail.example", sent.GetAttribute("SenderEmail"));
            Assert.Equal(2, sent.SelectNodes("Recipient").Count);
            // A sent message must go straight to Sent Items, leaving Outbox empty.
            Assert.Null(Store().SelectSingleNode("Folder[@Name='Outbox']/Message"));
        }

        [Fact]
        public void SendMailMAPIEndsAfterAFailedLogin()
        {
            File.Delete(storePath);

            Assert.Equal("", Capture(Program.SendMailMAPI));
            // After a failed Login the stub holds no store, so Logout writes nothing; the file
            // staying absent shows the routine did not go on to save.
            Assert.False(File.Exists(storePath));
        }

        [Fact]
        public void SendCIDTestSendsThePictureWithItsContentId()
        {
            Assert.Equal("Sent Successfully\n", Run(Program.SendCIDTest));

            XmlElement sent = (XmlElement)Store().SelectSingleNode("Folder[@Name='Sent Items']/Message");
            Assert.Equal("Support", sent.GetAttribute("SenderName"));
            Assert.Contains("cid:123456789", sent["Body"].InnerText);
            Assert.Equal("123456789", ((XmlElement)sent.SelectSingleNode("Attachment")).GetAttribute("ContentID"));
        }

        [Fact]
        public void FolderTestPrintsTheTree()
        {
            // Sub-folders print directly after their parent, depth first: Projects and then
            // Archive come before Outbox.
            Assert.Equal("Folder: Inbox\nSubFolder: Projects\nSubFolder: Archive\nFolder: Outbox\nFolder: Sent Items\n"
                + "Folder: Contacts\nFolder: Calendar\n", Run(Program.FolderTest));
        }

        [Fact]
        public void ContactsTestPrintsTheFirstContactByName()
        {
            // The contact listed second in StoreXml sorts first by name, so its fields are
            // expected. Its address lines follow the order Street, City, StateOrProvince, Country,
            // PostalCode.
            Assert.Equal("Contact: Amy\nEmail: amy@mail.example\nCategories: Work\n1 Main St\nSpringfield\nIL\nUSA\n62701\n"
                + "Phone: 555-0100\nNotes: Met at the fair\nContact has a picture\n", Run(Program.ContactsTest));
        }

        [Fact]
        public void ReceiveTestListsUnreadMessagesNewestFirst()
        {
            string output = Run(Program.ReceiveTest);

            // Only unread messages appear, newest first: M2 and then M3, with the read M1 left
            // out. The body "Hello" gives 5 characters.
            Assert.StartsWith("Message from 'Bob' (bob@mail.example), subject 'Newest', received: 2026-12-03T08:00:00, ", output);
            Assert.Contains("Body: 5 characters.\n\nAttachments: 1\n\nEntryID: M2\n", output);
            Assert.Contains("Message from 'Cid'", output);
            Assert.DoesNotContain("Ann", output);
        }

        [Fact]
        public void SaveMessageTestSavesTheNewestMessage()
        {
            // The routine writes to this fixed path; finally removes it even when an assertion
            // fails.
            string saved = @"c:\temp\message";
            try
            {
                Assert.Equal("Saving 'Newest'\n", Run(Program.SaveMessageTest));
                Assert.Contains("EntryID=\"M2\"", File.ReadAllText(saved));
            }
            finally
            {
                File.Delete(saved);
            }
        }

        [Fact]
        public void CopyMessageTestCopiesTheFirstUnreadMessageIntoTestFolder()
        {
            Assert.Equal("Copying message from 'Bob' (bob@mail.example), subject 'Newest'\nMessage copied successfully\n",
                Run(Program.CopyMessageTest));

            XmlElement copy = (XmlElement)Store().SelectSingleNode("Folder[@Name='Inbox']/Folder[@Name='TestFolder']/Message");
            Assert.Equal("Newest", copy.GetAttribute("Subject"));
            // The copy gets a fresh EntryID while the original M2 stays in Inbox.
            Assert.NotEqual("M2", copy.GetAttribute("EntryID"));
            Assert.NotNull(Store().SelectSingleNode("Folder[@Name='Inbox']/Message[@EntryID='M2']"));
        }

        [Fact]
        public void MoveMessageTestMovesTheNewestMessageToSentItems()
        {
            Assert.Equal("Moving message from 'Bob' (bob@mail.example), subject 'Newest'\nMessage moved successfully\n",
                Run(Program.MoveMessageTest));

            Assert.NotNull(Store().SelectSingleNode("Folder[@Name='Sent Items']/Message[@EntryID='M2']"));
            Assert.Null(Store().SelectSingleNode("Folder[@Name='Inbox']/Message[@EntryID='M2']"));
        }

        [Fact]
        public void DeleteMessageTestDeletesTheNewestMessage()
        {
            Assert.Equal("Deleting message from 'Bob'\n", Run(Program.DeleteMessageTest));

            Assert.Null(Store().SelectSingleNode("//Message[@EntryID='M2']"));
            // Inbox started with three messages, so two remain.
            Assert.Equal(2, Store().SelectNodes("Folder[@Name='Inbox']/Message").Count);
        }

        [Fact]
        public void AppointmentTestPrintsTheFirstAppointmentByStartTime()
        {
            // Start values use the sortable "s" format, so comparing the strings ordinally orders
            // them by time; the later appointment coming first means a descending sort.
            Assert.Equal("Subject: Later\nLocation: Room 1\nStart Time: 2026-12-20T09:00:00\nEnd Time: 2026-12-20T10:00:00\n",
                Run(Program.AppointmentTest));
        }

        [Fact]
        public void CreateAppointmentTestAddsAnHourTomorrow()
        {
            Assert.Equal("Appointment created successfully.\n", Run(Program.CreateAppointmentTest));

            XmlElement created = (XmlElement)Store().SelectSingleNode("Folder[@Name='Calendar']/Appointment[@Subject='Test Appointment']");
            Assert.Equal("Test Location", created.GetAttribute("Location"));
            DateTime start = DateTime.Parse(created.GetAttribute("Start"));
            // The routine ran just before this line, so its start lies a little before now plus a
            // day. The "s" format also drops fractions of a second; the five-minute window absorbs
            // both.
            Assert.InRange(start, DateTime.Now.AddDays(1).AddMinutes(-5), DateTime.Now.AddDays(1));
            Assert.Equal(start.AddHours(1), DateTime.Parse(created.GetAttribute("End")));
        }
    }
}
