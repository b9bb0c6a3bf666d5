/*
 * Holds one named code issue plus a list of text ranges, and writes it to and reads it from XML.
 * The issue element carries the name as an attribute and holds a Ranges element with one Range
 * child per range, written as "[start; end]". Reading parses each range string back. Malformed
 * text becomes an empty point or range rather than an error, so a bad entry still adds a range to
 * the list.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using System.Xml;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
	public class CodeIssueInfo : CodeIssueInfoBase
	{
		protected const string STR_Range = "Range";
		protected const string STR_Ranges = "Ranges";

		List<TextRange> _Ranges; 
		public CodeIssueInfo()
		{
			_Ranges = new List<TextRange>();
		}
		/// <summary>
		/// Expects exactly two comma-separated integers. Int32.TryParse accepts surrounding
		/// whitespace, so "3, 7" parses. A wrong part count or a non-integer part gives
		/// TextPoint.Empty; for example, "3" and "3,x" both do.
		/// </summary>
		private TextPoint ParsePoint(string point)
		{
			string[] parts = point.Split(new char[]{','});
			if (parts.Length != 2)
				return TextPoint.Empty;
			int i;
			if (!Int32.TryParse(parts[0], out i))
				return TextPoint.Empty;

			int j;
			if (!Int32.TryParse(parts[1], out j))
				return TextPoint.Empty;
			return new TextPoint(i, j);
		}
		private TextRange ParseRange(string range)
		{
			TextRange result = TextRange.Empty;
			// Strips brackets and spaces from both ends, then splits on ';' and drops empty
			// pieces. For example, "[1,2; 3,4]" becomes "1,2" and " 3,4". Anything other than two
			// pieces returns TextRange.Empty.
			string[] parts = range.Trim(new char[]{'[', ']', ' '}).Split(new string[]{";"}, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length != 2)
				return result;
			return new TextRange(ParsePoint(parts[0]), ParsePoint(parts[1]));
		}
		private string RangeToString(TextRange range)
		{
			return "[" + range.Start + "; " + range.End + "]";
		}
		public void AddRange(TextRange range)
		{
			_Ranges.Add(range);
		}
		public void WriteToXml(XmlWriter writer)
		{
			writer.WriteStartElement(STR_Issue);
			writer.WriteAttributeString(STR_Name, Name);
			writer.WriteStartElement(STR_Ranges);
			_Ranges.ForEach((range) => writer.WriteElementString(STR_Range, RangeToString(range)));
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
		public void ReadFromXml(XmlReader reader)
		{
			Name = reader.GetAttribute(STR_Name);
			reader.ReadStartElement(STR_Issue);
			// An empty <Ranges/> has no end tag, so it is detected before ReadStartElement
			// consumes it. Otherwise the ReadEndElement below would look for a closing tag that is
			// not there.
			bool isEmptyRanges = reader.IsStartElement(STR_Ranges) && reader.IsEmptyElement;
			reader.ReadStartElement(STR_Ranges);
			while (!isEmptyRanges && reader.IsStartElement(STR_Range))
			{
				string s = reader.ReadElementString(STR_Range);
				TextRange range = ParseRange(s);
				_Ranges.Add(range);
			}
			if (!isEmptyRanges)
				reader.ReadEndElement();
			reader.ReadEndElement();
		}

		public IList<TextRange> Ranges
		{
			// Returns a read-only wrapper over the live list, so ranges are added only through
			// AddRange or ReadFromXml.
			get { return _Ranges.AsReadOnly(); }
		}
	}
}
