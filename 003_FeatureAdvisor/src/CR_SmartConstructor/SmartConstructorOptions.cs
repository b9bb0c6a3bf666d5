using System;

using DevExpress.CodeRush.Core;

namespace CR_SmartConstructor
{
	/// <summary>
	/// Holds the add-in options in memory with a default for each, and loads and saves them in the
	/// "Options" section of a DecoupledStorage. Each option has a key constant, a default constant,
	/// a backing field and a property.
	/// </summary>
	public class SmartConstructorOptions
	{
		private const string SECTION_Options = "Options";

		/// <summary>
		/// The stored key name differs from the member name; keep it as is so existing settings
		/// still load.
		/// </summary>
		private const string KEY_FieldsCount = "MaxParamsCount";
		private const string KEY_AlwaysSelect = "AlwaysSelect";
		private const string KEY_SelectWhenGreater = "SelectWhenGreater";
		private const string KEY_NeverSelect = "NeverSelect";
		private const string KEY_InitializeUnselected = "InitializeUnselected";
		private const string KEY_GenerateProperties = "GenerateProperties";
		private const string KEY_GenerateXmlComments = "GenerateXmlComments";
		private const string KEY_GenerateBaseFields = "GenerateBaseFields";
		private const string KEY_DefaultSummaryText = "DefaultSummaryText";
		/// <summary>
		/// Enum values are written with WriteEnum under this key, while the older key held a plain
		/// integer.
		/// </summary>
		private const string KEY_SortMode = "FieldSelectorSortMode";
		private const string KEY_UseSerialization = "UseSerialization";

		// OLD Key Names:
		//-----------------
		private const string KEY_SelectWhenGreater_OLD = "SelectWhenGrater";
		private const string KEY_SortMode_OLD = "SortMode";

		/// <summary>
		/// Field initializers below use these defaults, so a new instance and GetDefaults return
		/// the same values; they are also the fallbacks when a key is missing on load.
		/// </summary>
		private const int DEFAULT_FieldsCount = 10;
		private const bool DEFAULT_AlwaysSelect = true;
		private const bool DEFAULT_SelectWhenGreater = false;
		private const bool DEFAULT_NeverSelect = false;
		private const bool DEFAULT_InitializeUnselected = true;
		private const bool DEFAULT_GenerateProperties = false;
		private const bool DEFAULT_GenerateXmlComments = true;
		private const bool DEFAULT_GenerateBaseFields = false;
		/// <summary>
		/// «TypeName» and «TypeKind» are placeholders in the text, kept verbatim in storage.
		/// </summary>
		private const string DEFAULT_DefaultSummaryText = "Initializes a new instance of the <see cref=\"«TypeName»\"/> «TypeKind».";
		private const FieldSelectorSortMode DEFAULT_SortMode = FieldSelectorSortMode.ByDeclaration;
		private const bool DEFAULT_UseSerialization = true;

		// OLD Default Values
		private const string DEFAULT_DefaultSummaryText_OLD1 = "Creates a new instance of";
		private const string DEFAULT_DefaultSummaryText_OLD2 = "Initializes a new instance of the «TypeName» class.";

		private int _FieldsCount = DEFAULT_FieldsCount;
		private bool _AlwaysSelect = DEFAULT_AlwaysSelect;
		private bool _SelectWhenGreater = DEFAULT_SelectWhenGreater;
		private bool _NeverSelect = DEFAULT_NeverSelect;
		private bool _InitializeUnselected = DEFAULT_InitializeUnselected;
		private bool _GenerateProperties = DEFAULT_GenerateProperties;
		private bool _GenerateXmlComments = DEFAULT_GenerateXmlComments;
		private bool _GenerateBaseFields = DEFAULT_GenerateBaseFields;
		private string _DefaultSummaryText = DEFAULT_DefaultSummaryText;
		private FieldSelectorSortMode _SortMode = DEFAULT_SortMode;
		private bool _UseSerialization = DEFAULT_UseSerialization;


		//Constructors
		public SmartConstructorOptions()
		{
		}

		#region Read Value Methods

		/// <summary>
		/// Each read and write helper calls this, so they throw ArgumentNullException on null,
		/// while Load and Save return early before reaching it.
		/// </summary>
		private void ValidateStorage(DecoupledStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException("storage");
		}

		private int ReadFieldsCountValue(DecoupledStorage storage)
		{
			ValidateStorage(storage);
			return storage.ReadInt32(SECTION_Options, KEY_FieldsCount, DEFAULT_FieldsCount);
		}

		private bool ReadAlwaysSelectValue(DecoupledStorage storage)
		{
			ValidateStorage(storage);
			return storage.ReadBoolean(SECTION_Options, KEY_AlwaysSelect, DEFAULT_AlwaysSelect);
		}

		private bool ReadSelectWhenGreaterValue(DecoupledStorage storage)
		{
			ValidateStorage(storage);

			// The misspelled key from older settings wins when present; Save clears the section
			// and writes only the new key, so after one save the value is read from
			// KEY_SelectWhenGreater.
			if (storage.ValueExists(SECTION_Options, KEY_SelectWhenGreater_OLD))
				return storage.ReadBoolean(SECTION_Options, KEY_SelectWhenGreater_OLD, DEFAULT_SelectWhenGreater);

			return storage.ReadBoolean(SECTION_Options, KEY_SelectWhenGreater, DEFAULT_SelectWhenGreater);
		}

		private bool ReadNeverSelectValue(DecoupledStorage storage)
		{
			ValidateStorage(storage);
			return storage.ReadBoolean(SECTION_Options, KEY_NeverSelect, DEFAULT_NeverSelect);
		}

		private bool ReadInitializeUnselectedValue(DecoupledStorage storage)
		{
			ValidateStorage(storage);
			return storage.ReadBoolean(SECTION_Options, KEY_InitializeUnselected, DEFAULT_InitializeUnselected);
		}

		private bool ReadGeneratePropertiesValue(DecoupledStorage storage)
		{
			ValidateStorage(storage);
			return storage.ReadBoolean(SECTION_Options, KEY_GenerateProperties, DEFAULT_GenerateProperties);
		}

		private bool ReadGenerateXmlCommentsValue(DecoupledStorage storage)
		{
			ValidateStorage(storage);
			return storage.ReadBoolean(SECTION_Options, KEY_GenerateXmlComments, DEFAULT_GenerateXmlComments);
		}

		private bool ReadGenerateBaseFieldsValue(DecoupledStorage storage)
		{
			ValidateStorage(storage);
			return storage.ReadBoolean(SECTION_Options, KEY_GenerateBaseFields, DEFAULT_GenerateBaseFields);
		}

		private string ReadDefaultSummaryTextValue(DecoupledStorage storage)
		{
			ValidateStorage(storage);
			// The default is returned when the key is missing; the legacy check below then runs on
			// whatever was read.
			var	str = storage.ReadString(SECTION_Options, KEY_DefaultSummaryText, DEFAULT_DefaultSummaryText);

			// Summary texts equal to an earlier built-in default are replaced with the current
			// default, so users who never edited the text get the newer wording; any edited text
			// is kept as is.
			if ((str == DEFAULT_DefaultSummaryText_OLD1)
			||  (str == DEFAULT_DefaultSummaryText_OLD2))
				str = DEFAULT_DefaultSummaryText;

			return str;
		}

		private FieldSelectorSortMode ReadSortModeValue(DecoupledStorage storage)
		{
			ValidateStorage(storage);

			// If old details exist (using OLD Key name)...
			if (storage.ValueExists(SECTION_Options, KEY_SortMode_OLD))
				return (FieldSelectorSortMode) storage.ReadInt32(SECTION_Options, KEY_SortMode_OLD, 0);

			// ReadEnum falls back to ByDeclaration when the key is missing.
			return (FieldSelectorSortMode)storage.ReadEnum(SECTION_Options, KEY_SortMode, typeof(FieldSelectorSortMode), DEFAULT_SortMode);
		}

		private bool ReadUseSerializationValue(DecoupledStorage storage)
		{
			ValidateStorage(storage);
			return storage.ReadBoolean(SECTION_Options, KEY_UseSerialization, DEFAULT_UseSerialization);
		}

		#endregion Read Value Methods

		#region Write Value Methods

		private void WriteFieldsCountValue(DecoupledStorage storage, int value)
		{
			ValidateStorage(storage);
			storage.WriteInt32(SECTION_Options, KEY_FieldsCount, value);
		}

		private void WriteAlwaysSelectValue(DecoupledStorage storage, bool value)
		{
			ValidateStorage(storage);
			storage.WriteBoolean(SECTION_Options, KEY_AlwaysSelect, value);
		}

		private void WriteSelectWhenGreaterValue(DecoupledStorage storage, bool value)
		{
			ValidateStorage(storage);
			storage.WriteBoolean(SECTION_Options, KEY_SelectWhenGreater, value);
		}

		private void WriteNeverSelectValue(DecoupledStorage storage, bool value)
		{
			ValidateStorage(storage);
			storage.WriteBoolean(SECTION_Options, KEY_NeverSelect, value);
		}

		private void WriteInitializeUnselectedValue(DecoupledStorage storage, bool value)
		{
			ValidateStorage(storage);
			storage.WriteBoolean(SECTION_Options, KEY_InitializeUnselected, value);
		}

		private void WriteGeneratePropertiesValue(DecoupledStorage storage, bool value)
		{
			ValidateStorage(storage);
			storage.WriteBoolean(SECTION_Options, KEY_GenerateProperties, value);
		}

		private void WriteGenerateXmlCommentsValue(DecoupledStorage storage, bool value)
		{
			ValidateStorage(storage);
			storage.WriteBoolean(SECTION_Options, KEY_GenerateXmlComments, value);
		}

		private void WriteGenerateBaseFieldsValue(DecoupledStorage storage, bool value)
		{
			ValidateStorage(storage);
			storage.WriteBoolean(SECTION_Options, KEY_GenerateBaseFields, value);
		}

		private void WriteDefaultSummaryTextValue(DecoupledStorage storage, string value)
		{
			ValidateStorage(storage);
			storage.WriteString(SECTION_Options, KEY_DefaultSummaryText, value);
		}

		private void WriteSortModeValue(DecoupledStorage storage, FieldSelectorSortMode value)
		{
			ValidateStorage(storage);
			storage.WriteEnum(SECTION_Options, KEY_SortMode, value);
		}

		private void WriteUseSerializationValue(DecoupledStorage storage, bool value)
		{
			ValidateStorage(storage);
			storage.WriteBoolean(SECTION_Options, KEY_UseSerialization, value);
		}

		#endregion Write Value Methods


		// Public Static Methods
		/// <summary>
		/// Retrieves an instance of this object using default values.
		/// </summary>
		public static SmartConstructorOptions GetDefaults()
		{
			return new SmartConstructorOptions();
		}
		/// <summary>
		/// Retrieves an instance of this object using values read from the specified storage.
		/// </summary>
		public static SmartConstructorOptions LoadFrom(DecoupledStorage storage)
		{
			// Load ignores null storage, so this never throws for null and then returns defaults.
			SmartConstructorOptions result = new SmartConstructorOptions();
			result.Load(storage);
			return result;
		}

		// Public Instance Methods
		public void Load(DecoupledStorage storage)
		{
			// A null storage leaves every field unchanged, so LoadFrom(null) returns an instance
			// holding the defaults rather than throwing.
			if (storage == null)
				return;

			// Reads happen one by one with no rollback; if one throws, the fields already read
			// keep their new values.
			_FieldsCount = ReadFieldsCountValue(storage);
			_AlwaysSelect = ReadAlwaysSelectValue(storage);
			_SelectWhenGreater = ReadSelectWhenGreaterValue(storage);
			_NeverSelect = ReadNeverSelectValue(storage);
			_InitializeUnselected = ReadInitializeUnselectedValue(storage);
			_GenerateProperties = ReadGeneratePropertiesValue(storage);
			_GenerateXmlComments = ReadGenerateXmlCommentsValue(storage);
			_GenerateBaseFields = ReadGenerateBaseFieldsValue(storage);
			_DefaultSummaryText = ReadDefaultSummaryTextValue(storage);
			_SortMode = ReadSortModeValue(storage);
			_UseSerialization = ReadUseSerializationValue(storage);
		}

		public void Save(DecoupledStorage storage)
		{
			// A null storage makes Save do nothing; nothing is cleared or written.
			if (storage == null)
				return;

			// The whole section is cleared before writing, which also drops the old key names, so
			// later loads read only the current keys and no stale value shadows them.
			storage.Clear();

			WriteFieldsCountValue(storage, _FieldsCount);
			WriteAlwaysSelectValue(storage, _AlwaysSelect);
			WriteSelectWhenGreaterValue(storage, _SelectWhenGreater);
			WriteNeverSelectValue(storage, _NeverSelect);
			WriteInitializeUnselectedValue(storage, _InitializeUnselected);
			WriteGeneratePropertiesValue(storage, _GenerateProperties);
			WriteGenerateXmlCommentsValue(storage, _GenerateXmlComments);
			WriteGenerateBaseFieldsValue(storage, _GenerateBaseFields);
			WriteDefaultSummaryTextValue(storage, _DefaultSummaryText);
			WriteSortModeValue(storage, _SortMode);
			WriteUseSerializationValue(storage, _UseSerialization);
		}

		/// <summary>
		/// A Boolean value determining whether the 'N' keyboard key is pressed to initiate the SmartConstructor template.
		/// </summary>
		public bool AlwaysSelect
		{
			get
			{
				return _AlwaysSelect;
			}
			set
			{
				// Setting an equal value returns early; the setters raise no change events, so the
				// check only skips the assignment.
				if (_AlwaysSelect == value)
					return;

				_AlwaysSelect = value;
			}
		}

		/// <summary>
		/// A Boolean value determining whether the 'N' keyboard key is pressed to initiate the SmartConstructor template provided its parameter count is
		/// greater than the specified number (MaxParamsCount).
		/// </summary>
		public bool SelectWhenGrater
		{
			get
			{
				return _SelectWhenGreater;
			}
			set
			{
				if (_SelectWhenGreater == value)
					return;

				_SelectWhenGreater = value;
			}
		}

		/// <summary>
		/// A Boolean value determining whether the 'N' keyboard key is pressed to initiate the SmartConstructor template.
		/// </summary>
		public bool NeverSelect
		{
			get
			{
				return _NeverSelect;
			}
			set
			{
				if (_NeverSelect == value)
					return;

				_NeverSelect = value;
			}
		}

		/// <summary>
		/// A Boolean value determining whether unselected fields (members) are initialized to the same value as the parameter from which they originated.
		/// </summary>
		public bool InitializeUnselected
		{
			get
			{
				return _InitializeUnselected;
			}
			set
			{
				if (_InitializeUnselected == value)
					return;

				_InitializeUnselected = value;
			}
		}

		/// <summary>
		/// A Boolean value determining whether the SmartConstructor template will include support for Serialization.
		/// </summary>
		public bool UseSerialization
		{
			get
			{
				return _UseSerialization;
			}
			set
			{
				if (_UseSerialization == value)
					return;

				_UseSerialization = value;
			}
		}

		/// <summary>
		/// A Boolean value determining whether to also generate Properties associated with the selected fields (members).
		/// </summary>
		public bool GenerateProperties
		{
			get
			{
				return _GenerateProperties;
			}
			set
			{
				if (_GenerateProperties == value)
					return;

				_GenerateProperties = value;
			}
		}

		/// <summary>
		/// A Boolean value indicating whether to generate XML Comments for new Constructors (and associated Fields) and Properties.
		/// </summary>
		public bool GenerateXmlComments
		{
			get
			{
				return _GenerateXmlComments;
			}
			set
			{
				if (_GenerateXmlComments == value)
					return;

				_GenerateXmlComments = value;
			}
		}

		/// <summary>
		/// A Boolean value indicating whether to generate fields for base class constructor parameters (when selected).
		/// </summary>
		public bool GenerateBaseFields
		{
			get
			{
				return _GenerateBaseFields;
			}
			set
			{
				if (_GenerateBaseFields == value)
					return;

				_GenerateBaseFields = value;
			}
		}

		/// <summary>
		/// The default Summmary XML Comment text to use when generating new constructors' XML Comments.
		/// </summary>
		public string DefaultSummaryText
		{
			get
			{
				return _DefaultSummaryText;
			}
			set
			{
				if (_DefaultSummaryText == value)
					return;

				_DefaultSummaryText = value;
			}
		}

		/// <summary>
		/// Determines how the fields (members) are sorted (when using the FieldSelectorControl's Interactive window) .
		/// </summary>
		public FieldSelectorSortMode SortMode
		{
			get
			{
				return _SortMode;
			}
			set
			{
				if (_SortMode == value)
					return;

				_SortMode = value;
			}
		}

		/// <summary>
		/// A property used to access the underlying value from which this property delegates to; please see the backing declaration for more information about the underlying value and its default.
		/// </summary>
		public int FieldsCount
		{
			get
			{
				return _FieldsCount;
			}
			set
			{
				if (_FieldsCount == value)
					return;

				_FieldsCount = value;
			}
		}
	}
}
