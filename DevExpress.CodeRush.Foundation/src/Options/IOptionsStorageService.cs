using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.Platform.Options {
	/// <summary>
	/// The engine's options: a container read for a language (Neutral when none is named) holds
	/// what was last saved for it, the open solution's values before the user's, and the declared
	/// defaults for options never saved.
	/// </summary>
	public interface IOptionsStorageService {
		event EventHandler<OptionsChangedEventArgs> OptionsChanged;
		T GetOptions<T>() where T : OptionsContainer, new();
		T GetOptions<T>(string language) where T : OptionsContainer, new();
		T LoadOptions<T>(string language) where T : OptionsContainer, new();
		OptionsContainer GetOptions(Type containerType, string language);
		void SaveOptions(OptionsContainer options);
		void SaveOptions(OptionsContainer options, string language);
	}

	/// <summary>
	/// Keeps the open solution's options: loaded when the solution opens, written back when it
	/// is saved, dropped when it closes.
	/// </summary>
	public interface ISolutionPersistEngine {
		void LoadSolution(string solutionFilePath);
		void SaveSolution(string solutionFilePath);
		void CloseSolution();
	}

	/// <summary>The containers whose options changed, as they now read.</summary>
	public class OptionsChangedEventArgs : EventArgs {
		readonly List<OptionsContainer> changedContainers;

		public OptionsChangedEventArgs(IEnumerable<OptionsContainer> changedContainers) {
			this.changedContainers = changedContainers.ToList();
		}

		public IEnumerable<OptionsContainer> ChangedContainers {
			get { return changedContainers; }
		}
		public bool Contains<T>() where T : OptionsContainer {
			return changedContainers.OfType<T>().Any();
		}
		public T Get<T>() where T : OptionsContainer {
			return changedContainers.OfType<T>().FirstOrDefault();
		}
	}
}
