/*
 * Supplies the foreground colors for the test output classifications, keyed by classification
 * name, with one table for dark themes and one for light. The MEF export lets each format
 * definition import the manager and read CurrentColors in its constructor. The theme is checked on
 * every read of CurrentColors, so each caller gets the table that matches the theme at that
 * moment.
 */
using DevExpress.CodeRush.Wpf;
using Microsoft.VisualStudio.Text.Classification;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Media;

namespace DevExpress.CodeRush.VSTestRunner.Classifications
{
	[Export]
	public class ClassificationColorManager
	{
	   Dictionary<string, Color> darkColors { get; }
	   Dictionary<string, Color> lightColors { get; }	 
	public ClassificationColorManager()
		{
			// Keys must match the names the format definitions use as DisplayName, because they
			// look colors up with the indexer, which throws KeyNotFoundException for a missing
			// key.
			lightColors = new Dictionary<string, Color>()
			{
				{FailedClassificationType.FailedName, (Color)ColorConverter.ConvertFromString("#D32E0E") },
				{IgnoredClassificationType.IgnoredName, (Color)ColorConverter.ConvertFromString("#DD8102") },
				{SummaryClassificationType.PassedName, (Color)ColorConverter.ConvertFromString("#2D922C") },
				{ProjectSeparatorClassificationType.SeparatorName, Color.FromRgb(0x99, 0x99, 0x99) },
				{"Warning", (Color)ColorConverter.ConvertFromString("#DD8102") }
			};
			darkColors = new Dictionary<string, Color>()
			{
				{FailedClassificationType.FailedName, (Color)ColorConverter.ConvertFromString("#D73010") },
				{IgnoredClassificationType.IgnoredName, (Color)ColorConverter.ConvertFromString("#FF9908") },
				{SummaryClassificationType.PassedName, (Color)ColorConverter.ConvertFromString("#2C922E") },
				{ProjectSeparatorClassificationType.SeparatorName, Color.FromRgb(0x99, 0x99, 0x99) },
				{"Warning", (Color)ColorConverter.ConvertFromString("#FF9908") }
			};
		}
		public Dictionary<string, Color> CurrentColors
		{
			get
			{
				bool isDark = UIThemeHolder.Instance.IsDarkTheme;
				return isDark ? darkColors : lightColors;
			}
		}
	}
}
