using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Statistics {
	/// <summary>How often each name was given to a declaration of a kind and a type name: one repository of counts per kind and type.</summary>
	public class NamingSuggestionsStats {
		readonly Dictionary<Tuple<DeclarationType, string>, Dictionary<string, int>> repositories = new Dictionary<Tuple<DeclarationType, string>, Dictionary<string, int>>();

		public Dictionary<string, int> GetOrAddTypeRepository(DeclarationType declarationType, string typeName) {
			var key = Tuple.Create(declarationType, typeName);
			Dictionary<string, int> repository;
			if (!repositories.TryGetValue(key, out repository))
				repositories.Add(key, repository = new Dictionary<string, int>());
			return repository;
		}

		/// <summary>The counts kept for a kind and a type name, or null when none was seen.</summary>
		public Dictionary<string, int> GetTypeRepository(DeclarationType declarationType, string typeName) {
			Dictionary<string, int> repository;
			repositories.TryGetValue(Tuple.Create(declarationType, typeName), out repository);
			return repository;
		}

		public void AddOrIncrementValue(Dictionary<string, int> repository, string name, int count) {
			int current;
			repository.TryGetValue(name, out current);
			repository[name] = current + count;
		}
	}
}
