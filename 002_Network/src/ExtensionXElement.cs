/*
 * Extension methods that read values out of LINQ to XML trees and check their shape. Path
 * selection splits a slash-separated path and chains child lookups, optionally checking the number
 * of matches against an Occurs range. Value and attribute readers come in pairs. The strict form
 * throws an Exception naming the parent node when the element or attribute is missing, and lets
 * parse errors propagate. The form taking a default returns it for a null node, a missing item or
 * unparseable text. Element readers can also run the Occurs count check before they read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

  public static class ExtensionXElement
  {
    public static IEnumerable<XElement> SelectElements(this XContainer _Element, string _Path, Occurs _Occurs = null)
    {
      char[] nodeNameSeparator = { '/' };

      // Stays null when _Path has no non-empty segment, and null is then returned.
      IEnumerable<XElement> iterResult = null;

      //  child names of _Path
      string[] childNames = _Path.Split(nodeNameSeparator);
      // Each non-empty segment moves one level deeper across all matches so far. Empty segments
      // from leading, trailing or doubled slashes are skipped, so "a//b/" gives
      // _Element.Elements("a").Elements("b").
      foreach (string cn in childNames)
      {
        if (!string.IsNullOrEmpty(cn))
          iterResult = iterResult == null
                          ? _Element.Elements(cn)
                          : iterResult.Elements(cn);
      }

      // The count check enumerates the deferred sequence, and the caller enumerates it again when
      // iterating the result.
      if(_Occurs != null)
        AssertQuantityElements(_Path, iterResult, _Occurs);

      return iterResult;
    }

    public static XElement SelectSingleElement(this XContainer _Element, string _Path, Occurs _Occurs=null)
    {
      char[] nodeNameSeparator = { '/' };
      XElement result = null;
      // Marks that the first segment has been resolved, so later segments look below result
      // instead of _Element.
      bool started = false;

      // Without Occurs, only the first child with each name is followed, so if the first "a" has
      // no "b" the result is null even when a later "a" has one. With Occurs, every match at the
      // last level across all branches is counted against the range, and the first of them is
      // returned, so that later branch can supply the result.
      if (_Occurs == null)
      {
        //  child names of _Path
        string[] childNames = _Path.Split(nodeNameSeparator);
        foreach (string cn in childNames)
        {
          // Once a level is missing, result stays null for the remaining segments.
          if (!string.IsNullOrEmpty(cn))
          {
            result = !started
                          ? _Element.Element(cn)
                          : result == null ? null : result.Element(cn);
            started = true;
          }
        }
      }
      else
        result = SelectElements(_Element, _Path, _Occurs).FirstOrDefault();

      return result;
    }

    /// <summary>
    /// Throws when the number of elements falls outside the inclusive range Occurs.Min to
    /// Occurs.Max. With Min 1 and Max 1, zero or two matches throw, and the message ends with the
    /// actual count. A null _Occurs skips the check.
    /// </summary>
    public static void AssertQuantityElements(string _Path, IEnumerable<XElement> _Elements, Occurs _Occurs)
    {
      if (_Occurs != null)
      {
        int length = _Elements.Count();
        if (length < _Occurs.Min || _Occurs.Max < length)
          throw new Exception("Error in XML-response format: Invalid quantity of nodes '"
                                        + _Path + "' - " + length);
      }
    }

  	/// <summary>
  	/// Same range check applied to the direct children of _Element named _Name; the element readers
  	/// run it before reading the first such child.
  	/// </summary>
  	public static void AssertQuantityElements(this XContainer _Element, string _Name, Occurs _Occurs)
    {
      if (_Occurs != null)
      {
        IEnumerable<XElement> elems = _Element.Elements(_Name);
        int length = elems.Count();
        if (length < _Occurs.Min || _Occurs.Max < length)
          throw new Exception("Error in XML-response format: Invalid quantity of nodes '" + _Name + "' - " + length);
      }
    }

    /// <summary>
    /// Reads the first child named _Name as an int. A missing child throws with the parent's name,
    /// and text that int.Parse rejects throws from the parser. The Occurs check runs first when
    /// given, so a count violation is reported even if a child exists.
    /// </summary>
    public static int GetIntValue(this XElement _Node, string _Name, Occurs _Occurs = null)
    {
      if (_Occurs != null)
        _Node.AssertQuantityElements(_Name, _Occurs);

      XElement valueElem = _Node.Element(_Name);
      if (valueElem == null)
        throw new Exception("Error in XML-response format: Node '" + _Node.Name + "' must have '" + _Name + "' node");

      return int.Parse(valueElem.Value);
    }

    /// <summary>
    /// A null node, a missing child, or text that int.TryParse rejects all yield _Default, but a
    /// failed Occurs check still throws. Parsing uses the current culture.
    /// </summary>
    public static int GetIntValue(this XElement _Node, string _Name, int _Default, Occurs _Occurs = null)
    {
      if (_Node == null)
        return _Default;

      if (_Occurs != null)
        _Node.AssertQuantityElements(_Name, _Occurs);

      XElement valueElem = _Node.Element(_Name);
      if (valueElem == null)
        return _Default;

      int res;
      if (int.TryParse(valueElem.Value, out res))
        return res;
      else
        return _Default;
    }
    
    /// <summary>
    /// Long counterpart of the strict element reader, with the same missing-child and parse
    /// behaviour.
    /// </summary>
    public static long GetLongValue(this XElement _Node, string _Name, Occurs _Occurs = null)
    {
      if (_Occurs != null)
        _Node.AssertQuantityElements(_Name, _Occurs);

      XElement valueElem = _Node.Element(_Name);
      if (valueElem == null)
        throw new Exception("Error in XML-response format: Node '" + _Node.Name + "' must have '" + _Name + "' node");

      return long.Parse(valueElem.Value);
    }

    /// <summary>
    /// Long counterpart of the default-returning reader; "abc" or a value beyond the long range
    /// returns _Default.
    /// </summary>
    public static long GetLongValue(this XElement _Node, string _Name, long _Default, Occurs _Occurs = null)
    {
      if (_Node == null)
        return _Default;

      if (_Occurs != null)
        _Node.AssertQuantityElements(_Name, _Occurs);

      XElement valueElem = _Node.Element(_Name);
      if (valueElem == null)
        return _Default;

      long res;
      if (long.TryParse(valueElem.Value, out res))
        return res;
      else
        return _Default;
    }

    /// <summary>
    /// Attribute readers do no count check, since an element carries at most one attribute of a
    /// given name.
    /// </summary>
    public static long GetLongAttr(this XElement _Node, string _Name)
    {
      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        throw new Exception("Error in XML-response format: Node '" + _Node.Name + "' must have '" + _Name + "' attribute");

      return long.Parse(valueAttr.Value);
    }

    /// <summary>
    /// Returns _Default for a null node, a missing attribute, or text that long.TryParse rejects.
    /// </summary>
    public static long GetLongAttr(this XElement _Node, string _Name, long _Default)
    {
      if (_Node == null)
        return _Default;

      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        return _Default;

      long res;
      if (long.TryParse(valueAttr.Value, out res))
        return res;
      else
        return _Default;
    }

    public static ulong GetULongAttr(this XElement _Node, string _Name)
    {
      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        throw new Exception("Error in XML-response format: Node '" + _Node.Name + "' must have '" + _Name + "' attribute");

      return ulong.Parse(valueAttr.Value);
    }

    public static ulong GetULongAttr(this XElement _Node, string _Name, ulong _Default)
    {
      if (_Node == null)
        return _Default;

      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        return _Default;

      ulong res;
      if (ulong.TryParse(valueAttr.Value, out res))
        return res;
      else
        return _Default;
    }

    /// <summary>
    /// Parses with the invariant culture, so "1.5" reads as 1.5 whatever the machine's locale; the
    /// int and long readers pass no culture and use the current one.
    /// </summary>
    public static double GetDoubleAttr(this XElement _Node, string _Name)
    {
      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        throw new Exception("Error in XML-response format: Node '" + _Node.Name + "' must have '" + _Name + "' attribute");

      return double.Parse(valueAttr.Value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// NumberStyles.Any also accepts thousands separators, currency symbols and parentheses, so
    /// "1,234.5" yields 1234.5 under the invariant culture.
    /// </summary>
    public static double GetDoubleAttr(this XElement _Node, string _Name, double _Default)
    {
      if (_Node == null)
        return _Default;

      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        return _Default;

      double res;
      if (double.TryParse(valueAttr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out res))
        return res;
      else
        return _Default;
    }

    public static int GetIntAttr(this XElement _Node, string _Name)
    {
      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        throw new Exception("Error in XML-response format: Node '" + _Node.Name + "' must have '" + _Name + "' attribute");

      return int.Parse(valueAttr.Value);
    }

    public static int GetIntAttr(this XElement _Node, string _Name, int _Default)
    {
      if (_Node == null)
        return _Default;

      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        return _Default;

      int res;
      if (int.TryParse(valueAttr.Value, out res))
        return res;
      else
        return _Default;
    }

    /// <summary>
    /// True only when the attribute parses to exactly 1: "0" and "2" give false, and text such as
    /// "true" makes int.Parse throw.
    /// </summary>
    public static bool GetBoolAttr(this XElement _Node, string _Name)
    {
      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
				throw new Exception("Error in XML-response format: Node '" + _Node.Name + "' must have '" + _Name + "' attribute");

      return int.Parse(valueAttr.Value) == 1;
    }

    /// <summary>
    /// Here non-numeric text such as "true" returns _Default instead of throwing.
    /// </summary>
    public static bool GetBoolAttr(this XElement _Node, string _Name, bool _Default)
    {
      if (_Node == null)
        return _Default;

      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        return _Default;

      int res;
      if (int.TryParse(valueAttr.Value, out res))
        return res == 1;
      else
        return _Default;
    }

    /// <summary>
    /// Element form of the rule that 1 means true; a missing child throws.
    /// </summary>
    public static bool GetBoolValue(this XElement _Node, string _Name, Occurs _Occurs = null)
    {
      if (_Occurs != null)
        _Node.AssertQuantityElements(_Name, _Occurs);

      XElement valueElem = _Node.Element(_Name);
      if (valueElem == null)
        throw new Exception("Error in XML-response format: Node '" + _Node.Name + "' must have '" + _Name + "' attribute");

      return int.Parse(valueElem.Value) == 1;
    }

    public static bool GetBoolValue(this XElement _Node, string _Name, bool _Default, Occurs _Occurs = null)
    {
      if (_Node == null)
        return _Default;

      if (_Occurs != null)
        _Node.AssertQuantityElements(_Name, _Occurs);

      XElement valueElem = _Node.Element(_Name);
      if (valueElem == null)
        return _Default;

      int res;
      if (int.TryParse(valueElem.Value, out res))
        return res == 1;
      else
        return _Default;
    }

    /// <summary>
    /// Returns the raw attribute text; an empty attribute gives an empty string, not an error.
    /// </summary>
    public static string GetStrAttr(this XElement _Node, string _Name)
    {
      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        throw new Exception("Error in XML-response format: Node '" + _Node.Name + "' must have '" + _Name + "' attribute");

      return valueAttr.Value;
    }

    public static string GetStrAttr(this XElement _Node, string _Name, string _Default)
    {
      if (_Node == null)
        return _Default;

      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        return _Default;

      return valueAttr.Value;
    }

    /// <summary>
    /// Enum.Parse accepts member names, comma-separated flag names and numeric strings; an unknown
    /// name or a missing attribute throws.
    /// </summary>
    public static T GetEnumAttr<T>(this XElement _Node, string _Name, bool _IgnoreCase = false)
    {
      return (T)Enum.Parse(typeof(T), _Node.GetStrAttr(_Name), _IgnoreCase);
    }

    /// <summary>
    /// A missing attribute falls back to the text of _Default, which parses back to _Default. Any
    /// exception, including one for an unknown name, is caught and also yields _Default.
    /// </summary>
    public static T GetEnumAttr<T>(this XElement _Node, string _Name, T _Default, bool _IgnoreCase = false)
    {
      try
      {
        return (T)Enum.Parse(typeof (T), _Node.GetStrAttr(_Name, _Default.ToString()), _IgnoreCase);
      }
      catch
      {
        return _Default;
      }
    }

    /// <summary>
    /// XElement.Value concatenates all descendant text, so a child with nested elements returns
    /// their joined text.
    /// </summary>
    public static string GetStrValue(this XElement _Node, string _Name, Occurs _Occurs=null)
    {
      if (_Occurs != null)
        _Node.AssertQuantityElements(_Name, _Occurs);

      XElement valueElem = _Node.Element(_Name);
      if (valueElem == null)
        throw new Exception("Error in XML-response format: Node '" + _Node.Name + "' must have '" + _Name + "' node");

      return valueElem.Value;
    }

    public static string GetStrValue(this XElement _Node, string _Name, string _Default, Occurs _Occurs = null)
    {
      if (_Node == null)
        return _Default;

      if (_Occurs != null)
        _Node.AssertQuantityElements(_Name, _Occurs);

      XElement valueElem = _Node.Element(_Name);
      if (valueElem == null)
        return _Default;

      return valueElem.Value;
    }

    public static T GetEnumValue<T>(this XElement _Node, string _Name, Occurs _Occurs=null)
    {
      return (T)Enum.Parse(typeof(T), _Node.GetStrValue(_Name, _Occurs));
    }

    /// <summary>
    /// Only a null node or a missing child falls back to _Default, through its name. Unlike the
    /// attribute variant there is no catch, so unrecognised text still throws from Enum.Parse.
    /// </summary>
    public static T GetEnumValue<T>(this XElement _Node, string _Name, T _Default, Occurs _Occurs = null)
    {
      return (T)Enum.Parse(typeof(T), _Node.GetStrValue(_Name, _Default.ToString(), _Occurs));
    }
    

    /// <summary>
    /// Float counterparts of the double readers, with the same invariant-culture parsing.
    /// </summary>
    public static float GetFloatAttr(this XElement _Node, string _Name)
    {
      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        throw new Exception("Error in XML-response format: Node '" + _Node.Name + "' must have '" + _Name + "' attribute");

      return float.Parse(valueAttr.Value, CultureInfo.InvariantCulture);
    }

    public static float GetFloatAttr(this XElement _Node, string _Name, float _Default)
    {
      if (_Node == null)
        return _Default;

      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        return _Default;

      float res;
      if (float.TryParse(valueAttr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out res))
        return res;
      else
        return _Default;
    }

    /// <summary>
    /// Accepts either an integer, which is passed to Utility.DateTimeFromUnixMilliseconds and
    /// converted with ToLocalTime, or text that DateTime.TryParse accepts in the current culture.
    /// Anything else returns _Default. The integer check comes first, so a purely numeric value
    /// such as "1500" is taken as milliseconds.
    /// </summary>
    public static DateTime GetDateTimeAttr(this XElement _Node, string _Name, DateTime _Default)
    {
      if (_Node == null)
        return _Default;

      XAttribute valueAttr = _Node.Attribute(_Name);
      if (valueAttr == null)
        return _Default;

      long lres = 0;
      if (long.TryParse(valueAttr.Value, out lres))
        return Utility.DateTimeFromUnixMilliseconds(lres).ToLocalTime();

      DateTime res = _Default;
      if (DateTime.TryParse(valueAttr.Value, out res))
        return res;

      return _Default;
    }
  }
