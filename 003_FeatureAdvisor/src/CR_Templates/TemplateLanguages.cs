/*
 * Keeps one TemplateCategoryCollection per language ID in options storage, serialized as XML in
 * templates.xml by the SerializedLanguageStorage base. Reads go through
 * TemplateSerializationBinder so that stored type names resolve to loaded assemblies.
 */
using System.Runtime.Serialization;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace CR_Templates {
	public class TemplateLanguages : SerializedLanguageStorage {

		// XML configuration file.
		private const string STR_TemplatesFile = @"templates.xml";

		public TemplateLanguages()
			: base(optTemplateEditor.GetCategory(), optTemplateEditor.GetPageName(), STR_TemplatesFile) {
		}

		public TemplateLanguages(DevExpress.CodeRush.Core.OptionsPage optionsPage)
			: base(optionsPage.Category, optionsPage.PageName, STR_TemplatesFile) {
		}

		protected override SerializationBinder GetBinder() {
			return new TemplateSerializationBinder();
		}

		protected override object NewItem() {
			return new TemplateCategoryCollection();
		}

		public TemplateCategoryCollection this[string languageID] {
			// The cast relies on every stored value being a TemplateCategoryCollection, which is
			// what NewItem and LoadItem create.
			get { return ((TemplateCategoryCollection)GetValue(languageID)); }
			set { SetValue(languageID, value); }
		}

		public static string TemplatesFile {
			get {
				return STR_TemplatesFile;
			}
		}

		protected override object LoadItem(DecoupledStorage storage) {
			// A missing, empty or unreadable file yields a fresh empty collection instead of an
			// exception.
			try {
				object obj = storage.LoadSerializedXml(FileName, typeof(TemplateCategoryCollection), GetBinder());
				if (obj == null)
					obj = NewItem();
				return obj;
			}
			catch {
				return NewItem();
			}
		}

		protected override void StoreItem(DecoupledStorage storage, object item) {
			storage.SaveSerializedXml(item, FileName);
		}

	}

}
