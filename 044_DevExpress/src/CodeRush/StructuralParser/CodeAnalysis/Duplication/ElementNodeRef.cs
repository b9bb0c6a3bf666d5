/*
 * Identifies a node by its block index and child index. Its text form serves as a lookup key:
 * BlockIndex 3 and ChildIndex 7 give "[3:7]".
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class ElementNodeRef {
        public int BlockIndex;
        public int ChildIndex;

        public override string ToString() {
            return "[" + BlockIndex + ":" + ChildIndex + "]";
        }

        /// <summary>
        /// Hashes the text form. Equals is not overridden, so lookups by value go through the
        /// string, as ElementNodeRefCache does.
        /// </summary>
        public override int GetHashCode() {
            string s = this.ToString();
            return s.GetHashCode();
        }
    }
}
