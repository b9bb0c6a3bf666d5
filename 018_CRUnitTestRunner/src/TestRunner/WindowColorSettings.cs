using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.CodeRush.Core;

namespace CR_UnitTestRunner
{
	/// <summary>
	/// The test runner window's colours, registered with the core's colour settings under the window's options page:
	/// one setting per <see cref="ColorElement"/>, in the groups of <see cref="ColorGroup"/>.
	/// </summary>
	public class WindowColorSettings : ColorSettingGroup
	{
		static readonly Dictionary<ColorElement, ColorGroup> groups = new Dictionary<ColorElement, ColorGroup> {
			{ ColorElement.Passed, ColorGroup.Results }, { ColorElement.Error, ColorGroup.Results }, { ColorElement.Ignore, ColorGroup.Results },
			{ ColorElement.Comparison, ColorGroup.Results },
			{ ColorElement.Type, ColorGroup.Code }, { ColorElement.Member, ColorGroup.Code }, { ColorElement.Namespace, ColorGroup.Code },
			{ ColorElement.Dot, ColorGroup.Code }, { ColorElement.Comma, ColorGroup.Code }, { ColorElement.Parens, ColorGroup.Code },
			{ ColorElement.In, ColorGroup.Code }, { ColorElement.ParameterName, ColorGroup.Code },
			{ ColorElement.Background, ColorGroup.Window }, { ColorElement.Text, ColorGroup.Window }, { ColorElement.Link, ColorGroup.Window },
			{ ColorElement.Separator, ColorGroup.Window }
		};

		public WindowColorSettings()
			: base(OptTestRunnerWindow.GetPageName())
		{
			AddSetting(ColorElement.Passed, "Passed", Color.Green);
			AddSetting(ColorElement.Error, "Failed", Color.Red);
			AddSetting(ColorElement.Ignore, "Ignored", Color.DarkGoldenrod);
			AddSetting(ColorElement.Comparison, "Expected and actual values", Color.DarkRed);
			AddSetting(ColorElement.Type, "Type", Color.Teal);
			AddSetting(ColorElement.Member, "Member", Color.Black);
			AddSetting(ColorElement.Namespace, "Namespace", Color.Gray);
			AddSetting(ColorElement.Dot, "Dot", Color.Gray);
			AddSetting(ColorElement.Comma, "Comma", Color.Gray);
			AddSetting(ColorElement.Parens, "Parentheses", Color.Gray);
			AddSetting(ColorElement.In, "In", Color.Blue);
			AddSetting(ColorElement.ParameterName, "Parameter name", Color.DimGray);
			AddSetting(ColorElement.Background, "Background", Color.White);
			AddSetting(ColorElement.Text, "Text", Color.Black);
			AddSetting(ColorElement.Link, "Link", Color.Blue);
			AddSetting(ColorElement.Separator, "Separator", Color.LightGray);
		}
		void AddSetting(ColorElement element, string displayName, Color defaultColor)
		{
			AddSetting(element.ToString(), displayName, defaultColor);
		}
		public ColorSetting this[ColorElement element]
		{
			get { return this[element.ToString()]; }
		}
		/// <summary>The settings of a group, in the order of their elements.</summary>
		public IEnumerable<ColorSetting> this[ColorGroup group]
		{
			get { return groups.Where(pair => pair.Value == group).Select(pair => this[pair.Key]).Where(setting => setting != null); }
		}
		public static string GetGroupName(ColorGroup group)
		{
			switch (group)
			{
				case ColorGroup.Results:
					return "Results";
				case ColorGroup.Code:
					return "Code";
				default:
					return "Window";
			}
		}
	}
}
