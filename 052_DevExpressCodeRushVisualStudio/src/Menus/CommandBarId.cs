/*
 * Identifies a command bar by pairing a command-group Guid with a numeric bar id; ToString renders
 * them as the braced Guid, a colon and the id.
 */
using System;

namespace DevExpress.CodeRush.VisualStudio.Menus {
    public struct CommandBarId {
        public readonly Guid CommandGroup;
        public readonly int BarId;
        public CommandBarId(Guid commandGroup, int barId) {
            CommandGroup = commandGroup;
            BarId = barId;
        }
        public override string ToString() {
            return String.Format("{0:b}:{1}", CommandGroup, BarId);
        }
    }
}
