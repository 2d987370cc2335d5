// Stand-in for the MAPIEx library: an appointment is an Appointment element of the store file
// (NetMAPI.cs).
using System;
using System.Text;

namespace MAPIEx
{
    public class MAPIAppointment : MAPIObject
    {
        /// <summary>
        /// Starts a new appointment for the current folder; Save adds it there.
        /// </summary>
        public bool Create(NetMAPI mapi)
        {
            return Create(mapi, "Appointment");
        }

        public void SetStartTime(DateTime start) { Element.SetAttribute("Start", start.ToString("s")); }
        public void SetEndTime(DateTime end) { Element.SetAttribute("End", end.ToString("s")); }
        public void SetSubject(string subject) { Element.SetAttribute("Subject", subject); }
        public void SetLocation(string location) { Element.SetAttribute("Location", location); }

        public bool Save()
        {
            if (Element.ParentNode == null)
                Mapi.Folder.Element.AppendChild(Element);
            return true;
        }

        public bool GetSubject(StringBuilder subject) { return Get(subject, "Subject"); }
        public bool GetLocation(StringBuilder location) { return Get(location, "Location"); }
        public bool GetStartTime(StringBuilder start) { return Get(start, "Start"); }
        public bool GetEndTime(StringBuilder end) { return Get(end, "End"); }
    }
}
