/*
 * Holds one run of paragraph text with bold, italic and underline flags; the constructor starts it
 * with empty content and every flag off.
 */
using System;

namespace cz.belletix.LibOpenXML.DocxElement
{
    [Serializable]
    internal class TextForParagraph
    {
        internal TextForParagraph()
        {
            this.Bold = false;
            this.Content = string.Empty;
            this.Italic = false;
            this.Underline = false;
        }

        internal bool Bold { get; set; }
        internal string Content { get; set; }
        internal bool Italic { get; set; }
        internal bool Underline { get; set; }
    }
}
