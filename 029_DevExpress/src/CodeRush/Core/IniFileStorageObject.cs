/*
 * Adapts an owner DecoupledStorage to the IStorageObject contract by keeping settings as text in
 * INI sections and keys. Typed reads and writes all go through the owner's active INI file. Each
 * value is converted to or from a string, and reads return the caller's default when a key is
 * missing. Most reads also log parse failures and fall back to the default. Lists are stored as a
 * count key plus one indexed key per item. The file is loaded lazily, and a file outside the
 * install folders that fails to load is renamed to a numbered backup and replaced by the installed
 * copy; saving writes only when the owner's file is flagged modified.
 */
using System;
using DevExpress.CodeRush.Drawing;
using System.Drawing;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ZenmeRix.IO;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Common;
using System.Web;

namespace DevExpress.CodeRush.Core
{
	internal class IniFileStorageObject : IStorageObject
	{
		#region Private Members
		/// <summary>
		/// Used as the extension whenever no language ID is given or the owner reports no
		/// extension.
		/// </summary>
		private const string STR_Ini = ".ini";
		/// <summary>
		/// Created lazily by StorageObjectFile on first access; the typed read and write methods
		/// use the owner's active INI file instead of this field.
		/// </summary>
		private IniFile _IniFile;
		private DecoupledStorage _OwnerStorage;
		#endregion
		public IniFileStorageObject(DecoupledStorage storage)
		{
			_OwnerStorage = storage;
		}
		#region Private Properties
		/// <summary>
		/// Reads, writes, key deletion and section listing all go through this property, so they
		/// follow whichever storage the owner currently has active.
		/// </summary>
		private IniFile ActiveIniFile
		{
			get { return _OwnerStorage.ActiveStorage.IniFile; }
		}
		private string BaseFolder
		{
			get { return _OwnerStorage.BaseFolder; }
		}
		private string DisplayName
		{
			get { return _OwnerStorage.DisplayName; }
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// When loading throws and the path comes from an explicit base folder or sits in an
		/// install folder, the error is wrapped and rethrown, because those files are not replaced
		/// here. Otherwise the broken file is logged, the user is warned, it is moved to a free
		/// backup name and the installed copy is loaded instead.
		/// </summary>
		private IniFile CreateIniFile()
		{
			string fileName = GetReadPath();
			try
			{
				return new IniFile(fileName);
			}
			catch (Exception ex)
			{
				if (!String.IsNullOrEmpty(BaseFolder))
					throw new DecoupledStorageException(_OwnerStorage, string.Format("Exception occurred while loading storage file for '{0}'", DisplayName), ex);
				if (IsInstalledSettingsFile(fileName))
					throw new DecoupledStorageException(_OwnerStorage, string.Format("Exception occurred while loading storage file for '{0}'", DisplayName), ex);
				string backupFileName = GetBackupFileName(fileName);
				Log.SendException(string.Format("Corrupted settings file: '{0}' (backed up to '{1}')", fileName, backupFileName), ex);
				WarningDialog.ShowDialog(fileName, backupFileName);
				File.Move(fileName, backupFileName);
				return new IniFile(GetInstalledReadPath());
			}
		}
		private string GetFullPageName()
		{
			return _OwnerStorage.GetFullPageName();
		}
		private string GetInstalledReadPath()
		{
			return ZenmeRixPaths.GetInstance().GetInstalledFilePath(GetFullPageName() + GetExtension(_OwnerStorage.LanguageID));
		}
		/// <summary>
		/// Tries .bak1, .bak2 and so on until no file exists with that name; for example, with
		/// Options.bak1 already present, Options.ini is backed up as Options.bak2.
		/// </summary>
		private string GetBackupFileName(string fileName)
		{
			string result;
			int attempts = 0;
			do
			{
				attempts++;
				result = Path.ChangeExtension(fileName, ".bak" + attempts.ToString());
			}
			while (File.Exists(result));
			return result;
		}
		private string GetReadPath()
		{
			return GetReadPath(_OwnerStorage.LanguageID);
		}
		/// <summary>
		/// A non-empty base folder overrides the normal settings lookup; for example, page Options
		/// with extension .ini and base folder Cfg reads Cfg\Options.ini.
		/// </summary>
		private string GetReadPath(string languageID)
		{
			string settingsPath = GetFullPageName() + GetExtension(languageID);
			if (!String.IsNullOrEmpty(BaseFolder))
				return Path.Combine(BaseFolder, settingsPath);
			return ZenmeRixPaths.GetInstance().GetSettingsReadPath(settingsPath);
		}
		private bool IsInstalledSettingsFile(string path)
		{
			// Case-insensitive comparison of the directory with the install and settings install paths.
			string directory = Path.GetDirectoryName(path);
			return String.Compare(directory, ZenmeRixPaths.GetInstance().InstallPath, true) == 0
				|| String.Compare(directory, ZenmeRixPaths.GetInstance().SettingsInstallPath, true) == 0;
		}
		private void LogReadException(string section, string key, Exception ex)
		{
			_OwnerStorage.LogReadException(section, key, ex);
		}
		#endregion
		#region IStorageObject Members
		/// <summary>
		/// With encoded set, the stored text is URL-decoded, so it must be paired with a write that
		/// used the same flag.
		/// </summary>
		public string ReadString(string section, string key, string defaultValue, bool encoded)
		{
			if (!ActiveIniFile.ValueExists(section, key))
				return defaultValue;
			string value = ActiveIniFile.GetValue(section, key);
			if (encoded)
				return HttpUtility.UrlDecode(value);
			else
				return value;
		}
		/// <summary>
		/// Missing keys and values that do not parse as an integer both return the default; only
		/// the parse failure is logged through the owner.
		/// </summary>
		public int ReadInt32(string section, string key, int defaultValue)
		{
			if (!ActiveIniFile.ValueExists(section, key))
				return defaultValue;
			try
			{
				string value = ActiveIniFile.GetValue(section, key);
				return Convert.ToInt32(value);
			}
			catch (Exception ex)
			{
				LogReadException(section, key, ex);
				return defaultValue;
			}
		}
		/// <summary>
		/// Unlike the numeric readers, the value is fetched before the try block, so only the color
		/// conversion is guarded.
		/// </summary>
		public Color ReadColor(string section, string key, Color defaultValue)
		{
			if (!ActiveIniFile.ValueExists(section, key))
				return defaultValue;
			string value = ActiveIniFile.GetValue(section, key);
			try
			{
				return GraphicUtilities.StringToColor(value);
			}
			catch (Exception ex)
			{
				LogReadException(section, key, ex);
				return defaultValue;
			}
		}
		public char ReadChar(string section, string key, char defaultValue)
		{
			if (!ActiveIniFile.ValueExists(section, key))
				return defaultValue;
			try
			{
				string value = ActiveIniFile.GetValue(section, key);
				return Convert.ToChar(value);
			}
			catch (Exception ex)
			{
				LogReadException(section, key, ex);
				return defaultValue;
			}
		}
		public bool ReadBoolean(string section, string key, bool defaultValue)
		{
			if (!ActiveIniFile.ValueExists(section, key))
				return defaultValue;
			try
			{
				string value = ActiveIniFile.GetValue(section, key);
				return Convert.ToBoolean(value);
			}
			catch (Exception ex)
			{
				LogReadException(section, key, ex);
				return defaultValue;
			}
		}
		/// <summary>
		/// Convert.ToDateTime here and Convert.ToString in WriteDateTime both follow the current
		/// culture format, as do the single and double readers and writers.
		/// </summary>
		public DateTime ReadDateTime(string section, string key, DateTime defaultValue)
		{
			if (!ActiveIniFile.ValueExists(section, key))
				return defaultValue;
			try
			{
				string value = ActiveIniFile.GetValue(section, key);
				return Convert.ToDateTime(value);
			}
			catch (Exception ex)
			{
				LogReadException(section, key, ex);
				return defaultValue;
			}
		}
		public float ReadSingle(string section, string key, float defaultValue)
		{
			if (!ActiveIniFile.ValueExists(section, key))
				return defaultValue;
			try
			{
				string value = ActiveIniFile.GetValue(section, key);
				return Convert.ToSingle(value);
			}
			catch (Exception ex)
			{
				LogReadException(section, key, ex);
				return defaultValue;
			}
		}
		public double ReadDouble(string section, string key, double defaultValue)
		{
			if (!ActiveIniFile.ValueExists(section, key))
				return defaultValue;
			try
			{
				string value = ActiveIniFile.GetValue(section, key);
				return Convert.ToDouble(value);
			}
			catch (Exception ex)
			{
				LogReadException(section, key, ex);
				return defaultValue;
			}
		}
		/// <summary>
		/// A list is stored as key_Count plus key_0 through key_(count-1); for example, key Recent
		/// with Recent_Count=2 yields a two-element array from Recent_0 and Recent_1. A missing
		/// item key comes back as an empty string, and a missing count key returns the default
		/// array.
		/// </summary>
		public string[] ReadStrings(string section, string key, string[] defaultValue, bool encoded)
		{
			string itemKey = key + "_Count";
			if (!ActiveIniFile.ValueExists(section, itemKey))
				return defaultValue;
			int count = Convert.ToInt32(ActiveIniFile.GetValue(section, itemKey));
			string[] result = new string[count];
			for (int index = 0; index < count; index++)
			{
				itemKey = string.Format("{0}_{1}", key, index);
				if (ActiveIniFile.ValueExists(section, itemKey))
				{
					if (encoded)
						result[index] = HttpUtility.UrlDecode(ActiveIniFile.GetValue(section, itemKey));
					else
						result[index] = ActiveIniFile.GetValue(section, itemKey);
				}
				else
					result[index] = string.Empty;
			}
			return result;
		}
		/// <summary>
		/// Parses the stored enum name back into enumType; an unknown name is logged and the
		/// default is returned.
		/// </summary>
		public object ReadEnum(string section, string key, Type enumType, object defaultValue)
		{
			if (!ActiveIniFile.ValueExists(section, key))
				return defaultValue;
			string value = ActiveIniFile.GetValue(section, key);
			try
			{
				return CodeRush.Reflection.StringToEnum(enumType, value);
			}
			catch (Exception ex)
			{
				LogReadException(section, key, ex);
				return defaultValue;
			}
		}
		/// <summary>
		/// XML nodes are not kept in INI storage: this always returns null, and WriteXmlNode
		/// discards its value.
		/// </summary>
		public XmlNode ReadXmlNode(string name)
		{
			return null;
		}
		/// <summary>
		/// When encoded, the text is URL-escaped before storing, for example a space becomes + and
		/// = becomes %3d; reading it back needs encoded set too.
		/// </summary>
		public void WriteString(string section, string key, string value, bool encoded)
		{
			if (encoded)
				ActiveIniFile.SetValue(section, key, HttpUtility.UrlEncode(value));
			else
				ActiveIniFile.SetValue(section, key, value);
		}
		public void WriteInt32(string section, string key, int value)
		{
			ActiveIniFile.SetValue(section, key, Convert.ToString(value));
		}
		/// <summary>
		/// Stored unencoded as the text ColorToString produces; ReadColor parses it back with
		/// StringToColor.
		/// </summary>
		public void WriteColor(string section, string key, Color value)
		{
			WriteString(section, key, GraphicUtilities.ColorToString(value), false);
		}
		public void WriteChar(string section, string key, char value)
		{
			ActiveIniFile.SetValue(section, key, Convert.ToString(value));
		}
		public void WriteBoolean(string section, string key, bool value)
		{
			ActiveIniFile.SetValue(section, key, Convert.ToString(value));
		}
		public void WriteDateTime(string section, string key, DateTime value)
		{
			ActiveIniFile.SetValue(section, key, Convert.ToString(value));
		}
		public void WriteSingle(string section, string key, float value)
		{
			ActiveIniFile.SetValue(section, key, Convert.ToString(value));
		}
		public void WriteDouble(string section, string key, double value)
		{
			ActiveIniFile.SetValue(section, key, Convert.ToString(value));
		}
		/// <summary>
		/// A null array writes nothing and leaves any earlier list in place. Null items are written
		/// as empty strings, so they read back as empty rather than null. Keys from a longer
		/// earlier list beyond the new count stay in the file, but ReadStrings ignores them because
		/// it stops at the stored count.
		/// </summary>
		public void WriteStrings(string section, string key, string[] value, bool encoded)
		{
			if (value == null)
				return;
			string itemKey = key + "_Count";
			int count = value.Length;
			ActiveIniFile.SetValue(section, itemKey, count.ToString());
			for (int index = 0; index < count; index++)
			{
				itemKey = string.Format("{0}_{1}", key, index);
				if (value[index] != null)
				{
					if (encoded)
						ActiveIniFile.SetValue(section, itemKey, HttpUtility.UrlEncode(value[index]));
					else
						ActiveIniFile.SetValue(section, itemKey, value[index]);
				}
				else
					ActiveIniFile.SetValue(section, itemKey, "");
			}
		}
		/// <summary>
		/// Stores the enum's ToString text, which ReadEnum converts back through StringToEnum.
		/// </summary>
		public void WriteEnum(string section, string key, object value)
		{
			ActiveIniFile.SetValue(section, key, value.ToString());
		}
		public void WriteXmlNode(string name, XmlNode value)
		{
		}
		/// <summary>
		/// Walks backwards so that RemoveAt does not shift entries still to be visited. The
		/// extension match is an exact, case-sensitive string comparison, so with a desired .ini
		/// extension a file named A.INI is removed.
		/// </summary>
		public void FilterFiles(List<string> files)
		{
			if (files == null)
				return;
			string desiredExtension = GetExtension(_OwnerStorage.LanguageID);
			for (int index = files.Count - 1; index >= 0; index--)
			{
				string fileExtension = Path.GetExtension(files[index]);
				if (fileExtension != desiredExtension)
					files.RemoveAt(index);
			}
		}
		/// <summary>
		/// An empty language ID means the neutral settings file and uses .ini; any other ID is
		/// mapped to that language's file extension.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetExtension(string languageID)
		{
			if (languageID == string.Empty)
				return DefaultExtension;
			return CodeRush.Language.ToFileExt(languageID);
		}
		public string GetSettingsWritePath(string path)
		{
			return ZenmeRixPaths.GetInstance().GetSettingsWritePath(path);
		}
		public void Clear()
		{
			ActiveIniFile.Clear();
		}
		/// <summary>
		/// Does nothing when the owner has no active INI file; EraseSection below behaves the same
		/// way.
		/// </summary>
		public void DeleteKey(string sectionName, string keyName)
		{
			if (ActiveIniFile != null)
				ActiveIniFile.DeleteKey(sectionName, keyName);
		}
		public void DeleteStorage(DecoupledStorage storage)
		{
			DeleteStorageFile(storage);
		}
		/// <summary>
		/// Returns quietly for a null storage or an empty write path. It also leaves alone a file
		/// whose folder matches the settings install path, compared case-insensitively. A failed
		/// delete is logged rather than thrown, so callers carry on.
		/// </summary>
		private static void DeleteStorageFile(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			string fileName = storage.GetWritePath();
			if (string.IsNullOrEmpty(fileName))
				return;

			//Onoly delete user settings
			if (String.Compare(Path.GetDirectoryName(fileName), ZenmeRixPaths.GetInstance().SettingsInstallPath, true) == 0)
				return;

			try
			{
				File.Delete(fileName);
			}
			catch (Exception ex)
			{
				Log.SendException(string.Format("Exception occurred while trying to delete settings file from '{0}'", fileName), ex);
			}
		}
		public void EraseSection(string sectionName)
		{
			if (ActiveIniFile != null)
				ActiveIniFile.EraseSection(sectionName);
		}
		public string[] GetKeys(string section)
		{
			return ActiveIniFile.GetKeys(section);
		}
		public string[] GetSections()
		{
			return ActiveIniFile.GetSections();
		}
		public bool ValueExists(string section, string key)
		{
			return ActiveIniFile.ValueExists(section, key);
		}
		/// <summary>
		/// Write errors come back through the out parameter rather than as exceptions. The error
		/// form is shown unless the caller suppresses it; in that case the exception is dropped.
		/// </summary>
		public void WriteStorageData(bool suppressErrorDialog)
		{
			//Don't attempt to write storage to the IniFile when it wasn't modified...
			if (_OwnerStorage.IniFile.Modified)
			{
				Exception exception;
				_OwnerStorage.IniFile.WriteTo(_OwnerStorage.GetWritePath(), out exception);
				if ((exception != null) && (!suppressErrorDialog))
					FrmErrorSavingSettings.ShowError(_OwnerStorage, exception);
			}
		}
		public string DefaultExtension
		{
			get { return STR_Ini; }
		}
		/// <summary>
		/// Returns an empty string when the owner has no INI file loaded yet.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string FileName
		{
			get
			{
				IniFile iniFile = _OwnerStorage.IniFile;
				if (iniFile == null)
					return string.Empty;
				return _OwnerStorage.IniFile.FileName;
			}
		}
		/// <summary>
		/// Asks the owner for the extension of its current language and falls back to .ini when it
		/// gives none.
		/// </summary>
		public string FileExtension
		{
			get
			{
				string result = _OwnerStorage.GetExtension(_OwnerStorage.LanguageID);
				if (string.IsNullOrEmpty(result))
					result = DefaultExtension;
				return result;
			}
		}

		public string[] Sections
		{
			get { return ActiveIniFile.GetSections(); }
		}
		/// <summary>
		/// The first access creates the file, so it can raise DecoupledStorageException or trigger
		/// the corrupt-file backup in CreateIniFile; later calls return the same instance.
		/// </summary>
		public object StorageObjectFile
		{
			get
			{
				if(_IniFile == null)
					_IniFile = CreateIniFile();
				return _IniFile;
			}
		}
		/// <summary>
		/// Reads and sets the modified flag on the owner's active INI file.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Modified
		{
			get { return ActiveIniFile.Modified; }
			set { ActiveIniFile.Modified = value; }
		}
		#endregion
	}
}
