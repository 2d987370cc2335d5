/*
 * Holds the fixed names and values that the XML mail file is checked against and read with.
 */
using System;

namespace PLTMail
{
    public static class GlobalVar
    {
        public static int     charttype;
        /// <summary>
        /// LoadMailXML requires the General section's Program element to equal ProgXmlValue exactly
        /// and its Version element to be non-empty.
        /// </summary>
        public static string  ProgXmlLabel = "Program";
        public static string  ProgXmlValue = "PLTMail.exe";
        public static string  VersionLabel = "Version";
        public static string  Version = "1.00";
        public static int MajorVersionNo = 1;
        public static int MinorVersionNo = 0;
        public static string  FileName = "XmlFileName";
        /// <summary>
        /// Element names of the General section. ReadMailGeneralSection matches the same text
        /// written as literals, so changing a value here does not change what is parsed.
        /// </summary>
        public const string SmtpServer = "SMTPServer";
        public const string SmtpPort = "SMTPPort";
        public const string SmtpUser = "SMTPUser";
        public const string SmtpPassword = "SMTPPassword";
        public const string ToList = "ToList";
        public const string From = "From";
        public const string CcList = "CcList";
        public const string Subject = "Subject";
        public const string Body = "Body";
        public const string IsBodyHtml = "IsBodyHtml";
        public const string EnableSsl = "EnableSsl";
        public const string UseDefaultCredentials = "UseDefaultCredentials";
        /// <summary>
        /// Used as a case label in ReadMailAttachments, which requires it to be a const.
        /// </summary>
        public const string AttachedFile = "AttachedFile";
    }
}
