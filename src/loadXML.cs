/*
 * Loads a language XML file and returns localized strings for the language named by Program.lng.
 * The constructor reads the file and keeps the elements whose tag equals Program.lng at that
 * moment. getXMLElement searches their children, and getLanguages lists the children of the first
 * languages element.
 */
using System;
using System.Xml;
namespace locationAlarm
{
    class loadXML
    {
        XmlDocument xml;
        XmlNodeList lngContent;

        public loadXML(String FileName)
        {
            xml = new XmlDocument();
            xml.Load(FileName);
            lngContent = xml.GetElementsByTagName(Program.lng);
        }

        public String[] getLanguages()
        {
            XmlNodeList laguages = xml.GetElementsByTagName("languages"); //get all languages
            // This throws when the file has no languages element, because laguages[0] is then
            // null.
            XmlNodeList allLanguauges = laguages[0].ChildNodes;
            String[] langArr = new String[allLanguauges.Count];
            //insert all languages into array
            for (int i = 0; i < allLanguauges.Count; i++)
            {
                langArr[i] = allLanguauges[i].LocalName;
            }
            return langArr;
        }

        public String getXMLElement(String elementName)
        {
            for (int i = 0; i < lngContent.Count; i++)
            {
                if (lngContent[i].LocalName == Program.lng)
                {
                    XmlNodeList listElements = lngContent[i].ChildNodes;
                    for (int j = 0; j < listElements.Count; j++)
                    {
                        if (listElements[j].Name == elementName)
                        {
                            return listElements[j].InnerText;
                        }
                    }
                }
            }
            // The first child whose Name matches wins. An unknown key returns the text entry
            // missing instead of null, so that text shows wherever the string is used.
            return "entry missing";
        }
    }
}
