/*
 * Integration tests for the DOCX class. Each test starts from a template package opened through
 * Templates.OpenDocx, by default Test.docx, and a few copy content from it into Other.docx. Place
 * marks are paragraphs whose text is the mark name between hash signs, such as #PM#, and the
 * queries expect inserted content to sit just before that paragraph. Bookmarks, row templates and
 * table templates are likewise addressed by name. After the edits the package is read back and its
 * XML parts are queried with the prefixes from Templates.Ns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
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
            // Saving to bytes and reopening into a fresh folder must keep the place mark, so a
            // second insertion still works. The first text and the untouched template text "Hello
            // #NAME#" must both survive the round trip.
            DOCX oDocx = Templates.OpenDocx();
            oDocx.AddText("PM", "first");
            byte[] abSaved = oDocx.GetOpenXMLFile();

            DOCX oReopened = new DOCX(Templates.NewTempDir(), abSaved);
            Assert.True(oReopened.PlaceMarkExists("PM"));
            oReopened.AddText("PM", "second");
            XmlDocument oDocument = Templates.SavedDocument(oReopened);

            Assert.Contains("first", oDocument.InnerText);
            Assert.Contains("second", oDocument.InnerText);
            Assert.Contains("Hello #NAME#", oDocument.InnerText);
        }

        /// <summary>
        /// Every column is typed object so a cell can also hold a string array, as the many-rows
        /// test uses. Row n holds an, bn and cn, for example a1, b1, c1.
        /// </summary>
        private static DataTable Data(int intRows)
        {
            DataTable oData = new DataTable();
            oData.Columns.Add("c1", typeof(object));
            oData.Columns.Add("c2", typeof(object));
            oData.Columns.Add("c3", typeof(object));
            for (int intI = 1; intI <= intRows; intI++)
            {
                oData.Rows.Add("a" + intI, "b" + intI, "c" + intI);
            }
            return oData;
        }

        /// <summary>
        /// preceding-sibling::w:tbl[1] is the nearest table before the #TABLE# paragraph, that is,
        /// the one AddTable inserted. Each row is reduced to its concatenated text.
        /// </summary>
        private static List<string> InsertedTableRows(DOCX oDocx)
        {
            XmlDocument oDocument = Templates.SavedDocument(oDocx);
            XmlNode oTable = oDocument.SelectSingleNode("//w:p[w:r/w:t='#TABLE#']/preceding-sibling::w:tbl[1]", Templates.Ns(oDocument));
            return oTable.SelectNodes("w:tr", Templates.Ns(oDocument)).Cast<XmlNode>().Select(oRow => oRow.InnerText).ToList();
        }

        /// <summary>
        /// With header true the column names c1c2c3 form the first row. The expected lists show one
        /// or two data rows producing exactly that many rows, with nothing left over from the
        /// template.
        /// </summary>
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
            // The paragraph and its data field share item 5, so the field is written, with a
            // bookmark named after the field.
            cz.belletix.LibOpenXML.DocxElement.Paragraph oParagraph = new cz.belletix.LibOpenXML.DocxElement.Paragraph { Text = "Name: [D1]", DocumentItemId = 5 };
            oParagraph.DataFields = new List<DataFieldText> { new DataFieldText { Name = "[D1]", Id = 4, Text = "Jan", DocumentItemId = 5 } };
            oDocx.CreateParagraph("PM", oParagraph);

            // The new [D1] bookmark is found next to the template bookmark BM, and the count for
            // BM stays at two nodes.
            Assert.True(oDocx.CheckBookmarks(new[] { "BM", "[D1]" }));
            Assert.Equal(2, oDocx.GetBookmarkNodes("BM").Count);
            XmlDocument oDocument = Templates.SavedDocument(oDocx);
            XmlNamespaceManager oNs = Templates.Ns(oDocument);
            // The bookmark takes its w:id from the field Id, 4, and the matching w:bookmarkEnd
            // carries the same id.
            Assert.NotNull(oDocument.SelectSingleNode("//w:bookmarkStart[@w:name='[D1]' and @w:id='4']", oNs));
            Assert.NotNull(oDocument.SelectSingleNode("//w:bookmarkEnd[@w:id='4']", oNs));
        }

        /// <summary>
        /// Wraps the texts in one row whose tabAfter is set, which is why the styled test below
        /// expects a fourth run holding w:tab.
        /// </summary>
        private static DOCX.Paragraph2 Rich(string strStyle, params DOCX.Text2[] arrTexts)
        {
            return new DOCX.Paragraph2 { StyleName = strStyle, Rows = new[] { new DOCX.Row2 { Texts = arrTexts, tabAfter = true } } };
        }

        // D5
        [Fact]
        public void AddText2WritesRunsWithStylesAndBreaks()
        {
            DOCX oDocx = Templates.OpenDocx();
            // The first text sets every formatting flag and both breaks before it. The second
            // keeps spaces and sets all three breaks after it. The third only names a style.
            oDocx.AddText2("PM", Rich("Heading1",
                new DOCX.Text2 { TextContent = "one", StyleName = "Strong", bold = true, italic = true, underline = true, pageBreakBefore = true, columnBreakBefore = true },
                new DOCX.Text2 { TextContent = " two ", StyleName = "EmphasisChar", preserveSpace = true, breakAfter = true, columnBreakAfter = true, pageBreakAfter = true },
                new DOCX.Text2 { TextContent = "three", StyleName = "sirosNote" }));
            XmlDocument oDocument = Templates.SavedDocument(oDocx);
            XmlNamespaceManager oNs = Templates.Ns(oDocument);
            XmlNode oParagraph = oDocument.SelectSingleNode("//w:p[w:pPr/w:pStyle/@w:val='Heading1']", oNs);
            XmlNodeList oRuns = oParagraph.SelectNodes("w:r", oNs);

            // pageBreakBefore on a text is expected at paragraph level, as w:pageBreakBefore in
            // w:pPr.
            Assert.NotNull(oParagraph.SelectSingleNode("w:pPr/w:pageBreakBefore", oNs));
            // The style name Strong is expected as StrongChar, while EmphasisChar and sirosNote
            // below are expected unchanged.
            Assert.Equal("StrongChar", oRuns[0].SelectSingleNode("w:rPr/w:rStyle/@w:val", oNs).Value);
            // After w:rStyle the run properties must come in the order b, i, u.
            Assert.Equal(new[] { "b", "i", "u" }, oRuns[0].SelectNodes("w:rPr/*[position() > 1]", oNs).Cast<XmlNode>().Select(oNode => oNode.LocalName));
            Assert.Equal("column", oRuns[0].SelectSingleNode("w:br/@w:type", oNs).Value);
            Assert.Equal("EmphasisChar", oRuns[1].SelectSingleNode("w:rPr/w:rStyle/@w:val", oNs).Value);
            Assert.Equal("preserve", oRuns[1].SelectSingleNode("w:t/@xml:space", oNs).Value);
            // After w:t the second run must hold three breaks in this order: a plain one without
            // attributes, then column, then page.
            Assert.Equal(new[] { "", "column", "page" }, oRuns[1].SelectNodes("w:t/following-sibling::w:br", oNs).Cast<XmlNode>().Select(oNode => oNode.Attributes.Count == 0 ? "" : oNode.Attributes[0].Value));
            Assert.Equal("sirosNote", oRuns[2].SelectSingleNode("w:rPr/w:rStyle/@w:val", oNs).Value);
            // The tab requested by tabAfter arrives as a separate fourth run after the three text
            // runs.
            Assert.NotNull(oRuns[3].SelectSingleNode("w:tab", oNs));
        }

        // D5
        [Fact]
        public void AddText2CopiesBookmarkedContentOfAnotherDocumentAroundARun()
        {
            DOCX oSource = Templates.OpenDocx();
            DOCX oDocx = Templates.OpenDocx("Other.docx");
            // Both bookmark names point to BM in the source document, so copies of its content are
            // expected around the text of the run.
            oDocx.AddText2(oSource, "PM", Rich(null, new DOCX.Text2 { TextContent = "middle", bookmarkBefore = "BM", bookmarkAfter = "BM" }));
            XmlDocument oDocument = Templates.SavedDocument(oDocx);
            XmlNode oRun = oDocument.SelectSingleNode("//w:r[w:t='middle']", Templates.Ns(oDocument));

            // The run is expected to hold two copied paragraphs before w:t and two after it, one
            // pair for each bookmark.
            Assert.Equal(new[] { "p", "p", "t", "p", "p" }, oRun.ChildNodes.Cast<XmlNode>().Select(oNode => oNode.LocalName));
            // Copying must not consume the source: BM still has its two nodes.
            Assert.Equal(2, oSource.GetBookmarkNodes("BM").Count);

            // The overload without a source document uses the document itself, and BM must still
            // have two nodes afterwards.
            oSource.AddText2("PM", Rich(null, new DOCX.Text2 { TextContent = "same", bookmarkBefore = "BM" }));
            Assert.Equal(2, oSource.GetBookmarkNodes("BM").Count);
        }

        // D2
        [Fact]
        public void SubstituteReplacesMarksInBodyHeadersAndFooters()
        {
            DOCX oDocx = Templates.OpenDocx();
            // Keys are given without hash signs, yet #NAME# must be replaced in the body, header1
            // and footer1.
            oDocx.Substitute(new Dictionary<string, string> { { "NAME", "Jan" } });
            oDocx.TextToFooter("FOOT", "page");
            byte[] abSaved = oDocx.GetOpenXMLFile();

            // Parts are read from the saved bytes by their package paths. The footer is expected
            // to read "Foot Jan page" after both the substitution and the footer text.
            Assert.Contains("Hello Jan", Templates.Part(abSaved, "word/document.xml").InnerText);
            Assert.Equal("Head Jan", Templates.Part(abSaved, "word/header1.xml").InnerText);
            Assert.Equal("Foot Jan page", Templates.Part(abSaved, "word/footer1.xml").InnerText);
        }

        // D3
        [Fact]
        public void PlaceMarkParagraphsAreFoundStyledAndDeleted()
        {
            DOCX oDocx = Templates.OpenDocx();
            Assert.True(oDocx.PlaceMarkExists("PM"));
            Assert.False(oDocx.PlaceMarkExists("MISSING"));
            // The style change is checked below, together with the fact that no w:jc remains
            // anywhere in the saved document.
            oDocx.SetParagraphStyle("PM", "Heading1");
            // A missing mark throws a plain Exception whose message the test compares exactly.
            Assert.Equal("Place mark not found!", Assert.Throws<Exception>(() => oDocx.DeletePlaceMark("MISSING")).Message);
            // Deleting the TABLE mark removes its #TABLE# text from the document.
            oDocx.DeletePlaceMark("TABLE");
            XmlDocument oDocument = Templates.SavedDocument(oDocx);
            XmlNamespaceManager oNs = Templates.Ns(oDocument);

            Assert.Equal("Heading1", oDocument.SelectSingleNode("//w:p[w:r/w:t='#PM#']/w:pPr/w:pStyle/@w:val", oNs).Value);
            Assert.Null(oDocument.SelectSingleNode("//w:pPr/w:jc", oNs));
            Assert.DoesNotContain("#TABLE#", oDocument.InnerText);
        }

        // D4
        [Fact]
        public void AddTextInsertsParagraphsBeforeThePlaceMark()
        {
            DOCX oDocx = Templates.OpenDocx();
            // Successive insertions before the same mark keep call order, so the texts appear from
            // "one" to "under".
            oDocx.AddText("PM", "one", "two");
            oDocx.AddText("PM", new DOCX.Paragraph
            {
                StyleName = "Quote",
                Rows = new[]
                {
                    new DOCX.Row { Texts = new[] { new DOCX.Text { TextContent = "a", StyleName = "Strong" }, new DOCX.Text { TextContent = "b" } } },
                    new DOCX.Row { Texts = new[] { new DOCX.Text { TextContent = "c" } } }
                }
            });
            oDocx.AddText("PM", " plain ", true, true, true, true);
            oDocx.AddText2("PM", "under", false, false, true, false);
            XmlDocument oDocument = Templates.SavedDocument(oDocx);
            XmlNamespaceManager oNs = Templates.Ns(oDocument);
            // Selects every paragraph between the "Hello #NAME#" paragraph and #PM#, which are
            // exactly the inserted ones.
            XmlNodeList oParagraphs = oDocument.SelectNodes("//w:p[following-sibling::w:p[w:r/w:t='#PM#'] and preceding-sibling::w:p[w:r/w:t='Hello #NAME#']]", oNs);

            Assert.Equal(new[] { "one", "two", "abc", " plain ", "under" }, oParagraphs.Cast<XmlNode>().Select(oNode => oNode.InnerText));
            Assert.Equal("Quote", oParagraphs[2].SelectSingleNode("w:pPr/w:pStyle/@w:val", oNs).Value);
            Assert.Equal("Strong", oParagraphs[2].SelectSingleNode("w:r[1]/w:rPr/w:rStyle/@w:val", oNs).Value);
            // The second row starts with a break: w:br sits in the third run, the first run of
            // that row, and not in the second run.
            Assert.NotNull(oParagraphs[2].SelectSingleNode("w:r[3]/w:br", oNs));
            Assert.Null(oParagraphs[2].SelectSingleNode("w:r[2]/w:br", oNs));
            // With all four flags true the run gets b, i and u, and its text keeps the surrounding
            // spaces.
            Assert.Equal(new[] { "b", "i", "u" }, oParagraphs[3].SelectNodes("w:r/w:rPr/*", oNs).Cast<XmlNode>().Select(oNode => oNode.LocalName));
            Assert.Equal("preserve", oParagraphs[3].SelectSingleNode("w:r/w:t/@xml:space", oNs).Value);
            // AddText2 with only its third flag true is expected to give underline alone.
            Assert.Equal(new[] { "u" }, oParagraphs[4].SelectNodes("w:r/w:rPr/*", oNs).Cast<XmlNode>().Select(oNode => oNode.LocalName));
        }

        // D6
        [Fact]
        public void AddTableFillsTemplateCopyForManyRows()
        {
            DOCX oDocx = Templates.OpenDocx();
            DataTable oData = Data(3);
            // An array in a cell is expected to become one paragraph per element, here two
            // paragraphs x and y in one cell.
            oData.Rows[1][0] = new[] { "x", "y" };
            oDocx.AddTable("TPL", "TABLE", oData, true);
            oDocx.DeleteTableTemplate("TPL");
            XmlDocument oDocument = Templates.SavedDocument(oDocx);
            XmlNamespaceManager oNs = Templates.Ns(oDocument);
            XmlNodeList oRows = oDocument.SelectNodes("//w:tbl[1]/w:tr", oNs);

            // The header row comes first, followed by three data rows. The last row shows only a3
            // and c3, and its first cell has w:gridSpan.
            Assert.Equal(new[] { "c1c2c3", "a1b1c1", "xyb2c2", "a3c3" }, oRows.Cast<XmlNode>().Select(oRow => oRow.InnerText));
            Assert.Equal(2, oRows[2].SelectNodes("w:tc[1]/w:p", oNs).Count);
            Assert.NotNull(oRows[3].SelectSingleNode("w:tc[1]/w:tcPr/w:gridSpan", oNs));
            // DeleteTableTemplate must remove the template table together with its #TPL# mark.
            Assert.DoesNotContain("#TPL#", oDocument.InnerText);
            // ROW1 names a table that does not have three rows, so AddTable must refuse it with
            // this message.
            Assert.Equal("Template table must have 3 rows!", Assert.Throws<Exception>(() => oDocx.AddTable("ROW1", "TABLE", oData, false)).Message);
        }

        // D7
        [Fact]
        public void AddTableRowCopiesRowTemplatesWithTextsBordersAndShade()
        {
            DOCX oDocx = Templates.OpenDocx();
            // Asking by ROW2 returns every row template in the same table, ROW1 and ROW2 in
            // document order.
            Assert.Equal(new[] { "ROW1", "ROW2" }, oDocx.GetTableRowTemplates("ROW2"));
            Assert.True(oDocx.TableRowTemplateExists("ROW1"));
            Assert.Null(oDocx.TableRowTemplateParentNode("MISSING"));
            // The parent of a row template is its w:tbl, and an unknown name gives null.
            Assert.Equal("tbl", oDocx.TableRowTemplateParentNode("ROW1").LocalName);

            // OnePoint is expected as border size 8 and HalfPoint as size 4.
            DOCX.CellBorder oBorder = new DOCX.CellBorder { top = DOCX.BorderStyle.OnePoint, left = DOCX.BorderStyle.HalfPoint };
            // One border is given for two cells, and the assertions expect its top edge on both
            // cells of the new row but its left edge only on the second.
            oDocx.AddTableRow("ROW1", new[] { "r1" }, new[] { oBorder }, true);
            // Inserted at ROW2 from the ROW1 template, with both values given. Only one cell of
            // this row is expected to carry borders, while both cells get the red fill.
            oDocx.AddTableRowShade("ROW2", "ROW1", new[] { "r2", "e" }, new[] { oBorder }, false, "FF0000");
            // With null borders the row gets no w:tcBorders at all, only the green fill.
            oDocx.AddTableRowShade("ROW1", new[] { "r3" }, null, false, "00FF00");
            // After the rows are inserted, the ROW1 template is removed, so only the ROW2 template
            // remains at the end.
            oDocx.DeleteTableRowTemplate("ROW1");
            Assert.False(oDocx.TableRowTemplateExists("ROW1"));
            XmlDocument oDocument = Templates.SavedDocument(oDocx);
            XmlNamespaceManager oNs = Templates.Ns(oDocument);
            XmlNodeList oRows = oDocument.SelectNodes("//w:tbl[w:tr/w:tc/w:p/w:r/w:t='#ROW2#']/w:tr", oNs);

            // Cells without a supplied value keep the template text b, while the ROW2 template row
            // with #ROW2# and d stays last.
            Assert.Equal(new[] { "r1b", "r2e", "r3b", "#ROW2#d" }, oRows.Cast<XmlNode>().Select(oRow => oRow.InnerText));
            Assert.Equal(2, oRows[0].SelectNodes("w:tc/w:tcPr/w:tcBorders/w:top[@w:sz='8']", oNs).Count);
            Assert.Equal("4", oRows[0].SelectSingleNode("w:tc[2]/w:tcPr/w:tcBorders/w:left/@w:sz", oNs).Value);
            Assert.Single(oRows[1].SelectNodes("w:tc/w:tcPr/w:tcBorders", oNs));
            Assert.Equal(2, oRows[1].SelectNodes("w:tc/w:tcPr/w:shd[@w:fill='FF0000']", oNs).Count);
            Assert.Null(oRows[2].SelectSingleNode("w:tc/w:tcPr/w:tcBorders", oNs));
            Assert.Equal(2, oRows[2].SelectNodes("w:tc/w:tcPr/w:shd[@w:fill='00FF00']", oNs).Count);
        }

        // D8
        [Fact]
        public void CreateTableInsertsElementModelTableAndRefusesBadFormat()
        {
            DOCX oDocx = Templates.OpenDocx();
            Table oTable = new Table { ColumnCount = 3 };
            // Widths 20, 30 and 50 for three columns. The first cell spans two columns, so the two
            // cells cover all three.
            oTable.ColumnWidthsInPercent.AddRange(new[] { 20, 30, 50 });
            TableRow oRow = new TableRow();
            TableCell oWide = new TableCell { ColSpan = 2 };
            oWide.ContentParagraph.Text = "wide";
            oRow.AddCell(oWide);
            oRow.AddCell(new TableCell());
            oTable.AddRow(oRow);
            oDocx.CreateTable("PM", oTable);

            XmlDocument oDocument = Templates.SavedDocument(oDocx);
            XmlNamespaceManager oNs = Templates.Ns(oDocument);
            XmlNode oCell = oDocument.SelectSingleNode("//w:tbl[following-sibling::w:p[1]/w:r/w:t='#PM#']/w:tr/w:tc[1]", oNs);
            Assert.Equal("2", oCell.SelectSingleNode("w:tcPr/w:gridSpan/@w:val", oNs).Value);
            // The spanning cell gets the sum of its columns times 50: (20 + 30) times 50 gives
            // 2500.
            Assert.Equal("2500", oCell.SelectSingleNode("w:tcPr/w:tcW/@w:w", oNs).Value);
            Assert.Equal("wide", oCell.InnerText);

            // With span 1 the two cells cover only two of three columns, so CreateTable must throw
            // "Bad table format!".
            oWide.ColSpan = 1;
            Assert.Equal("Bad table format!", Assert.Throws<Exception>(() => oDocx.CreateTable("PM", oTable)).Message);
        }

        // D9
        [Fact]
        public void CreateParagraphInsertsElementModelParagraphWithFields()
        {
            DOCX oDocx = Templates.OpenDocx();
            // Both text fields and the data field share item 3 with the paragraph, so all of them
            // are written.
            TextField oTextField = new TextField { Name = "[T1]", Id = 7, DocumentItemId = 3 };
            oTextField.TextContent.Text = "boxed";
            TextField oSecondField = new TextField { Name = "[T2]", Id = 9, DocumentItemId = 3 };
            cz.belletix.LibOpenXML.DocxElement.Paragraph oParagraph = new cz.belletix.LibOpenXML.DocxElement.Paragraph
            {
                Text = "[B]bold[N] and [t1][t2][D1]",
                ParagraphStyle = "Body",
                KeepNext = true,
                FontSize = 12,
                HorizontalAlignment = HorizontalAlignmentType.Block,
                DocumentItemId = 3,
                TextFields = new List<TextField> { oTextField, oSecondField },
                DataFields = new List<DataFieldText> { new DataFieldText { Name = "[D1]", Id = 8, Text = "Jan", DocumentItemId = 3 } }
            };
            oDocx.CreateParagraph("PM", oParagraph);

            XmlDocument oDocument = Templates.SavedDocument(oDocx);
            XmlNamespaceManager oNs = Templates.Ns(oDocument);
            XmlNode oNode = oDocument.SelectSingleNode("//w:p[following-sibling::w:p[1]/w:r/w:t='#PM#']", oNs);
            // Paragraph properties must come in the order pStyle, keepNext, jc, and Block
            // alignment is written as "both".
            Assert.Equal(new[] { "pStyle", "keepNext", "jc" }, oNode.SelectNodes("w:pPr/*", oNs).Cast<XmlNode>().Select(oChild => oChild.LocalName));
            Assert.Equal("both", oNode.SelectSingleNode("w:pPr/w:jc/@w:val", oNs).Value);
            // FontSize 12 gives w:sz 24, since w:sz counts half-points, and the bold run lists b,
            // sz and szCs in that order.
            Assert.Equal("24", oNode.SelectSingleNode("w:r[w:t='bold']/w:rPr/w:sz/@w:val", oNs).Value);
            Assert.Equal(new[] { "b", "sz", "szCs" }, oNode.SelectNodes("w:r[w:t='bold']/w:rPr/*", oNs).Cast<XmlNode>().Select(oChild => oChild.LocalName));
            Assert.Null(oNode.SelectSingleNode("w:r[w:t=' and ']/w:rPr/w:b", oNs));
            // The text between fields keeps its leading and trailing spaces through xml:space
            // preserve.
            Assert.Equal("preserve", oNode.SelectSingleNode("w:r/w:t[.=' and ']/@xml:space", oNs).Value);
            Assert.Equal("boxed", oNode.SelectSingleNode("w:r/w:pict/v:shape/v:textbox/w:txbxContent", oNs).InnerText);
            XmlNode[] arrShapes = oNode.SelectNodes("w:r/w:pict/v:shape", oNs).Cast<XmlNode>().ToArray();
            // The two text-box shapes must differ in their id and o:spid pair, and each textbox
            // style must refer to its own shape id.
            Assert.Equal(2, arrShapes.Select(oShape => oShape.Attributes["id"].Value + oShape.Attributes["spid", DOCX.NS_O].Value).Distinct().Count());
            Assert.All(arrShapes, oShape => Assert.Contains("#" + oShape.Attributes["id"].Value + ";", oShape.SelectSingleNode("v:textbox/@style", oNs).Value));
            // The data field is written as a form field named [D1], followed by a bookmark and a
            // run with the field text Jan.
            Assert.NotNull(oNode.SelectSingleNode("w:r/w:fldChar/w:ffData/w:name[@w:val='[D1]']", oNs));
            Assert.Equal("Jan", oNode.SelectSingleNode("w:bookmarkStart/following-sibling::w:r[w:t]/w:t", oNs).InnerText);
        }

        // D10
        [Fact]
        public void BookmarksAreCheckedReadAndRemoved()
        {
            DOCX oDocx = Templates.OpenDocx();
            // All names in the list must exist; one missing name makes the whole check false.
            Assert.True(oDocx.CheckBookmarks(new[] { "BM" }));
            Assert.False(oDocx.CheckBookmarks(new[] { "BM", "MISSING" }));
            // BM is expected to cover two nodes: one with text "link" and one without text.
            Assert.Equal(new[] { "link", "" }, oDocx.GetBookmarkNodes("BM").Cast<XmlNode>().Select(oNode => oNode.InnerText));

            // Removing the bookmark removes its marker nodes and the nodes it covers, here the
            // drawing, while the following "Last" paragraph must remain.
            oDocx.RemoveBookmarkNodes("BM");
            Assert.False(oDocx.CheckBookmarks(new[] { "BM" }));
            XmlDocument oDocument = Templates.SavedDocument(oDocx);
            XmlNamespaceManager oNs = Templates.Ns(oDocument);
            Assert.Null(oDocument.SelectSingleNode("//w:bookmarkEnd", oNs));
            Assert.Null(oDocument.SelectSingleNode("//w:drawing", oNs));
            Assert.Equal("Last", oDocument.SelectSingleNode("//w:body/w:p[last()]", oNs).InnerText);
        }

        /// <summary>
        /// Reads a part straight from the template package, so copied bytes can be compared with
        /// the original.
        /// </summary>
        private static byte[] TemplatePart(string strPartName)
        {
            return Templates.Bytes(File.ReadAllBytes(Path.Combine(Templates.Folder, "Test.docx")), strPartName);
        }

        /// <summary>
        /// Resolves a relationship Id to its Target attribute, using the rr prefix for the package
        /// relationship namespace.
        /// </summary>
        private static string Target(XmlDocument oRels, string strId)
        {
            return oRels.SelectSingleNode("//rr:Relationship[@Id='" + strId + "']/@Target", Templates.Ns(oRels)).Value;
        }

        // D11
        [Fact]
        public void InsertBeforePlacemarkCopiesBookmarkedContentOfAnotherDocument()
        {
            DOCX oSource = Templates.OpenDocx();
            DOCX oDocx = Templates.OpenDocx("Other.docx");
            // Copies the content under bookmark BM of the source document into Other.docx, before
            // the PM mark.
            oDocx.InsertBeforePlacemark(oSource, "BM", "PM");
            byte[] abSaved = oDocx.GetOpenXMLFile();
            XmlDocument oDocument = Templates.Part(abSaved, "word/document.xml");
            XmlNamespaceManager oNs = Templates.Ns(oDocument);
            XmlDocument oRels = Templates.Part(abSaved, "word/_rels/document.xml.rels");

            // The body is expected to hold four paragraphs after the copy.
            Assert.Equal(4, oDocument.SelectNodes("//w:body/w:p", oNs).Count);
            // The VML picture and the DrawingML picture each get a relationship in the target
            // document. Both must resolve to the same bytes as image1.png of the source.
            string strVml = oDocument.SelectSingleNode("//w:pict/v:shape/v:imagedata/@r:id", oNs).Value;
            string strBlip = oDocument.SelectSingleNode("//a:blip/@r:embed", oNs).Value;
            Assert.Equal(TemplatePart("word/media/image1.png"), Templates.Bytes(abSaved, "word/" + Target(oRels, strVml)));
            Assert.Equal(TemplatePart("word/media/image1.png"), Templates.Bytes(abSaved, "word/" + Target(oRels, strBlip)));
            // The target content types must gain a png default entry for the copied images.
            Assert.NotNull(Templates.Part(abSaved, "[Content_Types].xml").SelectSingleNode("//ct:Default[@Extension='png']", oNs));
            // Hyperlink relationships are carried over with their external target, while no OLE
            // object is expected to arrive in the copy.
            Assert.Equal("https://example.org/link", Target(oRels, oDocument.SelectSingleNode("//w:hyperlink/@r:id", oNs).Value));
            Assert.Null(oDocument.SelectSingleNode("//o:OLEObject", oNs));
            // The footnote reference must point to a footnote in the target footnotes part with
            // the text "note". That footnote's own hyperlink must resolve through
            // footnotes.xml.rels.
            string strNote = oDocument.SelectSingleNode("//w:footnoteReference/@w:id", oNs).Value;
            XmlNode oNote = Templates.Part(abSaved, "word/footnotes.xml").SelectSingleNode("//w:footnote[@w:id='" + strNote + "']", oNs);
            Assert.Equal("note", oNote.InnerText);
            XmlDocument oNoteRels = Templates.Part(abSaved, "word/_rels/footnotes.xml.rels");
            Assert.Equal("https://example.org/note", Target(oNoteRels, oNote.SelectSingleNode(".//w:hyperlink/@r:id", oNs).Value));
        }

        // D12
        [Fact]
        public void InsertImagePutsNewImageBytesInPlaceOfTheBookmarkedPicture()
        {
            byte[] abImage = { 1, 2, 3 };
            DOCX oDocx = Templates.OpenDocx();
            // The first call keeps the size of the bookmarked picture, and the second gives width
            // 2 and height 1.
            oDocx.InsertImage("BM", "PM", abImage);
            oDocx.InsertImage("BM", "TABLE", abImage, 2, 1);
            byte[] abSaved = oDocx.GetOpenXMLFile();
            XmlDocument oDocument = Templates.Part(abSaved, "word/document.xml");
            XmlNamespaceManager oNs = Templates.Ns(oDocument);
            XmlDocument oRels = Templates.Part(abSaved, "word/_rels/document.xml.rels");
            XmlNodeList oExtents = oDocument.SelectNodes("//wp:extent", oNs);
            XmlNodeList oBlips = oDocument.SelectNodes("//a:blip/@r:embed", oNs);

            // 914400 is the template picture width. Width 2 becomes 720000 and height 1 becomes
            // 360000, that is 360000 EMU for each unit, which is one centimetre.
            Assert.Equal(new[] { "914400", "720000", "914400" }, oExtents.Cast<XmlNode>().Select(oNode => oNode.Attributes["cx"].Value));
            Assert.Equal("360000", oDocument.SelectNodes("//a:ext", oNs)[1].Attributes["cy"].Value);
            // The first two pictures must reference the new bytes, and the third must still hold
            // the original template image.
            Assert.Equal(abImage, Templates.Bytes(abSaved, "word/" + Target(oRels, oBlips[0].Value)));
            Assert.Equal(abImage, Templates.Bytes(abSaved, "word/" + Target(oRels, oBlips[1].Value)));
            Assert.Equal(TemplatePart("word/media/image1.png"), Templates.Bytes(abSaved, "word/" + Target(oRels, oBlips[2].Value)));
        }

        // D13
        [Fact]
        public void InsertPageBreakBeforePlacemarkAddsPageBreakParagraph()
        {
            DOCX oDocx = Templates.OpenDocx();
            // A page break paragraph must appear right before the #PM# paragraph, as a run holding
            // w:br of type page.
            oDocx.InsertPageBreakBeforePlacemark("PM");
            XmlDocument oDocument = Templates.SavedDocument(oDocx);

            Assert.Equal("page", oDocument.SelectSingleNode("//w:p[following-sibling::w:p[1]/w:r/w:t='#PM#']/w:r/w:br/@w:type", Templates.Ns(oDocument)).Value);
        }

        // D14
        [Fact]
        public void PackagePartsAreReadFromTheWordFolder()
        {
            DOCX oDocx = Templates.OpenDocx();

            // Relationship targets are relative to the word folder, such as media/image1.png. A
            // missing Id gives null for the node but an empty string for the target.
            Assert.Equal("media/image1.png", oDocx.GetRelationship("rIdImg").Attributes["Target"].Value);
            Assert.Null(oDocx.GetRelationship("MISSING"));
            Assert.Equal("https://example.org/link", oDocx.GetRelationshipTarget("rIdLink"));
            Assert.Equal(string.Empty, oDocx.GetRelationshipTarget("MISSING"));
            // Footnotes are looked up by their w:id text, and an unknown id gives null.
            Assert.Equal("note", oDocx.GetFootnote("1").InnerText);
            Assert.Null(oDocx.GetFootnote("9"));
            // File paths are taken relative to the word folder. A path leaving it through .. must
            // throw ArgumentException rather than read [Content_Types].xml.
            Assert.Equal(TemplatePart("word/media/image1.png"), oDocx.GetFileContent("media/image1.png"));
            Assert.Throws<ArgumentException>(() => oDocx.GetFileContent("../[Content_Types].xml"));
        }
    }
}
