/*
 * Provides three non-generic IComparer orderings for CommandKeyBinding objects, suited to
 * ArrayList.Sort and similar APIs. They sort by display shortcut, display command or readable
 * context, each through that property's own CompareTo.
 */
using System;
using System.Collections;

namespace ZenvoFen
	{
		public class ShortcutNameComparer : IComparer
		{

			public int Compare(object a, object b)
			{
				// An argument that is not a CommandKeyBinding makes the cast throw
				// InvalidCastException, and a null first argument throws on the property access.
				CommandKeyBinding keywordA = (CommandKeyBinding)a;
				CommandKeyBinding keywordB = (CommandKeyBinding)b;
				
				return keywordA.DisplayShortcut.CompareTo(keywordB.DisplayShortcut);
			}
		}
		public class ShortcutCommandComparer : IComparer
		{

			public int Compare(object a, object b)
			{
				CommandKeyBinding keywordA = (CommandKeyBinding)a;
				CommandKeyBinding keywordB = (CommandKeyBinding)b;
				
				return keywordA.DisplayCommand.CompareTo(keywordB.DisplayCommand);
			}
		}
		public class ShortcutReadableContextComparer : IComparer
		{

			public int Compare(object a, object b)
			{
				CommandKeyBinding keywordA = (CommandKeyBinding)a;
				CommandKeyBinding keywordB = (CommandKeyBinding)b;
				
				return keywordA.ReadableContext.CompareTo(keywordB.ReadableContext);
			}
		}
	}
