/*
 * XmlNode and list helpers for the DOCX code. They add attributes, look up text and data fields by
 * id or by name within a document item, and run XPath against WordprocessingML with a fixed prefix
 * table. XmlDocSelectSingleNode builds a fresh namespace manager through GetOpenXmlNsManager on
 * each call. The paragraph helpers build on it to find or create w:pPr before they set a style.
 * None of the object extensions reads its receiver; the receiver only lets them be called as
 * extensions.
 */
using cz.belletix.LibOpenXML.DocxElement;
using System;
using System.Collections.Generic;
using System.Xml;

namespace cz.belletix.OpenXML.LibXLSX
{
    public static class ExtendedMethodes
    {
        /// <summary>
        /// Shorthand for the overload below with no namespace, so the attribute is created under
        /// its plain name.
        /// </summary>
        public static void AppendNewAttribute(this XmlNode MyObject, XmlDocument XMLDocumentObject, string AttributeName, string AttributeValue)
        {
            ExtendedMethodes.AppendNewAttribute(MyObject, XMLDocumentObject, AttributeName, AttributeValue, null);
        }
        /// <summary>
        /// Creates the attribute in the given namespace, or with no namespace when NamespaceName is
        /// null or empty, appends it, then sets its value by looking it up again by AttributeName.
        /// For the namespaced case that lookup name must be the qualified one, such as "w:rsidR".
        /// Appending an attribute whose name is already present replaces the old one. MyObject must
        /// be an element, since other node types have no attribute collection.
        /// </summary>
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
        /// <summary>
        /// Returns the first field whose Id matches, or null when none does. Any exception raised
        /// during the search, for example from a null list or a null entry, is swallowed and also
        /// gives null.
        /// </summary>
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
        /// <summary>
        /// A name alone is not unique, because the same name can occur in several document items,
        /// so the match needs both Name and DocumentItemId. The comparison uses == on strings,
        /// which is ordinal and case-sensitive.
        /// </summary>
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
        /// <summary>
        /// Builds a new manager over the given name table on every call. It binds the short
        /// prefixes used by XPath strings in this code, from w and v to wp14, to the DOCX namespace
        /// constants, so queries must use exactly these prefixes.
        /// </summary>
        public static XmlNamespaceManager GetOpenXmlNsManager(this object MyObject, XmlNameTable nt)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(nt);

            nsMgr.AddNamespace("w", DOCX.NS_W);

            nsMgr.AddNamespace("v", DOCX.NS_V);

            // and o is defined in the OpenXML for VML markup

            nsMgr.AddNamespace("o", DOCX.NS_O);
            nsMgr.AddNamespace("ct", DOCX.NS_CT);
            nsMgr.AddNamespace("r", DOCX.NS_R);
            nsMgr.AddNamespace("rr", DOCX.NS_RR);
            nsMgr.AddNamespace("a", DOCX.NS_A);
            nsMgr.AddNamespace("wp", DOCX.NS_WP);
            nsMgr.AddNamespace("mc", DOCX.NS_MC);
            nsMgr.AddNamespace("wps", DOCX.NS_WPS);
            nsMgr.AddNamespace("w10", DOCX.NS_W10);
            nsMgr.AddNamespace("wp14", DOCX.NS_WP14);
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
        /// <summary>
        /// The name table comes from nod.OwnerDocument, so nod must belong to a document and cannot
        /// be the XmlDocument itself, whose OwnerDocument is null. Returns the first match, or null
        /// when nothing matches.
        /// </summary>
        public static XmlNode XmlDocSelectSingleNode(this Object MyObject, XmlNode nod, string xPath)
        {
            return nod.SelectSingleNode(xPath, MyObject.GetOpenXmlNsManager(nod.OwnerDocument.NameTable));
        }
        /// <summary>
        /// Finds the direct w:pPr child of paragraph xnPm and creates it when it is absent. The new
        /// node goes in as the first child because paragraph properties precede the runs. For an
        /// empty paragraph FirstChild is null, and InsertBefore then simply appends.
        /// </summary>
        internal static XmlNode GetParagraphPPr(this object MyObject, XmlDocument XdDocument, XmlNode xnPm)
        {
            XmlNode xnPPr = MyObject.XmlDocSelectSingleNode(xnPm, "w:pPr");
            if (xnPPr == null)
            {
                xnPPr = XdDocument.CreateElement("w:pPr", DOCX.NS_W);
                xnPm.InsertBefore(xnPPr, xnPm.FirstChild);
            }
            return xnPPr;
        }
        /// <summary>
        /// Replaces all paragraph properties with a single w:pStyle. Every existing child of w:pPr,
        /// such as alignment or keep-with-next, is removed first, so only the style remains.
        /// </summary>
        internal static void SetParagraphStyle(this object MyObject, XmlDocument XdDocument, XmlNode xnPm, string StyleName)
        {
            XmlNode xnPPr = MyObject.GetParagraphPPr(XdDocument, xnPm);
            while (xnPPr.FirstChild != null)
            {
                xnPPr.RemoveChild(xnPPr.FirstChild);
            }
            XmlElement Elem = XdDocument.CreateElement("w:pStyle", DOCX.NS_W);
            XmlAttribute Att = XdDocument.CreateAttribute("w:val", DOCX.NS_W);
            Att.Value = StyleName;
            Elem.Attributes.Append(Att);
            xnPPr.AppendChild(Elem);
        }
    }
}
