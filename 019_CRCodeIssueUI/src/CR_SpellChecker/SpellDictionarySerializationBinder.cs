using System;
using System.Runtime.Serialization;

namespace CR_SpellChecker
{
	/// <summary>
	/// Reads the saved dictionary list (Dictionaries.ini) whatever version of this assembly wrote it: the spell checker's
	/// own types are taken from the running assembly, other types as they were written.
	/// </summary>
	public class SpellDictionarySerializationBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type own = typeof(SpellDictionary).Assembly.GetType(typeName);
			if (own != null)
				return own;
			return Type.GetType(typeName + ", " + assemblyName);
		}
	}
}
