// Stand-in for the MAPIEx library: a message is a Message element of the store file (NetMAPI.cs).
using System;
using System.Text;
using System.Xml;

namespace MAPIEx
{
    public class MAPIMessage : MAPIObject
    {
        /// <summary>
        /// Starts a new message in the current folder.
        /// </summary>
        public bool Create(NetMAPI mapi, Importance importance)
        {
            if (!Create(mapi, "Message"))
                return false;
            Element.SetAttribute("Importance", importance.ToString());
            mapi.Folder.Element.AppendChild(Element);
            return true;
        }

        public void SetSubject(string subject)
        {
            Element.SetAttribute("Subject", subject);
        }

        public void SetSender(string name, string email)
        {
            Element.SetAttribute("SenderName", name);
            Element.SetAttribute("SenderEmail", email);
        }

        /// <summary>
        /// Keeps the body text as it is given.
        /// </summary>
        public void SetRTF(string body)
        {
            if (Element["Body"] == null)
                Element.AppendChild(Element.OwnerDocument.CreateElement("Body"));
            Element["Body"].InnerText = body;
        }

        public void AddRecipient(string email)
        {
            Element.AppendChild(Element.OwnerDocument.CreateElement("Recipient")).InnerText = email;
        }

        public void AddAttachment(string path, string name, string contentId)
        {
            XmlElement attachment = Element.OwnerDocument.CreateElement("Attachment");
            attachment.SetAttribute("Path", path);
            attachment.SetAttribute("Name", name);
            attachment.SetAttribute("ContentID", contentId);
            Element.AppendChild(attachment);
        }

        /// <summary>
        /// Moves the message to Sent Items, stamped with the time of sending and, unless SetSender
        /// gave one, the profile as sender; false where the store has no Sent Items.
        /// </summary>
        public bool Send()
        {
            MAPIFolder sentItems = Mapi.OpenSentItems(false);
            if (sentItems == null)
                return false;

            XmlElement store = Element.OwnerDocument.DocumentElement;
            if (!Element.HasAttribute("SenderName"))
                SetSender(store.GetAttribute("ProfileName"), store.GetAttribute("ProfileEmail"));
            Element.SetAttribute("Received", DateTime.Now.ToString("s"));
            sentItems.Element.AppendChild(Element);
            return true;
        }

        public bool GetSenderName(StringBuilder name) { return Get(name, "SenderName"); }
        public bool GetSenderEmail(StringBuilder email) { return Get(email, "SenderEmail"); }
        public bool GetSubject(StringBuilder subject) { return Get(subject, "Subject"); }
        public bool GetReceivedTime(StringBuilder received) { return Get(received, "Received"); }
        public bool GetEntryID(StringBuilder entryID) { return Get(entryID, "EntryID"); }

        public bool GetBody(out string body)
        {
            body = Element["Body"] == null ? "" : Element["Body"].InnerText;
            return body != "";
        }

        /// <summary>
        /// The size in bytes of the message's own XML, as SaveAsMsg writes it.
        /// </summary>
        public int GetSize()
        {
            return Encoding.UTF8.GetByteCount(Element.OuterXml);
        }

        public int GetAttachmentCount()
        {
            return Element.GetElementsByTagName("Attachment").Count;
        }

        public bool SaveAsMsg(string path)
        {
            System.IO.File.WriteAllText(path, Element.OuterXml);
            return true;
        }
    }
}
