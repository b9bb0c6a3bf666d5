using System;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core
{
	///<summary>
	///A public implementation for the IRuntimeValue interface.
	///</summary>
	public class RuntimeValue : IRuntimeValue
	{
		private readonly bool _IsNull;
		private readonly bool _IsBooleanTrue;
		private readonly bool _IsMeaningful;
		private readonly string _Name;
		private readonly string _FullName;
		private readonly string _Value;
		private readonly string _Type;
		private readonly string _ClrType;
		private readonly string _DeclaredType;
		private readonly string _DeclaredClrType;
		private readonly IRuntimeValue _RuntimeValue;

		///<summary>
		///Initializes a new instance of the RuntimeValue class which exposes values
		///</summary>
		///<param name="name">The name of the member</param>
		///<param name="value">The runtime (debugger) values as a string</param>
		public RuntimeValue(string fullName, string name, string type, string clrType, string declaredType, string declaredClrType, string value, bool isNull, bool isBooleanTrue, bool isMeaningful)
		{
			_FullName = fullName;
			_Name = name;
			_IsNull = isNull;
			_IsBooleanTrue = isBooleanTrue;
			_IsMeaningful = isMeaningful;
			_Value = value;
			_Type = type;
			_ClrType = clrType;
			_DeclaredType = declaredType;
			_DeclaredClrType = declaredClrType;
		}

		///<summary>
		///Initializes a new instance of the RuntimeValue class wrapping the specified IRuntimeValue
		///</summary>
		///<param name="runtimeValue">The IRuntimeValue object to wrap</param>
		public RuntimeValue(IRuntimeValue runtimeValue)
		{
			if (runtimeValue == null)
				throw new ArgumentNullException("runtimeValue");

			_RuntimeValue = runtimeValue;

			_FullName = runtimeValue.FullName;
			_Name = runtimeValue.Name;
			_IsNull = runtimeValue.IsNull;
			_IsBooleanTrue = runtimeValue.IsBooleanTrue;
			_IsMeaningful = runtimeValue.IsMeaningful;
			_Value = runtimeValue.Value;
			_Type = runtimeValue.Type;
			_ClrType = runtimeValue.ClrType;
			// Declared types are stored only when they differ from the runtime type, and the
			// getters fall back through ??. E.g. Type "object" with DeclaredType "object" leaves
			// _DeclaredType null, yet DeclaredType still returns "object".
			if (runtimeValue.DeclaredType != runtimeValue.Type)
				_DeclaredType = runtimeValue.DeclaredType;
			if (runtimeValue.DeclaredClrType != runtimeValue.ClrType)
				_DeclaredClrType = runtimeValue.DeclaredClrType;
		}

		#region IRuntimeValue Members

		public string FullName
		{
			get { return _FullName; }
		}

		public string Name
		{
			get { return _Name; }
		}

		///<summary>
		///Exposes the value's type as a simple string from the debugger
		///</summary>
		public string Type
		{
			get { return _Type; }
		}

		///<summary>
		///Exposes the value's type as a string translated into its CLR counterpart (decimal/System.Decimal, object/System.Object...)
		///</summary>
		public string ClrType
		{
			get { return _ClrType; }
		}

		public string DeclaredType
		{
			// A null declared type, from either constructor, reports the runtime type instead.
			get { return _DeclaredType ?? Type; }
		}

		public string DeclaredClrType
		{
			get { return _DeclaredClrType ?? ClrType; }
		}

		///<summary>
		///Exposes the runtime (debugger) values as a string
		///</summary>
		public string Value
		{
			get { return _Value; }
		}

		public bool IsNull
		{
			get { return _IsNull; }
		}

		public bool IsBooleanTrue
		{
			// Both boolean checks are false unless ClrType is exactly "System.Boolean", so a
			// non-boolean value is neither true nor false.
			get { return _IsBooleanTrue && ClrType == "System.Boolean"; }
		}

		public bool IsBooleanFalse
		{
			get { return !_IsBooleanTrue && ClrType == "System.Boolean"; }
		}

		public bool IsMeaningful
		{
			get { return _IsMeaningful; }
		}

		public IRuntimeValue GetChildValue(string name)
		{
			return _RuntimeValue == null ? null : _RuntimeValue.GetChildValue(name);
		}
		#endregion
	}
}
