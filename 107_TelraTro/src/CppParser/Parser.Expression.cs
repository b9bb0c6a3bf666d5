/*
 * Parses a chain of binary-operator expression levels by recursive descent: EqualityExpression
 * calls RelationalExpression, which calls ShiftExpression, then AdditiveExpression,
 * MultiplicativeExpression and PmExpression, which hands off to CastExpression. Each level except
 * PmExpression parses one operand from the next level down, then loops while the lookahead is one
 * of its operator kinds, consuming the operator, parsing another operand and folding both into a
 * new node, so a run like a op b op c builds ((a op b) op c). All levels read the shared lookahead
 * la and last consumed token tToken, and tag their nodes with a macro number captured on entry.
 */
using System;
using DevExpress.ZenmeRix.Parser;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppScanner;
using DevExpress.CodeRush.Common;

using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using TelraTro.CppParser;

using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;

using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Parser;
using DevExpress.CodeRush.StructuralParser;
using TelraTro;

using DevExpress.ZenmeRix.Parser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using System.Xml.XPath;
using DevExpress.CodeRush.PlugInCore;

using DevExpress.CodeRush.Core;
using TelraTro;
namespace TelraTro.CppParser {
    public partial class ParserCpp : CppParserBase {
        void EqualityExpression(out DevExpress.CodeRush.StructuralParser.Expression result) {
									result = null; DevExpress.CodeRush.StructuralParser.Expression e2; 
									 // The macro number is taken once on entry, before any token
									 // of this expression is consumed, and is applied to every
									 // node built at this level.
									 uint macroNumber = SetMacroNumber();
									DevExpress.CodeRush.StructuralParser.Token curToken = null;
								
            RelationalExpression(out result);
            while (la.Type == 43 || la.Type == 44) {
                // Both operator kinds are consumed the same way; which one was seen is carried
                // only by tToken, captured next.
                if (la.Type == 43) {
                    Get();
                } else {
                    Get();
                }
                // tToken must be read right after Get and before the right operand is parsed,
                // since that parse moves tToken onward.
                curToken = tToken; 
                RelationalExpression(out e2);
                // Equality operators are built through GetRelationalOperation, the same helper
                // RelationalExpression uses, while the shift, additive and multiplicative levels
                // use GetBinaryExpression.
                result = GetRelationalOperation(result, curToken, e2); 
									AddExpressionMacroName(result, macroNumber);
             
            }
            				// This runs also when no operator followed, so a lone operand passed
            				// up from RelationalExpression is tagged as well.
            				AddExpressionMacroName(result, macroNumber);
        }

        void RelationalExpression(out DevExpress.CodeRush.StructuralParser.Expression result) {
									result = null; DevExpress.CodeRush.StructuralParser.Expression e2; 
									 uint macroNumber = SetMacroNumber();
									DevExpress.CodeRush.StructuralParser.Token curToken = null;
								
            ShiftExpression(out result);
            // For these four operator kinds the token after the operator is peeked first; if it is
            // kind 7 or 10, or the parser is inside template arguments, the method returns with
            // the operator still unconsumed, leaving it for an enclosing rule.
            if (la.Type == 30 || la.Type == 29 || la.Type == 46 || la.Type == 45)
              {
              // ResetPeek is called so the peek starts afresh from the current lookahead.
              ResetPeek();
              DevExpress.CodeRush.StructuralParser.Token tok = Peek();
              if(tok.Type == 7 || tok.Type == 10 )
              	return;
              // Both early returns skip the final AddExpressionMacroName, so the left operand is
              // returned exactly as ShiftExpression built it.
              if(_InTemplateArguments)
              	return;
            }
            // The peek check above runs only before the first operator; later operators in this
            // loop are consumed without it.
            while (StartOf(42))
              {
              if (la.Type == 30) {
                  Get();
              } else if (la.Type == 29) {
                  Get();
              } else if (la.Type == 46) {
                  Get();
              } else {
                  Get();
              }
              curToken = tToken; 
              ShiftExpression(out e2);
              result = GetRelationalOperation(result, curToken, e2); 
									AddExpressionMacroName(result, macroNumber);
             
            }
            				AddExpressionMacroName(result, macroNumber);
        }

        void ShiftExpression(out DevExpress.CodeRush.StructuralParser.Expression result) {
									result = null; DevExpress.CodeRush.StructuralParser.Expression e2; 
									 uint macroNumber = SetMacroNumber();
									DevExpress.CodeRush.StructuralParser.Token curToken = null;
								
            AdditiveExpression(out result);
            while (la.Type == 39 || la.Type == 40) {
                if (la.Type == 39) {
                    Get();
                } else {
                    Get();
                }
                curToken = tToken; 
                AdditiveExpression(out e2);
                result = GetBinaryExpression(result, curToken, e2); 
									AddExpressionMacroName(result, macroNumber);
             
            }
            				AddExpressionMacroName(result, macroNumber);
        }

        void AdditiveExpression(out DevExpress.CodeRush.StructuralParser.Expression result) {
									result = null; DevExpress.CodeRush.StructuralParser.Expression e2; 
									 uint macroNumber = SetMacroNumber();
									DevExpress.CodeRush.StructuralParser.Token curToken = null;
								
            MultiplicativeExpression(out result);
            while (la.Type == 17 || la.Type == 18) {
                if (la.Type == 17) {
                    Get();
                } else {
                    Get();
                }
                curToken = tToken; 
                MultiplicativeExpression(out e2);
                result = GetBinaryExpression(result, curToken, e2); 
									AddExpressionMacroName(result, macroNumber);
             
            }
            				AddExpressionMacroName(result, macroNumber);
        }

        void MultiplicativeExpression(out DevExpress.CodeRush.StructuralParser.Expression result) {
									result = null; DevExpress.CodeRush.StructuralParser.Expression e2; 
									 uint macroNumber = SetMacroNumber();
									DevExpress.CodeRush.StructuralParser.Token curToken = null;
								
            PmExpression(out result);
            // Three operator kinds belong to this level, against two for the additive and shift
            // levels.
            while (la.Type == 19 || la.Type == 20 || la.Type == 21) {
                if (la.Type == 19) {
                    Get();
                } else if (la.Type == 20) {
                    Get();
                } else {
                    Get();
                }
                curToken = tToken; 
                PmExpression(out e2);
                result = GetBinaryExpression(result, curToken, e2); 
									AddExpressionMacroName(result, macroNumber);
             
            }
            				AddExpressionMacroName(result, macroNumber);
        }
        
        /// <summary>
        /// There is no operator loop at this level: it forwards to CastExpression and builds no
        /// node of its own.
        /// </summary>
        void PmExpression(out DevExpress.CodeRush.StructuralParser.Expression result) {
        	CastExpression(out result);
        }
    }
}
