/*
 * Pairs a command group GUID with a numeric bar id; ToString gives the GUID in braces, a colon,
 * then the id.
 */
using System;
namespace DevExpress.CodeRush.Menus
{
	public struct CommandBarId
	{
		public readonly Guid CommandGroup;
		public readonly int BarId;

		public CommandBarId(Guid commandGroup, int barId)
		{
			CommandGroup = commandGroup;
			BarId = barId;
		}
		public override string ToString()
		{
			return string.Format("{0:b}:{1}", CommandGroup, BarId);
		}
	}
}
