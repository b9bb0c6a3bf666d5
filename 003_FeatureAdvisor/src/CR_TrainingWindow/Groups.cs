/*
 * Holds the list of Group objects for one language and passes lifecycle calls on to each of them.
 * GroupsManager calls AfterDeserialization right after loading from XML. Before saving, it calls
 * Init and then PrepareSerialization. Init fetches the template-name lookup for the language once
 * and hands that same instance to every group. StatisfiedGroups then asks each group which of its
 * items currently apply, and collects the groups that report some.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow {
    public class Groups  {

        /// <summary>
        /// Set by the constructor, so Add and Get assume it is non-null; the other members still
        /// guard against null.
        /// </summary>
        private List<Group> groups = null;

        public Groups()
            : base() {
            groups = new List<Group>();
        }

        public void PrepareSerialization() {
            if (groups == null)
                return;
            foreach (Group group in groups)
                group.PrepareSerialization();
        }

        public void AfterDeserialization() {
            if (groups == null)
                return;
            ProfilingHelper.Enter();
            foreach (Group group in groups)
                group.AfterDeserialization();
            ProfilingHelper.Exit();
        }

        public void Init(string languageId) {
            if (groups == null)
                return;
            ProfilingHelper.Enter();
            //init templates names only ones for speed up
            TemplateNames templatesCache = TemplateNames.Get(languageId);
            // TemplateNames.Get returns null when the language has no template categories, and
            // that null is passed to each group unchanged.
            foreach (Group group in groups)
                group.Init(templatesCache);
            ProfilingHelper.Exit();
        }


        /// <summary>
        /// Duplicate names are not checked, so a second Add with the same name appends another
        /// group; Get then finds only the first one.
        /// </summary>
        public Group Add(string name) {
            if (String.IsNullOrEmpty(name))
                return null;
            Group group = new Group(name);
            groups.Add(group);
            return group;
        }

        public Group Get(string name) {
            if (String.IsNullOrEmpty(name))
                return null;
            foreach (Group group in groups)
                if (group.Name == name)
                    return group;
            return null;
        }

        /// <summary>
        /// Excluded from XML because it is rebuilt on each read from the current context state
        /// rather than stored.
        /// </summary>
        [XmlIgnore]
        public List<Group>StatisfiedGroups {
            get {
                if (groups == null)
                    return null;
                // Stays null until some group reports satisfied items, so callers get null rather
                // than an empty list when nothing applies.
                List<Group> satisfiedGroups = null; ;
                foreach (Group group in groups) {
                    List<TemplateItem>items = group.GetSatisfiedContexts();
                    if (items != null) {
                        if (satisfiedGroups == null)
                            satisfiedGroups = new List<Group>();
                        // Adds the group returned by CreateGroup for just the satisfied items, not
                        // the stored group itself.
                        satisfiedGroups.Add(group.CreateGroup(items));
                    }
                }
                return satisfiedGroups;
            }
        }

        public List<Group>GroupElements {
            get { return groups;}
        }

        public void Interchange(Group gr, bool next) {
        }
    }
}
