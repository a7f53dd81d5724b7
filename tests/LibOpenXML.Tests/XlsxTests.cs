/*
 * xUnit tests for XLSX. Each test opens a fresh copy of Example.xlsx, changes it through the XLSX
 * API and saves it with GetOpenXMLFile. It then checks the resulting zip parts with XPath through
 * the Templates helpers. The tests cover the sheets kept in the saved workbook, cell placement,
 * order and typing, error messages, merged ranges, and adding and deleting sheets.
 */
using System;
using System.Linq;
using System.Xml;
using cz.belletix.OpenXML.LibXLSX;
using Xunit;

namespace LibOpenXML.Tests
{
    public class XlsxTests
    {
        // X1
        [Fact]
        public void OpensTemplateWritesAndLeavesStylesSheetOut()
        {
            XLSX oXlsx = Templates.OpenXlsx();
            oXlsx.WriteCell("Data", "A", 1, "hello", "Bold");
            byte[] abSaved = oXlsx.GetOpenXMLFile();

            XmlDocument oWorkbook = Templates.Part(abSaved, "xl/workbook.xml");
            XmlNamespaceManager oNs = Templates.Ns(oWorkbook);
            // The saved workbook lists exactly one sheet, named "Data", and neither a sheet2.xml
            // part nor a relationship targeting it remains.
            Assert.Single(oWorkbook.SelectNodes("//x:sheet", oNs));
            Assert.Equal("Data", oWorkbook.SelectSingleNode("//x:sheet/@name", oNs).Value);
            Assert.Null(Templates.Part(abSaved, "xl/worksheets/sheet2.xml"));
            XmlDocument oRels = Templates.Part(abSaved, "xl/_rels/workbook.xml.rels");
            Assert.Null(oRels.SelectSingleNode("//rr:Relationship[@Target='worksheets/sheet2.xml']", oNs));

            XmlDocument oSheet = Templates.Part(abSaved, "xl/worksheets/sheet1.xml");
            XmlNode oCell = oSheet.SelectSingleNode("//x:row[@r='1']/x:c[@r='A1']", oNs);
            // The "Bold" style is expected to be saved as style index "3" for this template.
            Assert.Equal("3", oCell.Attributes["s"].Value);
            XmlDocument oShared = Templates.Part(abSaved, "xl/sharedStrings.xml");
            // A shared-string cell holds an index into the si list of sharedStrings.xml, not the
            // text itself.
            int intIndex = int.Parse(oCell.InnerText);
            Assert.Equal("hello", oShared.SelectNodes("//x:si", oNs)[intIndex].InnerText);
        }

        // X5
        [Fact]
        public void ColumnNamesAndNumbersAreInverses()
        {
            // Columns are bijective base 26, e.g. AA = 1·26 + 1 = 27, ZZ = 26·26 + 26 = 702, and
            // AZZ = 1·676 + 26·26 + 26 = 1378. ZZZ = 18278 is the largest three-letter column.
            string[] arrNames = { "A", "Z", "AA", "AZ", "BA", "ZA", "ZZ", "AAA", "AZZ", "ZZZ" };
            int[] arrNumbers = { 1, 26, 27, 52, 53, 677, 702, 703, 1378, 18278 };

            Assert.Equal(arrNumbers, arrNames.Select(XLSX.ColumnToInt));
            Assert.Equal(arrNames, arrNumbers.Select(XLSX.IntToColumn));
            // Round-trips every column from A to ZZZ, not just the sampled ones.
            Assert.All(Enumerable.Range(1, 18278), intI => Assert.Equal(intI, XLSX.ColumnToInt(XLSX.IntToColumn(intI))));
            // Columns compare by number, so "AA" ranks after "Z" even though an ordinal string
            // comparison would put it first.
            Assert.True(XLSX.CompareColumns("AA", "Z") > 0);
        }

        private static XmlDocument SavedSheet(XLSX oXlsx, string strPart = "xl/worksheets/sheet1.xml")
        {
            return Templates.Part(oXlsx.GetOpenXMLFile(), strPart);
        }

        // X2
        [Fact]
        public void WriteCellWritesValuesByTypeInColumnAndRowOrder()
        {
            XLSX oXlsx = Templates.OpenXlsx();
            // C3 is written first and AA3 before B3, so the later order check shows cells are
            // sorted by column number, not by insertion or string order.
            oXlsx.WriteCell("Data", "C", 3, 5, "Number");
            oXlsx.WriteCell("Data", "A", 3, 1.5, "Number");
            oXlsx.WriteCell("Data", "AA", 3, 2.5m, "Number");
            oXlsx.WriteCell("Data", "B", 3, new DateTime(1900, 1, 2), "Date");
            oXlsx.WriteCell("Data", "A", 1, "=A3*2", "Text");
            oXlsx.WriteCell("Data", "B", 1, DBNull.Value, "Text");
            // Overwrites C3 with text, so C3 appears once with type "s" and drops out of the
            // numeric values checked below.
            oXlsx.WriteCell("Data", "C", 3, "replaced", "Bold");
            XmlDocument oSheet = SavedSheet(oXlsx);
            XmlNamespaceManager oNs = Templates.Ns(oSheet);

            // Row 3 is written before row 1, yet rows are saved in ascending order.
            Assert.Equal(new[] { "1", "3" }, oSheet.SelectNodes("//x:row/@r", oNs).Cast<XmlNode>().Select(oNode => oNode.Value));
            Assert.Equal(new[] { "A3", "B3", "C3", "AA3" }, oSheet.SelectNodes("//x:row[@r='3']/x:c/@r", oNs).Cast<XmlNode>().Select(oNode => oNode.Value));
            // int, double, decimal and DateTime values are all saved with type "n".
            Assert.Equal(new[] { "n", "n", "s", "n" }, oSheet.SelectNodes("//x:row[@r='3']/x:c/@t", oNs).Cast<XmlNode>().Select(oNode => oNode.Value));
            // Values in column order A3, B3, AA3. The date in B3 is expected to be saved as "3".
            Assert.Equal(new[] { "1.5", "3", "2.5" }, oSheet.SelectNodes("//x:row[@r='3']/x:c[@t='n']/x:v", oNs).Cast<XmlNode>().Select(oNode => oNode.InnerText));
            Assert.Equal("2", oSheet.SelectSingleNode("//x:c[@r='B3']/@s", oNs).Value);
            // Text starting with "=" becomes a formula cell of type "str", with the "=" stripped
            // from the f element.
            Assert.Equal("A3*2", oSheet.SelectSingleNode("//x:c[@r='A1'][@t='str']/x:f", oNs).InnerText);
            // DBNull is saved as a shared-string cell.
            Assert.Equal("s", oSheet.SelectSingleNode("//x:c[@r='B1']/@t", oNs).Value);

            Assert.Equal("Nezámý list Missing", Assert.Throws<Exception>(() => oXlsx.WriteCell("Missing", "A", 1, "x", "Text")).Message);
            Assert.Equal("Nezámý styl Data", Assert.Throws<Exception>(() => oXlsx.WriteCell("Data", "A", 1, "x", "Data")).Message);
            // Lowercase letters, more than three letters, and digits in the column argument are
            // all rejected.
            Assert.Throws<Exception>(() => oXlsx.WriteCell("Data", "a", 1, "x", "Text"));
            Assert.Throws<Exception>(() => oXlsx.WriteCell("Data", "AAAA", 1, "x", "Text"));
            Assert.Throws<Exception>(() => oXlsx.WriteCell("Data", "A1", 1, "x", "Text"));
            // Unsupported value types throw, with the type name in the message.
            Assert.Equal("Neznamy typ dat System.Boolean", Assert.Throws<Exception>(() => oXlsx.WriteCell("Data", "A", 1, true, "Text")).Message);
        }

        // X3
        [Fact]
        public void MergeCellsAddsMergedRanges()
        {
            XLSX oXlsx = Templates.OpenXlsx();
            XmlDocument oData = oXlsx.GetSheet("Data");
            // A pageMargins element is placed after sheetData before merging, to check where
            // mergeCells gets inserted.
            oData.DocumentElement.AppendChild(oData.CreateElement("pageMargins", XLSX.NS_MAIN));
            oXlsx.MergeCells("Data", "A1", "B1");
            oXlsx.MergeCells("Data", "A2", "A4");
            Assert.Throws<Exception>(() => oXlsx.MergeCells("Missing", "A1", "B1"));
            XmlDocument oSheet = SavedSheet(oXlsx);
            XmlNamespaceManager oNs = Templates.Ns(oSheet);

            Assert.Equal("2", oSheet.SelectSingleNode("//x:mergeCells/@count", oNs).Value);
            // mergeCells goes right after sheetData and before the existing pageMargins, not at
            // the end of the worksheet.
            Assert.Equal(new[] { "sheetData", "mergeCells", "pageMargins" }, oSheet.DocumentElement.ChildNodes.Cast<XmlNode>().Select(oNode => oNode.LocalName));
            // Ranges keep the order of the calls, and the count attribute matches the two calls.
            Assert.Equal(new[] { "A1:B1", "A2:A4" }, oSheet.SelectNodes("//x:mergeCells/x:mergeCell/@ref", oNs).Cast<XmlNode>().Select(oNode => oNode.Value));
        }

        // X4
        [Fact]
        public void SheetsAreAddedDeletedAndFound()
        {
            XLSX oXlsx = Templates.OpenXlsx();
            Assert.True(oXlsx.IsStyle("Date"));
            Assert.False(oXlsx.IsStyle("Missing"));
            Assert.True(oXlsx.IsSheet("Data"));
            // "Styles" is not reported as a sheet of this template.
            Assert.False(oXlsx.IsSheet("Styles"));
            // XmlDocument.Clone is a deep copy, so the new sheet gets its own content, independent
            // of "Data".
            oXlsx.AddSheet("Copy", (XmlDocument)oXlsx.GetSheet("Data").Clone());
            oXlsx.WriteCell("Copy", "B", 2, "copied", "Text");
            // "Data" is deleted only after "Copy" has been written, so the saved workbook holds
            // just the new sheet.
            oXlsx.DeleteSheet("Data");
            Assert.False(oXlsx.IsSheet("Data"));
            byte[] abSaved = oXlsx.GetOpenXMLFile();
            XmlDocument oWorkbook = Templates.Part(abSaved, "xl/workbook.xml");
            XmlNamespaceManager oNs = Templates.Ns(oWorkbook);

            Assert.Equal(new[] { "Copy" }, oWorkbook.SelectNodes("//x:sheet/@name", oNs).Cast<XmlNode>().Select(oNode => oNode.Value));
            // The new sheet's file name is not assumed. The test follows its r:id through
            // workbook.xml.rels, and the target is relative to "xl/".
            string strId = oWorkbook.SelectSingleNode("//x:sheet/@r:id", oNs).Value;
            XmlDocument oRels = Templates.Part(abSaved, "xl/_rels/workbook.xml.rels");
            string strTarget = oRels.SelectSingleNode("//rr:Relationship[@Id='" + strId + "']/@Target", oNs).Value;
            Assert.NotNull(Templates.Part(abSaved, "xl/" + strTarget).SelectSingleNode("//x:c[@r='B2']", oNs));
        }
    }
}
