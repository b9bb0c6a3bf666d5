/*
 * Caches, for the whole process, the criteria and sorting rule types offered by plug-ins
 * registered under OrganizeMember. The static constructor fills both before any member is used.
 * Criteria are kept as shared instances and looked up by name. Sorting rules are stored by name as
 * types, so each GetSortingRule call creates a fresh instance.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.CodeRush.Core;

namespace CR_CodeCleanup.Rules.OrganizeMembers {
    internal static class OrganizeMembersProviderHelper {
        /// <summary>
        /// Collects criteria and sorting rules from extensions once per process. Any exception
        /// drops everything gathered so far and falls back to the built-in defaults. With no
        /// providers (no plug-in registers one) the built-in defaults are taken too.
        /// </summary>
        static OrganizeMembersProviderHelper() {
            _Criteries = new List<Criteria>();
            _SortingRules = new Dictionary<string, Type>();
            try {
                var providers = CodeRush.PlugInExtensions["OrganizeMember"];
                if (providers == null || providers.Length == 0)
                    throw new InvalidOperationException("No OrganizeMember provider is registered.");

                // Each extension must be an OrganizeMemberProvider; any other object throws in the
                // cast and triggers the fallback below.
                foreach (OrganizeMemberProvider provider in providers) {
                    var criteries = provider.OnGetCriteries();
                    if (criteries != null) {
                        foreach (Criteria item in criteries) {
                            _Criteries.Add(item);
                        }
                    }

                    var sortingRules = provider.OnGetSortingRules();
                    if (sortingRules != null) {
                        foreach (SortingRule item in sortingRules) {
                            // Sorting rules are keyed by Name, so a later provider's rule replaces
                            // an earlier one with the same name.
                            _SortingRules[item.Name] = item.GetType();
                        }
                    }
                }
            } catch {
                _Criteries.Clear();
                _Criteries.AddRange(OrganizeMembersHelper.CreateCriteries());

                _SortingRules.Clear();
                foreach (SortingRule item in OrganizeMembersHelper.CreateSortingRules()) {
                    if (item != null)
                        _SortingRules.Add(item.Name, item.GetType());
                }
            }
        }

        private static List<Criteria> _Criteries;
        public static IEnumerable<Criteria> Criteries {
            get { return _Criteries; }
        }

        private static Dictionary<string, Type> _SortingRules;

        /// <summary>
        /// Linear search by exact, case-sensitive name; the first match wins, and null means none.
        /// </summary>
        public static Criteria Find(string name) {
            foreach (var criteria in _Criteries) {
                if (criteria.Name == name)
                    return criteria;
            }
            return null;
        }

        /// <summary>
        /// Returns null for an empty or unknown name, or when the type cannot be constructed
        /// through its parameterless constructor.
        /// </summary>
        public static SortingRule GetSortingRule(string name) {
            if (string.IsNullOrEmpty(name))
                return null;

            Type type;
            if (!_SortingRules.TryGetValue(name, out type))
                return null;

            try {
                return Activator.CreateInstance(type) as SortingRule;
            } catch { }
            return null;
        }

        /// <summary>
        /// Lazily yields one new rule per registered name, skipping names whose instance cannot be
        /// created.
        /// </summary>
        public static IEnumerable<SortingRule> GetSortingRules() {
            foreach (var name in SortingNames) {
                SortingRule result = GetSortingRule(name);
                if (result != null)
                    yield return result;
            }
        }

        public static IEnumerable<string> SortingNames {
            get {
                // Copies the keys so callers can neither change the registry nor disturb an
                // enumeration over it; the order follows the dictionary's.
                return new List<string>(_SortingRules.Keys);
            }
        }
    }
}
