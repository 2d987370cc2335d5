/*
 * Starts the application by running Form1, which does the mail work. The other static methods
 * drive a MAPI profile through the MAPIEx wrapper and write results to the console. SendMailMAPI
 * initializes the library, logs in, opens the message store, and sends a message through SendTest.
 * It then logs out and terminates. Each remaining method takes a NetMAPI session, first opens one
 * folder, and acts on its contents or on a new item.
 */
using System;
using System.Text;
using System.Windows.Forms;
using MAPIEx;

namespace PLTMail
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Run blocks until Form1 closes. The form sets Environment.ExitCode, which becomes the
            // process exit code when this void Main returns.
            Application.Run(new Form1());
        }

        /// <summary>
        /// Calls run in the order Init, Login, work, Logout, Term. Term is also called when Login
        /// fails, so the library is not left initialized.
        /// </summary>
        public static void SendMailMAPI()
        {

            //
            // Init API and logon
            //
            if (!NetMAPI.Init())
                return;

            NetMAPI mapi = new NetMAPI();

            if (!mapi.Login())
            {
                NetMAPI.Term();
                return;
            }
            
            //
            // Display profile name
            //
            StringBuilder profileName = new StringBuilder(1024);
            if (mapi.GetProfileName(profileName))
                Console.WriteLine("Profile Name: " + profileName);

            // The same 1024-character buffer is reused for the profile email, overwriting the
            // name.
            if (mapi.GetProfileEmail(profileName))
                Console.WriteLine("Profile Email: " + profileName);

            //
            // Open message store
            //
            if (mapi.OpenMessageStore())
            {
                // SendTest needs the message store open. If opening fails, the session is still
                // logged out below.
                SendTest(mapi);
            }

            //
            // Logoff and term API
            //
            mapi.Logout();
            NetMAPI.Term();
        }

        /// <summary>
        /// Walks the whole folder tree below the root depth first. It prints top-level folders as
        /// Folder and all deeper levels as SubFolder.
        /// </summary>
        public static void FolderTest(NetMAPI mapi)
        {
            if (!mapi.OpenRootFolder())
                return;

            if (!mapi.GetHierarchy())
                return;

            MAPIFolder folder;

            StringBuilder folderName = new StringBuilder(1024);

            while (mapi.GetNextSubFolder(out folder, folderName))
            {
                Console.WriteLine("Folder: " + folderName.ToString());

                EnumerateSubFolders(folder);

                // Each folder is disposed only after all of its descendants have been listed and
                // disposed.
                folder.Dispose();
            }
        }

        /// <summary>
        /// Recursion depth equals the nesting depth of the folder tree.
        /// </summary>
        static void EnumerateSubFolders(MAPIFolder folder)
        {
            if (!folder.GetHierarchy())
                return;

            MAPIFolder subFolder;

            StringBuilder subFolderName = new StringBuilder(1024);

            while (folder.GetNextSubFolder(out subFolder, subFolderName))
            {
                Console.WriteLine("SubFolder: " + subFolderName.ToString());

                EnumerateSubFolders(subFolder);

                subFolder.Dispose();
            }
        }

        public static void ContactsTest(NetMAPI mapi)
        {
            if (!mapi.OpenContacts())
                return;

            if (!mapi.GetContents())
                return;

            // Sort contacts by name
            mapi.SortContents(true, SortFields.Name);

            MAPIContact contact;

            // One buffer is shared by all the text getters. Each result is printed only when its
            // getter returns true.
            StringBuilder field = new StringBuilder(1024);
            string notes;

            // Only the first contact in name order is read.
            if (mapi.GetNextContact(out contact))
            {
                if (contact.GetName(field, MAPIContact.NameType.Normal))
                    Console.WriteLine("Contact: " + field);

                if (contact.GetEmail(field))
                    Console.WriteLine("Email: " + field);

                if (contact.GetCategories(field))
                    Console.WriteLine("Categories: " + field);

                MAPIContact.ContactAddress contactAddress;

                if (contact.GetAddress(out contactAddress, MAPIContact.AddressType.Business))
                {
                    Console.WriteLine(contactAddress.Street);
                    Console.WriteLine(contactAddress.City);
                    Console.WriteLine(contactAddress.StateOrProvince);
                    Console.WriteLine(contactAddress.Country);
                    Console.WriteLine(contactAddress.PostalCode);
                }

                if (contact.GetPhoneNumber(field, MAPIContact.PhoneType.Business))
                    Console.WriteLine("Phone: " + field);

                if (contact.GetBody(out notes))
                    Console.WriteLine("Notes: " + notes);

                if (contact.HasPicture())
                    Console.WriteLine("Contact has a picture");

                contact.Dispose();
            }
        }

        public static void SendTest(NetMAPI mapi)
        {
            if (!mapi.OpenOutbox())
                return;

            MAPIMessage message = new MAPIMessage();

            if (!message.Create(mapi, MAPIObject.Importance.Low))
                return;

            message.SetSubject("Subject");
            message.SetRTF("<html><body><font size=2 color=red face=Arial><span style='font-size:10.0pt;font-family:Arial;color:red'>Body</font></body></html>");
            message.AddRecipient("recipient1@mail.example");
            message.AddRecipient("recipient2@mail.example");
            // The message is disposed whether or not Send succeeds.
            if (message.Send())
                Console.WriteLine("Sent Successfully");

            message.Dispose();
        }

        public static void SendCIDTest(NetMAPI mapi)
        {
            if (!mapi.OpenOutbox())
                return;

            MAPIMessage message = new MAPIMessage();

            if (!message.Create(mapi, MAPIObject.Importance.Low))
                return;

            message.SetSender("Support", "helpdesk@mail.example");
            message.SetSubject("Subject");

            // The same content ID goes into the img src and into AddAttachment, which links the
            // HTML to the attached picture, so the two must match.
            string cid = "123456789";
            // Builds <html><body><IMG alt="" src="cid:123456789" border=0></body></html>.
            StringBuilder body = new StringBuilder();
            body.Append("<html><body><IMG alt=\"\" src=\"cid:");
            body.Append(cid);
            body.Append("\" border=0></body></html>");

            message.SetRTF(body.ToString());
            message.AddRecipient("recipient3@mail.example");
            message.AddAttachment(@"c:\Temp\Pic.jpg", "", cid);

            if (message.Send())
                Console.WriteLine("Sent Successfully");

            message.Dispose();
        }

        public static void ReceiveTest(NetMAPI mapi)
        {
            if (!mapi.OpenInbox())
                return;

            if (!mapi.GetContents())
                return;

            mapi.SortContents(false);
            // Limits the listing to unread messages.
            mapi.SetUnreadOnly(true);

            MAPIMessage message;

            // holder is reused for each field of each message, so every Write prints the value
            // just fetched.
            StringBuilder holder = new StringBuilder(1024);
            string body;

            while (mapi.GetNextMessage(out message))
            {
                Console.Write("Message from '");
                message.GetSenderName(holder);
                Console.Write(holder.ToString() + "' (");
                message.GetSenderEmail(holder);
                Console.Write(holder.ToString() + "), subject '");
                message.GetSubject(holder);
                Console.Write(holder.ToString() + "', received: ");
                message.GetReceivedTime(holder);
                Console.Write(holder.ToString());
                Console.Write(", " + message.GetSize() + " bytes\n\n");

                if (message.GetBody(out body))
                    Console.Write("Body: " + body.Length + " characters.\n\n");

                Console.Write("Attachments: " + message.GetAttachmentCount().ToString() + "\n\n");

                if (message.GetEntryID(holder))
                    Console.WriteLine("EntryID: " + holder.ToString());

                // Each message is disposed inside the loop before the next one is fetched.
                message.Dispose();
            }
        }

        public static void SaveMessageTest(NetMAPI mapi)
        {
            if (!mapi.OpenInbox())
                return;

            if (!mapi.GetContents())
                return;
            
            mapi.SortContents(false);

            MAPIMessage message;

            StringBuilder holder = new StringBuilder(1024);

            // Only the first message in the sorted inbox is saved.
            if (mapi.GetNextMessage(out message))
            {
                message.GetSubject(holder);
                Console.Write("Saving '" + holder.ToString() + "'\n");

                message.SaveAsMsg(@"c:\temp\message");

                message.Dispose();
            }
        }

        public static void CopyMessageTest(NetMAPI mapi)
        {
            if (!mapi.OpenInbox())
                return;

            if (!mapi.GetContents())
                return;
            
            mapi.SetUnreadOnly(true);

            MAPIMessage message;

            StringBuilder holder = new StringBuilder(1024);

            if (mapi.GetNextMessage(out message))
            {
                Console.Write("Copying message from '");
                message.GetSenderName(holder);
                Console.Write(holder.ToString() + "' (");
                message.GetSenderEmail(holder);
                Console.Write(holder.ToString() + "), subject '");
                message.GetSubject(holder);
                Console.Write(holder.ToString() + "'\n");
                // Folder serves as the copy source after OpenInbox, and TestFolder is created
                // under it.
                MAPIFolder root = mapi.Folder;
                MAPIFolder folder_dest;
                if (root.CreateSubFolder("TestFolder", out folder_dest))
                {
                    if (root.CopyMessage(message, folder_dest))
                    {
                        Console.WriteLine("Message copied successfully");
                    }
                    folder_dest.Dispose();
                }
                message.Dispose();
            }
        }

        public static void MoveMessageTest(NetMAPI mapi)
        {
            if (!mapi.OpenInbox())
                return;

            if (!mapi.GetContents())
                return;
            
            mapi.SortContents(false);

            MAPIMessage message;

            StringBuilder holder = new StringBuilder(1024);

            if (mapi.GetNextMessage(out message))
            {
                Console.Write("Moving message from '");
                message.GetSenderName(holder);
                Console.Write(holder.ToString() + "' (");
                message.GetSenderEmail(holder);
                Console.Write(holder.ToString() + "), subject '");
                message.GetSubject(holder);
                Console.Write(holder.ToString() + "'\n");

                // The message moves from the open folder to the Sent Items folder. The destination
                // handle is disposed afterwards whether or not the move succeeded.
                MAPIFolder folder_dest = mapi.OpenSentItems(false);
                if (mapi.Folder.MoveMessage(message, folder_dest))
                {
                    Console.WriteLine("Message moved successfully");
                }
                folder_dest.Dispose();
                message.Dispose();
            }
        }

        public static void DeleteMessageTest(NetMAPI mapi)
        {
            if (!mapi.OpenInbox())
                return;

            if (!mapi.GetContents())
                return;
            
            mapi.SortContents(false);

            MAPIMessage message;

            StringBuilder holder = new StringBuilder(1024);

            if (mapi.GetNextMessage(out message))
            {
                Console.Write("Deleting message from '");
                message.GetSenderName(holder);
                Console.Write(holder.ToString() + "'\n");

                mapi.Folder.DeleteMessage(message);

                message.Dispose();
            }
        }

        public static void AppointmentTest(NetMAPI mapi)
        {
            if (!mapi.OpenCalendar())
                return;

            if (!mapi.GetContents())
                return;

            // Sorted by start time, and only the first appointment is printed.
            mapi.SortContents(false, SortFields.StartTime);

            MAPIAppointment appointment;

            StringBuilder field = new StringBuilder(1024);

            if (mapi.GetNextAppointment(out appointment))
            {
                if (appointment.GetSubject(field))
                    Console.WriteLine("Subject: " + field);

                if (appointment.GetLocation(field))
                    Console.WriteLine("Location: " + field);

                if (appointment.GetStartTime(field))
                    Console.WriteLine("Start Time: " + field);

                if (appointment.GetEndTime(field))
                    Console.WriteLine("End Time: " + field);

                appointment.Dispose();
            }
        }

        public static void CreateAppointmentTest(NetMAPI mapi)
        {
            if (!mapi.OpenCalendar())
                return;

            MAPIAppointment appointment = new MAPIAppointment();

            if (!appointment.Create(mapi))
                return;

            // Start is tomorrow at the current local time, and end is one hour later. For example,
            // a run at 09:30 books 09:30 to 10:30 the next day.
            DateTime date = DateTime.Now;

            // Post tomorrow
            date = date.AddDays(+1);
            appointment.SetStartTime(date);

            // lasting one hour
            date = date.AddHours(+1);
            appointment.SetEndTime(date);

            appointment.SetSubject("Test Appointment");
            appointment.SetLocation("Test Location");

            if (appointment.Save())
                Console.WriteLine("Appointment created successfully.");

            // Release
            appointment.Dispose();
        }
    }
}
