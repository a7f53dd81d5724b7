/*
 * Builds DOCX and XLSX objects from template files in a "templates" folder beside the test
 * binaries, each in its own new temporary directory. It also unzips saved package bytes to read
 * single parts back: Part parses what Bytes extracts, and both return null for a missing part. Ns
 * supplies the prefixes that the tests' XPath queries use.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using cz.belletix.OpenXML.LibXLSX;

namespace LibOpenXML.Tests
{
    /// <summary>
    /// Opens the test templates and reads parts of saved packages back.
    /// </summary>
    internal static class Templates
    {
        public static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "templates");

        /// <summary>
        /// Each call creates a new, uniquely named directory with the "LibOpenXML" prefix, so tests
        /// never share a working directory.
        /// </summary>
        public static string NewTempDir()
        {
            return Directory.CreateTempSubdirectory("LibOpenXML").FullName;
        }

        public static DOCX OpenDocx(string strName = "Test.docx")
        {
            return new DOCX(NewTempDir(), Folder, strName);
        }

        public static XLSX OpenXlsx()
        {
            return new XLSX(NewTempDir(), Folder, "Example.xlsx");
        }

        /// <summary>
        /// The part name is the exact entry path inside the zip, e.g. "xl/workbook.xml". A null
        /// result lets tests assert that a part is absent from the saved package.
        /// </summary>
        public static byte[] Bytes(byte[] abPackage, string strPartName)
        {
            using (ZipArchive oZip = new ZipArchive(new MemoryStream(abPackage)))
            using (MemoryStream oStream = new MemoryStream())
            {
                ZipArchiveEntry oEntry = oZip.GetEntry(strPartName);
                if (oEntry == null)
                {
                    return null;
                }
                oEntry.Open().CopyTo(oStream);
                return oStream.ToArray();
            }
        }

        public static XmlDocument Part(byte[] abPackage, string strPartName)
        {
            byte[] abPart = Bytes(abPackage, strPartName);
            if (abPart == null)
            {
                return null;
            }
            XmlDocument oDocument = new XmlDocument();
            oDocument.Load(new MemoryStream(abPart));
            return oDocument;
        }

        /// <summary>
        /// XPath 1.0 does not match unprefixed names against a document's default namespace, so
        /// every queried element needs a prefix from here, such as "x" for spreadsheet elements.
        /// </summary>
        public static XmlNamespaceManager Ns(XmlDocument oDocument)
        {
            XmlNamespaceManager oNs = new XmlNamespaceManager(oDocument.NameTable);
            oNs.AddNamespace("w", DOCX.NS_W);
            oNs.AddNamespace("r", DOCX.NS_R);
            oNs.AddNamespace("rr", DOCX.NS_RR);
            oNs.AddNamespace("ct", DOCX.NS_CT);
            oNs.AddNamespace("a", DOCX.NS_A);
            oNs.AddNamespace("v", DOCX.NS_V);
            oNs.AddNamespace("o", DOCX.NS_O);
            oNs.AddNamespace("wp", DOCX.NS_WP);
            oNs.AddNamespace("x", XLSX.NS_MAIN);
            return oNs;
        }

        /// <summary>
        /// Saves the document and parses its main body part.
        /// </summary>
        public static XmlDocument SavedDocument(DOCX oDocx)
        {
            return Part(oDocx.GetOpenXMLFile(), "word/document.xml");
        }
    }
}
