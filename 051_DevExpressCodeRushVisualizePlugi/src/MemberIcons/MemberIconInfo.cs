/*
 * Immutable record of where one member icon goes: its kind, the position for the icon and the
 * member's own location.
 */
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons
{
	sealed class MemberIconInfo
	{
		public MemberIconInfo(IconKind iconKind, int position, int memberLocation)
		{
			this.IconKind = iconKind;
			this.IconPosition = position;
			this.MemberLocation = memberLocation;
		}

		public IconKind IconKind { get; }
		public int IconPosition { get; }
		public int MemberLocation { get; }
	}
}
