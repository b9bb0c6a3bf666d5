/*
 * A node of a call tree keyed by function ID. Enter returns the child for an ID, creating it or
 * bumping its count, and Leave returns the parent. A caller keeps a current node and moves it down
 * and up as enter and leave events arrive. Each node also counts the points visited directly
 * inside it. IsPointVisited searches the whole subtree depth-first. Throw and Catch set their flag
 * only when the ID matches the node's own.
 */
using System.Collections.Generic;

namespace CR_ContinuousTesting.Profiling.Procession {
    public class Call {
        private int id;
        private int count;

        private bool wasThrown;
        private bool wasCaught;

        private Call parent;
        private Dictionary<int, Call> calls;
        private Dictionary<int, Point> points;

        public int ID {
            get { return id; }
        }
        public int Count {
            get { return count; }
            set { count = value; }
        }
        public Call Parent {
            get { return parent; }
        }
        public bool WasThrown {
            get { return wasThrown; }
        }
        public bool WasCaught {
            get { return wasCaught; }
        }

        public Dictionary<int, Call> Calls {
            get { return calls; }
        }
        public Dictionary<int, Point> Points {
            get { return points; }
        }

        public Call(int id) {
            this.id = id;
            // Starts at 1 because creating the node represents its first entry; repeated entries
            // from the same parent increment it.
            this.count = 1;
            this.wasThrown = false;
            this.wasCaught = false;

            this.calls = new Dictionary<int, Call>();
            this.points = new Dictionary<int, Point>();
        }

        public virtual Call Enter(int id) {
            Call result;
            if(calls.TryGetValue(id, out result) && result != null) {
                result.count++;
                return result;
            }
            result = new Call(id);
            calls.Add(id, result);
            // Parent is set only on creation, so the root's parent stays null and Leave on the
            // root returns null.
            result.parent = this;
            return result;
        }
        /// <summary>
        /// The id argument is not checked; this always steps up exactly one level.
        /// </summary>
        public virtual Call Leave(int id) {
            return parent;
        }
        public virtual void VisitPoint(int id) {
            Point point;
            if(points.TryGetValue(id, out point) && point != null) {
                point.Count++;
                return;
            }
            point = new Point(id);
            points.Add(id, point);
        }
        /// <summary>
        /// Checks this node's own points first, then recurses into each child, returning at the
        /// first hit.
        /// </summary>
        public virtual bool IsPointVisited(int id) {
            Point point;
            if(points.TryGetValue(id, out point) && point != null)
                return true;
            foreach(Call call in calls.Values)
                if(call.IsPointVisited(id))
                    return true;
            return false;
        }
        public virtual void Throw(int id) {
            if(ID == id)
                wasThrown = true;
        }
        public virtual void Catch(int id) {
            if(ID == id)
                wasCaught = true;
        }
    }
}
