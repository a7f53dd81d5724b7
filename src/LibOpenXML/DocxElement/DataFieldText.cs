/*
 * Emits a Word legacy text form field into an existing paragraph node. CreateWordDataFieldTextNode
 * builds the whole field from Id, Name and Text. It writes a bookmark pair sharing Id around five
 * runs: a begin field character carrying the form field data (name, enabled, calculate-on-exit
 * off, Text as default), a FORMTEXT instruction, a separator, a run showing Text with proofing
 * turned off, and an end field character. Nothing is returned, because every node is appended
 * straight onto the paragraph passed in, after whatever it already holds.
 */
using cz.belletix.OpenXML.LibXLSX;
using System;
using System.Xml;

namespace cz.belletix.LibOpenXML.DocxElement
{
    [Serializable]
    //  v4.1.34.7
    public class DataFieldText : WordElementBase
    {
        /// <summary>
        /// Local names of WordprocessingML elements and attributes; every element built from them
        /// is created in the Word 2006 main namespace inherited from the base class.
        /// </summary>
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

        /// <summary>
        /// Both numeric ids start at int.MinValue and the strings start empty; if Id is never set,
        /// both bookmark ids are written as "-2147483648".
        /// </summary>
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

        /// <summary>
        /// Not read when the field is emitted; Paragraph passes its own DocumentItemId together
        /// with the tag name to GetDataFieldTextByName when it looks up this object.
        /// </summary>
        public int DocumentItemId { get; set; }

        /// <summary>
        /// Written as the w:id of both bookmarkStart and bookmarkEnd, which is what pairs the two
        /// bookmark elements.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Used twice: as the bookmark name and as the form field name inside ffData.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Used twice: as the form field default value and as the visible text of the result run
        /// between the separate and end field characters.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Builds every node first, nests them afterwards, then appends seven siblings to
        /// ParagraphNode in the order bookmarkStart, begin run, instruction run, separate run,
        /// result run, end run, bookmarkEnd. The ref is never reassigned, so the caller's node is
        /// the one that grows, and calling this twice on one paragraph adds a second full field
        /// after the first.
        /// </summary>
        public void CreateWordDataFieldTextNode(XmlDocument XMLDocumentObject, ref XmlNode ParagraphNode)
        {
            // The end bookmark is created first but appended last, closing the range that
            // bookmarkStart opens around the whole field.
            XmlNode oBookmarkEndNode = XMLDocumentObject.CreateElement(BookmarkEndNode, Word2006XMLNs);
            oBookmarkEndNode.AppendNewAttribute(XMLDocumentObject, "w:" + IdAttribute, Id.ToString(), Word2006XMLNs);

            XmlNode oBookmarkStartNode = XMLDocumentObject.CreateElement(BookmarkStartNode, Word2006XMLNs);
            oBookmarkStartNode.AppendNewAttribute(XMLDocumentObject, "w:" + NameAttribute, Name, Word2006XMLNs);
            oBookmarkStartNode.AppendNewAttribute(XMLDocumentObject, "w:" + IdAttribute, Id.ToString(), Word2006XMLNs);

            // calcOnExit is fixed to "0", so leaving the field does not trigger recalculation.
            XmlNode oCalculateOnExitNode = XMLDocumentObject.CreateElement(CalculateOnExitNode, Word2006XMLNs);
            oCalculateOnExitNode.AppendNewAttribute(XMLDocumentObject, ValueAttribute, "0", Word2006XMLNs);

            XmlNode oDefaultNode = XMLDocumentObject.CreateElement(DefaultNode, Word2006XMLNs);
            oDefaultNode.AppendNewAttribute(XMLDocumentObject, ValueAttribute, Text, Word2006XMLNs);

            // An enabled element with no attributes marks the form field as editable.
            XmlNode oEnabledNode = XMLDocumentObject.CreateElement(EnabledNode, Word2006XMLNs);

            XmlNode oFieldCharacterEndNode;
            XmlNode oFieldCharacterSeparateNode;
            // The begin field character carries ffData as its child, which is where the form field
            // settings are read from.
            XmlNode oFieldCharacterBeginNode = XMLDocumentObject.CreateElement(FieldCharacterNode, Word2006XMLNs);
            oFieldCharacterBeginNode.AppendNewAttribute(XMLDocumentObject, FieldCharacterTypeAttribute, "begin", Word2006XMLNs);

            XmlNode oFormFieldDataNode = XMLDocumentObject.CreateElement(FormFieldDataNode, Word2006XMLNs);
            XmlNode oInStringNode = XMLDocumentObject.CreateElement(InStringNode, Word2006XMLNs);
            XmlNode oFormFieldNameNode = XMLDocumentObject.CreateElement(NameNode, Word2006XMLNs);
            oFormFieldNameNode.AppendNewAttribute(XMLDocumentObject, ValueAttribute, Name, Word2006XMLNs);
            XmlNode oNoProofNode;
            XmlNode oTextRowNode;
            XmlNode oBeginRowNode;
            XmlNode oEndRowNode;
            XmlNode oInStringRowNode;
            XmlNode oSeparateRowNode;
            XmlNode oRowPropertyNode;
            XmlNode oTextContentNode;
            XmlNode oTextInputNode = XMLDocumentObject.CreateElement(TextInputNode, Word2006XMLNs);

            // Marked to preserve spaces so the blanks on both sides of " FORMTEXT " are kept.
            oInStringNode.AppendNewAttribute(XMLDocumentObject, SpaceAttribute, "preserve");
            oInStringNode.InnerText = " FORMTEXT ";

            oFieldCharacterSeparateNode = XMLDocumentObject.CreateElement(FieldCharacterNode, Word2006XMLNs);
            oFieldCharacterSeparateNode.AppendNewAttribute(XMLDocumentObject, FieldCharacterTypeAttribute, "separate", Word2006XMLNs);

            oFieldCharacterEndNode = XMLDocumentObject.CreateElement(FieldCharacterNode, Word2006XMLNs);
            oFieldCharacterEndNode.AppendNewAttribute(XMLDocumentObject, FieldCharacterTypeAttribute, "end", Word2006XMLNs);

            oTextRowNode = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, Word2006XMLNs);
            oBeginRowNode = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, Word2006XMLNs);
            oEndRowNode = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, Word2006XMLNs);
            oInStringRowNode = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, Word2006XMLNs);
            oSeparateRowNode = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, Word2006XMLNs);
            // Only the result run gets run properties, holding noProof so the shown value is not
            // proof-checked.
            oRowPropertyNode = XMLDocumentObject.CreateElement(Paragraph.ContentRowPropertyNode, Word2006XMLNs);
            oNoProofNode = XMLDocumentObject.CreateElement(NoProofNode, Word2006XMLNs);
            oTextContentNode = XMLDocumentObject.CreateElement(Paragraph.ContentTextNode, Word2006XMLNs);
            oTextContentNode.InnerText = Text;

            // Inside ffData the order is name, enabled, calcOnExit, textInput; each node is
            // appended once because an XmlNode can have only one parent.
            oTextInputNode.AppendChild(oDefaultNode);
            oFormFieldDataNode.AppendChild(oFormFieldNameNode);
            oFormFieldDataNode.AppendChild(oEnabledNode);
            oFormFieldDataNode.AppendChild(oCalculateOnExitNode);
            oFormFieldDataNode.AppendChild(oTextInputNode);
            oFieldCharacterBeginNode.AppendChild(oFormFieldDataNode);
            oBeginRowNode.AppendChild(oFieldCharacterBeginNode);
            oInStringRowNode.AppendChild(oInStringNode);
            oSeparateRowNode.AppendChild(oFieldCharacterSeparateNode);
            oRowPropertyNode.AppendChild(oNoProofNode);
            oTextRowNode.AppendChild(oRowPropertyNode);
            oTextRowNode.AppendChild(oTextContentNode);
            oEndRowNode.AppendChild(oFieldCharacterEndNode);

            // The runs go in the order begin, instruction, separate, result, end, which is the
            // sequence a complex field needs, and the bookmarks wrap all five runs.
            ParagraphNode.AppendChild(oBookmarkStartNode);
            ParagraphNode.AppendChild(oBeginRowNode);
            ParagraphNode.AppendChild(oInStringRowNode);
            ParagraphNode.AppendChild(oSeparateRowNode);
            ParagraphNode.AppendChild(oTextRowNode);
            ParagraphNode.AppendChild(oEndRowNode);
            ParagraphNode.AppendChild(oBookmarkEndNode);
        }
    }
}
