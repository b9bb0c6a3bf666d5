// Stand-in for the IDE (it can't run here): its editor's font and colour category, "Text Editor", as the IDE's install
// registers it (FontAndColors\Text Editor under its registry root, in Mono's machine registry here: the category's GUID
// and the package whose defaults provider serves it) and that provider (IVsFontAndColorDefaultsProvider), which hands
// out the category's defaults (IVsFontAndColorDefaults): its name, base category and font. It lists no colourable items
// of its own: an item the core asks for by name comes from the font and colour storage, else from the core's defaults.
// The core reads the editor's font from this category (029's VSSettingsServices); without it the font has no name and
// no size, which no window showing code (019's Code Issues, 005's Decompiler) can be built with.
using System;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell.Interop;

namespace IdeHost
{
	public partial class Ide
	{
		/// <summary>The package that provides the editor's font and colour defaults (the stand-in's own id).</summary>
		static readonly Guid TextEditorDefaultsPackage = new Guid("5d1f2b3c-7e59-4a59-9c59-0b59e0c5a959");

		/// <summary>Registers the editor's font and colour category and serves its defaults provider.</summary>
		void AddFontAndColorDefaults()
		{
			using (Microsoft.Win32.RegistryKey category = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(_Dte.get_RegistryRoot() + @"\FontAndColors\Text Editor"))
			{
				category.SetValue("Category", DefGuidList.guidTextEditorFontCategory.ToString("B"));
				category.SetValue("Package", TextEditorDefaultsPackage.ToString("B"));
			}
			_Services.Add(TextEditorDefaultsPackage, ComStandIn.Create<IVsFontAndColorDefaultsProvider>(new VsFontAndColorDefaultsProvider()));
		}
	}

	class VsFontAndColorDefaultsProvider
	{
		const int S_OK = 0, E_INVALIDARG = unchecked((int)0x80070057);

		public int GetObject(ref Guid rguidCategory, out object ppObj)
		{
			ppObj = null;
			if (rguidCategory != DefGuidList.guidTextEditorFontCategory)
				return E_INVALIDARG;
			ppObj = ComStandIn.Create<IVsFontAndColorDefaults>(new TextEditorDefaults());
			return S_OK;
		}

		/// <summary>The editor's category: the IDE's default editor font, no base category, no items listed.</summary>
		class TextEditorDefaults
		{
			public int GetFlags(out uint dwFlags) { dwFlags = 0; return S_OK; }
			public int GetPriority(out ushort pPriority) { pPriority = 0; return S_OK; }
			public int GetCategoryName(out string pbstrName) { pbstrName = "Text Editor"; return S_OK; }
			public int GetBaseCategory(out Guid pguidBase) { pguidBase = Guid.Empty; return S_OK; }
			public int GetFont(FontInfo[] pInfo)
			{
				pInfo[0] = new FontInfo { bstrFaceName = "Consolas", wPointSize = 10, iCharSet = 1, bFaceNameValid = 1, bPointSizeValid = 1, bCharSetValid = 1 };
				return S_OK;
			}
			public int GetItemCount(out int pcItems) { pcItems = 0; return S_OK; }
			public int GetItem(int iItem, AllColorableItemInfo[] pInfo) { return E_INVALIDARG; }
			public int GetItemByName(string szItem, AllColorableItemInfo[] pInfo) { return E_INVALIDARG; }
		}
	}
}
