/*
 * Finds every occurrence of a XAML dependency property or routed event name, across its C#
 * registration and its XAML uses. IsAvailable decides whether the caret is on a registration name
 * literal or on a XAML reference that resolves to a dependency member, and GetRanges handles the
 * same two cases. From a registration literal, ranges are gathered in order: the literal, the
 * field it initializes, that field's references, and then any same-named wrapper properties or
 * events with their references. All ranges go into one dictionary keyed by element, and for names
 * they cover only the part that matches the registered name.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObreRio
{
    static class XamlDependencyMembersSearcherHelper
    {
        #region IsAvailable

        /// <summary>
        /// The cheap name test runs first, so the declaration is only resolved for calls whose name
        /// could be a registration. The resolved declaration is then matched against each supported
        /// registration method, covering regular, attached, read-only and animatable properties
        /// plus routed events. A declaration that is not a method element becomes null here.
        /// </summary>
        private static bool IsRegistrationMethodCall(IMethodCallExpression methodCallExpression)
        {
            if (!XamlDependencyHelper.IsPossibleRegistrationCall(methodCallExpression.Name))
                return false;
            IMethodElement methodDeclaration = methodCallExpression.GetDeclaration(false) as IMethodElement;
            return XamlDependencyHelper.IsXpfDependencyPropertyManagerRegister(methodDeclaration) ||
                XamlDependencyHelper.IsXpfDependencyPropertyManagerRegisterAttached(methodDeclaration) ||
                XamlDependencyHelper.IsXpfDependencyPropertyHelperRegisterProperty(methodDeclaration) ||
                XamlDependencyHelper.IsXpfDependencyPropertyHelperRegisterAttachedProperty(methodDeclaration) ||
                XamlDependencyHelper.IsXpfDependencyPropertyHelperRegisterReadOnlyProperty(methodDeclaration) ||
                XamlDependencyHelper.IsDependencyRegister(methodDeclaration) ||
                XamlDependencyHelper.IsDependencyRegisterAttached(methodDeclaration) ||
                XamlDependencyHelper.IsDependencyRegisterReadOnly(methodDeclaration) ||
                XamlDependencyHelper.IsDependencyRegisterAttachedReadOnly(methodDeclaration) ||
                XamlDependencyHelper.IsAnimatableRegisterProperty(methodDeclaration) ||
                XamlDependencyHelper.IsEventManagerRegisterRoutedEvent(methodDeclaration);
        }

        /// <summary>
        /// True only when the caret element is a string literal passed as the first argument of a
        /// registration call, which is where the registered name sits. The argument check compares
        /// element references, so the same text in a later argument does not count.
        /// </summary>
        private static bool IsRegistrationName(IElement activeElement)
        {
            IPrimitiveExpression primitiveName = activeElement as IPrimitiveExpression;
            if (primitiveName == null || primitiveName.PrimitiveType != PrimitiveType.String)
                return false;
            IMethodCallExpression methodCall = primitiveName.GetParent(LanguageElementType.MethodCallExpression) as IMethodCallExpression;
            if (methodCall == null || methodCall.Arguments == null || methodCall.Arguments.Count <= 0)
                return false;
            return methodCall.Arguments[0] == primitiveName && IsRegistrationMethodCall(methodCall);
        }

        private static bool IsDependencyMemberReference(IElement activeElement, SourcePoint caret)
        {
            IDependencyMember dependencyMember;
            return IsDependencyMemberReference(activeElement, caret, out dependencyMember);
        }

        /// <summary>
        /// Finds the XAML element at the caret and resolves its declaration. The out value is null
        /// and the result false when either step finds nothing or the declaration is not a
        /// dependency member.
        /// </summary>
        private static bool IsDependencyMemberReference(IElement activeElement, SourcePoint caret, out IDependencyMember dependencyMember)
        {
            IElement xamlElement = XamlResolvingHelper.FindXamlElement(activeElement, caret);
            dependencyMember = xamlElement != null ? xamlElement.GetDeclaration(false) as IDependencyMember : null;
            return dependencyMember != null;
        }

        #endregion
        #region GetRanges

        /// <summary>
        /// Finds the field that a registration call is stored into. This is either a variable whose
        /// initializer holds the call, or an assignment whose left side resolves to a variable, as
        /// in a static constructor. Any other enclosing statement gives null.
        /// </summary>
        private static IBaseVariable FindDependencyFieldDeclaration(IElement activeElement)
        {
            IElement stmtOrVar = activeElement.GetParentStatementOrVariable();
            IBaseVariable declaration = stmtOrVar as IBaseVariable;
            if (declaration != null)
                return declaration;
            IAssignmentStatement assignment = stmtOrVar as IAssignmentStatement;
            if (assignment != null && assignment.LeftSide != null)
            {
                declaration = assignment.LeftSide.GetDeclaration(false) as IBaseVariable;
                if (declaration != null)
                    return declaration;
            }
            return null;
        }

        /// <summary>
        /// Picks the wrapper properties of a dependency field: properties that contain a reference
        /// to the field and have exactly the registered name. The Contains check keeps a property
        /// only once when both its getter and setter reference the field. Null references give
        /// null, which the caller treats as nothing to add.
        /// </summary>
        private static IPropertyElement[] FindParentedRegularProperties(string registeredName, IElementCollection fieldRefs)
        {
            if (fieldRefs == null)
                return null;
            List<IPropertyElement> regularProps = new List<IPropertyElement>();
            foreach (IElement iElem in fieldRefs)
            {
                IPropertyElement regProp = iElem.GetParent(LanguageElementType.Property) as IPropertyElement;
                if (regProp != null && regProp.Name == registeredName && !regularProps.Contains(regProp))
                    regularProps.Add(regProp);
            }
            return regularProps.ToArray();
        }

        private static IElementCollection FindRegularPropertyReferences(IPropertyElement[] regularProps)
        {
            IElementCollection result = new IElementCollection();
            foreach (IPropertyElement property in regularProps)
            {
                IElementCollection refs = property.FindAllReferences();
                result.AddRange(refs);
            }
            return result;
        }

        /// <summary>
        /// Adds a range that covers only the registered name inside the element's text. A string
        /// literal has an empty Name, so its value is wrapped in quotes to match the source text,
        /// which moves the match past the opening quote: for the name Width in the literal "Width",
        /// start is 1 and end is 6. For a field named WidthProperty, start is 0 and end is 5, so
        /// the Property suffix is left out. Elements whose text does not contain the name are
        /// skipped.
        /// </summary>
        private static void AddCorrectFileSourceRange(string registeredName, IElement element, Dictionary<IElement, FileSourceRange> result)
        {
            if (element == null)
                return;
            string elementValue = element.Name;
            if (string.IsNullOrEmpty(elementValue) && element.ElementType == LanguageElementType.Primitive)
            {
                elementValue = (element as IPrimitiveExpression).Value as string;
                elementValue = !string.IsNullOrEmpty(elementValue) ? string.Format("\"{0}\"", elementValue) : null;
            }
            if (string.IsNullOrEmpty(elementValue))
                return;
            int start = elementValue.IndexOf(registeredName);
            int end = start + registeredName.Length;
            if (start < 0)
                return;
            // The copy keeps the file and position of the name range, and only the offsets are
            // moved, relative to the start of the name.
            SourceRange newRange = new SourceRange(element.FirstNameRange);
            newRange.Start.Offset = element.FirstNameRange.Start.Offset + start;
            newRange.End.Offset = element.FirstNameRange.Start.Offset + end;
            result.Add(element, new FileSourceRange(element.FirstFile, newRange));
        }

        /// <summary>
        /// Adds the dependency field's name and every reference to it. It then hands the references
        /// back so that wrapper properties or events can be found from them. fieldRefs stays null
        /// when no field is found.
        /// </summary>
        private static void GetRangesFromDependencyField(string registeredName, IPrimitiveExpression activeElement, Dictionary<IElement, FileSourceRange> result, out IElementCollection fieldRefs)
        {
            fieldRefs = null;
            IBaseVariable dependencyField = FindDependencyFieldDeclaration(activeElement);
            if (dependencyField == null)
                return;
            AddCorrectFileSourceRange(registeredName, dependencyField, result);
            fieldRefs = dependencyField.FindAllReferences();
            if (fieldRefs == null)
                return;
            foreach (IElement iElem in fieldRefs)
                AddCorrectFileSourceRange(registeredName, iElem, result);
        }

        /// <summary>
        /// Wrapper property names and their references are added whole, since they match the
        /// registered name exactly. They are added with Dictionary.Add, so no element may already
        /// be in the result.
        /// </summary>
        private static void GetRangesFromRegularProperties(string registeredName, IElementCollection fieldRefs, Dictionary<IElement, FileSourceRange> result)
        {
            IPropertyElement[] regularProps = FindParentedRegularProperties(registeredName, fieldRefs);
            if (regularProps == null)
                return;
            foreach (IPropertyElement property in regularProps)
                result.Add(property, new FileSourceRange(property.FirstFile, property.FirstNameRange));
            IElementCollection regularPropRefs = FindRegularPropertyReferences(regularProps);
            foreach (IElement refElement in regularPropRefs)
                result.Add(refElement, new FileSourceRange(refElement.FirstFile, refElement.FirstNameRange));
        }

        /// <summary>
        /// The same search as for properties, but for events that reference a routed event field
        /// and share its registered name.
        /// </summary>
        private static IEventElement[] FindParentedRegularEvents(string registeredName, IElementCollection fieldRefs)
        {
            if (fieldRefs == null)
                return null;
            List<IEventElement> regularEvents = new List<IEventElement>();
            foreach (IElement iElem in fieldRefs)
            {
                IEventElement regEvent = iElem.GetParent(LanguageElementType.Event) as IEventElement;
                if (regEvent != null && regEvent.Name == registeredName && !regularEvents.Contains(regEvent))
                    regularEvents.Add(regEvent);
            }
            return regularEvents.ToArray();
        }

        private static IElementCollection FindRegularEventReferences(IEventElement[] regularEvents)
        {
            IElementCollection result = new IElementCollection();
            foreach (IEventElement evnt in regularEvents)
            {
                IElementCollection refs = evnt.FindAllReferences();
                result.AddRange(refs);
            }
            return result;
        }

        private static void GetRangesFromRegularEvents(string registeredName, IElementCollection fieldRefs, Dictionary<IElement, FileSourceRange> result)
        {
            IEventElement[] regularEvents = FindParentedRegularEvents(registeredName, fieldRefs);
            if (regularEvents == null)
                return;
            foreach (IEventElement evnt in regularEvents)
                result.Add(evnt, new FileSourceRange(evnt.FirstFile, evnt.FirstNameRange));
            IElementCollection regularEventRefs = FindRegularEventReferences(regularEvents);
            foreach (IElement refElement in regularEventRefs)
                result.Add(refElement, new FileSourceRange(refElement.FirstFile, refElement.FirstNameRange));
        }

        /// <summary>
        /// Builds the full set of ranges, starting from the registration literal. The member kind
        /// decides which wrappers are searched: dependency properties look for properties, and
        /// routed events look for events. A null member matches neither, which leaves only the
        /// literal and field ranges.
        /// </summary>
        private static Dictionary<IElement, FileSourceRange> GetRangesForDependencyRegistrationName(IPrimitiveExpression activeElement, IDependencyMember dependencyMember)
        {
            string registeredName = activeElement.Value as string;
            Dictionary<IElement, FileSourceRange> result = new Dictionary<IElement, FileSourceRange>();
            AddCorrectFileSourceRange(registeredName, activeElement, result);
            IElementCollection fieldRefs;
            GetRangesFromDependencyField(registeredName, activeElement, result, out fieldRefs);
            if (dependencyMember is IDependencyPropertyElement)
                GetRangesFromRegularProperties(registeredName, fieldRefs, result);
            if (dependencyMember is IRoutedEventElement)
                GetRangesFromRegularEvents(registeredName, fieldRefs, result);
            return result;
        }

        /// <summary>
        /// If the member exposes its registered name as a string literal, the search restarts from
        /// that literal, so both the C# and the XAML occurrences are found. Otherwise the member is
        /// treated as a field, and each reference's own name is used as the match, so every range
        /// spans the whole name. No references gives null.
        /// </summary>
        private static Dictionary<IElement, FileSourceRange> GetRangesForDependencyReferences(IDependencyMember dependencyMember)
        {
            IPrimitiveExpression registeredName = dependencyMember != null ? dependencyMember.RegisteredNameExpression as IPrimitiveExpression : null;
            if (registeredName != null)
                return GetRangesForDependencyRegistrationName(registeredName, dependencyMember);
            IFieldElement dependencyField = dependencyMember as IFieldElement;
            IElementCollection fieldRefs = dependencyField.FindAllReferences();
            if (fieldRefs == null || fieldRefs.Count == 0)
                return null;
            Dictionary<IElement, FileSourceRange> result = new Dictionary<IElement, FileSourceRange>();
            foreach (IElement iElem in fieldRefs)
                AddCorrectFileSourceRange(iElem.Name, iElem, result);
            return result;
        }
        #endregion

        #region Common Methods
        /// <summary>
        /// With the Declaration target, members that are metadata elements are rejected. Every
        /// other target accepts any resolved member.
        /// </summary>
        public static bool IsAvailable(IElement activeElement, SourcePoint caret, SearchTarget target)
        {
            if (IsRegistrationName(activeElement))
                return true;
            IDependencyMember dependencyMember;
            if (IsDependencyMemberReference(activeElement, caret, out dependencyMember))
            {
                if (target != SearchTarget.Declaration)
                    return true;
                else
                    return !(dependencyMember is IMetaDataElement);
            }
            return false;
        }

        /// <summary>
        /// A registration literal is resolved back to its dependency member by searching the
        /// enclosing type for a member with the same registered name. A XAML reference goes through
        /// its resolved member. Returns null when the caret is on neither.
        /// </summary>
        public static Dictionary<IElement, FileSourceRange> GetRanges(IElement activeElement, SourcePoint caret)
        {
            if (IsRegistrationName(activeElement))
            {
                ITypeElement containingClass = activeElement.GetParent(LanguageElementType.Type) as ITypeElement;
                string registeredName = (activeElement as IPrimitiveExpression).Value as string;
                IDependencyMember dependencyMember = XamlDependencyHelper.FindDependencyMember(
                    containingClass, member => member.RegisteredName == registeredName);
                return GetRangesForDependencyRegistrationName(activeElement as IPrimitiveExpression, dependencyMember);
            }
            IDependencyMember dependencyMemberRef;
            if (IsDependencyMemberReference(activeElement, caret, out dependencyMemberRef))
                return GetRangesForDependencyReferences(dependencyMemberRef);
            return null;
        }
        #endregion
    }
}
