/*
 * Unpacks an Open XML package, which is a zip, into its own temporary folder so that subclasses
 * can edit its XML parts there, then zips the folder back into bytes. Either constructor extracts
 * the package into TempDirName and loads [Content_Types].xml. Subclasses implement WriteData to
 * save their edits to disk, and GetOpenXmlNs to supply the namespace prefixes used by every XPath
 * query here. GetOpenXMLFile calls WriteData, zips the folder to a .oxml file next to it and
 * returns that file's bytes. The finalizer removes both the folder and the output file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace cz.belletix.OpenXML {
    public abstract class OpenXML {
        private readonly string _TemporaryDir;
        private readonly string _SessionID;

        public const string NS_CT = "http://schemas.openxmlformats.org/package/2006/content-types";
        public const string NS_REL1 = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        public const string NS_REL2 = "http://schemas.openxmlformats.org/package/2006/relationships";

        /// <summary>
        /// Holds single-node XPath results, keyed by document hash code and query; entries are
        /// dropped only when a node is deleted or the count passes one million.
        /// </summary>
        protected Dictionary<string, XmlNode> XPathNodeCache = new Dictionary<string, XmlNode>();

        public XmlDocument RootContentTypes;

        public OpenXML(string TemporaryDir, string TemplateDir, string TemplateName) {
            // Tick count plus a GUID gives each instance its own folder and output file under the
            // shared TemporaryDir.
            _SessionID = DateTime.Now.Ticks + "-" + Guid.NewGuid().ToString("N");
            _TemporaryDir = TemporaryDir;
            FileInfo fi = new FileInfo(TemplateDir + @"/" + TemplateName);
            DirectoryInfo di = new DirectoryInfo(TemporaryDir);
            di.CreateSubdirectory(_SessionID);
            UnzipFile(fi.FullName, TempDirName);
            RootContentTypes = XmlFile("[Content_Types].xml");
        }

        public OpenXML(string TemporaryDir, byte[] FileContent) {
            _SessionID = DateTime.Now.Ticks + "-" + Guid.NewGuid().ToString("N");
            _TemporaryDir = TemporaryDir;
            FileInfo fi = new FileInfo(TemporaryDir + @"/" + _SessionID + ".tmp");
            // UnzipFile reads from a path, so the bytes go to a .tmp file first; that file is
            // deleted once extraction is done.
            BinaryWriter bw = new BinaryWriter(File.Open(fi.FullName, FileMode.Create));
            bw.Write(FileContent);
            bw.Flush();
            bw.Close();
            DirectoryInfo di = new DirectoryInfo(TemporaryDir);
            di.CreateSubdirectory(_SessionID);
            UnzipFile(fi.FullName, TempDirName);
            fi.Delete();
            RootContentTypes = XmlFile("[Content_Types].xml");
        }

        /// <summary>
        /// Runs only when the object is garbage-collected, so the files stay on disk until then.
        /// The folder is emptied first because DirectoryInfo.Delete without recursion fails on a
        /// folder that still has contents.
        /// </summary>
        ~OpenXML() {
            try {
                DeleteDirectoryContents(TempDirName);
                DirectoryInfo di = new DirectoryInfo(TempDirName);
                di.Delete();
                File.Delete(FnOut);
            } catch {
                // ignored
            }
        }

        /// <summary>
        /// Matches attributes by qualified name and updates the first match. A missing attribute is
        /// created without a namespace, and only if addWhenNotExists is true.
        /// </summary>
        protected void SetAttributeValue(XmlDocument xmlDoc, XmlNode node, string attributeName, string value, bool addWhenNotExists) {
            foreach (XmlAttribute xa in node.Attributes) {
                if (xa.Name == attributeName) {
                    xa.Value = value;
                    return;
                }
            }
            if (!addWhenNotExists) return;
            XmlAttribute newAttr = xmlDoc.CreateAttribute(attributeName);
            newAttr.Value = value;
            node.Attributes.Append(newAttr);
        }

        /// <summary>
        /// A node from another XmlDocument can't be appended directly, so a new node is built in
        /// doc. Its children come across by reparsing InnerXml in doc, and its attributes are
        /// recreated with their names and namespaces.
        /// </summary>
        protected XmlNode CopyNode(XmlDocument doc, XmlNode node) {
            XmlNode newNode = doc.CreateNode(node.NodeType, node.Name, node.NamespaceURI);
            newNode.InnerXml = node.InnerXml;
            foreach (XmlAttribute xa in node.Attributes) {
                XmlAttribute newAttr = doc.CreateAttribute(xa.Name, xa.NamespaceURI);
                newAttr.Value = xa.Value;
                newNode.Attributes.Append(newAttr);
            }
            return newNode;
        }

        /// <summary>
        /// Does nothing if this package already lists the extension, such as "png", or if docFrom
        /// has no entry for it. Otherwise it copies the first matching entry and rewrites
        /// [Content_Types].xml on disk at once. The "ct" prefix must be mapped by GetOpenXmlNs.
        /// </summary>
        protected void CopyContentType(OpenXML docFrom, string extension) {
            XmlNode toRoot = XmlDocSelectSingleNode(RootContentTypes, "/ct:Types");

            foreach (XmlNode n in toRoot.ChildNodes) {
                XmlAttribute xa = n.Attributes["Extension"];
                if (xa != null && xa.Value == extension) return;
            }

            XmlNode fromRoot = XmlDocSelectSingleNode(docFrom.RootContentTypes, "/ct:Types");
            XmlNode nodeToCopy = null;
            foreach (XmlNode n in fromRoot.ChildNodes) {
                XmlAttribute xa = n.Attributes["Extension"];
                if (xa == null || xa.Value != extension) continue;
                nodeToCopy = n;
                break;
            }

            if (nodeToCopy == null) return;
            XmlNode newNode = CopyNode(RootContentTypes, nodeToCopy);
            toRoot.AppendChild(newNode);

            XmlDocWriteToFile(RootContentTypes, @"[Content_Types].xml");
        }

        protected string XmlDocSelectString(XmlDocument doc, string xPath) {
            return XmlDocSelectSingleNode(doc, xPath).Value;
        }

        public XmlNode XmlDocSelectSingleNode(XmlDocument doc, string xPath) {
            string key = doc.GetHashCode() + "$" + xPath;
            // Null results are never cached, so a query that found nothing is run again on the
            // next call.
            if (XPathNodeCache.ContainsKey(key)) {
                return XPathNodeCache[key];
            }
            XmlNode r = XmlDocSelectSingleNodeNoCache(doc, xPath);
            if (r != null) {
                if (XPathNodeCache.Count > 1000000) {
                    XPathNodeCache.Clear();
                }
                XPathNodeCache[key] = r;
            }
            return r;
        }

        /// <summary>
        /// Bypasses the cache; use this when the document has changed since the last query.
        /// </summary>
        public XmlNode XmlDocSelectSingleNodeNoCache(XmlDocument doc, string xPath) {
            return doc.SelectSingleNode(xPath, GetOpenXmlNs(doc.NameTable));
        }

        /// <summary>
        /// Clears the cache after removal, because cached entries may point at the detached node or
        /// at its descendants.
        /// </summary>
        protected void XmlDocDeleteSingleNode(XmlDocument doc, string xPath) {
            XmlNode node = XmlDocSelectSingleNode(doc, xPath);
            if (node == null) return;
            XmlDocDeleteSingleNode(doc, node);
            XPathNodeCache.Clear();
        }

        protected void XmlDocDeleteSingleNode(XmlDocument doc, XmlNode node) {
            node.ParentNode.RemoveChild(node);
            XPathNodeCache.Clear();
        }

        /// <summary>
        /// Node lists are not cached and are evaluated on each call.
        /// </summary>
        protected XmlNodeList XmlDocSelectNodes(XmlDocument doc, string xPath) {
            return doc.SelectNodes(xPath, GetOpenXmlNs(doc.NameTable));
        }

        protected XmlNodeList XmlDocSelectNodes(XmlNode nod, string xPath) {
            // Prefixes are resolved against the owner document's name table, so nod must belong to
            // a document.
            return nod.SelectNodes(xPath, GetOpenXmlNs(nod.OwnerDocument.NameTable));
        }

        protected XmlDocument XmlFile(string filename) {
            XmlDocument doc = new XmlDocument();
            doc.Load(TempDirName + @"/" + filename);
            return doc;
        }

        private string GetFullFilename(string filename) {
            return TempDirName + @"/" + filename;
        }

        public byte[] GetOpenXMLFile() {
            // WriteData runs first so that pending subclass edits are on disk before the folder is
            // zipped.
            WriteData();
            ZipDirectory(TempDirName, FnOut);
            return File.ReadAllBytes(FnOut);
        }

        /// <summary>
        /// Zips the whole folder recursively; a null filter includes every file.
        /// </summary>
        private static void ZipDirectory(string sourceDirectory, string zipFileName) {
            FastZip fastZip = new FastZip();
            string fileFilter = null;
            // For Directory zipping use true for recursion
            fastZip.CreateZip(zipFileName, sourceDirectory, true, fileFilter);
        }

        private static void UnzipFile(string zipFileName, string targetDirectory) {
            FastZip fastZip = new FastZip();
            string fileFilter = null;
            fastZip.ExtractZip(zipFileName, targetDirectory, fileFilter);
        }

        /// <summary>
        /// Overwrites the part at filename, a path relative to the session folder.
        /// </summary>
        protected void XmlDocWriteToFile(XmlDocument doc, string filename) {
            using (XmlWriter W = XmlWriter.Create(GetFullFilename(filename))) {
                doc.WriteTo(W);
                W.Flush();
                W.Close();
            }
        }

        private static void DeleteDirectoryContents(string directory) {
            DirectoryInfo d = new DirectoryInfo(directory);
            foreach (FileInfo fi in d.GetFiles()) {
                fi.Delete();
            }
            foreach (DirectoryInfo di in d.GetDirectories()) {
                di.Delete(true);
            }
        }

        protected void DeleteSingleFile(string filename) {
            File.Delete(GetFullFilename(filename));
        }

        public string SessionID => _SessionID;

        protected abstract void WriteData();
        /// <summary>
        /// Session folder that holds the extracted parts; the .oxml output file sits beside it, not
        /// inside it, so zipping never picks it up.
        /// </summary>
        protected string TempDirName => _TemporaryDir + @"/" + _SessionID;
        private string FnOut => _TemporaryDir + @"/" + _SessionID + ".oxml";
        protected abstract XmlNamespaceManager GetOpenXmlNs(XmlNameTable nt);
    }
}
