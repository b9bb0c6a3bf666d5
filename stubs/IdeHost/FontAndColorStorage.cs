// Stand-in for the IDE (it can't run here): its font and colour storage (SVsFontAndColorStorage), over memory.
// Each category (by its GUID) holds a font and the colours of its items as they are given to it (SetFont, SetItem);
// the core opens a category, reads its font and items, and closes it. A category whose font was never given has the
// IDE's editor font; an item never given is not found.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace IdeHost
{
	public partial class Ide
	{
		/// <summary>The IDE's font and colour storage, which the core's settings (029's VSSettingsServices) open.</summary>
		void AddFontAndColorStorage()
		{
			_Services.Add<SVsFontAndColorStorage>(ComStandIn.Create<IVsFontAndColorStorage>(new VsFontAndColorStorage()));
		}
	}

	class VsFontAndColorStorage
	{
		const int S_OK = 0, E_FAIL = unchecked((int)0x80004005), E_UNEXPECTED = unchecked((int)0x8000FFFF);

		class Category
		{
			public FontInfo Font = new FontInfo { bstrFaceName = "Consolas", wPointSize = 10, iCharSet = 1, bFaceNameValid = 1, bPointSizeValid = 1, bCharSetValid = 1 };
			public readonly Dictionary<string, ColorableItemInfo> Items = new Dictionary<string, ColorableItemInfo>();
		}

		readonly Dictionary<Guid, Category> _Categories = new Dictionary<Guid, Category>();
		Category _Open;

		public int OpenCategory(ref Guid rguidCategory, uint fFlags)
		{
			if (!_Categories.TryGetValue(rguidCategory, out _Open))
				_Categories.Add(rguidCategory, _Open = new Category());
			return S_OK;
		}

		public int CloseCategory()
		{
			_Open = null;
			return S_OK;
		}

		public int GetFont(LOGFONTW[] pLOGFONT, FontInfo[] pInfo)
		{
			if (_Open == null)
				return E_UNEXPECTED;
			if (pInfo != null && pInfo.Length > 0)
				pInfo[0] = _Open.Font;
			if (pLOGFONT != null && pLOGFONT.Length > 0)
			{
				// a point is 4/3 of a pixel at the screen's 96 dots an inch; a negative height is the character's own
				pLOGFONT[0] = new LOGFONTW { lfFaceName = new ushort[32], lfHeight = -_Open.Font.wPointSize * 4 / 3, lfCharSet = _Open.Font.iCharSet, lfWeight = 400 };
				for (int i = 0; i < _Open.Font.bstrFaceName.Length && i < 31; i++)
					pLOGFONT[0].lfFaceName[i] = _Open.Font.bstrFaceName[i];
			}
			return S_OK;
		}

		public int SetFont(FontInfo[] pInfo)
		{
			if (_Open == null)
				return E_UNEXPECTED;
			_Open.Font = pInfo[0];
			return S_OK;
		}

		public int GetItem(string szName, ColorableItemInfo[] pInfo)
		{
			ColorableItemInfo item;
			if (_Open == null)
				return E_UNEXPECTED;
			if (!_Open.Items.TryGetValue(szName, out item))
				return E_FAIL;
			pInfo[0] = item;
			return S_OK;
		}

		public int SetItem(string szName, ColorableItemInfo[] pInfo)
		{
			if (_Open == null)
				return E_UNEXPECTED;
			_Open.Items[szName] = pInfo[0];
			return S_OK;
		}
	}
}
