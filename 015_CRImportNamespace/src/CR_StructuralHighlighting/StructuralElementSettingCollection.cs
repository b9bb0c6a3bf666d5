/*
 * Holds one highlight setting per kind of language element: whether to paint it, its color,
 * opacity and thickness. The Find overloads all pass through the four-argument Find and return the
 * first match. Markup entries are matched by tag name, ignoring case, and all others by element
 * type plus connection type. Save writes a Count and then one set of indexed keys per item under a
 * single collection name. Load clears the list, reads those keys back and rebuilds the built-in
 * defaults when the stored count is zero. IncreaseContrast rewrites the opacity of each item that
 * has no custom opacity yet.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_StructuralHighlighting
{
	public class StructuralElementSettingCollection : List<StructuralElementSetting>
	{
		/// <summary>
		/// Maps an opacity halfway toward 255, which works out to (value + 255) / 2. For 50: diff
		/// is 102.5, the sum is 152.5, and Convert.ToInt32 rounds half to even, giving 152. For
		/// 300: diff is -22.5, the sum is 277.5, which rounds to 278 and is clamped to 255.
		/// </summary>
		private int GetAlphaComponent(float value)
		{
			// Increases the contrast
			float diff = (255f - value)/2f;
			int alpha = Convert.ToInt32(value + diff);
			if (alpha > 255)
				alpha = 255;
			return alpha;
		}

		/// <summary>
		/// Builds a setting with the constructor's own color and opacity, then overrides only the
		/// paint flag. InitializeWithDefaults uses this to turn off the outer containers, from
		/// namespace through enum.
		/// </summary>
		private void Add(string name, LanguageElementType elementType, bool shouldPaint)
		{
			StructuralElementSetting newSetting = new StructuralElementSetting(name, elementType);
			newSetting.ShouldPaint = shouldPaint;
			base.Add(newSetting);
		}
		
		/// <summary>
		/// These private overloads sit beside the public List.Add(StructuralElementSetting). Each
		/// only picks a different constructor, so InitializeWithDefaults can list each entry on one
		/// line.
		/// </summary>
		private void Add(string name, LanguageElementType elementType, Color color, int opacity)
		{
			StructuralElementSetting newSetting = new StructuralElementSetting(name, elementType, color, opacity);
			base.Add(newSetting);
		}

		private void Add(string name, LanguageElementType elementType, Color color)
		{
			StructuralElementSetting newSetting = new StructuralElementSetting(name, elementType, color);
			base.Add(newSetting);
		}
		
		private void Add(string name, LanguageElementType elementType)
		{
			base.Add(new StructuralElementSetting(name, elementType));
		}
		
		/// <summary>
		/// Creates an entry keyed by a pair of types. Find only returns it when it is called with
		/// the same connection type, as Find(If, Else) does for the if-else link.
		/// </summary>
		private void Add(string name, LanguageElementType elementType, LanguageElementType connectionType, Color color)
		{
			base.Add(new StructuralElementSetting(name, elementType, connectionType, color));
		}

		/// <summary>
		/// Else-if blocks are folded into the Else type, so they take the "Else" setting. The
		/// defaults have no separate ElseIf entry.
		/// </summary>
		private LanguageElementType GetSettingType(LanguageElement block)
		{
			LanguageElementType result = block.ElementType;
			if (result == LanguageElementType.ElseIf)
				result = LanguageElementType.Else;
			return result;
		}

		/// <summary>
		/// Marks each adjusted item as custom opacity. A second call then skips it, so the boost
		/// happens once per item, and Save will write the new opacity. Items that already had a
		/// custom opacity keep their value.
		/// </summary>
		public void IncreaseContrast()
		{
			foreach (StructuralElementSetting setting in this)
			{
				if (setting.UseCustomOpacity)
					continue;

				setting.Opacity = GetAlphaComponent(setting.Opacity);
				setting.UseCustomOpacity = true;
			}
		}

		/// <summary>
		/// Passes Unknown as the connection type, so this matches only entries whose
		/// ConnectionElementType is Unknown. For a Markup type it always returns null, because no
		/// name is supplied.
		/// </summary>
		public StructuralElementSetting Find(LanguageElementType elementType)
		{
			return Find(elementType, LanguageElementType.Unknown);
		}

		/// <summary>
		/// Used for markup tags. For any other element type the name is ignored by the
		/// four-argument Find.
		/// </summary>
		public StructuralElementSetting Find(LanguageElementType elementType, string name)
		{
			return Find(elementType, LanguageElementType.Unknown, name);
		}

		public StructuralElementSetting Find(LanguageElementType fromType, LanguageElementType connectingType)
		{
			return Find(fromType, connectingType, null);
		}

		/// <summary>
		/// The Markup branch needs a name. A null or empty name returns null at once.
		/// </summary>
		public StructuralElementSetting Find(LanguageElementType fromType, LanguageElementType connectingType, string name)
		{
			if (fromType == LanguageElementType.Markup)
			{
				if (String.IsNullOrEmpty(name))
					return null;
				foreach (StructuralElementSetting setting in this)
				{
					// String.Compare with ignoreCase true means "DIV" finds the "div" entry. If
					// two markup entries share a name, the earlier one in the list is always
					// returned.
					if (setting.ElementType == LanguageElementType.Markup)
						if (String.Compare(setting.Name, name, true) == 0)
							return setting;
				}
			}
			else
			{
				// The name plays no part here. Both the element type and the connection type must
				// match exactly, and the first match in list order is returned.
				foreach (StructuralElementSetting setting in this)
				{
					if (setting.ElementType == fromType && setting.ConnectionElementType == connectingType)
						return setting;
				}
			}
			return null;
		}

		/// <summary>
		/// A null element gives null. Otherwise the element's own Name is passed on, so markup
		/// elements are looked up by their tag name.
		/// </summary>
		public StructuralElementSetting Find(LanguageElement element)
		{
			if (element == null)
				return null;
			return Find(GetSettingType(element), LanguageElementType.Unknown, element.Name);
		}

		/// <summary>
		/// Goes through Find(elementType), so the Unknown connection type applies. It returns false
		/// for Markup and for types that exist only as one side of a connection entry.
		/// </summary>
		public bool Contains(LanguageElementType elementType)
		{
			return Find(elementType) != null;
		}

		#region Save & Load

		/// <summary>
		/// A null storage makes this do nothing. Keys are written per index, as "Item0.Name",
		/// "Item0.ShouldPaint" and so on, and Count records how many indexes Load should read. If
		/// the list has shrunk, keys left from higher indexes are ignored on load, because Load
		/// stops at Count.
		/// </summary>
		public void Save(string collectionName, DecoupledStorage decoupledStorage)
		{
			if (decoupledStorage == null)
				return;
			decoupledStorage.WriteInt32(collectionName, "Count", Count);
			for (int i = 0; i < Count; i++)
			{
				string itemName = "Item" + i.ToString();
				StructuralElementSetting setting = this[i];
				decoupledStorage.WriteBoolean(collectionName, itemName + ".ShouldPaint", setting.ShouldPaint);
				decoupledStorage.WriteBoolean(collectionName, itemName + ".UseCustomColor", setting.UseCustomColor);
				decoupledStorage.WriteBoolean(collectionName, itemName + ".UseCustomOpacity", setting.UseCustomOpacity);
				decoupledStorage.WriteBoolean(collectionName, itemName + ".UseCustomThickness", setting.UseCustomThickness);
				decoupledStorage.WriteString(collectionName, itemName + ".Name", setting.Name);
				decoupledStorage.WriteEnum(collectionName, itemName + ".EnumType", setting.ElementType);
				decoupledStorage.WriteEnum(collectionName, itemName + ".ConnectionType", setting.ConnectionElementType);
				// Color, opacity and thickness are written only when their custom flag is set.
				// Load reads each of them only under the same flag, so the two methods must change
				// together.
				if (setting.UseCustomColor)
					decoupledStorage.WriteColor(collectionName, itemName + ".Color", setting.Color);
				if (setting.UseCustomOpacity)
					decoupledStorage.WriteInt32(collectionName, itemName + ".Opacity", setting.Opacity);
				if (setting.UseCustomThickness)
					decoupledStorage.WriteInt32(collectionName, itemName + ".Thickness", setting.Thickness);
			}
		}

		/// <summary>
		/// Clearing comes first. A null storage therefore leaves the collection empty, and since it
		/// returns before the count check, defaults are not restored in that case.
		/// </summary>
		public void Load(string collectionName, DecoupledStorage decoupledStorage)
		{
			Clear();
			if (decoupledStorage == null)
				return;
			// A missing Count reads as 0. After the loop, that triggers InitializeWithDefaults.
			int count = decoupledStorage.ReadInt32(collectionName, "Count", 0);
			for (int i = 0; i < count; i++)
			{
				string itemName = "Item" + i.ToString();
				bool shouldPaint = decoupledStorage.ReadBoolean(collectionName, itemName + ".ShouldPaint", true);
				bool useCustomColor = decoupledStorage.ReadBoolean(collectionName, itemName + ".UseCustomColor", false);
				bool useCustomOpacity = decoupledStorage.ReadBoolean(collectionName, itemName + ".UseCustomOpacity", false);
				bool useCustomThickness = decoupledStorage.ReadBoolean(collectionName, itemName + ".UseCustomThickness", false);
				// The enum key is "EnumType" and the connection key is "ConnectionType". Both must
				// match the names Save uses. Missing values fall back to Unknown.
				LanguageElementType elementType = (LanguageElementType)decoupledStorage.ReadEnum(collectionName, itemName + ".EnumType", typeof(LanguageElementType), LanguageElementType.Unknown);
				LanguageElementType connectionType = (LanguageElementType)decoupledStorage.ReadEnum(collectionName, itemName + ".ConnectionType", typeof(LanguageElementType), LanguageElementType.Unknown);
				string name = decoupledStorage.ReadString(collectionName, itemName + ".Name", "");
				// Items with a missing or empty name are dropped. The loaded list can then be
				// shorter than the stored count, and later items move down to fill the indexes.
				if (name != null && name != "")
				{
					// With neither custom color nor custom opacity, the three-argument constructor
					// is used, so the item keeps its constructor defaults. Thickness is still set
					// explicitly in both branches.
					if (!useCustomColor && !useCustomOpacity)
					{
						StructuralElementSetting item = new StructuralElementSetting(name, elementType, connectionType);
						item.ShouldPaint = shouldPaint;
						if (useCustomThickness)
						{
							item.UseCustomThickness = true;
							item.Thickness = decoupledStorage.ReadInt32(collectionName, itemName + ".Thickness", StructuralElementSetting.DefaultThickness);
						}
						else
						{
							item.Thickness = StructuralElementSetting.DefaultThickness;
						}
						base.Add(item);
					}
					else
					{
						// Any part without its custom flag falls back to the static default. For
						// example, an item with custom opacity only gets DefaultColor together
						// with its stored opacity.
						Color color;
						if (useCustomColor)
							color = decoupledStorage.ReadColor(collectionName, itemName + ".Color", StructuralElementSetting.DefaultColor);
						else
							color = StructuralElementSetting.DefaultColor;
						int opacity;
						if (useCustomOpacity)
							opacity = decoupledStorage.ReadInt32(collectionName, itemName + ".Opacity", StructuralElementSetting.DefaultOpacity);
						else
							opacity = StructuralElementSetting.DefaultOpacity;
						
						StructuralElementSetting item = new StructuralElementSetting(name, elementType, connectionType, color, opacity);
						// The flags are restored after construction. This keeps the next Save
						// writing the same optional keys, and it keeps IncreaseContrast from
						// adjusting an opacity that was stored as custom.
						item.UseCustomColor = useCustomColor;
						item.UseCustomOpacity = useCustomOpacity;
						item.ShouldPaint = shouldPaint;
						if (useCustomThickness)
						{
							item.UseCustomThickness = true;
							item.Thickness = decoupledStorage.ReadInt32(collectionName, itemName + ".Thickness", StructuralElementSetting.DefaultThickness);
						}
						else
						{
							item.Thickness = StructuralElementSetting.DefaultThickness;
						}
						base.Add(item);
					}
				}
			}
			// Checks the stored count, not the number of items loaded. If every stored item had an
			// empty name, the collection stays empty instead of falling back to defaults.
			if (count == 0)
				InitializeWithDefaults();
		}
		#endregion //Save & Load
		/// <summary>
		/// Clears the list first, so any settings already loaded are replaced rather than merged.
		/// </summary>
		public void InitializeWithDefaults()
		{
			Clear();
			// DefaultColor is static and shared. Setting it here also changes the color Load falls
			// back to for items stored without a custom color.
			StructuralElementSetting.DefaultColor = Color.DarkBlue;
			// These five entries are created with painting turned off. Every other default keeps
			// whatever paint flag the constructor gives it.
			Add("Namespace", LanguageElementType.Namespace, false);
			Add("Class", LanguageElementType.Class, false);
			Add("Struct", LanguageElementType.Struct, false);
			Add("Interface", LanguageElementType.Interface, false);
			Add("Enum", LanguageElementType.Enum, false);
			Add("C++ Union", LanguageElementType.Union);
			// The explicit 50 here is an opacity. IncreaseContrast treats entries like this one as
			// non-custom and moves them to 152.
			Add("Method", LanguageElementType.Method, Color.DarkRed, 50);
			Add("Property", LanguageElementType.Property, Color.DarkGreen, 50);
			Add("Property Getter", LanguageElementType.PropertyGetter, Color.Red, 50);
			Add("Property Setter", LanguageElementType.PropertySetter, Color.Red, 50);
			Add("Event", LanguageElementType.Event, Color.Red);
			Add("Event Add", LanguageElementType.EventAdd, Color.Red, 50);
			Add("Event Remove", LanguageElementType.EventRemove, Color.Red, 50);
			Add("Event Raise", LanguageElementType.EventRaise, Color.Red, 50);
			Add("Try", LanguageElementType.Try);
			Add("Finally", LanguageElementType.Finally);
			Add("Catch", LanguageElementType.Catch);
			Add("For", LanguageElementType.For);
			Add("ForEach", LanguageElementType.ForEach);
			Add("Block", LanguageElementType.Block);
			Add("While", LanguageElementType.While);
			Add("Do", LanguageElementType.Do);
			Add("With", LanguageElementType.With, Color.DodgerBlue, 50);
			Add("Switch", LanguageElementType.Switch, Color.DarkOrange);
			Add("Case", LanguageElementType.Case, Color.DarkOrange);
			Add("If", LanguageElementType.If, Color.DarkOrange);
			Add("Else", LanguageElementType.Else, Color.DarkOrange);
			// This entry is only reachable through Find(If, Else). Find(If) returns the plain "If"
			// entry above, because the connection types differ.
			Add("If-Else connection", LanguageElementType.If, LanguageElementType.Else, Color.DarkOrchid);
			Add("Fixed", LanguageElementType.Fixed);
			Add("Lock", LanguageElementType.Lock);
			Add("Using", LanguageElementType.Using);
			Add("C++ Assembler statement", LanguageElementType.AsmStatement);
			Add("Object Initializer", LanguageElementType.ObjectInitializer, Color.DodgerBlue, 50);
			Add("Anonymous delegates", LanguageElementType.AnonymousMethodExpression);
			Add("Lambda Expressions", LanguageElementType.Lambda);
			Add("Array initializers", LanguageElementType.ArrayInitializer);
			// These web-related element types are ordinary non-markup entries. They are matched by
			// type alone, not by name.
			Add("Css style rule", LanguageElementType.CompoundStatement, Color.Red);
			Add("Server control element", LanguageElementType.CodeBlockExpression, Color.Red);
			Add("Html script", LanguageElementType.JavascriptBlock, Color.Red);
			Add("Html style", LanguageElementType.StylesheetBlock, Color.Red);
			Add("Asp code embedding", LanguageElementType.InlineVbScriptBlock, Color.Red);
			Add("Content place holder", LanguageElementType.ContentPlaceHolder, Color.Red);
			// From here on, every entry is a Markup setting keyed by its tag name. The
			// four-argument Find checks these in list order and returns the first whose name
			// matches, ignoring case.
			Add("a", LanguageElementType.Markup, Color.Green);
			Add("abbr", LanguageElementType.Markup, Color.Tomato);
			Add("acronym", LanguageElementType.Markup, Color.SteelBlue);
			Add("address", LanguageElementType.Markup, Color.Aqua);
			Add("applet", LanguageElementType.Markup, Color.Aquamarine);
			Add("area", LanguageElementType.Markup, Color.NavajoWhite);
			Add("b", LanguageElementType.Markup, Color.Navy);
			Add("base", LanguageElementType.Markup, Color.Turquoise);
			Add("basefont", LanguageElementType.Markup, Color.Black);
			Add("bdo", LanguageElementType.Markup, Color.Blue);
			Add("big", LanguageElementType.Markup, Color.BlueViolet);
			Add("blockquote", LanguageElementType.Markup, Color.Brown);
			Add("body", LanguageElementType.Markup, Color.BurlyWood);
			Add("br", LanguageElementType.Markup, Color.CadetBlue);
			Add("button", LanguageElementType.Markup, Color.Chartreuse);
			Add("caption", LanguageElementType.Markup, Color.Chocolate);
			Add("center", LanguageElementType.Markup, Color.Coral);
			Add("cite", LanguageElementType.Markup, Color.CornflowerBlue);
			Add("code", LanguageElementType.Markup, Color.Olive);
			Add("col", LanguageElementType.Markup, Color.Crimson);
			Add("colgroup", LanguageElementType.Markup, Color.Cyan);
			Add("dd", LanguageElementType.Markup, Color.DarkBlue);
			Add("del", LanguageElementType.Markup, Color.DarkCyan);
			Add("dfn", LanguageElementType.Markup, Color.DarkGoldenrod);
			Add("dir", LanguageElementType.Markup, Color.DarkGray);
			Add("div", LanguageElementType.Markup, Color.DarkGreen);
			Add("dl", LanguageElementType.Markup, Color.DarkKhaki);
			Add("dt", LanguageElementType.Markup, Color.DarkMagenta);
			Add("em", LanguageElementType.Markup, Color.DarkOliveGreen);
			Add("fieldset", LanguageElementType.Markup, Color.DarkOrange);
			Add("font", LanguageElementType.Markup, Color.DarkOrchid);
			Add("form", LanguageElementType.Markup, Color.DarkRed);
			Add("frame", LanguageElementType.Markup, Color.DarkSalmon);
			Add("frameset", LanguageElementType.Markup, Color.DarkSeaGreen);
			Add("h1", LanguageElementType.Markup, Color.DarkSlateBlue);
			Add("h2", LanguageElementType.Markup, Color.DarkSlateGray);
			Add("h3", LanguageElementType.Markup, Color.DarkTurquoise);
			Add("h4", LanguageElementType.Markup, Color.DarkViolet);
			Add("h5", LanguageElementType.Markup, Color.DeepPink);
			Add("h6", LanguageElementType.Markup, Color.DeepSkyBlue);
			Add("head", LanguageElementType.Markup, Color.DimGray);
			Add("hr", LanguageElementType.Markup, Color.DodgerBlue);
			Add("html", LanguageElementType.Markup, Color.Firebrick);
			Add("i", LanguageElementType.Markup, Color.OliveDrab);
			Add("iframe", LanguageElementType.Markup, Color.ForestGreen);
			Add("img", LanguageElementType.Markup, Color.Fuchsia);
			Add("input", LanguageElementType.Markup, Color.Gainsboro);
			Add("ins", LanguageElementType.Markup, Color.Orange);
			Add("isindex", LanguageElementType.Markup, Color.Gold);
			Add("kbd", LanguageElementType.Markup, Color.Goldenrod);
			Add("label", LanguageElementType.Markup, Color.Gray);
			Add("legend", LanguageElementType.Markup, Color.Green);
			Add("li", LanguageElementType.Markup, Color.GreenYellow);
			Add("link", LanguageElementType.Markup, Color.OrangeRed);
			Add("map", LanguageElementType.Markup, Color.HotPink);
			Add("menu", LanguageElementType.Markup, Color.IndianRed);
			Add("meta", LanguageElementType.Markup, Color.Indigo);
			Add("noframes", LanguageElementType.Markup, Color.Orchid);
			Add("noscript", LanguageElementType.Markup, Color.Khaki);
			Add("object", LanguageElementType.Markup, Color.Lavender);
			Add("ol", LanguageElementType.Markup, Color.MediumPurple);
			Add("optgroup", LanguageElementType.Markup, Color.LawnGreen);
			Add("option", LanguageElementType.Markup, Color.PaleGreen);
			Add("p", LanguageElementType.Markup, Color.LightBlue);
			Add("param", LanguageElementType.Markup, Color.LightCoral);
			Add("pre", LanguageElementType.Markup, Color.PaleTurquoise);
			Add("q", LanguageElementType.Markup, Color.PaleVioletRed);
			Add("s", LanguageElementType.Markup, Color.YellowGreen);
			Add("samp", LanguageElementType.Markup, Color.LightGreen);
			Add("script", LanguageElementType.Markup, Color.LightPink);
			Add("select", LanguageElementType.Markup, Color.LightSalmon);
			Add("small", LanguageElementType.Markup, Color.LightSeaGreen);
			Add("small", LanguageElementType.Markup, Color.LightSkyBlue);
			Add("span", LanguageElementType.Markup, Color.LightSlateGray);
			Add("strike", LanguageElementType.Markup, Color.LightSteelBlue);
			Add("strong", LanguageElementType.Markup, Color.PeachPuff);
			Add("style", LanguageElementType.Markup, Color.Lime);
			Add("sub", LanguageElementType.Markup, Color.LimeGreen);
			Add("sup", LanguageElementType.Markup, Color.Peru);
			Add("table", LanguageElementType.Markup, Color.Magenta);
			Add("tbody", LanguageElementType.Markup, Color.Maroon);
			Add("td", LanguageElementType.Markup, Color.MediumAquamarine);
			Add("textarea", LanguageElementType.Markup, Color.MediumBlue);
			Add("tfoot", LanguageElementType.Markup, Color.MediumOrchid);
			Add("th", LanguageElementType.Markup, Color.MediumPurple);
			Add("thead", LanguageElementType.Markup, Color.MediumSeaGreen);
			Add("title", LanguageElementType.Markup, Color.MediumSlateBlue);
			Add("tr", LanguageElementType.Markup, Color.MediumSpringGreen);
			Add("tt", LanguageElementType.Markup, Color.MediumTurquoise);
			Add("u", LanguageElementType.Markup, Color.MediumVioletRed);
			Add("ul", LanguageElementType.Markup, Color.MidnightBlue);
			Add("var", LanguageElementType.Markup, Color.Peru);
		}
	}
}
