/*
 * Keeps the COM class and interface identifiers for the metadata dispenser and import interfaces
 * in two forms. The const strings can serve as attribute arguments, because those must be
 * compile-time constants. The parsed Guid fields serve calls that need a Guid value at run time.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	using System;

	internal static class Guids {
		public const String CorMetaDataDispenser = "E5CB7A31-7512-11d2-89CE-0080C792E5D8";
		public const String IGlobalInterfaceTable = "00000146-0000-0000-C000-000000000046";
		public const String IMetaDataAssemblyImport = "EE62470B-E94B-424e-9B7C-2F00C9249F93";
		public const String IMetaDataDispenser = "B81FF171-20F3-11d2-8DCC-00A0C9B09C19";
		public const String IMetaDataDispenserEx = "31BCFCE2-DAFB-11D2-9F81-00C04F79A0A3";
		public const String IMetaDataImport = "7DAC8207-D3AE-4c75-9B67-92801A497D44";
		public const String IMetaDataImport2 = "FCE5EFA0-8BBA-4f8e-A036-8F2022B08466";
		public const String IMetaDataTables = "D8F579AB-402D-4b8e-82D9-5D63B1065C68";

		/// <summary>
		/// Each Guid repeats the text of the const string with the matching name, so a change to
		/// one must be copied to the other. A malformed string would make the Guid constructor
		/// throw while the class's static fields are initialised.
		/// </summary>
		public static readonly Guid CLSID_CorMetaDataDispenser = new Guid("E5CB7A31-7512-11d2-89CE-0080C792E5D8");
		public static readonly Guid IID_IGlobalInterfaceTable = new Guid("00000146-0000-0000-C000-000000000046");
		public static readonly Guid IID_IMetaDataAssemblyImport = new Guid("EE62470B-E94B-424e-9B7C-2F00C9249F93");
		public static readonly Guid IID_IMetaDataDispenser = new Guid("B81FF171-20F3-11d2-8DCC-00A0C9B09C19");
		public static readonly Guid IID_IMetaDataDispenserEx = new Guid("31BCFCE2-DAFB-11D2-9F81-00C04F79A0A3");
		public static readonly Guid IID_IMetaDataImport = new Guid("7DAC8207-D3AE-4c75-9B67-92801A497D44");
		public static readonly Guid IID_IMetaDataImport2 = new Guid("FCE5EFA0-8BBA-4f8e-A036-8F2022B08466");
		public static readonly Guid IID_IMetaDataTables = new Guid("D8F579AB-402D-4b8e-82D9-5D63B1065C68");
	}
}
