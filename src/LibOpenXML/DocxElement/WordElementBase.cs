/*
 * Shared base for the Word element writers: the WordprocessingML main namespace, virtual
 * conversions from this library's numbers and alignment enums into Word attribute strings, and a
 * helper that fills a border element. Subclasses call these while building nodes and may override
 * any of them.
 */
using System.Xml;

namespace cz.belletix.LibOpenXML.DocxElement
{
    public abstract class WordElementBase
    {
        /// <summary>
        /// Every element the subclasses create uses this namespace.
        /// </summary>
        protected const string Word2006XMLNs = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// Percent widths in WordprocessingML count fiftieths of a percent: 100 becomes "5000".
        /// </summary>
        protected virtual string GetPercentValue(int intPercent)
        {
            //  převedení na procenta pro Wordova xmlka :-(
            return (intPercent * 50).ToString();
        }

        /// <summary>
        /// Font size attributes count half-points, so the value is doubled: 12 becomes "24".
        /// </summary>
        protected virtual string GetWordFontWidth(int FontPixelWidth)
        {
            //  slovo je jemnější... takže řádné zvětšení
            return (FontPixelWidth * 2).ToString();
        }

        /// <summary>
        /// Block maps to "both" (justified); None or any other value gives an empty string, which
        /// is why Paragraph skips the jc element for None.
        /// </summary>
        protected virtual string GetWordHorizontalAlignment(HorizontalAlignmentType AlignType)
        {
            string strHA = string.Empty;
            switch (AlignType)
            {
                case HorizontalAlignmentType.Block:
                    strHA = "both";
                    break;

                case HorizontalAlignmentType.Center:
                    strHA = "center";
                    break;

                case HorizontalAlignmentType.Left:
                    strHA = "left";
                    break;

                case HorizontalAlignmentType.Right:
                    strHA = "right";
                    break;

                default:
                    break;
            }
            return strHA;
        }

        /// <summary>
        /// Border sizes count eighths of a point, so the value is multiplied by 8: 1 becomes "8", 0
        /// stays "0".
        /// </summary>
        protected virtual string GetWordUnitValue(int Pixels)
        {
            return (Pixels * 8).ToString();
        }

        /// <summary>
        /// Middle maps to "center"; unmatched values give an empty string.
        /// </summary>
        protected virtual string GetWordVerticalAlignment(VerticalAlignmentType VAlignType)
        {
            string strVA = string.Empty;
            switch (VAlignType)
            {
                case VerticalAlignmentType.Bottom:
                    strVA = "bottom";
                    break;

                case VerticalAlignmentType.Middle:
                    strVA = "center";
                    break;

                case VerticalAlignmentType.Top:
                    strVA = "top";
                    break;

                default:
                    break;
            }
            return strVA;
        }

        /// <summary>
        /// Adds color, sz, space and val in the Word namespace, then sets them by name; size and
        /// space both go through GetWordUnitValue, while Color and Value are written as given.
        /// </summary>
        protected virtual void SetAttributesForBorderNode(ref XmlNode oBorderNode, XmlDocument oXMLDocument, string Color, string Value, int PixelsSize, int PixelsSpace)
        {
            oBorderNode.Attributes.Append(oXMLDocument.CreateAttribute("color", Word2006XMLNs));
            oBorderNode.Attributes.Append(oXMLDocument.CreateAttribute("sz", Word2006XMLNs));
            oBorderNode.Attributes.Append(oXMLDocument.CreateAttribute("space", Word2006XMLNs));
            oBorderNode.Attributes.Append(oXMLDocument.CreateAttribute("val", Word2006XMLNs));

            oBorderNode.Attributes["color"].Value = Color;
            oBorderNode.Attributes["sz"].Value = GetWordUnitValue(PixelsSize);
            oBorderNode.Attributes["space"].Value = GetWordUnitValue(PixelsSpace);
            oBorderNode.Attributes["val"].Value = Value;
        }
    }
}
