/*
 * Represents one table row, owning an ordered list of TableCell objects and serialising them into
 * a WordprocessingML tr element. The row holds values that apply to all its cells (data fields,
 * text fields, database item id, keep-with-next flag and parent table) and pushes each to every
 * existing cell when it changes. AddCell copies the current values onto a newly added cell. The
 * row also works out each cell's width from the parent table's column percentages and its own
 * height from the tallest cell. It checks that its cells' spans add up to the table's column
 * count, so a ParentTable must be set before the check or the width lookup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace cz.belletix.LibOpenXML.DocxElement
{
    /// <summary>
    /// Reference row in table in document.
    /// </summary>
    [Serializable()]
    public class TableRow: WordElementBase
	{
        public const string RowNode = "tr";
        public const string RowHeightNode = "trHeight";
        public const string RowPropertyNode = "trPr";
        
        /// <summary>
        /// Backing fields for the values the row shares with its cells. Most setters compare
        /// against them, so an unchanged value is not pushed to the cells again.
        /// </summary>
        private bool bContactWithNext;
        private int intDocumentItemId;
        private List<DataFieldText> oDataFields;
        private List<TextField> oTextFields;
        private Table oParentTable;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TableRow()
        {
            this.bContactWithNext = false;
            this.Cells = new List<TableCell>();
            // int.MinValue marks an id not yet set; cells added before an id is assigned receive
            // this value.
            this.intDocumentItemId = int.MinValue;
            this.oDataFields = null;
            this.oTextFields = null;
            this.ParentTable = null;
        }

        /// <summary>
        /// List of all data fields.
        /// </summary>
        public List<DataFieldText> DataFields
        {
            get
            {
                return this.oDataFields;
            }
            set
            {
                // Reference comparison: assigning the same list again does nothing, while a
                // different list is handed to each cell in turn.
                if (this.oDataFields != value)
                {
                    this.oDataFields = value;
                    for (int intLoop = 0; intLoop < this.Cells.Count; intLoop++)
                    {
                        this.Cells[intLoop].DataFields = this.oDataFields;
                    }
                }
            }
        }

        /// <summary>
        /// Primary key in database for item in table.
        /// </summary>
        public int DocumentItemId
        {
            get
            {
                return this.intDocumentItemId;
            }
            set
            {
                if (this.intDocumentItemId != value)
                {
                    this.intDocumentItemId = value;
                    for (int intLoop = 0; intLoop < this.Cells.Count; intLoop++)
                    {
                        this.Cells[intLoop].DocumentItemId = this.intDocumentItemId;
                    }
                }
            }
        }

        /// <summary>
        /// List of all text fields.
        /// </summary>
        public List<TextField> TextFields
        {
            get
            {
                return this.oTextFields;
            }
            set
            {
                if (this.oTextFields != value)
                {
                    this.oTextFields = value;
                    for (int intLoop = 0; intLoop < this.Cells.Count; intLoop++)
                    {
                        this.Cells[intLoop].TextFields = this.oTextFields;
                    }
                }
            }
        }

        /// <summary>
        /// Contact with next row.
        /// </summary>
        internal bool ContactWithNext
        {
            get
            {
                return this.bContactWithNext;
            }
            set
            {
                if (this.bContactWithNext != value)
                {
                    this.bContactWithNext = value;
                    for (int intLoop = 0; intLoop < this.Cells.Count; intLoop++)
                    {
                        // Keep-with-next is applied to each cell's content paragraph rather than
                        // stored on the cells themselves.
                        this.Cells[intLoop].ContentParagraph.KeepNext = this.bContactWithNext;
                    }
                }
            }
        }

        /// <summary>
        /// List of all cells in table.
        /// </summary>
        internal List<TableCell> Cells { get; private set; }

        /// <summary>
        /// Parent table for row.
        /// </summary>
        internal Table ParentTable
        {
            get
            {
                return this.oParentTable;
            }
            set
            {
                // Unlike the other shared values, the parent table is pushed to the cells on every
                // assignment, even when unchanged.
                this.oParentTable = value;
                for (int intLoop = 0; intLoop < this.Cells.Count; intLoop++)
                {
                    this.Cells[intLoop].ParentTable = this.oParentTable;
                }
            }
        }

        /// <summary>
        /// Add a cell.
        /// </summary>
        /// <param name="ActualCell">Actual cell for adding.</param>
        public void AddCell(TableCell ActualCell)
        {
            // Copies the row's current shared values onto the cell before adding it, so setting
            // them before or after AddCell gives the cell the same values. The ParentRow link set
            // here is what CreateWordTableCellNode later needs for the width.
            ActualCell.DataFields = this.DataFields;
            ActualCell.ParentRow = this;
            ActualCell.ParentTable = this.ParentTable;
            ActualCell.TextFields = this.TextFields;
            ActualCell.DocumentItemId = this.intDocumentItemId;
            ActualCell.ContentParagraph.KeepNext = this.bContactWithNext;
            
            this.Cells.Add(ActualCell);
        }

        /// <summary>
        /// Check format of table and texts if Word document can be created.
        /// </summary>
        /// <returns>'TRUE' in case successfull, 'FALSE' error occurred .</returns>
        public bool CheckFormatAndContent()
        {
            bool bRetValue = true;
            int intLoop = 0;
            int intNumberOfColumns = 0;

            // Sums ColSpan over the cells and stops at the first cell whose own check fails.
            // Example: spans 1, 2 and 1 total 4, which passes only if the parent table's
            // ColumnCount is 4.
            while (bRetValue && (intLoop < this.Cells.Count))
            {
                intNumberOfColumns += this.Cells[intLoop].ColSpan;
                if (this.Cells[intLoop].CheckFormatAndContent() == false)
                {
                    bRetValue = false;
                }
                intLoop++;
            }

            // Runs even after a cell failure. A null ParentTable throws here.
            if (this.ParentTable.ColumnCount != intNumberOfColumns)
            {
                bRetValue = false;
            }

            return bRetValue;
        }

        /// <summary>
        /// Create wordprocessing XmlNode for table-record.
        /// </summary>
        /// <param name="XMLDocumentObject">XML document object.</param>
        /// <returns>Wordprocessing XmlNode.</returns>
        public XmlNode CreateWordTableRowNode(XmlDocument XMLDocumentObject)
        {
            int intHeightValue;
            XmlNode oHeightNode, oRowNode, oTableRowPropertyNode;

            oRowNode = XMLDocumentObject.CreateElement(TableRow.RowNode, Word2006XMLNs);

            // GetHeight already returns twentieths of a point. The trPr element with its trHeight
            // child is written only for a positive height and left out otherwise.
            intHeightValue = this.GetHeight();
            if (intHeightValue > 0)
            {
                oTableRowPropertyNode = XMLDocumentObject.CreateElement(TableRow.RowPropertyNode, Word2006XMLNs);
                oHeightNode = XMLDocumentObject.CreateElement(TableRow.RowHeightNode, Word2006XMLNs);
                oHeightNode.Attributes.Append(XMLDocumentObject.CreateAttribute("val", Word2006XMLNs));
                oHeightNode.Attributes["val"].Value = intHeightValue.ToString();
            }
            else
            {
                oTableRowPropertyNode = null;
                oHeightNode = null;
            }

            if ((oTableRowPropertyNode != null) && (oHeightNode != null))
            {
                oTableRowPropertyNode.AppendChild(oHeightNode);
                oRowNode.AppendChild(oTableRowPropertyNode);
            }

            // Cells are serialised in list order, which is the order AddCell put them in.
            for (int intLoop = 0; intLoop < this.Cells.Count; intLoop++)
            {
                oRowNode.AppendChild(this.Cells[intLoop].CreateWordTableCellNode(XMLDocumentObject));
            }
            
            return oRowNode;
        }

        /// <summary>
        /// Percent size of cell.
        /// </summary>
        /// <param name="ActualCell">Actual cell.</param>
        /// <returns>Percent size of cell.</returns>
        internal int GetCellWidthInPercent(TableCell ActualCell)
        {
            int intPercent, intPosition, intPositionColumn;

            // -1 is returned when ActualCell is not in this row; otherwise the loop stops at the
            // first match.
            intPercent = -1;
            intPosition = 0;
            intPositionColumn = 0;

            while ((intPercent < 0) && (intPosition < this.Cells.Count))
            {
                if (this.Cells[intPosition] == ActualCell)
                {
                    // intPositionColumn is the grid column where this cell starts. With spans 1,
                    // 2, 1 and column widths 10, 20, 30, 40, the second cell starts at column 1
                    // and gets 20 + 30 = 50. GetRange throws ArgumentException when the span runs
                    // past the end of the width list.
                    intPercent = this.ParentTable.ColumnWidthsInPercent.GetRange(intPositionColumn, ActualCell.ColSpan).Sum();
                }

                intPositionColumn += this.Cells[intPosition].ColSpan;
                intPosition++;
            }

            return intPercent;
        }

        #region Private methods

        /// <summary>
        /// Height of row taken as the greatest height of its cells, in twentieths of a point.
        /// </summary>
        /// <returns>Greatest height for row or '0' if it doesn't specify.</returns>
        private int GetHeight()
        {
            int intHeight = 0;
            
            for (int intLoop = 0; intLoop < this.Cells.Count; intLoop++)
            {
                if (intHeight < this.Cells[intLoop].Height)
                {
                    intHeight = this.Cells[intLoop].Height;
                }
            }

            // Converts the tallest cell's height to twentieths of a point, so a Height of 15
            // becomes 300. With no cells, or with all heights at zero or below, the result stays
            // 0.
            intHeight *= 20;

            return intHeight;
        }

        #endregion Private methods
    }
}
