using System.Xml;

namespace PLTUtil
{
    public class PLTXml
    {
        /// <summary>
        /// The text of the child element pName of the first node that pXPath selects; "" where
        /// there is none.
        /// </summary>
        public string ReadNode(XmlDocument pDoc, string pXPath, string pName)
        {
            XmlNode oNode = pDoc.SelectSingleNode(pXPath);

            if (oNode == null || oNode[pName] == null)
            {
                return "";
            }

            return oNode[pName].InnerText;
        }
    }
}
