using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>The C# keywords that stand for the built-in types (int for System.Int32).</summary>
	public class CSharp20Tokens
	{
		static readonly CSharp20Tokens _Instance = new CSharp20Tokens();
		static readonly Dictionary<string, string> _SimpleTypeNames = new Dictionary<string, string>
		{
			{ "System.Boolean", "bool" }, { "System.Char", "char" }, { "System.String", "string" }, { "System.SByte", "sbyte" },
			{ "System.Byte", "byte" }, { "System.Int16", "short" }, { "System.UInt16", "ushort" }, { "System.Int32", "int" },
			{ "System.UInt32", "uint" }, { "System.Int64", "long" }, { "System.UInt64", "ulong" }, { "System.Single", "float" },
			{ "System.Double", "double" }, { "System.Decimal", "decimal" }, { "System.Object", "object" }, { "System.Void", "void" }
		};

		public static CSharp20Tokens Instance { get { return _Instance; } }
		/// <summary>The keyword for a built-in type's full name; other names are returned as given.</summary>
		public string GetSimpleTypeName(string fullName)
		{
			string result;
			return fullName != null && _SimpleTypeNames.TryGetValue(fullName, out result) ? result : fullName;
		}
		/// <summary>The full name of a built-in type's keyword (System.Int32 for int); other names are returned as given.</summary>
		public string GetFullTypeName(string simpleName)
		{
			foreach (KeyValuePair<string, string> pair in _SimpleTypeNames)
				if (pair.Value == simpleName)
					return pair.Key;
			return simpleName;
		}
	}
}

namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>The Visual Basic keywords that stand for the built-in types (Integer for System.Int32).</summary>
	public abstract class VBTokensBase
	{
		static readonly Dictionary<string, string> _SimpleTypeNames = new Dictionary<string, string>
		{
			{ "System.Boolean", "Boolean" }, { "System.Char", "Char" }, { "System.String", "String" }, { "System.SByte", "SByte" },
			{ "System.Byte", "Byte" }, { "System.Int16", "Short" }, { "System.UInt16", "UShort" }, { "System.Int32", "Integer" },
			{ "System.UInt32", "UInteger" }, { "System.Int64", "Long" }, { "System.UInt64", "ULong" }, { "System.Single", "Single" },
			{ "System.Double", "Double" }, { "System.Decimal", "Decimal" }, { "System.DateTime", "Date" }, { "System.Object", "Object" }
		};

		/// <summary>The keyword for a built-in type's full name; other names are returned as given.</summary>
		public string GetSimpleTypeName(string fullName)
		{
			string result;
			return fullName != null && _SimpleTypeNames.TryGetValue(fullName, out result) ? result : fullName;
		}
	}

	/// <summary>The tokens of Visual Basic 9.</summary>
	public class VB90Tokens : VBTokensBase
	{
		static readonly VB90Tokens _Instance = new VB90Tokens();
		public static VB90Tokens Instance { get { return _Instance; } }
	}
}
