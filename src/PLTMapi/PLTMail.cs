/*
 * Builds a MailMessage from the public fields and sends it through an SmtpClient, giving the
 * outcome as a return code with any error text left in retMsg. A caller sets the fields, then
 * calls SendMail. Only retMsg is changed by a send, so one instance can be reused for a second
 * mail.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace PLTMapi
{
    /// <summary>
    /// Sends one mail over SMTP with the fields that Form1.ProgType0 sets.
    /// </summary>
    public class PLTMail
    {
        public string smtpServer = "";
        public int smtpPort;
        public string smtpUser = "";
        public string smtpPassword = "";
        public string from = "";
        /// <summary>
        /// MailAddressCollection.Add splits on commas, so one string can name several recipients;
        /// an empty toList throws, which the catch turns into a return of 1.
        /// </summary>
        public string toList = "";
        public string ccList = "";
        public string subject = "";
        public string body = "";
        public Boolean IsBodyHtml;
        public Boolean EnableSsl;
        public Boolean UseDefaultCredentials;
        /// <summary>
        /// Fixed at 100 slots; null or empty slots are skipped, so callers may fill any of them.
        /// </summary>
        public string[] Attachment = new string[100];
        public string retMsg = "";

        /// <summary>
        /// Returns 0 when the server took the mail; otherwise 1, with the error in retMsg.
        /// </summary>
        public int SendMail()
        {
            try
            {
                // Disposing the message also releases the attachment files opened below.
                using (MailMessage message = new MailMessage())
                using (SmtpClient client = new SmtpClient(smtpServer, smtpPort))
                {
                    message.From = new MailAddress(from);
                    message.To.Add(toList);
                    // Add throws on an empty string, so an empty CC list has to be skipped rather
                    // than passed through.
                    if (ccList != "")
                    {
                        message.CC.Add(ccList);
                    }
                    message.Subject = subject;
                    message.Body = body;
                    message.IsBodyHtml = IsBodyHtml;

                    // Empty slots are gaps left by Form1, not the end of the list.
                    foreach (string file in Attachment)
                    {
                        if (!string.IsNullOrEmpty(file))
                        {
                            // The file is opened here, so a missing path fails before any
                            // connection is made.
                            message.Attachments.Add(new Attachment(file));
                        }
                    }

                    client.EnableSsl = EnableSsl;
                    // With default credentials, smtpUser and smtpPassword are ignored.
                    if (UseDefaultCredentials)
                    {
                        client.UseDefaultCredentials = true;
                    }
                    else
                    {
                        client.Credentials = new NetworkCredential(smtpUser, smtpPassword);
                    }

                    client.Send(message);
                }
            }
            catch (Exception ex)
            {
                // The inner message is appended because an SmtpException often keeps the
                // underlying socket or authentication error there.
                retMsg = "Send mail error: " + ex.Message
                    + (ex.InnerException == null ? "" : " " + ex.InnerException.Message);
                return 1;
            }

            // Cleared so that text from an earlier failed send does not remain after a success.
            retMsg = "";
            return 0;
        }
    }
}
