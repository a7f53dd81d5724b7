/*
 * Turns one paragraph's settings and marked-up text into a w:p node that the caller inserts
 * itself. CreateWordParagraphNode first builds the paragraph-level properties. It then asks
 * GetTexts to cut Text at square-bracket tags into a list of plain text pieces, text fields and
 * data fields, and turns each entry into output. Paragraph-wide Bold, Italic, Underline and
 * FontSize are merged into every plain text run, while the two field lists and DocumentItemId
 * serve only to look up fields named by tags. CreateWordPageBreakNode is a separate static helper
 * for a paragraph holding just a page break.
 */
using cz.belletix.OpenXML.LibXLSX;
using System;
using System.Collections.Generic;
using System.Xml;

namespace cz.belletix.LibOpenXML.DocxElement
{
    [Serializable]
    //  v4.1.34.7
    public class Paragraph : WordElementBase
    {
        /// <summary>
        /// Element names in the Word 2006 main namespace; ContentRowNode, ContentRowPropertyNode
        /// and ContentTextNode are also used by DataFieldText to build its runs.
        /// </summary>
        public const string AlignParagraphNode = "jc";
        public const string BoldNode = "b";
        public const string ContentParagraphNode = "p";
        public const string ContentRowNode = "r";
        public const string ContentRowPropertyNode = "rPr";
        public const string ContentTextNode = "t";
        public const string ItalicNode = "i";
        public const string KeepNextNode = "keepNext";
        public const string ParagraphPropertyNode = "pPr";
        public const string ParagraphStyleNode = "pStyle";
        public const string SizeCsNode = "szCs";
        public const string SizeNode = "sz";
        public const string UnderlineNode = "u";
        public const string BreakNode = "br";
        public const string PageAttributeValue = "page";

        /// <summary>
        /// Both field lists start null, so tags in Text match no fields until TextFields or
        /// DataFields is assigned; FontSize null and alignment None mean no size or justification
        /// is written.
        /// </summary>
        public Paragraph()
        {
            //  bold...
            //  od datových polí?...
            //  id...
            //  velikost písma...
            //  zarovnani odstavce
            //  italika...
            //  udrzovat pohromade...
            //  styl odstavce...
            //  text...
            //  textová pole...
            //  podtext = underline...
            Bold = false;
            DataFields = null;
            DocumentItemId = Int32.MinValue;
            FontSize = null;
            HorizontalAlignment = HorizontalAlignmentType.None;
            Italic = false;
            KeepNext = false;
            ParagraphStyle = string.Empty;
            Text = string.Empty;
            TextFields = null;
            Underline = false;
        }

        public bool Bold { get; set; }

        /// <summary>
        /// Searched by tag name in GetTexts; a match is written out through
        /// DataFieldText.CreateWordDataFieldTextNode.
        /// </summary>
        public List<DataFieldText> DataFields { get; set; }

        /// <summary>
        /// Passed with each tag name to the text field and data field lookups in GetTexts.
        /// </summary>
        public int DocumentItemId { get; set; }

        /// <summary>
        /// Nullable; when set it goes into every plain text run as sz and szCs, doubled by
        /// GetWordFontWidth, so 11 becomes "22".
        /// </summary>
        public int? FontSize { get; set; }

        public HorizontalAlignmentType HorizontalAlignment { get; set; }

        public bool Italic { get; set; }

        public bool KeepNext { get; set; }

        /// <summary>
        /// Written as the pStyle val when not empty.
        /// </summary>
        public string ParagraphStyle { get; set; }

        /// <summary>
        /// May hold tags such as [B], [I], [U] or a field name, cut apart by GetTexts; it must not
        /// be null, since GetTexts calls Contains on it.
        /// </summary>
        public string Text { get; set; }

        public List<TextField> TextFields { get; set; }

        public bool Underline { get; set; }

        /// <summary>
        /// Properties go into pPr in the order pStyle, keepNext, jc, and pPr is created only if a
        /// style, an alignment or KeepNext is set; FontSize alone does not create it, since size is
        /// written per run. Each entry from GetTexts then becomes output: plain text gets one run,
        /// a text field gets one run wrapping its node, and a data field appends its own bookmarks
        /// and runs straight onto the paragraph.
        /// </summary>
        public XmlNode CreateWordParagraphNode(XmlDocument XMLDocumentObject)
        {
            //  odstavec vrací bez toho aniž by odstavec vložil... shodné s tabulkou...

            XmlNode oNewParagraphNode = XMLDocumentObject.CreateElement(ContentParagraphNode, Word2006XMLNs);

            //  proměnné
            List<object> olstTexts;
            int intI;
            XmlNode oJustificationNode = null;
            XmlNode oKeepNextNode = null;
            XmlNode oNewBoldNode = null;
            XmlNode oNewItalicNode = null;
            XmlNode oNewRowNode = null;
            XmlNode oNewTextNode = null;
            XmlNode oNewUnderlineNode = null;
            XmlNode oParagraphPropertyNode = null;
            XmlNode oRowPropertyNode = null;
            XmlNode oStyleNode = null;
            XmlNode oSzCsNode = null;
            XmlNode oSzNode = null;

            if (!string.IsNullOrEmpty(ParagraphStyle))
            {
                oStyleNode = XMLDocumentObject.CreateElement(ParagraphStyleNode, Word2006XMLNs);
                oStyleNode.Attributes.Append(XMLDocumentObject.CreateAttribute("val", Word2006XMLNs));
                oStyleNode.Attributes["val"].Value = ParagraphStyle;
            }

            if (KeepNext) oKeepNextNode = XMLDocumentObject.CreateElement(KeepNextNode, Word2006XMLNs);

            // Both size nodes are built once here as templates and cloned into each run later,
            // because one XmlNode can have only one parent.
            if (FontSize != null)
            {
                oSzNode = XMLDocumentObject.CreateElement(SizeNode, Word2006XMLNs);
                oSzCsNode = XMLDocumentObject.CreateElement(SizeCsNode, Word2006XMLNs);
                oSzCsNode.Attributes.Append(XMLDocumentObject.CreateAttribute("val", Word2006XMLNs));
                oSzCsNode.Attributes["val"].Value = GetWordFontWidth(FontSize.Value);
                oSzNode.Attributes.Append(XMLDocumentObject.CreateAttribute("val", Word2006XMLNs));
                oSzNode.Attributes["val"].Value = GetWordFontWidth(FontSize.Value);
            }

            if (HorizontalAlignment != HorizontalAlignmentType.None)
            {
                oJustificationNode = XMLDocumentObject.CreateElement(AlignParagraphNode, Word2006XMLNs);
                oJustificationNode.Attributes.Append(XMLDocumentObject.CreateAttribute("val", Word2006XMLNs));
                oJustificationNode.Attributes["val"].Value = GetWordHorizontalAlignment(HorizontalAlignment);
            }

            if ((!string.IsNullOrEmpty(ParagraphStyle)) || (HorizontalAlignment != HorizontalAlignmentType.None) || KeepNext)
                oParagraphPropertyNode = XMLDocumentObject.CreateElement(ParagraphPropertyNode, Word2006XMLNs);

            olstTexts = GetTexts();

            if (oParagraphPropertyNode != null)
            {
                if (oStyleNode != null) oParagraphPropertyNode.AppendChild(oStyleNode);
                if (oKeepNextNode != null) oParagraphPropertyNode.AppendChild(oKeepNextNode);
                if (oJustificationNode != null) oParagraphPropertyNode.AppendChild(oJustificationNode);

                oNewParagraphNode.AppendChild(oParagraphPropertyNode);
            }

            // Entries are emitted in list order, so a field found for a tag comes before the text
            // that followed that tag.
            for (intI = 0; intI < olstTexts.Count; intI++)
            {
                oNewRowNode = XMLDocumentObject.CreateElement(ContentRowNode, Word2006XMLNs);

                if (olstTexts[intI] is TextForParagraph)
                {
                    //  konvertor od textu formuláře získává Bold/Italic/Underline
                    oNewTextNode = XMLDocumentObject.CreateElement(ContentTextNode, Word2006XMLNs);

                    TextForParagraph oParagraphText = (TextForParagraph)olstTexts[intI];

                    oNewTextNode.InnerText = oParagraphText.Content;
                    // xml:space="preserve" in the XML namespace keeps leading and trailing blanks,
                    // which tags often leave behind, such as the " end" after [N].
                    oNewTextNode.AppendNewAttribute(XMLDocumentObject, "xml:space", "preserve", "http://www.w3.org/XML/1998/namespace");

                    // Run properties are written only when a size exists or any flag is set;
                    // paragraph flags are OR-ed with the piece's own, so a bold paragraph stays
                    // bold in every piece.
                    if (((oSzCsNode != null) && (oSzNode != null)) || (Bold || Italic || Underline || oParagraphText.Bold || oParagraphText.Italic || oParagraphText.Underline))
                    {
                        oRowPropertyNode = XMLDocumentObject.CreateElement(ContentRowPropertyNode, Word2006XMLNs);

                        // Children follow the order b, i, sz, szCs, u.
                        if (Bold || oParagraphText.Bold)
                        {
                            oNewBoldNode = XMLDocumentObject.CreateElement(BoldNode, Word2006XMLNs);
                            oRowPropertyNode.AppendChild(oNewBoldNode);
                        }

                        if (Italic || oParagraphText.Italic)
                        {
                            oNewItalicNode = XMLDocumentObject.CreateElement(ItalicNode, Word2006XMLNs);
                            oRowPropertyNode.AppendChild(oNewItalicNode);
                        }

                        if ((oSzCsNode != null) && (oSzNode != null))
                        {
                            // Cloned so each run owns its own copy of the template nodes.
                            oRowPropertyNode.AppendChild(oSzNode.Clone());
                            oRowPropertyNode.AppendChild(oSzCsNode.Clone());
                        }

                        if (Underline || oParagraphText.Underline)
                        {
                            oNewUnderlineNode = XMLDocumentObject.CreateElement(UnderlineNode, Word2006XMLNs);
                            oRowPropertyNode.AppendChild(oNewUnderlineNode);
                        }

                        oNewRowNode.AppendChild(oRowPropertyNode);
                    }   //  konec vkládání řádků...

                    oNewRowNode.AppendChild(oNewTextNode);
                    oNewParagraphNode.AppendChild(oNewRowNode);
                }
                else if (olstTexts[intI] is TextField)
                {
                    //  vkládání textového pole...
                    TextField oTextField = (TextField)olstTexts[intI];

                    oNewRowNode.AppendChild(oTextField.CreateWordTextFieldNode(XMLDocumentObject));

                    oNewParagraphNode.AppendChild(oNewRowNode);
                }
                else if (olstTexts[intI] is DataFieldText)
                {
                    //  vkládání textového pole...
                    oNewRowNode = null;
                    
                    DataFieldText oDataField = (DataFieldText)olstTexts[intI];

                    oDataField.CreateWordDataFieldTextNode(XMLDocumentObject, ref oNewParagraphNode);
                }
            }   //  konec for(...)

            return oNewParagraphNode;
        }

        /// <summary>
        /// Static: a paragraph with one run holding w:br type="page", independent of any instance
        /// settings.
        /// </summary>
        public static XmlNode CreateWordPageBreakNode(XmlDocument XMLDocumentObject)
        {
            XmlNode oNewParagraphNode = XMLDocumentObject.CreateElement(ContentParagraphNode, Word2006XMLNs);
            XmlNode oNewRowNode = XMLDocumentObject.CreateElement(ContentRowNode, Word2006XMLNs);
            XmlNode oNewBreakNode = XMLDocumentObject.CreateElement(BreakNode, Word2006XMLNs);

            oNewBreakNode.Attributes.Append(XMLDocumentObject.CreateAttribute("type", Word2006XMLNs));
            oNewBreakNode.Attributes["type"].Value = PageAttributeValue;
            oNewRowNode.AppendChild(oNewBreakNode);
            oNewParagraphNode.AppendChild(oNewRowNode);

            return oNewParagraphNode;
        }

        /// <summary>
        /// Splits Text into an ordered list of TextForParagraph, TextField and DataFieldText
        /// objects. The branch test reduces to Text holding both a '[' and a ']' anywhere;
        /// otherwise the whole Text becomes one plain piece. Each piece keeps only its own tag's
        /// formatting, so formatting never carries across tags. Example: "Hello [B]world[N] end"
        /// gives "Hello ", bold "world", and " end" unformatted, because N has no case and only
        /// triggers the field lookups.
        /// </summary>
        private List<object> GetTexts()
        {
            //  analýza procesu zpracování záznamů...

            //  v4.1.49.x... zavedena analýza textu s odstavci... problém s textovým polem v textu...

            DataFieldText oDataFieldText;
            TextField oTextField;
            List<object> olstNewTexts = new List<object>();

            if (Text.Contains("[B]") && Text.Contains("[N]") || Text.Contains("[I]") && Text.Contains("[N]") || Text.Contains("[U]") && Text.Contains("[N]") || Text.Contains("[") && Text.Contains("]"))
            {
                // Text starting with '[' yields an empty first piece, which still becomes an empty
                // text run.
                string[] arrTemps = Text.Split('[');
                string[] arrTemps2;
                for (int intI = 0; intI < arrTemps.Length; intI++)
                {
                    TextForParagraph oNewText = new TextForParagraph();
                    if (arrTemps[intI].Contains("]"))
                    {
                        // Index 0 is the tag and index 1 is the text after it up to any further
                        // ']'; anything past a second ']' in the same piece is not kept.
                        arrTemps2 = arrTemps[intI].Split(']');
                        oNewText.Content = arrTemps2[1];
                        // Tags are matched upper-cased, so [b] and [B] both mean bold.
                        switch (arrTemps2[0].ToUpper())
                        {
                            case "B":
                                oNewText.Bold = true;
                                break;
                            case "I":
                                oNewText.Italic = true;
                                break;
                            case "U":
                                oNewText.Underline = true;
                                break;

                            default:
                                // Any other tag is looked up as "[" + tag + "]" upper-cased in
                                // both lists; a tag found in both adds both objects, and the text
                                // after the tag is still added as a plain piece.
                                if (TextFields != null)
                                {
                                    //  [ a ]  musím přidat ke bložení...
                                    oTextField = TextFields.GetTextFieldByName("[" + arrTemps2[0].ToUpper() + "]", DocumentItemId);
                                    if (oTextField != null) olstNewTexts.Add(oTextField);
                                }
                                if (DataFields != null)
                                {
                                    oDataFieldText = DataFields.GetDataFieldTextByName("[" + arrTemps2[0].ToUpper() + "]", DocumentItemId);
                                    if (oDataFieldText != null) olstNewTexts.Add(oDataFieldText);
                                }
                                break;
                        }
                    }
                    else
                    {
                        oNewText.Content = arrTemps[intI];
                    }
                    olstNewTexts.Add(oNewText);
                }
            }
            else
            {
                olstNewTexts.Add(new TextForParagraph { Content = Text });
            }

            return olstNewTexts;
        }
    }
}
