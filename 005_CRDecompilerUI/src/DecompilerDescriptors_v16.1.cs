/*
 * Lightweight descriptors built from metadata row events, giving each namespace, type and member a
 * name, a token and a parent token. A namespace's token is its name's hash code, and a type with a
 * nil parent token and a namespace stores that same hash in NamespaceHashCode, which ties it to
 * its namespace. When a property or event descriptor's parent token is 0, it asks its AssemblyItem
 * for the owning type on first read and keeps the answer.
 */
namespace CR_DecompilerUI
{
    using DevExpress.ZenmeRix.MetaData;
    using System;

    public class NamespaceDescriptor : IDescriptor
    {
        public int NamespaceHashCode;

        /// <summary>
        /// The hash code of the name serves as the token; a null name throws here.
        /// </summary>
        public NamespaceDescriptor(string name) : this(name, name.GetHashCode())
        {
        }

        public NamespaceDescriptor(string name, int hashCode)
        {
            this.NamespaceHashCode = hashCode;
            this.Name = name;
        }

        public string Name { get; set; }

        /// <summary>
        /// Token and NamespaceHashCode are the same value under two names.
        /// </summary>
        public int Token
        {
            get
            {
                return this.NamespaceHashCode;
            }
            set
            {
                this.NamespaceHashCode = value;
            }
        }
    }

    public class TypeDescriptor : IMetaDataDescriptor, IDescriptor
    {
        public int NamespaceHashCode;

        public TypeDescriptor(TypeDefRowLoadedEventArgs ea)
        {
            // True when the parent token isn't nil and a namespace is given; such a type's Name
            // carries the namespace.
            bool flag = !AssemblyItem.IsNilToken(ea.ParentToken) && !string.IsNullOrEmpty(ea.Namespace);
            this.Name = flag ? string.Format("{0}.{1}", ea.Namespace, ea.Name) : ea.Name;
            // Example: a type "Foo" in namespace "A.B" with a nil parent keeps the name "Foo" and
            // gets "A.B".GetHashCode(); with a non-nil parent it becomes "A.B.Foo" with -1, and -1
            // is also used when no namespace is given.
            this.NamespaceHashCode = (flag || string.IsNullOrEmpty(ea.Namespace)) ? -1 : ea.Namespace.GetHashCode();
            this.Token = ea.Token;
            this.ParentToken = ea.ParentToken;
            this.Events = ea.Events;
            this.Properties = ea.Properties;
        }

        /// <summary>
        /// Linear search of the event tokens; a null array means no events.
        /// </summary>
        public bool HasEvent(int eventToken)
        {
            if (this.Events != null)
            {
                return (Array.IndexOf<int>(this.Events, eventToken) >= 0);
            }
            return false;
        }

        public bool HasProperty(int propertyToken)
        {
            if (this.Properties != null)
            {
                return (Array.IndexOf<int>(this.Properties, propertyToken) >= 0);
            }
            return false;
        }

        public string Name { get; set; }

        public int ParentToken { get; set; }

        public int Token { get; set; }

        public int[] Events { get; set; }

        public int[] Properties { get; set; }
    }

    public class MemberDescriptor : IMetaDataDescriptor, IDescriptor
    {
        public MemberDescriptor(MemberDefRowLoadedEventArgs ea)
        {
            this.Name = ea.Name;
            this.Token = ea.Token;
            this.ParentToken = ea.ParentToken;
        }

        public string Name { get; set; }

        public virtual int ParentToken { get; set; }

        public int Token { get; set; }
    }

    public class PropertyDescriptor : MemberDescriptor
    {
        private AssemblyItem _AssemblyItem;

        public PropertyDescriptor(MemberDefRowLoadedEventArgs ea, AssemblyItem assemblyItem) : base(ea)
        {
            this._AssemblyItem = assemblyItem;
        }

        public override int ParentToken
        {
            get
            {
                // 0 means not yet known; a found token is stored, but a lookup that also returns 0
                // is repeated on every read.
                if (base.ParentToken != 0)
                {
                    return base.ParentToken;
                }
                return (base.ParentToken = this._AssemblyItem.FindParentTokenForProperty(this.Token));
            }
            set
            {
                base.ParentToken = value;
            }
        }
    }

    public class EventDescriptor : MemberDescriptor
    {
        private AssemblyItem _AssemblyItem;

        public EventDescriptor(MemberDefRowLoadedEventArgs ea, AssemblyItem assemblyItem) : base(ea)
        {
            this._AssemblyItem = assemblyItem;
        }

        public override int ParentToken
        {
            get
            {
                // Same lazy lookup as in PropertyDescriptor, through FindParentTokenForEvent.
                if (base.ParentToken != 0)
                {
                    return base.ParentToken;
                }
                return (base.ParentToken = this._AssemblyItem.FindParentTokenForEvent(this.Token));
            }
            set
            {
                base.ParentToken = value;
            }
        }
    }

    public class MethodDescriptor : MemberDescriptor
    {
        public MethodDescriptor(MemberDefRowLoadedEventArgs ea) : base(ea)
        {
        }
    }

    public class FieldDescriptor : MemberDescriptor
    {
        public FieldDescriptor(MemberDefRowLoadedEventArgs ea) : base(ea)
        {
        }
    }
}
