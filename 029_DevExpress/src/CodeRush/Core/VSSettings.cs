/*
 * Base class for reading and writing IDE options through EnvDTE, using the Category and Page that
 * each subclass supplies. Every lookup fetches the Properties collection again. Failures are
 * logged and turned into null results or skipped writes, so exceptions from the IDE do not reach
 * callers.
 */
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;

using EnvDTE;
using EnvDTE80;

using System;

namespace DevExpress.CodeRush.Core
{
	public abstract class VSSettings
	{
		protected abstract string Category { get; }
		protected abstract string Page { get; }

		internal VSSettings() { }

		/// <summary>
		/// When Properties returns null, calling Item throws; that exception is caught here too, so
		/// both a missing page and a missing name give null.
		/// </summary>
		protected EnvDTE.Property GetProperty(string name)
		{
      try
      {
        return Properties.Item(name);
      }
		  catch(Exception ex)
		  {
		    Log.SendException(string.Format("Cannot get EnvDTE.Property instance for \"{0}\".", name), ex);
        return null;
		  }
		}
		/// <summary>
		/// Returns null when the property is not found, not a default value.
		/// </summary>
		protected object GetPropertyValue(string name)
		{
			EnvDTE.Property prop = GetProperty(name);
			
			if (prop == null)
				return null;

			return prop.Value;
		}
     /// <summary>
     /// A missing property makes this return silently; a rejected value is logged as
     /// Category.Page.name and then ignored.
     /// </summary>
     protected void SetPropertyValue(string name, object value)
	  {
		 EnvDTE.Property prop = GetProperty(name);
		 if (prop == null)
          return;
        try
        {

          prop.Value = value;

        }
        catch (Exception ex)
        {
          Log.SendException(string.Format("Exception raised while attempting set {0}.{1}.{2} to {3}", Category, Page, name, value),ex);
        }
	  }
	  /// <summary>
	  /// Checks only that the lookup succeeds; the value itself is never read.
	  /// </summary>
	  protected bool HasPropertyValue(string name)
	  {
		  return GetProperty(name) != null;
	  }

		protected EnvDTE.Properties Properties
    {
      get
      {
        try
        {
          // Fetched on every access, without caching, so each get or set asks the IDE for the page
          // again.
          return CodeRush.ApplicationObject.get_Properties(Category, Page);
        }
        catch (Exception ex)
        {
          Log.SendException(string.Format("Cannot get EnvDTE.Properties instance for Category \"{0}\" and Page \"{1}\".", Category, Page), ex);
          return null;
        }
      }
    }
	}
}
