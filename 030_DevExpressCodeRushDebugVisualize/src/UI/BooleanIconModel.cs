/*
 * Describes an editor adornment that places a fixed 16-by-16 icon for a boolean value at the end
 * of a text line. The constructor sets the value and the position, and every other property
 * returns a constant that sets the layout, the layer and how collisions are handled.
 * CreateVisualElement builds a BooleanIcon whose data context is this model, so the icon can bind
 * to Condition.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.DebugVisualizer.Core;

namespace DevExpress.CodeRush.DebugVisualizer.UI{
    internal class BooleanIconModel : ITextRelativeAdornmentModel{
        public BooleanIconModel(bool condition, int line, int character){
            Condition = condition;
            Line = line;
            StartCharacter = character;
        }

        public string Feature{
            get{
                return "Debug Visualizer";
            }
        }

        public bool Condition { get; }

        public TextLineGeometryKind Geometry{
            get{
                return TextLineGeometryKind.LineEnd;
            }
        }

        public HorizontalAlignment HorizontalAlignment{
            get{
                return HorizontalAlignment.Left;
            }
        }

        public VerticalAlignment VerticalAlignment{
            get{
                return VerticalAlignment.Center;
            }
        }

        public string Layer{
            get{
                return "DV - Editor Values";
            }
        }

        public int Line { get; }

        public int StartCharacter { get; }

        /// <summary>
        /// This returns StartCharacter, so the adornment covers no characters and is anchored at a
        /// single position.
        /// </summary>
        public int EndCharacter{
            get{
                return StartCharacter;
            }
        }

        /// <summary>
        /// Each instance gets its own copy of this three-name array when it is created.
        /// </summary>
        public IEnumerable<string> CollidingItems { get; } = new [] {"EditorText", "ReserveSpaceAdornment", "PerformanceTip"};

        public ResolveCollisionStrategy Strategy{
            get{
                return ResolveCollisionStrategy.Color;
            }
        }

        public Direction LocationMove{
            get{
                return Direction.Right;
            }
        }

        /// <summary>
        /// The wpfView argument is ignored, so the height does not depend on the view.
        /// </summary>
        public double CalculateHeight(ITextView wpfView){
            return 16;
        }

        public double CalculateWidth(ITextView wpfView){
            return 16;
        }

        public FrameworkElement CreateVisualElement(ITextView wpfView, TextViewAdornment viewAdornment){
            // Setting DataContext to this lets bindings inside BooleanIcon read Condition and the
            // other properties of this model.
            return new BooleanIcon{DataContext = this};
        }
    }
}
