/*
 * Collapses a call stack into groups, folding back-to-back repeats of a block of lines into one
 * group with a repeat count, and guesses a stack line's file from its matching members.
 * CompactCallStack copies the stack, and CreateGroup consumes that copy from the front, so each
 * group is cut from what remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.CodeRush.StructuralParser;

using P = System.IO.Path;
using G = System.Collections.Generic;

namespace DevExpress.CodeRush.Core.CallStack {
	public static class CallStackHelper {
		/// <summary>
		/// Returns the one file name shared by all matching members; once a name is found, any
		/// member whose file name differs, including a missing one, makes the guess null.
		/// </summary>
		public static string GuessFileName(StackLineInfo stackLine) {
			string result = null;
			var elements = stackLine.GetMatchingMembers();

			foreach (var element in elements) {
				var fileName = element != null && element.FirstFile != null ? element.FirstFile.Name : null;

				if (string.IsNullOrEmpty(result))
					result = fileName;
				else if (fileName != result)
					return null; //the guess failed (member is ambiguous)
			}
			return result;
		}

		public static IEnumerable<StackLineGroup> CompactCallStack(CallStackInfo callStack, bool compactRecurrence) {
			var result = new List<StackLineGroup>();
			var working = new List<StackLineInfo>(callStack);

			if (!compactRecurrence) {
				result.Add(CreateGroup(working, callStack.Count, 0));
				return result;
			}			

			int lineNumber = 0;
			int buffer = 0;

			// buffer counts leading lines not yet known to start a repeat. For A B C B C D, A has
			// no later copy, so buffer becomes 1; B recurs at 3 with C matching, giving the groups
			// [A], [B C] twice, and [D].
			while (working.Count > buffer) {
				var item = working[buffer];
				int index = buffer;
				bool match = false;

				if (working.Count > index + 1) {
					//fnd next instance of 'item' in the collection
					do {
						index = working.IndexOf(item, index + 1);

						//check if we have consequentive samples
						if (index > 0) {
							match = true;
							// The lines after each copy of item must agree up to the next copy,
							// and running past the end fails the match.
							for (int i = 1; i < index - buffer; i++) {
								if (index + i < working.Count && working[buffer + i].Equals(working[index + i])) {
									continue;
								}
								else {
									match = false;
									break;
								}
							}
						}

					} while (!match && index != -1 && working.Count > index + 1);
				}

				//next instance of 'item' has been found and next few lines are identical
				if (match) {
					//put aside all lines before the block (if any)
					if (buffer > 0) {
						var group = CreateGroup(working, buffer, lineNumber);
						result.Add(group);
					}

					//group the block consequentive items
					var block = CreateGroup(working, index - buffer, lineNumber + buffer); //line block
					// Skips past the leading lines and every repetition of the block, giving 0 + 1
					// + 2*2 = 5 in the example above.
					lineNumber += buffer + block.RepeatCount * block.StackLines.Count();

					buffer = 0;
					result.Add(block);
				}
				else {
					buffer++;
				}
			}

			if (buffer > 0) {
				var group = CreateGroup(working, buffer, lineNumber);
				result.Add(group);
			}

			return result;
		}

		/// <summary>
		/// Takes linesCount lines off the front of working and keeps removing immediately following
		/// identical copies, counting each one in repeatCount.
		/// </summary>
		static StackLineGroup CreateGroup(List<StackLineInfo> working, int linesCount, int startLineIndex) {
			var lines = new CallStackInfo(working.GetRange(0, linesCount));
			int repeatCount = 1;

			working.RemoveRange(0, linesCount);

			while (HasNextRecursionOccurance(working, lines)) {
				working.RemoveRange(0, linesCount);
				repeatCount++;
			}

			var result = new StackLineGroup(lines, repeatCount, startLineIndex);
			return result;
		}
		/// <summary>
		/// True only when working begins with every line of lines, in order.
		/// </summary>
		static bool HasNextRecursionOccurance(List<StackLineInfo> working, CallStackInfo lines) {
			if (lines.Count == 0 || working.Count == 0)
				return false;

			for (int i = 0; i < lines.Count; i++) {
				if (i >= working.Count)
					return false;
				if (!working[i].Equals(lines[i]))
					return false;
			}

			return true;
		}
	}

	public class StackLineGroup {
		/// <summary>
		/// Wraps a single line as a group that occurs once.
		/// </summary>
		public StackLineGroup(StackLineInfo stackTraceLine, int lineIndex) {
			StackLines = new CallStackInfo(new[] { stackTraceLine });
			RepeatCount = 1;
			StartLineIndex = lineIndex;
		}
		public StackLineGroup(CallStackInfo callStack, int repeatCount, int startLineIndex) {
			StackLines = callStack;
			RepeatCount = repeatCount;
			StartLineIndex = startLineIndex;
		}

		public CallStackInfo StackLines { get; private set; }
		public int RepeatCount { get; private set; }
		public int StartLineIndex { get; private set; }
	}
}
