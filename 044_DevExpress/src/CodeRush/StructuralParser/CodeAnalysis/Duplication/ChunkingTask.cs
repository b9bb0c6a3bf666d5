/*
 * Turns parsed elements into code chunks: an element becomes a single-element chunk when it is a
 * method and the settings carry the Method flag. GetChunksRecursively walks a whole subtree, while
 * GetChunks checks only the given elements and never descends into them. Both return an empty list
 * when the settings or the input are null.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	public class ChunkingTask {
		public ChunkingTask() {
		}
		/// <summary>
		/// True only when every bit of flag is set in value, not when just some of them are.
		/// </summary>
		bool IsFlagSet(ChunkingFlags value, ChunkingFlags flag) {
			return (value & flag) == flag;
		}
		bool IsCodeChunk(ChunkingSettings settings, IElement node) {
			if ((node is IMethodElement) && IsFlagSet(settings.ChunkingFlags, ChunkingFlags.Method))
				return true;
			return false;
		}
		CodeChunk CreateCodeChunk(IElement node) {
			CodeChunk result = new CodeChunk();
			result.AddNode(node);
			return result;
		}
		void CollectCodeChunks(List<CodeChunk> result, ChunkingSettings settings, IElement node) {
			if (IsCodeChunk(settings, node))
				result.Add(CreateCodeChunk(node));
			// Recursion continues below a matching element, so a method nested inside another
			// method yields its own chunk as well.
			IEnumerable<IElement> nodeChildren = node.AllChildren;
			foreach(IElement child in nodeChildren) {
				CollectCodeChunks(result, settings, child);
			}
		}
		void CollectCodeChunks(List<CodeChunk> result, ChunkingSettings settings, IEnumerable<IElement> nodes) {
			if (nodes == null)
				return;
			foreach(IElement node in nodes) {
				if (IsCodeChunk(settings, node))
					result.Add(CreateCodeChunk(node));
			}
		}
		public IEnumerable<CodeChunk> GetChunksRecursively(ChunkingSettings settings, IElement node) {
			List<CodeChunk> result = new List<CodeChunk>();
			if ((node == null) || (settings == null))
				return result;
			CollectCodeChunks(result, settings, node);
			return result;
		}
		public IEnumerable<CodeChunk> GetChunks(ChunkingSettings settings, IEnumerable<IElement> nodes) {
			List<CodeChunk> result = new List<CodeChunk>();
			if ((nodes == null) || (settings == null))
				return result;
			CollectCodeChunks(result, settings, nodes);
			return result;
		}
	}
}
