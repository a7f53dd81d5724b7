using cz.belletix.OpenXML.LibXLSX;

namespace cz.belletix.LibOpenXML.DocxElement
{
    /// <summary>
    /// Namespace URIs used by the element model, the same as in DOCX.
    /// </summary>
    public static class Document
    {
        /// <summary>
        /// Aliases of the DOCX constants, so element code and DOCX share one set of URIs.
        /// </summary>
        public const string MarkupCompatibilityXmlNsUri = DOCX.NS_MC;
        public const string OfficeWordXmlNsUri = DOCX.NS_W10;
        public const string OfficeXmlNsUri = DOCX.NS_O;
        public const string VectorMarkupLanguageUri = DOCX.NS_V;
        public const string WordMainXmlNsUri = DOCX.NS_W;
    }
}
