/*
 * Reads and writes settings in data.xml beside the application. The file has a Datas root holding
 * an Opacity element and a Colors element, which carries color children and a default attribute.
 * Each method loads the file afresh and each setter saves it at once, so nothing is cached between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralvoto.Utils
{
    class Date_xml
    {
        public static string data_path = AppDomain.CurrentDomain.BaseDirectory + "data.xml";

        public static List<string> GetAllColors()
        {
            XDocument xDoc = XDocument.Load(data_path);
            XElement xRoot = xDoc.Element("Datas");
            XElement xColors = xRoot.Element("Colors");
            List<string> allColor = new List<string>();
            foreach (XElement xe in xColors.Descendants("color"))
            {
                allColor.Add(xe.Value);
            }
            return allColor;
        }

        /// <summary>
        /// Writes allColor[i] into the i-th color element in document order. Extra list entries are
        /// ignored, and a shorter list throws ArgumentOutOfRangeException before anything is saved.
        /// </summary>
        public static void SaveAllColors(List<string> allColor)
        {
            XDocument xDoc = XDocument.Load(data_path);
            XElement xRoot = xDoc.Element("Datas");
            XElement xColors = xRoot.Element("Colors");
            int i = 0;
            foreach (XElement xe in xColors.Descendants("color"))
            {
                xe.SetValue(allColor[i]);
                i++;
            }
            xDoc.Save(data_path);
        }
        public static void SaveDefaultColor(string color)
        {
            XDocument xDoc = XDocument.Load(data_path);
            XElement xRoot = xDoc.Element("Datas");
            XElement xColors = xRoot.Element("Colors");
            xColors.SetAttributeValue("default", color);
            xDoc.Save(data_path);
        }

        public static int GetDefaultColorIndex()
        {
            XDocument xDoc = XDocument.Load(data_path);
            XElement xRoot = xDoc.Element("Datas");
            XElement xColors = xRoot.Element("Colors");
            // The attribute must hold an integer index; a missing attribute or non-numeric text
            // makes this throw.
            return int.Parse(xColors.Attribute("default").Value);
        }
        public static int GetDefaultOpacity()
        {
            XDocument xDoc = XDocument.Load(data_path);
            XElement xRoot = xDoc.Element("Datas");
            XElement xOpacity = xRoot.Element("Opacity");
            // Opacity is stored as whole-number text, read back here with int.Parse.
            return int.Parse(xOpacity.Value);
        }
        public static void SaveDefaultOpacity(string opacity)
        {
            XDocument xDoc = XDocument.Load(data_path);
            XElement xRoot = xDoc.Element("Datas");
            XElement xOpacity = xRoot.Element("Opacity");
            xOpacity.SetValue(opacity);
            xDoc.Save(data_path);
        }
    }
}
