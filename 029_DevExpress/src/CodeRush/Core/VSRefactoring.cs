/*
 * Wraps Visual Studio's built-in refactoring commands as features: each subclass supplies a name
 * and a command ID, and the abstract base runs or probes the command identified by the shared Guid
 * plus that ID. ExecuteCore routes execution through CodeRush.Command.Execute, while IsAvailable
 * asks the DTE command table. The Rename and Promote Local Variable subclasses replace that
 * availability check.
 */
namespace DevExpress.CodeRush.Core {
    using System.ComponentModel;
    using EnvDTE;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class VSRefactoring : DevExpress.CodeRush.Core.Content.VSFeature {
        /// <summary>
        /// Shared command-group identifier; every subclass pairs it with its own CommandID, and
        /// CommandGUID parses it into a new System.Guid on each access.
        /// </summary>
        public const string Guid = "{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}";
        public abstract string Name { get; }
        public abstract int CommandID { get; }
        protected VSRefactoring() { }
        /// <summary>
        /// Returns whatever Command.Execute reports for this Guid and command ID pair.
        /// </summary>
        public override bool ExecuteCore() {
            return CodeRush.Command.Execute(CommandGUID, CommandID);
        }
        public override bool IsAvailable() {
            // Commands.Item finds the command by group Guid and numeric ID, and its IsAvailable
            // result is passed straight through.
            Command Command = ((_DTE)CodeRush.ApplicationObject).Commands.Item(Guid, CommandID);
            return Command.IsAvailable;
        }
        public static System.Guid CommandGUID { get { return new System.Guid(Guid); } }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class VSRefactorRename : VSRefactoring {
        const string STR_Name = "Refactor.Rename";

        /// <summary>
        /// Skips the DTE lookup and asks VsRenameCommand instead; the command ID also comes from
        /// VsRenameCommand on every CommandID read rather than from a constant.
        /// </summary>
        public override bool IsAvailable() {
            return VsRenameCommand.IsAvailable;
        }

        public override string Name { get { return STR_Name; } }
        public override int CommandID { get { return VsRenameCommand.GetCommandID(); } }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class VSRefactorExtractMethod : VSRefactoring {
        const string STR_Name = "Refactor.ExtractMethod";
        /// <summary>
        /// The fixed ID is public so it can be used without an instance; each sibling class below
        /// follows the same pattern with its own value.
        /// </summary>
        public const int CmdID = 1551;

        public override string Name { get { return STR_Name; } }
        public override int CommandID { get { return CmdID; } }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class VSRefactorEncapsulateField : VSRefactoring {
        const string STR_Name = "Refactor.EncapsulateField";
        public const int CmdID = 1552;

        public override string Name { get { return STR_Name; } }
        public override int CommandID { get { return CmdID; } }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class VSRefactorExtractInterface : VSRefactoring {
        const string STR_Name = "Refactor.ExtractInterface";
        public const int CmdID = 1553;

        public override string Name { get { return STR_Name; } }
        public override int CommandID { get { return CmdID; } }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class VSRefactorPromoteLocalVariable : VSRefactoring {
        const string STR_Name = "Refactor.PromoteLocalVariable";
        public const int CmdID = 1554;

        public override string Name { get { return STR_Name; } }
        public override int CommandID { get { return CmdID; } }

        public override bool IsAvailable() {
            // When VSSettings reports at least VS2010, the command is reported unavailable without
            // asking Visual Studio; otherwise the base DTE check decides.
            if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
                return false;
            return base.IsAvailable();
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class VSRefactorRemoveParameters : VSRefactoring {
        const string STR_Name = "Refactor.RemoveParameters";
        public const int CmdID = 1555;

        public override string Name { get { return STR_Name; } }
        public override int CommandID { get { return CmdID; } }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class VSRefactorReorderParameters : VSRefactoring {
        const string STR_Name = "Refactor.ReorderParameters";
        public const int CmdID = 1556;

        public override string Name { get { return STR_Name; } }
        public override int CommandID { get { return CmdID; } }
    }
}
