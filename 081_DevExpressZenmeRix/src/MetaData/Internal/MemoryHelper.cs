/*
 * Keeps two lock-guarded static queues that pool ArrayList and StringBuilder instances: a caller
 * takes one with a Request method, which reuses a queued instance or creates a new one, and hands
 * it back with the matching Release method, which empties it before queuing it. It also exposes
 * shared zero-length arrays and an EmptyUintList instance. It estimates an object's in-memory size
 * by walking its instance fields through reflection, caching the field list per type.
 * MetaDataScopeItem is a base class that holds a MetaDataScope and exposes it both internally and
 * through IMetaDataScopeItem.
 */
using DevExpress.ZenmeRix.MetaData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal {
    /// <summary>
    /// <para>
    /// Provides methods to manage the cache of ArrayList and StringBuilder objects that allow to reduce memory allocations 
    /// that can be intensive and cause performance problems.
    /// </para>
    /// </summary>
    internal sealed class MemoryHelper {

        #region Constructor

        /// <summary>
        /// The constructor is private and every member is static, so the class is only used through
        /// its static members.
        /// </summary>
        private MemoryHelper() {
        }

        #endregion

        #region Singletons

        /// <summary>
        /// Zero-length arrays have no elements to change, so one shared instance of each can be
        /// returned to every caller instead of allocating a new empty array.
        /// </summary>
        public static readonly Info.CustomAttributeInfo[] EmptyCustomAttributeArray = new Info.CustomAttributeInfo[0];

        public static readonly Info.TypeInfo[] EmptyTypeArray = new Info.TypeInfo[0];

        public static readonly Info.FieldInfo[] EmptyFieldArray = new Info.FieldInfo[0];

        public static readonly Info.MethodInfo[] EmptyMethodArray = new Info.MethodInfo[0];

        public static readonly Info.PropertyInfo[] EmptyPropertyArray = new Info.PropertyInfo[0];

        public static readonly Info.EventInfo[] EmptyEventArray = new Info.EventInfo[0];

        public static readonly Info.ParameterInfo[] EmptyParameterArray = new Info.ParameterInfo[0];

        public static readonly string[] EmptyStringArray = new string[0];

        public static readonly uint[] EmptyUint32Array = new uint[0];

        public static readonly IList<uint> EmptyUintList = new EmptyUintList();

        #endregion

        #region Fields

        /// <summary>
        /// Each queue is also its own lock object. The queues have no size limit, so every released
        /// instance stays cached until it is requested again.
        /// </summary>
        private static Queue g_ArrayLists = new Queue();
        private static Queue g_StringBuilders = new Queue();

        #endregion

        #region ArrayList

        /// <summary>
        /// <para>
        /// Returns an ArrayList instance from the cache.
        /// </para>
        /// </summary>
        /// <returns>An ArrayList instance from cache.</returns>
        public static ArrayList RequestArrayList() {
            // A minimum capacity of 0 leaves a pooled list's capacity unchanged, and a newly
            // created list starts empty.
            return RequestArrayList(0);
        }

        /// <summary>
        /// <para>
        /// Returns a ArrayList instance from a cache.
        /// </para>
        /// </summary>
        /// <param name="minCapacity">The minimum number of elements the ArrayList can hold without reallocation.</param>
        /// <returns>A ArrayList instance from cache.</returns>
        public static ArrayList RequestArrayList(int minCapacity) {
            ArrayList list;
            // The lock covers only the dequeue. The capacity change below runs outside it because
            // the caller is now the list's only holder.
            lock(g_ArrayLists) {
                if(g_ArrayLists.Count == 0) {
                    // With the pool empty, a new list is created; it joins the queue only when it
                    // is released.
                    return new ArrayList(minCapacity);
                } else {
                    list = (ArrayList)g_ArrayLists.Dequeue();
                }
            }
            // Capacity only grows here. For example, a pooled list with capacity 4 requested with
            // 16 is raised to 16, while one with capacity 32 stays at 32.
            if(list.Capacity < minCapacity) {
                list.Capacity = minCapacity;
            }
            return list;
        }

        /// <summary>
        /// <para>
        /// Releases an ArrayList instance back to the cache. 
        /// </para>
        /// </summary>
        /// <param name="list">The instance to return to the cache.</param>
        public static void ReleaseArrayList(ArrayList list) {
            if(list == null)
                throw new ArgumentNullException("list");

            // Clear empties the list but keeps its capacity, so the next requester gets an empty
            // list without reallocation. The caller must stop using the list after release;
            // releasing the same list twice queues it twice.
            list.Clear();

            lock(g_ArrayLists) {
                g_ArrayLists.Enqueue(list);
            }
        }

        #endregion

        #region StringBuilder

        /// <summary>
        /// <para>
        /// Returns a StringBuilder object from cache.
        /// </para>
        /// </summary>
        /// <returns> A StringBuilder object from cache.</returns>
        public static StringBuilder RequestStringBuilder() {
            // The parameterless overload asks for at least 256 characters of capacity.
            return RequestStringBuilder(256);
        }

        /// <summary>
        /// <para>
        /// Returns a StringBuilder object from the cache.
        /// </para>
        /// </summary>
        /// <param name="minCapacity">The minimum length of a string that can be appended to a StringBuilder without reallocation.</param>
        /// <returns> A StringBuilder object from the cache.</returns>
        public static StringBuilder RequestStringBuilder(int minCapacity) {
            StringBuilder builder = null;
            lock(g_StringBuilders) {
                if(g_StringBuilders.Count == 0) {
                    return new StringBuilder(minCapacity);
                } else {
                    builder = (StringBuilder)g_StringBuilders.Dequeue();
                }
            }
            // For example, a pooled builder with capacity 256 requested with 1024 is raised to
            // 1024; a larger existing capacity is kept.
            if(builder.Capacity < minCapacity) {
                builder.Capacity = minCapacity;
            }
            return builder;
        }

        /// <summary>
        /// <para>
        /// Gets a StringBuilder object back to the cache.
        /// </para>
        /// </summary>
        /// <param name="builder">The StringBuilder object to return to the cache.</param>
        public static void ReleaseStringBuilder(StringBuilder builder) {
            if(builder == null)
                throw new ArgumentNullException("builder");

            // Setting Length to 0 discards the text but keeps the capacity for the next requester.
            builder.Length = 0;

            lock(g_StringBuilders) {
                g_StringBuilders.Enqueue(builder);
            }
        }

        #endregion

        #region Dynamic Size

        /// <summary>
        /// Maps each Type to its FieldInfo array; GetObjectFields fills it.
        /// </summary>
        private static Hashtable g_FieldsByType = new Hashtable();

        /// <summary>
        /// Primitives and enums are sized by their primitive width, and other value types by
        /// summing their fields. A reference counts 4 bytes, plus 2 bytes per character for a
        /// string or the summed element sizes for an array. For example, "abc" gives 4 + 3 * 2 =
        /// 10. Other reference types count only 4, because their fields are not followed.
        /// </summary>
        private static int GetSize(Type type, object value) {
            if(type.IsPrimitive) {
                return GetPrimitiveSize(type);
            } else if(type.IsEnum) {
                return GetPrimitiveSize(Enum.GetUnderlyingType(type));
            } else if(type.IsValueType) {
                return GetObjectFieldSize(value);
            } else {
                // Reference
                int size = 4;
                if(type.FullName == "System.String") {
                    if(value != null) {
                        size += ((string)value).Length * 2;
                    }
                } else if(type.IsArray) {
                    if(value != null) {
                        size += GetArraySize((Array)value);
                    }
                }
                return size;
            }
        }

        /// <summary>
        /// Follows the same rules as GetSize, but calls field.GetValue only when the size depends
        /// on the value: structs, strings and arrays.
        /// </summary>
        private static int GetFieldSize(FieldInfo field, object obj) {
            if(field == null)
                throw new ArgumentNullException("field");

            if(obj == null)
                throw new ArgumentNullException("obj");

            Type type = field.FieldType;
            if(type.IsPrimitive) {
                return GetPrimitiveSize(type);
            }else if(type.IsEnum) {
                return GetPrimitiveSize(Enum.GetUnderlyingType(type));
            } else if(type.IsValueType) {
                return GetObjectFieldSize(field.GetValue(obj));
            } else {
                // Reference
                int size = 4;
                if(type.FullName == "System.String" || type.IsArray) {
                    object value = field.GetValue(obj);
                    if(value != null) {
                        if(type.FullName == "System.String") {
                            size += ((string)value).Length * 2;
                        } else {
                            size += GetArraySize((Array)value);
                        }
                    }
                }

                return size;
            }
        }

        private static int GetArraySize(Array array) {
            if(array == null)
                throw new ArgumentNullException("array");

            int size = 0;

            int length = array.Length;
            // The element type comes from the array's declared type, so an object[] counts 4 bytes
            // per element whatever it holds, while an int[] of 3 elements gives 3 * 4 = 12.
            Type type = array.GetType().GetElementType();

            for(int i = 0; i < length; ++i) {
                size += GetSize(type, array.GetValue(i));
            }

            return size;
        }

        private static int GetPrimitiveSize(Type type) {
            if(type == null)
                throw new ArgumentNullException("type");

            if(!type.IsPrimitive)
                throw new ArgumentException("type is not primitive.", "type");

            // The width is chosen by full type name. Primitives not listed, such as IntPtr and
            // UIntPtr, fall to the default and count as 0.
            switch(type.FullName) {
                case "System.Boolean":
                case "System.SByte":
                case "System.Byte":
                    return 1;

                case "System.Char":
                case "System.Int16":
                case "System.UInt16":
                    return 2;

                case "System.Int32":
                case "System.UInt32":
                case "System.Single":
                    return 4;

                case "System.Int64":
                case "System.UInt64":
                case "System.Double":
                    return 8;

                default:
                    return 0;
            }
        }

        private static FieldInfo[] GetObjectFields(object obj) {
            if(obj == null)
                throw new ArgumentNullException("obj");

            Type type = obj.GetType();
            FieldInfo[] fields;
            // The lookup and the insert happen under one lock, so two threads sizing the same type
            // cannot both call Add for it.
            lock(g_FieldsByType) {
                fields = (FieldInfo[])g_FieldsByType[type];
                if(fields == null) {
                    // Public and non-public instance fields are included; static fields are not,
                    // since they are not part of each instance.
                    fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                    g_FieldsByType.Add(type, fields);
                }
            }
            return fields;
        }

        /// <summary>
        /// Returns 0 for null. Otherwise it sums GetFieldSize over the runtime type's instance
        /// fields. For example, an object with an int field and a string field holding "hi" gives 4
        /// + (4 + 2 * 2) = 12. Struct fields are sized recursively, and no object header is added.
        /// </summary>
        public static int GetObjectFieldSize(object obj) {
            if(obj == null)
                return 0;
            int size = 0;

            var fields = GetObjectFields(obj);
            for(int i = 0; i < fields.Length; ++i) {
                size += GetFieldSize(fields[i], obj);
            }

            return size;
        }

        #endregion

    }

    /// <summary>
    /// Stores the scope passed to the constructor; m_Scope is set nowhere else in this class.
    /// </summary>
    abstract class MetaDataScopeItem : IMetaDataScopeItem {
        MetaDataScope m_Scope;
        public MetaDataScopeItem(MetaDataScope scope) {
            m_Scope = scope;
        }
        internal MetaDataScope Scope { get { return m_Scope; } }
        /// <summary>
        /// The explicit interface implementation returns the same stored scope, typed as
        /// IMetaDataScope.
        /// </summary>
        IMetaDataScope IMetaDataScopeItem.Scope { get { return m_Scope; } }
    }
}
