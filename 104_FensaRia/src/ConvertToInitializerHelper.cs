using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Parser;
using DevExpress.ZenmeRix.Parser.Elements;
using DevExpress.ZenmeRix.Parser.Elements.Statements;
using DevExpress.CodeRush.StructuralParser.ZenmeRix;
