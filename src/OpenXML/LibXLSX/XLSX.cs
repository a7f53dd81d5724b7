/*
 * Edits a spreadsheet package made from a template by changing its OpenXML parts in memory. The
 * constructor loads the shared strings, the workbook, the workbook relationships and each
 * worksheet through the base class. A worksheet named Styles works as a style palette: a cell
 * whose text is a style name carries the format that written cells copy through its s attribute,
 * and the sheet is kept in memory but removed from the package. WriteCell checks its arguments,
 * keeps rows and cells ordered and gets each cell from CreateCell, which adds new text to the
 * shared strings. Sheet file names are resolved through workbook relationships, and WriteData
 * saves the edited documents back.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace cz.belletix.OpenXML.LibXLSX
{
    /**
    * Class to write to an OpenXML Excel file
    */
    public class XLSX : OpenXML
    {
        /// <summary>
        /// Main SpreadsheetML namespace, bound to the main prefix in GetOpenXmlNs and used when
        /// creating sheet, cell, row and shared-string elements.
        /// </summary>
        public const string NS_MAIN = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        /// <summary>
        /// Maps shared-string text to its zero-based position in the sst part, kept as a string
        /// because it is written straight into a cell's v element; when a text occurs twice, the
        /// later position wins.
        /// </summary>
        protected Dictionary<string, string> SdSharedStrings = new Dictionary<string, string>();
        /// <summary>
        /// Worksheet XML by sheet name; edits stay in memory until WriteData saves them.
        /// </summary>
        protected Dictionary<string, XmlDocument> DicSheets = new Dictionary<string, XmlDocument>(3);
        /// <summary>
        /// Style name to its template cell in the Styles sheet, or null when none exists; misses
        /// are cached as null too, so each name is searched at most once.
        /// </summary>
        protected Dictionary<string, XmlNode> StyleCache = new Dictionary<string, XmlNode>();
        /// <summary>
        /// In-memory shared strings, Styles sheet, workbook and workbook relationships; WriteData
        /// writes all of them back except XdStyles.
        /// </summary>
        protected XmlDocument XdShared, XdStyles, Workbook, WorkBookRels;

        /**
        * constructor
        * @param string TemporaryDir  path to the temporary directory
        * @param string TemplateDir   path to the template directory
        * @param string TemplateName  name of the template
        */
        public XLSX(string TemporaryDir, string TemplateDir, string TemplateName) : base(TemporaryDir, TemplateDir, TemplateName)
        {
            // init shared strings
            XdShared = this.XmlFile(this.GetSharedStringFN());
            // The position of each si element is its shared-string index, so i is the number that
            // cells of type s refer to.
            XmlNodeList nlShared = this.XmlDocSelectNodes(XdShared, "/main:sst/main:si");
            for (int i = 0; i < nlShared.Count; i++)
            {
                XmlElement t = nlShared[i]["t"];
                if (t != null)
                {
                    SdSharedStrings[t.InnerText] = i.ToString();
                }
                else   // in shared strings there can be elements without the t node if they contain a rich text, in this case we just index them by the inner text
                {
                    SdSharedStrings[nlShared[i].InnerText] = i.ToString();
                }
            }
            // The workbook and its rels are loaded before any sheet, because GetSpreadSheetFN
            // resolves each sheet's file through them.
            Workbook = this.XmlFile(this.GetWorkBookFN());
            WorkBookRels = this.XmlFile(this.GetWorkBookRelsFN());
            XmlNodeList nlSheets = this.XmlDocSelectNodes(Workbook, "/main:workbook/main:sheets/main:sheet");
            foreach (XmlNode n in nlSheets)
            {
                string sheetName = n.Attributes["name"].Value;
                DicSheets[sheetName] = this.XmlFile(this.GetSpreadSheetFN(sheetName));
            }
            // A Styles sheet is required, since it holds the cells whose formats FindStyle looks
            // up by name.
            if (!DicSheets.ContainsKey("Styles"))
            {
                throw (new System.Exception("Nenalezen list Styles"));
            }
            XdStyles = DicSheets["Styles"];
            // XdStyles keeps the Styles XML, so style lookups still work after DeleteSheet removes
            // the sheet from DicSheets, deletes its file and drops its workbook references.
            this.DeleteSheet("Styles");
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name not in DicSheets, which includes Styles once the
        /// constructor has removed it.
        /// </summary>
        public XmlDocument GetSheet(string sheetName)
        {
            return DicSheets[sheetName];
        }
        /// <summary>
        /// Only adds the XML in memory, and Dictionary.Add throws on a name already present; the
        /// workbook entry and relationship are created when WriteData asks GetSpreadSheetFN for the
        /// new sheet's file name.
        /// </summary>
        public void AddSheet(string sheetName, XmlDocument doc)
        {
            DicSheets.Add(sheetName, doc);
        }

        /// <summary>
        /// Takes the shared-strings part name from the override with that content type in the
        /// content-types document.
        /// </summary>
        private string GetSharedStringFN()
        {
            return this.XmlDocSelectString(this.RootContentTypes, "/ct:Types/ct:Override[@ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml\"]/@PartName");
        }
        private string GetWorkBookFN()
        {
            return this.XmlDocSelectString(this.RootContentTypes, "/ct:Types/ct:Override[@ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"]/@PartName");
        }
        /// <summary>
        /// Example: part /xl/workbook.xml gives /xl/_rels/workbook.xml.rels.
        /// </summary>
        private string GetWorkBookRelsFN()
        {
            return this.GetRelationFN(this.GetWorkBookFN());
        }
        /// <summary>
        /// Order matters: the file name is resolved while the sheet's workbook entry still exists,
        /// since GetSpreadSheetFN would otherwise create a new entry, and the r:id is read before
        /// that entry is deleted.
        /// </summary>
        public void DeleteSheet(string sheetName)
        {
            DicSheets.Remove(sheetName);
            string sheetFN = this.GetSpreadSheetFN(sheetName);
            this.DeleteSingleFile(sheetFN);
            try
            {
                // can lead to "Cannot delete file" error, if trying to delete the same file in a loop, e.g. when renaming the worksheet files to avoid gaps in numbers
                this.DeleteSingleFile(this.GetRelationFN(sheetFN));
            }
            catch (Exception)
            {
            }

            // remove references
            string rid = this.XmlDocSelectString(Workbook, "/main:workbook/main:sheets/main:sheet[@name=\"" + sheetName + "\"]/@r:id");
            this.XmlDocDeleteSingleNode(WorkBookRels, "/rr:Relationships/rr:Relationship[@Id=\"" + rid + "\"]");
            this.XmlDocDeleteSingleNode(Workbook, "/main:workbook/main:sheets/main:sheet[@name=\"" + sheetName + "\"]");
        }
        /// <summary>
        /// Resolves a sheet name to its package path through the sheet's r:id and the Target of the
        /// matching workbook relationship, prefixed with xl/. An unknown name is registered first,
        /// so the lookup changes Workbook and WorkBookRels rather than failing.
        /// </summary>
        private string GetSpreadSheetFN(string SheetName)
        {
            XmlNode nod = this.XmlDocSelectSingleNode(Workbook, "/main:workbook/main:sheets/main:sheet[@name=\"" + SheetName + "\"]");
            if (nod == null)
            {
                // construct new sheet record and add refereces
                nod = Workbook.CreateElement("sheet", XLSX.NS_MAIN);
                XmlAttribute att = Workbook.CreateAttribute("name");
                att.Value = SheetName;
                nod.Attributes.Append(att);
                XmlAttribute attId = Workbook.CreateAttribute("sheetId");
                XmlNodeList nlSheets = this.XmlDocSelectNodes(Workbook, "/main:workbook/main:sheets/main:sheet");
                int iMaxSheetId = 0;
                foreach (XmlNode n in nlSheets)
                {
                    iMaxSheetId = Math.Max(Int32.Parse(n.Attributes["sheetId"].Value), iMaxSheetId);
                }
                // Example: existing sheetIds 1, 2 and 4 give 5, so the entry gets r:id xrId5 and
                // the relationship targets worksheets/sheet5.xml, which is returned as
                // xl/worksheets/sheet5.xml.
                iMaxSheetId++;
                attId.Value = String.Empty + iMaxSheetId;
                nod.Attributes.Append(attId);
                XmlAttribute rid = Workbook.CreateAttribute("r:id", XLSX.NS_REL1);
                rid.Value = "xrId" + iMaxSheetId;
                nod.Attributes.Append(rid);
                XmlNode noS = this.XmlDocSelectSingleNode(Workbook, "/main:workbook/main:sheets");
                noS.AppendChild(nod);
                // create relation
                XmlNode noRel = WorkBookRels.CreateElement("Relationship", XLSX.NS_REL2);
                XmlAttribute relId = WorkBookRels.CreateAttribute("Id");
                relId.Value = rid.Value;
                noRel.Attributes.Append(relId);
                XmlAttribute relType = WorkBookRels.CreateAttribute("Type");
                relType.Value = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet";
                noRel.Attributes.Append(relType);
                XmlAttribute relTarget = WorkBookRels.CreateAttribute("Target");
                relTarget.Value = "worksheets/sheet" + iMaxSheetId + ".xml";
                noRel.Attributes.Append(relTarget);
                XmlNode noRs = WorkBookRels.DocumentElement;
                noRs.AppendChild(noRel);
            }
            // find target
            string sRid = nod.Attributes["r:id"].Value;
            string FileName = "xl/" + this.XmlDocSelectString(WorkBookRels, "/rr:Relationships/rr:Relationship[@Id=\"" + sRid + "\"]/@Target");
            return FileName;
        }
        /// <summary>
        /// Inserts _rels/ after the last slash and appends .rels, because OpenXML keeps a part's
        /// relationships in a _rels folder beside it.
        /// </summary>
        private string GetRelationFN(string FN)
        {
            int ipos = FN.LastIndexOf('/');
            ipos = ipos > 0 ? ipos : 0;
            return FN.Insert(ipos + 1, "_rels/") + ".rels";
        }
        /// <summary>
        /// A style is a cell of type s in the Styles sheet whose value is the shared-string index
        /// of the style name, and a name missing from the shared strings yields null. Example: if
        /// Header is shared string 7, the first cell with t=s and v=7 is returned.
        /// </summary>
        private XmlNode FindStyle(string StyleName)
        {
            if (!this.StyleCache.ContainsKey(StyleName))
            {
                this.StyleCache[StyleName] = !SdSharedStrings.ContainsKey(StyleName) ? null : this.XmlDocSelectSingleNode(XdStyles, "/main:worksheet/main:sheetData//main:c[@t=\"s\"][main:v=\"" + SdSharedStrings[StyleName] + "\"]");
            }
            return StyleCache[StyleName];
        }
        /// <summary>
        /// Throws unless the style and the sheet are known and the column consists of at most three
        /// letters A to Z, such as AB; a lowercase ab is rejected rather than converted.
        /// </summary>
        private void CheckParams(string styleName, string sheetName, string column)
        {
            if (!IsStyle(styleName))
            {
                throw (new System.Exception("Nezámý styl " + styleName));
            }
            if (!IsSheet(sheetName))
            {
                throw (new System.Exception("Nezámý list " + sheetName));
            }
            if ((column != column.ToUpper()) || (column.Length > 3))
            {
                throw (new System.Exception("Nezámý sloupec " + column));
            }
            foreach (char c in column.ToCharArray())
            {
                if ((c < 'A') || (c > 'Z'))
                {
                    throw (new System.Exception("Nezámý sloupec " + column));
                }
            }

        }
        public bool IsStyle(string styleName)
        {
            return this.FindStyle(styleName) != null;
        }
        /// <summary>
        /// Exact, case-sensitive match against the names in DicSheets.
        /// </summary>
        public bool IsSheet(string sheetName)
        {
            foreach (string nm in DicSheets.Keys)
            {
                if (nm == sheetName)
                {return true;}
            }
            return false;
        }

        /// <summary>
        /// Converts a 1-based column number to letters, handling up to three letters. Example: 28
        /// becomes 27, giving i1 = 0, i2 = 1 and i3 = 2, so space, A and B trim to AB; 703 gives
        /// AAA.
        /// </summary>
        public static string IntToColumn(int value)
        {
            value--; // we must start from zero because of ASCII value for 'A'
            int i1 = (value / 26 - 1) / 26; // does the column name have 3 letters?
            int i2 = (value / 26 - 1) % 26 + 1; // character for column name must be NULL if there are only 2 characters in the column name
            int i3 = (value % 26) + 1;
            char ch1 = (char)(i1 > 0 ? i1 + 64 : 32); // if there is some value the convert it to an Ascii value otherwise set it to 'space'
            char ch2 = (char)(i2 > 0 ? i2 + 64 : 32); // the same for the second 'letter'
            char ch3 = (char)(i3 + 64); // the third character is for sure in the column name so we don't need to bother about it
            return (ch1.ToString() + ch2.ToString() + ch3.ToString()).Trim();
        }

        /// <summary>
        /// Reads the letters left to right in base 26 with A = 1, after uppercasing. Example: AB
        /// gives 1 * 26 + 2 = 28. No character check is made here; CheckParams does that for
        /// WriteCell.
        /// </summary>
        public static int ColumnToInt(string value)
        {
            int ret = 0;
            value = value.ToUpper();
            for (int i = 0; i < value.Length; i++)
            {
                ret = ret * 26 + (value[i] - 64);
            }
            return ret;
        }

        /**
        * create one cell XML element
        * @param string styleName style name from the template
        * @param string sheetName
        * @param string column
        * @param integer row
        * @param mixed value can be String, Double, Int, Decimal, Datetime and DBnull. DBNull values are converted to empty string value
        * @return XmlNode
        */
        public XmlNode CreateCell(string sheetName, string column, int row, Object value, string styleName)
        {
            // Builds a detached c element for the sheet's document, and WriteCell decides where it
            // goes. The value's type picks the cell type, and the style's s attribute is copied
            // from its template cell.
            string val, type;

            // A DateTime becomes its OLE Automation serial number, so the style's number format
            // decides how it shows as a date.
            if (value is DateTime)
            {
                DateTime dVal = (DateTime)value;
                double numVal = dVal.ToOADate();
                val = numVal.ToString(CultureInfo.InvariantCulture.NumberFormat);          // to be able to write decimal numbers as well
                type = "n";     //number

            }
            else if (value is double)
            {
                double dVal = (double)value;
                // The invariant culture keeps a dot as the decimal separator, so 1.5 is written as
                // 1.5 even where the current culture would write 1,5.
                val = dVal.ToString(CultureInfo.InvariantCulture.NumberFormat);
                type = "n";     //number
            }
            else if (value is Int32)
            {
                Int32 iVal = (Int32)value;
                val = iVal.ToString(CultureInfo.InvariantCulture.NumberFormat);
                type = "n";     //number
            }
            else if (value is Decimal)
            {
                Decimal dVal = (Decimal)value;
                val = dVal.ToString(CultureInfo.InvariantCulture.NumberFormat);
                type = "n";     //number
            }
            else if (value is String)
            {
                // Leading spaces are ignored when detecting a formula.
                if (value.ToString().Trim().StartsWith("="))
                {
                    val = value.ToString();
                    type = "str";// formula result
                }
                else
                {
                    val = value.ToString();
                    type = "s";     // string    
                }
            }
            else if (value is DBNull)
            {
                // DBNull becomes the empty string and is stored as a shared string like any other
                // text.
                val = "";
                type = "s";
            }
            else
            {
                // Any other type, such as bool or long, throws.
                throw (new System.Exception("Neznamy typ dat " + value.GetType().ToString()));
            }
            XmlDocument xd = DicSheets[sheetName];
            XmlNode xn = xd.CreateElement("c", NS_MAIN);
            xn.Attributes.Append(xd.CreateAttribute("r"));
            xn.Attributes.Append(xd.CreateAttribute("t"));
            xn.Attributes["r"].Value = column + row;
            // The style must be known, as CheckParams ensures in WriteCell; a template cell
            // without an s attribute leaves the new cell on default formatting.
            XmlAttribute s = FindStyle(styleName).Attributes["s"];
            if (s != null && !string.IsNullOrEmpty(s.Value))
            {
                xn.Attributes.Append(xd.CreateAttribute("s"));
                xn.Attributes["s"].Value = s.Value;
            }
            xn.Attributes["t"].Value = type;
            switch (type)
            {
                case "n":
                case "b":
                    XmlNode xnValue = xd.CreateElement("v", NS_MAIN);
                    xnValue.InnerText = val;
                    xn.AppendChild(xnValue);
                    break;
                case "s":
                    // strings are stored in another xml file, so update that file as well
                    //<si><t xml:space="preserve">Content</t></si>
                    if (!SdSharedStrings.ContainsKey(val))
                    {
                        XmlNode xnSi = XdShared.CreateElement("si", XLSX.NS_MAIN);
                        XmlNode xnSiT = XdShared.CreateElement("t", XLSX.NS_MAIN);
                        xnSiT.InnerText = val;
                        xnSi.AppendChild(xnSiT);
                        XmlDocSelectSingleNode(XdShared, "/main:sst").AppendChild(xnSi);
                        SdSharedStrings[val] = (xnSi.ParentNode.ChildNodes.Count - 1).ToString();
                    }
                    XmlNode xnSiV = xd.CreateElement("v", XLSX.NS_MAIN);
                    xnSiV.InnerText = SdSharedStrings[val];
                    xn.AppendChild(xnSiV);
                    break;
                case "inlineStr":
                    XmlNode xnIs = xd.CreateElement("is", NS_MAIN);
                    XmlNode xnIsT = xd.CreateElement("t", NS_MAIN);
                    xnIs.AppendChild(xnIsT);
                    xn.AppendChild(xnIs);
                    break;
                case "str":
                    //<c r="A5" t="str"><f>A1*2</f></c>
                    XmlNode xnFormula = xd.CreateElement("f", NS_MAIN);
                    // Example: the value  =A1*2 trims to =A1*2 and is stored as the formula A1*2.
                    xnFormula.InnerText = val.Trim().Substring(1);
                    xn.AppendChild(xnFormula);
                    break;
            }
            return xn;
        }
        /// <summary>
        /// Adds a mergeCell with ref fromCell:toCell, such as A1:C1, and raises the mergeCells
        /// count by one, so a count of 2 becomes 3.
        /// </summary>
        public void MergeCells(string sheetName, string fromCell, string toCell)
        {
            if (!IsSheet(sheetName))
            {
                throw (new Exception("Neexistuje list " + sheetName));
            }
            XmlDocument xd = DicSheets[sheetName];
            XmlNode xnMerge = XmlDocSelectSingleNode(xd, "/main:worksheet/main:mergeCells");
            XmlAttribute xcount;
            if (xnMerge == null)
            {
                // merge is not defined yet, create it
                xnMerge = xd.CreateElement("mergeCells", NS_MAIN);
                // A new mergeCells starts at 0, so the shared increment below sets it to 1.
                xcount = xd.CreateAttribute("count");
                xcount.Value = "0";
                xnMerge.Attributes.Append(xcount);
                // mergeCells stands right after sheetData and the elements that the schema puts before it
                xd.DocumentElement.InsertAfter(xnMerge, XmlDocSelectSingleNodeNoCache(xd, "/main:worksheet/*[self::main:sheetData or self::main:sheetCalcPr or self::main:sheetProtection or self::main:protectedRanges or self::main:scenarios or self::main:autoFilter or self::main:sortState or self::main:dataConsolidate or self::main:customSheetViews][last()]"));
            }
            else
            {
                xcount = xnMerge.Attributes["count"];
            }
            xcount.Value = "" + (Int32.Parse(xcount.Value) + 1);
            XmlNode xn = xd.CreateElement("mergeCell", NS_MAIN);
            XmlAttribute xref = xd.CreateAttribute("ref");
            xref.Value = fromCell + ":" + toCell;
            xn.Attributes.Append(xref);
            xnMerge.AppendChild(xn);
        }
        /// <summary>
        /// Checks the arguments, makes sure the row exists in order, drops any existing cell at the
        /// same reference and inserts the new cell so the row's cells stay ordered by column.
        /// </summary>
        public void WriteCell(string sheetName, string column, int row, Object value, string styleName)
        {
            this.CheckParams(styleName, sheetName, column);

            XmlDocument xd = DicSheets[sheetName];
            XmlNode xnRow = XmlDocSelectSingleNode(xd, "/main:worksheet/main:sheetData/main:row[@r=" + row + "]");
            bool bRowExists = xnRow != null;
            if (!bRowExists)
            {
                xnRow = xd.CreateElement("row", NS_MAIN);
                xnRow.Attributes.Append(xd.CreateAttribute("r"));
                xnRow.Attributes["r"].Value = row.ToString();
                // Rows are kept ascending by r: the new row goes before the first row with a
                // higher number, or at the end. Example: with rows 2 and 9, row 5 goes before row
                // 9.
                XmlNode xnNextRow = XmlDocSelectSingleNode(xd, "/main:worksheet/main:sheetData/main:row[@r>" + row + "][1]");
                XmlNode xnSheetData = XmlDocSelectSingleNode(xd, "/main:worksheet/main:sheetData");
                if (xnNextRow == null)
                {
                    xnSheetData.AppendChild(xnRow);
                }
                else
                {
                    xnSheetData.InsertBefore(xnRow, xnNextRow);
                }
            }
            //ak cell existuje, odstranime
            if (bRowExists)
            {
                this.XmlDocDeleteSingleNode(xd, "/main:worksheet/main:sheetData/main:row[@r=\"" + row + "\"]/main:c[@r=\"" + column + row + "\"]");
            }
            //doplnime cell
            XmlNode nCell = this.CreateCell(sheetName, column, row, value, styleName);
            // Each cell's column is found by removing the row digits from its reference. Example:
            // in row 5 holding A5 and C5, writing B5 compares A with B (-1), then C with B (1), so
            // it is inserted before C5.
            XmlNodeList nlCell = XmlDocSelectNodes(xd, "/main:worksheet/main:sheetData/main:row[@r=\"" + row + "\"]/main:c");
            bool bFound = false;
            foreach (XmlNode nod in nlCell)
            {
                if (CompareColumns(nod.Attributes["r"].Value.Replace(row.ToString(), ""), column) > 0)
                {
                    xnRow.InsertBefore(nCell, nod);

                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                xnRow.AppendChild(nCell);
            }
        }
        /// <summary>
        /// Positive when col1 lies to the right of col2, negative when to the left and zero when
        /// equal; for example, C against A gives 2.
        /// </summary>
        public static int CompareColumns(string col1, string col2)
        {
            return ColumnToInt(col1) - ColumnToInt(col2);
        }
        /// <summary>
        /// Binds the prefixes ct, main, r and rr that this class's XPath expressions rely on.
        /// </summary>
        protected override XmlNamespaceManager GetOpenXmlNs(XmlNameTable nt)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(nt);

            nsMgr.AddNamespace("ct", XLSX.NS_CT);
            nsMgr.AddNamespace("main", XLSX.NS_MAIN);
            nsMgr.AddNamespace("r", XLSX.NS_REL1);
            nsMgr.AddNamespace("rr", XLSX.NS_REL2);

            return nsMgr;
        }

        /// <summary>
        /// Sheets are saved before the workbook and its rels because GetSpreadSheetFN may add
        /// entries there for sheets added through AddSheet; XdStyles is not saved.
        /// </summary>
        protected override void WriteData()
        {
            this.XmlDocWriteToFile(XdShared, this.GetSharedStringFN());
            foreach (string nm in this.DicSheets.Keys)
            {
                if (nm != "Styles")
                {
                    this.XmlDocWriteToFile(this.DicSheets[nm], this.GetSpreadSheetFN(nm));
                }
            }
            this.XmlDocWriteToFile(this.Workbook, this.GetWorkBookFN());
            this.XmlDocWriteToFile(this.WorkBookRels, this.GetWorkBookRelsFN());
        }
    }
}
