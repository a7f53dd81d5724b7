using cz.belletix.OpenXML.LibXLSX;
using System;
using System.Xml;

namespace cz.belletix.LibOpenXML.DocxElement
{
    [Serializable]
    //  v4.1.34.7
    public class DataFieldText : WordElementBase
    {
        public const string BookmarkEndNode = "bookmarkEnd";
        public const string BookmarkStartNode = "bookmarkStart";
        public const string CalculateOnExitNode = "calcOnExit";
        public const string DefaultNode = "default";
        public const string EnabledNode = "enabled";
        public const string FieldCharacterNode = "fldChar";
        public const string FieldCharacterTypeAttribute = "fldCharType";
        public const string FormFieldDataNode = "ffData";
        public const string IdAttribute = "id";
        public const string InStringNode = "instrText";
        public const string NameAttribute = "name";
        public const string NameNode = "name";
        public const string NoProofNode = "noProof";
        public const string SpaceAttribute = "space";
        public const string TextInputNode = "textInput";
        public const string ValueAttribute = "val";

        public DataFieldText()
        {
            //  id...
            //  jméno...
            //  text...
            DocumentItemId = Int32.MinValue;
            Id = int.MinValue;
            Name = string.Empty;
            Text = string.Empty;
        }

        public int DocumentItemId { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Text { get; set; }

        public void CreateWordDataFieldTextNode(XmlDocument XMLDocumentObject, ref XmlNode ParagraphNode)
        {
            XmlNode oBookmarkEndNode = XMLDocumentObject.CreateElement(BookmarkEndNode, Word2006XMLNs);
            oBookmarkEndNode.AppendNewAttribute(XMLDocumentObject, "w:" + IdAttribute, Id.ToString(), Word2006XMLNs);

            XmlNode oBookmarkStartNode = XMLDocumentObject.CreateElement(BookmarkStartNode, Word2006XMLNs);
            oBookmarkStartNode.AppendNewAttribute(XMLDocumentObject, "w:" + NameAttribute, Name, Word2006XMLNs);
            oBookmarkStartNode.AppendNewAttribute(XMLDocumentObject, "w:" + IdAttribute, Id.ToString(), Word2006XMLNs);

            XmlNode oCalculateOnExitNode = XMLDocumentObject.CreateElement(CalculateOnExitNode, Word2006XMLNs);
            oCalculateOnExitNode.AppendNewAttribute(XMLDocumentObject, ValueAttribute, "0", Word2006XMLNs);

            XmlNode oDefaultNode = XMLDocumentObject.CreateElement(DefaultNode, Word2006XMLNs);
            oDefaultNode.AppendNewAttribute(XMLDocumentObject, ValueAttribute, Text, Word2006XMLNs);

            XmlNode oEnabledNode = XMLDocumentObject.CreateElement(EnabledNode, Word2006XMLNs);

            XmlNode oFieldCharacterNode1;
            XmlNode oFieldCharacterNode2;
            XmlNode oFieldCharacterNode3 = XMLDocumentObject.CreateElement(FieldCharacterNode, Word2006XMLNs);
            oFieldCharacterNode3.AppendNewAttribute(XMLDocumentObject, FieldCharacterTypeAttribute, "begin", Word2006XMLNs);

            XmlNode oFormFieldDataNode = XMLDocumentObject.CreateElement(FormFieldDataNode, Word2006XMLNs);
            XmlNode oInStringNode = XMLDocumentObject.CreateElement(InStringNode, Word2006XMLNs);
            XmlNode oInStringNodeNameNode = XMLDocumentObject.CreateElement("name", Word2006XMLNs);
            oInStringNodeNameNode.AppendNewAttribute(XMLDocumentObject, ValueAttribute, Name, Word2006XMLNs);
            XmlNode oNoProofNode;
            XmlNode oRowNode1;
            XmlNode oRowNode2;
            XmlNode oRowNode3;
            XmlNode oRowNode4;
            XmlNode oRowNode5;
            XmlNode oRowPropertyNode;
            XmlNode oTextContentNode;
            XmlNode oTextInputNode = XMLDocumentObject.CreateElement(TextInputNode, Word2006XMLNs);

            oInStringNode.AppendNewAttribute(XMLDocumentObject, SpaceAttribute, "preserve");
            oInStringNode.InnerText = " FORMTEXT ";

            oFieldCharacterNode2 = XMLDocumentObject.CreateElement(FieldCharacterNode, Word2006XMLNs);
            oFieldCharacterNode2.AppendNewAttribute(XMLDocumentObject, FieldCharacterTypeAttribute, "separate", Word2006XMLNs);

            oFieldCharacterNode1 = XMLDocumentObject.CreateElement(FieldCharacterNode, Word2006XMLNs);
            oFieldCharacterNode1.AppendNewAttribute(XMLDocumentObject, FieldCharacterTypeAttribute, "end", Word2006XMLNs);

            oRowNode1 = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, Word2006XMLNs);
            oRowNode2 = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, Word2006XMLNs);
            oRowNode3 = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, Word2006XMLNs);
            oRowNode4 = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, Word2006XMLNs);
            oRowNode5 = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, Word2006XMLNs);
            oRowPropertyNode = XMLDocumentObject.CreateElement(Paragraph.ContentRowPropertyNode, Word2006XMLNs);
            oNoProofNode = XMLDocumentObject.CreateElement(NoProofNode, Word2006XMLNs);
            oTextContentNode = XMLDocumentObject.CreateElement(Paragraph.ContentTextNode, Word2006XMLNs);
            oTextContentNode.InnerText = Text;

            oTextInputNode.AppendChild(oDefaultNode);
            oFormFieldDataNode.AppendChild(oInStringNodeNameNode);
            oFormFieldDataNode.AppendChild(oEnabledNode);
            oFormFieldDataNode.AppendChild(oCalculateOnExitNode);
            oFormFieldDataNode.AppendChild(oTextInputNode);
            oFieldCharacterNode3.AppendChild(oFormFieldDataNode);
            oRowNode2.AppendChild(oFieldCharacterNode3);
            oRowNode4.AppendChild(oInStringNode);
            oRowNode5.AppendChild(oFieldCharacterNode2);
            oRowPropertyNode.AppendChild(oNoProofNode);
            oRowNode1.AppendChild(oRowPropertyNode);
            oRowNode1.AppendChild(oTextContentNode);
            oRowNode3.AppendChild(oFieldCharacterNode1);

            ParagraphNode.AppendChild(oBookmarkStartNode);
            ParagraphNode.AppendChild(oRowNode2);
            ParagraphNode.AppendChild(oRowNode4);
            ParagraphNode.AppendChild(oRowNode5);
            ParagraphNode.AppendChild(oRowNode1);
            ParagraphNode.AppendChild(oRowNode3);
            ParagraphNode.AppendChild(oBookmarkEndNode);
        }
    }
}
