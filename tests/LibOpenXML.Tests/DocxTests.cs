using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using cz.belletix.LibOpenXML.DocxElement;
using cz.belletix.OpenXML.LibXLSX;
using Xunit;

namespace LibOpenXML.Tests
{
    public class DocxTests
    {
        // D1
        [Fact]
        public void OpensFromFolderAndFromBytesAndSaves()
        {
            DOCX oDocx = Templates.OpenDocx();
            oDocx.AddText("PM", "first");
            byte[] abSaved = oDocx.GetOpenXMLFile();

            DOCX oReopened = new DOCX(Templates.NewTempDir(), abSaved);
            Assert.True(oReopened.PlaceMarkExists("PM"));
            oReopened.AddText("PM", "second");
            XmlDocument oDocument = Templates.Part(oReopened.GetOpenXMLFile(), "word/document.xml");

            Assert.Contains("first", oDocument.InnerText);
            Assert.Contains("second", oDocument.InnerText);
            Assert.Contains("Hello #NAME#", oDocument.InnerText);
        }

        private static DataTable Data(int intRows)
        {
            DataTable oData = new DataTable();
            oData.Columns.Add("c1");
            oData.Columns.Add("c2");
            oData.Columns.Add("c3");
            for (int intI = 1; intI <= intRows; intI++)
            {
                oData.Rows.Add("a" + intI, "b" + intI, "c" + intI);
            }
            return oData;
        }

        private static List<string> InsertedTableRows(DOCX oDocx)
        {
            XmlDocument oDocument = Templates.Part(oDocx.GetOpenXMLFile(), "word/document.xml");
            XmlNode oTable = oDocument.SelectSingleNode("//w:p[w:r/w:t='#TABLE#']/preceding-sibling::w:tbl[1]", Templates.Ns(oDocument));
            return oTable.SelectNodes("w:tr", Templates.Ns(oDocument)).Cast<XmlNode>().Select(oRow => oRow.InnerText).ToList();
        }

        [Theory]
        [InlineData(1, false, new[] { "a1b1c1" })]
        [InlineData(1, true, new[] { "c1c2c3", "a1b1c1" })]
        [InlineData(2, false, new[] { "a1b1c1", "a2b2c2" })]
        public void AddTableFillsTheRowsThatStayForFewerThanThreeRows(int intRows, bool bHeader, string[] arrExpected)
        {
            DOCX oDocx = Templates.OpenDocx();
            oDocx.AddTable("TPL", "TABLE", Data(intRows), bHeader);

            Assert.Equal(arrExpected, InsertedTableRows(oDocx));
        }

        [Fact]
        public void BookmarksOfDataFieldsAreReadLikeAnyOther()
        {
            DOCX oDocx = Templates.OpenDocx();
            cz.belletix.LibOpenXML.DocxElement.Paragraph oParagraph = new cz.belletix.LibOpenXML.DocxElement.Paragraph { Text = "Name: [D1]", DocumentItemId = 5 };
            oParagraph.DataFields = new List<DataFieldText> { new DataFieldText { Name = "[D1]", Id = 4, Text = "Jan", DocumentItemId = 5 } };
            oDocx.CreateParagraph("PM", oParagraph);

            Assert.True(oDocx.CheckBookmarks(new[] { "BM", "[D1]" }));
            Assert.Equal(2, oDocx.GetBookmarkNodes("BM").Count);
            XmlDocument oDocument = Templates.Part(oDocx.GetOpenXMLFile(), "word/document.xml");
            XmlNamespaceManager oNs = Templates.Ns(oDocument);
            Assert.NotNull(oDocument.SelectSingleNode("//w:bookmarkStart[@w:name='[D1]' and @w:id='4']", oNs));
            Assert.NotNull(oDocument.SelectSingleNode("//w:bookmarkEnd[@w:id='4']", oNs));
        }

        private static DOCX.Paragraph2 Rich(string strStyle, params DOCX.Text2[] arrTexts)
        {
            return new DOCX.Paragraph2 { StyleName = strStyle, Rows = new[] { new DOCX.Row2 { Texts = arrTexts, tabAfter = true } } };
        }

        // D5
        [Fact]
        public void AddText2WritesRunsWithStylesAndBreaks()
        {
            DOCX oDocx = Templates.OpenDocx();
            oDocx.AddText2("PM", Rich("Heading1",
                new DOCX.Text2 { TextContent = "one", StyleName = "Strong", bold = true, italic = true, underline = true, pageBreakBefore = true, columnBreakBefore = true },
                new DOCX.Text2 { TextContent = " two ", StyleName = "EmphasisChar", preserveSpace = true, breakAfter = true, columnBreakAfter = true, pageBreakAfter = true }));
            XmlDocument oDocument = Templates.Part(oDocx.GetOpenXMLFile(), "word/document.xml");
            XmlNamespaceManager oNs = Templates.Ns(oDocument);
            XmlNode oParagraph = oDocument.SelectSingleNode("//w:p[w:pPr/w:pStyle/@w:val='Heading1']", oNs);
            XmlNodeList oRuns = oParagraph.SelectNodes("w:r", oNs);

            Assert.NotNull(oParagraph.SelectSingleNode("w:pPr/w:pageBreakBefore", oNs));
            Assert.Equal("StrongChar", oRuns[0].SelectSingleNode("w:rPr/w:rStyle/@w:val", oNs).Value);
            Assert.Equal(new[] { "b", "i", "u" }, oRuns[0].SelectNodes("w:rPr/*[position() > 1]", oNs).Cast<XmlNode>().Select(oNode => oNode.LocalName));
            Assert.Equal("column", oRuns[0].SelectSingleNode("w:br/@w:type", oNs).Value);
            Assert.Equal("EmphasisChar", oRuns[1].SelectSingleNode("w:rPr/w:rStyle/@w:val", oNs).Value);
            Assert.Equal("preserve", oRuns[1].SelectSingleNode("w:t/@xml:space", oNs).Value);
            Assert.Equal(new[] { "", "column", "page" }, oRuns[1].SelectNodes("w:t/following-sibling::w:br", oNs).Cast<XmlNode>().Select(oNode => oNode.Attributes.Count == 0 ? "" : oNode.Attributes[0].Value));
            Assert.NotNull(oRuns[2].SelectSingleNode("w:tab", oNs));
        }
    }
}
