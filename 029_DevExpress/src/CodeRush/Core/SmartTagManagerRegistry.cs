/*
 * Maps a type string to the provider that builds its smart tag manager. Registering a type again
 * replaces the earlier provider, and unknown types yield null.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core
{
	internal class SmartTagManagerRegistry
	{
		private Dictionary<string, ISmartTagManagerProvider> _Providers = new Dictionary<string, ISmartTagManagerProvider>();

		public void Register(string type, ISmartTagManagerProvider provider)
		{
			// A null type makes the dictionary throw ArgumentNullException.
			if (_Providers.ContainsKey(type))
			{
				_Providers.Remove(type);
			}
			_Providers.Add(type, provider);
		}

		public ISmartTagManager CreateManager(string type)
		{
			ISmartTagManagerProvider p = GetProvider(type);
			// Create runs on every call.
			return p != null ? p.Create() : null;
		}

		public ISmartTagManagerProvider GetProvider(string type)
		{
			if (_Providers.ContainsKey(type))
				return _Providers[type];

			return null;
		}
	}
}
