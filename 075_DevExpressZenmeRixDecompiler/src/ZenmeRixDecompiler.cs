using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using BindingFlags = System.Reflection.BindingFlags;
using AssemblyName = System.Reflection.AssemblyName;
using Variable = DevExpress.CodeRush.StructuralParser.Variable;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;
using Array = System.Array;
using Label = DevExpress.CodeRush.StructuralParser.Label;
using DevExpress.ZenmeRix.Decompiler.Pdb;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.ZenmeRix.Decompiler {
  public delegate void BeforeLoadingScopeEventHandler(LoadingResolvedScopeEventArgs ea);
  public delegate void AfterLoadingScopeEventHandler(LoadingResolvedScopeEventArgs ea);
  public delegate void AssemblyResolvedEventHandler(AssemblyResolvedEventArgs ea);

  public interface IAssemblyFileSelector {
    string SelectAssembly(string fullName, string folder);
  }

  /// <summary>
  /// Kinds of exception-handling boundaries met while rebuilding try/catch/finally structure.
  /// </summary>
  enum ExceptionBlockType {
    Try,
    Finally,
    Catch,
    EndBlock,
    EndTry,
  }

  /// <summary>
  /// A single simplification rule; Apply reports whether the rule matched the expression.
  /// </summary>
  interface ISimplifyExpressionRule {
    bool Enabled { get; }
    LogicalExpressionSimplifier Simplifier { get; }
    bool Apply(Expression expression);
  }
  /// <summary>
  /// Implemented by flow-breaking nodes that carry a label name which can be read and reassigned.
  /// </summary>
  interface ILeaveFlowBreak {
    string Label { get; set; }
  }
}
