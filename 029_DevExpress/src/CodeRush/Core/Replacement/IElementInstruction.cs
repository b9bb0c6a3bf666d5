/*
 * Switches shared by element instructions: process references and process interface qualifiers.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement {
  public interface IElementInstruction {
    bool ProcessReferences { get; set; }
    bool ProcessInterfaceQualifiers { get; set; }
  }
}
