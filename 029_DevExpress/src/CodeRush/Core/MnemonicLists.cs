/*
 * Groups mnemonic and type-name pairs into named lists for one language ID. The dictionary maps
 * each list name to a list of containers. AddMnemonic creates that list the first time a name is
 * used and then appends the pair. There is no duplicate check, so the same mnemonic can appear
 * more than once in a list.
 */
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using System.Drawing.Design;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix;

namespace DevExpress.CodeRush.Core
{
	public class MnemonicLists : Dictionary<string, MnemonicContainerCollection>
	{
		private string _LanguageID;

		public MnemonicLists(string laguageID)
		{
			_LanguageID = laguageID;
		}

		public void AddMnemonic(string listName, string mnemonic, string typeName)
		{
			// If any argument is null or empty the call does nothing, so no list is created for
			// it.
			if (string.IsNullOrEmpty(listName) || string.IsNullOrEmpty(mnemonic) || string.IsNullOrEmpty(typeName))
				return;

			MnemonicContainerCollection collection = null;
			// This lookup-or-create step keeps one collection per list name, so a second call with
			// the same name appends to the existing collection.
			if (ContainsKey(listName))
				collection = this[listName];
			else
			{
				collection = new MnemonicContainerCollection(listName);
				Add(listName, collection);
			}
			collection.AddMnemonic(mnemonic, typeName);
		}

		public string LanguageID
		{
			get { return _LanguageID; }
		}
	}


	public class MnemonicContainerCollection : List<MnemonicContainer>
	{
		private string _ListName;

		public MnemonicContainerCollection(string listName)
		{
			_ListName = listName;
		}

		public void AddMnemonic(string mnemonic, string typeName)
		{
			Add(new MnemonicContainer(mnemonic, typeName));
		}
	}

	public class MnemonicContainer
	{
		private const string STR_CoreLists = "Core Lists";

		private string _TypeName;
		private string _Mnemonic;

		public MnemonicContainer(string mnemonic, string typeName)
		{
			_Mnemonic = mnemonic;
			_TypeName = typeName;
		}

		/// <summary>
		/// Only the two strings are copied; strings are immutable, so the clone and the original
		/// share no mutable state.
		/// </summary>
		public MnemonicContainer GetCloned()
		{
			return new MnemonicContainer(_Mnemonic, _TypeName);
		}

		public string Mnemonic
		{
			get { return _Mnemonic; }
		}

		public string TypeName
		{
			get { return _TypeName; }
		}
	}
}
