/*
 * Bridges CodeRush completion data and the Visual Studio completion UI. IntellisenseHelper turns
 * CodeRush completions into Visual Studio Completion objects and copies CodeRush values into their
 * property bags under shared keys. It also finds the CodeRush text view and the parsed file for a
 * session, and decides from a typed character and command whether a keystroke commits.
 * ToolTipProvider reads the CompletionType key back and renders the description only for items
 * built this way.
 */
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Windows.Media;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Wpf.TextViews;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Utilities;
using System.Windows.Media.Imaging;
using DevExpress.CodeRush.StructuralParser;
using Completion = Microsoft.VisualStudio.Language.Intellisense.Completion;

namespace DevExpress.ZenmeRix.MefComponents {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;

	internal static class IntellisenseHelper {
		/// <summary>
		/// Property-bag keys. GetVsCompletion writes the first three onto each completion,
		/// ToolTipProvider reads CompletionType, and NeedParseFile reads DxNeedParseFile from the
		/// session.
		/// </summary>
		public const string Prop_CompletionType = "CompletionType";
		public const string Prop_ExpansionText = "ExpansionText";
		public const string Prop_ExpansionRange = "ExpansionRange";
		public const string Prop_DxSelectedSet   = "DxSelectedSet";
		public const string Prop_DxNeedParseFile = "DxNeedParseFile";
		public const string Prop_DxProviderName = "DxProviderName";

		/// <summary>
		/// Returns false when the session, its property bag or the flag is missing.
		/// </summary>
		static bool NeedParseFile(ICompletionSession session) {
			if(session == null || session.Properties == null)
				return false;
			bool needParseFile;
			if(session.Properties.TryGetProperty<bool>(Prop_DxNeedParseFile, out needParseFile))
				return needParseFile;
			return false;
		}
		internal static TextView GetTextView(ICompletionSession session) {
			if(CodeRush.TextViews == null)
				return null;
			// Linear scan that matches by reference equality of the underlying Visual Studio view;
			// it returns null when none matches.
			foreach(TextView codeRushTextView in CodeRush.TextViews) {
				WpfTextView wpfTextView = codeRushTextView as WpfTextView;
				if(wpfTextView != null && wpfTextView.VsWpfTextView == session.TextView)
					return codeRushTextView;
			}
			return null;
		}
		internal static SourceFile GetActiveFile(ICompletionSession session) {
			if(CodeRush.Documents == null)
				return null;
			// Uses the globally active document rather than the session's view. It parses first
			// only when the session flag asks for it, and yields null when the file node is not a
			// SourceFile.
			TextDocument activeTextDoc = CodeRush.Documents.ActiveTextDocument;
			if(activeTextDoc == null)
				return null;
			if(NeedParseFile(session))
				activeTextDoc.ParseIfTextChanged();
			return activeTextDoc.FileNode as SourceFile;
		}
		internal static string GetVsCompletionDescription(Completion vsCompletion){
			if(vsCompletion == null)
				return string.Empty;
			try{
				// Reading Description can throw ArgumentOutOfRangeException; it is logged and an
				// empty string is returned instead.
				return vsCompletion.Description;
			}catch(ArgumentOutOfRangeException ex){
				DevExpress.CodeRush.StructuralParser.Diagnostics.Log.SendException(ex);
				return string.Empty;
			}
		}
		internal static System.IO.MemoryStream GetPngStream(System.Drawing.Image bitmap) {
			System.IO.MemoryStream m = new System.IO.MemoryStream();
			bitmap.Save(m, System.Drawing.Imaging.ImageFormat.Png);
			// Rewinding to the start lets BitmapImage read the PNG from its first byte.
			m.Position = 0;
			return m;
		}
		internal static BitmapImage ToWpfImage(System.Drawing.Image bitmap) {
			BitmapImage image = new BitmapImage();
			image.BeginInit();
			image.StreamSource = GetPngStream(bitmap);
			image.EndInit();
			return image;
		}

		internal static Completion GetVsCompletion(DevExpress.CodeRush.Core.Completion completion) {
			// The icon is passed as null to the constructor and set by the initializer from the
			// PNG-converted CodeRush image.
			Completion res = new Completion(completion.DisplayText, completion.InsertionText, completion.Description, null, String.Empty){IconSource = ToWpfImage(completion.IconSource as Image)};
			// Storing these keys marks the item as CodeRush-built; ToolTipProvider relies on
			// CompletionType being present.
			res.Properties.AddProperty(Prop_CompletionType, completion.CompletionType);
			res.Properties.AddProperty(Prop_ExpansionText, completion.ExpansionText);
			res.Properties.AddProperty(Prop_ExpansionRange, completion.ExpansionRange);
			return res;
		}
		internal static bool IntellisenseFeaturesEnabled {
			// False whenever any link in the chain is null.
			get { return CodeRush.Intellisense != null && CodeRush.Intellisense.Options != null && CodeRush.Intellisense.Options.IntellisenseFeaturesEnabled; }
		}
		/// <summary>
		/// Checks run in order: whitespace commits first. Punctuation other than '_' commits unless
		/// the language is HTML, or the character is '(' in Basic. Then TAB commits in any command
		/// group, and RETURN only in the VSStd2K group. For example, '.' in C# commits and
		/// passCommandToVS stays false, while RETURN in Basic commits with passCommandToVS true.
		/// </summary>
		internal static bool DetectCommit(Guid pguidCmdGroup, uint nCmdID, char typedChar, out bool passCommandToVS) {
			bool detectedCommit = false;
			passCommandToVS = false;
			if(Char.IsWhiteSpace(typedChar))
				detectedCommit = true;
			else {
				if(Char.IsPunctuation(typedChar) && typedChar != '_' && !CodeRush.Language.IsHtml && !(typedChar == '(' && CodeRush.Language.IsBasic)) {
					detectedCommit = true;
				} else if(nCmdID == (uint)VSConstants.VSStd2KCmdID.TAB) {
					detectedCommit = true;
				} else if(nCmdID == (uint)VSConstants.VSStd2KCmdID.RETURN && pguidCmdGroup == VSConstants.VSStd2K) {
					detectedCommit = true;
					passCommandToVS = CodeRush.Language.IsBasic;
				}
			}
			return detectedCommit;
		}
	}

	/// <summary>
	/// Ordered before Roslyn's tooltip provider so CodeRush items get their description shown
	/// first.
	/// </summary>
	[Export(typeof(IUIElementProvider<Completion, ICompletionSession>))]
	[ContentType("code")]
	[Name("DevexpressToolTipProvider")]
	[Order(Before = "RoslynToolTipProvider")]
	internal class ToolTipProvider : IUIElementProvider<Completion, ICompletionSession>{
		/// <summary>
		/// elementType is ignored. Items without a non-empty CompletionType get null, which
		/// declines them.
		/// </summary>
		public System.Windows.UIElement GetUIElement(Completion itemToRender, ICompletionSession context, UIElementType elementType) {
			string vsCompletionType;
			if(itemToRender.Properties.TryGetProperty(IntellisenseHelper.Prop_CompletionType, out vsCompletionType) && !string.IsNullOrEmpty(vsCompletionType))
				return new System.Windows.Controls.TextBlock() { Text = IntellisenseHelper.GetVsCompletionDescription(itemToRender) };
			return null;
		}
	}
}
