using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core.Design
{
	/// <summary>
	/// Lets the property grid open a language's region keywords to edit Start and End.
	/// </summary>
	public class RegionKeywordsConverter : ExpandableObjectConverter
	{
	}
}
