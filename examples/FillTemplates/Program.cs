/*
 * Builds a Word document and a spreadsheet from the templates folder beside the executable, then
 * writes each result's bytes to out.docx and out.xlsx in the single folder given as argument. The
 * DOCX and XLSX objects share one new temporary folder, which is deleted with its contents only
 * after both files are written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using cz.belletix.OpenXML.LibXLSX;

namespace FillTemplates
{
    /// <summary>
    /// Fills templates/Example.docx and templates/Example.xlsx and writes out.docx and out.xlsx into the given folder.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Any other argument count, zero or two or more, prints usage to standard error and
            // exits with code 1 before any folder is created.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: FillTemplates OUTPUT_FOLDER");
                return 1;
            }

            string strTemplates = Path.Combine(AppContext.BaseDirectory, "templates");
            string strTemp = Directory.CreateTempSubdirectory("FillTemplates").FullName;
            // Creates the output folder and any missing parents; a folder that already exists is
            // left as is.
            Directory.CreateDirectory(args[0]);

            DOCX oDocx = new DOCX(strTemp, strTemplates, "Example.docx");
            oDocx.Substitute(new Dictionary<string, string> { { "NAME", "Jan Novák" } });
            oDocx.AddText("TEXT", "Thank you for your order.", "It holds these items:");
            oDocx.DeletePlaceMark("TEXT");
            // Two string columns, Item and Price, and three rows are passed whole to AddTable.
            DataTable oItems = new DataTable();
            oItems.Columns.Add("Item");
            oItems.Columns.Add("Price");
            oItems.Rows.Add("Paper", "120 CZK");
            oItems.Rows.Add("Pencil", "15 CZK");
            oItems.Rows.Add("Ink", "80 CZK");
            oDocx.AddTable("ITEMS", "TABLE", oItems, true);
            oDocx.DeleteTableTemplate("ITEMS");
            oDocx.DeletePlaceMark("TABLE");
            File.WriteAllBytes(Path.Combine(args[0], "out.docx"), oDocx.GetOpenXMLFile());

            XLSX oXlsx = new XLSX(strTemp, strTemplates, "Example.xlsx");
            // Row 1 gets the three headers, and rows 2 and 3 get string, double and DateTime
            // values, each passed with a trailing string argument.
            oXlsx.WriteCell("Data", "A", 1, "Item", "Bold");
            oXlsx.WriteCell("Data", "B", 1, "Price", "Bold");
            oXlsx.WriteCell("Data", "C", 1, "Ordered", "Bold");
            oXlsx.WriteCell("Data", "A", 2, "Paper", "Text");
            oXlsx.WriteCell("Data", "B", 2, 120.5, "Number");
            oXlsx.WriteCell("Data", "C", 2, new DateTime(2026, 12, 10), "Date");
            oXlsx.WriteCell("Data", "A", 3, "Twice", "Text");
            oXlsx.WriteCell("Data", "B", 3, "=B2*2", "Number");
            File.WriteAllBytes(Path.Combine(args[0], "out.xlsx"), oXlsx.GetOpenXMLFile());

            // This runs last because both objects were constructed over this folder.
            Directory.Delete(strTemp, true);
            Console.WriteLine("Wrote out.docx and out.xlsx to " + args[0]);
            return 0;
        }
    }
}
