using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace eDocutool
{
    /// <summary>
    /// An OOXML package (.xlsx, .docx) held in memory: its parts, the XML parts that were changed,
    /// relationships, content types and media.
    /// </summary>
    internal class Package
    {
        internal static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        internal static readonly XNamespace A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        internal static readonly XNamespace Dgm = "http://schemas.openxmlformats.org/drawingml/2006/diagram";
        static readonly XNamespace Pr = "http://schemas.openxmlformats.org/package/2006/relationships";
        static readonly XNamespace Ct = "http://schemas.openxmlformats.org/package/2006/content-types";

        private readonly Dictionary<string, byte[]> parts = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, XDocument> xml = new Dictionary<string, XDocument>();

        /// <summary>A missing or unreadable file throws FieldAccessException, which the binders report.</summary>
        internal Package(string path)
        {
            if (!File.Exists(path))
                throw new FieldAccessException("File not found: " + path);
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(path))
                    foreach (ZipArchiveEntry entry in zip.Entries)
                        using (Stream s = entry.Open())
                        using (MemoryStream m = new MemoryStream())
                        {
                            s.CopyTo(m);
                            parts[entry.FullName] = m.ToArray();
                        }
            }
            catch (InvalidDataException ex)
            {
                throw new FieldAccessException("Not an OOXML package: " + path + " (" + ex.Message + ")");
            }
        }

        internal bool Exists(string part) { return xml.ContainsKey(part) || parts.ContainsKey(part); }

        internal XDocument Xml(string part)
        {
            if (!xml.ContainsKey(part))
                using (MemoryStream m = new MemoryStream(parts[part]))
                    xml[part] = XDocument.Load(m);
            return xml[part];
        }

        internal void Save(string path)
        {
            if (File.Exists(path)) File.Delete(path);
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (string name in parts.Keys.Union(xml.Keys).ToList())
                    using (Stream s = zip.CreateEntry(name).Open())
                        if (xml.ContainsKey(name))
                            using (XmlWriter w = XmlWriter.Create(s, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                                xml[name].Save(w);
                        else s.Write(parts[name], 0, parts[name].Length);
        }

        static string RelsOf(string part)
        {
            int slash = part.LastIndexOf('/');
            return part.Substring(0, slash + 1) + "_rels/" + part.Substring(slash + 1) + ".rels";
        }

        /// <summary>Resolves a relationship target against the folder of its source part.</summary>
        static string Resolve(string part, string target)
        {
            if (target.StartsWith("/")) return target.Substring(1);
            List<string> path = part.Split('/').ToList();
            path.RemoveAt(path.Count - 1);
            foreach (string step in target.Split('/'))
                if (step == "..") path.RemoveAt(path.Count - 1);
                else if (step != ".") path.Add(step);
            return string.Join("/", path);
        }

        static string Relative(string part, string target)
        {
            string[] from = part.Split('/'), to = target.Split('/');
            int common = 0;
            while (common < from.Length - 1 && common < to.Length - 1 && from[common] == to[common]) common++;
            return string.Concat(Enumerable.Repeat("../", from.Length - 1 - common)) + string.Join("/", to.Skip(common));
        }

        XElement Relationships(string part)
        {
            string rels = RelsOf(part);
            if (!Exists(rels))
                xml[rels] = new XDocument(new XElement(Pr + "Relationships"));
            return Xml(rels).Root;
        }

        /// <summary>The part (or, for external links, the address) that a relationship id points to.</summary>
        internal string Target(string part, string id)
        {
            XElement rel = Relationships(part).Elements(Pr + "Relationship").FirstOrDefault(e => (string)e.Attribute("Id") == id);
            if (rel == null) return null;
            return (string)rel.Attribute("TargetMode") == "External" ? (string)rel.Attribute("Target") : Resolve(part, (string)rel.Attribute("Target"));
        }

        internal XElement Relationship(string part, string id)
        {
            return Relationships(part).Elements(Pr + "Relationship").FirstOrDefault(e => (string)e.Attribute("Id") == id);
        }

        /// <summary>The first relationship of the part whose type ends with typeSuffix, as a part name.</summary>
        internal string TargetOfType(string part, string typeSuffix)
        {
            XElement rel = Relationships(part).Elements(Pr + "Relationship").FirstOrDefault(e => ((string)e.Attribute("Type")).EndsWith(typeSuffix));
            return rel == null ? null : Resolve(part, (string)rel.Attribute("Target"));
        }

        /// <summary>Adds a relationship like an existing one (same type and mode) and returns its new id.</summary>
        internal string AddRelationship(string part, XElement like, string target)
        {
            XElement root = Relationships(part);
            HashSet<string> ids = new HashSet<string>(root.Elements(Pr + "Relationship").Select(e => (string)e.Attribute("Id")));
            int n = 1;
            while (ids.Contains("rId" + n)) n++;
            XElement rel = new XElement(like);
            rel.SetAttributeValue("Id", "rId" + n);
            rel.SetAttributeValue("Target", (string)like.Attribute("TargetMode") == "External" ? target : Relative(part, target));
            root.Add(rel);
            return "rId" + n;
        }

        /// <summary>A new part name beside an existing one: xl/media/image1.png gives xl/media/image7.png.</summary>
        internal string NewPartName(string like, string extension)
        {
            string stem = like.Substring(0, like.LastIndexOf('.')).TrimEnd("0123456789".ToCharArray());
            int n = 1;
            while (Exists(stem + n + extension)) n++;
            return stem + n + extension;
        }

        /// <summary>Copies an XML part under a new name, with its relationships and content type.</summary>
        internal string CopyPart(string part)
        {
            string copy = NewPartName(part, part.Substring(part.LastIndexOf('.')));
            xml[copy] = new XDocument(Xml(part));
            if (Exists(RelsOf(part))) xml[RelsOf(copy)] = new XDocument(Xml(RelsOf(part)));
            XElement types = Xml("[Content_Types].xml").Root;
            XElement over = types.Elements(Ct + "Override").FirstOrDefault(e => (string)e.Attribute("PartName") == "/" + part);
            if (over != null) types.Add(new XElement(Ct + "Override", new XAttribute("PartName", "/" + copy), over.Attribute("ContentType")));
            return copy;
        }

        /// <summary>Stores an image file as a new media part of the folder given and returns its name.</summary>
        internal string AddMedia(string folder, string imageFilePath)
        {
            string extension = Path.GetExtension(imageFilePath).ToLowerInvariant();
            string name = NewPartName(folder + "image1" + extension, extension);
            parts[name] = File.ReadAllBytes(imageFilePath);
            XElement types = Xml("[Content_Types].xml").Root;
            string ext = extension.Substring(1);
            if (!types.Elements(Ct + "Default").Any(e => string.Equals((string)e.Attribute("Extension"), ext, StringComparison.OrdinalIgnoreCase)))
                types.Add(new XElement(Ct + "Default", new XAttribute("Extension", ext),
                    new XAttribute("ContentType", "image/" + (ext == "jpg" ? "jpeg" : ext))));
            return name;
        }

        /// <summary>
        /// Replaces the first marker in one paragraph whose text is split over several text
        /// elements (runs). The value goes into the element where the marker starts, so it keeps
        /// that run's formatting; the rest of the marker is cut from the elements that follow.
        /// </summary>
        internal static bool ReplaceInRuns(IList<XElement> texts, string marker, string value)
        {
            int index = string.Concat(texts.Select(t => t.Value)).IndexOf(marker, StringComparison.Ordinal);
            if (index < 0) return false;
            int pos = 0, remaining = marker.Length;
            foreach (XElement t in texts)
            {
                string s = t.Value;
                int start = pos;
                pos += s.Length;
                if (pos <= index || remaining == 0) continue;
                int local = Math.Max(index - start, 0);
                int take = Math.Min(s.Length - local, remaining);
                t.Value = s.Substring(0, local) + (index >= start ? value : "") + s.Substring(local + take);
                remaining -= take;
            }
            return true;
        }

        /// <summary>Replaces the first occurrence of marker in text.</summary>
        internal static string ReplaceOnce(string text, string marker, string value)
        {
            int i = text.IndexOf(marker, StringComparison.Ordinal);
            return text.Substring(0, i) + value + text.Substring(i + marker.Length);
        }

        /// <summary>The a:p paragraphs of a DrawingML text body, each as its list of a:t elements.</summary>
        internal static IEnumerable<List<XElement>> DrawingParagraphs(XElement container)
        {
            return container.Descendants(A + "p").Select(p => p.Descendants(A + "t").ToList());
        }

        /// <summary>Replaces the first marker found in the paragraphs, in order.</summary>
        internal static bool ReplaceFirst(IEnumerable<List<XElement>> paragraphs, string marker, string value)
        {
            foreach (List<XElement> texts in paragraphs)
                if (ReplaceInRuns(texts, marker, value)) return true;
            return false;
        }

        /// <summary>
        /// Gives a copied SmartArt (dgm:relIds) data and drawing parts of its own, so binding one
        /// copy never changes another. owner is the part holding the graphic frame.
        /// </summary>
        internal void CopyDiagram(string owner, XElement relIds)
        {
            string dataId = (string)relIds.Attribute(R + "dm");
            string data = Target(owner, dataId);
            string newData = CopyPart(data);
            relIds.SetAttributeValue(R + "dm", AddRelationship(owner, Relationship(owner, dataId), newData));
            XElement ext = Xml(newData).Descendants().FirstOrDefault(e => e.Name.LocalName == "dataModelExt");
            string drawingId = ext == null ? null : (string)ext.Attribute("relId");
            if (drawingId != null && Relationship(owner, drawingId) != null)
                ext.SetAttributeValue("relId", AddRelationship(owner, Relationship(owner, drawingId), CopyPart(Target(owner, drawingId))));
        }

        /// <summary>
        /// Replaces the first marker in a SmartArt's data part and the same marker in its cached
        /// drawing part, so that the diagram shows the value however it is drawn.
        /// </summary>
        internal bool ReplaceInDiagram(string owner, XElement relIds, string marker, string value)
        {
            string data = Target(owner, (string)relIds.Attribute(R + "dm"));
            if (!ReplaceFirst(DrawingParagraphs(Xml(data).Root), marker, value)) return false;
            XElement ext = Xml(data).Descendants().FirstOrDefault(e => e.Name.LocalName == "dataModelExt");
            string drawing = ext == null ? null : Target(owner, (string)ext.Attribute("relId"));
            if (drawing != null && Exists(drawing)) ReplaceFirst(DrawingParagraphs(Xml(drawing).Root), marker, value);
            return true;
        }
    }
}
