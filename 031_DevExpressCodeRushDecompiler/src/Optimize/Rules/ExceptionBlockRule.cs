using System.Reflection.Metadata;

using Dex.Ext.Collections;

using DevExpress.CodeRush.Decompiler.Optimize.Instructions;
using DevExpress.CodeRush.Decompiler.Syntax;

namespace DevExpress.CodeRush.Decompiler.Optimize.Rules {
}
