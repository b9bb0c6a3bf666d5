/*
 * Represents a code issue of kind CodeSmell that carries an extra numeric score alongside the
 * message and data kept by CodeIssue. Every full constructor funnels into one that passes
 * CodeIssueType.CodeSmell to the base, with the score defaulting to 0.0. The score is saved and
 * restored under the key "_Score" on top of the base serialization.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DevExpress.CodeRush.Core {
  [
  Serializable()]
  public class CodeSmell : CodeIssue {
    double _Score;
    #region Constructors + Finalizer

    // Don't remove this constructor. Otherwise, issue hides serialization information and break serialization cloning.
    protected CodeSmell(SerializationInfo info, StreamingContext context) : base(info, context) {
      // The key must match the one written in GetObjectData, or restoring a cloned or serialized
      // smell fails.
      _Score = info.GetDouble("_Score");
    }

    public CodeSmell() { }
    /// <summary>
    /// There is no provider here, so the inherited Type and MetricType report None.
    /// </summary>
    public CodeSmell(double score) : this(null, SourceRange.Empty, string.Empty, score) { }
    /// <summary>
    /// The null argument cannot become a double, so it binds to the object-data overload, which
    /// sets data to null and score to 0.0.
    /// </summary>
    public CodeSmell(CodeIssueProvider provider, SourceRange range) : this(provider, range, string.Empty, null) { }
    public CodeSmell(CodeIssueProvider provider, SourceRange range, string message) : this(provider, range, message, null, 0.0) { }
    public CodeSmell(CodeIssueProvider provider, SourceRange range, string message, double score) : this(provider, range, message, null, score) { }
    public CodeSmell(CodeIssueProvider provider, SourceRange range, string message, object data) : this(provider, range, message, data, 0.0) { }
    public CodeSmell(CodeIssueProvider provider, SourceRange range, string message, object data, double score) : base(provider, range, CodeIssueType.CodeSmell, message, data) {
      _Score = score;
    }
    #endregion

    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      // Base data is written first so all inherited fields travel with the score.
      base.GetObjectData(info, context);
      info.AddValue("_Score", _Score);
    }
    public double Score {
      get { return _Score; }
      set { _Score = value; }
    }
  }
}
