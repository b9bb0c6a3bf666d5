/*
 * Loads a syntax-highlighting language definition from a .syn file, lets callers add extra
 * single-line block rules and recolor named text styles, then pushes the result into a
 * SyntaxDocument's parser. A missing or empty file name leaves the language null, and every
 * mutator and ApplyTo then silently does nothing. The expected order is to load, then AddBlock or
 * SetTextStyle, then ApplyTo. Setting FileName reloads the language and drops earlier additions.
 * LanguageSyntaxExtension builds the file path from a language ID and copies Visual Studio editor
 * colors onto the style names each language's file uses.
 */
using System;
using System.Drawing;
using System.IO;
using System.Security.Permissions;
using DevExpress.ZenmeRix.Controls.Rallador.SourceCode;
using DevExpress.ZenmeRix.Controls.Rallador.Windows.Forms;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
	//------------------------------------------------------------------
	public class SyntaxExtension
	{
		//------------------------------------------------------------------
		private string _FileName;
		/// <summary>
		/// Null whenever the file name is empty or no file exists at that path; every member checks
		/// for null before touching it.
		/// </summary>
		private Language _Language;

		//------------------------------------------------------------------
		protected SyntaxExtension()
		{
			// Starts with an empty name and so a null language. Subclasses call Initialize again
			// with a real path. Initialize is virtual and runs here, before any derived
			// constructor body.
			Initialize(string.Empty);
		}

		//------------------------------------------------------------------
		public SyntaxExtension(string fileName)
		{
			// Null is turned into an empty string so that public construction never reaches the
			// ArgumentNullException in Initialize.
			if (fileName == null)
				fileName = string.Empty;
			Initialize(fileName);
		}

		//------------------------------------------------------------------
		protected virtual void Initialize(string fileName)
		{
			// Only direct calls from subclasses can pass null here; the constructor and the
			// FileName setter normalize it first.
			if (fileName == null)
				throw new ArgumentNullException("fileName");
			_FileName = fileName;
			// The read permission is demanded only for a non-empty name. An empty name falls
			// through to File.Exists, which returns false for it, so the language ends up null.
			if (_FileName.Length != 0)
			{
				FileIOPermission filePermission = new FileIOPermission(FileIOPermissionAccess.Read, _FileName);
				filePermission.Demand();
			}
			// A missing file is not an error: the language is cleared, replacing any previously
			// loaded definition.
			if (!File.Exists(_FileName))
			{
				_Language = null;
				return;
			}
			// Each successful load builds a fresh Language, so blocks and style changes made
			// against the old one are lost.
			_Language = new SyntaxLoader().Load(fileName);
		}

		//------------------------------------------------------------------
		public void AddBlock(char start, char end, Color color)
		{
			// Every char and escape-less overload turns chars into one-character strings and empty
			// escapes, then funnels into the five-string overload. For example, ('[', ']', Red)
			// becomes ("[", "", "]", "", Red).
			AddBlock(start.ToString(), string.Empty, end.ToString(), string.Empty, color);
		}
		//------------------------------------------------------------------
		public void AddBlock(char start, string end, Color color)
		{
			AddBlock(start.ToString(), string.Empty, end, string.Empty, color);
		}

		//------------------------------------------------------------------
		public void AddBlock(string start, char end, Color color)
		{
			AddBlock(start, string.Empty, end.ToString(), string.Empty, color);
		}

		//------------------------------------------------------------------
		public void AddBlock(string start, string end, Color color)
		{
			AddBlock(start, string.Empty, end, string.Empty, color);
		}

		//------------------------------------------------------------------
		public void AddBlock(char start, string startEscape, char end, string endEscape, Color color)
		{
			AddBlock(start.ToString(), startEscape, end.ToString(), endEscape, color);
		}

		//------------------------------------------------------------------
		public void AddBlock(char start, string startEscape, string end, string endEscape, Color color)
		{
			AddBlock(start.ToString(), startEscape, end, endEscape, color);
		}

		//------------------------------------------------------------------
		public void AddBlock(string start, string startEscape, char end, string endEscape, Color color)
		{
			AddBlock(start, startEscape, end.ToString(), endEscape, color);
		}

		//------------------------------------------------------------------
		public void AddBlock(string start, string startEscape, string end, string endEscape, Color color)
		{
			// Silently ignored when no language file was loaded.
			if (_Language == null)
				return;

			BlockType blockType = new BlockType();
			// The added block is single-line, so a start pattern left unclosed does not carry over
			// to the next line.
			blockType.MultiLine = false;
			Scope scope = new Scope();

			Pattern startPattern;
			// Null and empty escapes are treated alike and pick the Pattern constructor without an
			// escape argument.
			if (startEscape == null || startEscape == string.Empty)
				startPattern = new Pattern(start, false, false, false);
			else
				startPattern = new Pattern(start, false, false, false, startEscape);

			Pattern endPattern;
			if (endEscape == null || endEscape == string.Empty)
				endPattern = new Pattern(end, false, false, false);
			else
				endPattern = new Pattern(end, false, false, false, endEscape);

			scope.Start = startPattern;
			scope.EndPatterns.Add(endPattern);
			blockType.ScopePatterns.Add(scope);

			// One TextStyle instance is shared by the scope and the block, and is bold in the
			// requested color. Changing one changes both.
			TextStyle textStyle = new TextStyle();
			textStyle.Bold = true;
			textStyle.ForeColor = color;
			scope.Style = textStyle;
			blockType.Style = textStyle;

			// Appended to the main block's children on every call; identical blocks added twice
			// are both kept.
			_Language.MainBlock.ChildBlocks.Add(blockType);
		}

		//------------------------------------------------------------------
		public void SetTextStyle(string styleName, Color foreColor)
		{
			// A missing language, a null style array or an empty style array all make the call a
			// no-op.
			if (_Language == null ||
				 _Language.Styles == null ||
				 _Language.Styles.Length == 0)
				return;
			TextStyle style = null;
			// Linear search for the first non-null style whose name equals styleName exactly,
			// using case-sensitive string equality; later duplicates are never touched.
			for (int i = 0; i < _Language.Styles.Length; i++)
			{
				TextStyle currentStyle = _Language.Styles[i];
				if (currentStyle == null)
					continue;
				if (currentStyle.Name == styleName)
				{
					style = currentStyle;
					break;
				}
			}
			// An unknown style name is ignored, so callers may pass names a given .syn file does
			// not define.
			if (style == null)
				return;
			// Mutates the loaded Language's style object in place rather than creating a new
			// style.
			style.ForeColor = foreColor;
		}

		//------------------------------------------------------------------
		public void ApplyTo(SyntaxDocument doc)
		{
			if (_Language == null)
				return;

			// The parser is initialized with this instance's Language object, so block and style
			// changes must be made before this call.
			doc.Parser.Init(_Language);
		}

		//------------------------------------------------------------------
		public void ApplyTo(SyntaxBoxControl control)
		{
			// Shortcut that applies to the control's current Document.
			ApplyTo(control.Document);
		}

		//------------------------------------------------------------------
		public string FileName
		{
			get
			{
				return _FileName;
			}
			set
			{
				// Same null-to-empty rule as the public constructor, followed by a full reload
				// through Initialize.
				if (value == null)
					value = string.Empty;
				Initialize(value);
			}
		}

		//------------------------------------------------------------------
		public Language Language { get { return _Language; } }
	}

	//------------------------------------------------------------------
	public class LanguageSyntaxExtension : SyntaxExtension
	{
		//------------------------------------------------------------------
		private string _LanguageID;

		//------------------------------------------------------------------
		public LanguageSyntaxExtension(string languageID)
		{
			// The untransformed ID is kept for the comparisons in UpdateColorsFromVisualStudio;
			// only the file name uses the rewritten form. languageID must be non-null, or Replace
			// throws.
			_LanguageID = languageID;
			// Slashes are dropped and "#" spelled out. For example, "C/C++" becomes "CC++", "F#"
			// becomes "FSharp", and "HTML/XML" becomes "HTMLXML".
			languageID = languageID.Replace("/", string.Empty);
			languageID = languageID.Replace("#", "Sharp");
			string filename = Path.Combine(CodeRush.Options.Paths.SettingsInstallPath, languageID);
			// ChangeExtension appends ".syn" when the name has no dot, so "FSharp" becomes
			// "FSharp.syn" under the settings install path. A name containing a dot would lose the
			// text after its last dot.
			filename = Path.ChangeExtension(filename, ".syn");
			// Second load: the protected base constructor has already run Initialize with an empty
			// name, leaving the language null until this call.
			Initialize(filename);
		}

		//------------------------------------------------------------------
		private Color GetColorSetting(string name)
		{
			// Plain-text foreground is the fallback for an empty name and for a setting Visual
			// Studio does not report.
			Color result = CodeRush.VSSettings.PlainText.ForegroundColor;
			if (string.IsNullOrEmpty(name))
				return result;
			FontAndColorSetting colorSetting = CodeRush.VSSettings.GetFontAndColorSetting(name);
			if (colorSetting == null)
				return result;
			return colorSetting.ForegroundColor;
		}

		//------------------------------------------------------------------
		public void UpdateColorsFromVisualStudio()
		{
			// Picks one block of style names by exact, case-sensitive match on the original ID,
			// then returns. An ID matching no branch changes nothing, and an unloaded language
			// makes every call a no-op.
			LanguageSyntaxExtension extension = this;

			if (_LanguageID == "CSharp")
			{
				extension.SetTextStyle("CS Code", CodeRush.VSSettings.PlainText.ForegroundColor);
				extension.SetTextStyle("CS Scope", CodeRush.VSSettings.PlainText.ForegroundColor);
				extension.SetTextStyle("CS Region", CodeRush.VSSettings.PreprocessorKeyword.ForegroundColor);
				extension.SetTextStyle("CS XML Comment", CodeRush.VSSettings.XMLDocComment.ForegroundColor);
				// The XML doc colors are looked up by setting name through GetColorSetting, so a
				// missing setting falls back to plain-text color instead of failing.
				extension.SetTextStyle("CS XML Tag", GetColorSetting("XML Doc Tag"));
				extension.SetTextStyle("CS XML Tag Text", GetColorSetting("XML Text"));
				extension.SetTextStyle("CS XML Attrib", GetColorSetting("XML Doc Attribute"));
				extension.SetTextStyle("CS XML String", GetColorSetting("XML Attribute Value"));
				extension.SetTextStyle("CS Comment", CodeRush.VSSettings.Comment.ForegroundColor);
				extension.SetTextStyle("CS String", CodeRush.VSSettings.String.ForegroundColor);
				extension.SetTextStyle("CS Number", CodeRush.VSSettings.Number.ForegroundColor);
				extension.SetTextStyle("CS Operator", CodeRush.VSSettings.Operator.ForegroundColor);
				extension.SetTextStyle("CS Keyword", CodeRush.VSSettings.Keyword.ForegroundColor);
				extension.SetTextStyle("CS PreProcessor", CodeRush.VSSettings.PreprocessorKeyword.ForegroundColor);
				extension.SetTextStyle("CS Datatype", CodeRush.VSSettings.Keyword.ForegroundColor);
				return;
			}

			if (_LanguageID == "Basic")
			{
				extension.SetTextStyle("VB Code", CodeRush.VSSettings.PlainText.ForegroundColor);
				extension.SetTextStyle("VB Comment", CodeRush.VSSettings.Comment.ForegroundColor);
				extension.SetTextStyle("VB Constant", CodeRush.VSSettings.Number.ForegroundColor);
				extension.SetTextStyle("VB String", CodeRush.VSSettings.String.ForegroundColor);
				extension.SetTextStyle("VB Number", CodeRush.VSSettings.Number.ForegroundColor);
				extension.SetTextStyle("VB Operator", CodeRush.VSSettings.Operator.ForegroundColor);
				extension.SetTextStyle("VB Keyword", CodeRush.VSSettings.Keyword.ForegroundColor);
				extension.SetTextStyle("VB Datatype", CodeRush.VSSettings.Keyword.ForegroundColor);
				return;
			}

			if (_LanguageID == "C/C++")
			{
				extension.SetTextStyle("cpp Code", CodeRush.VSSettings.PlainText.ForegroundColor);
				extension.SetTextStyle("cpp Scope", CodeRush.VSSettings.PlainText.ForegroundColor);
				extension.SetTextStyle("cpp Region", CodeRush.VSSettings.PreprocessorKeyword.ForegroundColor);
				extension.SetTextStyle("cpp XML Comment", CodeRush.VSSettings.XMLDocComment.ForegroundColor);
				extension.SetTextStyle("cpp XML Tag", GetColorSetting("XML Doc Tag"));
				extension.SetTextStyle("cpp XML Tag Text", GetColorSetting("XML Text"));
				extension.SetTextStyle("cpp XML Attrib", GetColorSetting("XML Doc Attribute"));
				extension.SetTextStyle("cpp XML String", GetColorSetting("XML Attribute Value"));
				extension.SetTextStyle("cpp Comment", CodeRush.VSSettings.Comment.ForegroundColor);
				extension.SetTextStyle("cpp String", CodeRush.VSSettings.String.ForegroundColor);
				extension.SetTextStyle("cpp Number", CodeRush.VSSettings.Number.ForegroundColor);
				extension.SetTextStyle("cpp Operator", CodeRush.VSSettings.Operator.ForegroundColor);
				extension.SetTextStyle("cpp Keyword", CodeRush.VSSettings.Keyword.ForegroundColor);
				extension.SetTextStyle("cpp Keyword2", CodeRush.VSSettings.Keyword.ForegroundColor);
				extension.SetTextStyle("cpp Keyword3", CodeRush.VSSettings.Keyword.ForegroundColor);
				extension.SetTextStyle("cpp Datatype", CodeRush.VSSettings.Keyword.ForegroundColor);
				return;
			}

			// Both IDs share the "Java" style names but load different .syn files, because their
			// file names come from their own IDs.
			if (_LanguageID == "JavaScript" || _LanguageID == "Visual JSharp")
			{
				extension.SetTextStyle("Java Code", CodeRush.VSSettings.PlainText.ForegroundColor);
				extension.SetTextStyle("Java Scope", CodeRush.VSSettings.PlainText.ForegroundColor);
				extension.SetTextStyle("Java Region", CodeRush.VSSettings.PreprocessorKeyword.ForegroundColor);
				extension.SetTextStyle("Java XML Comment", CodeRush.VSSettings.XMLDocComment.ForegroundColor);
				extension.SetTextStyle("Java XML Tag", GetColorSetting("XML Doc Tag"));
				extension.SetTextStyle("Java XML Tag Text", GetColorSetting("XML Text"));
				extension.SetTextStyle("Java XML Attrib", GetColorSetting("XML Doc Attribute"));
				extension.SetTextStyle("Java XML String", GetColorSetting("XML Attribute Value"));
				extension.SetTextStyle("Java Comment", CodeRush.VSSettings.Comment.ForegroundColor);
				extension.SetTextStyle("Java String", CodeRush.VSSettings.String.ForegroundColor);
				extension.SetTextStyle("Java Number", CodeRush.VSSettings.Number.ForegroundColor);
				extension.SetTextStyle("Java Operator", CodeRush.VSSettings.Operator.ForegroundColor);
				extension.SetTextStyle("Java Keyword", CodeRush.VSSettings.Keyword.ForegroundColor);
				extension.SetTextStyle("Java Datatype", CodeRush.VSSettings.Keyword.ForegroundColor);
				return;
			}

			// Five IDs share the HTML style names. "HTML/XML" and "HTMLXML" also resolve to the
			// same HTMLXML.syn file, because the slash is stripped.
			if (_LanguageID == "HTML" || _LanguageID == "HTML/XML" || _LanguageID == "HTMLXML" || _LanguageID == "XML" || _LanguageID == "XAML")
			{
				extension.SetTextStyle("Text", CodeRush.VSSettings.PlainText.ForegroundColor);
				extension.SetTextStyle("HTML Tag", CodeRush.VSSettings.HTMLTagDelimiter.ForegroundColor);
				extension.SetTextStyle("HTML Tag Pattern", CodeRush.VSSettings.HTMLTagDelimiter.ForegroundColor);
				extension.SetTextStyle("HTML String Pattern", CodeRush.VSSettings.HTMLAttributeValue.ForegroundColor);
				extension.SetTextStyle("HTML String", CodeRush.VSSettings.HTMLAttributeValue.ForegroundColor);
				extension.SetTextStyle("HTML Attrib", CodeRush.VSSettings.HTMLAttributeName.ForegroundColor);
				extension.SetTextStyle("HTML Comment", CodeRush.VSSettings.HTMLComment.ForegroundColor);
				extension.SetTextStyle("HTML Style Attrib", CodeRush.VSSettings.CSSPropertyName.ForegroundColor);
				extension.SetTextStyle("HTML Style Value", CodeRush.VSSettings.CSSPropertyValue.ForegroundColor);
				return;
			}

			if (_LanguageID == "F#")
			{
				extension.SetTextStyle("FS Code", CodeRush.VSSettings.PlainText.ForegroundColor);
				extension.SetTextStyle("FS Scope", CodeRush.VSSettings.PlainText.ForegroundColor);
				extension.SetTextStyle("FS Region", CodeRush.VSSettings.PreprocessorKeyword.ForegroundColor);
				extension.SetTextStyle("FS XML Comment", CodeRush.VSSettings.XMLDocComment.ForegroundColor);
				extension.SetTextStyle("FS XML Tag", GetColorSetting("XML Doc Tag"));
				extension.SetTextStyle("FS XML Tag Text", GetColorSetting("XML Text"));
				extension.SetTextStyle("FS XML Attrib", GetColorSetting("XML Doc Attribute"));
				extension.SetTextStyle("FS XML String", GetColorSetting("XML Attribute Value"));
				extension.SetTextStyle("FS Comment", CodeRush.VSSettings.Comment.ForegroundColor);
				extension.SetTextStyle("FS String", CodeRush.VSSettings.String.ForegroundColor);
				extension.SetTextStyle("FS Number", CodeRush.VSSettings.Number.ForegroundColor);
				extension.SetTextStyle("FS Operator", CodeRush.VSSettings.Operator.ForegroundColor);
				extension.SetTextStyle("FS Keyword", CodeRush.VSSettings.Keyword.ForegroundColor);
				extension.SetTextStyle("FS PreProcessor", CodeRush.VSSettings.PreprocessorKeyword.ForegroundColor);
				extension.SetTextStyle("FS Datatype", CodeRush.VSSettings.Keyword.ForegroundColor);
				return;
			}
		}
	}
}
