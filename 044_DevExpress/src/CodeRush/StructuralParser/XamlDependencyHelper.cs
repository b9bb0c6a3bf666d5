/*
 * Builds, for one type, a map from dependency-member field names to descriptions of WPF dependency
 * properties and routed events, by reading how those fields are registered in source.
 * ResolveDependencyMembers first visits the initializers of static fields typed
 * DependencyProperty, DependencyPropertyKey or RoutedEvent, then the direct statements of the
 * static constructor. Each registration call is classified by its method name and declaring type,
 * and its entry is fetched or created in the shared _Result dictionary. The entry is then filled
 * from a related property, then from the call's arguments, then from any PropertyMetadata default
 * value, in that order. GetResolvedDependencyMembers caches each type's map, and
 * FindDependencyMember wraps entries as lite elements for predicate lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser {
    public class XamlDependencyHelper {
        /// <summary>
        /// Keyed by field name, or for OverrideMetadata calls made as statements by the name of the
        /// call's source. Every Prepare method of one instance writes here, and this same
        /// dictionary is returned as the resolved map, so a new helper is created for each type
        /// resolved.
        /// </summary>
        private Dictionary<string, IDependencyInfo> _Result = new Dictionary<string, IDependencyInfo>();

        /// <summary>
        /// A parameter of the called method with this type is taken as the default-value slot when
        /// no PropertyMetadata parameter comes before it.
        /// </summary>
        private const string STR_SystemObject = "System.Object";
        /// <summary>
        /// Parameter name matched both on registration methods and on PropertyMetadata constructors
        /// to locate the default value argument.
        /// </summary>
        private const string STR_defaultValue = "defaultValue";

        /// <summary>
        /// Method names accepted by IsPossibleRegistrationCall as a filter before a method
        /// reference is resolved; the name alone does not decide the kind, because the declaring
        /// type is checked afterwards.
        /// </summary>
        public const string STR_AddOwner = "AddOwner";
        public const string STR_OverrideMetadata = "OverrideMetadata";
        public const string STR_Register = "Register";
        public const string STR_RegisterAttached = "RegisterAttached";
        public const string STR_RegisterReadOnly = "RegisterReadOnly";
        public const string STR_RegisterAttachedReadOnly = "RegisterAttachedReadOnly";
        public const string STR_RegisterProperty = "RegisterProperty";
        public const string STR_RegisterReadOnlyProperty = "RegisterReadOnlyProperty";
        public const string STR_RegisterAttachedProperty = "RegisterAttachedProperty";
        public const string STR_RegisterRoutedEvent = "RegisterRoutedEvent";

        /// <summary>
        /// Full names of the alternate registration helper types; calls on them are matched by
        /// method name plus these type names.
        /// </summary>
        public const string STR_XpfDependencyPropertyManager = "DevExpress.Xpf.Utils.DependencyPropertyManager";
        public const string STR_XpfDependencyPropertyHelper = "DevExpress.Xpf.Core.Native.DependencyPropertyHelper";

        /// <summary>
        /// Full type names compared against resolved declarations; IsDependencyMember also accepts
        /// System.Windows.RoutedEvent, written inline there.
        /// </summary>
        public const string STR_DependencyProperty = "System.Windows.DependencyProperty";
        public const string STR_DependencyPropertyKey = "System.Windows.DependencyPropertyKey";
        public const string STR_PropertyMetadata = "System.Windows.PropertyMetadata";
        public const string STR_Animatable = "System.Windows.Media.Animation.Animatable";
        public const string STR_EventManager = "System.Windows.EventManager";

        /// <summary>
        /// Sets the flags of a freshly created entry from the registration kind. Each registering
        /// kind writes all six flags, while AddOwner and OverrideMetadata set only their own flag
        /// and leave the rest as created; kinds not listed, such as None, change nothing. It runs
        /// only from RequestPropInfo on creation, so a second registration under the same name
        /// keeps the first flags.
        /// </summary>
        private void SetFlags(IDependencyPropertyInfo info, DependencyRegisterType regType) {
            switch(regType) {
                case DependencyRegisterType.DependencyRegister:
                case DependencyRegisterType.XpfDependencyRegister:
                    info.IsReadonly = false;
                    info.IsAttached = false;
                    info.IsPropertyKey = false;
                    info.IsAnimatable = false;
                    info.IsAddOwner = false;
                    info.IsOverrideMetadata = false;
                    break;
                case DependencyRegisterType.DependencyRegisterAttached:
                case DependencyRegisterType.XpfDependencyRegisterAttached:
                    info.IsReadonly = false;
                    info.IsAttached = true;
                    info.IsPropertyKey = false;
                    info.IsAnimatable = false;
                    info.IsAddOwner = false;
                    info.IsOverrideMetadata = false;
                    break;
                case DependencyRegisterType.DependencyRegisterReadOnly:
                case DependencyRegisterType.XpfDependencyRegisterReadOnly:
                    info.IsReadonly = true;
                    info.IsAttached = false;
                    // A key is recorded only for the System.Windows RegisterReadOnly form; the
                    // read-only helper form sets IsReadonly but not IsPropertyKey, so
                    // PrepareElementReferenceExpression will not treat its field as a key.
                    info.IsPropertyKey = regType == DependencyRegisterType.DependencyRegisterReadOnly;
                    info.IsAnimatable = false;
                    info.IsAddOwner = false;
                    info.IsOverrideMetadata = false;
                    break;
                case DependencyRegisterType.DependencyRegisterAttachedReadOnly:
                    info.IsReadonly = true;
                    info.IsAttached = true;
                    info.IsPropertyKey = true;
                    info.IsAnimatable = false;
                    info.IsAddOwner = false;
                    info.IsOverrideMetadata = false;
                    break;
                case DependencyRegisterType.AnimatableRegisterProperty:
                    info.IsReadonly = false;
                    info.IsAttached = false;
                    info.IsPropertyKey = false;
                    info.IsAnimatable = true;
                    info.IsAddOwner = false;
                    info.IsOverrideMetadata = false;
                    break;
                case DependencyRegisterType.DependencyAddOwner:
                    info.IsAddOwner = true;
                    break;
                case DependencyRegisterType.DependencyOverrideMetadata:
                    info.IsOverrideMetadata = true;
                    break;
            }
        }

        private void SetFlags(IRoutedEventInfo info, DependencyRegisterType regType) {}

        /// <summary>
        /// Get-or-create by field name: an existing entry is returned unchanged and regType is
        /// ignored, so later passes only overwrite the values they assign. Example: a field
        /// registered in its initializer and assigned again in the static constructor shares one
        /// entry.
        /// </summary>
        private IDependencyPropertyInfo RequestPropInfo(string name, DependencyRegisterType regType) {
            IDependencyInfo info;
            if(_Result.TryGetValue(name, out info)) return (IDependencyPropertyInfo)info;
            info = new DependencyPropertyInfo() { PropertyName=name };
            SetFlags((IDependencyPropertyInfo)info, regType);
            _Result.Add(name, info);
            return (IDependencyPropertyInfo)info;
        }

        /// <summary>
        /// Same get-or-create by name as RequestPropInfo, producing a RoutedEventInfo whose
        /// EventName is the field name.
        /// </summary>
        private IRoutedEventInfo RequestEventInfo(string name, DependencyRegisterType regType) {
            IDependencyInfo info;
            if(_Result.TryGetValue(name, out info)) return (IRoutedEventInfo)info;
            info = new RoutedEventInfo() { EventName=name };
            _Result.Add(name, info);
            SetFlags((IRoutedEventInfo)info, regType);
            return (IRoutedEventInfo)info;
        }

        /// <summary>
        /// True only for a static field whose declared type resolves to DependencyProperty,
        /// DependencyPropertyKey or RoutedEvent; null fields, fields without a type and instance
        /// fields are rejected. Used both to pick fields with initializers and to accept
        /// assignments in the static constructor.
        /// </summary>
        public static bool IsDependencyMember(IFieldElement field) {
            if(field==null || field.Type==null || !field.IsStatic) return false;
            ITypeElement type = field.Type.GetDeclaration() as ITypeElement;
            return type!=null && (type.FullName==STR_DependencyProperty || type.FullName==STR_DependencyPropertyKey || type.FullName=="System.Windows.RoutedEvent");
        }

        /// <summary>
        /// Lazily yields the qualifying fields in member order, which is the order in which their
        /// initializers are processed.
        /// </summary>
        private IEnumerable<IFieldElement> GetDependencyMembers(ITypeElement context) {
            foreach(IElement element in context.Members) {
                IFieldElement field = element as IFieldElement;
                if(IsDependencyMember(field)) yield return field;
            }
        }

        /// <summary>
        /// Walks the base-type chain through GetBaseType until a type with the given full name is
        /// found or the chain ends in null. Example: a class deriving from
        /// FrameworkPropertyMetadata matches System.Windows.PropertyMetadata after climbing its
        /// ancestors.
        /// </summary>
        private bool CanCast(ITypeElement type, string ancestorName) {
            if(type==null) return false;
            if(type.FullName==ancestorName) return true;
            ITypeElement baseType = type.GetBaseType();
            return CanCast(baseType, ancestorName);
        }

        /// <summary>
        /// Name check on the unresolved method reference; a match only means the declaration is
        /// worth resolving.
        /// </summary>
        public static bool IsPossibleRegistrationCall(string name) {
            switch(name) {
                case STR_Register:
                case STR_RegisterAttached:
                case STR_RegisterReadOnly:
                case STR_RegisterAttachedReadOnly:
                case STR_RegisterProperty:
                case STR_RegisterReadOnlyProperty:
                case STR_RegisterAttachedProperty:
                case STR_AddOwner:
                case STR_OverrideMetadata:
                case STR_RegisterRoutedEvent:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Each Is... predicate matches one registration form by method name and the full name of
        /// its declaring type, returning false when the method or its parent type is null.
        /// Overloads are not told apart here; argument positions are read later from the call.
        /// </summary>
        public static bool IsDependencyRegister(IMethodElement method) {
            if(method==null || method.ParentType==null) return false;
            return method.Name==STR_Register && method.ParentType.FullName==STR_DependencyProperty;
        }

        public static bool IsDependencyRegisterAttached(IMethodElement method) {
            if(method==null || method.ParentType==null) return false;
            return method.Name==STR_RegisterAttached && method.ParentType.FullName==STR_DependencyProperty;
        }

        public static bool IsDependencyRegisterReadOnly(IMethodElement method) {
            if(method==null || method.ParentType==null) return false;
            return method.Name==STR_RegisterReadOnly && method.ParentType.FullName==STR_DependencyProperty;
        }

        public static bool IsDependencyRegisterAttachedReadOnly(IMethodElement method) {
            if(method==null || method.ParentType==null) return false;
            return method.Name==STR_RegisterAttachedReadOnly && method.ParentType.FullName==STR_DependencyProperty;
        }

        public static bool IsAnimatableRegisterProperty(IMethodElement method) {
            if(method == null || method.ParentType == null) return false;
            return method.Name == STR_RegisterProperty && method.ParentType.FullName == STR_Animatable;
        }

        public static bool IsEventManagerRegisterRoutedEvent(IMethodElement method) {
            if(method==null || method.ParentType==null) return false;
            return method.Name==STR_RegisterRoutedEvent && method.ParentType.FullName==STR_EventManager;
        }

        public static bool IsXpfDependencyPropertyManagerRegister(IMethodElement method) {
            if(method==null || method.ParentType==null) return false;
            return method.Name==STR_Register && method.ParentType.FullName==STR_XpfDependencyPropertyManager;
        }

        public static bool IsXpfDependencyPropertyManagerRegisterAttached(IMethodElement method) {
            if(method==null || method.ParentType==null) return false;
            return method.Name==STR_RegisterAttached && method.ParentType.FullName==STR_XpfDependencyPropertyManager;
        }

        public static bool IsXpfDependencyPropertyHelperRegisterProperty(IMethodElement method) {
            if(method==null || method.ParentType==null) return false;
            return method.Name==STR_RegisterProperty && method.ParentType.FullName==STR_XpfDependencyPropertyHelper;
        }

        public static bool IsXpfDependencyPropertyHelperRegisterAttachedProperty(IMethodElement method) {
            if(method==null || method.ParentType==null) return false;
            return method.Name==STR_RegisterAttachedProperty && method.ParentType.FullName==STR_XpfDependencyPropertyHelper;
        }

        public static bool IsXpfDependencyPropertyHelperRegisterReadOnlyProperty(IMethodElement method) {
            if(method==null || method.ParentType==null) return false;
            return method.Name==STR_RegisterReadOnlyProperty && method.ParentType.FullName==STR_XpfDependencyPropertyHelper;
        }

        public static bool IsDependencyAddOwner(IMethodElement method) {
            if(method==null || method.ParentType==null) return false;
            return method.Name==STR_AddOwner && method.ParentType.FullName==STR_DependencyProperty;
        }

        public static bool IsDependencyOverrideMetadata(IMethodElement method) {
            if(method==null || method.ParentType==null) return false;
            return method.Name==STR_OverrideMetadata && method.ParentType.FullName==STR_DependencyProperty;
        }

        /// <summary>
        /// Resolves the called method and maps it to a registration kind, returning the fetched or
        /// created entry for fieldName. regType stays None and the result is null when the
        /// reference is null, its name is not a registration name, the declaration is not a method,
        /// or no predicate matches. The name and type pairs tested are all distinct, so at most one
        /// predicate matches and the order of the checks does not change the result.
        /// </summary>
        private IDependencyInfo PrepareMethodReference(string fieldName, IMethodReferenceExpression methodRef, out DependencyRegisterType regType, out IMethodElement method) {
            regType = DependencyRegisterType.None;
            method = methodRef!=null && IsPossibleRegistrationCall(methodRef.Name) ? methodRef.GetDeclaration(false) as IMethodElement : null;
            if(method==null) return null;

            // The manager's Register and RegisterAttached are classified as the standard kinds, so
            // their arguments are later read as name, typeof property type and typeof owner type.
            if(IsXpfDependencyPropertyManagerRegister(method)) return RequestPropInfo(fieldName, regType = DependencyRegisterType.DependencyRegister);
            if(IsXpfDependencyPropertyManagerRegisterAttached(method)) return RequestPropInfo(fieldName, regType = DependencyRegisterType.DependencyRegisterAttached);
            if(IsXpfDependencyPropertyHelperRegisterProperty(method)) return RequestPropInfo(fieldName, regType = DependencyRegisterType.XpfDependencyRegister);
            if(IsXpfDependencyPropertyHelperRegisterAttachedProperty(method)) return RequestPropInfo(fieldName, regType = DependencyRegisterType.XpfDependencyRegisterAttached);
            if(IsXpfDependencyPropertyHelperRegisterReadOnlyProperty(method)) return RequestPropInfo(fieldName, regType = DependencyRegisterType.XpfDependencyRegisterReadOnly);
            if(IsDependencyRegister(method)) return RequestPropInfo(fieldName, regType = DependencyRegisterType.DependencyRegister);
            if(IsDependencyRegisterAttached(method)) return RequestPropInfo(fieldName, regType = DependencyRegisterType.DependencyRegisterAttached);
            if(IsDependencyRegisterReadOnly(method)) return RequestPropInfo(fieldName, regType = DependencyRegisterType.DependencyRegisterReadOnly);
            if(IsDependencyRegisterAttachedReadOnly(method)) return RequestPropInfo(fieldName, regType = DependencyRegisterType.DependencyRegisterAttachedReadOnly);
            if(IsAnimatableRegisterProperty(method)) return RequestPropInfo(fieldName, regType = DependencyRegisterType.AnimatableRegisterProperty);
            if(IsDependencyAddOwner(method)) return RequestPropInfo(fieldName, regType = DependencyRegisterType.DependencyAddOwner);
            // OverrideMetadata called as a statement arrives with an empty field name, so the
            // entry is keyed by the name of the call's source instead. Example:
            // FooProperty.OverrideMetadata(...) in a static constructor is keyed by "FooProperty".
            if(IsDependencyOverrideMetadata(method)) return RequestPropInfo(fieldName=string.IsNullOrEmpty(fieldName)?methodRef.Source.Name:fieldName, regType = DependencyRegisterType.DependencyOverrideMetadata);
            if(IsEventManagerRegisterRoutedEvent(method)) return RequestEventInfo(fieldName, regType = DependencyRegisterType.EventManagerRegisterRoutedEvent);
            return null;
        }

        /// <summary>
        /// Fills names and types from fixed argument positions per kind. Standard forms read the
        /// name at 0 and typeof expressions at 1 and 2 as member and owner types. Helper forms read
        /// the name at 0, the default value at 1, and owner and member type from the generic type
        /// arguments. AddOwner and OverrideMetadata read only the owner type at 0. Arguments that
        /// are not typeof expressions give null types.
        /// </summary>
        private void PrepareMethodArgs(IDependencyPropertyInfo dependencyPropInfo, ITypeReferenceExpressionCollection typeArguments, IExpressionCollection arguments, DependencyRegisterType regType) {
            if(dependencyPropInfo == null) return;
            IPrimitiveExpression litRegName;
            switch(regType) {
                case DependencyRegisterType.DependencyRegister:
                case DependencyRegisterType.DependencyRegisterAttached:
                case DependencyRegisterType.DependencyRegisterReadOnly:
                case DependencyRegisterType.DependencyRegisterAttachedReadOnly:
                case DependencyRegisterType.AnimatableRegisterProperty:
                    // Example: Register("Caption", typeof(string), typeof(MyControl)) gives
                    // RegisteredName "Caption", MemberType string and OwnerType MyControl; a
                    // non-literal name leaves RegisteredName null while RegisteredNameExpression
                    // keeps the expression.
                    dependencyPropInfo.RegisteredNameExpression = arguments[0];
                    litRegName = dependencyPropInfo.RegisteredNameExpression as IPrimitiveExpression;
                    dependencyPropInfo.RegisteredName = litRegName!=null ? litRegName.Value as string : null;
                    var argMemberType = arguments[1] as ITypeOfExpression;
                    dependencyPropInfo.MemberType = argMemberType!=null ? argMemberType.TypeReference : null;
                    var argOwnerType = arguments[2] as ITypeOfExpression;
                    dependencyPropInfo.OwnerType = argOwnerType!=null ? argOwnerType.TypeReference : null;
                    break;
                case DependencyRegisterType.XpfDependencyRegister:
                case DependencyRegisterType.XpfDependencyRegisterAttached:
                case DependencyRegisterType.XpfDependencyRegisterReadOnly:
                    dependencyPropInfo.RegisteredNameExpression = arguments[0];
                    litRegName = dependencyPropInfo.RegisteredNameExpression as IPrimitiveExpression;
                    dependencyPropInfo.RegisteredName = litRegName!=null ? litRegName.Value as string : null;
                    // Type arguments are used only when exactly two are written, owner first and
                    // member second; otherwise owner and member type keep their previous values.
                    if(typeArguments!=null && typeArguments.Count==2) {
                        dependencyPropInfo.OwnerType = typeArguments[0];
                        dependencyPropInfo.MemberType = typeArguments[1];
                    }
                    // The helper forms are read as (name, defaultValue, ...); this value may still
                    // be replaced by the later metadata pass.
                    IExpression defaultValueArg = arguments[1];
                    dependencyPropInfo.DefaultValue = defaultValueArg;
                    break;
                case DependencyRegisterType.DependencyAddOwner:
                case DependencyRegisterType.DependencyOverrideMetadata:
                    var argOwnerType2 = arguments[0] as ITypeOfExpression;
                    dependencyPropInfo.OwnerType = argOwnerType2!=null ? argOwnerType2.TypeReference : null;
                    break;
            }
        }

        /// <summary>
        /// Reads a RegisterRoutedEvent call; the argument at position 1 is not read.
        /// </summary>
        private void PrepareMethodArgs(IRoutedEventInfo routedEventInfo, ITypeReferenceExpressionCollection typeArguments, IExpressionCollection arguments, DependencyRegisterType regType) {
            if(routedEventInfo == null) return;
            switch(regType) {
                case DependencyRegisterType.EventManagerRegisterRoutedEvent:
                    // Example: RegisterRoutedEvent("Tap", RoutingStrategy.Bubble,
                    // typeof(RoutedEventHandler), typeof(MyButton)) gives name "Tap", MemberType
                    // RoutedEventHandler and OwnerType MyButton.
                    routedEventInfo.RegisteredNameExpression = arguments[0];
                    IPrimitiveExpression litRegName = routedEventInfo.RegisteredNameExpression as IPrimitiveExpression;
                    routedEventInfo.RegisteredName = litRegName != null ? litRegName.Value as string : null;
                    var argMemberType = arguments[2] as ITypeOfExpression;
                    routedEventInfo.MemberType = argMemberType != null ? argMemberType.TypeReference : null;
                    var argOwnerType = arguments[3] as ITypeOfExpression;
                    routedEventInfo.OwnerType = argOwnerType != null ? argOwnerType.TypeReference : null;
                    break;
            }
        }

        /// <summary>
        /// Dispatches by the runtime type of the entry; the overload whose type does not match
        /// receives null and returns at once.
        /// </summary>
        private void PrepareMethodArgs(IDependencyInfo info, ITypeReferenceExpressionCollection typeArguments, IExpressionCollection arguments, DependencyRegisterType regType) {
            PrepareMethodArgs(info as IDependencyPropertyInfo, typeArguments, arguments, regType);
            PrepareMethodArgs(info as IRoutedEventInfo, typeArguments, arguments, regType);
        }

        /// <summary>
        /// Extracts a default value from an object creation whose type is PropertyMetadata or
        /// derives from it. The constructor the creation resolves to is searched for a parameter
        /// named defaultValue, and the argument at the same position is taken. Example: new
        /// PropertyMetadata(0, OnChanged) bound to a constructor whose first parameter is
        /// defaultValue yields the expression 0; a constructor without such a parameter leaves
        /// DefaultValue as it was.
        /// </summary>
        private void PreparePropertyMetadata(IDependencyPropertyInfo dependencyInfo, IExpression argument, IParameterElement parameter) {
            IObjectCreationExpression newProp = argument as IObjectCreationExpression;
            if(newProp==null || newProp.ObjectType==null) return;
            if(!CanCast(newProp.ObjectType.GetDeclaration() as ITypeElement, STR_PropertyMetadata)) return;
            IMethodElement constructor = newProp.GetDeclaration(false) as IMethodElement;
            if(constructor==null) return;
            IParameterElementCollection parameters = constructor.Parameters;
            if(parameters==null) return;
            int index = 0;
            foreach(IParameterElement ctorParam in parameters) {
                if(ctorParam.Name==STR_defaultValue) {
                    dependencyInfo.DefaultValue = newProp.Arguments[index];
                    break;
                }
                index++;
            }
        }

        /// <summary>
        /// Walks the called method's parameters in order with a parallel argument index. The first
        /// parameter whose type is or derives from PropertyMetadata hands its argument to the
        /// overload above; otherwise the first parameter named defaultValue or typed System.Object
        /// supplies its argument directly. The walk stops at the first match. Example:
        /// DependencyProperty.Register(name, propertyType, ownerType, typeMetadata) skips three
        /// parameters and inspects arguments[3].
        /// </summary>
        private void PreparePropertyMetadata(IDependencyPropertyInfo dependencyInfo, IExpressionCollection arguments, IMethodElement method) {
            if(dependencyInfo==null) return;
            // method is non-null here because an entry is only produced after the method
            // declaration resolved.
            IParameterElementCollection parameters = method.Parameters;
            if(parameters==null) return;
            int argsIndex = 0;
            foreach(IParameterElement parameter in parameters) {
                // Parameters whose type is missing or unresolved still advance the index, so
                // argument positions stay aligned with parameters.
                if(parameter.Type == null) { argsIndex++; continue; }
                IElement type = parameter.Type.GetDeclaration();
                if(type==null) { argsIndex++; continue; }
                if(CanCast(type as ITypeElement, STR_PropertyMetadata)) {
                    PreparePropertyMetadata(dependencyInfo, arguments[argsIndex], parameter);
                    break;
                }
                if(parameter.Name==STR_defaultValue || type.FullName==STR_SystemObject) {
                    dependencyInfo.DefaultValue = arguments[argsIndex];
                    break;
                }
                argsIndex++;
            }
        }

        private void PrepareRoutedEventMetadata(IRoutedEventInfo dependencyInfo, IExpressionCollection arguments, IMethodElement method) { }

        /// <summary>
        /// Runs after PrepareMethodArgs, so a default found through metadata replaces one read from
        /// a fixed argument position.
        /// </summary>
        private void PrepareDependencyMetadata(IDependencyInfo dependencyInfo, IExpressionCollection arguments, IMethodElement method) {
            PreparePropertyMetadata(dependencyInfo as IDependencyPropertyInfo, arguments, method);
            PrepareRoutedEventMetadata(dependencyInfo as IRoutedEventInfo, arguments, method);
        }

        /// <summary>
        /// For calls made on an existing property, such as Base.FooProperty.AddOwner(typeof(X)),
        /// copies every attribute of the property the source resolves to, then marks the entry as
        /// AddOwner or OverrideMetadata. Resolving the source goes through
        /// GetDependencyMemberDeclaration, which may resolve the source's owning type through the
        /// cache. Nothing is copied unless the source resolves to a dependency property element.
        /// </summary>
        private void MergeRelatedDependencyInfoIfNeed(IDependencyInfo info, IMethodReferenceExpression methodRef, DependencyRegisterType regType) {
            IDependencyPropertyInfo dependencyPropInfo = info as IDependencyPropertyInfo;
            // info is null whenever methodRef is, so the Source access is reached only for a
            // resolved call.
            if(dependencyPropInfo==null || methodRef.Source==null) return;
            IDependencyPropertyElement dependencyProp = GetDependencyMemberDeclaration(methodRef.Source as IReferenceExpression) as IDependencyPropertyElement;
            if(dependencyProp==null) return;
            dependencyPropInfo.IsAttached = dependencyProp.IsAttached;
            dependencyPropInfo.IsReadonly = dependencyProp.IsReadonly;
            dependencyPropInfo.IsPropertyKey = dependencyProp.IsPropertyKey;
            dependencyPropInfo.IsAnimatable = dependencyProp.IsAnimatable;
            dependencyPropInfo.RegisteredName = dependencyProp.RegisteredName;
            dependencyPropInfo.RegisteredNameExpression = dependencyProp.RegisteredNameExpression;
            dependencyPropInfo.DefaultValue = dependencyProp.DefaultValue;
            dependencyPropInfo.MemberType = dependencyProp.MemberType;
            dependencyPropInfo.OwnerType = dependencyProp.OwnerType;
            if(regType==DependencyRegisterType.DependencyAddOwner) dependencyPropInfo.IsAddOwner = true;
            if(regType==DependencyRegisterType.DependencyOverrideMetadata) dependencyPropInfo.IsOverrideMetadata = true;
        }

        /// <summary>
        /// Accepts a call as either a statement or an expression; any other element leaves source
        /// null, which makes PrepareMethodReference return null and the later steps do nothing. The
        /// fill order is fixed: first merge from a related property, then arguments (AddOwner and
        /// OverrideMetadata overwrite the copied owner type with their typeof argument), then the
        /// metadata default value.
        /// </summary>
        private IDependencyInfo PrepareMethodCall(string fieldName, IElement methodCall) {
            if(methodCall == null) return null;
            IExpressionCollection arguments = null;
            ITypeReferenceExpressionCollection typeArguments = null;
            IMethodReferenceExpression source = null;
            if(methodCall is IMethodCallStatement) {
                source = ((IMethodCallStatement)methodCall).Source as IMethodReferenceExpression;
                arguments = ((IMethodCallStatement)methodCall).Arguments;
                typeArguments = ((IMethodCallStatement)methodCall).TypeArguments;
            } else if(methodCall is IMethodCallExpression) {
                source = ((IMethodCallExpression)methodCall).Source as IMethodReferenceExpression;
                arguments = ((IMethodCallExpression)methodCall).Arguments;
                typeArguments = ((IMethodCallExpression)methodCall).TypeArguments;
            }
            IMethodElement method;
            DependencyRegisterType regType;
            IDependencyInfo info = PrepareMethodReference(fieldName, source, out regType, out method);
            MergeRelatedDependencyInfoIfNeed(info, source, regType);
            PrepareMethodArgs(info, typeArguments, arguments, regType);
            PrepareDependencyMetadata(info, arguments, method);
            return info;
        }

        /// <summary>
        /// Handles an assignment such as FooProperty = FooPropertyKey.DependencyProperty. The
        /// reference's source must be a DependencyPropertyKey field whose entry is already in
        /// _Result and flagged as a key. The new entry copies the key's name, types, default and
        /// flags, with IsPropertyKey cleared because this field holds the property, not the key.
        /// Returns null if the key has not been processed yet.
        /// </summary>
        private IDependencyInfo PrepareElementReferenceExpression(string fieldName, IReferenceExpression reference) {
            if(reference == null || reference.Source == null) return null;
            IFieldElement relatedField = reference.Source.GetDeclaration() as IFieldElement;
            if(relatedField==null || relatedField.Type==null) return null;
            ITypeElement relatedType = relatedField.Type.GetDeclaration(false) as ITypeElement;
            if(relatedType == null || relatedType.FullName != STR_DependencyPropertyKey) return null;
            IDependencyInfo relatedInfo;
            // The key entry is found by the key field's own name, the same name its initializer or
            // assignment was stored under.
            if(!_Result.TryGetValue(relatedField.Name, out relatedInfo)) return null;
            IDependencyPropertyInfo relatedPropertyInfo = relatedInfo as IDependencyPropertyInfo;
            if(relatedPropertyInfo == null || !relatedPropertyInfo.IsPropertyKey) return null;
            IDependencyPropertyInfo dependencyPropInfo = RequestPropInfo(fieldName, DependencyRegisterType.None);
            dependencyPropInfo.PropertyName = fieldName;
            dependencyPropInfo.RegisteredName = relatedPropertyInfo.RegisteredName;
            dependencyPropInfo.RegisteredNameExpression = relatedPropertyInfo.RegisteredNameExpression;
            dependencyPropInfo.IsAttached = relatedPropertyInfo.IsAttached;
            dependencyPropInfo.IsReadonly = relatedPropertyInfo.IsReadonly;
            dependencyPropInfo.IsPropertyKey = false;
            dependencyPropInfo.MemberType = relatedPropertyInfo.MemberType;
            dependencyPropInfo.OwnerType = relatedPropertyInfo.OwnerType;
            dependencyPropInfo.DefaultValue = relatedPropertyInfo.DefaultValue;
            return dependencyPropInfo;
        }

        /// <summary>
        /// Tries the expression as a registration call first and then as a read from a key field;
        /// true when either produced an entry.
        /// </summary>
        private bool PrepareExpression(string fieldName, IExpression expression) {
            IDependencyInfo info = PrepareMethodCall(fieldName, expression as IMethodCallExpression);
            if(info != null) return true;
            info = PrepareElementReferenceExpression(fieldName, expression as IReferenceExpression);
            if(info != null) return true;
            return false;
        }

        /// <summary>
        /// Fields that are not LiteInitializedFieldElement arrive as null and are skipped; the
        /// entry is keyed by the field's name.
        /// </summary>
        private void PrepareInitializedField(LiteInitializedFieldElement initializedField) {
            if(initializedField == null) return;
            PrepareExpression(initializedField.Name, initializedField.Expression);
        }

        /// <summary>
        /// Returns true once the left side resolves to a dependency member, even if the right side
        /// was not recognised, so the caller does not also try the statement as a bare call.
        /// </summary>
        private bool PrepareAssignment(IAssignmentStatement assignment) {
            if(assignment == null) return false;
            IElement field = assignment.LeftSide.GetDeclaration(false);
            if(!IsDependencyMember(field as IFieldElement)) return false;
            PrepareExpression(field.Name, assignment.Expression);
            return true;
        }

        /// <summary>
        /// Finds the static constructor through StaticCtorFilter and processes its direct children.
        /// Assignments to dependency fields are handled first; any other child is tried as a call
        /// statement, such as OverrideMetadata or AddOwner, with an empty field name.
        /// </summary>
        private void PrepareStaticConstructor(ITypeElement context) {
            IMethodElement ctor = context.FindMember(context.Name, new StaticCtorFilter(), false) as IMethodElement;
            if(ctor == null) return;
            foreach(IElement child in ctor.Children) {
                if(!PrepareAssignment(child as IAssignmentStatement))
                    PrepareMethodCall(string.Empty, child as IMethodCallStatement);
            }
        }

        /// <summary>
        /// Field initializers run before the static constructor. A key set in an initializer is then
        /// available to the static constructor that references it. Initializers are processed in member order,
        /// so a key's own initializer must come before the field that reads it.
        /// </summary>
        private Dictionary<string, IDependencyInfo> ResolveDependencyMembers(ITypeElement context) {
            // Returns null for a null context or one that is an IMetaDataElement; otherwise the
            // same _Result dictionary filled by both passes is returned and becomes the cached
            // map.
            if(context==null || context is IMetaDataElement) return null;
            foreach(IFieldElement field in GetDependencyMembers(context)) {
                PrepareInitializedField(field as LiteInitializedFieldElement);
            }
            PrepareStaticConstructor(context);
            return _Result;
        }

        /// <summary>
        /// Looks up the map for context in the resolving cache and, on a miss, resolves it with a
        /// new helper and stores the result. Returns null when no ResolvingCache is available, so
        /// resolution happens only alongside the cache.
        /// </summary>
        public static Dictionary<string, IDependencyInfo> GetResolvedDependencyMembers(ITypeElement context) {
            if(context is IMetaDataElement) return null;
            ResolvingCache cache = LiteModelUtils.GetResolvingCache() as ResolvingCache;
            if(cache == null) return null;
            Dictionary<string, IDependencyInfo> result = cache.GetResolvedDependencyMembers(context);
            if(result != null) return result;
            XamlDependencyHelper library = new XamlDependencyHelper();
            result = library.ResolveDependencyMembers(context);
            cache.AddResolvedDependencyMembers(context, result);
            return result;
        }

        /// <summary>
        /// Wraps each entry in a fresh LiteDependencyPropertyElement or LiteRoutedEventElement,
        /// parented to context and named by its key, and returns the first one that satisfies
        /// predicate. The wrapped field comes from context.FindMember(key) and may be null when
        /// that lookup finds no field for the key.
        /// </summary>
        public static IDependencyMember FindDependencyMember(ITypeElement context, Predicate<IDependencyMember> predicate) {
            if(predicate == null) return null;
            Dictionary<string, IDependencyInfo> resolvedDependencyMembers = GetResolvedDependencyMembers(context);
            if(resolvedDependencyMembers == null) return null;
            foreach(KeyValuePair<string, IDependencyInfo> pair in resolvedDependencyMembers) {
                IDependencyPropertyInfo dependencyInfo = pair.Value as IDependencyPropertyInfo;
                if(dependencyInfo != null) {
                    LiteDependencyPropertyElement dependencyProp = new LiteDependencyPropertyElement(context.FindMember(pair.Key) as IFieldElement, dependencyInfo) { Name = pair.Key };
                    dependencyProp.SetParent(context);
                    if(predicate(dependencyProp)) return dependencyProp;
                }
                IRoutedEventInfo routedEventInfo = pair.Value as IRoutedEventInfo;
                if(routedEventInfo != null) {
                    LiteRoutedEventElement routedEventElement = new LiteRoutedEventElement(context.FindMember(pair.Key) as IFieldElement, routedEventInfo) { Name = pair.Key };
                    routedEventElement.SetParent(context);
                    if(predicate(routedEventElement)) return routedEventElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves a reference to a field; a field that is itself an IDependencyMember is returned
        /// as is, otherwise the field's declaring type is resolved and searched for a member with
        /// the same name.
        /// </summary>
        public static IDependencyMember GetDependencyMemberDeclaration(IReferenceExpression memberRef) {
            IFieldElement relatedField = memberRef != null ? memberRef.GetDeclaration(false) as IFieldElement : null;
            if(relatedField == null) return null;
            if(relatedField is IDependencyMember)
                return (IDependencyMember)relatedField;
            ITypeElement type = relatedField.ParentType;
            if(type == null) return null;
            Predicate<IDependencyMember> predicate = member => member.Name == relatedField.Name;
            return FindDependencyMember(type, predicate);
        }

        /// <summary>
        /// Name-based lookup within the given type, with the same resolution and caching as
        /// FindDependencyMember.
        /// </summary>
        public static IDependencyMember GetDependencyMemberDeclaration(ITypeElement context, string name) {
            Predicate<IDependencyMember> predicate = member => member.Name == name;
            return FindDependencyMember(context, predicate);
        }
    }
}
