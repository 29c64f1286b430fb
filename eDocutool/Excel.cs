/*
 * Fills an .xlsx template sheet by copying ranges of its rows to the bottom of an output sheet and
 * then replacing #Name# markers in the copied cells, shapes, WordArt, SmartArt, pictures and
 * hyperlinks. Selecting a sheet takes its rows, merges, hyperlinks, row breaks and anchored
 * drawings out into template lists and leaves the sheet empty. Each Append copies one row range,
 * with its merges, drawings and links, shifted down to nextRow, and makes those copies the current
 * block. The set* methods search only that block, except setHeaderFooterTextData, which works on
 * the whole sheet. Calls go: startPage, a sheet selection, blocks with their set* calls,
 * saveSheet, then endPage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace eDocutool
{
    /// <summary>
    /// Builds a sheet from the rows of a template sheet: pages (setAddPage) or header, detail
    /// lines and footer (selectSheetWithWriteLine), then fills the #Name# markers of the block
    /// added last. Each set* call replaces the first remaining marker in reading order and
    /// returns false when none is left.
    /// </summary>
    public class Excel
    {
        static readonly XNamespace S = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        static readonly XNamespace Xdr = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
        static readonly XNamespace A = Package.A;
        /// <summary>
        /// Worksheet child elements in the order the SpreadsheetML schema requires; Ensure uses it
        /// to place an element it has to create.
        /// </summary>
        static readonly string[] SheetOrder = { "sheetPr", "dimension", "sheetViews", "sheetFormatPr", "cols", "sheetData",
            "sheetCalcPr", "sheetProtection", "protectedRanges", "scenarios", "autoFilter", "sortState", "dataConsolidate",
            "customSheetViews", "mergeCells", "phoneticPr", "conditionalFormatting", "dataValidations", "hyperlinks",
            "printOptions", "pageMargins", "pageSetup", "headerFooter", "rowBreaks", "colBreaks", "customProperties",
            "cellWatches", "ignoredErrors", "smartTags", "drawing" };
        /// <summary>The most manual row breaks a sheet holds.</summary>
        const int RowBreakMax = 1026;

        /// <summary>
        /// Empty until endPage sets it to the full path of the saved file.
        /// </summary>
        public string OutFilePath = "";
        /// <summary>
        /// Set by setAddPage when a page is appended without its break because RowBreakMax breaks
        /// are already held; each sheet selection resets it.
        /// </summary>
        public bool row_break_max_over = false;

        private Package package;
        private string sheetPart;
        private string drawingPart;
        private XElement worksheet;
        private XElement sheetData;
        private XElement drawing;
        /// <summary>
        /// strings mirrors the si entries by index so that CellText can resolve a shared-string
        /// index; SetText appends to both to keep the indexes aligned.
        /// </summary>
        private XElement sst;
        private List<string> strings;

        /// <summary>
        /// Filled once per sheet selection and only read afterwards: each Append copies from them.
        /// </summary>
        private List<XElement> templateRows;
        private List<string> templateMerges;
        private List<XElement> templateAnchors;
        private List<XElement> templateLinks;
        private int templateLastRow;
        private int detailStartRow;
        private int detailEndRow;

        /// <summary>
        /// These collect across all blocks and reach the sheet only in saveSheet.
        /// </summary>
        private List<string> merges;
        private List<int> breaks;
        private List<XElement> links;
        /// <summary>
        /// The 1-based output row where the next block starts.
        /// </summary>
        private int nextRow;
        private int pageCount;
        /// <summary>
        /// Replaced by each Append, so markers left in earlier blocks can no longer be set.
        /// </summary>
        private List<XElement> blockRows;
        private List<XElement> blockAnchors;
        private List<XElement> blockLinks;
        /// <summary>
        /// Pictures that already got an image, so repeated setPicData calls with the same name fill
        /// successive pictures.
        /// </summary>
        private HashSet<XElement> boundPictures;

        public void startPage(string xlsxPath)
        {
            package = new Package(xlsxPath);
        }

        public void selectSheet(string sheet)
        {
            selectSheetWithWriteLine(sheet, 0, 0);
        }

        /// <summary>
        /// Rows startRow..endRow (1-based) of the template sheet are the detail line, the rows
        /// above the header and the rows below the footer. The output sheet starts empty.
        /// </summary>
        public void selectSheetWithWriteLine(string sheet, int startRow, int endRow)
        {
            // The sheet is found by its display name; its r:id, resolved through the workbook's
            // relationships, gives the worksheet part.
            XElement entry = package.Xml("xl/workbook.xml").Root.Element(S + "sheets").Elements(S + "sheet")
                .FirstOrDefault(e => (string)e.Attribute("name") == sheet);
            if (entry == null)
                throw new FieldAccessException("Sheet not found: " + sheet);
            sheetPart = package.Target("xl/workbook.xml", (string)entry.Attribute(Package.R + "id"));
            worksheet = package.Xml(sheetPart).Root;
            sheetData = worksheet.Element(S + "sheetData");
            // Rows are taken out before sheetData is emptied; they stay as detached elements that
            // serve only as copy sources.
            templateRows = sheetData.Elements(S + "row").ToList();
            sheetData.RemoveNodes();
            // An empty template gives 0, so setAddPage and setFooter then append no rows.
            templateLastRow = templateRows.Select(RowNumber).DefaultIfEmpty(0).Max();
            // Take removes the whole element from the sheet; merges are kept as ref strings, the
            // template's row breaks are dropped, and saveSheet rebuilds all three from what the
            // blocks produced.
            templateMerges = Take("mergeCells").Select(e => (string)e.Attribute("ref")).ToList();
            templateLinks = Take("hyperlinks");
            Take("rowBreaks");

            XElement drawingRef = worksheet.Element(S + "drawing");
            drawingPart = drawingRef == null ? null : package.Target(sheetPart, (string)drawingRef.Attribute(Package.R + "id"));
            drawing = drawingPart == null ? null : package.Xml(drawingPart).Root;
            // Only anchors with xdr:from move with rows; they leave the drawing so it starts
            // without them, while anchors without xdr:from stay where they are.
            templateAnchors = drawing == null ? new List<XElement>()
                : drawing.Elements().Where(e => e.Element(Xdr + "from") != null).ToList();
            templateAnchors.ForEach(e => e.Remove());

            string sstPart = package.TargetOfType("xl/workbook.xml", "/sharedStrings");
            sst = sstPart == null ? null : package.Xml(sstPart).Root;
            // Phonetic (rPh) runs are left out so the text matches what the cell shows and marker
            // comparisons work on it.
            strings = sst == null ? new List<string>() : sst.Elements(S + "si")
                .Select(si => string.Concat(si.Descendants(S + "t").Where(t => t.Parent.Name != S + "rPh").Select(t => t.Value))).ToList();

            detailStartRow = startRow;
            detailEndRow = endRow;
            merges = new List<string>();
            breaks = new List<int>();
            links = new List<XElement>();
            nextRow = 1;
            pageCount = 0;
            row_break_max_over = false;
            boundPictures = new HashSet<XElement>();
            blockRows = new List<XElement>();
            blockAnchors = new List<XElement>();
            blockLinks = new List<XElement>();
        }

        /// <summary>Appends one copy of the template; from the second page on, a manual row break comes first.</summary>
        public void setAddPage()
        {
            if (pageCount > 0)
            {
                // The break goes after the last row written so far: with a 40-row template the
                // second page starts at nextRow 41, so the break is at 40.
                if (breaks.Count < RowBreakMax) breaks.Add(nextRow - 1);
                else row_break_max_over = true;
            }
            pageCount++;
            Append(1, templateLastRow);
        }

        /// <summary>
        /// With startRow 5, endRow 6 and a 10-row template, the header is rows 1–4, each setAddLine
        /// adds rows 5–6, and the footer is rows 7–10.
        /// </summary>
        public void setHeader() { Append(1, detailStartRow - 1); }

        public void setAddLine() { Append(detailStartRow, detailEndRow); }

        public void setFooter() { Append(detailEndRow + 1, templateLastRow); }

        public bool setFieldData(string name, string value)
        {
            // Only a cell whose whole text is the marker matches; numeric cells never do, since
            // CellText gives null for them.
            XElement cell = BlockCells().FirstOrDefault(c => CellText(c) == Marker(name));
            if (cell == null) return false;
            SetText(cell, value);
            return true;
        }

        public bool setFieldData(string name, decimal value)
        {
            // The invariant culture keeps "." as the decimal separator; the cell becomes a number
            // cell and its existing style decides how it shows.
            return SetNumber(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public bool setFieldData(string name, DateTime value)
        {
            // Dates are stored as OLE Automation serial numbers (2000-01-01 is 36526), so the cell
            // needs a date format to show a date.
            return SetNumber(name, value.ToOADate().ToString(CultureInfo.InvariantCulture));
        }

        public bool setTextData(string name, string value)
        {
            // The marker may sit anywhere in the text and only its first occurrence changes: "No.
            // #Id#/#Id#" with 7 gives "No. 7/#Id#".
            XElement cell = BlockCells().FirstOrDefault(c => Contains(CellText(c), name));
            if (cell == null) return false;
            SetText(cell, Package.ReplaceOnce(CellText(cell), Marker(name), value));
            return true;
        }

        public bool setShapeTextData(string name, string value)
        {
            // Plain shapes are those whose text body has no prstTxWarp; a marker split across runs
            // is still found by ReplaceInRuns.
            return Package.ReplaceFirst(BlockShapes(false).SelectMany(Package.DrawingParagraphs), Marker(name), value);
        }

        public bool setWordArtTextData(string name, string value)
        {
            return Package.ReplaceFirst(BlockShapes(true).SelectMany(Package.DrawingParagraphs), Marker(name), value);
        }

        public bool setSmartArtTextData(string name, string value)
        {
            // Any stops at the first diagram of the block, in anchor order, whose data part held
            // the marker.
            return BlockDiagrams().Any(d => package.ReplaceInDiagram(drawingPart, d, Marker(name), value));
        }

        /// <summary>Puts the image into the next picture named (or described) name, as a new media part.</summary>
        public bool setPicData(string name, string imageFilePath)
        {
            // Anchors are searched in the row-then-column order Append gave them, skipping
            // pictures already filled.
            XElement pic = blockAnchors.SelectMany(a => a.Descendants(Xdr + "pic")).FirstOrDefault(p => !boundPictures.Contains(p)
                && p.Descendants(Xdr + "cNvPr").Any(n => (string)n.Attribute("name") == name || (string)n.Attribute("descr") == name));
            if (pic == null) return false;
            XElement blip = pic.Descendants(A + "blip").First();
            // The new relationship copies the picture's current one and points at a new media
            // part, so other copies of the picture keep the template image.
            XElement like = package.Relationship(drawingPart, (string)blip.Attribute(Package.R + "embed"));
            blip.SetAttributeValue(Package.R + "embed", package.AddRelationship(drawingPart, like, package.AddMedia("xl/media/", imageFilePath)));
            boundPictures.Add(pic);
            return true;
        }

        /// <summary>Replaces #Name# in the address (target or location) of the next hyperlink of the block.</summary>
        public bool setLinkURLData(string name, string url)
        {
            foreach (XElement link in blockLinks)
            {
                // A link with r:id is matched on its relationship Target first; otherwise, or when
                // the Target lacks the marker, on its location attribute.
                XElement rel = link.Attribute(Package.R + "id") == null ? null : package.Relationship(sheetPart, (string)link.Attribute(Package.R + "id"));
                XAttribute address = rel != null && Contains((string)rel.Attribute("Target"), name) ? rel.Attribute("Target") : link.Attribute("location");
                if (address != null && Contains(address.Value, name))
                {
                    address.Value = Package.ReplaceOnce(address.Value, Marker(name), url);
                    return true;
                }
            }
            return false;
        }

        /// <summary>Header and footer texts belong to the sheet, not to a block.</summary>
        public bool setHeaderFooterTextData(string name, string value)
        {
            // Header and footer elements are not copied per block, so each call fills the first
            // element of headerFooter still holding the marker.
            XElement text = worksheet.Element(S + "headerFooter") == null ? null
                : worksheet.Element(S + "headerFooter").Elements().FirstOrDefault(e => Contains(e.Value, name));
            if (text == null) return false;
            text.Value = Package.ReplaceOnce(text.Value, Marker(name), value);
            return true;
        }

        /// <summary>Every #Name# left in the current block becomes empty.</summary>
        public void setFieldDataClear(string name)
        {
            // The cells are listed before any is changed; a cell that is just the marker becomes
            // empty, and otherwise every occurrence in it is removed.
            foreach (XElement cell in BlockCells().Where(c => Contains(CellText(c), name)).ToList())
                ClearMarker(cell, name);
            // Repeats until no shape or WordArt paragraph of the block holds the marker.
            while (Package.ReplaceFirst(BlockShapes(false).Concat(BlockShapes(true)).SelectMany(Package.DrawingParagraphs), Marker(name), "")) { }
            foreach (XElement diagram in BlockDiagrams())
                while (package.ReplaceInDiagram(drawingPart, diagram, Marker(name), "")) { }
        }

        /// <summary>Every row of the current block still holding #Name# is hidden and its marker cleared.</summary>
        public void setRowHiddenAll(string name)
        {
            foreach (XElement cell in BlockCells().Where(c => Contains(CellText(c), name)).ToList())
            {
                // The hidden flag goes on the row, so several matching cells hide the same row
                // once.
                cell.Parent.SetAttributeValue("hidden", "1");
                ClearMarker(cell, name);
            }
        }

        /// <summary>Writes the built rows, merges, breaks, links and dimension into the sheet.</summary>
        public void saveSheet(string sheet)
        {
            List<XElement> cells = sheetData.Descendants(S + "c").ToList();
            // Column and row maxima are taken separately: cells D3 and B7 give A1:D7; a sheet with
            // no cells gives A1:A1.
            string last = cells.Count == 0 ? "A1" : ColumnName(cells.Max(c => ColumnNumber((string)c.Attribute("r")))) + cells.Max(c => RowNumber(c.Parent));
            Ensure("dimension").SetAttributeValue("ref", "A1:" + last);
            if (merges.Count > 0)
                Ensure("mergeCells").Add(new XAttribute("count", merges.Count), merges.Select(m => new XElement(S + "mergeCell", new XAttribute("ref", m))));
            if (links.Count > 0)
                Ensure("hyperlinks").Add(links);
            if (breaks.Count > 0)
                Ensure("rowBreaks").Add(new XAttribute("count", breaks.Count), new XAttribute("manualBreakCount", breaks.Count),
                    breaks.Select(b => new XElement(S + "brk", new XAttribute("id", b), new XAttribute("max", 16383), new XAttribute("man", 1))));
        }

        public void endPage(string path)
        {
            package.Save(path);
            OutFilePath = Path.GetFullPath(path);
        }

        /// <summary>Appends template rows first..last below what is there, with their merges, drawings and links.</summary>
        private void Append(int first, int last)
        {
            // Maps template rows to output rows: with nextRow 12 and first 5 the offset is 7, so
            // row 5 becomes 12 and row 6 becomes 13.
            int offset = nextRow - first;
            blockRows = new List<XElement>();
            foreach (XElement row in templateRows.Where(r => RowNumber(r) >= first && RowNumber(r) <= last))
            {
                XElement copy = new XElement(row);
                // Both the row's r and every cell's r must change; the cell keeps its column
                // letters with the new row number.
                copy.SetAttributeValue("r", RowNumber(row) + offset);
                foreach (XElement c in copy.Elements(S + "c"))
                    c.SetAttributeValue("r", ColumnName(ColumnNumber((string)c.Attribute("r"))) + (RowNumber(row) + offset));
                sheetData.Add(copy);
                blockRows.Add(copy);
            }
            // A merge belongs to the block when its top-left cell lies in the range; both corners
            // move by the offset.
            foreach (string merge in templateMerges.Where(m => InRows(RowOf(m.Split(':')[0]), first, last)))
                merges.Add(string.Join(":", merge.Split(':').Select(a => ColumnName(ColumnNumber(a)) + (RowOf(a) + offset))));

            blockAnchors = new List<XElement>();
            // The xdr:from row is 0-based, hence the +1 before comparing with 1-based template
            // rows.
            foreach (XElement anchor in templateAnchors.Where(a => InRows(AnchorRow(a) + 1, first, last)))
            {
                XElement copy = new XElement(anchor);
                // An anchor without xdr:to is skipped by the null filter, so only existing row
                // positions shift.
                foreach (XElement row in new[] { copy.Element(Xdr + "from"), copy.Element(Xdr + "to") }.Where(e => e != null).Select(e => e.Element(Xdr + "row")))
                    row.Value = (int.Parse(row.Value) + offset).ToString();
                // Each copied SmartArt gets its own data and drawing parts, so filling one copy
                // leaves the others unchanged.
                foreach (XElement relIds in copy.Descendants(Package.Dgm + "relIds"))
                    package.CopyDiagram(drawingPart, relIds);
                drawing.Add(copy);
                blockAnchors.Add(copy);
            }
            // Top row first, then left column, so set* calls fill shapes and pictures in reading
            // order.
            blockAnchors = blockAnchors.OrderBy(AnchorRow).ThenBy(a => int.Parse(a.Element(Xdr + "from").Element(Xdr + "col").Value)).ToList();

            blockLinks = new List<XElement>();
            foreach (XElement link in templateLinks.Where(l => InRows(RowOf((string)l.Attribute("ref")), first, last)))
            {
                XElement copy = new XElement(link);
                copy.SetAttributeValue("ref", string.Join(":", ((string)link.Attribute("ref")).Split(':').Select(a => ColumnName(ColumnNumber(a)) + (RowOf(a) + offset))));
                // A link with a relationship gets a new one with the same target, so changing one
                // copy's address leaves the other copies alone.
                if (link.Attribute(Package.R + "id") != null)
                {
                    XElement rel = package.Relationship(sheetPart, (string)link.Attribute(Package.R + "id"));
                    copy.SetAttributeValue(Package.R + "id", package.AddRelationship(sheetPart, rel, (string)rel.Attribute("Target")));
                }
                links.Add(copy);
                blockLinks.Add(copy);
            }
            // ColumnNumber reads only the leading letters, so "B3:D3" sorts by column B.
            blockLinks = blockLinks.OrderBy(l => RowOf((string)l.Attribute("ref"))).ThenBy(l => ColumnNumber((string)l.Attribute("ref"))).ToList();

            // Advances by the size of the range even where the template has no row element, so
            // empty rows keep their space: range 5..6 adds 2.
            nextRow += last - first + 1;
        }

        private IEnumerable<XElement> BlockCells()
        {
            return blockRows.SelectMany(r => r.Elements(S + "c"));
        }

        /// <summary>The text bodies of the block's shapes: WordArt (warped text) or plain shapes.</summary>
        private IEnumerable<XElement> BlockShapes(bool wordArt)
        {
            return blockAnchors.SelectMany(a => a.Descendants(Xdr + "sp"))
                .Where(sp => sp.Element(Xdr + "txBody") != null && sp.Element(Xdr + "txBody").Descendants(A + "prstTxWarp").Any() == wordArt)
                .Select(sp => sp.Element(Xdr + "txBody"));
        }

        private IEnumerable<XElement> BlockDiagrams()
        {
            return blockAnchors.SelectMany(a => a.Descendants(Package.Dgm + "relIds")).ToList();
        }

        private bool SetNumber(string name, string number)
        {
            XElement cell = BlockCells().FirstOrDefault(c => CellText(c) == Marker(name));
            if (cell == null) return false;
            SetValue(cell, null, number);
            return true;
        }

        private void ClearMarker(XElement cell, string name)
        {
            // A cell that is only the marker loses its value; otherwise every occurrence of the
            // marker in its text is removed.
            if (CellText(cell) == Marker(name)) SetValue(cell, null, null);
            else SetText(cell, CellText(cell).Replace(Marker(name), ""));
        }

        /// <summary>Writes text into the shared-string table and points the cell at it; the cell keeps its style.</summary>
        private void SetText(XElement cell, string text)
        {
            // Each call appends a new entry without reusing an equal one; with 12 strings already
            // in the table the cell gets index 12.
            sst.Add(new XElement(S + "si", new XElement(S + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), text)));
            strings.Add(text);
            sst.SetAttributeValue("count", strings.Count);
            sst.SetAttributeValue("uniqueCount", strings.Count);
            SetValue(cell, "s", (strings.Count - 1).ToString());
        }

        private static void SetValue(XElement cell, string type, string value)
        {
            // A null type removes the t attribute, making a number cell; only the children are
            // replaced, so the style attribute stays, and a null value leaves an empty styled
            // cell.
            cell.SetAttributeValue("t", type);
            cell.Elements().Remove();
            if (value != null) cell.Add(new XElement(S + "v", value));
        }

        private string CellText(XElement cell)
        {
            switch ((string)cell.Attribute("t"))
            {
                // A shared-string cell holds an index into the table.
                case "s": return strings[int.Parse(cell.Element(S + "v").Value)];
                case "inlineStr": return string.Concat(cell.Descendants(S + "t").Select(t => t.Value));
                default: return null;
            }
        }

        /// <summary>Takes a sheet element's children out of the template, so the output starts without them.</summary>
        private List<XElement> Take(string element)
        {
            XElement e = worksheet.Element(S + element);
            if (e == null) return new List<XElement>();
            e.Remove();
            // The children come from the detached element, so they no longer belong to the sheet.
            return e.Elements().ToList();
        }

        /// <summary>The sheet element of that name, inserted in schema order when missing.</summary>
        private XElement Ensure(string element)
        {
            XElement e = worksheet.Element(S + element);
            if (e != null) return e;
            e = new XElement(S + element);
            // New elements go after the last existing element that comes earlier in SheetOrder:
            // mergeCells in a sheet with sheetData and pageMargins lands after sheetData, and
            // names not in SheetOrder are ignored.
            XElement before = worksheet.Elements().LastOrDefault(x => Array.IndexOf(SheetOrder, x.Name.LocalName) >= 0
                && Array.IndexOf(SheetOrder, x.Name.LocalName) < Array.IndexOf(SheetOrder, element));
            if (before == null) worksheet.AddFirst(e);
            else before.AddAfterSelf(e);
            return e;
        }

        private static string Marker(string name) { return "#" + name + "#"; }

        private static bool Contains(string text, string name) { return text != null && text.Contains(Marker(name)); }

        private static bool InRows(int row, int first, int last) { return row >= first && row <= last; }

        private static int RowNumber(XElement row) { return int.Parse((string)row.Attribute("r")); }

        private static int AnchorRow(XElement anchor) { return int.Parse(anchor.Element(Xdr + "from").Element(Xdr + "row").Value); }

        /// <summary>
        /// Only the digits count: "$C$12" gives 12.
        /// </summary>
        private static int RowOf(string address) { return int.Parse(new string(address.Where(char.IsDigit).ToArray())); }

        private static int ColumnNumber(string address)
        {
            // Leading letters in base 26 with A as 1: "AB12" gives 1*26+2 = 28; lower case is
            // accepted.
            return address.TakeWhile(char.IsLetter).Aggregate(0, (n, ch) => n * 26 + char.ToUpperInvariant(ch) - 'A' + 1);
        }

        private static string ColumnName(int number)
        {
            string name = "";
            // The inverse of ColumnNumber: 28 gives (27 % 26) = 1, "B", then (27 / 26) = 1, "A",
            // so "AB".
            for (; number > 0; number = (number - 1) / 26) name = (char)('A' + (number - 1) % 26) + name;
            return name;
        }
    }
}
