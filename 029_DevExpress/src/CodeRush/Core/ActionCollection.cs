/*
 * Holds Action objects in a non-generic list and publishes them as the service named "Actions",
 * with lookup by name, sorting by name and bulk registration of every action with the command
 * system. When the service is finalized, every contained action is disposed.
 */
using System.Collections;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
    public class ActionCollection : CollectionBase, IComparer, IService
    {
        void IService.InitializeService(InitializeCause cause)
        {
        }

        void IService.FinalizeService(FinalizeCause cause)
        {
            // Each action is disposed, but the list itself is not cleared, so the disposed actions
            // stay in the collection.
            foreach (Action action in this)
                action.Dispose();
        }

        void IService.LoaderEngineRegistered()
        {
        }

        string IService.Name
        {
            get { return "Actions"; }
        }
        public void Add(Action aAction)
        {
            this.List.Add(aAction);
        }

        public void Remove(Action aAction)
        {
            this.List.Remove(aAction);
        }

        /// <summary>
        /// This is a linear, case-sensitive scan. With duplicate names, the first match in list
        /// order wins, and null is returned when no action matches.
        /// </summary>
        public Action Get(string actionName)
        {
            foreach (Action action in this)
            {
                if (action.ActionName == actionName)
                    return action;
            }
            return null;
        }

        public void RegisterAll()
        {
            foreach (Action action in this)
                CodeRush.Command.Register(action);
        }

        /// <summary>
        /// The list is sorted in place with this class's own Compare, so the actions end up ordered
        /// by ActionName.
        /// </summary>
        public void Sort()
        {
            this.InnerList.Sort(this);
        }

        public Action[] ToArray()
        {
            return (Action[])InnerList.ToArray(typeof(Action));
        }

        public Action this[int index] 
        {
            get {return (Action)InnerList[index]; }
        }
        public Action this[string actionName]
        {
            get { return Get(actionName); }
        }

        /// <summary>
        /// Both arguments are cast to Action, so a non-Action element throws. string.Compare is
        /// culture-sensitive and places a null name before any non-null one.
        /// </summary>
        public int Compare(object x, object y)
        {
            Action _X = (Action)x;
            Action _Y = (Action)y;
            return string.Compare(_X.ActionName, _Y.ActionName);
        }
    }
}
