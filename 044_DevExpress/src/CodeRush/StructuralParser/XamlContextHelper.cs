/*
 * Works out which code elements fit the spot being edited in XAML markup: x:Name fields,
 * properties, events, enum members or handler methods. The caret overload of ResolveContext finds
 * the enclosing XAML entity and the property initializer under the caret. The other overload
 * tries, in order, named-element targets, the property context, the value context and finally the
 * members of a qualified reference's source type. The property context in turn comes from the
 * first of these that applies: an element named by x:Name, Binding.Source, a style or template
 * target type, an inherited DataContext, or the enclosing class. The only shared state is the
 * resolver. Most results are lazy sequences, and null means the case did not apply.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
    /// <summary>
    /// Its only state is the resolver handed to the constructor. Every lookup of XAML entities,
    /// control declarations and resources goes through it.
    /// </summary>
    public class XamlContextHelper
    {
        /// <summary>
        /// Short attribute names are passed to GetInitializerValue and ExtractValue to read values
        /// off a resolved entity. The fully qualified names used in the checks below are compared
        /// instead with a declaration's FullName.
        /// </summary>
        const string STR_ElementName = "ElementName";
        const string STR_TargetName = "TargetName";
        const string STR_SourceName = "SourceName";
        const string STR_Path = "Path";
        const string STR_Property = "Property";
        const string STR_Event = "Event";
        const string STR_RelativeSource = "RelativeSource";
        const string STR_Source = "Source";
        const string STR_AncestorType = "AncestorType";
        const string STR_TargetType = "TargetType";
        const string STR_DataType = "DataType";
        const string STR_DataContext = "DataContext";

        /// <summary>
        /// The resolver is set once by a constructor and only read afterwards.
        /// </summary>
        SourceTreeResolver _Resolver;
        /// <summary>
        /// The `as` cast yields null when the registered service is of another type, so this
        /// constructor gives a working helper only when ParserServices.SourceTreeResolver is a
        /// SourceTreeResolver.
        /// </summary>
        public XamlContextHelper()
            : this(ParserServices.SourceTreeResolver as SourceTreeResolver)
        { }
        public XamlContextHelper(SourceTreeResolver resolver)
        {
            _Resolver = resolver;
        }
        /// <summary>
        /// Returns true when start has no enclosing AspxTag ancestor. GetParentsFromSnapshot then
        /// reads the parent chain straight from start and skips the file snapshot.
        /// </summary>
        bool IsElementInSnapshot(IElement start)
        {
            IHtmlElement htmlElement = start.GetParent(LanguageElementType.AspxTag) as IHtmlElement;
            return htmlElement == null;
        }
        /// <summary>
        /// Builds the ancestor list that GetControlTemplateTargetContext and
        /// GetParentingControlDataContext walk from the last entry to the first. Inside an AspxTag,
        /// the lookup moves to the enclosing XamlProperty and takes the project's cached file
        /// snapshot. It locates the matching XAML element and the lite child at the property's
        /// start point, and returns that child's parents. It returns null when the project cache,
        /// the snapshot or that child cannot be found.
        /// </summary>
        List<IElement> GetParentsFromSnapshot(IElement start)
        {
            if (IsElementInSnapshot(start))
                return SourceModelUtils.GetParents(start);

            start = start.GetParent(LanguageElementType.XamlProperty);

            // The scope's Name is used as the key into the project's snapshot list, and its
            // Project supplies the source model cache.
            IElement scope = SourceTreeResolver.GetScope(start);
            ProjectSourceModelCache projectCache = scope != null ? scope.Project.SourceModel as ProjectSourceModelCache : null;
            IElementCollection snapshot = projectCache != null ? projectCache.GetFileSnapshotList(scope.Name) : null;
            if (snapshot == null)
                return null;

            IElement xamlElement = XamlResolvingHelper.FindXamlElement(start);
            // FirstRange is preferred; FirstNameRange is the fallback when the range is empty.
            // Only the range's start point is used to pick the lite child.
            SourceRange activeElementRange = (SourceRange)(start.FirstRange.IsEmpty ? start.FirstNameRange : start.FirstRange);
            xamlElement = SourceModelUtils.GetLiteChildAt(xamlElement, activeElementRange.Start);
            if (xamlElement == null)
                return null;

            return SourceModelUtils.GetParents(xamlElement);
        }
        /// <summary>
        /// Maps the entity kind to the attribute that names another element. Binding uses
        /// ElementName, Setter uses TargetName, and Trigger and EventTrigger use SourceName. Any
        /// other kind, x:Reference included, leaves the name empty and returns null.
        /// GetMemberContextFormXName then has nothing to look up.
        /// </summary>
        IElement GetXNameReference(XamlEntityResolvigResult resolvingResult)
        {
            string xNameRefName = string.Empty;
            if (resolvingResult.IsBinding())
                xNameRefName = STR_ElementName;
            else if (resolvingResult.IsSetter())
                xNameRefName = STR_TargetName;
            else if (resolvingResult.IsTrigger())
                xNameRefName = STR_SourceName;
            else if (resolvingResult.IsEventTrigger())
                xNameRefName = STR_SourceName;

            if (string.IsNullOrEmpty(xNameRefName))
                return null;
            return resolvingResult.GetInitializerValue(xNameRefName);
        }
        /// <summary>
        /// Reads the attribute that names the member whose value is being edited. Setter and
        /// Trigger use Property, and EventSetter uses Event. For every other kind the result is
        /// null, so GetValueContextFormProperty offers nothing.
        /// </summary>
        IElement GetPropertyReference(XamlEntityResolvigResult resolvingResult)
        {
            if (resolvingResult.IsSetter() || resolvingResult.IsTrigger())
                return resolvingResult.GetInitializerValue(STR_Property);
            if (resolvingResult.IsEventSetter())
                return resolvingResult.GetInitializerValue(STR_Event);
            return null;
        }
        /// <summary>
        /// Unwraps an {x:Type ...} value to its type reference. A plain value, or an x:Type whose
        /// reference cannot be extracted, comes back unchanged. For example, TargetType="{x:Type
        /// Button}" gives the Button reference, while TargetType="Button" is returned as is.
        /// </summary>
        IElement ExtractFromXTypeIfNeed(IElement targetTypeValue)
        {
            XamlEntityResolvigResult resolvingResult = _Resolver.ResolveXamlEntity(targetTypeValue);
            if (resolvingResult != null && resolvingResult.IsXType())
            {
                IElement entity = resolvingResult.ExtractXTypeRef();
                if (entity != null)
                    targetTypeValue = entity;
            }
            return targetTypeValue;
        }
        /// <summary>
        /// Turns a DataContext value into a reference that can be resolved to a declaration. A
        /// value that is not a XAML entity is used only if it is itself a reference. For markup
        /// extensions the reference is taken from Binding Path, TemplateBinding Property, a Static
        /// or Dynamic resource key, an x:Static member or an x:Type type. An extracted entity that
        /// is not an IReferenceExpression yields null.
        /// </summary>
        IReferenceExpression ExtractDataContextReference(IElement dataContextValue)
        {
            XamlEntityResolvigResult resolvingResult = _Resolver.ResolveXamlEntity(dataContextValue);
            if (resolvingResult == null)
                return dataContextValue as IReferenceExpression;
            IElement entity = null;
            if (resolvingResult.IsBinding())
                entity = resolvingResult.ExtractValue(STR_Path);
            else if (resolvingResult.IsTemplateBinding())
                entity = resolvingResult.ExtractValue(STR_Property);
            else if (resolvingResult.IsStaticResource() || resolvingResult.IsDynamicResource())
                entity = resolvingResult.ExtractResourceKey();
            else if (resolvingResult.IsXStatic())
                entity = resolvingResult.ExtractXStaticMemberRef();
            else if (resolvingResult.IsXType())
                entity = resolvingResult.ExtractXTypeRef();
            if (entity != null)
                return entity as IReferenceExpression;

            // This is reached only when the value resolved as a XAML entity but no branch above
            // produced an entity. Element syntax that creates an object then supplies its
            // ObjectType.
            IObjectCreationExpression objCreation = dataContextValue as IObjectCreationExpression;
            if (objCreation != null)
                return objCreation.ObjectType;
            return null;
        }
        /// <summary>
        /// Checks that the entity has an initializer whose declaration's FullName equals
        /// propertyFullName. Because there is no active element, the position of the caret is never
        /// tested. With activeElement null, every early exit of CheckActiveContextIfNeed is skipped
        /// and the final test returns true.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool CheckActiveContext(XamlEntityResolvigResult resolvingResult, string propertyFullName)
        {
            return CheckActiveContextIfNeed(null, resolvingResult, propertyFullName, false, false);
        }
        /// <summary>
        /// Decides whether activeElement sits in the value of the attribute named propertyFullName
        /// on the entity. Unless onlyPropertyNecessarily is set, being the entity itself is enough.
        /// With possibleArgument set, being a positional argument of the entity is enough.
        /// Otherwise the active initializer must have an unqualified name. Its declaration must
        /// exist and match propertyFullName when that is given; null accepts any declared
        /// attribute. The caret must lie in the value, not in the name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool CheckActiveContextIfNeed(IElement activeElement, XamlEntityResolvigResult resolvingResult, string propertyFullName, bool onlyPropertyNecessarily, bool possibleArgument)
        {
            if (!onlyPropertyNecessarily && activeElement == resolvingResult.Entity)
                return true;
            if (possibleArgument)
                if (XamlResolvingHelper.IsXamlEntityArgument(resolvingResult.Entity as IWithArguments, activeElement))
                    return true;

            IElement initializer = null;
            IReferenceExpression initializerName = null;
            IElement initializerValue = null;
            if (activeElement != null)
            {
                // These three steps run only when there is an active element. Without one, the
                // attribute name falls back to propertyFullName itself.
                initializer = resolvingResult.GetActiveInitializer(activeElement);
                initializerName = XamlResolvingHelper.GetXamlPropertyInitializerLeftSide(initializer) as IReferenceExpression;
                // A left side that is not a reference, or one qualified through a Source, rejects
                // the position outright.
                if (initializerName == null || initializerName.Source != null)
                    return false;
                initializerValue = XamlResolvingHelper.GetXamlPropertyInitializerRightSide(initializer);
            }

            string currentPropertyName = initializerName != null ? initializerName.Name : propertyFullName;
            IElement currentPropertyDeclaration = resolvingResult.GetInitializerDeclaration(currentPropertyName);
            if (currentPropertyDeclaration == null || (propertyFullName != null && currentPropertyDeclaration.FullName != propertyFullName))
                return false;

            // When the caret is on the attribute name, or inside it, the answer is false, because
            // the context sought is for the value.
            if (initializerName != null)
                if (initializerName == activeElement || activeElement.IsParentedBy(initializerName))
                    return false;

            if (initializer != null && initializer == activeElement)
                return true;
            // An attribute with no value yet counts as a match, as does a caret on the value or
            // anywhere inside it.
            return initializerValue == null || initializerValue == activeElement || activeElement.IsParentedBy(initializerValue);
        }
        /// <summary>
        /// Confirms that the parent object holding a TargetType or DataType value is of a kind that
        /// declares the expected attribute. The accepted pairs are Setter with TargetName,
        /// ControlTemplate with TargetType, Style with TargetType, and DataTemplate with DataType.
        /// Any other object is rejected, and GetControlTemplateTargetContext keeps searching
        /// further up.
        /// </summary>
        bool CheckControlTemplateContext(XamlEntityResolvigResult resolvingResult)
        {
            if (resolvingResult.IsSetter())
                return CheckActiveContext(resolvingResult, "System.Windows.Setter.TargetName");
            if (resolvingResult.IsControlTemplate())
                return CheckActiveContext(resolvingResult, "System.Windows.Controls.ControlTemplate.TargetType");
            if (resolvingResult.IsStyle())
                return CheckActiveContext(resolvingResult, "System.Windows.Style.TargetType");
            if (resolvingResult.IsDataTemplate())
                return CheckActiveContext(resolvingResult, "System.Windows.DataTemplate.DataType");
            return false;
        }
        /// <summary>
        /// Returns the x:Name definitions when the entity refers to a named element: Binding
        /// ElementName, Setter TargetName, Trigger or EventTrigger SourceName, or x:Reference Name.
        /// The first four require the caret to be inside that attribute. x:Reference also accepts
        /// the entity itself or a positional argument. Any other kind gives null.
        /// </summary>
        IEnumerable<IElement> GetXNameContext(IElement activeElement, XamlEntityResolvigResult resolvingResult)
        {
            if (resolvingResult.IsBinding())
                return FindXNameDefinitions(activeElement, resolvingResult, "System.Windows.Data.Binding.ElementName", true, false);
            if (resolvingResult.IsSetter())
                return FindXNameDefinitions(activeElement, resolvingResult, "System.Windows.Setter.TargetName", true, false);
            if (resolvingResult.IsTrigger())
                return FindXNameDefinitions(activeElement, resolvingResult, "System.Windows.Trigger.SourceName", true, false);
            if (resolvingResult.IsEventTrigger())
                return FindXNameDefinitions(activeElement, resolvingResult, "System.Windows.EventTrigger.SourceName", true, false);
            if (resolvingResult.IsXReference())
                return FindXNameDefinitions(activeElement, resolvingResult, "System.Windows.Markup.Reference.Name", false, true);
            return null;
        }
        /// <summary>
        /// Definitions come from the members of the XAML class definition enclosing the entity when
        /// one is found. Otherwise they come from the snapshot that lookup returns. The result is
        /// null when neither exists or the position check fails.
        /// </summary>
        IEnumerable<IElement> FindXNameDefinitions(IElement activeElement, XamlEntityResolvigResult resolvingResult, string propertyFullName, bool onlyPropertyNecessarily, bool possibleArgument)
        {
            if (!CheckActiveContextIfNeed(activeElement, resolvingResult, propertyFullName, onlyPropertyNecessarily, possibleArgument))
                return null;
            IElementCollection snapshot;
            ITypeElement parentClassDefinition = XamlResolvingHelper.GetParentXamlClassDefinition(resolvingResult.Entity, out snapshot);
            if (parentClassDefinition != null)
                return FindXNameDefinitions((ICollection)parentClassDefinition.Members);
            if (snapshot != null)
                return FindXNameDefinitions((ICollection)snapshot);
            return null;
        }
        /// <summary>
        /// Lazily yields only field elements whose IsAspxTag flag is set, and skips every other
        /// entry. A null collection gives an empty sequence rather than null.
        /// </summary>
        IEnumerable<IElement> FindXNameDefinitions(ICollection snapshot)
        {
            if (snapshot == null)
                yield break;
            foreach (IElement element in snapshot)
            {
                IFieldElement fieldElement = element as IFieldElement;
                if (fieldElement != null && fieldElement.IsAspxTag)
                    yield return fieldElement;
            }
        }
        /// <summary>
        /// Serves a Binding with a Source attribute that matches Binding.Source. A StaticResource
        /// source resolves its key to a resource declaration and takes the created object's type.
        /// An x:Static source takes the member reference after namespace preparation. The
        /// dependency members of the type found for that reference are returned. Other source kinds
        /// give null.
        /// </summary>
        IEnumerable<IElement> GetBindingSourceContext(XamlEntityResolvigResult resolvingResult)
        {
            IElement source = resolvingResult.GetInitializerValue(STR_Source);
            if (source == null || !CheckActiveContext(resolvingResult, "System.Windows.Data.Binding.Source"))
                return null;
            XamlEntityResolvigResult sourceResolvingResult = _Resolver.ResolveXamlEntity(source);
            if (sourceResolvingResult == null)
                return null;
            IElement sourceElement = null;
            if (sourceResolvingResult.IsStaticResource())
            {
                XamlResourceHelper resourceHelper = new XamlResourceHelper(_Resolver);
                IElement resourceKey = sourceResolvingResult.ExtractResourceKey();
                // Keys for which NeedPrepareReferenceName is true are not looked up here, so
                // sourceElement stays null.
                if (!XamlNamespaceHelper.NeedPrepareReferenceName(resourceKey.Name))
                {
                    IObjectCreationExpression creationExpression = resourceHelper.FindResourceDeclarationByKey(sourceResolvingResult.Entity, resourceKey.Name) as IObjectCreationExpression;
                    if (creationExpression != null)
                        sourceElement = creationExpression.ObjectType;
                }
            }
            else if (sourceResolvingResult.IsXStatic())
            {
                IReferenceExpression typeName = sourceResolvingResult.ExtractXStaticMemberRef();
                typeName = XamlNamespaceHelper.PrepareXamlReferenceIfNeed(typeName);
                sourceElement = typeName;
            }
            ITypeElement sourceType = _Resolver.FindXamlControlDeclaration(sourceElement as IReferenceExpression) as ITypeElement;
            if (sourceType != null)
                return GetDependencyMemberEnumerator(sourceType);
            return null;
        }
        /// <summary>
        /// Serves entities whose members come from a style or template target. A Binding must carry
        /// RelativeSource. TemplateBinding goes straight to the target. Setter Property,
        /// EventSetter Event, Trigger Property and EventTrigger RoutedEvent must each be declared.
        /// If nothing applies, the result is null and GetMemberContext falls through to the data
        /// context.
        /// </summary>
        IEnumerable<IElement> GetControlTemplateContext(XamlEntityResolvigResult resolvingResult)
        {
            if (resolvingResult.IsBinding())
            {
                if (!CheckActiveContext(resolvingResult, "System.Windows.Data.Binding.RelativeSource"))
                    return null;
                return GetRelativeSourceContext(resolvingResult);
            }
            if (resolvingResult.IsTemplateBinding())
                return GetControlTemplateTargetContext(resolvingResult);
            if (resolvingResult.IsSetter())
            {
                if (!CheckActiveContext(resolvingResult, "System.Windows.Setter.Property"))
                    return null;
                return GetControlTemplateTargetContext(resolvingResult);
            }
            if (resolvingResult.IsEventSetter())
            {
                if (!CheckActiveContext(resolvingResult, "System.Windows.EventSetter.Event"))
                    return null;
                return GetControlTemplateTargetContext(resolvingResult);
            }
            if (resolvingResult.IsTrigger())
            {
                if (!CheckActiveContext(resolvingResult, "System.Windows.Trigger.Property"))
                    return null;
                return GetControlTemplateTargetContext(resolvingResult);
            }
            if (resolvingResult.IsEventTrigger())
            {
                if (!CheckActiveContext(resolvingResult, "System.Windows.EventTrigger.RoutedEvent"))
                    return null;
                return GetControlTemplateTargetContext(resolvingResult);
            }
            return null;
        }
        /// <summary>
        /// PreviousData, TemplatedParent and Self use the target type of the enclosing style or
        /// template. FindAncestor takes AncestorType, unwraps any x:Type and returns that type's
        /// dependency members. Any other mode, or a RelativeSource that does not resolve, gives
        /// null.
        /// </summary>
        IEnumerable<IElement> GetRelativeSourceContext(XamlEntityResolvigResult resolvingResult)
        {
            IElement relativeSource = resolvingResult.GetInitializerValue(STR_RelativeSource);
            XamlEntityResolvigResult relativeSourceResolvingResult = _Resolver.ResolveXamlEntity(relativeSource);
            if (relativeSourceResolvingResult == null)
                return null;
            RelativeSourceMode relativeSourceMode = relativeSourceResolvingResult.ExtractRelativeSourceMode();
            switch (relativeSourceMode)
            {
                case RelativeSourceMode.PreviousData:
                case RelativeSourceMode.TemplatedParent:
                case RelativeSourceMode.Self:
                    return GetControlTemplateTargetContext(resolvingResult);
                case RelativeSourceMode.FindAncestor:
                    IElement ancestorType = relativeSourceResolvingResult.ExtractValue(STR_AncestorType, 1);
                    ancestorType = ExtractFromXTypeIfNeed(ancestorType);
                    ITypeElement type = _Resolver.FindXamlControlDeclaration(ancestorType as IReferenceExpression) as ITypeElement;
                    if (type == null)
                        return null;
                    return GetDependencyMemberEnumerator(type);
            }
            return null;
        }
        /// <summary>
        /// Walks the parent list from its last entry to its first. Each object creation is resolved
        /// and its TargetType is read, with DataType as the fallback. The first value that
        /// CheckControlTemplateContext confirms is unwrapped from x:Type, and the loop stops there.
        /// For example, a Setter inside &lt;Style TargetType="{x:Type Button}"&gt; finds the Style,
        /// confirms Style.TargetType and returns Button's dependency members.
        /// </summary>
        IEnumerable<IElement> GetControlTemplateTargetContext(XamlEntityResolvigResult resolvingResult)
        {
            IElement targetTypeRef = null;
            List<IElement> parentContexts = GetParentsFromSnapshot(resolvingResult.Entity);
            if (parentContexts == null)
                return null;
            for (int i = parentContexts.Count - 1; i >= 0; i--)
            {
                IObjectCreationExpression objCreation = parentContexts[i] as IObjectCreationExpression;
                if (objCreation != null)
                {
                    XamlEntityResolvigResult resourceSource = _Resolver.ResolveXamlControlCreation(objCreation);
                    targetTypeRef = resourceSource != null ? resourceSource.GetInitializerValue(STR_TargetType) : null;
                    if (targetTypeRef == null)
                        targetTypeRef = resourceSource != null ? resourceSource.GetInitializerValue(STR_DataType) : null;
                    if (targetTypeRef != null && CheckControlTemplateContext(resourceSource))
                    {
                        targetTypeRef = ExtractFromXTypeIfNeed(targetTypeRef);
                        break;
                    }
                    // The value is cleared so that a rejected TargetType or DataType is not taken
                    // as the result once the loop ends without a match.
                    targetTypeRef = null;
                }
            }
            // The reference is prepared for its namespace before the declaration lookup. When no
            // parent matched, a null reference is passed along.
            targetTypeRef = XamlNamespaceHelper.PrepareXamlReferenceIfNeed(targetTypeRef as IReferenceExpression);
            ITypeElement targetType = _Resolver.FindXamlControlDeclaration(targetTypeRef as IReferenceExpression) as ITypeElement;
            if (targetType != null)
                return GetDependencyMemberEnumerator(targetType);
            return null;
        }
        /// <summary>
        /// The data context comes only from the nearest parent that sets DataContext, as found by
        /// GetParentingControlDataContext.
        /// </summary>
        IEnumerable<IElement> GetCurrentDataContext(XamlEntityResolvigResult resolvingResult)
        {
            IEnumerable<IElement> parentingContext = GetParentingControlDataContext(resolvingResult);
            if (parentingContext != null)
                return parentingContext;
            return null;
        }
        /// <summary>
        /// Reads the DataContext attribute of a created control. The result is null when the
        /// argument is not an object creation or does not resolve as one.
        /// </summary>
        IElement ExtractDataContextFromControlCreation(IObjectCreationExpression objCreation)
        {
            if (objCreation == null)
                return null;
            XamlEntityResolvigResult resourceSource = _Resolver.ResolveXamlControlCreation(objCreation);
            if (resourceSource == null)
                return null;
            return resourceSource.GetInitializerValue(STR_DataContext);
        }
        /// <summary>
        /// Applies to a method entry in the parent chain. The root class is taken from the
        /// x:Subclass directive, or from x:Class when there is no Subclass. The root control is
        /// resolved, and its DataContext attribute is read.
        /// </summary>
        IElement ExtractDataContextFromRootControl(IMethodElement initializeComponentMethod)
        {
            if (initializeComponentMethod == null)
                return null;
            ITypeReferenceExpression subclass = _Resolver.ExtractTypeRefFromXDirective(initializeComponentMethod, "Subclass");
            if (subclass == null)
                subclass = _Resolver.ExtractTypeRefFromXDirective(initializeComponentMethod, "Class");
            XamlEntityResolvigResult resourceSource = _Resolver.ResolveXamlRootControl(subclass);
            if (resourceSource == null)
                return null;
            return resourceSource.GetInitializerValue(STR_DataContext);
        }
        /// <summary>
        /// Scans the parent list from its last entry to its first. At each step it looks for a
        /// DataContext set on a control creation, then on the root method. The first value found
        /// wins. That value is reduced to a reference and resolved to a declaration. A type
        /// declaration gives its members directly. A dependency member, property or object creation
        /// gives its type's members, including those of its base types.
        /// </summary>
        IEnumerable<IElement> GetParentingControlDataContext(XamlEntityResolvigResult resolvingResult)
        {
            IElement dataContextValue = null;
            List<IElement> parentContexts = GetParentsFromSnapshot(resolvingResult.Entity);
            if (parentContexts == null)
                return null;
            for (int i = parentContexts.Count - 1; i >= 0; i--)
            {
                dataContextValue = ExtractDataContextFromControlCreation(parentContexts[i] as IObjectCreationExpression);
                if (dataContextValue != null)
                    break;
                dataContextValue = ExtractDataContextFromRootControl(parentContexts[i] as IMethodElement);
                if (dataContextValue != null)
                    break;
            }
            IReferenceExpression dataContextReference = ExtractDataContextReference(dataContextValue);
            IElement dataContextTypeDeclaration = _Resolver.FindFirstElementDeclaration(dataContextReference);
            if (dataContextTypeDeclaration is ITypeElement)
                return GetMembersEnumerator(dataContextTypeDeclaration as ITypeElement, true);
            ITypeReferenceExpression dataContextType = null;
            // The three casts run in sequence, so when a declaration matches more than one, the
            // last matching cast decides dataContextType.
            IDependencyMember dependencyMemeber = dataContextTypeDeclaration as IDependencyMember;
            if (dependencyMemeber != null)
                dataContextType = dependencyMemeber.MemberType;
            IPropertyElement propertyElement = dataContextTypeDeclaration as IPropertyElement;
            if (propertyElement != null)
                dataContextType = propertyElement.Type;
            IObjectCreationExpression objCreation = dataContextTypeDeclaration as IObjectCreationExpression;
            if (objCreation != null)
                dataContextType = objCreation.ObjectType;
            ITypeElement dataContextDef = dataContextType != null ? dataContextType.GetDeclaration(false) as ITypeElement : null;
            if (dataContextDef == null)
                return null;
            return GetMembersEnumerator(dataContextDef, true);
        }
        /// <summary>
        /// Narrows a property context along a dotted Binding path. An unqualified reference, or a
        /// non-reference, gets the whole context. Otherwise the qualifier is resolved first by
        /// recursion. The qualifier's last segment is then found, and the properties of its type
        /// are returned. For Path=Customer.Address.City with the caret on City, "Customer" is found
        /// in the original context. "Address" is found among Customer's properties, and City
        /// receives Address's properties.
        /// </summary>
        IEnumerable<IElement> GetBindingPathContext(IEnumerable<IElement> propertyContext, IElement activeElement)
        {
            if (propertyContext == null)
                return null;
            IReferenceExpression activeReference = activeElement as IReferenceExpression;
            if (activeReference == null)
                return propertyContext;
            if (activeReference.Source == null)
                return propertyContext;
            propertyContext = GetBindingPathContext(propertyContext, activeReference.Source);
            IElement subProperty = FindInContext(propertyContext, activeReference.Source.Name);
            IDependencyPropertyElement dependencyProperty = subProperty as IDependencyPropertyElement;
            // A dependency property supplies its type through MemberType, and a plain property
            // through Type. A segment that is neither of these gives null.
            if (dependencyProperty != null && dependencyProperty.MemberType != null)
            {
                IEnumerable<IElement> typePropertyContext = GetDependencyMemberEnumerator(dependencyProperty.MemberType.GetDeclaration() as ITypeElement);
                if (typePropertyContext == null)
                    return null;
                return FilterProperties(typePropertyContext);
            }
            IPropertyElement property = subProperty as IPropertyElement;
            if (property != null && property.Type != null)
            {
                IEnumerable<IElement> typePropertyContext = GetDependencyMemberEnumerator(property.Type.GetDeclaration() as ITypeElement);
                if (typePropertyContext == null)
                    return null;
                return FilterProperties(typePropertyContext);
            }
            return null;
        }
        /// <summary>
        /// Chooses the attribute whose member list fits the entity kind. Binding Path and Setter
        /// Property also get dotted-path narrowing. Binding and TemplateBinding allow positional
        /// arguments. When IsControlCreation is false, a caret on the entity itself is accepted
        /// too. Trigger and the event kinds require the caret to be inside their attribute.
        /// EventSetter and EventTrigger get events, and the other kinds get properties.
        /// </summary>
        IEnumerable<IElement> GetPropertyContext(IElement activeElement, XamlEntityResolvigResult resolvingResult)
        {
            if (resolvingResult.IsBinding())
            {
                IEnumerable<IElement> result = GetPropertyContext(activeElement, resolvingResult, "System.Windows.Data.Binding.Path", resolvingResult.IsControlCreation, true);
                return GetBindingPathContext(result, activeElement);
            }
            if (resolvingResult.IsTemplateBinding())
                return GetPropertyContext(activeElement, resolvingResult, "System.Windows.TemplateBindingExtension.Property", resolvingResult.IsControlCreation, true);
            if (resolvingResult.IsSetter())
            {
                IEnumerable<IElement> result = GetPropertyContext(activeElement, resolvingResult, "System.Windows.Setter.Property", true, false);
                return GetBindingPathContext(result, activeElement);
            }
            if (resolvingResult.IsTrigger())
                return GetPropertyContext(activeElement, resolvingResult, "System.Windows.Trigger.Property", true, false);
            if (resolvingResult.IsEventSetter())
                return GetEventContext(activeElement, resolvingResult, "System.Windows.EventSetter.Event");
            if (resolvingResult.IsEventTrigger())
                return GetEventContext(activeElement, resolvingResult, "System.Windows.EventTrigger.RoutedEvent");
            return null;
        }
        /// <summary>
        /// The fallback context is the class that encloses the entity, including its dependency
        /// members and its ordinary members.
        /// </summary>
        IEnumerable<IElement> GetMemberContextFromRootControl(XamlEntityResolvigResult resolvingResult)
        {
            IElement activeElement = resolvingResult.Entity;
            ITypeElement parentControl = activeElement.GetParent(LanguageElementType.Class) as ITypeElement;
            if (parentControl == null)
                return null;
            return GetDependencyMemberEnumerator(parentControl);
        }
        /// <summary>
        /// Keeps routed events and ordinary events. A null input gives an empty sequence, not null,
        /// so a caller that checks for null still sees a result.
        /// </summary>
        public IEnumerable<IElement> FilterEvents(IEnumerable<IElement> context)
        {
            if (context == null)
                yield break;
            foreach (IElement element in context)
            {
                if (element is IRoutedEventElement)
                    yield return element;
                else if (element is IEventElement)
                    yield return element;
            }
        }
        /// <summary>
        /// Keeps dependency property elements, plain properties, and fields that
        /// XamlDependencyHelper.IsDependencyMember accepts. Like FilterEvents, it returns a
        /// non-null sequence even when nothing matches.
        /// </summary>
        public IEnumerable<IElement> FilterProperties(IEnumerable<IElement> context)
        {
            if (context == null)
                yield break;
            foreach (IElement element in context)
            {
                if (element is IDependencyPropertyElement)
                    yield return element;
                else if (element is IPropertyElement)
                    yield return element;
                else
                {
                    IFieldElement fieldElement = element as IFieldElement;
                    if (fieldElement != null && XamlDependencyHelper.IsDependencyMember(fieldElement))
                        yield return element;
                }
            }
        }
        IEnumerable<IElement> GetPropertyContext(IElement activeElement, XamlEntityResolvigResult resolvingResult, string propertyFullName, bool onlyPropertyNecessarily, bool possibleArgument)
        {
            // Filtering runs only on a non-null member context, so null still means that no source
            // applied.
            IEnumerable<IElement> context = GetMemberContext(activeElement, resolvingResult, propertyFullName, onlyPropertyNecessarily, possibleArgument);
            if (context != null)
                context = FilterProperties(context);
            return context;
        }
        IEnumerable<IElement> GetEventContext(IElement activeElement, XamlEntityResolvigResult resolvingResult, string propertyFullName)
        {
            // Event contexts always require the caret to be inside the named attribute and never
            // accept positional arguments.
            IEnumerable<IElement> context = GetMemberContext(activeElement, resolvingResult, propertyFullName, true, false);
            if (context != null)
                context = FilterEvents(context);
            return context;
        }
        /// <summary>
        /// Returns the member list from the first source that applies, in a fixed order of
        /// precedence. The sources are an x:Name target, then Binding.Source, then a style or
        /// template target, then the inherited DataContext, and last the enclosing class.
        /// </summary>
        IEnumerable<IElement> GetMemberContext(IElement activeElement, XamlEntityResolvigResult resolvingResult, string propertyFullName, bool onlyPropertyNecessarily, bool possibleArgument)
        {
            if (!CheckActiveContextIfNeed(activeElement, resolvingResult, propertyFullName, onlyPropertyNecessarily, possibleArgument))
                return null;

            // The named-element check runs without an active element, so it only tests that the
            // attribute naming the element exists. If it does, its result is returned even when it
            // is null, and the later sources are not tried.
            IEnumerable<IElement> xNameContext = GetXNameContext(null, resolvingResult);
            if (xNameContext != null)
                return GetMemberContextFormXName(resolvingResult, xNameContext);

            IEnumerable<IElement> result = GetBindingSourceContext(resolvingResult);
            if (result != null)
                return result;

            result = GetControlTemplateContext(resolvingResult);
            if (result != null)
                return result;

            result = GetCurrentDataContext(resolvingResult);
            if (result != null)
                return result;

            result = GetMemberContextFromRootControl(resolvingResult);
            if (result != null)
                return result;

            return null;
        }
        /// <summary>
        /// Finds the x:Name field named by ElementName, TargetName or SourceName and returns the
        /// members of that field's declared type. For example, ElementName=slider with a field
        /// slider of type Slider yields Slider's dependency and ordinary members. It gives null
        /// when the name, the field, its type or the declaration is missing.
        /// </summary>
        private IEnumerable<IElement> GetMemberContextFormXName(XamlEntityResolvigResult resolvingResult, IEnumerable<IElement> xNameContext)
        {
            IElement xNameReference = GetXNameReference(resolvingResult);
            if (xNameReference == null)
                return null;
            IFieldElement namedField = FindInContext(xNameContext, xNameReference.Name) as IFieldElement;
            if (namedField == null || namedField.Type == null)
                return null;
            ITypeElement namedType = _Resolver.FindXamlControlDeclaration(namedField.Type as IReferenceExpression) as ITypeElement;
            if (namedType != null)
                return GetDependencyMemberEnumerator(namedType);
            return null;
        }
        /// <summary>
        /// For metadata types, every member of the type and its base types is scanned, and only
        /// IDependencyMember entries are kept.
        /// </summary>
        IEnumerable<IElement> GetMetadataDependencyMemberEnumerator(ITypeElement type)
        {
            foreach (IElement dependencyMember in GetMembersEnumerator(type, true))
            {
                if (dependencyMember is IDependencyMember)
                    yield return dependencyMember;
            }
        }
        /// <summary>
        /// For source types, each resolved dependency property becomes a
        /// LiteDependencyPropertyElement. It is named by the dictionary key, wraps the field of
        /// that name and is parented to the type. Entries whose info is not IDependencyPropertyInfo
        /// are skipped. After that come the base type's dependency members, found recursively
        /// without its ordinary members.
        /// </summary>
        IEnumerable<IElement> GetSourceDependencyMemberEnumerator(ITypeElement type)
        {
            Dictionary<string, IDependencyInfo> dependencyMembers = XamlDependencyHelper.GetResolvedDependencyMembers(type);
            foreach (KeyValuePair<string, IDependencyInfo> item in dependencyMembers)
            {
                IFieldElement member = type.FindMember(item.Key) as IFieldElement;
                if (item.Value is IDependencyPropertyInfo)
                {
                    LiteDependencyPropertyElement dependencyProperty = new LiteDependencyPropertyElement(member, (IDependencyPropertyInfo)item.Value);
                    dependencyProperty.Name = item.Key;
                    dependencyProperty.SetParent(type);
                    yield return dependencyProperty;
                }
            }
            IEnumerable<IElement> baseTypeMembers = GetDependencyMemberEnumerator(type.GetBaseType(), false);
            if (baseTypeMembers == null)
                yield break;
            foreach (IElement baseMember in baseTypeMembers)
                yield return baseMember;
        }
        /// <summary>
        /// This includes ordinary members, so callers get dependency members first and then the
        /// rest of the type's members.
        /// </summary>
        public IEnumerable<IElement> GetDependencyMemberEnumerator(ITypeElement type)
        {
            return GetDependencyMemberEnumerator(type, true);
        }
        /// <summary>
        /// First the dependency members of the type and its bases are yielded, using metadata or
        /// source handling depending on the type. When enumerateNonDependencyMembers is set, all
        /// other members of the type and its base types follow. IDependencyMember entries are
        /// skipped so that they are not yielded twice. A null type gives an empty sequence.
        /// </summary>
        IEnumerable<IElement> GetDependencyMemberEnumerator(ITypeElement type, bool enumerateNonDependencyMembers)
        {
            if (type == null)
                yield break;
            IEnumerable<IElement> dependencyMembers = type is IMetaDataElement ? GetMetadataDependencyMemberEnumerator(type) : GetSourceDependencyMemberEnumerator(type);
            foreach (IElement member in dependencyMembers)
                yield return member;
            if (!enumerateNonDependencyMembers)
                yield break;
            foreach (IElement member in GetMembersEnumerator(type, true))
                if (!(member is IDependencyMember))
                    yield return member;
        }
        /// <summary>
        /// An enum's values come only from its own members; base types are not scanned.
        /// </summary>
        IEnumerable<IElement> GetEnumEnumerator(ITypeElement type)
        {
            return GetMembersEnumerator(type, false);
        }
        /// <summary>
        /// Yields the methods declared on parentType itself, not on its base types, that
        /// MatchDelegateFilter accepts for the delegate type.
        /// </summary>
        IEnumerable<IElement> GetEventHandlerEnumerator(ITypeElement delegateType, ITypeElement parentType)
        {
            MatchDelegateFilter filter = new MatchDelegateFilter(_Resolver, delegateType as IDelegateElement);
            foreach (IElement method in GetMembersEnumerator(parentType, false))
            {
                IMethodElement methodElement = method as IMethodElement;
                if (methodElement == null)
                    continue;
                if (!filter.Apply(methodElement))
                    continue;
                yield return methodElement;
            }
        }
        /// <summary>
        /// Handler candidates come from the class enclosing the entity. The result is null when the
        /// entity is not inside a class.
        /// </summary>
        IEnumerable<IElement> GetEventHandlerEnumeratorFromRootControl(ITypeElement delegateType, XamlEntityResolvigResult resolvingResult)
        {
            ITypeElement parentControl = resolvingResult.Entity.GetParent(LanguageElementType.Class) as ITypeElement;
            if (parentControl == null)
                return null;
            return GetEventHandlerEnumerator(delegateType, parentControl);
        }
        /// <summary>
        /// Yields the type's own members first, then recurses into its base type when asked to. The
        /// walk ends at a null type, or at a type whose Members is null. The bases of that type are
        /// not visited either.
        /// </summary>
        IEnumerable<IElement> GetMembersEnumerator(ITypeElement type, bool enumerateBaseTypes)
        {
            if (type == null || type.Members == null)
                yield break;
            foreach (IElement member in type.Members)
                yield return member;
            if (!enumerateBaseTypes)
                yield break;
            ITypeElement baseType = type.GetBaseType();
            foreach (IElement member in GetMembersEnumerator(baseType, enumerateBaseTypes))
                yield return member;
        }
        /// <summary>
        /// The value attribute depends on the kind: Setter and Trigger use Value, and EventSetter
        /// uses Handler. For other kinds a null name is passed, which accepts any declared
        /// attribute in the position check.
        /// </summary>
        IEnumerable<IElement> GetValueContext(IElement activeElement, XamlEntityResolvigResult resolvingResult)
        {
            if (resolvingResult.IsSetter())
                return GetValueContext(activeElement, resolvingResult, "System.Windows.Setter.Value");
            if (resolvingResult.IsTrigger())
                return GetValueContext(activeElement, resolvingResult, "System.Windows.Trigger.Value");
            if (resolvingResult.IsEventSetter())
                return GetValueContext(activeElement, resolvingResult, "System.Windows.EventSetter.Handler");
            return GetValueContext(activeElement, resolvingResult, null);
        }
        /// <summary>
        /// After confirming that the caret is in the value attribute, the member list is computed
        /// with a null active element. This list is for the entity's Property or Event attribute
        /// rather than for the caret. GetValueContextFormProperty then narrows it to values.
        /// </summary>
        IEnumerable<IElement> GetValueContext(IElement activeElement, XamlEntityResolvigResult resolvingResult, string propertyFullName)
        {
            if (!CheckActiveContextIfNeed(activeElement, resolvingResult, propertyFullName, true, false))
                return null;
            IEnumerable<IElement> context = GetPropertyContext(null, resolvingResult);
            if (context != null)
                return GetValueContextFormProperty(resolvingResult, context);
            return null;
        }
        /// <summary>
        /// Looks up the member named by Property or Event and takes its type from Type, or from
        /// MemberType for a dependency member. An enum type yields its values. A delegate type
        /// yields matching handler methods from the enclosing class. For example, Setter
        /// Property="HorizontalAlignment" offers that enum's members as values. Any other type
        /// gives null.
        /// </summary>
        IEnumerable<IElement> GetValueContextFormProperty(XamlEntityResolvigResult resolvingResult, IEnumerable<IElement> propertyContext)
        {
            IElement propertyReference = GetPropertyReference(resolvingResult);
            if (propertyReference == null)
                return null;
            IElement property = FindInContext(propertyContext, propertyReference.Name);
            if (property == null)
                return null;
            ITypeElement propretyType = null;
            IPropertyElement propertyElement = property as IPropertyElement;
            if (propertyElement != null && propertyElement.Type != null)
                propretyType = propertyElement.Type.GetDeclaration() as ITypeElement;
            else if (property is IDependencyMember)
                propretyType = ((IDependencyMember)property).MemberType.GetDeclaration(false) as ITypeElement;
            if (propretyType == null)
                return null;
            if (propretyType.ElementType == LanguageElementType.Enum)
                return GetEnumEnumerator(propretyType);
            if (propretyType.ElementType == LanguageElementType.Delegate)
                return GetEventHandlerEnumeratorFromRootControl(propretyType, resolvingResult);
            return null;
        }
        /// <summary>
        /// Returns null when either argument is null. After that it takes the first non-null result
        /// among named-element, property and value contexts. The last fallback is a qualified
        /// reference such as Button.Background. The qualifier's type supplies all its members,
        /// including those of base types, and they are limited to properties inside a Setter's
        /// Property attribute.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<IElement> ResolveContext(IElement activeElement, XamlEntityResolvigResult resolvingResult)
        {
            if (activeElement == null || resolvingResult == null)
                return null;
            IEnumerable<IElement> result = GetXNameContext(activeElement, resolvingResult);
            if (result != null)
                return result;
            result = GetPropertyContext(activeElement, resolvingResult);
            if (result != null)
                return result;
            result = GetValueContext(activeElement, resolvingResult);
            if (result != null)
                return result;

            IReferenceExpression activeReference = activeElement as IReferenceExpression;
            if (activeReference != null && activeReference.Source != null)
            {
                ITypeElement activeType = _Resolver.FindXamlControlDeclaration(activeReference.Source as IReferenceExpression) as ITypeElement;
                result = GetMembersEnumerator(activeType, true);
                if (resolvingResult.IsSetter() && CheckActiveContext(resolvingResult, "System.Windows.Setter.Property"))
                    return FilterProperties(result);
                return result;
            }
            return null;
        }
        /// <summary>
        /// XamlResolvingHelper finds the XAML entity around the caret and the property initializer
        /// there. That initializer, rather than activeElement, is passed on as the active element.
        /// </summary>
        public IEnumerable<IElement> ResolveContext(IElement activeElement, SourcePoint caret)
        {
            IElement currentPropertyInitializer;
            XamlEntityResolvigResult resolvingResult = XamlResolvingHelper.ResolveParentXamlEntity(_Resolver, activeElement, caret, out currentPropertyInitializer);
            return ResolveContext(currentPropertyInitializer, resolvingResult);
        }
        /// <summary>
        /// Returns the first element whose name matches. A dependency member is matched by its
        /// RegisteredName, so a field registered as "Background" answers to "Background". A
        /// matching dependency property key is skipped. A dependency member whose registered name
        /// differs can still match by its own Name. A null context or empty name gives null.
        /// </summary>
        public IElement FindInContext(IEnumerable<IElement> context, string name)
        {
            if (context == null || string.IsNullOrEmpty(name))
                return null;
            foreach (IElement element in context)
            {
                IDependencyMember dependencyMember = element as IDependencyMember;
                if (dependencyMember != null && dependencyMember.RegisteredName == name)
                {
                    if (dependencyMember is IDependencyPropertyElement && ((IDependencyPropertyElement)dependencyMember).IsPropertyKey)
                        continue;
                    return element;
                }
                if (element.Name == name)
                    return element;
            }
            return null;
        }
    }
}
