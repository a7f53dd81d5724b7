/*
 * Holds a table's settings and rows and writes them out as a w:tbl node. DataFields, TextFields,
 * DocumentItemId and KeepTogether are pushed onto every row, both when the property changes and
 * when AddRow adds a row, so rows receive the table's values whichever is set first.
 * CreateWordTableNode writes the table properties (a percent width and six borders sharing the
 * Border setting), then a grid of ColumnCount columns, then one node per row in insertion order.
 * CheckFormatAndContent is a separate check for the caller to run; emitting does not call it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace cz.belletix.LibOpenXML.DocxElement
{
    [Serializable]
    //  v4.1.34.7
    public class Table : WordElementBase
    {
        /// <summary>
        /// Local names and attribute values used in tblPr, tblBorders and tblGrid.
        /// </summary>
        public const string Auto = "auto";
        public const string BorderBottomNode = "bottom";
        public const string BorderInsideHorizontalNode = "insideH";
        public const string BorderInsideVerticalNode = "insideV";
        public const string BorderLeftNode = "left";
        public const string BorderRightNode = "right";
        public const string BordersNode = "tblBorders";
        public const string BorderTopNode = "top";
        public const string ColorAttribute = "color";
        public const string DTX = "dtx";
        public const string GridColumnNode = "gridCol";
        public const string GridNode = "tblGrid";
        public const string None = "none";
        public const string Percent = "pct";
        public const string Single = "single";
        public const string SizeAttribute = "sz";
        public const string SpaceAttribute = "space";
        public const string TableNode = "tbl";
        public const string TablePropertyNode = "tblPr";
        public const string TableWidthNode = "tblW";
        public const string ValueAttribute = "val";
        public const string WidthTypeAttribute = "type";
        public const string WidthValueAttribute = "w";

        /// <summary>
        /// Backing fields for the properties that are copied onto rows; keeping them here lets
        /// AddRow give a new row the current values.
        /// </summary>
        private bool bKeepTogether;
        private int intDocumentItemId;
        private List<DataFieldText> oDataFields;
        private List<TextField> oTextFields;

        /// <summary>
        /// Border 0 means every border is written as "none"; Width 100 becomes a full-width table
        /// written as "5000" fiftieths of a percent.
        /// </summary>
        public Table()
        {
            //  Borders in pixel...
            //  Columns count...
            //  ColumnsWidtsInPercent...
            //  DocumentItemId...
            //  DataFields...
            //  TextFields...
            bKeepTogether = false;
            Border = 0;
            ColumnCount = 0;
            ColumnWidthsInPercent = new List<int>();
            intDocumentItemId = Int32.MinValue;
            oDataFields = null;
            oTextFields = null;
            //  Rows...
            //  SpaceAfter in pixels?
            //  SpaceBefore in pixels?
            RowCount = 0;
            Rows = new List<TableRow>();
            SpaceAfter = 0;
            SpaceBefore = 0;
            //  Width in percents?
            Width = 100;
        }

        /// <summary>
        /// Border width fed to all six border elements; above 0 selects "single", otherwise "none".
        /// </summary>
        public int Border { get; set; }

        /// <summary>
        /// Number of gridCol elements written, and the count CheckFormatAndContent expects in
        /// ColumnWidthsInPercent.
        /// </summary>
        public int ColumnCount { get; set; }

        /// <summary>
        /// The list can't be replaced from outside, only filled; its count must equal ColumnCount
        /// for CheckFormatAndContent to pass.
        /// </summary>
        public List<int> ColumnWidthsInPercent
        {
            get;
            private set;
        }

        /// <summary>
        /// A different list reference is copied to all current rows, so rows share the same list
        /// object rather than a copy; assigning the same reference does nothing.
        /// </summary>
        public List<DataFieldText> DataFields
        {
            get
            {
                return oDataFields;
            }
            set
            {
                if (oDataFields != value)
                {
                    oDataFields = value;

                    for (int intI = 0; intI < Rows.Count; intI++)
                    {
                        Rows[intI].DataFields = oDataFields;
                    }
                }
            }
        }

        /// <summary>
        /// A changed value is copied to all current rows; rows added later get it from AddRow.
        /// </summary>
        public int DocumentItemId
        {
            get
            {
                return intDocumentItemId;
            }
            set
            {
                if (intDocumentItemId != value)
                {
                    intDocumentItemId = value;

                    for (int intI = 0; intI < Rows.Count; intI++)
                    {
                        Rows[intI].DocumentItemId = intDocumentItemId;
                    }
                }
            }
        }

        /// <summary>
        /// Stored on each row as ContactWithNext, both on change and in AddRow.
        /// </summary>
        public bool KeepTogether
        {
            get
            {
                return bKeepTogether;
            }
            set
            {
                if (bKeepTogether != value)
                {
                    bKeepTogether = value;

                    for (int intI = 0; intI < Rows.Count; intI++)
                    {
                        Rows[intI].ContactWithNext = bKeepTogether;
                    }
                }
            }
        }

        public int RowCount { get; set; }

        public int SpaceAfter { get; set; }

        public int SpaceBefore { get; set; }

        /// <summary>
        /// Same propagation as DataFields: a new reference goes to every current row.
        /// </summary>
        public List<TextField> TextFields
        {
            get
            {
                return oTextFields;
            }
            set
            {
                if (oTextFields != value)
                {
                    oTextFields = value;

                    for (int intI = 0; intI < Rows.Count; intI++)
                    {
                        Rows[intI].TextFields = oTextFields;
                    }
                }
            }
        }

        /// <summary>
        /// Written as a percentage width; GetPercentValue multiplies by 50, so 80 becomes "4000".
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Internal, so code outside this assembly adds rows only through AddRow.
        /// </summary>
        internal List<TableRow> Rows { get; private set; }

        /// <summary>
        /// Links the row back to this table and copies the current shared settings onto it before
        /// it joins the list; output order is the order of AddRow calls.
        /// </summary>
        public void AddRow(TableRow ActualRow)
        {
            ActualRow.ParentTable = this;
            ActualRow.DataFields = oDataFields;
            ActualRow.TextFields = oTextFields;
            ActualRow.ContactWithNext = bKeepTogether;
            ActualRow.DocumentItemId = intDocumentItemId;
            Rows.Add(ActualRow);
        }

        /// <summary>
        /// Fails when ColumnCount differs from the number of column widths, then asks each row in
        /// turn and stops at the first row that fails. An empty table with ColumnCount 0 and no
        /// widths passes.
        /// </summary>
        public bool CheckFormatAndContent()
        {
            bool blnResult = true;

            if (blnResult)
            {
                if (ColumnCount != ColumnWidthsInPercent.Count)
                {
                    blnResult = false;
                }
            }

            for (int intI = 0; blnResult && intI < Rows.Count; intI++)
            {
                if (!Rows[intI].CheckFormatAndContent())
                {
                    blnResult = false;
                }
            }

            return blnResult;
        }

        /// <summary>
        /// Children go in the order tblPr, tblGrid, then rows; the node is returned and not
        /// inserted anywhere.
        /// </summary>
        public XmlNode CreateWordTableNode(XmlDocument XMLDocumentObject)
        {
            //  podle speciifkace https://msdn.microsoft.com/en-Us/library/office/ff533891(v=office.12).aspx

            XmlNode oNewTableNode = XMLDocumentObject.CreateElement(TableNode, Word2006XMLNs);

            XmlNode oTablePropertyNode;
            // *** 1. Properties
            oTablePropertyNode = XMLDocumentObject.CreateElement(TablePropertyNode, Word2006XMLNs);

            //vlastnosti tabulky - šířka...

            XmlNode oTableWidthProperty = XMLDocumentObject.CreateElement(TableWidthNode, Word2006XMLNs);
            // * 1.1 šířka

            XmlNode oBorderBottomNode;
            XmlNode oBorderInsideHorizontalNode;
            XmlNode oBorderInsideVerticalNode;
            XmlNode oBorderLeftNode;
            XmlNode oBorderRightNode;
            XmlNode oBordersNode;
            XmlNode oBorderTopNode;
            // * 1.2 borders
            oBorderBottomNode = XMLDocumentObject.CreateElement(BorderBottomNode, Word2006XMLNs);
            oBorderInsideHorizontalNode = XMLDocumentObject.CreateElement(BorderInsideHorizontalNode, Word2006XMLNs);
            oBorderInsideVerticalNode = XMLDocumentObject.CreateElement(BorderInsideVerticalNode, Word2006XMLNs);
            oBorderLeftNode = XMLDocumentObject.CreateElement(BorderLeftNode, Word2006XMLNs);
            oBorderRightNode = XMLDocumentObject.CreateElement(BorderRightNode, Word2006XMLNs);
            oBordersNode = XMLDocumentObject.CreateElement(BordersNode, Word2006XMLNs);
            oBorderTopNode = XMLDocumentObject.CreateElement(BorderTopNode, Word2006XMLNs);
            //  * 1.3 Grid

            XmlNode oGridNode;
            XmlNode oNewColumnGridChild = null;
            oGridNode = XMLDocumentObject.CreateElement(GridNode, Word2006XMLNs);

            //  nastavení atributů...
            //  šířka...
            oTableWidthProperty.Attributes.Append(XMLDocumentObject.CreateAttribute(WidthTypeAttribute, Word2006XMLNs));
            oTableWidthProperty.Attributes.Append(XMLDocumentObject.CreateAttribute(WidthValueAttribute, Word2006XMLNs));

            // Width type "pct" means w counts fiftieths of a percent, hence the conversion through
            // GetPercentValue.
            oTableWidthProperty.Attributes[WidthTypeAttribute].Value = Percent;
            //  <přepočet na XML "procenta">
            oTableWidthProperty.Attributes[WidthValueAttribute].Value = GetPercentValue(Width);

            //okraje...
            SetAttributesForTableBorderNode(ref oBorderBottomNode, XMLDocumentObject);
            SetAttributesForTableBorderNode(ref oBorderInsideHorizontalNode, XMLDocumentObject);
            SetAttributesForTableBorderNode(ref oBorderInsideVerticalNode, XMLDocumentObject);
            SetAttributesForTableBorderNode(ref oBorderLeftNode, XMLDocumentObject);
            SetAttributesForTableBorderNode(ref oBorderRightNode, XMLDocumentObject);
            SetAttributesForTableBorderNode(ref oBorderTopNode, XMLDocumentObject);

            //lepení a sestavování...
            oBordersNode.AppendChild(oBorderBottomNode);
            oBordersNode.AppendChild(oBorderInsideHorizontalNode);
            oBordersNode.AppendChild(oBorderInsideVerticalNode);
            oBordersNode.AppendChild(oBorderLeftNode);
            oBordersNode.AppendChild(oBorderRightNode);
            oBordersNode.AppendChild(oBorderTopNode);

            oTablePropertyNode.AppendChild(oTableWidthProperty);
            oTablePropertyNode.AppendChild(oBordersNode);

            oNewTableNode.AppendChild(oTablePropertyNode);

            //  Grid je extrémně post nuis...
            for (int intI = 0; intI < ColumnCount; intI++)
            {
                oNewColumnGridChild = XMLDocumentObject.CreateElement(GridColumnNode, Word2006XMLNs);
                oGridNode.AppendChild(oNewColumnGridChild);
            }

            oNewTableNode.AppendChild(oGridNode);

            // TableRowNode...
            for (int intI = 0; intI < Rows.Count; intI++)
            {
                oNewTableNode.AppendChild(Rows[intI].CreateWordTableRowNode(XMLDocumentObject));
            }

            return oNewTableNode;
        }

        /// <summary>
        /// Color "auto", style chosen by Border, size Border times 8 and space 0; Border 2 gives
        /// val "single" and sz "16".
        /// </summary>
        private void SetAttributesForTableBorderNode(ref XmlNode oBorderNode, XmlDocument oXMLDocument)
        {
            //  Wordův XMLSchéma...
            SetAttributesForBorderNode(ref oBorderNode, oXMLDocument, Auto, Border > 0 ? Single : None, Border, 0);
        }
    }
}
