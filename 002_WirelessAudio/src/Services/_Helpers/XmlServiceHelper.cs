/*
 * Reads values out of parsed XML replies without failing when data is absent. Text and attribute
 * lookups return an empty string when nothing matches, and the integer lookups build on them and
 * turn that empty string into 0. Element lookups search all descendants and take the first match
 * in document order, while the two-argument attribute lookup reads only the given element's own
 * attributes. Numbers go through Convert.ToInt32, so text that is present but not numeric still
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WirelessAudio.Services._Helpers {

  internal static class XmlServiceHelper {

    #region Methods
    /// <summary>
    /// Searches at any depth, so a name used at several levels returns the first one met in
    /// document order, such as an outer &lt;title&gt; before a nested one.
    /// </summary>
    public static string GetElementValue(this XElement root, string name) {
      var returnCollection = from el in root.Descendants(name)
                             select el;
      return returnCollection.Any() ? returnCollection.First().Value : string.Empty;
    }

    public static string ElementValue(this XElement root, string name) {
      return GetElementValue(root, name);
    }

    /// <summary>
    /// Accepts any object; anything that is not an XElement, including null, gives an empty string.
    /// </summary>
    public static string GetElementValue(this object element, string name) {
      var xElement = element as XElement;
      if (xElement != null) {
        var returnCollection = from el in xElement.Descendants(name)
                               select el;
        if (returnCollection.Any()) {
          return returnCollection.First().Value;
        }
      }

      return string.Empty;
    }

    public static string GetElementAttrValue(this XElement root, string attribute) {
      var attributes = root.Attributes(attribute);

      return attributes.Any() ? root.Attributes(attribute).First().Value : string.Empty;
    }

    public static string GetElementAttrValue(this XElement root, string element, string attribute) {
      var elements = root.Descendants(element).Select(el => el);

      if (elements.Any()) {
        var attributes = elements.First().Attributes(attribute);
        if (attributes.Any()) {
          return attributes.First().Value;
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Every matching element must hold an integer, or the whole call throws. No match gives an
    /// empty list.
    /// </summary>
    public static List<int> GetElementIntMass(XElement root, string name) {
      var returnCollection = from el in root.Descendants(name)
                             select el;

      var result = new List<int>();

      foreach (var xElement in returnCollection) {
        result.Add(Convert.ToInt32(xElement.Value));
      }

      return result;
    }

    public static int GetIntValue(this XElement root, string name) {
      var value = GetElementValue(root, name);
      return string.IsNullOrEmpty(value) ? 0 : Convert.ToInt32(value);
    }

    public static int GetIntValue(this string str) {
      return string.IsNullOrEmpty(str) ? 0 : Convert.ToInt32(str);
    }

    public static int GetAttrIntValue(XElement root, string attribute) {
      var value = GetElementAttrValue(root, attribute);
      return string.IsNullOrEmpty(value) ? 0 : Convert.ToInt32(value);
    }

    public static int GetAttrIntValue(XElement root, string element, string attribute) {
      var value = GetElementAttrValue(root, element, attribute);
      return string.IsNullOrEmpty(value) ? 0 : Convert.ToInt32(value);
    }
    #endregion

  }
}
