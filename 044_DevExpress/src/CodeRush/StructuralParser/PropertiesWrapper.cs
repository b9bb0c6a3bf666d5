/*
 * Wraps EnvDTE Properties so that lookup by name goes through a dictionary built once from the
 * wrapped collection. All other lookups and members forward to the wrapped collection, and a
 * failing lookup gives null.
 */
using EnvDTE;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	class PropertiesWrapper : Properties, IEnumerable
	{
		private Properties _Properties;
		private Dictionary<string, EnvDTE.Property> _PropertyMap;

		public PropertiesWrapper(Properties properties)
		{
			_Properties = properties;

		}

		/// <summary>
		/// Walks items 1 to Count, since the collection is indexed from 1. An item that throws, is
		/// null or has an unreadable name is stored under the empty string, and a repeated name
		/// keeps the last item.
		/// </summary>
		private Dictionary <string, EnvDTE.Property> MapProperties(Properties properties)
		{
			Dictionary<string, EnvDTE.Property> result = new Dictionary<string, EnvDTE.Property>();

			if (properties == null)
				return result;

			int count = properties.Count;

			for (int i = 1; i <= count; i++)
			{
				string propertyName = null;
				EnvDTE.Property property = null;
				try
				{
					property = properties.Item(i);
					if (property != null)
						propertyName = property.Name;
				}
				catch
				{
				}

				if (propertyName == null)
					propertyName = string.Empty;

				result[propertyName] = property;
			}

			return result;
		}

		public IEnumerator GetEnumerator()
		{
			return _Properties.GetEnumerator();
		}

		/// <summary>
		/// The map is built on the first call and never rebuilt. A string index is answered from
		/// the map alone, so an unknown name gives null without asking the wrapped collection. Any
		/// other index goes to the wrapped collection, and an exception there becomes null.
		/// </summary>
		public EnvDTE.Property Item(object index)
		{
			if (_PropertyMap == null)
				_PropertyMap = MapProperties(_Properties);

			string name = index as string;
			if (_PropertyMap != null && name != null)
			{
				EnvDTE.Property result;
				if (_PropertyMap.TryGetValue(name, out result))
					return result;

				return null;
			}

			try
			{
				return _Properties.Item(index);
			}
			catch
			{
				return null;
			}
		}

		public object Application
		{
			get { return _Properties.Application; }
		}

		public int Count
		{
			get { return _Properties.Count; }
		}

		public DTE DTE
		{
			get { return _Properties.DTE; }
		}

		public object Parent
		{
			get { return _Properties.Parent; }
		}
	}
}
