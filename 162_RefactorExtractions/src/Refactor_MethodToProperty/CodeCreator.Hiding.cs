using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_MethodToProperty
{
    internal sealed partial class CodeCreator
    {
        /// <summary>
        /// True when a type the method's type derives from, at any depth, has a member named as the new property
        /// that is not private: the property would hide it, so it is marked new.
        /// </summary>
        static bool HidesBaseTypeMember(SourceTreeResolver resolver, Method method, string name)
        {
            ITypeElement type = Utils.GetParentType(method);
            if (type == null || String.IsNullOrEmpty(name))
                return false;
            bool ignoreCase = !CodeRush.Language.IsCaseSensitive;
            HashSet<ITypeElement> seen = new HashSet<ITypeElement>();
            Stack<ITypeElement> pending = new Stack<ITypeElement>();
            pending.Push(type);
            while (pending.Count > 0)
            {
                ITypeElement[] baseTypes = pending.Pop().GetBaseTypes(resolver);
                if (baseTypes == null)
                    continue;
                foreach (ITypeElement baseType in baseTypes)
                {
                    if (baseType == null || !seen.Add(baseType))
                        continue;
                    if (baseType.Members != null)
                        for (int i = 0; i < baseType.Members.Count; i++)
                        {
                            IMemberElement member = baseType.Members[i];
                            if (member != null && member.Visibility != MemberVisibility.Private && String.Compare(member.Name, name, ignoreCase) == 0)
                                return true;
                        }
                    pending.Push(baseType);
                }
            }
            return false;
        }
    }
}
