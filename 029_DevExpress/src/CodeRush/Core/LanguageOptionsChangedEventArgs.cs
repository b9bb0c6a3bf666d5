/*
 * Exposes the language settings after an options change as read-only properties. Each property
 * reads the wrapped settings object on every access rather than copying values at construction, so
 * reads reflect that object's current state.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class LanguageOptionsChangedEventArgs : EventArgs
	{
		private LanguageSettings _Settings;
		internal LanguageOptionsChangedEventArgs(LanguageSettings settings)
		{
			_Settings = settings;
		}
		/// <summary>
		/// Every getter dereferences the settings, so args built with null settings throw
		/// NullReferenceException on first property access.
		/// </summary>
		public string Language { get { return _Settings.Name; } }
		public System.Guid LanguageServiceId { get { return _Settings.LanguageServiceId; } }
		public bool AutoListMembers { get { return _Settings.AutoListMembers; } }
		public bool HideAdvancedMembers { get { return _Settings.HideAdvancedMembers; } }
		public bool HotUrls { get { return _Settings.HotUrls; } }
		public int IndentSize { get { return _Settings.IndentSize; } }
		public IndentStyle IndentStyle { get { return _Settings.IndentStyle; } }
		public bool InsertSpaces { get { return _Settings.InsertSpaces; } }
		public bool InsertTabs { get { return _Settings.InsertTabs; } }
		public bool LineNumbers { get { return _Settings.LineNumbers; } }
		public bool NavigationBar { get { return _Settings.NavigationBar; } }
		public bool ParameterInformation { get { return _Settings.ParameterInformation; } }
		public int TabSize { get { return _Settings.TabSize; } }
		public bool VirtualSpace { get { return _Settings.VirtualSpace; } }
		public bool WordWrap { get { return _Settings.WordWrap; } }
	}
}
