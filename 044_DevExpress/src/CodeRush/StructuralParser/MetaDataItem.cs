/*
 * Holds what one metadata name resolves to: either a namespace with its top-level types and child
 * namespace names, or a type with its nested types and members, plus a count of children. For a
 * type, the member list takes fields, properties, events and then methods, leaving out any method
 * whose name matches a property or event accessor.
 */
using System.Collections.Generic;
using System.Collections;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.CodeRush.StructuralParser
{
    internal class MetaDataItem
    {
        public readonly bool IsNamespace;
        public readonly ITypeInfo Type;
        public readonly ITypeInfo[] Types;
        public readonly string[] ChildNamespaces;
        public readonly List<IMemberInfo> Members;
        public readonly ITypeInfo[] NestedTypes;
        /// <summary>
        /// For a namespace, the sum of the types and child-namespace array lengths; for a type,
        /// nested types plus members.
        /// </summary>
        public readonly int ChildrenCount;

        public MetaDataItem(ITypeInfo[] types, string[] childNamespaces)
        {
            this.IsNamespace = true;
            this.Types = types;
            this.ChildNamespaces = childNamespaces;
            if (types != null)
                this.ChildrenCount += types.Length;
            if (childNamespaces != null)
                this.ChildrenCount += childNamespaces.Length;
        }

        /// <summary>
        /// Example: a type with 2 fields, 1 property with a getter and a setter, and 4 methods of
        /// which 2 are those accessors gets 2 + 1 + 2 = 5 members, and with one nested type
        /// ChildrenCount is 6. Properties and events must record their accessor names before
        /// CollectMethods filters by them.
        /// </summary>
        public MetaDataItem(ITypeInfo type, ITypeInfo[] nestedTypes)
        {
            this.IsNamespace = false;
            this.Type = type;
            this.NestedTypes = nestedTypes;
            if (nestedTypes != null)
                this.ChildrenCount += nestedTypes.Length;

            this.Members = new List<IMemberInfo>();
            if (type.Fields != null)
                this.Members.AddRange(type.Fields);

            Hashtable conflictNames = new Hashtable();
            this.CollectProperties(type, conflictNames);
            this.CollectEvents(type, conflictNames);
            this.CollectMethods(type, conflictNames);
            this.ChildrenCount += Members.Count;
        }

        /// <summary>
        /// Null properties are skipped. Each accessor name goes into conflictNames only once.
        /// </summary>
        private void CollectProperties(ITypeInfo type, Hashtable conflictNames)
        {
            if (type == null)
                return;

            IPropertyInfo[] properties = type.Properties;
            if (properties == null)
                return;

            for (int i = 0, count = properties.Length; i < count; i++)
            {
                IPropertyInfo property = properties[i];
                if (property != null)
                {
                    this.Members.Add(property);
                    if (property.GetMethod != null && !conflictNames.ContainsKey(property.GetMethod.Name))
                        conflictNames.Add(property.GetMethod.Name, property.GetMethod.Name);

                    if (property.SetMethod != null && !conflictNames.ContainsKey(property.SetMethod.Name))
                        conflictNames.Add(property.SetMethod.Name, property.SetMethod.Name);
                }
            }
        }
        /// <summary>
        /// Each event is added as a member, and its add and remove method names are recorded so
        /// CollectMethods leaves those methods out.
        /// </summary>
        private void CollectEvents(ITypeInfo type, Hashtable conflictNames)
        {
            if (type == null)
                return;

            IEventInfo[] events = type.Events;
            for (int i = 0; i < events.Length; i++)
            {
                IEventInfo evt = events[i];
                this.Members.Add(evt);
                if (evt.AddMethod != null && !conflictNames.ContainsKey(evt.AddMethod.Name))
                    conflictNames.Add(evt.AddMethod.Name, evt.AddMethod.Name);

                if (evt.RemoveMethod != null && !conflictNames.ContainsKey(evt.RemoveMethod.Name))
                    conflictNames.Add(evt.RemoveMethod.Name, evt.RemoveMethod.Name);
            }
        }
        /// <summary>
        /// Filtering is by name alone, so every method that shares an accessor's name is left out.
        /// Methods with an empty name are dropped as well.
        /// </summary>
        private void CollectMethods(ITypeInfo type, Hashtable conflictNames)
        {
            if (type == null)
                return;

            IMethodInfo[] methodInfos = type.Methods;
            for (int i = 0; i < methodInfos.Length; i++)
            {
                IMethodInfo methodInfo = methodInfos[i];
                string name = methodInfo.Name;
                if (!string.IsNullOrEmpty(name) && !conflictNames.ContainsKey(name))
                {
                    this.Members.Add(methodInfo);
                }
            }
        }
    }
}
