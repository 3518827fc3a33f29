/*
 * Finds a config file next to the program or under its Server folder, turns 'key=value' arguments
 * into a dictionary, loads an XML config and reads a server's external or interior end point from
 * it. It also checks user names and passwords by length, by letters and digits, and against a
 * short keyword list. The end point readers take the document that ParserXmlFile returns, and each
 * format check runs IsEnglishAndNumber before IsSQLSafe.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;

namespace Common
{
    public static class StringHelper
    {
        /// <summary>
        /// Falls back to the folder ending at "/Server" in the base path, where there is one; the
        /// returned path is not checked to exist.
        /// </summary>
        public static string ParserServerConfigFilePath(string kFileName)
        {
            string sAppPath = AppContext.BaseDirectory;
            // Backslashes become slashes so the '/Server' search and the joined path use one
            // separator style.
            sAppPath = sAppPath.Replace("\\", "/");

            //先检查output目录下是否有这个文件，没有的话就向上找，
            string sPath = sAppPath + "/" + kFileName;
            if (!File.Exists(sPath) && sAppPath.Contains("/Server"))
            {
                // IndexOf finds the first '/Server', so a base of '.../Server/bin/Debug/' falls
                // back to '.../Server/' plus the file name.
                int iPos = sAppPath.IndexOf("/Server");
                iPos += "/Server".Length;
                sPath = sAppPath.Substring(0, iPos) + "/" + kFileName;
            }

            return sPath;
        }

        public static bool ParserCommand(ref string[] kContent, ref Dictionary<string, string> kRet)
        {
            // The dictionary is cleared first, so after a false return it holds only the pairs
            // parsed before the bad item.
            kRet.Clear();

            if (kContent.Length == 0)
            {
                return false;
            }

            int i = 0;

            for (i = 0; i < kContent.Length; ++i)
            {
                string sItem = kContent[i];

                // A value that contains '=' splits into three parts and fails the whole parse.
                string[] KeyAndValue = sItem.Split('=');

                if (2 != KeyAndValue.Length)
                {
                    return false;
                }

                // '--port = 80' gives key 'port' and value '80'; every hyphen is removed, so
                // 'max-conn' becomes 'maxconn'.
                string sKey = KeyAndValue[0].Replace("-", "");
                string sValue = KeyAndValue[1];
                sKey = sKey.Trim();
                sValue = sValue.Trim();
                // Add throws ArgumentException when a key repeats, e.g. '-a=1' followed by
                // '--a=2'.
                kRet.Add(sKey, sValue);
            }

            return true;
        }

        public static XmlDocument ParserXmlFile(string kPath)
        {
            if (!File.Exists(kPath))
            {
                LoggerLib.Error("File not Exist!");
                return null;
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities named in the file are not fetched.
            doc.XmlResolver = null;

            try
            {
                doc.Load(kPath);

                if (null == doc)
                {
                    LoggerLib.Error("Error!");
                    return null;
                }

                return doc;
            }
            catch (Exception e)
            {
                // Any load or parse failure is rethrown wrapped, with the original as the inner
                // exception.
                throw new Exception("load server config fail", e);
            }
        }

        public static IPEndPoint ParserExternalIPEndPoint(XmlDocument kXmlDoc, string kServerName)
        {
            // kServerName is joined into the XPath as given, so it must be a plain element name
            // directly under Root.
            XmlNodeList kServerNodes = kXmlDoc.SelectNodes("/Root/" + kServerName);
            // Zero matching nodes and several matching nodes both log and return null.
            if (1 != kServerNodes.Count)
            {
                LoggerLib.Error("xml file node : " + kServerName + " error!");
                return null;
            }

            XmlNode kServerNode = kServerNodes[0];
            if (null == kServerNode)
            {
                LoggerLib.Error("Logic Error!");
                return null;
            }

            // A missing attribute makes the indexer return null and this line throw; int.Parse
            // throws on a non-numeric Port.
            string externalIP = kServerNode.Attributes["ExternalIP"].Value;
            int port = int.Parse(kServerNode.Attributes["Port"].Value);

            return NetworkHelper.ToIPEndPoint(externalIP, port);
        }

        public static IPEndPoint ParserInteriorIPEndPoint(XmlDocument kXmlDoc, string kServerName)
        {
            XmlNodeList kServerNodes = kXmlDoc.SelectNodes("/Root/" + kServerName);
            if (1 != kServerNodes.Count)
            {
                LoggerLib.Error("xml file node : " + kServerName + " error!");
                return null;
            }

            XmlNode kServerNode = kServerNodes[0];
            if (null == kServerNode)
            {
                LoggerLib.Error("Logic Error!");
                return null;
            }

            // Same node rules as the external reader; only the attribute read differs.
            string interiorIP = kServerNode.Attributes["InteriorIP"].Value;
            int port = int.Parse(kServerNode.Attributes["Port"].Value);

            return NetworkHelper.ToIPEndPoint(interiorIP, port);
        }

        public static bool CheckUserNameSize(string kContent, bool bSpecial = false)
        {
            if (kContent.Length < 6)
            {
                return false;
            }

            // Lengths 6 to 11 pass, or 6 to 25 with bSpecial, so 12 characters pass only when
            // bSpecial is true.
            int rightLength = bSpecial ? 25 : 11;
            if (kContent.Length > rightLength)
            {
                return false;
            }

            return true;
        }

        public static bool CheckUserNameFormat(string kContent)
        {
            if (!IsEnglishAndNumber(kContent))
            {
                return false;
            }

            if (!IsSQLSafe(kContent))
            {
                return false;
            }

            return true;
        }

        public static bool CheckPasswordSize(string kContent, bool bSpecial = false)
        {
            if (kContent.Length < 6)
            {
                return false;
            }

            // Same bounds as user names: 6 to 11 characters, or 6 to 25 with bSpecial.
            int rightLength = bSpecial ? 25 : 11;
            if (kContent.Length > rightLength)
            {
                return false;
            }

            return true;
        }

        public static bool CheckPasswordFormat(string kContent)
        {
            if (!IsEnglishAndNumber(kContent))
            {
                return false;
            }

            if (!IsSQLSafe(kContent))
            {
                return false;
            }

            return true;
        }

        public static bool IsEnglishAndNumber(string kContent)
        {
            // The pattern is anchored at both ends and needs at least one character, so an empty
            // string fails, and so does any space, symbol or non-ASCII letter.
            var match = Regex.Match(kContent, @"^[A-Za-z0-9]+$");
            return match.Success;
        }

        public static bool IsSQLSafe(string kContent)
        {
            // Contains is ordinal and case-sensitive, so only the lowercase words are found,
            // anywhere in the text; 'myupdate1' is rejected.
            if (kContent.Contains("select"))
            {
                return false;
            }

            if (kContent.Contains("update"))
            {
                return false;
            }

            if (kContent.Contains("insert"))
            {
                return false;
            }

            return true;
        }
    }
}
