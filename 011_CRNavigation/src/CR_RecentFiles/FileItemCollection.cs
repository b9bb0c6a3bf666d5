using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.Core;

namespace CR_RecentFiles
{
	/// <summary>
	/// The recent files, the most recent first, at most the options' NumFiles of them. The list is
	/// kept between sessions in a file under the user's folder (one "access time, tab, path" line
	/// per file); the current filter marks each item Visible or not.
	/// </summary>
	public class FileItemCollection
	{
		const string STR_FileName = "RecentFiles.txt";
		readonly List<FileItem> _Items = new List<FileItem>();
		readonly FileItemFilter _Filter = new FileItemFilter();
		RecentFilesOptions _Options = new RecentFilesOptions();

		static string StorePath
		{
			get { return Path.Combine(CodeRush.Options.Paths.UserPath, STR_FileName); }
		}

		public int Count
		{
			get { return _Items.Count; }
		}

		public FileItem this[int index]
		{
			get { return _Items[index]; }
		}

		/// <summary>Reads the options the options page saves (the plug-in reads the same store).</summary>
		public void LoadOptions()
		{
			_Options = OptRecentFiles.LoadOptions();
			_Filter.DefaultExt = _Options.DefExt;
		}

		/// <summary>After the options changed: reads them again and drops the files past the new count.</summary>
		public void RefreshDatas()
		{
			LoadOptions();
			TrimToMaxCount();
		}

		void TrimToMaxCount()
		{
			if (_Options.NumFiles >= 0 && _Items.Count > _Options.NumFiles)
				_Items.RemoveRange(_Options.NumFiles, _Items.Count - _Options.NumFiles);
		}

		public FileItem MakeFileItem(string fileName)
		{
			return new FileItem(fileName);
		}

		public void Insert(int index, FileItem item)
		{
			_Items.Insert(index, item);
			TrimToMaxCount();
		}

		/// <summary>Removes the file's entry; paths are compared ignoring case.</summary>
		public void Remove(string fileName)
		{
			_Items.RemoveAll(item => string.Equals(item.FullName, fileName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Marks the item Visible when it passes the current name, extension and date filter.</summary>
		public void FilterFileItem(FileItem item)
		{
			MatchCollection nameMatches, upperCaseMatches, extMatches;
			item.Visible = _Filter.IsFiltered(item.FullName, item.AccessTime, out nameMatches, out upperCaseMatches, out extMatches);
			item.NameMatchColl = nameMatches;
			item.NameUpperCaseMatchColl = upperCaseMatches;
			item.ExtMatchColl = extMatches;
		}

		void FilterAll()
		{
			foreach (FileItem item in _Items)
				FilterFileItem(item);
		}

		/// <summary>Filters the files by a name pattern ("name.ext", '*' a wildcard); the date range stays.</summary>
		public void FilterExecute(string pattern)
		{
			_Filter.Init(pattern);
			FilterAll();
		}

		/// <summary>Filters the files by the time they were last opened; the name pattern stays.</summary>
		public void FilterExecute(DateTime startDate, DateTime endDate)
		{
			_Filter.Init(startDate, endDate);
			FilterAll();
		}

		/// <summary>The files open in the IDE now are being worked on: their access time becomes now.</summary>
		public void UpdateAccessDates()
		{
			foreach (Document document in CodeRush.Documents)
			{
				if (document == null)
					continue;
				foreach (FileItem item in _Items)
					if (string.Equals(item.FullName, document.FullName, StringComparison.OrdinalIgnoreCase))
						item.AccessTime = DateTime.Now;
			}
		}

		/// <summary>Adds the files the last session saved, after those already in the list.</summary>
		public void AddFromFile()
		{
			string path = StorePath;
			if (!File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path))
			{
				int tab = line.IndexOf('\t');
				long ticks;
				if (tab <= 0 || !long.TryParse(line.Substring(0, tab), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
					continue;
				string fileName = line.Substring(tab + 1);
				if (_Items.Exists(item => string.Equals(item.FullName, fileName, StringComparison.OrdinalIgnoreCase)))
					continue;
				FileItem fileItem = MakeFileItem(fileName);
				fileItem.AccessTime = new DateTime(ticks);
				_Items.Add(fileItem);
			}
			TrimToMaxCount();
		}

		/// <summary>Saves the list for the next session.</summary>
		public void SaveToFile()
		{
			string path = StorePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			List<string> lines = new List<string>();
			foreach (FileItem item in _Items)
				lines.Add(item.AccessTime.Ticks.ToString(CultureInfo.InvariantCulture) + "\t" + item.FullName);
			File.WriteAllLines(path, lines.ToArray());
		}
	}
}
