/*
 * Counts how often each identifier is used for Visual Basic local variables and parameters,
 * grouped by declared type name. Collect runs a fresh syntax walker over the given node and
 * returns the NamingSuggestionsStats it filled. Only a fixed list of built-in type names is
 * tracked, and locals without an As clause are recorded under var. Every tracked local name is
 * also counted in the var repository, so that repository gathers local names across all tracked
 * types.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeAnalysis.VisualBasic;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Statistics;
using DevExpress.CodeRush.Platform.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.VisualBasic
{
    public class VBNamingSuggestionsStatsCollector : INamingSuggestionsStatsCollector
    {
        class VBNamingSuggestionsSyntaxWalker : VisualBasicSyntaxWalker
        {
            NamingSuggestionsStats stats;
            /// <summary>
            /// Repository for var, fetched once so that every local can also be counted there.
            /// </summary>
            Dictionary<string, int> varStats;

            internal VBNamingSuggestionsSyntaxWalker(NamingSuggestionsStats stats)
            {
                this.stats = stats;
                this.varStats = stats.GetOrAddTypeRepository(DeclarationType.Local, "var");
            }

            /// <summary>
            /// Compares the exact text of the type syntax, so a qualified spelling such as
            /// System.Int32 or a nullable form such as Integer? is not tracked.
            /// </summary>
            bool NeedUseStatsSuggestions(string typeName)
            {
                if (string.IsNullOrEmpty(typeName))
                    return false;
                switch (typeName)
                {
                    case "var":
                    case "Boolean":
                    case "Char":
                    case "SByte":
                    case "Byte":
                    case "Short":
                    case "Int16":
                    case "Integer":
                    case "Int32":
                    case "Long":
                    case "Int64":
                    case "UShort":
                    case "UInt16":
                    case "UInteger":
                    case "UInt32":
                    case "ULong":
                    case "UInt64":
                    case "Single":
                    case "Double":
                    case "Decimal":
                    case "Object":
                    case "String":
                        return true;
                }
                return false;
            }

            /// <summary>
            /// A null or missing type is recorded as var, and an untracked type returns null so
            /// that callers skip it.
            /// </summary>
            string GetTypeName(TypeSyntax type)
            {
                if (type == null || type.IsMissing)
                    return "var";
                string result = StringStorage.Intern(type.ToString());
                return NeedUseStatsSuggestions(result) ? result : null;
            }

            public override void VisitLocalDeclarationStatement(LocalDeclarationStatementSyntax node)
            {
                if (node.Declarators.Count == 0)
                    return;
                // Each declarator is handled on its own, so in Dim a, b As Integer, c As String
                // the names a and b count under Integer and c under String.
                foreach (var declarator in node.Declarators)
                {
                    TypeSyntax type = declarator.AsClause?.Type();
                    string typeName = GetTypeName(type);
                    if (string.IsNullOrEmpty(typeName))
                        continue;
                    Dictionary<string, int> localDeclarationStats = stats.GetOrAddTypeRepository(DeclarationType.Local, typeName);
                    if (localDeclarationStats == null)
                        continue;
                    SeparatedSyntaxList<ModifiedIdentifierSyntax> names = declarator.Names;
                    if (!names.Any())
                        continue;
                    foreach (ModifiedIdentifierSyntax name in names)
                    {
                        if (name.IsMissing)
                            continue;
                        string key = StringStorage.Intern(name.Identifier.Text);
                        if (string.IsNullOrEmpty(key))
                            continue;
                        stats.AddOrIncrementValue(localDeclarationStats, key, 1);
                        // Untyped locals were already counted in varStats, so the second increment
                        // is skipped for them to avoid counting them twice.
                        if (localDeclarationStats != varStats)
                            stats.AddOrIncrementValue(varStats, key, 1);
                    }
                }
                // Calling the base walks on into the statement's children, so declarations nested
                // there, such as inside lambda bodies in initializers, are counted too.
                base.VisitLocalDeclarationStatement(node);
            }

            /// <summary>
            /// Unlike locals, parameters without an As clause are not counted, and the walker does
            /// not descend into the parameter's children.
            /// </summary>
            public override void VisitParameter(ParameterSyntax node)
            {
                if (node == null)
                    return;
                TypeSyntax type = node.AsClause?.Type;
                if (type == null)
                    return;
                string typeName = GetTypeName(type);
                if (string.IsNullOrEmpty(typeName))
                    return;
                Dictionary<string, int> parameterStats = stats.GetOrAddTypeRepository(DeclarationType.Parameter, typeName);
                if (parameterStats == null)
                    return;
                string name = StringStorage.Intern(node.Identifier?.Identifier.Text);
                if (string.IsNullOrEmpty(name))
                    return;
                stats.AddOrIncrementValue(parameterStats, name, 1);
            }
        }

        /// <summary>
        /// Each call builds new stats, so results from separate nodes are not merged here.
        /// </summary>
        public NamingSuggestionsStats Collect(SyntaxNode node)
        {
            NamingSuggestionsStats stats = new NamingSuggestionsStats();
            VBNamingSuggestionsSyntaxWalker stuffSearcher = new VBNamingSuggestionsSyntaxWalker(stats);
            stuffSearcher.Visit(node);
            return stats;
        }
    }
}
