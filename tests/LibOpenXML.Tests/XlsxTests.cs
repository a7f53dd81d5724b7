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
            Assert.Single(oWorkbook.SelectNodes("//x:sheet", oNs));
            Assert.Equal("Data", oWorkbook.SelectSingleNode("//x:sheet/@name", oNs).Value);
            Assert.Null(Templates.Part(abSaved, "xl/worksheets/sheet2.xml"));
            XmlDocument oRels = Templates.Part(abSaved, "xl/_rels/workbook.xml.rels");
            Assert.Null(oRels.SelectSingleNode("//rr:Relationship[@Target='worksheets/sheet2.xml']", oNs));

            XmlDocument oSheet = Templates.Part(abSaved, "xl/worksheets/sheet1.xml");
            XmlNode oCell = oSheet.SelectSingleNode("//x:row[@r='1']/x:c[@r='A1']", oNs);
            Assert.Equal("3", oCell.Attributes["s"].Value);
            XmlDocument oShared = Templates.Part(abSaved, "xl/sharedStrings.xml");
            int intIndex = int.Parse(oCell.InnerText);
            Assert.Equal("hello", oShared.SelectNodes("//x:si", oNs)[intIndex].InnerText);
        }

        // X5
        [Fact]
        public void ColumnNamesAndNumbersAreInverses()
        {
            string[] arrNames = { "A", "Z", "AA", "AZ", "BA", "ZA", "ZZ", "AAA", "AZZ", "ZZZ" };
            int[] arrNumbers = { 1, 26, 27, 52, 53, 677, 702, 703, 1378, 18278 };

            Assert.Equal(arrNumbers, arrNames.Select(XLSX.ColumnToInt));
            Assert.Equal(arrNames, arrNumbers.Select(XLSX.IntToColumn));
            Assert.All(Enumerable.Range(1, 18278), intI => Assert.Equal(intI, XLSX.ColumnToInt(XLSX.IntToColumn(intI))));
            Assert.True(XLSX.CompareColumns("AA", "Z") > 0);
        }
    }
}
