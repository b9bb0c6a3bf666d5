using System;
using System.IO;

namespace DevExpress.CodeRush.Platform.Options {
	/// <summary>
	/// Where an options storage keeps its files (as the decompiler program
	/// calls it): the user's settings folder, or the program's own folder that it names. The program gives no solution
	/// folder: its solution values are the storage's own (ISolutionPersistEngine).
	/// </summary>
	public class FileStorageStreamer {
		public FileStorageStreamer(string solutionFolder, string userSettingsFolder) {
			UserSettingsFolder = userSettingsFolder ?? throw new ArgumentNullException(nameof(userSettingsFolder));
		}
		public string UserSettingsFolder { get; }
	}

	public partial class OptionsStorageService {
		/// <summary>A storage whose user values are kept in the streamer's folder.</summary>
		public OptionsStorageService(FileStorageStreamer streamer)
			: this(streamer.UserSettingsFolder) {
		}
	}
}
