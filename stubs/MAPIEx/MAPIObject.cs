// Stand-in for the MAPIEx library: each object is an element of the store file (NetMAPI.cs).
using System;
using System.Text;
using System.Xml;

namespace MAPIEx
{
    public abstract class MAPIObject : IDisposable
    {
        public enum Importance { Low, Normal, High }

        internal NetMAPI Mapi;
        internal XmlElement Element;

        /// <summary>
        /// Makes a new element named kind, with a new EntryID, for the current folder of mapi;
        /// false where no folder is open.
        /// </summary>
        protected bool Create(NetMAPI mapi, string kind)
        {
            if (mapi.Folder == null)
                return false;
            Mapi = mapi;
            Element = mapi.Folder.Element.OwnerDocument.CreateElement(kind);
            Element.SetAttribute("EntryID", NewEntryID());
            return true;
        }

        protected static string NewEntryID()
        {
            return Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        /// <summary>
        /// Puts value in the buffer; false where it is empty.
        /// </summary>
        internal static bool Fill(StringBuilder buffer, string value)
        {
            buffer.Length = 0;
            buffer.Append(value);
            return value != "";
        }

        protected bool Get(StringBuilder buffer, string attribute)
        {
            return Fill(buffer, Element.GetAttribute(attribute));
        }

        public void Dispose()
        {
        }
    }
}
