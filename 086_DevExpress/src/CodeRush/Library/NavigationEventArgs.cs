/*
 * Event data for navigation handlers, built internally from the selected submenu item. Both public
 * Navigate overloads pass the element straight to CodeRush.Navigation, and a private helper
 * renders an element's source into a temp file and opens it.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.Library {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;

	public class NavigationEventArgs : ApplyContentEventArgs {
		internal NavigationEventArgs(SubMenuItem selectedSubMenuItem)
			: base(selectedSubMenuItem) {
		}
		/// <summary>
		/// Uses the element's own LanguageElement when the conversion returns one and builds one
		/// otherwise. The file is named FullName plus the first extension in the
		/// semicolon-separated list and overwrites any temp file with that name.
		/// </summary>
		void ShowGeneratedCode(IElement element) {
			LanguageElement languageElement = element.ToLanguageElement();
			if (languageElement == null)
				languageElement = ElementConverter.Build(element);
			string templateSource = CodeRush.Language.GenerateElement(languageElement);
			string tempDir = Path.GetTempPath();
			string [] Extensions = CodeRush.Language.SupportedFileExtensions.Split(';');
			string fileName = element.FullName + Extensions[0];
			string tempFile = Path.Combine(tempDir, fileName);
			using(StreamWriter stream = new StreamWriter(tempFile)) {
				stream.Write(templateSource);
			}
			CodeRush.File.Activate(tempFile);
		}
		public void Navigate(IElement element) {
			CodeRush.Navigation.Navigate(element);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Navigate(IElement element, bool selectName) {
			CodeRush.Navigation.Navigate(element, selectName);
		}
	}
}
