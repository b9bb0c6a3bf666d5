/*
 * Keeps one block highlight per integer index for multi-selection. Add draws a filled, outlined
 * range with line selection bars in the given view and color, then stores it under the index.
 * Remove disposes that adornment and drops the entry, and does nothing for unknown indexes.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.CodeRush.Core.MultiSelect;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.PlugInCore.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.PlugInCore.ScriptApi;

using AdornmentsNamespace = DevExpress.CodeRush.PlugInCore.Adornments;



namespace CR_MultiSelect {
   class SelectionHighlighter : ISelectionHighlighter {
                                                                                                
      public SelectionHighlighter() {                                                           
         _Highlighters = new Dictionary<int, BlockHighlighter>();
      }

      public void Remove(int index) {

         if (_Highlighters == null)
            return;

         if (!_Highlighters.ContainsKey(index))
            return;

         BlockHighlighter blockHighlighter = _Highlighters[index];

         // A null entry stays in the dictionary.
         if (blockHighlighter == null)
            return;

         blockHighlighter.DisposeSelectionAdornment(); 
         _Highlighters.Remove(index); 
      }   

      public void Add (TextView textView, SourceRange highlightRange, Color highlightColor, int index) {

         BlockHighlighter blockHighlighter = new BlockHighlighter();

         blockHighlighter.DrawSelectionBars = true;
         blockHighlighter.FillRange = true;
         blockHighlighter.OutlineRange = true;
         blockHighlighter.SelectionBarStyle = SelectionBarStyle.Line; 

         blockHighlighter.Select (textView, highlightRange, highlightColor, 0.1, 0.3);
         // The range is already drawn by this point. Dictionary.Add throws if the index is
         // present, so an index must be removed before it is reused.
         _Highlighters.Add(index, blockHighlighter); 
      }

      Dictionary<int, BlockHighlighter> _Highlighters;                                          //BlockHighlighter
   }
}
