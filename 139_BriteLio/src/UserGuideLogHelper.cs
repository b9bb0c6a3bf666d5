/*
 * Gates CodeRush diagnostic logging behind the LogMessages flag read from the user-guide options
 * storage. One lazily created instance caches the settings after their first load, and each static
 * log method checks that flag before forwarding to Log. ReloadSettings clears the cache so the
 * next check reads storage again.
 */
using System;
using DevExpress.CodeRush.Core;

using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;

namespace BriteLio
{
	public class UserGuideLogHelper
	{
		private static UserGuideLogHelper _Instance;
		private UserGuideSettings _Settings;

		private UserGuideLogHelper()
		{
		}

		private UserGuideSettings LoadSettings()
		{
			UserGuideSettings settings = new UserGuideSettings();
			// The storage is disposed once the values are copied into the settings object.
			using (DecoupledStorage storage = OptUserGuide.Storage)
			{
				settings.LoadFrom(storage);
			}
			return settings;
		}

		public static void LogIncreaseLevel(string msg)
		{
			if (UserGuideLogHelper.Instance.Settings.LogMessages)
				Log.IncreaseLevel(msg);
		}

		public static void LogDecreaseLevel()
		{
			if (UserGuideLogHelper.Instance.Settings.LogMessages)
				Log.DecreaseLevel();
		}

		public static void LogMessage(string msg)
		{
			if (UserGuideLogHelper.Instance.Settings.LogMessages)
				Log.SendMsg(msg);
		}
		public static void LogMessage(string format, params object[] args)
		{
			if (UserGuideLogHelper.Instance.Settings.LogMessages)
				Log.SendMsg(format, args);
		}
		public static void LogException(string msg, Exception exception)
		{
			if (UserGuideLogHelper.Instance.Settings.LogMessages)
				Log.SendException(msg, exception);
		}

		public static UserGuideLogHelper Instance
		{
			get
			{
				if (_Instance == null)
					_Instance = new UserGuideLogHelper();
				return _Instance;
			}
		}

		public UserGuideSettings Settings
		{
			get
			{
				// Loaded on first read and kept until ReloadSettings resets this to null.
				if (_Settings == null)
					_Settings = LoadSettings();
				return _Settings;
			}
		}

		public static void ReloadSettings()
		{
			// Storage is not read here; the next Settings access reloads it.
			UserGuideLogHelper.Instance._Settings = null;
		}

	}
}
