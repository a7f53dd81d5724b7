/*
 * Fills a WordprocessingML template whose parts sit as files under a temporary folder, locating
 * paragraphs, tables and rows by markers written as #Name# inside w:t text. The constructors load
 * the main document plus every header and footer listed in the content-types part into XmlDocument
 * fields, and edits clone, build or delete nodes in those trees. Bookmark ranges copied from
 * another instance get their image, hyperlink and footnote references remapped, with relationship
 * and footnote parts written to disk immediately. WriteData later writes headers, footers and the
 * main document back under part names looked up again by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using cz.belletix.LibOpenXML.DocxElement;

namespace cz.belletix.OpenXML.LibXLSX
{
    /// <summary>
    /// Subclass of OpenXML for .docx packages; placemark, template and bookmark lookups search only
    /// XdDocument, while Substitute and TextToFooter also reach headers and footers.
    /// </summary>
    public class DOCX : OpenXML
    {
        /// <summary>
        /// Thickness choices for one side of a table cell border; SetCellBorder turns HalfPoint,
        /// OnePoint and OneAndHalfPoint into w:sz values 4, 8 and 12.
        /// </summary>
        public enum BorderStyle
        {
            /// <summary>
            /// Default value of every field of a new CellBorder, since it is the enum's zero
            /// member.
            /// </summary>
            Undefined,
            HalfPoint,
            OnePoint,
            OneAndHalfPoint,
        }

        //nasty struct for documenting the columns
        public struct Text
        {
            public string StyleName;
            public string TextContent;
        }

        /// <summary>
        /// The Texts of one row become consecutive runs; AddText starts every row after the first
        /// with a w:br, so rows are lines inside one paragraph.
        /// </summary>
        public struct Row
        {
            public Text[] Texts;
        }

        /// <summary>
        /// Input of AddText(PlaceMark, params Paragraph[]): each Paragraph becomes one cloned
        /// marker paragraph, restyled only when StyleName is non-empty.
        /// </summary>
        public struct Paragraph
        {
            public string StyleName;
            public Row[] Rows;
        }

        /// <summary>
        /// Pro vkladani textu do dokumentu.
        /// </summary>
        public struct Text2
        {
            /// <summary>
            /// Character style for the run; AddText2 appends Char unless the name already ends with
            /// Char or starts with siros.
            /// </summary>
            public string StyleName;
            public bool bold;
            public bool italic;
            public bool underline;
            public bool preserveSpace;

            /// <summary>
            /// Adds a plain w:br after the text, inside the same run.
            /// </summary>
            public bool breakAfter;

            /// <summary>
            /// Adds a w:br of type column in front of the text.
            /// </summary>
            public bool columnBreakBefore;
            public bool columnBreakAfter;

            /// <summary>
            /// Sets w:pageBreakBefore on the whole paragraph rather than adding a run break; only
            /// the first Text2 asking for it in a paragraph adds the element.
            /// </summary>
            public bool pageBreakBefore;
            /// <summary>
            /// Adds a w:br of type page after the text.
            /// </summary>
            public bool pageBreakAfter;

            public bool tabAfter;

            /// <summary>
            /// Name of a bookmark whose range nodes are copied into the run; the bookmark must
            /// exist or GetBookmarkNodes throws.
            /// </summary>
            public string bookmarkBefore;
            public string bookmarkAfter;

            public string TextContent;
        }

        /// <summary>
        /// One group of Text2 runs; tabAfter appends an extra run holding only a w:tab after the
        /// group.
        /// </summary>
        public struct Row2
        {
            public Text2[] Texts;
            public bool tabAfter;
        }

        /// <summary>
        /// Input of both AddText2 overloads, handled paragraph by paragraph like Paragraph.
        /// </summary>
        public struct Paragraph2
        {
            public string StyleName;
            public Row2[] Rows;
        }

        /// <summary>
        /// Namespace URIs of the package's XML vocabularies.
        /// </summary>
        public const string NS_A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        public const string NS_CT = "http://schemas.openxmlformats.org/package/2006/content-types";
        public const string NS_MC = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        public const string NS_O = "urn:schemas-microsoft-com:office:office";
        public const string NS_R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        /// <summary>
        /// Namespace of Relationship elements, used when AddWordRel creates a new relationship.
        /// </summary>
        public const string NS_RR = "http://schemas.openxmlformats.org/package/2006/relationships";
        public const string NS_V = "urn:schemas-microsoft-com:vml";
        /// <summary>
        /// Every element and attribute this class creates in the document, header and footer trees
        /// is qualified with this namespace.
        /// </summary>
        public const string NS_W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        public const string NS_W10 = "urn:schemas-microsoft-com:office:word";
        public const string NS_WP = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
        public const string NS_WP14 = "http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing";
        public const string NS_WPS = "http://schemas.microsoft.com/office/word/2010/wordprocessingShape";

        /// <summary>
        /// XML content of word/document.xml file
        /// </summary>
        private XmlDocument XdDocument;

        /// <summary>
        /// Content of footer XML files
        /// </summary>
        private XmlDocument[] XdFooters;

        /// <summary>
        /// Content of header XML files
        /// </summary>
        private XmlDocument[] XdHeaders;

        /// <summary>
        /// _docProps/document.xml.rels XMLDocument
        /// Created when first time used
        /// </summary>
        private XmlDocument mRootWordRels;

        /// <summary>
        /// Loads the main document's relationship part on first access and returns the same
        /// instance afterwards, so every caller edits one shared tree; its changes reach disk only
        /// where a helper calls XmlDocWriteToFile on it.
        /// </summary>
        public XmlDocument RootWordRels
        {
            get
            {
                if (mRootWordRels == null)
                {
                    mRootWordRels = XmlFile(@"word/_rels/document.xml.rels");
                }

                return mRootWordRels;
            }
        }

        /// <summary>
        /// _docProps/footnotes.xml.rels XMLDocument
        /// Created when first time used
        /// </summary>
        private XmlDocument mRootFooterWordRels;

        /// <summary>
        /// Same lazy pattern for the footnotes part's relationships, which hold the targets of
        /// hyperlinks inside footnotes.
        /// </summary>
        public XmlDocument RootFooterWordRels
        {
            get
            {
                if (mRootFooterWordRels == null)
                {
                    mRootFooterWordRels = XmlFile(@"word/_rels/footnotes.xml.rels");
                }

                return mRootFooterWordRels;
            }
        }

        /// <summary>
        /// _docProps/footnotes.xml XMLDocument
        /// Created when first time used
        /// </summary>
        private XmlDocument mRootWordFootnotes;

        /// <summary>
        /// Lazily loaded footnotes part; GetFootnote searches it and CopyFootnote appends to it.
        /// </summary>
        public XmlDocument RootWordFootnotes
        {
            get
            {
                if (mRootWordFootnotes == null)
                {
                    mRootWordFootnotes = XmlFile(@"word/footnotes.xml");
                }

                return mRootWordFootnotes;
            }
        }

        /// <summary>
        /// Specify folder with template files, name of tempalte file name and a temporary work folder.
        /// AddText or AddTable can be used imediatelly after class initialization.
        ///
        /// </summary>
        /// <param name="TemporaryDir">An existing empty folder used for collecting copies of files.</param>
        /// <param name="TemplateDir">A folder with template files.</param>
        /// <param name="TemplateName">Name of template file e.g. Smlouva.docx</param>
        public DOCX(string TemporaryDir, string TemplateDir, string TemplateName) : base(
            TemporaryDir, TemplateDir, TemplateName)
        {
            // The main part's name comes from the content-types override instead of a fixed path,
            // and the header and footer trees are loaded straight after it.
            XdDocument = XmlFile(GetDocumentFN());
            LoadHeadersAndFooters();
        }

        /// <summary>
        /// Specify folder with template files, name of tempalte file name and a temporary work folder.
        /// AddText or AddTable can be used imediatelly after class initialization.
        /// </summary>
        /// <param name="TemporaryDir">An existing empty folder used for collecting copies of files.</param>
        public DOCX(string TemporaryDir, byte[] FileContent) : base(
            TemporaryDir, FileContent)
        {
            XdDocument = XmlFile(GetDocumentFN());
            LoadHeadersAndFooters();
        }

        /// <summary>
        /// Supplies the namespace manager used by the inherited XmlDoc* helpers; the prefixes in
        /// this class's XPath strings (w, ct, rr, v, a, o, wp) have to resolve through it.
        /// </summary>
        protected override XmlNamespaceManager GetOpenXmlNs(XmlNameTable nt)
        {
            return this.GetOpenXmlNsManager(nt);
        }

        /// <summary>
        /// Asks for footer and then header part names by increasing index until an empty name comes
        /// back, so each array follows the order of overrides in the content-types part. WriteData
        /// depends on that same order when it writes each tree back.
        /// </summary>
        private void LoadHeadersAndFooters()
        {
            int i = 0;
            string sFN;
            List<XmlDocument> oFootersXDocument = new List<XmlDocument>();
            while (!string.IsNullOrEmpty(sFN = GetFooterFN(i)))
            {
                oFootersXDocument.Add(XmlFile(sFN));
                i++;
            }

            // With no footer overrides the array is empty, and XdNonEmpty, TextToFooter and
            // WriteData simply iterate over nothing.
            XdFooters = oFootersXDocument.ToArray();

            i = 0;
            List<XmlDocument> oHeadersXDocument = new List<XmlDocument>();
            while (!string.IsNullOrEmpty(sFN = GetHeaderFN(i)))
            {
                oHeadersXDocument.Add(XmlFile(sFN));
                i++;
            }

            XdHeaders = oHeadersXDocument.ToArray();
        }

        /// <summary>
        /// Returns the PartName of the override whose content type marks the main document, for
        /// example /word/document.xml; the same name is used for loading and for writing back.
        /// </summary>
        private string GetDocumentFN()
        {
            return XmlDocSelectString(RootContentTypes,
                "/ct:Types/ct:Override[@ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"]/@PartName");
        }

        /// <summary>
        /// Re-runs the content-types query on every call and returns the index-th footer PartName.
        /// </summary>
        private string GetFooterFN(int index)
        {
            XmlNodeList nl = XmlDocSelectNodes(RootContentTypes,
                "/ct:Types/ct:Override[@ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml\"]/@PartName");
            // Past the last footer an empty string is returned: with two footers, indexes 0 and 1
            // give names and 2 gives an empty string, which ends the loading loop.
            if (nl.Count < index + 1)
            {
                return "";
            }

            XmlNode n = nl[index];
            if (n != null)
            {
                return n.Value;
            }

            return "";
        }

        /// <summary>
        /// Same as GetFooterFN for headers, without the count check.
        /// </summary>
        private string GetHeaderFN(int index)
        {
            XmlNodeList nl = XmlDocSelectNodes(RootContentTypes,
                "/ct:Types/ct:Override[@ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml\"]/@PartName");
            // The XmlNodeList indexer yields null for an index past the end, which leads to the
            // empty-string result.
            XmlNode n = nl[index];
            if (n != null)
            {
                return n.Value;
            }

            return "";
        }

        /// <summary>
        /// Lists the main document first, then headers and footers, dropping null entries, so
        /// Substitute visits each loaded part once.
        /// </summary>
        private XmlDocument[] XdNonEmpty
        {
            get
            {
                var docs = new List<XmlDocument>();
                docs.Add(XdDocument);
                foreach (var header in XdHeaders)
                {
                    if (header != null)
                    {
                        docs.Add(header);
                    }
                }

                foreach (var footer in XdFooters)
                {
                    if (footer != null)
                    {
                        docs.Add(footer);
                    }
                }

                return docs.ToArray();
            }
        }

        /// <summary>
        /// Zamene v hlavicce a zapati.
        /// </summary>
        public void Substitute(Dictionary<string, string> subtitutions)
        {
            XmlNodeList xnTs;
            foreach (XmlDocument xdPart in XdNonEmpty)
            {
                // Only w:t nodes whose own text contains a # are examined, so a key is replaced
                // only when #key# sits whole inside one w:t; a marker split across several runs
                // stays untouched.
                xnTs = XmlDocSelectNodes(xdPart, "//w:t[contains(text(),'#')]");
                foreach (XmlNode xnT in xnTs)
                {
                    foreach (var k in subtitutions.Keys)
                    {
                        // Every key is tried on each node in the dictionary's enumeration order
                        // and Replace changes all occurrences: {City: Paris} turns 'From #City# to
                        // #City#' into 'From Paris to Paris'. A replacement value that itself
                        // contains #otherKey# can be replaced again by a later key.
                        xnT.InnerText = xnT.InnerText.Replace("#" + k + "#", subtitutions[k]);
                    }
                }
            }
        }

        /// <summary>
        /// Looks the ID up in this document's main relationship part.
        /// </summary>
        public XmlNode GetRelationship(string IdRel)
        {
            return GetRelationship(IdRel, RootWordRels);
        }

        public string GetRelationshipTarget(string IdRel)
        {
            return GetRelationshipTarget(IdRel, RootWordRels);
        }

        /// <summary>
        /// Linear scan over w:footnote elements comparing w:id as strings; null when none matches,
        /// which CopyFootnote relies on to find a free ID.
        /// </summary>
        public XmlNode GetFootnote(string Id)
        {
            XmlNodeList xnl = XmlDocSelectNodes(RootWordFootnotes, @"/w:footnotes/w:footnote");
            foreach (XmlNode xn in xnl)
            {
                if (xn.Attributes["w:id"].Value == Id)
                {
                    return xn;
                }
            }

            return null;
        }

        /// <summary>
        /// Scans the Relationship elements of the given relationships part for an exact Id match
        /// and returns the first one, or null.
        /// </summary>
        public XmlNode GetRelationship(string IdRel, XmlDocument fileName)
        {
            XmlNodeList nl = XmlDocSelectNodes(fileName, @"/rr:Relationships/rr:Relationship");
            foreach (XmlNode n in nl)
            {
                if (n.Attributes["Id"].Value == IdRel)
                {
                    return n;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the Target attribute of the matching relationship, or an empty string when the
        /// ID is absent.
        /// </summary>
        public string GetRelationshipTarget(string IdRel, XmlDocument fileName)
        {
            XmlNode xn = GetRelationship(IdRel, fileName);
            if (xn != null)
            {
                return xn.Attributes["Target"].Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Each footer is searched separately, and only the first w:t containing #PlaceMark# in
        /// each footer is changed; further occurrences in the same footer stay.
        /// </summary>
        public void TextToFooter(string PlaceMark, string NewText)
        {
            XmlNode xn;
            for (int i = 0; i < XdFooters.Length; i++)
            {
                xn = XmlDocSelectSingleNodeNoCache(XdFooters[i], "//w:t[contains(text(),'#" + PlaceMark + "#' )]");
                if (xn != null)
                {
                    xn.InnerText = xn.InnerText.Replace("#" + PlaceMark + "#", NewText);
                }
            }
        }

        /// <summary>
        /// Delete a paragraph with the given placemark.
        /// </summary>
        /// <param name="PlaceMark">Name of the placemark without octothorpes!</param>
        public void DeletePlaceMark(string PlaceMark)
        {
            // Removes the whole enclosing paragraph, including any text around the marker; throws
            // like FindPlaceMark when the marker is absent.
            XmlNode paragraph = FindPlaceMark(PlaceMark);
            XmlDocDeleteSingleNode(XdDocument, paragraph);
        }

        /// <summary>
        /// Finds the first w:t in the main document containing #PlaceMark#, then climbs to its w:p
        /// ancestor. The name is put inside a single-quoted XPath literal, so it must not contain
        /// an apostrophe. Throws when nothing matches.
        /// </summary>
        private XmlNode FindPlaceMark(string PlaceMark)
        {
            XmlNode text = XmlDocSelectSingleNodeNoCache(XdDocument, "//w:t[contains(text(),'#" + PlaceMark + "#' )]");
            if (text == null)
            {
                throw new Exception("Place mark not found!");
            }

            XmlNode p = text.ParentNode;
            while (p.Name != "w:p")
            {
                p = p.ParentNode;
            }

            return p;
        }

        /// <summary>
        /// Same search as FindPlaceMark, returning false instead of throwing when no w:t holds the
        /// marker.
        /// </summary>
        public bool PlaceMarkExists(string PlaceMark)
        {
            XmlNode text =
                XmlDocSelectSingleNodeNoCache(XdDocument, "//w:t[contains(text(),'#" + PlaceMark + "#' )]");

            if (text == null)
            {
                return false;
            }

            XmlNode p = text.ParentNode;
            while (p.Name != "w:p")
            {
                p = p.ParentNode;
            }

            return p != null;
        }

        /// <summary>
        /// Replaces a placemark with a paragraph with the given style and some text. Works for templates only!
        /// </summary>
        /// <param name="PlaceMark"></param>
        /// <param name="StyleName"></param>
        public void SetParagraphStyle(string PlaceMark, string StyleName)
        {
            // Applies the style to the paragraph that holds the marker, through the inherited
            // SetParagraphStyle overload working on XdDocument.
            XmlNode xnPm = FindPlaceMark(PlaceMark);
            this.SetParagraphStyle(XdDocument, xnPm, StyleName);
        }

        /// <summary>
        /// Appends w:pageBreakBefore to the properties element returned by GetParagraphPPr;
        /// repeated calls append repeated elements, so AddText2 calls it at most once per
        /// paragraph.
        /// </summary>
        private void SetParagraphPageBefore(XmlNode xnPm)
        {
            XmlNode xnPPr = this.GetParagraphPPr(XdDocument, xnPm);
            XmlElement xePageBreakBefore = XdDocument.CreateElement("w:pageBreakBefore", NS_W);
            xnPPr.AppendChild(xePageBreakBefore);
        }

        /// <summary>
        /// NEPOUZIVAT. Zkopiruje radek s placemarkem. Obsah jeho w:t elementu (noveho radku) nahradi textem z texts.
        /// Pokud je text z mnoha radku, zkopiruje je take. Ostatni radky v jednom w:p vlozi za
        /// v ostatnim pripade vlozi texty za sebe do jednoho radku.
        /// Vsechny radky jsou ve stylu s nazvem StyleName.
        ///
        /// Dela to tak aby se radky nevkladaly za ale pred placemark.
        /// </summary>
        /// <param name="PlaceMark"></param>
        /// <param name="Text"></param>
        public void AddText(string PlaceMark, params string[] Text)
        {
            XmlNode xnPm, xnPmClone, xnT;
            foreach (string str in Text)
            {
                // The marker is looked up again for each string; because each clone is inserted
                // before the original marker paragraph, the strings come out as separate
                // paragraphs in argument order, all ahead of the marker.
                xnPm = FindPlaceMark(PlaceMark);
                xnPmClone = xnPm.Clone();
                // Only the first w:t under a run of the clone receives the string; further w:t
                // elements in the clone keep their template text.
                xnT = this.XmlDocSelectSingleNode(xnPmClone, "w:r//w:t");
                xnT.InnerText = str;
                xnPm.ParentNode.InsertBefore(xnPmClone, xnPm);
            }
        }

        /// <summary>
        /// For each Paragraph, clones the marker paragraph so its paragraph properties carry over,
        /// places the clone before the marker, strips the clone's direct w:r children and builds
        /// new runs from the rows.
        /// </summary>
        public void AddText(string PlaceMark, params Paragraph[] Paragraphs)
        {
            foreach (Paragraph p in Paragraphs)
            {
                XmlNode xnPm = FindPlaceMark(PlaceMark);
                XmlNode xnPmClone = xnPm.Clone();
                xnPm.ParentNode.InsertBefore(xnPmClone, xnPm);
                if (!string.IsNullOrEmpty(p.StyleName))
                {
                    this.SetParagraphStyle(XdDocument, xnPmClone, p.StyleName);
                }

                //remove exiting text
                XmlNodeList rs = XmlDocSelectNodes(xnPmClone, "w:r");
                // Removing the runs also drops the copied marker text when it sits in a direct w:r
                // child, so the next FindPlaceMark still finds the original paragraph instead of
                // this clone.
                foreach (XmlNode xnR in rs)
                {
                    xnPmClone.RemoveChild(xnR);
                }

                // Rows are separated by a line break at the start of the first run of each later
                // row: Rows [[a, b], [c]] give runs a, b and then w:br plus c, shown as ab on one
                // line and c on the next.
                bool firstRow = true;
                foreach (Row r in p.Rows)
                {
                    bool firstText = true;
                    foreach (Text t in r.Texts)
                    {
                        XmlElement xeR = XdDocument.CreateElement("w:r", NS_W);
                        // The run style is written exactly as given, unlike AddText2, which may
                        // append Char.
                        if (!string.IsNullOrEmpty(t.StyleName))
                        {
                            XmlElement xeRPr = XdDocument.CreateElement("w:rPr", NS_W);
                            XmlElement xeRstyle = XdDocument.CreateElement("w:rStyle", NS_W);
                            XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", NS_W);
                            xaVal.Value = t.StyleName;
                            xeRstyle.Attributes.Append(xaVal);
                            xeRPr.AppendChild(xeRstyle);
                            xeR.AppendChild(xeRPr);
                        }

                        if (!firstRow)
                        {
                            if (firstText)
                            {
                                XmlElement xeBr = XdDocument.CreateElement("w:br", NS_W);
                                xeR.AppendChild(xeBr);
                            }
                        }

                        XmlElement xeT = XdDocument.CreateElement("w:t", NS_W);
                        xeT.InnerText = t.TextContent;
                        xeR.AppendChild(xeT);
                        xnPmClone.AppendChild(xeR);
                        firstText = false;
                    }

                    firstRow = false;
                }
            }
        }

        /// <summary>
        /// Builds one paragraph from a clone of the marker paragraph holding a single run with the
        /// text, inserted before the marker.
        /// </summary>
        public void AddText(string PlaceMark, string text, bool italic, bool bold, bool underlying, bool preserveSpace)
        {
            XmlNode xnPm = FindPlaceMark(PlaceMark);
            XmlNode xnPmClone = xnPm.Clone();
            xnPm.ParentNode.InsertBefore(xnPmClone, xnPm);

            //remove exiting text
            XmlNodeList rs = XmlDocSelectNodes(xnPmClone, "w:r");
            foreach (XmlNode xnR in rs)
            {
                xnPmClone.RemoveChild(xnR);
            }

            //prepare tags
            XmlElement xeR = XdDocument.CreateElement("w:r", NS_W);
            // A w:rPr is created only when some flag is set; its children go in the order b, i, u,
            // which is the order the WordprocessingML schema lays down for these properties.
            if (bold || italic || underlying)
            {
                XmlElement xeRPr = XdDocument.CreateElement("w:rPr", NS_W);
                if (bold)
                {
                    XmlElement bold_elem = XdDocument.CreateElement("w:b", NS_W);
                    xeRPr.AppendChild(bold_elem);
                }

                if (italic)
                {
                    XmlElement italic_elem = XdDocument.CreateElement("w:i", NS_W);
                    xeRPr.AppendChild(italic_elem);
                }

                if (underlying)
                {
                    XmlElement underline_elem = XdDocument.CreateElement("w:u", NS_W);
                    XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", NS_W);
                    xaVal.Value = "single";
                    underline_elem.Attributes.Append(xaVal);
                    xeRPr.AppendChild(underline_elem);
                }

                xeR.AppendChild(xeRPr);
            }

            //prepare text
            XmlElement xeT = XdDocument.CreateElement("w:t", NS_W);
            // xml:space=preserve keeps leading and trailing spaces of the text, which consumers
            // may otherwise drop.
            if (preserveSpace)
            {
                XmlAttribute xa = XdDocument.CreateAttribute("xml:space");
                xa.Value = "preserve";
                xeT.Attributes.Append(xa);
            }

            xeT.InnerText = text;
            xeR.AppendChild(xeT);

            xnPmClone.AppendChild(xeR);
        }

        /// <summary>
        /// Variant of the Paragraph2 builder whose bookmarkBefore and bookmarkAfter names are
        /// resolved in docBookmark; a null docBookmark means this document.
        /// </summary>
        public void AddText2(DOCX docBookmark, string PlaceMark, params Paragraph2[] Paragraphs)
        {
            docBookmark = docBookmark ?? this;
            foreach (Paragraph2 p in Paragraphs)
            {
                XmlNode xnPm = FindPlaceMark(PlaceMark);
                XmlNode xnPmClone = xnPm.Clone();
                xnPm.ParentNode.InsertBefore(xnPmClone, xnPm);
                if (!string.IsNullOrEmpty(p.StyleName))
                {
                    this.SetParagraphStyle(XdDocument, xnPmClone, p.StyleName);
                }

                //remove exiting text
                XmlNodeList rs = XmlDocSelectNodes(xnPmClone, "w:r");
                foreach (XmlNode xnR in rs)
                {
                    xnPmClone.RemoveChild(xnR);
                }

                // Tracks whether w:pageBreakBefore is already on this clone, because several Text2
                // entries may ask for it.
                bool isPageBreakBeforeSet = false;

                foreach (var r in p.Rows)
                {
                    // Within one run the content order is: copied bookmark nodes, column break,
                    // rPr with style and bold, italic, underline, the w:t, bookmark nodes after,
                    // then line, column and page breaks as requested.
                    foreach (Text2 t in r.Texts)
                    {
                        //start R element
                        XmlElement xeR = XdDocument.CreateElement("w:r", NS_W);

                        //copy bookmark before empty run
                        if (!string.IsNullOrEmpty(t.bookmarkBefore))
                        {
                            // GetBookmarkNodes returns live nodes of docBookmark's document, so
                            // each one goes through CopyNode with XdDocument before being appended
                            // here.
                            var bookmarkNodes = docBookmark.GetBookmarkNodes(t.bookmarkBefore);
                            foreach (var n in bookmarkNodes)
                            {
                                xeR.AppendChild(CopyNode(XdDocument, n as XmlNode));
                            }
                        }

                        //column break
                        if (t.columnBreakBefore)
                        {
                            XmlElement br = XdDocument.CreateElement("w:br", NS_W);
                            XmlAttribute brTypeColumn = XdDocument.CreateAttribute("type", NS_W);
                            brTypeColumn.Value = "column";
                            br.Attributes.Append(brTypeColumn);
                            xeR.AppendChild(br);
                        }

                        if (t.pageBreakBefore && !isPageBreakBeforeSet)
                        {
                            SetParagraphPageBefore(xnPmClone);
                            isPageBreakBeforeSet = true;
                        }

                        //style
                        XmlElement xeRPr = null;
                        if (!string.IsNullOrEmpty(t.StyleName))
                        {
                            xeRPr = XdDocument.CreateElement("w:rPr", NS_W);
                            XmlElement xeRstyle = XdDocument.CreateElement("w:rStyle", NS_W);
                            XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", NS_W);
                            // Style names get a Char suffix unless they already end with Char or
                            // start with siros: Heading1 becomes Heading1Char, while BodyChar and
                            // sirosNote stay as they are.
                            xaVal.Value = t.StyleName.StartsWith("siros") || t.StyleName.EndsWith("Char")
                                ? t.StyleName
                                : t.StyleName + "Char";
                            xeRstyle.Attributes.Append(xaVal);
                            xeRPr.AppendChild(xeRstyle);
                            xeR.AppendChild(xeRPr);
                        }

                        if (t.bold || t.italic || t.underline)
                        {
                            // Bold, italic and underline share the rPr created for the style when
                            // there is one; otherwise a new rPr is made here.
                            if (xeRPr == null)
                            {
                                xeRPr = XdDocument.CreateElement("w:rPr", NS_W);
                            }

                            if (t.bold)
                            {
                                XmlElement ebold_elem = XdDocument.CreateElement("w:b", NS_W);
                                xeRPr.AppendChild(ebold_elem);
                            }

                            if (t.italic)
                            {
                                XmlElement eitalic_elem = XdDocument.CreateElement("w:i", NS_W);
                                xeRPr.AppendChild(eitalic_elem);
                            }

                            if (t.underline)
                            {
                                XmlElement eunderline_elem = XdDocument.CreateElement("w:u", NS_W);
                                XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", NS_W);
                                xaVal.Value = "single";
                                eunderline_elem.Attributes.Append(xaVal);
                                xeRPr.AppendChild(eunderline_elem);
                            }

                            // When rPr was already appended for the style, appending it again only
                            // moves it to the end of the run, and since nothing was added to the
                            // run meanwhile, a single rPr stays in the same place.
                            xeR.AppendChild(xeRPr);
                        }

                        //text
                        XmlElement xeT = XdDocument.CreateElement("w:t", NS_W);
                        if (t.preserveSpace)
                        {
                            XmlAttribute xa = XdDocument.CreateAttribute("xml:space");
                            xa.Value = "preserve";
                            xeT.Attributes.Append(xa);
                        }

                        xeT.InnerText = t.TextContent;
                        xeR.AppendChild(xeT);

                        //copy bookmark after empty run. 
                        if (!string.IsNullOrEmpty(t.bookmarkAfter))
                        {
                            var bookmarkNodes = docBookmark.GetBookmarkNodes(t.bookmarkAfter);
                            foreach (var n in bookmarkNodes)
                            {
                                xeR.AppendChild(CopyNode(XdDocument, n as XmlNode));
                            }
                        }

                        //break
                        if (t.breakAfter)
                        {
                            // A plain w:br in the same run gives a line break after this text.
                            XmlElement xeBr = XdDocument.CreateElement("w:br", NS_W);
                            xeR.AppendChild(xeBr);
                        }

                        //column break
                        if (t.columnBreakAfter)
                        {
                            XmlElement br = XdDocument.CreateElement("w:br", NS_W);
                            XmlAttribute brTypeColumn = XdDocument.CreateAttribute("type", NS_W);
                            brTypeColumn.Value = "column";
                            br.Attributes.Append(brTypeColumn);
                            xeR.AppendChild(br);
                        }

                        // page break
                        if (t.pageBreakAfter)
                        {
                            // A break of type page ends the page after the text, unlike
                            // pageBreakBefore, which is a paragraph property.
                            XmlElement pb = XdDocument.CreateElement("w:br", NS_W);
                            XmlAttribute brTypePage = XdDocument.CreateAttribute("type", NS_W);
                            brTypePage.Value = "page";
                            pb.Attributes.Append(brTypePage);
                            xeR.AppendChild(pb);
                        }

                        //add to pm paragraph
                        xnPmClone.AppendChild(xeR);
                    }

                    // The tab goes into its own run after all runs of the row, separating this
                    // row's text from the next row's within the same paragraph.
                    if (r.tabAfter)
                    {
                        XmlElement xeTabRun = XdDocument.CreateElement("w:r", NS_W);
                        XmlElement xeTab = XdDocument.CreateElement("w:tab", NS_W);
                        xeTabRun.AppendChild(xeTab);
                        xnPmClone.AppendChild(xeTabRun);
                    }
                }
            }
        }

        /// <summary>
        /// Same run construction as the overload taking a source document, with bookmarks always
        /// read from this document.
        /// </summary>
        public void AddText2(string PlaceMark, params Paragraph2[] Paragraphs)
        {
            foreach (Paragraph2 p in Paragraphs)
            {
                XmlNode xnPm = FindPlaceMark(PlaceMark);
                XmlNode xnPmClone = xnPm.Clone();
                xnPm.ParentNode.InsertBefore(xnPmClone, xnPm);
                if (!string.IsNullOrEmpty(p.StyleName))
                {
                    this.SetParagraphStyle(XdDocument, xnPmClone, p.StyleName);
                }

                //remove exiting text
                XmlNodeList rs = XmlDocSelectNodes(xnPmClone, "w:r");
                foreach (XmlNode xnR in rs)
                {
                    xnPmClone.RemoveChild(xnR);
                }

                bool isPageBreakBeforeSet = false;

                foreach (var r in p.Rows)
                {
                    foreach (Text2 t in r.Texts)
                    {
                        //start R element
                        XmlElement xeR = XdDocument.CreateElement("w:r", NS_W);

                        //copy bookmark before empty run
                        if (!string.IsNullOrEmpty(t.bookmarkBefore))
                        {
                            var bookmarkNodes = this.GetBookmarkNodes(t.bookmarkBefore);
                            foreach (var n in bookmarkNodes)
                            {
                                xeR.AppendChild(CopyNode(XdDocument, n as XmlNode));
                            }
                        }

                        //column break
                        if (t.columnBreakBefore)
                        {
                            XmlElement br = XdDocument.CreateElement("w:br", NS_W);
                            XmlAttribute brTypeColumn = XdDocument.CreateAttribute("type", NS_W);
                            brTypeColumn.Value = "column";
                            br.Attributes.Append(brTypeColumn);
                            xeR.AppendChild(br);
                        }

                        if (t.pageBreakBefore && !isPageBreakBeforeSet)
                        {
                            SetParagraphPageBefore(xnPmClone);
                            isPageBreakBeforeSet = true;
                        }

                        //style
                        XmlElement xeRPr = null;
                        if (!string.IsNullOrEmpty(t.StyleName))
                        {
                            xeRPr = XdDocument.CreateElement("w:rPr", NS_W);
                            XmlElement xeRstyle = XdDocument.CreateElement("w:rStyle", NS_W);
                            XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", NS_W);
                            xaVal.Value = t.StyleName.StartsWith("siros") || t.StyleName.EndsWith("Char")
                                ? t.StyleName
                                : t.StyleName + "Char";
                            xeRstyle.Attributes.Append(xaVal);
                            xeRPr.AppendChild(xeRstyle);
                            xeR.AppendChild(xeRPr);
                        }

                        if (t.bold || t.italic || t.underline)
                        {
                            if (xeRPr == null)
                            {
                                xeRPr = XdDocument.CreateElement("w:rPr", NS_W);
                            }

                            if (t.bold)
                            {
                                XmlElement ebold_elem = XdDocument.CreateElement("w:b", NS_W);
                                xeRPr.AppendChild(ebold_elem);
                            }

                            if (t.italic)
                            {
                                XmlElement eitalic_elem = XdDocument.CreateElement("w:i", NS_W);
                                xeRPr.AppendChild(eitalic_elem);
                            }

                            if (t.underline)
                            {
                                XmlElement eunderline_elem = XdDocument.CreateElement("w:u", NS_W);
                                XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", NS_W);
                                xaVal.Value = "single";
                                eunderline_elem.Attributes.Append(xaVal);
                                xeRPr.AppendChild(eunderline_elem);
                            }

                            xeR.AppendChild(xeRPr);
                        }

                        //text
                        XmlElement xeT = XdDocument.CreateElement("w:t", NS_W);
                        if (t.preserveSpace)
                        {
                            XmlAttribute xa = XdDocument.CreateAttribute("xml:space");
                            xa.Value = "preserve";
                            xeT.Attributes.Append(xa);
                        }

                        xeT.InnerText = t.TextContent;
                        xeR.AppendChild(xeT);

                        //copy bookmark after empty run. 
                        if (!string.IsNullOrEmpty(t.bookmarkAfter))
                        {
                            var bookmarkNodes = this.GetBookmarkNodes(t.bookmarkAfter);
                            foreach (var n in bookmarkNodes)
                            {
                                xeR.AppendChild(CopyNode(XdDocument, n as XmlNode));
                            }
                        }

                        //break
                        if (t.breakAfter)
                        {
                            XmlElement xeBr = XdDocument.CreateElement("w:br", NS_W);
                            xeR.AppendChild(xeBr);
                        }

                        if (t.columnBreakAfter)
                        {
                            XmlElement br = XdDocument.CreateElement("w:br", NS_W);
                            XmlAttribute brTypeColumn = XdDocument.CreateAttribute("type", NS_W);
                            brTypeColumn.Value = "column";
                            br.Attributes.Append(brTypeColumn);
                            xeR.AppendChild(br);
                        }

                        // page break
                        if (t.pageBreakAfter)
                        {
                            XmlElement pb = XdDocument.CreateElement("w:br", NS_W);
                            XmlAttribute brTypePage = XdDocument.CreateAttribute("type", NS_W);
                            brTypePage.Value = "page";
                            pb.Attributes.Append(brTypePage);
                            xeR.AppendChild(pb);
                        }

                        //add to pm paragraph
                        xnPmClone.AppendChild(xeR);
                    }

                    if (r.tabAfter)
                    {
                        XmlElement xeTabRun = XdDocument.CreateElement("w:r", NS_W);
                        XmlElement xeTab = XdDocument.CreateElement("w:tab", NS_W);
                        xeTabRun.AppendChild(xeTab);
                        xnPmClone.AppendChild(xeTabRun);
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to AddText with the same flags; none of the Text2 options apply here.
        /// </summary>
        public void AddText2(string PlaceMark, string text, bool italic, bool bold, bool underlying, bool preserveSpace)
        {
            AddText(PlaceMark, text, italic, bold, underlying, preserveSpace);
        }

        /// <summary>
        /// Zaplni sablonu tabulky radku daty v datove tabulce zleva. Tabulka se vlozi za PlaceMark v rodicovskem odstavci = odstavec se tim zlomi.
        /// </summary>
        /// <param name="PlaceMark"></param>
        /// <param name="data"></param>
        /// <param name="Header"></param>
        public void AddTable(string TemplateName, string PlaceMark, DataTable data, bool Header)
        {
            // The table holding #TemplateName# is cloned, so the template itself stays in the
            // document and can be removed with DeleteTableTemplate. It must have exactly three
            // rows: first, repeated middle and last.
            XmlNode tableTemplate = FindTableTemplate(TemplateName).Clone();
            XmlNodeList trows = XmlDocSelectNodes(tableTemplate, "w:tr");
            if (trows.Count != 3)
            {
                throw new Exception("Template table must have 3 rows!");
            }

            XmlNode placemark = FindPlaceMark(PlaceMark);

            // rowCount includes the header row: three data rows with Header give 4.
            int rowCount = Header ? data.Rows.Count + 1 : data.Rows.Count;

            // Template rows not needed are removed from the clone when fewer than three rows are
            // required; trows still holds them, but the Math.Min indexes below never pick a
            // removed row.
            if (rowCount < 3)
            {
                tableTemplate.RemoveChild(trows[2]);
            }

            if (rowCount < 2)
            {
                tableTemplate.RemoveChild(trows[1]);
            }

            // With no header and no data rows nothing is inserted, though the marker lookup above
            // has already thrown if the marker was missing.
            if (rowCount < 1)
            {
                return;
            }

            int rowsAdded = 0, firstDataRow = 0;
            // Header text comes from each column's Caption and goes into the first template row.
            if (Header)
            {
                object[] v = new object[data.Columns.Count];
                for (int i = 0; i < v.Length; i++)
                {
                    v[i] = data.Columns[i].Caption;
                }

                FillTableColumns(trows[0], v);
                rowsAdded = 1;
            }

            // The table is inserted before the marker paragraph and its rows are filled
            // afterwards, which works because trows refers to the same nodes now in the document.
            placemark.ParentNode.InsertBefore(tableTemplate, placemark);

            // Trace for 4 rows with a header: the header is in row 0; rowsAdded 1 clones the
            // middle row in front of it for data row 0; rowsAdded 2 fills the middle row itself
            // with data row 1; rowsAdded 3 fills the last row with data row 2. Without a header
            // and with one data row, rowsAdded 0 equals rowCount - 1 and Math.Min picks row 0.
            while (rowsAdded < rowCount)
            {
                XmlNode newRow;
                if (rowsAdded == rowCount - 1)
                {
                    newRow = trows[Math.Min(2, rowCount - 1)];
                }
                else if (rowsAdded == rowCount - 2)
                {
                    newRow = trows[Math.Min(1, rowCount - 2)];
                }
                else if (rowsAdded == 0)
                {
                    newRow = trows[0];
                }
                else
                {
                    // Extra middle rows are clones inserted before the template middle row, so
                    // they appear in data order ahead of it.
                    newRow = trows[1].Clone();
                    trows[1].ParentNode.InsertBefore(newRow, trows[1]);
                }

                object[] o = new object[data.Columns.Count];
                for (int i = 0; i < data.Columns.Count; i++)
                {
                    // firstDataRow counts from 0 on its own, while rowsAdded is one ahead when a
                    // header was written.
                    o[i] = data.Rows[firstDataRow][i];
                }

                FillTableColumns(newRow, o);

                rowsAdded++;
                firstDataRow++;
            }
        }

        /// <summary>
        /// Inserts the table node built by Table.CreateWordTableNode before the marker paragraph; a
        /// null table does nothing, and a table failing CheckFormatAndContent throws before the
        /// document changes.
        /// </summary>
        public void CreateTable(string PlaceMark, Table oTable)
        {
            if (oTable == null)
            {
                return;
            }

            if (!oTable.CheckFormatAndContent())
            {
                throw new Exception("Bad table format!");
            }

            XmlNode placemark = FindPlaceMark(PlaceMark);


            placemark.ParentNode.InsertBefore(oTable.CreateWordTableNode(XdDocument), placemark);
        }

        /// <summary>
        /// Same as CreateTable for a paragraph object from the DocxElement namespace; the marker
        /// paragraph stays after it.
        /// </summary>
        public void CreateParagraph(string PlaceMark, cz.belletix.LibOpenXML.DocxElement.Paragraph oParagraph)
        {
            if (oParagraph == null)
            {
                return;
            }

            XmlNode placemark = FindPlaceMark(PlaceMark);


            placemark.ParentNode.InsertBefore(oParagraph.CreateWordParagraphNode(XdDocument), placemark);
        }

        /// <summary>
        /// Walks the row's w:tc cells in order, writing values into the first w:p/w:r/w:t of each.
        /// valueIndex advances by a cell's gridSpan, so a merged cell consumes that many values and
        /// shows only the first: cells [plain, span 2, plain] with values [a, b, c, d] show a, b
        /// and d. values must have an entry at every index reached.
        /// </summary>
        private void FillTableColumns(XmlNode row, object[] values)
        {
            XmlNodeList cellsX = XmlDocSelectNodes(row, "w:tc");
            int valueIndex = 0;
            for (int i = 0; i < cellsX.Count; i++)
            {
                XmlNode gridSpan = this.XmlDocSelectSingleNode(cellsX[i], "w:tcPr/w:gridSpan");
                // Each cell needs a w:p/w:r/w:t path for its value to land in.
                XmlNode texty = this.XmlDocSelectSingleNode(cellsX[i], "w:p/w:r/w:t");
                var v = values[valueIndex];
                // A string[] value becomes several paragraphs: the cell text turns into a
                // temporary marker built from the current tick count, AddText clones the cell
                // paragraph once per string in front of it, and DeletePlaceMark then removes the
                // marker paragraph. Any other value is written through ToString, so DBNull gives
                // empty text.
                if (v is string[])
                {
                    //multirows content
                    //put a PM into text
                    var sTmPlaceMark = "tmpOContent" + DateTime.Now.Ticks;
                    texty.InnerText = "#" + sTmPlaceMark + "#";
                    AddText(sTmPlaceMark, (string[])v);
                    DeletePlaceMark(sTmPlaceMark);
                }
                else
                {
                    //strings
                    texty.InnerText = v.ToString();
                }

                //colspan support
                if (gridSpan != null)
                {
                    // The span is read as an integer from the w:val attribute of w:gridSpan.
                    valueIndex += Convert.ToInt32(gridSpan.Attributes["w:val"].Value);
                }
                else
                {
                    valueIndex++;
                }
            }
        }

        /// <summary>
        /// Requested border per side of one cell; a side left Undefined keeps whatever border the
        /// template cell already has.
        /// </summary>
        public class CellBorder
        {
            public BorderStyle top;
            public BorderStyle bottom;
            public BorderStyle left;
            public BorderStyle right;

            public CellBorder()
            {
            }
        }

        /// <summary>
        /// Same as AddTableRowShade with no shading.
        /// </summary>
        public void AddTableRow(string TemplateName, string[] Texts, CellBorder[] Borders, bool copyLastBorder)
        {
            AddTableRowShade(TemplateName, Texts, Borders, copyLastBorder, string.Empty);
        }

        /// <summary>
        /// Nakopiruje radek, ktery zadanou sablonou a da ho za ni.
        /// </summary>
        /// <param name="TemplateName">Nazev sablon</param>
        public void AddTableRowShade(string TemplateName, string[] Texts, CellBorder[] Borders, bool copyLastBorder,
            string Shade)
        {
            //pokud najde radek se sablonou.
            XmlNode tableRow = FindTableRowTemplate(TemplateName);
            // Clones the row containing #TemplateName# and inserts the clone before the template
            // row, so the template stays last and repeated calls add rows above it in call order.
            XmlNode tableRowClone = tableRow.Clone();
            tableRow.ParentNode.InsertBefore(tableRowClone, tableRow);

            //zkopirovany radek tabulky 
            //najdu vsechny bunky
            XmlNodeList tableCellTexts = XmlDocSelectNodes(tableRowClone, "w:tc//w:t");
            // Texts fill the clone's w:t nodes in document order across all cells, so a cell with
            // two w:t elements consumes two entries; surplus entries are ignored and w:t nodes
            // beyond Texts keep the template text.
            if (Texts != null && Texts.Length > 0)
            {
                for (int i = 0; i < tableCellTexts.Count; i++)
                {
                    if (i < Texts.Length)
                    {
                        tableCellTexts[i].InnerText = Texts[i];
                    }
                }
            }

            // Border assignment by cell index: with four cells and Borders [b1, b2],
            // copyLastBorder true gives b1, b2, b2, b2, while false gives b1, b2 and stops. A null
            // entry also stops the loop, leaving later cells unchanged.
            if (Borders != null && Borders.Length > 0)
            {
                XmlNodeList cells = this.XmlDocSelectNodes(tableRowClone, "w:tc");
                CellBorder border = null;
                for (int i = 0; i < cells.Count; i++)
                {
                    if (i < Borders.Length)
                    {
                        border = Borders[i];
                    }
                    else if (!copyLastBorder)
                    {
                        border = null;
                    }

                    if (border == null)
                    {
                        break;
                    }

                    // Each cell needs an existing w:tcPr; only w:tcBorders is created when
                    // missing, appended at the end of tcPr.
                    XmlNode tcPr = this.XmlDocSelectSingleNode(cells[i], "w:tcPr");
                    XmlNode tcBorders = this.XmlDocSelectSingleNode(tcPr, "w:tcBorders");
                    if (tcBorders == null)
                    {
                        tcBorders = XdDocument.CreateElement("w:tcBorders", NS_W);
                        tcPr.AppendChild(tcBorders);
                    }

                    SetCellBorder(tcBorders, "w:top", border.top);
                    SetCellBorder(tcBorders, "w:bottom", border.bottom);
                    SetCellBorder(tcBorders, "w:left", border.left);
                    SetCellBorder(tcBorders, "w:right", border.right);
                }
            }

            // Shade is a hex fill colour written into every cell of the new row by SetRowShade.
            if (!string.IsNullOrEmpty(Shade))
            {
                SetRowShade(tableRowClone, Shade);
            }
        }

        /// <summary>
        /// Copy table row and insert before other template.
        /// </summary>
        /// <param name="TemplateName"></param>
        /// <param name="InsertBeforeTemplate"></param>
        /// <param name="Texts"></param>
        /// <param name="Borders"></param>
        /// <param name="copyLastBorder"></param>
        public void AddTableRow(string TemplateName, string InsertBeforeTemplate, string[] Texts, CellBorder[] Borders,
            bool copyLastBorder)
        {
            // Like the other AddTableRow, but the clone goes before the row containing
            // #InsertBeforeTemplate#.
            AddTableRowShade(TemplateName, InsertBeforeTemplate, Texts, Borders, copyLastBorder, string.Empty);
        }

        /// <summary>
        /// Copy table row and insert before other template.
        /// </summary>
        /// <param name="TemplateName"></param>
        /// <param name="InsertBeforeTemplate"></param>
        /// <param name="Texts"></param>
        /// <param name="Borders"></param>
        /// <param name="copyLastBorder"></param>
        /// <param name="Shade">background HTML color in HEX (without # symbol)</param>
        public void AddTableRowShade(string TemplateName, string InsertBeforeTemplate, string[] Texts,
            CellBorder[] Borders, bool copyLastBorder, string Shade)
        {
            //pokud najde radek se sablonou.
            XmlNode tableRow = FindTableRowTemplate(TemplateName);
            // FindTableRowTemplate throws when the InsertBeforeTemplate text is missing and
            // returns null when that text lies outside any row; in the null case the clone goes
            // before its own template row, as in the other overload.
            XmlNode tableRowInsert = FindTableRowTemplate(InsertBeforeTemplate);

            XmlNode tableRowClone = tableRow.Clone();
            tableRow.ParentNode.InsertBefore(tableRowClone, tableRowInsert == null ? tableRow : tableRowInsert);

            //zkopirovany radek tabulky 
            //najdu vsechny bunky
            XmlNodeList tableCellTexts = XmlDocSelectNodes(tableRowClone, "w:tc//w:t");
            if (Texts != null && Texts.Length > 0)
            {
                for (int i = 0; i < tableCellTexts.Count; i++)
                {
                    if (i < Texts.Length)
                    {
                        tableCellTexts[i].InnerText = Texts[i];
                    }
                }
            }

            if (Borders != null && Borders.Length > 0)
            {
                XmlNodeList cells = this.XmlDocSelectNodes(tableRowClone, "w:tc");
                CellBorder border = null;
                for (int i = 0; i < cells.Count; i++)
                {
                    if (i < Borders.Length)
                    {
                        border = Borders[i];
                    }
                    else if (!copyLastBorder)
                    {
                        border = null;
                    }

                    if (border == null)
                    {
                        break;
                    }

                    XmlNode tcPr = this.XmlDocSelectSingleNode(cells[i], "w:tcPr");
                    XmlNode tcBorders = this.XmlDocSelectSingleNode(tcPr, "w:tcBorders");
                    if (tcBorders == null)
                    {
                        tcBorders = XdDocument.CreateElement("w:tcBorders", NS_W);
                        tcPr.AppendChild(tcBorders);
                    }

                    SetCellBorder(tcBorders, "w:top", border.top);
                    SetCellBorder(tcBorders, "w:bottom", border.bottom);
                    SetCellBorder(tcBorders, "w:left", border.left);
                    SetCellBorder(tcBorders, "w:right", border.right);
                }
            }

            if (!string.IsNullOrEmpty(Shade))
            {
                SetRowShade(tableRowClone, Shade);
            }
        }

        /// <summary>
        /// Replaces one side element (w:top, w:bottom, w:left or w:right) of w:tcBorders with a
        /// single line whose w:sz is in eighths of a point: HalfPoint 4, OnePoint 8,
        /// OneAndHalfPoint 12. The new element is appended, so a replaced side moves to the end of
        /// the borders element.
        /// </summary>
        private void SetCellBorder(XmlNode xeTcBorders, string elem, BorderStyle style)
        {
            // Undefined leaves the existing side element in place rather than removing it.
            if (style == BorderStyle.Undefined)
            {
                return;
            }

            XmlNode xeElem = this.XmlDocSelectSingleNode(xeTcBorders, elem);
            if (xeElem != null)
            {
                xeTcBorders.RemoveChild(xeElem);
            }

            xeElem = XdDocument.CreateElement(elem, NS_W);
            XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", NS_W);
            xaVal.Value = "single";
            xeElem.Attributes.Append(xaVal);

            xaVal = XdDocument.CreateAttribute("w:sz", NS_W);
            switch (style)
            {
                case BorderStyle.HalfPoint:
                    xaVal.Value = "4";
                    break;
                case BorderStyle.OnePoint:
                    xaVal.Value = "8";
                    break;
                case BorderStyle.OneAndHalfPoint:
                    xaVal.Value = "12";
                    break;
            }

            xeElem.Attributes.Append(xaVal);

            // w:space 0 and w:color auto are the same for every size.
            xaVal = XdDocument.CreateAttribute("w:space", NS_W);
            xaVal.Value = "0";
            xeElem.Attributes.Append(xaVal);

            xaVal = XdDocument.CreateAttribute("w:color", NS_W);
            xaVal.Value = "auto";
            xeElem.Attributes.Append(xaVal);

            xeTcBorders.AppendChild(xeElem);
        }

        /// <summary>
        /// Cells without w:tcPr are skipped, since the selection goes through w:tc/w:tcPr. A cell
        /// with no w:shd gets one with val clear, color auto and the fill; an existing w:shd keeps
        /// its other attributes and only its w:fill changes.
        /// </summary>
        protected void SetRowShade(XmlNode xnRow, string Shade)
        {
            XmlNodeList cells = this.XmlDocSelectNodes(xnRow, "w:tc/w:tcPr");
            foreach (XmlNode tcPr in cells)
            {
                XmlNode xeShd = this.XmlDocSelectSingleNode(tcPr, "w:shd");
                if (xeShd == null)
                {
                    xeShd = XdDocument.CreateElement("w:shd", NS_W);
                    XmlAttribute xav = XdDocument.CreateAttribute("w:val", NS_W);
                    xav.Value = "clear";
                    xeShd.Attributes.Append(xav);

                    xav = XdDocument.CreateAttribute("w:color", NS_W);
                    xav.Value = "auto";
                    xeShd.Attributes.Append(xav);

                    xav = XdDocument.CreateAttribute("w:fill", NS_W);
                    xav.Value = Shade;
                    xeShd.Attributes.Append(xav);
                    tcPr.AppendChild(xeShd);
                }
                else
                {
                    XmlAttribute xav = xeShd.Attributes["w:fill"];
                    xav.Value = Shade;
                }
            }
        }


        /// <summary>
        /// Finds the first w:t containing #TemplateName# and climbs to its enclosing w:tbl; throws
        /// when the text is absent.
        /// </summary>
        protected XmlNode FindTableTemplate(string TemplateName)
        {
            XmlNode text = XmlDocSelectSingleNode(XdDocument, "//w:t[contains(text(),'#" + TemplateName + "#' )]");
            if (text == null)
            {
                throw new Exception("Table template not found!");
            }

            XmlNode table = text.ParentNode;
            while (table.Name != "w:tbl")
            {
                table = table.ParentNode;
            }

            return table;
        }

        /// <summary>
        /// Removes the whole table that holds the template marker.
        /// </summary>
        public void DeleteTableTemplate(string TemplateName)
        {
            XmlNode table = FindTableTemplate(TemplateName);
            XmlDocDeleteSingleNode(XdDocument, table);
        }


        /// <summary>
        /// Hleda radek tabulky (tr) obsahujici template.
        /// </summary>
        /// <param name="TemplateName">Nazev sablony</param>
        /// <returns></returns>
        protected XmlNode FindTableRowTemplate(string TemplateName)
        {
            // Climbs from the marker text to its w:tr; returns null rather than throwing when the
            // text lies outside any table row, but throws when the text is absent.
            XmlNode text = XmlDocSelectSingleNode(XdDocument, "//w:t[contains(text(),'#" + TemplateName + "#' )]");
            if (text == null)
            {
                throw new Exception("Table row template not found!");
            }

            XmlNode table = text.ParentNode;
            while (table != null && table.Name != "w:tr")
            {
                table = table.ParentNode;
            }

            return table;
        }

        /// <summary>
        /// Get all templates in the exact row.
        /// </summary>
        /// <param name="RowTemplateName"></param>
        /// <returns></returns>
        public String[] GetTableRowTemplates(string RowTemplateName)
        {
            //find table
            XmlNode xnRow = FindTableRowTemplate(RowTemplateName);
            // Goes from the marked row up to its table, then lists every row whose first text node
            // on the path ./w:tc/w:p/w:r/w:t, once trimmed, is a marker: '#Item#' yields Item,
            // while '##' or 'Item' yield nothing. Rows of nested tables count too, since .//w:tr
            // searches all descendants.
            while (xnRow != null && xnRow.Name != "w:tbl")
            {
                xnRow = xnRow.ParentNode;
            }

            // Null when the marked row is not inside a table.
            if (xnRow == null)
            {
                return null;
            }

            //collects templates
            ArrayList arTemplates = new ArrayList();
            XmlNodeList xnCells = XmlDocSelectNodes(xnRow, @".//w:tr");
            foreach (XmlNode n in xnCells)
            {
                XmlNode textNode = this.XmlDocSelectSingleNode(n, "./w:tc/w:p/w:r/w:t");
                if (textNode != null && textNode.NodeType == XmlNodeType.Element &&
                    !string.IsNullOrEmpty(textNode.InnerText))
                {
                    string text = textNode.InnerText.Trim();
                    if (text.Length > 2 && text[0] == '#' && text[text.Length - 1] == '#')
                    {
                        arTemplates.Add(text.Substring(1, text.Length - 2));
                    }
                }
            }

            return (String[])arTemplates.ToArray(typeof(String));
        }

        /// <summary>
        /// True only when the marker text exists and lies inside a w:tr.
        /// </summary>
        public bool TableRowTemplateExists(string TemplateName)
        {
            XmlNode text = XmlDocSelectSingleNode(XdDocument, "//w:t[contains(text(),'#" + TemplateName + "#' )]");
            if (text == null)
            {
                return false;
            }

            XmlNode table = text.ParentNode;
            while (table != null && table.Name != "w:tr")
            {
                table = table.ParentNode;
            }

            return table != null;
        }

        /// <summary>
        /// Returns the parent of the marked row, normally its w:tbl, or null when the marker text
        /// is absent or not inside a row.
        /// </summary>
        public XmlNode TableRowTemplateParentNode(string TemplateName)
        {
            XmlNode text = XmlDocSelectSingleNode(XdDocument, "//w:t[contains(text(),'#" + TemplateName + "#' )]");
            if (text == null)
            {
                return null;
            }

            XmlNode table = text.ParentNode;
            while (table != null && table.Name != "w:tr")
            {
                table = table.ParentNode;
            }

            if (table == null)
            {
                return table;
            }

            return table.ParentNode;
        }

        /// <summary>
        /// Deletes the row holding the marker.
        /// </summary>
        public void DeleteTableRowTemplate(string TemplateName)
        {
            XmlNode table = FindTableRowTemplate(TemplateName);
            XmlDocDeleteSingleNode(XdDocument, table);
        }

        /// <summary>
        /// Checks if all bookmarks are in the document.
        /// </summary>
        /// <param name="names">Bookmarks names.</param>
        /// <returns>True if all bookmarks are in the document.</returns>
        public bool CheckBookmarks(string[] names)
        {
            // Collects the names of every w:bookmarkStart in the main document and returns false
            // at the first requested name missing among them; an empty names array gives true.
            XmlNodeList documentBookmarks = XmlDocSelectNodes(XdDocument, "//w:bookmarkStart");
            ArrayList store = new ArrayList(documentBookmarks.Count);
            foreach (XmlNode n in documentBookmarks)
            {
                store.Add(n.Attributes["w:name"].Value);
            }

            foreach (string s in names)
            {
                if (!store.Contains(s))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns selected bookmark nodes from document.
        /// </summary>
        /// <param name="bookmarkName">Bookmark name.</param>
        /// <returns>Bookmark nodes.</returns>
        public ArrayList GetBookmarkNodes(string bookmarkName)
        {
            //find first bookmark OOXML element with name
            XmlNodeList documentBookmarks = XmlDocSelectNodes(XdDocument, "//w:bookmarkStart");
            // Takes the first w:bookmarkStart with this name, pairs it with the w:bookmarkEnd of
            // the same w:id, and returns the element siblings lying strictly between the start's
            // paragraph and the end's paragraph. Example: body children P1 (start), T, P2, P3
            // (end) give [T, P2]; a bookmark starting and ending in one paragraph gives an empty
            // list. The nodes belong to this document and are not copies.
            XmlNode bookmark = null;
            foreach (XmlNode n in documentBookmarks)
            {
                if (n.Attributes["w:name"].Value == bookmarkName)
                {
                    bookmark = n;
                    break;
                }
            }

            if (bookmark == null)
            {
                throw new Exception("Bookmark not found!");
            }

            // Climbs to the enclosing w:p; without one, the bookmark's own parent is used as the
            // starting node.
            XmlNode previousParagraph = bookmark.ParentNode;
            while (previousParagraph != null && previousParagraph.Name != "w:p")
            {
                previousParagraph = previousParagraph.ParentNode;
            }

            if (previousParagraph == null)
            {
                previousParagraph = bookmark.ParentNode;
            }

            //find bookmark OOXML element end for first elemnt
            string bookmarkId = bookmark.Attributes["w:id"].Value;
            documentBookmarks = XmlDocSelectNodes(XdDocument, "//w:bookmarkEnd");
            XmlNode bookmarkEnd = null;
            foreach (XmlNode n in documentBookmarks)
            {
                if (n.Attributes["w:id"].Value == bookmarkId)
                {
                    bookmarkEnd = n;
                    break;
                }
            }

            // The end paragraph marks where collection stops; when there is no enclosing
            // paragraph, the bookmarkEnd element itself is the stop node.
            XmlNode nextParagraph = bookmarkEnd.ParentNode;
            while (nextParagraph != null && nextParagraph.Name != "w:p")
            {
                nextParagraph = nextParagraph.ParentNode;
            }

            if (nextParagraph == null)
            {
                nextParagraph = bookmarkEnd;
            }

            //loop throug all child nodes of previous paragraph
            XmlNodeList parentParagraphNodeList = previousParagraph.ParentNode.ChildNodes;
            // Scans the siblings of the start paragraph: collection switches on after that
            // paragraph and ends on reaching the stop node, or runs to the last sibling when the
            // stop node is not among them. Non-element nodes such as whitespace are skipped.
            bool loop = false;
            ArrayList nodes = new ArrayList();
            for (int i = 0; i < parentParagraphNodeList.Count; i++)
            {
                XmlNode node = parentParagraphNodeList.Item(i);
                if (loop)
                {
                    if (node != nextParagraph)
                    {
                        if (node.NodeType == XmlNodeType.Element)
                        {
                            nodes.Add(node);
                        }

                        continue;
                    }
                    else
                    {
                        loop = false;
                        break;
                    }
                }

                if (node == previousParagraph)
                {
                    loop = true;
                }
            }

            return nodes;
        }

        /// <summary>
        /// Deletes the range GetBookmarkNodes returns plus the start paragraph and the
        /// w:bookmarkEnd element itself, while the end paragraph stays: for P1 (start), T, P2, P3
        /// (end) it deletes P1, T, P2 and the bookmarkEnd inside P3.
        /// </summary>
        public void RemoveBookmarkNodes(string bookmarkName)
        {
            //find first bookmark OOXML element with name
            XmlNodeList documentBookmarks = XmlDocSelectNodes(XdDocument, "//w:bookmarkStart");
            XmlNode bookmark = null;
            foreach (XmlNode n in documentBookmarks)
            {
                if (n.Attributes["w:name"].Value == bookmarkName)
                {
                    bookmark = n;
                    break;
                }
            }

            if (bookmark == null)
            {
                throw new Exception("Bookmark not found!");
            }

            XmlNode previousParagraph = bookmark.ParentNode;
            while (previousParagraph != null && previousParagraph.Name != "w:p")
            {
                previousParagraph = previousParagraph.ParentNode;
            }

            if (previousParagraph == null)
            {
                previousParagraph = bookmark.ParentNode;
            }

            //find bookmark OOXML element end for first elemnt
            string bookmarkId = bookmark.Attributes["w:id"].Value;
            ArrayList listToDelete = new ArrayList();
            listToDelete.Add(previousParagraph);
            documentBookmarks = XmlDocSelectNodes(XdDocument, "//w:bookmarkEnd");
            XmlNode bookmarkEnd = null;
            foreach (XmlNode n in documentBookmarks)
            {
                if (n.Attributes["w:id"].Value == bookmarkId)
                {
                    bookmarkEnd = n;
                    break;
                }
            }

            XmlNode nextParagraph = bookmarkEnd.ParentNode;
            while (nextParagraph != null && nextParagraph.Name != "w:p")
            {
                nextParagraph = nextParagraph.ParentNode;
            }

            if (nextParagraph == null)
            {
                nextParagraph = bookmarkEnd;
            }

            //loop throug all child nodes of previous paragraph
            XmlNodeList parentParagraphNodeList = previousParagraph.ParentNode.ChildNodes;
            bool loop = false;
            for (int i = 0; i < parentParagraphNodeList.Count; i++)
            {
                XmlNode node = parentParagraphNodeList.Item(i);
                if (loop)
                {
                    if (node != nextParagraph)
                    {
                        if (node.NodeType == XmlNodeType.Element)
                        {
                            listToDelete.Add(node);
                        }

                        continue;
                    }
                    else
                    {
                        loop = false;
                        break;
                    }
                }

                if (node == previousParagraph)
                {
                    loop = true;
                }
            }

            // The end marker is deleted last, after the nodes gathered by the sibling scan.
            listToDelete.Add(bookmarkEnd);
            foreach (var n in listToDelete)
            {
                XmlDocDeleteSingleNode(XdDocument, n as XmlNode);
            }
        }

        /// <summary>
        /// Copy nodes with Bookmark in the document docBookmark and insert them before the Placemark in this document.
        /// </summary>
        /// <param name="docBookmark">Document with bookmark.</param>
        /// <param name="bookmark">Bookmakr name.</param>
        /// <param name="placemark">Placemark name.</param>
        public void InsertBeforePlacemark(DOCX docBookmark, string bookmark, string placemark)
        {
            // Copies each node of the bookmark range from docBookmark (this document when null)
            // into XdDocument and inserts it before the marker paragraph, keeping range order.
            // Relationship IDs in a copy point into the source package, so images, hyperlinks and
            // footnotes are copied into this package and their references rewritten to the new
            // IDs.
            docBookmark = docBookmark ?? this; //docBookmark może byt null

            //get copy of nodes
            ArrayList store = docBookmark.GetBookmarkNodes(bookmark);

            //finds placemark
            XmlNode n_pm = FindPlaceMark(placemark);

            //copy nodes and update relationships
            foreach (object node in store)
            {
                XmlNode vmlNodeCopy = CopyNode(XdDocument, node as XmlNode);

                //copy images
                XmlNodeList vImageDataSet = XmlDocSelectNodes(vmlNodeCopy, "//v:imagedata");
                // For VML image data, the r:id image is copied under a new name; an r:href, when
                // present, is copied as a hyperlink relationship.
                foreach (XmlNode vImageData in vImageDataSet)
                {
                    XmlAttribute a = vImageData.Attributes["r:id"];
                    string newID = CopyImage(docBookmark, a.Value);
                    a.Value = newID;

                    XmlAttribute a2 = vImageData.Attributes["r:href"];
                    if (a2 != null)
                    {
                        string newID2 = CopyHyperlink(docBookmark, a2.Value);
                        a2.Value = newID2;
                    }
                }

                //copy images 2010
                XmlNodeList wpsImageDataSet = XmlDocSelectNodes(vmlNodeCopy, "//a:blip");
                // DrawingML pictures refer to their image through a:blip r:embed, remapped the
                // same way.
                foreach (XmlNode wpsImageData in wpsImageDataSet)
                {
                    XmlAttribute a = wpsImageData.Attributes["r:embed"];
                    string newID = CopyImage(docBookmark, a.Value);
                    a.Value = newID;
                }

                //copy hypelink
                XmlNodeList HlNodeList = XmlDocSelectNodes(vmlNodeCopy, "//w:hyperlink");
                foreach (XmlNode xml in HlNodeList)
                {
                    XmlAttribute a = xml.Attributes["r:id"];
                    string newID = CopyHyperlink(docBookmark, a.Value);
                    a.Value = newID;
                }

                //remove OLE
                XmlNodeList oleNodeList = XmlDocSelectNodes(vmlNodeCopy, "//o:OLEObject");
                // OLE object elements are dropped from the copy rather than carried over.
                foreach (XmlNode xml in oleNodeList)
                {
                    xml.ParentNode.RemoveChild(xml);
                }

                //copy footnotes
                XmlNodeList footNodeList = XmlDocSelectNodes(vmlNodeCopy, "//w:footnoteReference");
                // Footnote references get an ID free in this document, with the footnote body
                // copied too.
                foreach (XmlNode xml in footNodeList)
                {
                    XmlAttribute a = xml.Attributes["w:id"];
                    string newID = CopyFootnote(docBookmark, a.Value);
                    a.Value = newID;
                }

                n_pm.ParentNode.InsertBefore(vmlNodeCopy, n_pm);
            }
        }

        /// <summary>
        /// Insert page break before placemark.
        /// </summary>
        /// <param name="placemark">Placemark name.</param>
        public void InsertPageBreakBeforePlacemark(string placemark)
        {
            // Inserts the page-break paragraph built by Paragraph.CreateWordPageBreakNode before
            // the marker paragraph.
            XmlNode pm = FindPlaceMark(placemark);
            pm.ParentNode.InsertBefore(cz.belletix.LibOpenXML.DocxElement.Paragraph.CreateWordPageBreakNode(XdDocument), pm);
        }

        /// <summary>
        /// Copies the bookmark range like InsertBeforePlacemark, but only a:blip images are
        /// remapped and each one gets the given bytes instead of the source image, so one picture
        /// layout can carry a new image. Hyperlinks, footnotes and VML images in the range keep
        /// their original IDs.
        /// </summary>
        public void InsertImage(DOCX DocBookmark, string Bookmark, string placemark, byte[] imageData)
        {
            DocBookmark = DocBookmark ?? this; //docBookmark může byt null

            //get copy of nodes
            ArrayList store = DocBookmark.GetBookmarkNodes(Bookmark);

            //finds placemark
            XmlNode n_pm = FindPlaceMark(placemark);

            //copy nodes and update relationships
            foreach (object node in store)
            {
                XmlNode vmlNodeCopy = CopyNode(XdDocument, node as XmlNode);
                //copy images
                XmlNodeList wpsImageDataSet = XmlDocSelectNodes(vmlNodeCopy, "//a:blip");
                foreach (XmlNode wpsImageData in wpsImageDataSet)
                {
                    XmlAttribute a = wpsImageData.Attributes["r:embed"];
                    string newID = CopyImage(DocBookmark, a.Value, imageData);
                    a.Value = newID;
                }

                n_pm.ParentNode.InsertBefore(vmlNodeCopy, n_pm);
            }
        }

        /// <summary>
        /// Takes the bookmark from this document.
        /// </summary>
        public void InsertImage(string Bookmark, string placemark, byte[] imageData)
        {
            InsertImage(null, Bookmark, placemark, imageData);
        }

        /// <summary>
        /// Vloží obrázek. Nastaví mu rozměr v cm.
        /// </summary>
        /// <param name="DocBookmark"></param>
        /// <param name="Bookmark"></param>
        /// <param name="placemark"></param>
        /// <param name="imageData"></param>
        /// <param name="width">v cm</param>
        /// <param name="height">v cm</param>
        public void InsertImage(DOCX DocBookmark, string Bookmark, string placemark, byte[] imageData, double width,
            double height)
        {
            // Same as the other InsertImage, then overwrites the picture size in both wp:extent
            // and a:ext.
            DocBookmark = DocBookmark ?? this; //docBookmark může byt null

            //get copy of nodes
            ArrayList store = DocBookmark.GetBookmarkNodes(Bookmark);

            //finds placemark
            XmlNode n_pm = FindPlaceMark(placemark);

            //copy nodes and update relationships
            foreach (object node in store)
            {
                XmlNode vmlNodeCopy = CopyNode(XdDocument, node as XmlNode);
                //copy images
                XmlNodeList wpsImageDataSet = XmlDocSelectNodes(vmlNodeCopy, "//a:blip");
                foreach (XmlNode wpsImageData in wpsImageDataSet)
                {
                    XmlAttribute a = wpsImageData.Attributes["r:embed"];
                    string newID = CopyImage(DocBookmark, a.Value, imageData);
                    a.Value = newID;
                }

                //set image size
                wpsImageDataSet = XmlDocSelectNodes(vmlNodeCopy, "//wp:extent");
                // Sizes convert from centimetres to EMU at 360000 per cm, truncated to int: 2.5 cm
                // gives 900000 and 5 cm gives 1800000.
                int iWidth = (int)(width * 360000);
                int iHeight = (int)(height * 360000);
                foreach (XmlNode xImageExtent in wpsImageDataSet)
                {
                    this.SetAttributeValue(this.XdDocument, xImageExtent, "cx", iWidth.ToString(), true);
                    this.SetAttributeValue(this.XdDocument, xImageExtent, "cy", iHeight.ToString(), true);
                }

                // a:ext receives the same cx and cy, so the drawing frame and the picture agree.
                wpsImageDataSet = XmlDocSelectNodes(vmlNodeCopy, "//a:ext");
                foreach (XmlNode xImageExtent in wpsImageDataSet)
                {
                    this.SetAttributeValue(this.XdDocument, xImageExtent, "cx", iWidth.ToString(), false);
                    this.SetAttributeValue(this.XdDocument, xImageExtent, "cy", iHeight.ToString(), false);
                }

                n_pm.ParentNode.InsertBefore(vmlNodeCopy, n_pm);
            }
        }

        public void InsertImage(string Bookmark, string placemark, byte[] imageData, double width, double height)
        {
            InsertImage(null, Bookmark, placemark, imageData, width, height);
        }

        /// <summary>
        /// Stores imgData in this package as a new media file for the image relationship IdRel of
        /// docFrom, adds a relationship to it and returns the new relationship ID.
        /// </summary>
        private string CopyImage(DOCX docFrom, string IdRel, byte[] imgData)
        {
            //get target link
            string target = docFrom.GetRelationshipTarget(IdRel);
            // The target, relative to word in the source, is resolved against this package's
            // temporary folder to test for a name clash.
            var fi = new FileInfo(TempDirName + @"/word/" + target);

            //updating Content Types
            CopyContentType(docFrom, fi.Extension.Replace(".", String.Empty));

            //vyhledani unikatniho nazvu souboru s pripponou
            int i = 0;

            // The base name is the text before the first dot, so media/my.photo.png gives my and
            // candidates my0.png, my1.png and so on.
            var s = fi.Name.Split('.');
            string name = s[0];
            string uniqueName;
            // If media/image1.png already exists here, the loop tries media/image10.png, then
            // image11.png, until a name is free; a target that does not exist here keeps its own
            // file name. SaveFileContent opens with CreateNew, which throws on an existing file,
            // so this search must come first.
            while (fi.Exists)
            {
                uniqueName = name + i + fi.Extension;
                fi = new FileInfo(TempDirName + @"/word/media/" + uniqueName);
                i++;
            }

            //ulozim stream do souboru
            SaveFileContent(fi.Name, "media", imgData);

            //add new relation
            string sNewId = IdRel + fi.Name;
            // The new ID joins the old ID and the file name, so rId5 and image10.png give
            // rId5image10.png; AddWordRel writes the relationship part to disk at once.
            AddWordRel(sNewId, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image",
                "media/" + fi.Name);

            return sNewId;
        }

        /// <summary>
        /// Same as the overload above, except the bytes are read from docFrom's own part at the
        /// relationship target.
        /// </summary>
        private string CopyImage(DOCX docFrom, string IdRel)
        {
            //get target link
            string target = docFrom.GetRelationshipTarget(IdRel);
            var fi = new FileInfo(TempDirName + @"/word/" + target);

            //updating Content Types
            CopyContentType(docFrom, fi.Extension.Replace(".", String.Empty));

            //vyhledani unikatniho nazvu souboru s pripponou
            int i = 0;

            var s = fi.Name.Split('.');
            string name = s[0];
            string uniqueName;
            while (fi.Exists)
            {
                uniqueName = name + i + fi.Extension;
                fi = new FileInfo(TempDirName + @"/word/media/" + uniqueName);
                i++;
            }

            //ulozim stream do souboru
            byte[] abImgData = docFrom.GetFileContent(target);
            SaveFileContent(fi.Name, "media", abImgData);

            //add new relation
            string sNewId = IdRel + fi.Name;
            AddWordRel(sNewId, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image",
                "media/" + fi.Name);

            return sNewId;
        }

        /// <summary>
        /// Copies HTTP hyperlink
        /// </summary>
        /// <param name="docFrom"></param>
        /// <param name="IdRel"></param>
        /// <returns></returns>
        private string CopyHyperlink(DOCX docFrom, string IdRel)
        {
            // Copies relationship IdRel of docFrom's main relationship part into this one under
            // the first free ID of the form IdRel + hl + n, such as rId7hl0, else rId7hl1, and
            // writes the part to disk right away.
            XmlNode xRel = docFrom.GetRelationship(IdRel);

            //new ID
            int i = 0;
            string uniqueId = string.Empty;
            do
            {
                uniqueId = IdRel + "hl" + i;
                i++;
            } while (GetRelationship(uniqueId) != null);

            //copy node
            XmlNode xCopy = CopyNode(this.RootWordRels, xRel);
            // The copy keeps Type, Target and any other attributes; only Id changes.
            xCopy.Attributes["Id"].Value = uniqueId;

            //insert after last rel
            //add it to end
            XmlNode xRels = XmlDocSelectSingleNode(this.RootWordRels, @"/rr:Relationships");
            xRels.AppendChild(xCopy);

            XmlDocWriteToFile(this.RootWordRels, @"word/_rels/document.xml.rels");

            return uniqueId;
        }

        /// <summary>
        /// Copy hyperlink in the footnotes.
        /// </summary>
        /// <param name="docFrom"></param>
        /// <param name="oldIdRel"></param>
        /// <param name="newIdRel"></param>
        /// <returns></returns>
        private string CopyFootnoteHyperlink(DOCX docFrom, string oldIdRel, string newIdRel)
        {
            // Copies a footnote hyperlink relationship under newIdRel. Returns an empty string and
            // changes nothing when docFrom has no such relationship or when this footnote
            // relationship part already has oldIdRel.
            XmlNode xRel = docFrom.GetRelationship(oldIdRel, docFrom.RootFooterWordRels);

            if (xRel == null)
            {
                return string.Empty;
            }

            if (GetRelationship(oldIdRel, RootFooterWordRels) != null)
            {
                return string.Empty;
            }

            //copy node
            XmlNode xCopy = CopyNode(this.RootFooterWordRels, xRel);
            xCopy.Attributes["Id"].Value = newIdRel;

            //insert after last rel
            //add it to end
            XmlNode xRels = XmlDocSelectSingleNode(this.RootFooterWordRels, @"/rr:Relationships");
            xRels.AppendChild(xCopy);

            XmlDocWriteToFile(this.RootFooterWordRels, @"word/_rels/footnotes.xml.rels");

            return newIdRel;
        }

        /// <summary>
        /// Copies footnote id of docFrom into this footnotes part under a free numeric ID and
        /// returns it. The search starts at the original number: with id 3 while footnotes 3 and 4
        /// exist here, the copy gets 5. id must parse as an integer.
        /// </summary>
        private string CopyFootnote(DOCX docFrom, string id)
        {
            XmlNode xFn = docFrom.GetFootnote(id);

            int intId = Convert.ToInt32(id);

            //new ID
            string newId = string.Empty;
            do
            {
                newId = intId.ToString();
                intId++;
            } while (GetFootnote(newId) != null);

            //copy node
            XmlNode xCopy = CopyNode(this.RootWordFootnotes, xFn);
            xCopy.Attributes["w:id"].Value = newId;

            // Hyperlinks in the source footnote keep their r:id, so their relationships are copied
            // to this footnote relationship part under the same IDs, matching the IDs inside the
            // copied footnote.
            XmlNodeList footNodeList = XmlDocSelectNodes(xFn, ".//w:hyperlink");
            foreach (XmlNode xnHyperlink in footNodeList)
            {
                //copy hyperlinks in the original footnote
                XmlAttribute a = xnHyperlink.Attributes["r:id"];
                CopyFootnoteHyperlink(docFrom, a.Value, a.Value);
            }

            //insert after last rel
            //add it to end
            XmlNode xFootnotes = XmlDocSelectSingleNode(this.RootWordFootnotes, @"/w:footnotes");
            xFootnotes.AppendChild(xCopy);

            // The footnotes part is written to disk right after each copy.
            XmlDocWriteToFile(this.RootWordFootnotes, @"word/footnotes.xml");

            return newId;
        }

        /// <summary>
        /// Copies OLE link
        /// </summary>
        /// <param name="docFrom"></param>
        /// <param name="IdRel"></param>
        /// <returns></returns>
        private string CopyOLEObject(DOCX docFrom, string IdRel)
        {
            // Copies an OLE relationship under the first free ID of the form IdRel + ole + n,
            // registers a content type for the target's extension, appends the relationship and
            // writes the part to disk.
            XmlNode xRel = docFrom.GetRelationship(IdRel);

            //new ID
            int i = 0;
            string uniqueId = string.Empty;
            do
            {
                uniqueId = IdRel + "ole" + i;
                i++;
            } while (GetRelationship(uniqueId) != null);

            //copy node
            XmlNode xCopy = CopyNode(this.RootWordRels, xRel);
            xCopy.Attributes["Id"].Value = uniqueId;

            //updating Content Types for desired extension
            string target = xCopy.Attributes["Target"].Value;
            // Only the target's extension is used here, for the content-type entry.
            FileInfo fi = new FileInfo(TempDirName + @"/word/" + target);
            CopyContentType(docFrom, fi.Extension.Replace(".", string.Empty));

            //insert after last rel
            //add it to end
            XmlNode xRels = XmlDocSelectSingleNode(RootWordRels, @"/rr:Relationships");
            xRels.AppendChild(xCopy);

            XmlDocWriteToFile(RootWordRels, @"word/_rels/document.xml.rels");

            return uniqueId;
        }

        //utilita pro kopirovani souboru
        public byte[] GetFileContent(string name)
        {
            // Reads the whole part into memory; File.Open with only a mode opens for reading and
            // writing without sharing, so the file must not be held open elsewhere.
            BinaryReader br = new BinaryReader(File.Open(GetWordPartPath(name), FileMode.Open));
            byte[] fileData = br.ReadBytes((int)br.BaseStream.Length);
            br.Close();
            return fileData;
        }

        private string GetWordPartPath(string name)
        {
            string baseDir = Path.GetFullPath(TempDirName + @"/word/");
            string fullPath = Path.GetFullPath(TempDirName + @"/word/" + name);
            // The full path, compared without regard to case, must start with this package's word
            // folder or ArgumentException is thrown: media/image1.png passes, ../docProps/app.xml
            // does not.
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Part name points outside of the word folder.", "name");
            }

            return fullPath;
        }

        /// <summary>
        /// Creates word/wordSubfolder on demand and writes data to a new file there; CreateNew
        /// throws if the file already exists.
        /// </summary>
        private void SaveFileContent(string name, string wordSubfolder, byte[] data)
        {
            var folder = new DirectoryInfo(TempDirName + @"/word/" + wordSubfolder);
            if (!folder.Exists)
            {
                folder.Create();
            }

            BinaryWriter bw = new BinaryWriter(
                    File.Open(TempDirName + @"/word/" + wordSubfolder + @"/" + name, FileMode.CreateNew));
            bw.Write(data);
            bw.Flush();
            bw.Close();
        }

        /// <summary>
        /// Zapise do zip documenu document.xml.rels relaci 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="target"></param>
        private void AddWordRel(string id, string type, string target)
        {
            // Appends a Relationship with Id, Type and Target attributes to the main relationship
            // part and writes that part to disk at once, so the relationship is saved
            // independently of WriteData.
            XmlNode xMainNode = XmlDocSelectSingleNode(RootWordRels, "/rr:Relationships");

            XmlElement xEl = RootWordRels.CreateElement("Relationship", NS_RR);
            XmlAttribute a = RootWordRels.CreateAttribute("Id");
            a.Value = id;
            xEl.Attributes.Append(a);
            a = RootWordRels.CreateAttribute("Type");
            a.Value = type;
            xEl.Attributes.Append(a);
            a = RootWordRels.CreateAttribute("Target");
            a.Value = target;
            xEl.Attributes.Append(a);

            xMainNode.AppendChild(xEl);
            XmlDocWriteToFile(RootWordRels, @"word/_rels/document.xml.rels");
        }

        /// <summary>
        /// Writes footers and headers back under the part names found at the same content-type
        /// index they were loaded from, then the main document. Relationship and footnote parts are
        /// not written here; the copy helpers save them as they change.
        /// </summary>
        protected override void WriteData()
        {
            // add footers
            for (int i = 0; i < XdFooters.Length; i++)
            {
                XmlDocWriteToFile(XdFooters[i], GetFooterFN(i));
            }

            for (int i = 0; i < XdHeaders.Length; i++)
            {
                XmlDocWriteToFile(XdHeaders[i], GetHeaderFN(i));
            }

            //document
            XmlDocWriteToFile(XdDocument, GetDocumentFN());
        }
    }
}
