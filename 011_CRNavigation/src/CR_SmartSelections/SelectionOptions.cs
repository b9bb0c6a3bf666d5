/*
 * Holds the three smart-selection switches, with defaults of enabled, include white space, and no
 * primitive replacement. Load builds a defaults instance and then overwrites it from storage,
 * while SaveTo writes the values back under the "General" section. Both methods wrap the storage
 * in using, so the storage object passed in is disposed after one call.
 */
using System;

using DevExpress.CodeRush.Core;

namespace CR_SmartSelections
{
	public class SelectionOptions
	{
		private bool _Enabled;
		private bool _IncludeWhiteSpace;
		private bool _PasteReplacePrimitives;

		public SelectionOptions()
		{
			_Enabled = true;
			_IncludeWhiteSpace = true;
			_PasteReplacePrimitives = false;
		}

		public static SelectionOptions Load(DecoupledStorage storage)
		{
			SelectionOptions options = new SelectionOptions();
			options.LoadFrom(storage);
			return options;
		}

		public void LoadFrom(DecoupledStorage storage)
		{
			if (storage == null) 
				throw new ArgumentNullException("storage"); 

			using (storage)
			{
				// The fallback value given to each read matches the constructor default, so a
				// missing key yields the same setting as a new instance.
				_Enabled = storage.ReadBoolean("General", "Enabled", true);
				_IncludeWhiteSpace = storage.ReadBoolean("General", "IncludeWhiteSpace", true);
				_PasteReplacePrimitives = storage.ReadBoolean("General", "PasteReplacePrimitives", false);
			}
		}

		public void SaveTo(DecoupledStorage storage)
		{
			if (storage == null) 
				throw new ArgumentNullException("storage");

			using (storage)
			{
				storage.WriteBoolean("General", "Enabled", _Enabled);
				storage.WriteBoolean("General", "IncludeWhiteSpace", _IncludeWhiteSpace);
				storage.WriteBoolean("General", "PasteReplacePrimitives", _PasteReplacePrimitives);
			}
		}

// ReSharper disable InconsistentNaming

		public bool Enabled
		{
			get { return _Enabled; }
			set
			{
				if (_Enabled == value)
					return;
				_Enabled = value;
			}
		}

		public bool IncludeWhiteSpace
		{
			get { return _IncludeWhiteSpace; }
			set
			{
				if (_IncludeWhiteSpace == value)
					return;
				_IncludeWhiteSpace = value;
			}
		}

		public bool PasteReplacePrimitives
		{
			get {return _PasteReplacePrimitives;}
			set {_PasteReplacePrimitives = value;}
		}

		/// <summary>
		/// A single shared instance with constructor defaults; because its setters are public,
		/// changing it affects every caller that reads Default.
		/// </summary>
		public static readonly SelectionOptions Default = new SelectionOptions();
	}
}
