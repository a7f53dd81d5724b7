using System.Xml;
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
    }
}
