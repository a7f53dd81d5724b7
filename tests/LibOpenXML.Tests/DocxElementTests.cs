/*
 * Unit tests for the element model. A Table with rows and cells is turned into a w:tbl node, a
 * Paragraph with inline markup is turned into runs, and the ExtendedMethodes helpers are exercised
 * on a bare w:p element. Each test builds its own XmlDocument and reads the result through the
 * prefix table from Templates.Ns, so the w prefix in the queries matches the nodes produced.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using cz.belletix.LibOpenXML.DocxElement;
using cz.belletix.OpenXML.LibXLSX;
using Xunit;

namespace LibOpenXML.Tests
{
    public class DocxElementTests
    {
        // D8
        [Fact]
        public void TableBuildsWordTableWithRowsAndCells()
        {
            XmlDocument oDocument = new XmlDocument();
            // Border 1 is expected to give single-line borders, checked on the top edge below.
            // KeepTogether is set only after the row is added and must still reach the cell
            // paragraphs as w:keepNext.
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

            // The format check must pass before the node is built: two columns, two widths summing
            // to 100, and two single-span cells.
            Assert.True(oTable.CheckFormatAndContent());
            XmlNode oNode = oDocument.AppendChild(oTable.CreateWordTableNode(oDocument));
            XmlNamespaceManager oNs = Templates.Ns(oDocument);

            Assert.Equal("single", oNode.SelectSingleNode("w:tblPr/w:tblBorders/w:top/@w:val", oNs).Value);
            Assert.Equal(2, oNode.SelectNodes("w:tblGrid/w:gridCol", oNs).Count);
            // Row height 10 is expected as 200, twenty times the value.
            Assert.Equal("200", oNode.SelectSingleNode("w:tr/w:trPr/w:trHeight/@w:val", oNs).Value);
            XmlNodeList oCells = oNode.SelectNodes("w:tr/w:tc", oNs);
            // Cell widths are the column percentages times 50: 30 gives 1500 and 70 gives 3500.
            Assert.Equal("1500", oCells[0].SelectSingleNode("w:tcPr/w:tcW/@w:w", oNs).Value);
            Assert.Equal("3500", oCells[1].SelectSingleNode("w:tcPr/w:tcW/@w:w", oNs).Value);
            Assert.Equal("center", oCells[0].SelectSingleNode("w:tcPr/w:vAlign/@w:val", oNs).Value);
            // Top border width 2 becomes size 16, and left padding 3 becomes 24 of type dxa, each
            // eight times its value.
            Assert.Equal("16", oCells[1].SelectSingleNode("w:tcPr/w:tcBorders/w:top/@w:sz", oNs).Value);
            Assert.Equal("24", oCells[1].SelectSingleNode("w:tcPr/w:tcMar/w:left/@w:w", oNs).Value);
            Assert.Equal("dxa", oCells[1].SelectSingleNode("w:tcPr/w:tcMar/w:left/@w:type", oNs).Value);
            Assert.NotNull(oCells[0].SelectSingleNode("w:p/w:pPr/w:keepNext", oNs));
            // Only the cell paragraphs hold text, so the whole table reads as the two cell texts
            // joined together.
            Assert.Equal("leftright", oNode.InnerText);

            // A third width on a two-column table, which also raises the sum to 110, must make the
            // check fail.
            oTable.ColumnWidthsInPercent.Add(10);
            Assert.False(oTable.CheckFormatAndContent());
        }

        [Fact]
        public void ParagraphSplitsMarkupIntoRunsAndTakesOnlyFieldsOfItsItem()
        {
            XmlDocument oDocument = new XmlDocument();
            // The data field belongs to item 2 while the paragraph is item 1, so the paragraph
            // must leave that field out.
            Paragraph oParagraph = new Paragraph
            {
                Text = "[I]it[U]under[X]plain[D1]",
                DocumentItemId = 1,
                DataFields = new List<DataFieldText> { new DataFieldText { Name = "[D1]", Id = 1, DocumentItemId = 2 } }
            };
            XmlNode oNode = oParagraph.CreateWordParagraphNode(oDocument);
            XmlNamespaceManager oNs = Templates.Ns(oDocument);

            // Five runs are expected, and only the second and third carry formatting: italic, then
            // underline alone. So [U] drops the italic set by [I], and [X] returns to unformatted
            // text.
            Assert.Equal(new[] { "", "i", "u", "", "" }, oNode.SelectNodes("w:r", oNs).Cast<XmlNode>().Select(oRun => string.Concat(oRun.SelectNodes("w:rPr/*", oNs).Cast<XmlNode>().Select(oChild => oChild.LocalName))));
            Assert.Equal("itunderplain", oNode.InnerText);
            // No bookmark is written because the only field belongs to another item, and the text
            // [D1] does not appear in the output.
            Assert.Null(oNode.SelectSingleNode("w:bookmarkStart", oNs));

            // Text with no markup still yields a run whose w:t holds the whole text.
            oParagraph.Text = "no markup";
            Assert.Equal("no markup", oParagraph.CreateWordParagraphNode(oDocument).SelectSingleNode("w:r/w:t", oNs).InnerText);
        }

        // E1
        [Fact]
        public void ExtendedMethodesAppendAttributesAndFindFieldsAndNodes()
        {
            XmlDocument oDocument = new XmlDocument();
            // Nodes are created in the main Word namespace so that the w prefix in XPath matches
            // them.
            XmlNode oParagraph = oDocument.AppendChild(oDocument.CreateElement("w:p", Document.WordMainXmlNsUri));
            XmlNode oRun = oParagraph.AppendChild(oDocument.CreateElement("w:r", Document.WordMainXmlNsUri));
            // One attribute without a namespace and one qualified in the Word namespace, to cover
            // both branches of AppendNewAttribute.
            oParagraph.AppendNewAttribute(oDocument, "plain", "1");
            oParagraph.AppendNewAttribute(oDocument, "w:rsidR", "2", Document.WordMainXmlNsUri);

            Assert.Equal("1", oParagraph.Attributes["plain"].Value);
            Assert.Equal(Document.WordMainXmlNsUri, oParagraph.Attributes["w:rsidR"].NamespaceURI);
            // The test class itself serves as receiver, which works because the object extensions
            // never read it.
            Assert.Same(oRun, this.XmlDocSelectSingleNode(oParagraph, "w:r"));
            Assert.Equal(Document.VectorMarkupLanguageUri, this.GetOpenXmlNsManager(oDocument.NameTable).LookupNamespace("v"));

            // Both lists hold two fields that share the name [A] and differ only by item, so the
            // name lookups must choose by DocumentItemId. An unknown id or name gives null.
            List<TextField> lstTextFields = new List<TextField> { new TextField { Id = 1, Name = "[A]", DocumentItemId = 1 }, new TextField { Id = 2, Name = "[A]", DocumentItemId = 2 } };
            Assert.Equal(2, lstTextFields.GetTextFieldByName("[A]", 2).Id);
            Assert.Equal(1, lstTextFields.GetTextFieldById(1).DocumentItemId);
            Assert.Null(lstTextFields.GetTextFieldById(3));
            List<DataFieldText> lstDataFields = new List<DataFieldText> { new DataFieldText { Id = 1, Name = "[A]", DocumentItemId = 1 }, new DataFieldText { Id = 2, Name = "[A]", DocumentItemId = 2 } };
            Assert.Equal(1, lstDataFields.GetDataFieldTextByName("[A]", 1).Id);
            Assert.Equal(2, lstDataFields.GetDataFieldTextById(2).DocumentItemId);
            Assert.Null(lstDataFields.GetDataFieldTextByName("[B]", 1));
        }
    }
}
