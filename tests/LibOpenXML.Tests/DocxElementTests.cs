using System.Collections.Generic;
using System.Xml;
using cz.belletix.LibOpenXML.DocxElement;
using Xunit;

namespace LibOpenXML.Tests
{
    public class DocxElementTests
    {
        private static XmlNamespaceManager Ns(XmlDocument oDocument)
        {
            XmlNamespaceManager oNs = new XmlNamespaceManager(oDocument.NameTable);
            oNs.AddNamespace("w", Document.WordMainXmlNsUri);
            return oNs;
        }

        // D8
        [Fact]
        public void TableBuildsWordTableWithRowsAndCells()
        {
            XmlDocument oDocument = new XmlDocument();
            Table oTable = new Table { ColumnCount = 2, Border = 1 };
            oTable.ColumnWidthsInPercent.AddRange(new[] { 30, 70 });
            TableRow oRow = new TableRow();
            TableCell oFirst = new TableCell { Height = 10, VerticalAlignment = VerticalAlignmentType.Middle };
            oFirst.ContentParagraph.Text = "left";
            TableCell oSecond = new TableCell { BorderWidthTop = 2, PaddingLeft = 3 };
            oSecond.ContentParagraph.Text = "right";
            oRow.AddCell(oFirst);
            oRow.AddCell(oSecond);
            oTable.AddRow(oRow);
            oTable.KeepTogether = true;

            Assert.True(oTable.CheckFormatAndContent());
            XmlNode oNode = oDocument.AppendChild(oTable.CreateWordTableNode(oDocument));
            XmlNamespaceManager oNs = Ns(oDocument);

            Assert.Equal("single", oNode.SelectSingleNode("w:tblPr/w:tblBorders/w:top/@w:val", oNs).Value);
            Assert.Equal(2, oNode.SelectNodes("w:tblGrid/w:gridCol", oNs).Count);
            Assert.Equal("200", oNode.SelectSingleNode("w:tr/w:trPr/w:trHeight/@w:val", oNs).Value);
            XmlNodeList oCells = oNode.SelectNodes("w:tr/w:tc", oNs);
            Assert.Equal("1500", oCells[0].SelectSingleNode("w:tcPr/w:tcW/@w:w", oNs).Value);
            Assert.Equal("3500", oCells[1].SelectSingleNode("w:tcPr/w:tcW/@w:w", oNs).Value);
            Assert.Equal("center", oCells[0].SelectSingleNode("w:tcPr/w:vAlign/@w:val", oNs).Value);
            Assert.Equal("16", oCells[1].SelectSingleNode("w:tcPr/w:tcBorders/w:top/@w:sz", oNs).Value);
            Assert.Equal("24", oCells[1].SelectSingleNode("w:tcPr/w:tcMar/w:left/@w:w", oNs).Value);
            Assert.NotNull(oCells[0].SelectSingleNode("w:p/w:pPr/w:keepNext", oNs));
            Assert.Equal("leftright", oNode.InnerText);

            oTable.ColumnWidthsInPercent.Add(10);
            Assert.False(oTable.CheckFormatAndContent());
        }
    }
}
