// Stand-in for the MAPIEx library (a .NET wrapper over Windows MAPI and a mail profile's message
// store), which can't run here. It keeps the profile and its store in one XML file: the path in
// the environment variable MAPIEX_STORE, else MAPIStore.xml in the working directory. Only the
// members that PLTMail's Program.cs calls are here.
using System;
using System.Text;
using System.Xml;

namespace MAPIEx
{
    public enum SortFields { ReceivedTime, Name, StartTime }

    public class NetMAPI
    {
        private XmlDocument store;
        private string storePath;

        /// <summary>
        /// The folder that the last Open call made current.
        /// </summary>
        public MAPIFolder Folder { get; private set; }

        public static bool Init()
        {
            return true;
        }

        public static void Term()
        {
        }

        /// <summary>
        /// Reads the store file; false when it is missing or unreadable.
        /// </summary>
        public bool Login()
        {
            storePath = Environment.GetEnvironmentVariable("MAPIEX_STORE") ?? "MAPIStore.xml";
            try
            {
                store = new XmlDocument();
                store.Load(storePath);
                return true;
            }
            catch (Exception)
            {
                store = null;
                return false;
            }
        }

        /// <summary>
        /// Writes every change back to the store file.
        /// </summary>
        public void Logout()
        {
            if (store != null)
                store.Save(storePath);
            store = null;
            Folder = null;
        }

        public bool GetProfileName(StringBuilder name)
        {
            return MAPIObject.Fill(name, store.DocumentElement.GetAttribute("ProfileName"));
        }

        public bool GetProfileEmail(StringBuilder email)
        {
            return MAPIObject.Fill(email, store.DocumentElement.GetAttribute("ProfileEmail"));
        }

        public bool OpenMessageStore()
        {
            return store != null;
        }

        /// <summary>
        /// The root folder is the store itself; its sub-folders are the top-level folders.
        /// </summary>
        public bool OpenRootFolder()
        {
            Folder = new MAPIFolder { Mapi = this, Element = store.DocumentElement };
            return true;
        }

        public bool OpenInbox() { return Open("Inbox"); }
        public bool OpenOutbox() { return Open("Outbox"); }
        public bool OpenContacts() { return Open("Contacts"); }
        public bool OpenCalendar() { return Open("Calendar"); }

        /// <summary>
        /// Returns the Sent Items folder (null where there is none); it becomes the current folder
        /// only when makeCurrent is true.
        /// </summary>
        public MAPIFolder OpenSentItems(bool makeCurrent)
        {
            MAPIFolder sentItems = TopFolder("Sent Items");
            if (makeCurrent && sentItems != null)
                Folder = sentItems;
            return sentItems;
        }

        private bool Open(string name)
        {
            MAPIFolder folder = TopFolder(name);
            if (folder == null)
                return false;
            Folder = folder;
            return true;
        }

        private MAPIFolder TopFolder(string name)
        {
            if (store == null)
                return null;
            return new MAPIFolder { Mapi = this, Element = store.DocumentElement }.SubFolder(name);
        }

        public bool GetHierarchy()
        {
            return Folder.GetHierarchy();
        }

        public bool GetNextSubFolder(out MAPIFolder folder, StringBuilder name)
        {
            return Folder.GetNextSubFolder(out folder, name);
        }

        public bool GetContents()
        {
            return Folder.GetContents();
        }

        public void SortContents(bool ascending, SortFields field = SortFields.ReceivedTime)
        {
            Folder.SortContents(ascending, field);
        }

        public void SetUnreadOnly(bool unreadOnly)
        {
            Folder.SetUnreadOnly(unreadOnly);
        }

        public bool GetNextMessage(out MAPIMessage message)
        {
            return GetNext("Message", out message);
        }

        public bool GetNextContact(out MAPIContact contact)
        {
            return GetNext("Contact", out contact);
        }

        public bool GetNextAppointment(out MAPIAppointment appointment)
        {
            return GetNext("Appointment", out appointment);
        }

        private bool GetNext<T>(string kind, out T item) where T : MAPIObject, new()
        {
            XmlElement element = Folder.NextItem(kind);
            item = element == null ? null : new T { Mapi = this, Element = element };
            return item != null;
        }
    }
}
