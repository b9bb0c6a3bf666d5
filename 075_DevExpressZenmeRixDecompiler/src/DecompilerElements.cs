using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Decompiler {
  /// <summary>
  /// A break that the decompiler made from a goto to the label after a loop or switch; Label
  /// keeps that label's name.
  /// </summary>
  public class AdvancedBreak : Break {
    public AdvancedBreak(string label) {
      Label = label;
    }
    public string Label { get; set; }
  }
  /// <summary>
  /// A continue made from a goto to the start of a loop; Label keeps that label's name.
  /// </summary>
  public class AdvancedContinue : Continue {
    public AdvancedContinue(string label) {
      Label = label;
    }
    public string Label { get; set; }
  }
  /// <summary>A continue made from a leave instruction out of a protected block.</summary>
  public class LeaveContinue : AdvancedContinue, ILeaveFlowBreak {
    public LeaveContinue(string label) : base(label) {
    }
  }
  /// <summary>A return made from a goto to the method's final return; Label is that goto's label.</summary>
  public class AdvancedReturn : Return {
    public AdvancedReturn(string label) {
      Label = label;
    }
    public string Label { get; set; }
  }
  /// <summary>A goto that no loop, switch or if could take in: it stays a goto in the result.</summary>
  public class CorrectGoto : Goto {
  }
  /// <summary>The target of a goto that stays in the result.</summary>
  public class CorrectLabel : Label {
  }
  /// <summary>A goto made from a leave instruction, which leaves a protected block.</summary>
  public class LeaveGoto : Goto, ILeaveFlowBreak {
  }
  /// <summary>Marks where a try, catch or finally block starts or ends in the instruction flow.</summary>
  public class ExceptionBlockLabel : Label {
    internal ExceptionBlockInfo ExceptionBlockInfo { get; set; }
  }
  /// <summary>The label of a case of an IL switch; IsDefault for the default target.</summary>
  public class SwitchBlockLabel : Label {
    public bool IsDefault { get; set; }
  }
  /// <summary>
  /// A switch rebuilt from a chain of ifs or an IL switch: it keeps the labels of its case
  /// blocks and the goto that left it.
  /// </summary>
  public class AdvancedSwitch : Switch {
    readonly List<Label> _SwitchBlockLabels = new List<Label>();
    public Goto BreakGoto { get; set; }
    public List<Label> SwitchBlockLabels { get { return _SwitchBlockLabels; } }
    /// <summary>Finds the case block label of that name.</summary>
    public bool IsSwitchBlockLabel(string name, out Label label) {
      label = _SwitchBlockLabels.Find(delegate(Label l) { return l != null && l.Name == name; });
      return label != null;
    }
  }
  /// <summary>A while loop rebuilt from a backward goto; LoopStart is the label it replaced.</summary>
  public class AdvancedWhile : While {
    public Label LoopStart { get; set; }
  }
  /// <summary>A do loop rebuilt from a backward conditional jump; LoopStart is the label it replaced.</summary>
  public class AdvancedDo : Do {
    public AdvancedDo(Expression condition) : base(condition) {
    }
    public Label LoopStart { get; set; }
  }
  /// <summary>A local that is assigned a value that is not read again (a value left on the stack).</summary>
  public class InitializedUnusedVariable : InitializedVariable {
    public InitializedUnusedVariable(string name) : base(name) {
    }
  }
  /// <summary>A pinned local (fixed statement).</summary>
  public class PinnedVariable : Variable {
    public PinnedVariable(string type, string name) : base(type, name) {
    }
  }
  /// <summary>A protected block, handler or their end, by the IL offsets of its range.</summary>
  internal class ExceptionBlockInfo {
    public ExceptionBlockInfo(ExceptionBlockType type) {
      Type = type;
      LocalVariableIndex = -1;
    }
    public ExceptionBlockType Type { get; private set; }
    public uint BlockStart { get; set; }
    public uint BlockLength { get; set; }
    public uint BlockEnd { get { return BlockStart + BlockLength; } }
    /// <summary>The local that receives the caught exception; negative for none.</summary>
    public int LocalVariableIndex { get; set; }
  }
  /// <summary>The references to a declaration, as the declaration cache lists them.</summary>
  public class ExpressionList : List<ReferenceExpressionBase> {
  }
  /// <summary>
  /// Maps the expressions the decompiler builds to what they stand for: the metadata of a
  /// member or type, or the local variable or parameter element.
  /// </summary>
  public class DeclarationCache {
    readonly Dictionary<LanguageElement, object> _Declarations = new Dictionary<LanguageElement, object>();

    public ICollection<LanguageElement> Keys { get { return _Declarations.Keys; } }
    public void Add(LanguageElement element, object declaration) {
      if(element != null)
        _Declarations[element] = declaration;
    }
    public object GetDeclaration(LanguageElement element) {
      object result;
      return element != null && _Declarations.TryGetValue(element, out result) ? result : null;
    }
    public bool ContainsKey(LanguageElement element) {
      return element != null && _Declarations.ContainsKey(element);
    }
    /// <summary>The references that stand for the declaration.</summary>
    public ExpressionList GetReferences(object declaration) {
      ExpressionList result = new ExpressionList();
      if(declaration == null)
        return result;
      foreach(KeyValuePair<LanguageElement, object> pair in _Declarations)
        if(pair.Value == declaration && pair.Key is ReferenceExpressionBase)
          result.Add((ReferenceExpressionBase)pair.Key);
      return result;
    }
    /// <summary>The expressions that stand for the same declaration as the reference.</summary>
    public ExpressionList GetAllReferences(Expression reference) {
      return GetReferences(GetDeclaration(reference));
    }
    /// <summary>
    /// Forgets an element; given a declaration (a variable), forgets every reference to it.
    /// </summary>
    public void Remove(LanguageElement elementOrDeclaration) {
      if(elementOrDeclaration == null)
        return;
      _Declarations.Remove(elementOrDeclaration);
      foreach(Expression reference in GetReferences(elementOrDeclaration))
        _Declarations.Remove(reference);
    }
    public void Clear() {
      _Declarations.Clear();
    }
  }
}
