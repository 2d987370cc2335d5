/*
 * Sends one email described by an XML file. The constructor reads command-line switches into
 * fields before the controls exist. The Load event then calls ProgType0 for program type 0.
 * ProgType0 loads the XML into the same fields and checks them in a fixed order. It copies them
 * onto the PLTMail sender and calls SendMail. Every path through ProgType0 ends by closing the
 * form, and the exit code it leaves is 0 only when SendMail returns 0. Most message boxes appear
 * only while showErrMsg is 1.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace PLTMail
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Fixed number of attachment slots. It sizes the Attachment array, bounds the copy loop in
        /// ProgType0 and caps how many child nodes ReadMailAttachments walks.
        /// </summary>
        private static int maxAttachment = 100;

        public PLTUtil.PLTUtility PLTUtility = new PLTUtil.PLTUtility();
        public PLTUtil.PLTXml PLTXml = new PLTUtil.PLTXml();
        /// <summary>
        /// Sender object that ProgType0 fills field by field before calling SendMail. Its retMsg
        /// supplies the error text shown when sending fails.
        /// </summary>
        public PLTMapi.PLTMail PLTMail = new PLTMapi.PLTMail();

        /// <summary>
        /// Default XML path, kept only when the program starts with no arguments. With any
        /// argument, GetCmdLine replaces it with the xml switch value.
        /// </summary>
        public string xmlFileName =  @"F:\work\c#\Utility\PLTMail\bin\Release\mail.xml";

        /// <summary>
        /// These fields start as defaults and are overwritten by any matching element
        /// ReadMailGeneralSection finds. An element absent from the XML leaves its default in
        /// place, for example the server here or EnableSsl true.
        /// </summary>
        public string smtpServer = "smtp.gmail.com";
        /// <summary>
        /// Starts at 0, so the port check in ProgType0 stops the send unless the XML supplies a
        /// positive SMTPPort.
        /// </summary>
        public int smtpPort;
        public string smtpUser=""; 
        public string smtpPassword=""; 
        public string toList="";
        public string from = "";
        public string ccList = "";
        public string subject = "";
        public string body = "";
        public Boolean IsBodyHtml;
        public string[] Attachment = new string[maxAttachment];
        public Boolean EnableSsl = true;
        public Boolean UseDefaultCredentials = true;

        /// <summary>
        /// progType 0 is the only type the Load handler acts on. deleteXmlFile 1 removes the XML
        /// file after a send attempt. showErrMsg 1 enables error boxes, and any other number
        /// silences them.
        /// </summary>
        public int progType;
        public int deleteXmlFile;
        public int showErrMsg = 1;

        public Form1()
        {
            // Runs before InitializeComponent, so the switches are set well before the Load event,
            // which fires later when the form is shown.
            GetCmdLine();
            InitializeComponent();
        }

        public void GetCmdLine()
        {
            string[] args = Environment.GetCommandLineArgs();

            PLTUtil.Arguments CmdLine = new PLTUtil.Arguments(args);

            if (args.Length > 1)
            {
                xmlFileName = CmdLine["xml"];
            }

            // The presence of the del switch is enough; its value is not read.
            if (CmdLine["del"] != null)
            {
                deleteXmlFile = 1;
            }
            
            string pStr;
            pStr = CmdLine["progtype"];

            if (pStr != null)
            {
                // Convert.ToInt32 throws on non-numeric text, and nothing here catches it, so a
                // non-numeric progtype stops construction of the form.
                progType = Convert.ToInt32(pStr.Trim());
            }
            else
            {
                progType = 0;
            }

            // The pw switch is read only for program type 0. The XML is loaded later, so an
            // SMTPPassword element in the file overrides a password given here.
            if (progType == 0)
            {
                pStr = CmdLine["pw"];
                if (pStr != null)
                {
                    this.smtpPassword = pStr;
                }
            }

            pStr = CmdLine["showerrmsg"];
            if (pStr != null)
            {
                // Defaults to 1, so boxes show unless showerrmsg gives another number such as 0.
                // Non-numeric text throws here just as progtype does.
                showErrMsg = Convert.ToInt32(pStr.Trim());
            }
            else
            {
                showErrMsg = 1;
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Other program types do nothing on load, and the form stays open showing its default
            // label.
            if (progType == 0)
            {
                ProgType0();
            }
        }

        public void ProgType0()
        {
            int iRet;

            // Set to failure first so that every early return below leaves exit code 1. Only a
            // successful SendMail switches it to 0.
            Environment.ExitCode = 1;

            if (xmlFileName == "")
            {
                // This box ignores showErrMsg.
                MessageBox.Show("Invalid command line");
                this.Close();
                return;
            }

            // A missing file closes the form before any XML is read. The catch reports an
            // exception raised while showing the box or closing.
            if ( ! File.Exists(xmlFileName) )
            {
                try
                {
                    if (showErrMsg == 1)
                    {
                        MessageBox.Show("No input file found: " + xmlFileName + Environment.NewLine + "mail process not completed");
                    }
                    this.Close();
                    return;
                }
                catch (Exception ex)
                {
                    if (showErrMsg == 1)
                    {
                        MessageBox.Show("Error: " + ex.Message + Environment.NewLine + " mail process not completed");
                    }
                }
                this.Close();
                return;
            }

            // Fills the fields from the file. LoadMailXML shows its own error messages.
            iRet = LoadMailXML(0, xmlFileName);

            this.Text = "Send email...";

            // Fields are checked in this order: server, port, user, from, password, to, subject,
            // body. The first blank one shows its message and closes the form. Later fields are
            // then not checked, and nothing is sent.
            if (this.smtpServer == "")
            {
                if (showErrMsg == 1)
                {
                    MessageBox.Show("smtp server field is blank");
                }
                this.Close();
                return;
            }

            PLTMail.smtpServer = smtpServer;

            if (smtpPort <= 0)
            {
                if (showErrMsg == 1)
                {
                    MessageBox.Show("smtp port field is blank");
                }
                this.Close();
                return;
            }

            PLTMail.smtpPort = smtpPort;

            if (smtpUser == "")
            {
                if (showErrMsg == 1)
                {
                    MessageBox.Show("smtp user field is blank");
                }
                this.Close();
                return;
            }

            PLTMail.smtpUser = smtpUser;

            if (from == "")
            {
                if (showErrMsg == 1)
                {
                    MessageBox.Show("Email from field is blank");
                }
                this.Close();
                return;
            }
            PLTMail.from = from;

            if (smtpPassword == "")
            {
                if (showErrMsg == 1)
                {
                    MessageBox.Show("Email password field is blank");
                }
                this.Close();
                return;
            }
            PLTMail.smtpPassword = smtpPassword;

            if (toList == "")
            {
                if (showErrMsg == 1)
                {
                    MessageBox.Show("Email to field is blank");
                }
                this.Close();
                return;
            }

            // ccList is copied without a check, so an empty Cc list is allowed.
            PLTMail.toList = toList;
            PLTMail.ccList = ccList;

            if (subject == "")
            {
                if (showErrMsg == 1)
                {
                    MessageBox.Show("Email subject field is blank");
                }
                this.Close();
                return;
            }

            PLTMail.subject = subject;

            if (body == "")
            {
                if (showErrMsg == 1)
                {
                    MessageBox.Show("Email body field is blank");
                }
                this.Close();
                return;
            }

            PLTMail.body = body;
            PLTMail.IsBodyHtml = IsBodyHtml;

            PLTMail.EnableSsl = this.EnableSsl;
            PLTMail.UseDefaultCredentials = this.UseDefaultCredentials;
            
            // Non-empty slots are copied to the same index, and empty or null slots are skipped,
            // so gaps left by ReadMailAttachments are not closed up.
            for (int i = 0; i < maxAttachment; i++)
            {
                if (Attachment[i] != null)
                {
                    if (Attachment[i] != "")
                    {
                        PLTMail.Attachment[i] = Attachment[i];
                    }
                }
            }

            // The label shows the recipients while SendMail runs. A return of 0 counts as success,
            // and any other value as failure.
            label1.Text = "Send email to " + toList;
            iRet = PLTMail.SendMail();

            if (iRet != 0)
            {
                if (showErrMsg == 1)
                {
                    MessageBox.Show(PLTMail.retMsg);
                }
                Environment.ExitCode = 1;
            }
            else
            {
                Environment.ExitCode = 0;
            }

            // Deletion follows both success and failure. The early returns above skip it, which
            // leaves the file in place.
            if (deleteXmlFile == 1)
            {
                File.Delete(xmlFileName);
            }

            this.Close();
        }

        public void LoadDefaultValue()
        {

        }

        /// <summary>
        /// Returns 0 on success and 1 on any failure, after showing the reason when showErrMsg is
        /// 1. The General section's Program element must be exactly PLTMail.exe, and its Version
        /// must convert to 1 or more. Only then are the general fields and attachments read.
        /// </summary>
        int LoadMailXML(int pSetDefault, string pXMLFile)
        {
            if (pSetDefault == 1) LoadDefaultValue();

            try
            {
                string retStr;
                double dValue = 0;

                XmlDocument thisXmlDoc = new XmlDocument();
                // Load throws for a missing or malformed file. The catch below turns that, and any
                // exception from the readers, into a return of 1.
                thisXmlDoc.Load(pXMLFile);

                retStr = PLTXml.ReadNode(thisXmlDoc, "//Mail/General", GlobalVar.ProgXmlLabel);

                if (retStr != GlobalVar.ProgXmlValue)
                {
                    if (showErrMsg == 1)
                    {
                        MessageBox.Show("Invalid xml format file: " + pXMLFile);
                    }
                    return 1;
                }

                retStr = PLTXml.ReadNode(thisXmlDoc, "//Mail/General", GlobalVar.VersionLabel);

                if (retStr == "")
                {
                    if (showErrMsg == 1)
                    {
                        MessageBox.Show("Invalid version xml file: " + pXMLFile);
                    }

                    return 1;
                }

                // The converted number is compared, not the text, so a Version of 2 passes and one
                // that converts to 0.9 is rejected.
                dValue = PLTUtility.ConvertToDouble(retStr);

                if (dValue < 1)
                {
                    if (showErrMsg == 1)
                    {
                        MessageBox.Show("Invalid version xml file: " + pXMLFile + Environment.NewLine
                            + "Version on xml file=" + dValue + Environment.NewLine
                            + "Version required is 1.0 or above");
                    }

                    return 1;
                }

                // General fields are read before attachments. Both run only after the checks pass,
                // so a rejected file leaves every field unchanged.
                ReadMailGeneralSection(thisXmlDoc);
                ReadMailAttachments(thisXmlDoc);

            }
            catch (System.Exception ex)
            {
                if (showErrMsg == 1)
                {
                    MessageBox.Show("Load mail error: " + ex.Message);
                }
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Reads every //Mail/General section and matches each child element by exact,
        /// case-sensitive name. Unknown names are ignored, and if an element repeats, the last one
        /// read wins. Values are taken as InnerText without trimming.
        /// </summary>
        public void ReadMailGeneralSection(XmlDocument pDoc)
        {
            XmlNodeList oNodeList;

            oNodeList = pDoc.SelectNodes("//Mail/General");

            foreach (XmlNode oNode in oNodeList)
            {
                XmlNodeList oChildNodeList = oNode.ChildNodes;

                foreach (XmlNode chNode in oChildNodeList)
                {
                    switch (chNode.Name)
                    {
                        case "SMTPServer":
                            smtpServer = chNode.InnerText;
                            break;
                        case "SMTPPort":
                            smtpPort = PLTUtility.ConvertToInt(chNode.InnerText);
                            break;
                        case "SMTPUser":
                            smtpUser = chNode.InnerText;
                            break;
                        case "SMTPPassword":
                            smtpPassword = chNode.InnerText;
                            break;
                        case "ToList":
                            toList = chNode.InnerText;
                            break;
                        case "From":
                            from = chNode.InnerText;
                            break;
                        case "CcList":
                            ccList = chNode.InnerText;
                            break;
                        case "Subject":
                            subject = chNode.InnerText;
                            break;
                        case "Body":
                            body = chNode.InnerText;
                            break;
                        // Only the exact text 0 gives false. Any other text, including empty,
                        // false or no, gives true, and the two flags below follow the same rule.
                        case "IsBodyHtml":
                            if (chNode.InnerText == "0")
                            {
                                IsBodyHtml = false;
                            }
                            else
                            {
                                IsBodyHtml = true;
                            }
                            break;
                        case "EnableSsl":
                            if (chNode.InnerText == "0")
                            {
                                EnableSsl = false;
                            }
                            else
                            {
                                EnableSsl = true;
                            }
                            break;
                        case "UseDefaultCredentials":
                            if (chNode.InnerText == "0")
                            {
                                UseDefaultCredentials = false;
                            }
                            else
                            {
                                UseDefaultCredentials = true;
                            }
                            break;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Clears every slot to empty first, so attachments from an earlier load do not remain.
        /// </summary>
        public void ReadMailAttachments(XmlDocument pDoc)
        {
            XmlNodeList oNodeList;
            // i is one slot index shared across all Attachments sections. It advances once per
            // child node, whether or not the node is an AttachedFile or its file exists. For
            // example, children [missing.txt, a.pdf] leave slot 0 empty and put a.pdf in slot 1.
            int i= 0;
            int j;       

            for (j = 0; j < maxAttachment; j++)
            {
                Attachment[j] = "";
            }
            
            oNodeList = pDoc.SelectNodes("//Mail/Attachments");

            foreach (XmlNode oNode in oNodeList)
            {
                XmlNodeList oChildNodeList = oNode.ChildNodes;

                foreach (XmlNode chNode in oChildNodeList)
                {
                    switch (chNode.Name)
                    {
                        case GlobalVar.AttachedFile:
                            // The existence check uses the trimmed path. A missing file is skipped
                            // with a notice but still uses up its slot.
                            if ( ! File.Exists(chNode.InnerText.Trim()) )
                            {
                                if (showErrMsg == 1)
                                {
                                    MessageBox.Show("No attachment file found " + chNode.InnerText + Environment.NewLine + "This file will not be included in email.");
                                }
                            }
                            else
                            {
                                // The path is trimmed, so a file on its own indented line is
                                // found and stored.
                                Attachment[i] = chNode.InnerText.Trim();
                            }
                            break;
                    }

                    i++;

                    // Stops after 100 child nodes, so no index past the end of the array is
                    // written.
                    if (i >= Attachment.Length) break;
                }

                // Later sections are not read either once all slots are used.
                if (i >= Attachment.Length) break;
            }
        }
    }
}
