// Stand-in for the MAPIEx library: a folder is a Folder element of the store file (NetMAPI.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace MAPIEx
{
    public class MAPIFolder : MAPIObject
    {
        // The attribute that each SortFields value sorts on, in the enum's order.
        private static readonly string[] sortAttributes = { "Received", "Name", "Start" };

        private int nextSubFolder;
        private int nextItem;
        private bool unreadOnly;
        private bool ascending;
        private string sortAttribute;

        public bool GetHierarchy()
        {
            nextSubFolder = 0;
            return true;
        }

        public bool GetNextSubFolder(out MAPIFolder folder, StringBuilder name)
        {
            XmlElement element = Children("Folder").ElementAtOrDefault(nextSubFolder++);
            folder = element == null ? null : new MAPIFolder { Mapi = Mapi, Element = element };
            Fill(name, element == null ? "" : element.GetAttribute("Name"));
            return folder != null;
        }

        /// <summary>
        /// Starts a new walk over the folder's items, unsorted and unfiltered.
        /// </summary>
        public bool GetContents()
        {
            nextItem = 0;
            unreadOnly = false;
            sortAttribute = null;
            return true;
        }

        public void SortContents(bool ascending, SortFields field)
        {
            this.ascending = ascending;
            sortAttribute = sortAttributes[(int)field];
        }

        public void SetUnreadOnly(bool unreadOnly)
        {
            this.unreadOnly = unreadOnly;
        }

        /// <summary>
        /// The next item element named kind in the order and filter set since GetContents.
        /// </summary>
        internal XmlElement NextItem(string kind)
        {
            IEnumerable<XmlElement> items = Children(kind).Where(e => !unreadOnly || e.GetAttribute("Unread") == "true");
            if (sortAttribute != null)
            {
                items = ascending
                    ? items.OrderBy(e => e.GetAttribute(sortAttribute), StringComparer.OrdinalIgnoreCase)
                    : items.OrderByDescending(e => e.GetAttribute(sortAttribute), StringComparer.OrdinalIgnoreCase);
            }
            return items.ElementAtOrDefault(nextItem++);
        }

        internal MAPIFolder SubFolder(string name)
        {
            XmlElement element = Children("Folder").FirstOrDefault(e => e.GetAttribute("Name") == name);
            return element == null ? null : new MAPIFolder { Mapi = Mapi, Element = element };
        }

        private IEnumerable<XmlElement> Children(string name)
        {
            return Element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == name);
        }

        /// <summary>
        /// Opens the sub-folder of that name, made first where there is none.
        /// </summary>
        public bool CreateSubFolder(string name, out MAPIFolder folder)
        {
            folder = SubFolder(name);
            if (folder == null)
            {
                XmlElement element = Element.OwnerDocument.CreateElement("Folder");
                element.SetAttribute("Name", name);
                Element.AppendChild(element);
                folder = new MAPIFolder { Mapi = Mapi, Element = element };
            }
            return true;
        }

        /// <summary>
        /// Puts a copy, with an EntryID of its own, of a message of this folder into dest.
        /// </summary>
        public bool CopyMessage(MAPIMessage message, MAPIFolder dest)
        {
            if (message.Element.ParentNode != Element)
                return false;
            XmlElement copy = (XmlElement)message.Element.CloneNode(true);
            copy.SetAttribute("EntryID", NewEntryID());
            dest.Element.AppendChild(copy);
            return true;
        }

        public bool MoveMessage(MAPIMessage message, MAPIFolder dest)
        {
            if (message.Element.ParentNode != Element)
                return false;
            dest.Element.AppendChild(message.Element);
            return true;
        }

        public bool DeleteMessage(MAPIMessage message)
        {
            if (message.Element.ParentNode != Element)
                return false;
            Element.RemoveChild(message.Element);
            return true;
        }
    }
}
