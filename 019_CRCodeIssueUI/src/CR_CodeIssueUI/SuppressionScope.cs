/*
 * Wraps a ScopeLocation as a suppression scope and decides which scopes overlap. Two scopes are
 * related when their location strings are equal or when either one lists the other among its
 * parent scopes; GetAffectedFiles applies this test to a scope built for each file in a solution.
 * Create(IElement) resolves the location through Context when one is set, since
 * SynchronizationContext.Send runs the lookup synchronously there, and directly otherwise. A
 * logged exception leaves the location null, so Create then returns null. Parent scopes are built
 * on first request and reused afterwards.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class SuppressionScope : ISuppressionScope
    {
        private ScopeLocation _ScopeLocation;
        /// <summary>
        /// Null until the first GetParentScopes call, which fills it once.
        /// </summary>
        private List<ISuppressionScope> _ParentScopes;

        private SuppressionScope(ScopeLocation location)
        {
            _ScopeLocation = location;
        }

        private List<ISuppressionScope> CreateParentScopes()
        {
            List<ISuppressionScope> result = new List<ISuppressionScope>();
            IEnumerable<ScopeLocation> parentScopes = _ScopeLocation.GetParentScopes();
            if (parentScopes == null) return result;

            foreach (ScopeLocation parentLocation in parentScopes)
            {
                SuppressionScope parentScope = SuppressionScope.Create(parentLocation);
                // Create(ScopeLocation) returns null only for a null location, so null entries in
                // the parent list are dropped.
                if (parentScope != null)
                {
                    result.Add(parentScope);
                }
            }

            return result;
        }

        #region ISuppressionScope Members

        public IEnumerable<ISuppressionScope> GetParentScopes()
        {
            if (_ScopeLocation == null) return null;
            if (_ParentScopes == null)
            {
                _ParentScopes = CreateParentScopes();
            }
            return _ParentScopes;
        }

        /// <summary>
        /// Matches by scope string rather than by reference, so two instances built for the same
        /// location count as the same parent.
        /// </summary>
        public bool IsParentedBy(SuppressionScope testScope)
        {
            foreach (ISuppressionScope scope in this.GetParentScopes())
            {
                if (scope.GetScopeString() == testScope.GetScopeString())
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsAffectedBy(SuppressionScope testScope)
        {
            if (testScope == null) return false;

            // For a non-null argument the test is symmetric: a.IsAffectedBy(b) and
            // b.IsAffectedBy(a) check the same three conditions.
            return ((this.GetScopeString() == testScope.GetScopeString()) ||
                    this.IsParentedBy(testScope) ||
                    testScope.IsParentedBy(this));
        }

        public IEnumerable<SourceFile> GetAffectedFiles(SolutionElement solution)
        {
            List<DevExpress.CodeRush.StructuralParser.SourceFile> result = new List<DevExpress.CodeRush.StructuralParser.SourceFile>();

            foreach (DevExpress.CodeRush.StructuralParser.SourceFile file in solution.AllFiles)
            {
                // Create returns null when a file has no location; such files are skipped.
                SuppressionScope fileScope = SuppressionScope.Create((IElement)file);
                // Each file in the solution is tested against this scope.
                if (fileScope != null && fileScope.IsAffectedBy(this))
                {
                    result.Add(file);
                }
            }

            return result;
        }

        public string GetScopeString()
        {
            if (_ScopeLocation == null) return null;
            return _ScopeLocation.GetLocationString();
        }

        #endregion

        public static SuppressionScope Create(IElement element)
        {
            ScopeLocation location = null;
            if (Context != null)
            {
                // The inner catch logs failures of the lookup on the context's thread; the outer
                // catch logs failures raised by Send itself.
                try
                {
                    Context.Send(
                    delegate(object obj)
                    {
                        try
                        {
                            location = CR_CodeIssueUI.ScopeLocation.GetElementLocation(element);
                        }
                        catch (Exception ex)
                        {
                            Log.SendException(ex);
                        }
                    }, null);
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
            }
            else
            {
                location = CR_CodeIssueUI.ScopeLocation.GetElementLocation(element);
            }

            return Create(location);
        }

        public static SuppressionScope Create(ScopeLocation location)
        {
            if (location == null) return null;
            return new SuppressionScope(location);
        }

        /// <summary>
        /// Static, so a single context set internally applies to every Create call in the process.
        /// </summary>
        private static System.Threading.SynchronizationContext _Context;
        internal static System.Threading.SynchronizationContext Context
        {
            get { return _Context; }
            set { _Context = value; }
        }

        public ScopeLocation ScopeLocation
        {
            get { return _ScopeLocation; }
        }
    }
}
