/*
 * Query helpers over LINQ to XML that match elements by name at any depth rather than by real path
 * syntax.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Telvatia.Portable.Utils
{
	public class LXMLHelper
	{
		public static string getAttSeguro(XElement n, string att, string defecto)
		{
			IEnumerable<XAttribute> t = n.Attributes (att);
			if (t.Count () > 0)
				return t.First ().Value;
			else
				return defecto;
		}
		/// <summary>
		/// Descendants matches at every depth below doc, not just direct children, and never doc
		/// itself.
		/// </summary>
		public static List<XElement> SelectNodes(XElement doc, string pathtree)
		{
			IEnumerable<XElement> r = doc.Descendants (pathtree);
			return r.ToList ();
		}
		public static List<XElement> SelectNodes(IEnumerable<XElement> doc, string pathtree)
		{
			List<XElement> t = new List<XElement> ();
			foreach (XElement n in doc)
			{
				t.AddRange (SelectNodes (n, pathtree));
			}
			return t;
		}
		/// <summary>
		/// Each name searches the descendants of the previous step's matches, so ("a","b") yields
		/// every b anywhere under any a below the root. Nested matches can appear more than once.
		/// An empty pathtree makes First throw InvalidOperationException.
		/// </summary>
		public static List<XElement> SelectNodes(XDocument doc, params string[] pathtree)
		{
			List<XElement> final = new List<XElement> ();
			List<XElement> tmp = doc.Root.Descendants (pathtree.First ()).ToList ();
			for (int i=1; i<pathtree.Length; i++)
			{
				tmp = SelectNodes (tmp, pathtree[i]);
			}
			return tmp;
		}
		public static XElement SelectSingleNode(XDocument doc, params string[] pathtree)
		{
			return SelectNodes (doc, pathtree).FirstOrDefault ();
		}
	}
}
