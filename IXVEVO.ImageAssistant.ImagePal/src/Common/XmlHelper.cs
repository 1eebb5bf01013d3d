/*
 * Static helpers that load XML from a file path or from a seekable StreamReader and query it with
 * XPath. Results come back as a DataSet, a node or node list, a two-row name/value array, or
 * string lists. Every XmlDocument built here sets XmlResolver to null, so external references are
 * not resolved. The overloads with an out error catch exceptions and report the message instead of
 * throwing. The class also strips characters not allowed in XML, slicing very large
 * StringBuilders, and reads XmlEnum names from enum members.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.Reflection;
using System.Text;
using System.Collections.Generic;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public static class XmlHelper
    {
        /// <summary>
        /// Slice length in characters used by the StringBuilder overload of RemoveInvalidChars:
        /// 8,388,608 = 8 × 1024 × 1024.
        /// </summary>
        public const int ChunkSize = 8388608;

        /// <summary>
        /// This function loads the specified node in an XML config file into memory.
        /// </summary>
        /// <param name="fileSpec">Specified the XML file to be handled.</param>
        /// <param name="xPath">Specified the xpath of the node to be handled.</param>
        /// <returns>An object of System.Data.DataSet class holding the loaded node's.</returns>
        public static DataSet LoadConfig(string fileSpec, string xPath)
        {

            var doc = new XmlDocument() { XmlResolver = null };
            doc.Load(fileSpec);
            XmlNode nodeFound = doc.DocumentElement.SelectSingleNode(xPath);

            if (nodeFound == null)
            {
                return null;
            }

            // The found node's OuterXml is parsed again as a standalone element fragment so that
            // DataSet.ReadXml infers tables from that subtree only.
            XmlTextReader xtr = new XmlTextReader(nodeFound.OuterXml, XmlNodeType.Element, null);
            DataSet ds = new DataSet();

            ds.ReadXml(xtr);

            return ds;
        }

        public static XmlNode SelectNode(StreamReader sr, string xPath)
        {

            var doc = new XmlDocument() { XmlResolver = null };
            // Discarding buffered characters before seeking is required; otherwise text buffered
            // by an earlier read would be returned instead of the document start. The base stream
            // must be seekable.
            sr.DiscardBufferedData();
            sr.BaseStream.Seek(0, SeekOrigin.Begin);
            sr.BaseStream.Position = 0;
            // A leading U+FEFF byte-order-mark character is consumed so it is not passed to the
            // XML parser.
            if (sr.Peek() == 0xFEFF)
            {
                sr.Read();
            }
            doc.Load(sr);
            return doc.DocumentElement.SelectSingleNode(xPath);
        }

        public static XmlNodeList GetNodes(StreamReader sr, string xPath)
        {
            var doc = new XmlDocument() { XmlResolver = null };
            sr.DiscardBufferedData();
            sr.BaseStream.Seek(0, SeekOrigin.Begin);
            sr.BaseStream.Position = 0;
            if (sr.Peek() == 0xFEFF)
            {
                sr.Read();
            }
            doc.Load(sr);
            return doc.DocumentElement.SelectNodes(xPath);
        }

        public static DataSet LoadConfig(StreamReader sr, string xPath)
        {
            // SelectNode rewinds the reader, so the same StreamReader can be queried several times
            // in a row.
            XmlNode nodeFound = XmlHelper.SelectNode(sr, xPath);

            if (nodeFound == null)
            {
                return null;
            }

            XmlTextReader xtr = new XmlTextReader(nodeFound.OuterXml, XmlNodeType.Element, null);
            DataSet ds = new DataSet();

            ds.ReadXml(xtr);

            return ds;
        }

        public static string[,] GetChildNodeNameValues(StreamReader sr, string xPath)
        {
            XmlNode nodeFound = XmlHelper.SelectNode(sr, xPath);
            if (nodeFound == null)
            {
                return null;
            }
            // Row 0 holds child names and row 1 their InnerText, one column per child, so
            // <a><b>1</b><c>2</c></a> gives [0,0]="b", [1,0]="1", [0,1]="c", [1,1]="2". Text and
            // comment children count too, under names such as "#text". A node with no children
            // yields a 2 × 0 array here, while the file-path overload returns null.
            var nameValuePairs = new string[2, nodeFound.ChildNodes.Count];
            var i = 0;
            foreach (XmlNode node in nodeFound.ChildNodes)
            {
                nameValuePairs[0, i] = node.Name;
                nameValuePairs[1, i] = node.InnerText;
                i++;
            }
            return nameValuePairs;
        }

        public static List<string> GetAllNodesAttributeValue(string fileSpec, string xPath, string attributeName, out string error)
        {
            error = string.Empty;

            try
            {
                var doc = new XmlDocument() { XmlResolver = null };
                doc.Load(fileSpec);
                XmlNodeList nodes = doc.DocumentElement.SelectNodes(xPath);
                if (nodes.Count == 0)
                {
                    error = "Invalid input (no node satisfying the XPath)";
                    return null;
                }

                List<string> attributeValues = new List<string>(nodes.Count);

                foreach (XmlNode node in nodes)
                {
                    // A matched node without the attribute makes this indexer return null, and the
                    // resulting NullReferenceException is caught below, giving null with its
                    // message in error.
                    string value = node.Attributes[attributeName].Value;
                    attributeValues.Add(value);
                }

                return attributeValues;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
        }

        public static string[,] GetChildNodeNameValues(string fileSpec, string xPath, out string error)
        {
            error = string.Empty;

            try
            {
                var doc = new XmlDocument() { XmlResolver = null };
                doc.Load(fileSpec);
                XmlNode nodeFound = doc.DocumentElement.SelectSingleNode(xPath);
                if (nodeFound == null)
                {
                    return null;
                }
                if (!nodeFound.HasChildNodes)
                {
                    return null;
                }
                var nameValuePairs = new string[2, nodeFound.ChildNodes.Count];
                var i = 0;
                foreach (XmlNode node in nodeFound.ChildNodes)
                {
                    nameValuePairs[0, i] = node.Name;
                    nameValuePairs[1, i] = node.InnerText;
                    i++;
                }
                return nameValuePairs;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
        }

        public static List<string> GetListOfInnerText(string fileSpec, string xPath, out string error, bool distinct)
        {
            error = string.Empty;
            List<string> innerTexts = new List<string>();

            try
            {
                var doc = new XmlDocument() { XmlResolver = null };
                doc.Load(fileSpec);
                foreach (XmlNode node in doc.DocumentElement.SelectNodes(xPath))
                {
                    if (distinct)
                    {
                        // Distinct mode keeps only the first occurrence of each text, in document
                        // order, compared case-sensitively.
                        if(!innerTexts.Contains(node.InnerText))
                        {
                            innerTexts.Add(node.InnerText);
                        }
                    }
                    else
                    {
                        innerTexts.Add(node.InnerText);
                    }
                }
                return innerTexts;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                // On failure the list gathered so far is returned with error set; a load failure
                // gives an empty list.
                return innerTexts;
            }
        }

        public static string RemoveInvalidChars(string xmlString)
        {
            return Regex.Replace(xmlString, @"[\uD800-\uDBFF](?![\uDC00-\uDFFF])|(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]|[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]", "");
        }

        public static StringBuilder RemoveInvalidChars(StringBuilder xmlStringBuilder)
        {
            int i = 0;
            // For example, 20,000,000 characters give two full slices of 8,388,608 and a remainder
            // of 3,222,784.
            int numOfSlices = xmlStringBuilder.Length / ChunkSize;
            int remainder = xmlStringBuilder.Length % ChunkSize;

            StringBuilder resultStringBuilder = new StringBuilder();
            string slicedQualified;

            for (; i < numOfSlices; i++)
            {
                slicedQualified = RemoveInvalidChars(xmlStringBuilder.ToString(0, ChunkSize));
                // The input builder is consumed: each slice is removed once copied, and it is
                // empty when the method returns.
                xmlStringBuilder.Remove(0, ChunkSize);
                resultStringBuilder.Append(slicedQualified);
            }

            if (remainder > 0)
            {
                slicedQualified = RemoveInvalidChars(xmlStringBuilder.ToString(0, remainder));
                xmlStringBuilder.Clear();
                resultStringBuilder.Append(slicedQualified);
            }

            return resultStringBuilder;
        }

        public static string GetXmlEnumAttributeValueFromEnum<TEnum>(this TEnum value) where TEnum : struct, IConvertible
        {
            Type type = typeof(TEnum);
            if (!type.IsEnum)
            {
                return string.Empty;
            }
            // Returns "" for non-enum types, for values that do not name a single member (such as
            // undefined numbers or combined flags), and for members without XmlEnumAttribute.
            MemberInfo memberInfo = type.GetMember(value.ToString()).FirstOrDefault();
            if (memberInfo == null)
            {
                return string.Empty;
            }
            XmlEnumAttribute attribute = memberInfo.GetCustomAttributes(false).OfType<XmlEnumAttribute>().FirstOrDefault();
            if (attribute == null)
            {
                return string.Empty;
            }
            return attribute.Name;
        }

        public static XmlDocument ToXmlDoc(StreamReader sr)
        {
            // Only the base stream is rewound here; the reader's buffer is not discarded as it is
            // in SelectNode.
            sr.BaseStream.Position = 0;
            using (XmlReader xmlReader = XmlReader.Create(sr))
            {
                XmlDocument xdoc = new XmlDocument();
                // Whitespace nodes are kept, so the document keeps the input's formatting.
                xdoc.PreserveWhitespace = true;
                try
                {
                    xdoc.Load(xmlReader);
                }
                catch (System.Exception ex)
                {
                    // A load failure is logged and turned into null instead of an exception.
                    Logger.Default.WriteLine("ToXmlDocument exception {0}",ex.Message);
                    return null;
                }
                return xdoc;
            }
        }
    }
}
