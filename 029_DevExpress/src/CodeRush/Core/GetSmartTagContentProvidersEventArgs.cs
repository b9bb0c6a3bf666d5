using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Event arguments for the SmartTags.GetContentProviders event.
	/// </summary>
	public class GetSmartTagContentProvidersEventArgs : EventArgs
	{
		private List<ContentProvider> _Providers;

		/// <summary>
		/// Initializes a new instance of the GetSmartTagContentProvidersEventArgs class.
		/// </summary>
		public GetSmartTagContentProvidersEventArgs() : base()
		{
			_Providers = new List<ContentProvider>();
		}

		/// <summary>
		/// Adds a single ContentProvider instance
		/// </summary>
		/// <param name="provider">ContentProvider. Specifies the ContentProvider instance to add.</param>
		public void Add(ContentProvider provider)
		{
			// A null provider is skipped instead of being stored.
			if (provider != null)
				_Providers.Add(provider);
		}

		/// <summary>
		/// Adds an array of ContentProviders
		/// </summary>
		/// <param name="providers">ContentProvider enumeration. Specifies the collection of ContentProviders to add.</param>
		public void Add(IEnumerable<ContentProvider> providers)
		{
			// A null sequence is ignored, but null elements inside a non-null sequence are still
			// added.
			if (providers != null)
			_Providers.AddRange(providers);
		}

		/// <summary>
		/// Content Provider array
		/// </summary>
		public IEnumerable<ContentProvider> Providers
		{
			get
			{
				// Returns the underlying list, not a copy, so later Add calls are visible through
				// an earlier reference.
				return _Providers;
			}
		}

		/// <summary>
		/// Gets the total number of ContentProviders to be returned.
		/// </summary>
		/// <value>Integer</value>
		public int Count
		{
			get
			{
				return _Providers.Count;
			}
		}

	}
}
