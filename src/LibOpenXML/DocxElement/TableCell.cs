/*
 * Represents one table cell and serialises it into a WordprocessingML tc element. A cell carries
 * its own layout values (span, borders, padding, vertical alignment, height) and wraps a single
 * Paragraph that holds its content, data fields, text fields and database item id; the cell's
 * properties for those forward straight to the paragraph. TableRow.AddCell links the cell to its
 * row and table. CreateWordTableCellNode must run only after that, because the width it writes is
 * asked of the parent row. The row reads Height when it works out its own height.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace cz.belletix.LibOpenXML.DocxElement
{
    /// <summary>
    /// Reference to item in table in document.
    /// </summary>
    [Serializable()]
    public class TableCell: WordElementBase
	{
        /// <summary>
        /// Local element and attribute names written in the Word 2006 namespace. ColSpanAttribute
        /// holds the shared val attribute name and is also used for the vAlign element.
        /// </summary>
        public const string BordersNode = "tcBorders";
        public const string CellNode = "tc";
        public const string CellPropertyNode = "tcPr";
        public const string ColSpanAttribute = "val";
        public const string GridSpanNode = "gridSpan";
        public const string PaddingCellNode = "tcMar";
        public const string VAlignNode = "vAlign";
        public const string WidthNode = "tcW";

        /// <summary>
        /// Created once in the constructor and never replaced, so every forwarding property below
        /// reads and writes this same paragraph.
        /// </summary>
        private Paragraph oContentParagraph;

        /// <summary>
        /// Default contructor.
        /// </summary>
        public TableCell()
        {
            this.BackgroundColor = Color.Empty;
            // Zero widths and zero paddings mean the cell writes no tcBorders and no tcMar
            // element.
            this.BorderWidthBottom = 0;
            this.BorderWidthLeft = 0;
            this.BorderWidthRight = 0;
            this.BorderWidthTop = 0;
            // A span of 1 covers one grid column and writes no gridSpan.
            this.ColSpan = 1;
            // A Height of 0 adds nothing to the row height, which takes the tallest cell.
            this.Height = 0;
            this.PaddingBottom = 0;
            this.PaddingLeft = 0;
            this.PaddingRight = 0;
            this.PaddingTop = 0;
            this.oContentParagraph = new Paragraph();
            // Parent links stay null until TableRow.AddCell sets them. Building the XML node
            // before that fails when the width is looked up through ParentRow.
            this.ParentRow = null;
            this.ParentTable = null;
            // None writes no vAlign element.
            this.VerticalAlignment = VerticalAlignmentType.None;
        }

        /// <summary>
        /// Cell background color.
        /// </summary>
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// Bottom border width.
        /// </summary>
        public int BorderWidthBottom { get; set; }

        /// <summary>
        /// Left border width.
        /// </summary>
        public int BorderWidthLeft { get; set; }

        /// <summary>
        /// Right border width.
        /// </summary>
        public int BorderWidthRight { get; set; }

        /// <summary>
        /// Top border width.
        /// </summary>
        public int BorderWidthTop { get; set; }

        /// <summary>
        /// Level of merged columns.
        /// </summary>
        public int ColSpan { get; set; }
        
        /// <summary>
        /// Paragraph or content of current cell.
        /// </summary>
        public Paragraph ContentParagraph
        {
            get
            {
                return this.oContentParagraph;
            }
        }

        /// <summary>
        /// List of all data fields.
        /// </summary>
        public List<DataFieldText> DataFields
        {
            get
            {
                // The list is kept on the content paragraph, not on the cell. TableRow assigns its
                // own list to each cell through this setter.
                return this.ContentParagraph.DataFields;
            }
            set
            {
                this.ContentParagraph.DataFields = value;
            }
        }

        /// <summary>
        /// Primary key in database for item in table.
        /// </summary>
        public int DocumentItemId
        {
            get
            {
                // Stored only on the content paragraph; the cell keeps no copy of its own.
                return this.oContentParagraph.DocumentItemId;
            }
            set
            {
                this.oContentParagraph.DocumentItemId = value;
            }
        }

        /// <summary>
        /// Height of cell/row.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Bottom padding in points.
        /// </summary>
        public int PaddingBottom { get; set; }

        /// <summary>
        /// Left padding in points.
        /// </summary>
        public int PaddingLeft { get; set; }

        /// <summary>
        /// Right padding in points.
        /// </summary>
        public int PaddingRight { get; set; }

        /// <summary>
        /// Top padding in points.
        /// </summary>
        public int PaddingTop { get; set; }

        /// <summary>
        /// List of all text fields.
        /// </summary>
        public List<TextField> TextFields
        {
            get
            {
                return this.ContentParagraph.TextFields;
            }
            set
            {
                this.ContentParagraph.TextFields = value;
            }
        }

        /// <summary>
        /// Vertical alignment of content in cell.
        /// </summary>
        public VerticalAlignmentType VerticalAlignment { get; set; }

        /// <summary>
        /// Parent cell row.
        /// </summary>
        internal TableRow ParentRow { get; set; }

        /// <summary>
        /// Parent table for cell.
        /// </summary>
        internal Table ParentTable { get; set; }

        /// <summary>
        /// Check format of table and texts if Word document can be created.
        /// </summary>
        /// <returns>'TRUE' in case successfull, 'FALSE' error occurred .</returns>
        public bool CheckFormatAndContent()
        {
            // Always succeeds. TableRow.CheckFormatAndContent still asks each cell, so a row check
            // can fail only on its column count.
            return true;
        }

        /// <summary>
        /// Create an xml node for the table cell.
        /// </summary>
        /// <param name="XMLDocumentObject">XML document object.</param>
        /// <returns>Xml node of cell.</returns>
        public XmlNode CreateWordTableCellNode(XmlDocument XMLDocumentObject)
        {
            bool fSomeBorder, fSomePadding;
            XmlNode oBorderBottomNode, oBorderLeftNode, oBorderRightNode, oBorderTopNode, oBorderNode, oCellNode, oColSpanNode, oPaddingNode,
                oPaddingBottomNode, oPaddingLeftNode, oPaddingRightNode, oPaddingTopNode, oTableCellPropertyNode, oVAlignNode, oTableCellWidthNode;

            // Builds tc with a tcPr child followed by the paragraph element. Inside tcPr the
            // children are appended in the order gridSpan, tcW, tcBorders, tcMar, vAlign, and each
            // is optional except tcW.
            oCellNode = XMLDocumentObject.CreateElement(TableCell.CellNode, Word2006XMLNs);
            
            // Optional nodes start as null and are created only when their values call for them;
            // the append steps below test for that.
            oColSpanNode = null;

            oBorderBottomNode = null;
            oBorderLeftNode = null;
            oBorderRightNode = null;
            oBorderNode = null;
            oBorderTopNode = null;

            oPaddingNode = null;
            oPaddingBottomNode = null;
            oPaddingLeftNode = null;
            oPaddingRightNode = null;
            oPaddingTopNode = null;

            oTableCellPropertyNode = XMLDocumentObject.CreateElement(TableCell.CellPropertyNode, Word2006XMLNs);
            oTableCellWidthNode = XMLDocumentObject.CreateElement(TableCell.WidthNode, Word2006XMLNs);

            // A span of 1 or less writes no gridSpan; for ColSpan 3 the element carries val="3".
            if (this.ColSpan > 1)
            {
                oColSpanNode = XMLDocumentObject.CreateElement(TableCell.GridSpanNode, Word2006XMLNs);
                oColSpanNode.Attributes.Append(XMLDocumentObject.CreateAttribute(TableCell.ColSpanAttribute, Word2006XMLNs));
                oColSpanNode.Attributes[TableCell.ColSpanAttribute].Value = this.ColSpan.ToString();
            }

            // One non-zero side is enough to emit all four sides. A cell with only
            // BorderWidthBottom 4 writes bottom as single with width 4, and left, right and top as
            // none with width 0.
            fSomeBorder = (this.BorderWidthBottom > 0) || (this.BorderWidthLeft > 0) ||
                (this.BorderWidthRight > 0) || (this.BorderWidthTop > 0);
            if (fSomeBorder)
            {
                oBorderBottomNode = XMLDocumentObject.CreateElement("bottom", Word2006XMLNs);
                oBorderLeftNode = XMLDocumentObject.CreateElement("left", Word2006XMLNs);
                oBorderRightNode = XMLDocumentObject.CreateElement("right", Word2006XMLNs);
                oBorderNode = XMLDocumentObject.CreateElement(TableCell.BordersNode, Word2006XMLNs);
                oBorderTopNode = XMLDocumentObject.CreateElement("top", Word2006XMLNs);

                this.SetAttributesForTableCellBorderNode(ref oBorderBottomNode, XMLDocumentObject, this.BorderWidthBottom);
                this.SetAttributesForTableCellBorderNode(ref oBorderLeftNode, XMLDocumentObject, this.BorderWidthLeft);
                this.SetAttributesForTableCellBorderNode(ref oBorderRightNode, XMLDocumentObject, this.BorderWidthRight);
                this.SetAttributesForTableCellBorderNode(ref oBorderTopNode, XMLDocumentObject, this.BorderWidthTop);
            }

            // Padding follows the same all-or-nothing rule. Once any side is above zero, each of
            // the four sides gets a tcMar child, and the zero sides get a width of
            // GetWordUnitValue(0).
            fSomePadding = (this.PaddingBottom > 0) || (this.PaddingLeft > 0) || (this.PaddingRight > 0) || (this.PaddingTop > 0);
            if (fSomePadding)
            {
                oPaddingNode = XMLDocumentObject.CreateElement(TableCell.PaddingCellNode, Word2006XMLNs);
                oPaddingBottomNode = XMLDocumentObject.CreateElement("bottom", Word2006XMLNs);
                oPaddingLeftNode = XMLDocumentObject.CreateElement("left", Word2006XMLNs);
                oPaddingRightNode = XMLDocumentObject.CreateElement("right", Word2006XMLNs);
                oPaddingTopNode = XMLDocumentObject.CreateElement("top", Word2006XMLNs);

                this.SetAttributesForTableCellPaddingNode(ref oPaddingBottomNode, XMLDocumentObject, this.PaddingBottom);
                this.SetAttributesForTableCellPaddingNode(ref oPaddingLeftNode, XMLDocumentObject, this.PaddingLeft);
                this.SetAttributesForTableCellPaddingNode(ref oPaddingRightNode, XMLDocumentObject, this.PaddingRight);
                this.SetAttributesForTableCellPaddingNode(ref oPaddingTopNode, XMLDocumentObject, this.PaddingTop);
            }

            if (this.VerticalAlignment != VerticalAlignmentType.None)
            {
                oVAlignNode = XMLDocumentObject.CreateElement(TableCell.VAlignNode, Word2006XMLNs);
                // vAlign reuses the val attribute name held in ColSpanAttribute. Its value text
                // comes from GetWordVerticalAlignment.
                oVAlignNode.Attributes.Append(XMLDocumentObject.CreateAttribute(TableCell.ColSpanAttribute, Word2006XMLNs));
                oVAlignNode.Attributes[TableCell.ColSpanAttribute].Value = this.GetWordVerticalAlignment(this.VerticalAlignment);
            }
            else
            {
                oVAlignNode = null;
            }

            // The width is always written with type pct. The number is the sum of the table's
            // column percentages that this cell spans, found through the parent row and then
            // formatted by GetPercentValue.
            oTableCellWidthNode.Attributes.Append(XMLDocumentObject.CreateAttribute("type", Word2006XMLNs));
            oTableCellWidthNode.Attributes.Append(XMLDocumentObject.CreateAttribute("w", Word2006XMLNs));
            oTableCellWidthNode.Attributes["type"].Value = "pct";
            oTableCellWidthNode.Attributes["w"].Value =
                this.GetPercentValue(this.ParentRow.GetCellWidthInPercent(this));

            if (oColSpanNode != null)
            {
                oTableCellPropertyNode.AppendChild(oColSpanNode);
            }
            oTableCellPropertyNode.AppendChild(oTableCellWidthNode);

            if (fSomeBorder)
            {
                if ((oBorderBottomNode != null) && (oBorderLeftNode != null) && (oBorderRightNode != null) &&
                    (oBorderNode != null) && (oBorderTopNode != null))
                {
                    oBorderNode.AppendChild(oBorderBottomNode);
                    oBorderNode.AppendChild(oBorderLeftNode);
                    oBorderNode.AppendChild(oBorderRightNode);
                    oBorderNode.AppendChild(oBorderTopNode);

                    oTableCellPropertyNode.AppendChild(oBorderNode);
                }
            }

            if (fSomePadding)
            {
                // These checks always hold when fSomePadding is true, since all five padding nodes
                // are created together above.
                if ((oPaddingBottomNode != null) && (oPaddingNode != null) &&
                    (oPaddingLeftNode != null) && (oPaddingRightNode != null) &&
                    (oPaddingTopNode != null))
                {
                    oPaddingNode.AppendChild(oPaddingBottomNode);
                    oPaddingNode.AppendChild(oPaddingLeftNode);
                    oPaddingNode.AppendChild(oPaddingRightNode);
                    oPaddingNode.AppendChild(oPaddingTopNode);

                    oTableCellPropertyNode.AppendChild(oPaddingNode);
                }
            }

            if (oVAlignNode != null)
            {
                oTableCellPropertyNode.AppendChild(oVAlignNode);
            }

            oCellNode.AppendChild(oTableCellPropertyNode);
            // The content paragraph is serialised last so it follows tcPr inside the tc element.
            oCellNode.AppendChild(this.oContentParagraph.CreateWordParagraphNode(XMLDocumentObject));

            return oCellNode;
        }

        #region Private methods

        /// <summary>
        /// Do all settings for object of type 'XmlNode'.
        /// </summary>
        /// <param name="oBorderNode">Node object for setting.</param>
        /// <param name="oXMLDocument">Document objekt of type XmlDocument.</param>
        /// <param name="intBorder">Size of border.</param>
        private void SetAttributesForTableCellBorderNode(ref XmlNode oBorderNode, XmlDocument oXMLDocument, int intBorder)
        {
            // Every side passes the color auto and a final 0. The style is single for a positive
            // width and none otherwise, and the width itself is passed through unchanged.
            this.SetAttributesForBorderNode(ref oBorderNode, oXMLDocument, "auto", (intBorder > 0) ? "single" : "none", intBorder, 0);
        }

        /// <summary>
        /// Do all settings for object of type 'XmlNode'.
        /// </summary>
        /// <param name="oPaddingNode">Node object for setting.</param>
        /// <param name="oXMLDocument">Document objekt of type XmlDocument.</param>
        /// <param name="intPadding">Size of padding.</param>
        private void SetAttributesForTableCellPaddingNode(ref XmlNode oPaddingNode, XmlDocument oXMLDocument, int intPadding)
        {
            // Both attributes are appended empty and then filled by name. In OOXML, type dxa marks
            // the w value as twentieths of a point.
            oPaddingNode.Attributes.Append(oXMLDocument.CreateAttribute("w", Word2006XMLNs));
            oPaddingNode.Attributes.Append(oXMLDocument.CreateAttribute("type", Word2006XMLNs));

            oPaddingNode.Attributes["w"].Value = this.GetWordUnitValue(intPadding);
            oPaddingNode.Attributes["type"].Value = "dxa";
        }

        #endregion Private methods
    }
}
