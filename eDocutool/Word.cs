using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace eDocutool
{
    /// <summary>
    /// Builds a document from copies of a template body (one copy a page), then replaces the
    /// markers the binder passes ("#Name#") in the page added last: in text (tables included),
    /// text boxes and shapes, WordArt, SmartArt and pictures.
    /// </summary>
    public class Word
    {
        static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        static readonly XNamespace Wps = "http://schemas.microsoft.com/office/word/2010/wordprocessingShape";
        static readonly XNamespace Wp = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
        static readonly XNamespace Mc = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        static readonly XNamespace V = "urn:schemas-microsoft-com:vml";

        public string OutFilePath = "";

        private Package package;
        private string documentPart;
        private XElement body;
        private XElement sectPr;
        private List<XElement> template;
        private List<XElement> page = new List<XElement>();
        private int pageCount;
        private HashSet<XElement> boundPictures = new HashSet<XElement>();

        /// <summary>Opens the template; the output body starts empty but for the final section properties.</summary>
        public void startPage(string docxPath)
        {
            package = new Package(docxPath);
            documentPart = package.TargetOfType("", "/officeDocument");
            body = package.Xml(documentPart).Root.Element(W + "body");
            sectPr = body.Elements(W + "sectPr").LastOrDefault();
            template = body.Elements().Where(e => e != sectPr).ToList();
            template.ForEach(e => e.Remove());
            page = new List<XElement>();
            pageCount = 0;
        }

        /// <summary>Appends one copy of the template body; from the second page on, a page break comes first.</summary>
        public void setAddPage()
        {
            if (pageCount > 0)
                Append(new XElement(W + "p", new XElement(W + "r", new XElement(W + "br", new XAttribute(W + "type", "page")))));
            pageCount++;
            page = template.Select(e => new XElement(e)).ToList();
            int id = body.Descendants(Wp + "docPr").Select(d => (int)d.Attribute("id")).DefaultIfEmpty(0).Max();
            foreach (XElement copy in page)
            {
                foreach (XElement docPr in copy.Descendants(Wp + "docPr"))
                    docPr.SetAttributeValue("id", ++id);
                foreach (XElement t in copy.Descendants(W + "t"))
                    t.SetAttributeValue(XNamespace.Xml + "space", "preserve");
                foreach (XElement relIds in copy.Descendants(Package.Dgm + "relIds"))
                    package.CopyDiagram(documentPart, relIds);
                Append(copy);
            }
        }

        public bool setTextData(string marker, string value)
        {
            return Package.ReplaceFirst(Paragraphs(page.SelectMany(e => e.DescendantsAndSelf(W + "p")).Where(p => !p.Ancestors(W + "txbxContent").Any())), marker, value);
        }

        public bool setShapeTextData(string marker, string value)
        {
            return ReplaceInShapes(false, marker, value);
        }

        public bool setWordArtTextData(string marker, string value)
        {
            return ReplaceInShapes(true, marker, value);
        }

        public bool setSmartArtTextData(string marker, string value)
        {
            return page.SelectMany(e => e.Descendants(Package.Dgm + "relIds")).ToList().Any(d => package.ReplaceInDiagram(documentPart, d, marker, value));
        }

        /// <summary>Puts the image into the next picture named (or described) name, as a new media part.</summary>
        public bool setPicData(string name, string imageFilePath)
        {
            XElement drawing = page.SelectMany(e => e.Descendants(W + "drawing")).FirstOrDefault(d => !boundPictures.Contains(d)
                && d.Descendants(Package.A + "blip").Any()
                && d.Descendants(Wp + "docPr").Any(n => (string)n.Attribute("name") == name || (string)n.Attribute("descr") == name));
            if (drawing == null) return false;
            XElement blip = drawing.Descendants(Package.A + "blip").First();
            XElement like = package.Relationship(documentPart, (string)blip.Attribute(Package.R + "embed"));
            blip.SetAttributeValue(Package.R + "embed", package.AddRelationship(documentPart, like, package.AddMedia("word/media/", imageFilePath)));
            boundPictures.Add(drawing);
            return true;
        }

        /// <summary>Removes every marker left in the current page, in text and shapes.</summary>
        public void textDataClear(string marker)
        {
            while (setTextData(marker, "") || ReplaceInShapes(false, marker, "") || ReplaceInShapes(true, marker, "") || setSmartArtTextData(marker, "")) { }
        }

        /// <summary>Writes basePath + ".docx".</summary>
        public void endPage(string basePath)
        {
            package.Save(basePath + ".docx");
            OutFilePath = Path.GetFullPath(basePath + ".docx");
        }

        private void Append(XElement element)
        {
            if (sectPr != null) sectPr.AddBeforeSelf(element);
            else body.Add(element);
        }

        /// <summary>Each paragraph's own text elements; text boxes inside it are paragraphs of their own.</summary>
        private static IEnumerable<List<XElement>> Paragraphs(IEnumerable<XElement> paragraphs)
        {
            return paragraphs.Select(p => p.Descendants(W + "t").Where(t => t.Ancestors(W + "p").First() == p).ToList());
        }

        /// <summary>
        /// Replaces the first marker in the text boxes of the page's shapes, WordArt (warped text)
        /// or plain, and the same marker in the shape's VML fallback.
        /// </summary>
        private bool ReplaceInShapes(bool wordArt, string marker, string value)
        {
            foreach (XElement wsp in page.SelectMany(e => e.Descendants(Wps + "wsp")).ToList())
            {
                bool warped = wsp.Elements(Wps + "bodyPr").Descendants(Package.A + "prstTxWarp").Any();
                if (warped != wordArt || !Package.ReplaceFirst(Paragraphs(wsp.Descendants(W + "p")), marker, value)) continue;
                XElement fallback = wsp.Ancestors(Mc + "AlternateContent").Select(a => a.Element(Mc + "Fallback")).FirstOrDefault();
                if (fallback != null && !Package.ReplaceFirst(Paragraphs(fallback.Descendants(W + "p")), marker, value))
                {
                    XAttribute path = fallback.Descendants(V + "textpath").Attributes("string").FirstOrDefault(a => a.Value.Contains(marker));
                    if (path != null) path.Value = Package.ReplaceOnce(path.Value, marker, value);
                }
                return true;
            }
            return false;
        }
    }
}
