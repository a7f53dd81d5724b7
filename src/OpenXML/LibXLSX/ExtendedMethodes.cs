using cz.belletix.LibOpenXML.DocxElement;
using System;
using System.Collections.Generic;
using System.Xml;

namespace cz.belletix.OpenXML.LibXLSX
{
    public static class ExtendedMethodes
    {
        public static void AppendNewAttribute(this XmlNode MyObject, XmlDocument XMLDocumentObject, string AttributeName, string AttributeValue)
        {
            ExtendedMethodes.AppendNewAttribute(MyObject, XMLDocumentObject, AttributeName, AttributeValue, null);
        }
        public static void AppendNewAttribute(this XmlNode MyObject, XmlDocument XMLDocumentObject, string AttributeName, string AttributeValue, string NamespaceName)
        {
            if (string.IsNullOrEmpty(NamespaceName))
            {
                MyObject.Attributes.Append(XMLDocumentObject.CreateAttribute(AttributeName));
            }
            else
            {
                MyObject.Attributes.Append(XMLDocumentObject.CreateAttribute(AttributeName, NamespaceName));
            }
            MyObject.Attributes[AttributeName].Value = AttributeValue;
        }
        public static DataFieldText GetDataFieldTextById(this List<DataFieldText> MyObject, int ActualId)
        {
            DataFieldText ReturnValue = null;
            try
            {
                ReturnValue = MyObject.Find(x => x.Id == ActualId);
            }
            catch
            {

            }
            return ReturnValue;
        }
        public static DataFieldText GetDataFieldTextByName(this List<DataFieldText> MyObject, String ActualName, int ActualDocumentItemId)
        {
            DataFieldText ReturnValue = null;
            try
            {
                ReturnValue = MyObject.Find(x => x.Name == ActualName && x.DocumentItemId == ActualDocumentItemId);
            }
            catch
            {

            }
            return ReturnValue;
        }
        public static XmlNamespaceManager GetOpenXmlNsManager(this object MyObject, XmlNameTable nt)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(nt);

            nsMgr.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            nsMgr.AddNamespace("v", "urn:schemas-microsoft-com:vml");

            // and o is defined in the OpenXML for VML markup

            nsMgr.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            nsMgr.AddNamespace("ct", "http://schemas.openxmlformats.org/package/2006/content-types");
            nsMgr.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            nsMgr.AddNamespace("rr", "http://schemas.openxmlformats.org/package/2006/relationships");
            nsMgr.AddNamespace("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
            nsMgr.AddNamespace("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            nsMgr.AddNamespace("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
            nsMgr.AddNamespace("wps", "http://schemas.microsoft.com/office/word/2010/wordprocessingShape");
            nsMgr.AddNamespace("w10", "urn:schemas-microsoft-com:office:word");
            nsMgr.AddNamespace("wp14", "http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing");
            return nsMgr;
        }
        public static TextField GetTextFieldById(this List<TextField> MyObject, int ActualId)
        {
            TextField ReturnValue = null;
            try
            {
                ReturnValue = MyObject.Find(x => x.Id == ActualId);
            }
            catch
            {

            }
            return ReturnValue;
        }
        public static TextField GetTextFieldByName(this List<TextField> MyObject, String ActualName, int ActualDocumentItemId)
        {
            TextField ReturnValue = null;
            try
            {
                ReturnValue = MyObject.Find(x => x.Name == ActualName && x.DocumentItemId == ActualDocumentItemId);
            }
            catch
            {

            }
            return ReturnValue;
        }
        public static XmlNode XmlDocSelectSingleNode(this Object MyObject, XmlNode nod, string xPath)
        {
            return nod.SelectSingleNode(xPath, MyObject.GetOpenXmlNsManager(nod.OwnerDocument.NameTable));
        }
        internal static XmlNode GetParagraphPPr(this object MyObject, XmlDocument XdDocument, XmlNode xnPm)
        {
            XmlNode xnPPr = MyObject.XmlDocSelectSingleNode(xnPm, "w:pPr");
            if (xnPPr == null)
            {
                xnPPr = XdDocument.CreateElement("w:pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                xnPm.InsertBefore(xnPPr, xnPm.FirstChild);
            }
            return xnPPr;
        }
        internal static void SetParagraphStyle(this object MyObject, XmlDocument XdDocument, XmlNode xnPm, string StyleName)
        {
            XmlNode xnPPr = MyObject.GetParagraphPPr(XdDocument, xnPm);
            while (xnPPr.FirstChild != null)
            {
                xnPPr.RemoveChild(xnPPr.FirstChild);
            }
            XmlElement Elem = XdDocument.CreateElement("w:pStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            XmlAttribute Att = XdDocument.CreateAttribute("w:val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            Att.Value = StyleName;
            Elem.Attributes.Append(Att);
            xnPPr.AppendChild(Elem);
        }
    }
}
