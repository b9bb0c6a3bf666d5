/*
 * Declares the shared contracts of the duplicate code UI: a hint container exposing a settable
 * TextView, a window that reports visibility, closes and loads or saves DuplicateCodeOptions, a
 * program that compares two files when available, a parameterless callback delegate, and enums for
 * type kinds and tree-list image indices. Implementers supply all behavior.
 */
using D = DevExpress.CodeRush.Core;
using P = DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode;
using EnvDTE;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using System.Drawing.Design;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using System.Windows.Forms;
using CR_DuplicateCodeUI.Consolidation;

namespace CR_DuplicateCodeUI
{
    public interface ITextViewHintContainer : IEditorHintContainer
    {
        TextView HintView
        {
            get;
            set;
        }
    }

    public interface IDuplicateCodeOwnerWindow
    {
        bool IsVisible { get;}
        DuplicateCodeOptions LoadOptions();
        void SaveOptions(DuplicateCodeOptions options);
        void Close();
    }

    public enum TypeInfo
    {
        Classes,
        Structs,
        Modules,
        Mixed
    };

    public interface IComparerProgram
    {
        void Run(string firstFile, string secondFile);
        bool IsAvailable { get;}
    }

    public delegate void SimpleActionDelegate();

    public enum TreeListImageIndex
    {
        /// <summary>
        /// File and Project share 0xC1, so converting that number back yields one name for both,
        /// and a switch cannot list them as separate cases.
        /// </summary>
        File = 0xC1,
        DuplicateCodeCluster = 0x19B,
        Project = 0xC1,
        CSharpProject = 54,
        VisualBasicProject = 55,
        CSharpFile = 0x117,
        VisualBasicFile = 280
    };

}
