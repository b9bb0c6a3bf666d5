/*
 * Gives name-based access to reflection and component-model metadata as the service named
 * "Reflection". Type checks compare full type names and walk the BaseType chain, not interfaces.
 * Property checks and setting go through TypeDescriptor property descriptors, while value get/set
 * goes through PropertyInfo and FieldInfo. Static methods are invoked by name through
 * Type.InvokeMember. Most lookups take the first member whose name matches exactly and return null
 * or false on a miss. CallStaticVirtualMethod throws when nothing matches, and StringToEnum throws
 * for a non-enum type.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
namespace DevExpress.CodeRush.Core {
    public sealed class ReflectionServices : Service
    {
        /// <summary>
        /// Sentinel name telling HasProperty to match any property whose type fits, whatever its
        /// name.
        /// </summary>
        internal static string STR_NoPropertyName = "($NONE$)";
        internal ReflectionServices() : base() {}

        #region Type Support Routines
        protected internal override string Name
        {
            get{ return "Reflection"; }
        }
        /// <summary>
        /// Compares Type.FullName with the given string. When descendants are allowed, it falls
        /// back to InheritsFrom, which walks base classes only, so implemented interfaces never
        /// match.
        /// </summary>
        public bool TypesMatch(Type aType, string aMatchType, bool aDescendantsAreValid)
        {
            if (aType.FullName == aMatchType)
                return true;

            if (!aDescendantsAreValid)
                return false;

            return InheritsFrom(aType, aMatchType);
        }

        #endregion Type Support Routines

        #region Public Property access methods

        /// <summary>
        /// Defaults: derived property types are accepted, and the property need not be browsable.
        /// </summary>
        public bool HasProperty(object aObject, string aPropertyType, string aPropertyName)
        {
            return HasProperty(aObject, aPropertyType, aPropertyName, true, false);
        }

        public bool HasProperty(object aObject, string aPropertyType, string aPropertyName, bool aDescendantsAreValid)
        {
            return HasProperty(aObject, aPropertyType, aPropertyName, aDescendantsAreValid, false);
        }

        /// <summary>
        /// With the sentinel name, returns true for the first property of a matching type.
        /// Otherwise it looks for the exact, case-sensitive name, and an empty aPropertyType skips
        /// the type check. A null object returns false before any lookup.
        /// </summary>
        public bool HasProperty(object aObject, string aPropertyType, string aPropertyName, bool aDescendantsAreValid, bool aMustBeBrowsable)
        {
            if (aObject == null)
                return false;

            PropertyDescriptorCollection lProps = TypeDescriptor.GetProperties(aObject);
            if (aPropertyName == STR_NoPropertyName)
            {
                foreach (PropertyDescriptor lPropertyDescriptor in lProps) 
                {
                    if (TypesMatch(lPropertyDescriptor.PropertyType, aPropertyType, aDescendantsAreValid))
                        if (!aMustBeBrowsable || lPropertyDescriptor.IsBrowsable)
                            return true;
                }

                return false;
            }

            foreach (PropertyDescriptor lPropertyDescriptor in lProps)
            {
                if (lPropertyDescriptor.Name == aPropertyName)
                {
                    if (aPropertyType != "")
                    {
                        if (TypesMatch(lPropertyDescriptor.PropertyType, aPropertyType, aDescendantsAreValid))
                            if (!aMustBeBrowsable || lPropertyDescriptor.IsBrowsable)
                                return true;
                    }
                    else
                    {
                        // A non-browsable match is skipped rather than rejected, so the loop keeps
                        // checking any further descriptor with the same name.
                        if (aMustBeBrowsable && !lPropertyDescriptor.IsBrowsable)
                            continue;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false when no descriptor has that exact name; otherwise it reports the
        /// descriptor's IsBrowsable flag.
        /// </summary>
        public bool HasBrowsableProperty(object aObject, string aPropName)
        {
            PropertyDescriptor lProperty = GetPropertyDescriptor(aObject, aPropName);
            if (lProperty == null)
                return false;

            return lProperty.IsBrowsable;
        }
        #endregion Public Property access methods

        /// <summary>
        /// Recurses up BaseType until it reaches null past System.Object. For example,
        /// typeof(string) with "System.Object" fails on String, then matches on its base type, so
        /// it returns true.
        /// </summary>
        public bool InheritsFrom(Type aTestType, string aTypeName)
        {
            if (aTestType == null)
                return false;

            if (aTestType.FullName == aTypeName)
                return true;

            return InheritsFrom(aTestType.BaseType, aTypeName);
        }

        /// <summary>
        /// Matches by FullName, so a same-named type from another assembly also counts as an
        /// ancestor.
        /// </summary>
        public bool InheritsFrom(Type aTestType, Type aAncestorType)
        {
            return InheritsFrom(aTestType, aAncestorType.FullName);
        }

        /// <summary>
        /// Performs a static method call employing the specified arguments
        /// against the specified class, calling the static method on the most derived 
        /// type in the inheritance chain.
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aMethodName"></param>
        /// <param name="aArgs"></param>
        /// <returns></returns>
        public object CallStaticVirtualMethod(Type aType, string aMethodName, object[] aArgs)
        {
            if (aType == null)
                throw new ArgumentException("ReflectionServices.CallStaticVirtualMethod: aType == null.");

            Type lStartType = aType;
            // Type.GetMethods without binding flags does not list static methods declared on base
            // classes, so each ancestor is searched in turn. The first method with the name wins,
            // regardless of parameters or whether it is static.
            while (aType != null)
            {
                MemberInfo[] lMethods = aType.GetMethods();
                foreach (MemberInfo lMethod in lMethods)
                {
                    if (lMethod.Name == aMethodName)
                        return CallStaticMethod(lMethod, aArgs);
                }
                aType = aType.BaseType;
            }
            throw new ZenmeRixException("CallStaticVirtualMethod: Static method \"{0}\" not found in {1}.", aMethodName, lStartType.FullName);
        }

        /// <summary>
        /// Performs a static method call with no arguments against the specified class, 
        /// via CallStaticVirtualMethod
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aMethodName"></param>
        /// <returns></returns>
        public object CallStaticVirtualMethod(Type aType, string aMethodName)
        {
            return CallStaticVirtualMethod(aType, aMethodName, new object[] {});
        }

        /// <summary>
        /// Performs a static method call employing the specified arguments
        /// starting with the base class of the specified type.
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aMethodName"></param>
        /// <param name="aArgs"></param>
        /// <returns></returns>
        public object CallInheritedStaticMethod(Type aType, string aMethodName, object[] aArgs)
        {
            // Starting from the base type skips any same-named method declared on aType itself.
            if (aType == null)
                throw new ArgumentException("ReflectionServices.CallInheritedStaticMethod: aType == null.");

            if (aType.BaseType == null)
                throw new ArgumentException("ReflectionServices.CallInheritedStaticMethod: aType.BaseType == null.");

            return CallStaticVirtualMethod(aType.BaseType, aMethodName, aArgs);
        }

        /// <summary>
        /// Performs a static method call employing the specified arguments
        /// </summary>
        /// <param name="aMemberInfo"></param>
        /// <param name="aArgs"></param>
        /// <returns></returns>
        public object CallStaticMethod(MemberInfo aMemberInfo, object[] aArgs)
        {
            object lResult = null;
            try
            {
                Type lClass = aMemberInfo.ReflectedType;
                // The static call is resolved again by name and argument types through
                // InvokeMember, so the overload that runs depends on aArgs, not on the MemberInfo
                // given. Any failure is logged and null is returned, so null cannot be told apart
                // from a method that returned null or void.
                lResult = lClass.InvokeMember(aMemberInfo.Name, BindingFlags.InvokeMethod, null, lClass, aArgs);
            }
            catch (Exception e)
            {
                DevExpress.CodeRush.Diagnostics.Core.Log.SendException(e);
            }
            return lResult;
        }

        /// <summary>
        /// Performs a static method call with no arguments via CallStaticMethod
        /// </summary>
        /// <param name="aMemberInfo"></param>
        /// <returns></returns>
        public object CallStaticMethod(MemberInfo aMemberInfo)
        {
            // An empty array means zero arguments. An Array[] is accepted where object[] is
            // expected through array covariance.
            Array[] lArray = new Array[] {};
            return CallStaticMethod(aMemberInfo, lArray);
        }

        /// <summary>
        /// Performs a static method call employing the specified arguments
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aMethodName"></param>
        /// <param name="aArgs"></param>
        /// <returns></returns>
        public object CallStaticMethod(Type aType, string aMethodName, object[] aArgs)
        {
            // Searches only the methods aType.GetMethods reports, without walking up the
            // ancestors, and returns null when no name matches, unlike CallStaticVirtualMethod,
            // which throws.
            MemberInfo[] lMethods = aType.GetMethods();
            foreach (MemberInfo lMethod in lMethods)
            {
                if (lMethod.Name == aMethodName)
                    return CallStaticMethod(lMethod, aArgs);
            }
            return null;
        }


        /// <summary>
        /// Performs a static method call with no arguments via CallStaticMethod
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aMethodName"></param>
        /// <returns></returns>
        public object CallStaticMethod(Type aType, string aMethodName)
        {
            Array[] lArray = new Array[] {};
            return CallStaticMethod(aType, aMethodName, lArray);
        }

        /// <summary>
        /// Searches the public fields of the object's runtime type; the name must match exactly,
        /// including case.
        /// </summary>
        public FieldInfo GetFieldInfo(object aObject, string aFieldName)
        {
            FieldInfo [] lFields = aObject.GetType().GetFields();
            if (lFields != null)
            {
                for (int i = 0; i < lFields.Length; i++)
                    if (lFields[i].Name == aFieldName)
                        return lFields[i];
            }
            return null;
        }

        public System.Reflection.FieldInfo GetNonPublicFieldInfo(object aObject, string aFieldName)
        {
            // Searches only instance fields. Private fields declared on base classes are not
            // returned for the derived type, so they cannot be reached here.
            FieldInfo[] lFields = aObject.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (lFields != null)
            {
                for (int i = 0; i < lFields.Length; i++)
                    if (lFields[i].Name == aFieldName)
                        return lFields[i];
            }
            return null;
        }

        public System.Reflection.MemberInfo[] GetDefaultMembers(object aObject)
        {
            if(aObject==null)
                return null;
            // Returns the members named by the type's DefaultMemberAttribute, which for a C#
            // indexer is "Item".
            return aObject.GetType().GetDefaultMembers();
        }

        public System.Reflection.PropertyInfo GetDefaultProperty(object aObject)
        {
            if(aObject==null)
                return null;
            MemberInfo[] lMembers = GetDefaultMembers(aObject);
            // The first property among the default members is taken as the indexer to use.
            foreach(MemberInfo lMi in lMembers)
                if(lMi.MemberType == MemberTypes.Property)
                    return (PropertyInfo)lMi;
            return null;
        }

        public System.Reflection.PropertyInfo GetPropertyInfo(object aObject, string aPropName)
        {
            PropertyInfo[] lProps = aObject.GetType().GetProperties();
            foreach (PropertyInfo lProp in lProps)
                if (lProp.Name == aPropName)
                    return lProp;
            return null;
        }

        public System.ComponentModel.PropertyDescriptor GetPropertyDescriptor(object aObject, string aPropName)
        {
            return GetPropertyDescriptor(aObject, aPropName, false);
        }

        /// <summary>
        /// Returns null when TypeDescriptor yields no collection or when Find throws; otherwise it
        /// returns Find's result, which is null for an unknown name.
        /// </summary>
        public System.ComponentModel.PropertyDescriptor GetPropertyDescriptor(object aObject, string aPropName, bool aIgnoreCase)
        {
            PropertyDescriptorCollection lProps = TypeDescriptor.GetProperties(aObject);
            if (lProps == null)
                return null;
            try
            {
                return lProps.Find(aPropName, aIgnoreCase);
            }
            catch
            {
                return null;
            }
        }

        public PropertyInfo GetNonPublicPropertyInfo(object aObject, string aPropName)
        {
            PropertyInfo[] lProps = aObject.GetType().GetProperties(BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (PropertyInfo lProp in lProps)
                if (lProp.Name == aPropName)
                    return lProp;
            return null;
        }

        /// <summary>
        /// Reads property aPropName from aObject and returns the default indexer of that value,
        /// handing the value back in aCollection so the caller can index into it. If no property
        /// has that name, aCollection stays null and the result is null.
        /// </summary>
        public PropertyInfo GetDefaultPropertyInfo(object aObject, string aPropName, out object aCollection)
        {
            aCollection = null;
            PropertyInfo[] lProps = aObject.GetType().GetProperties();
            foreach (PropertyInfo lProp in lProps)
                if (lProp.Name == aPropName)
                {
                    aCollection = lProp.GetValue(aObject, new object[] { });
                    return GetDefaultProperty(aCollection);
                }
            return null;
        }

        /// <summary>
        /// Returns null both when the public field is missing and when its value is null.
        /// </summary>
        public Object GetFieldValue(object aObject, string aFieldName)
        {
            FieldInfo lFieldInfo = GetFieldInfo(aObject, aFieldName);
            if (lFieldInfo != null)
                return lFieldInfo.GetValue(aObject);
            else
                return null;
        }

        public Object GetNonPublicFieldValue(object aObject, string aFieldName)
        {
            FieldInfo lFieldInfo = GetNonPublicFieldInfo(aObject, aFieldName);
            if (lFieldInfo != null)
                return lFieldInfo.GetValue(aObject);
            else
                return null;
        }

        /// <summary>
        /// Does nothing when no public field has that name, so a misspelled name fails silently.
        /// </summary>
        public void SetFieldValue(object aObject, string aFieldName, object aValue)
        {
            FieldInfo lFieldInfo = GetFieldInfo(aObject, aFieldName);
            if (lFieldInfo != null)
                lFieldInfo.SetValue(aObject, aValue);
        }

        public void SetNonPublicFieldValue(object aObject, string aFieldName, object aValue)
        {
            FieldInfo lFieldInfo = GetNonPublicFieldInfo(aObject, aFieldName);
            if (lFieldInfo != null)
                lFieldInfo.SetValue(aObject, aValue);
        }

        public object GetValue(object aObject, string aPropName)
        {
            // Public properties only, matched by exact name; the empty array is the index argument
            // list for a non-indexed property.
            PropertyInfo lProp = GetPropertyInfo(aObject, aPropName);
            if (lProp != null)
                return lProp.GetValue(aObject, new object[] { });
            else
                return null;
        }

        /// <summary>
        /// Indexed read through a collection property. For example, GetValue(obj, "Items", 0) reads
        /// obj.Items and then calls its default indexer with 0. A call with no extra arguments
        /// picks the two-parameter overload instead.
        /// </summary>
        public object GetValue(object aObject, string aPropName, params object[] aIndexes)
        {
            object lValue;
            PropertyInfo lProp = GetDefaultPropertyInfo(aObject, aPropName, out lValue);
            if (lProp != null)
            {
                // Copies the index arguments into a new array of the same length and order.
                object[] lArray = new object[aIndexes.Length];
                int i = 0;
                foreach (object o in aIndexes)
                {
                    lArray[i] = o;
                    i++;
                }
                return lProp.GetValue(lValue, lArray);
            }
            else
                return null;
        }

        public object GetNonPublicValue(object aObject, string aPropName)
        {
            PropertyInfo lProp = GetNonPublicPropertyInfo(aObject, aPropName);
            if (lProp != null)
                return lProp.GetValue(aObject, new object[] { });
            else
                return null;
        }

        /// <summary>
        /// Builds a diagnostic text: a "TypeName Properties:" header, a dashed line, then one Name
        /// = "value" line per public property, separated by CRLF. Indexed properties are skipped
        /// because they need arguments, and a getter that throws ends the whole call.
        /// </summary>
        public string GetPropertyValueList(object aObject)
        {
            string s = "\r\n";
            if (aObject == null)
                return "(Object is null)";

            string lList = string.Format("{0} Properties:", aObject.GetType().Name);
            lList += s + "-------------------";
            PropertyInfo[] lProps = aObject.GetType().GetProperties();
            foreach (PropertyInfo lProp in lProps)
            {
                if (lProp.GetIndexParameters().Length > 0)
                    continue;
                object lValue = lProp.GetValue(aObject, new object[] { });
                lList += s + string.Format("{0} = \"{1}\"", lProp.Name, lValue);
            }
            return lList;
        }

        /// <summary>
        /// <para lang="en">Sets the specified property of the given object through its property descriptor.</para>
        /// <para lang="ru">Устанавливает заданное свойство для указанного объекта через его дескриптор свойства.</para>
        /// </summary>
        /// <param name="aObject"><para lang="en">An instance to set the specified property to its specified value.</para>
        ///                       <para lang="ru">Объект, в котором устанавливается заданное свойство его заданным значением.</para></param>
        /// <param name="aPropName"><para lang="en">The property name to set.</para>
        ///                         <para lang="ru">Имя свойства.</para></param>
        /// <param name="aValue"><para lang="en">The property value to set.</para>
        ///                      <para lang="ru">Устанавливаемое значение свойства.</para></param>
        public void SetProperty(object aObject, string aPropName, object aValue)
        {
            // Works through the property descriptor, so it can reach properties that
            // TypeDescriptor exposes. A name with no descriptor leaves the object unchanged.
            PropertyDescriptor lDescriptor = GetPropertyDescriptor(aObject, aPropName);
            if (lDescriptor != null)
                lDescriptor.SetValue(aObject, aValue);
        }

        /// <summary>
        /// Sets through PropertyInfo on a public, non-indexed property; a missing name is ignored.
        /// </summary>
        public void SetValue(object aObject, string aPropName, object aValue)
        {
            PropertyInfo lProp = GetPropertyInfo(aObject, aPropName);
            if (lProp != null)
                lProp.SetValue(aObject, aValue, new object[] { });
        }

        /// <summary>
        /// Indexed write mirroring the indexed GetValue: it writes aValue into the collection
        /// returned by property aPropName at the given indexes.
        /// </summary>
        public void SetValue(object aObject, string aPropName, object aValue, params object[] aIndexes)
        {
            object lValue;
            PropertyInfo lProp = GetDefaultPropertyInfo(aObject, aPropName, out lValue);
            if (lProp != null)
            {
                object[] lArray = new object[aIndexes.Length];
                int i = 0;
                foreach (object o in aIndexes)
                {
                    lArray[i] = o;
                    i++;
                }
                lProp.SetValue(lValue, aValue, lArray);
            }
        }

        /// <summary>
        /// Non-public instance properties of the runtime type only, matched by exact name.
        /// </summary>
        public void SetNonPublicValue(object aObject, string aPropName, object aValue)
        {
            PropertyInfo lProp = GetNonPublicPropertyInfo(aObject, aPropName);
            if (lProp != null)
                lProp.SetValue(aObject, aValue, new object[] { });
        }
        /// <summary>
        /// Converts the specified string to its enumeration equivalent.
        /// </summary>
        /// <param name="enumType">An enumeration type.</param>
        /// <param name="value">A string containing the name or value to convert.</param>
        /// <returns>An object of a specified enumeration type whose value is represented by value.</returns>
        public object StringToEnum(Type enumType, string value)
        {
            return StringToEnum(enumType, value, false);
        }
        /// <summary>
        /// Converts the specified string to its enumeration equivalent. A parameter specifies whether the operation is case-sensitive.
        /// </summary>
        /// <param name="enumType">An enumeration type.</param>
        /// <param name="value">A string containing the name or value to convert.</param>
        /// <param name="ignoreCase">true to ignore case; false to regard case. </param>
        /// <returns>An object of type enumType whose value is represented by value.</returns>
        public object StringToEnum(Type enumType, string value, bool ignoreCase)
        {
            // A non-enum type throws ArgumentException. Any failure inside Enum.Parse, such as an
            // unknown name or a null or empty value, returns null instead.
            if (!enumType.IsEnum)
                throw new ArgumentException("The passed object should be descendant of System.Enum", "enumType");
            try
            {
                return Enum.Parse(enumType, value, ignoreCase);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
