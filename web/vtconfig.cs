/*
 * Reads and writes the text of a direct child of the root configuration element in an XML file,
 * loading the file afresh on every call.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
/// <summary>
/// vtconfig 的摘要说明
/// </summary>
public class vtconfig
{
    public vtconfig()
    {
    }
    public static string GetElement(string xmlpath, string elementname)
    {
        try
        {
            XmlDocument xmldoc = new XmlDocument();
            // With XmlResolver set to null, no external resources the document refers to are
            // fetched while loading.
            xmldoc.XmlResolver = null;
            xmldoc.Load(xmlpath);
            XmlNodeList xmlnodelist = xmldoc.SelectSingleNode("configuration").ChildNodes;
            string strvalue = "";
            // The argument is lowercased and each node name is trimmed and lowercased, so lookup
            // ignores case; the first match's trimmed text is returned, or an empty string if
            // nothing matches.
            elementname = elementname.ToLower();
            foreach (XmlNode node in xmlnodelist)
            {
                if (node.Name.Trim().ToLower() == elementname)
                {
                    strvalue = node.InnerText.Trim();
                    break;
                }
            }
            return strvalue;
        }
        catch (Exception)
        {
            throw;
        }
    }




    public static void UpdateElement(string xmlpath, string elementname, string value)
    {
        try
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(xmlpath);
            XmlNodeList xmlnodelist = xmldoc.SelectSingleNode("configuration").ChildNodes;
            foreach (XmlNode node in xmlnodelist)
            {
                // Unlike GetElement this match is case-sensitive; only the first match is changed
                // and the file is saved only then, so an absent element is neither added nor
                // reported.
                if (node.Name.Trim() == elementname)
                {
                    node.InnerText = value;
                    xmldoc.Save(xmlpath);
                    break;
                }
              
            }
        }
        catch (Exception)
        {
            throw;
        }
    }
}
