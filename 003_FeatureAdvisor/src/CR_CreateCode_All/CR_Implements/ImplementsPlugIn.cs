/*
 * Offers three code providers that, with the caret on a type's name, write an ISerializable,
 * IComparable or IEquatable implementation into that type. Each provider pairs an availability
 * handler with an Apply handler. The availability handler resolves the type through the parser's
 * SourceTreeResolver and declines when the interface or its key member is already there. The Apply
 * handler builds member nodes in an ElementBuilder, renders them as C# or Visual Basic text,
 * inserts the text near the top of the type body and then adds the interface to the type's
 * ancestor list. Member selection is shared: GetFields gathers instance fields and
 * auto-implemented properties, and every generated method walks that list in declaration order. A
 * new builder is made for each Apply call, so no state is carried between invocations beyond the
 * designer-created providers.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using DevExpress.CodeRush.PlugInCore;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.Refactor.Core;

namespace CR_CreateCode_All.CR_Implements
{
    /// <summary>
    /// Plug-in that hosts the three providers. Its only state is the container and provider fields
    /// set up in InitializeComponent; everything else is computed afresh from the parser on each
    /// availability check or Apply call.
    /// </summary>
    public class ImplementsPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Member names used twice: to look for an existing implementation in the type, and as the
        /// names of the generated methods, so the check and the output always agree on the
        /// spelling.
        /// </summary>
        const string STR_GetObjectData = "GetObjectData";
        const string STR_CompareTo = "CompareTo";
        const string STR_Equals = "Equals";

        /// <summary>
        /// Owns the three providers, which are each constructed with this container; disposing the
        /// container in Dispose takes them down with it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Core.CodeProvider cpImplementISerializable;
        private DevExpress.CodeRush.Core.CodeProvider cpImplementComparable;
        private DevExpress.CodeRush.Core.CodeProvider cpImplementIEquatable;

        /// <summary>
        /// All provider settings and handler wiring happen in InitializeComponent, so the providers
        /// are fully set up once construction returns.
        /// </summary>
        public ImplementsPlugIn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The container, and with it every provider it holds, is released only on a disposing
        /// call; the base class is told in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: every component is placed between BeginInit and EndInit, its
        /// properties are assigned in between, and its handlers are attached. The three providers
        /// get the same settings apart from their names and handlers. Only the IEquatable provider
        /// also handles LanguageSupported, which limits it to C# and Visual Basic.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cpImplementISerializable = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpImplementComparable = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpImplementIEquatable = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpImplementISerializable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpImplementComparable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpImplementIEquatable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpImplementISerializable
            // 
            this.cpImplementISerializable.ActionHintText = "";
            this.cpImplementISerializable.ApplicationSphere.CodeMoving = false;
            this.cpImplementISerializable.ApplicationSphere.CodeSimplification = false;
            this.cpImplementISerializable.ApplicationSphere.MemberSignature = false;
            this.cpImplementISerializable.AutoActivate = true;
            this.cpImplementISerializable.AutoUndo = false;
            this.cpImplementISerializable.CodeIssueMessage = null;
            this.cpImplementISerializable.Description = "";
            this.cpImplementISerializable.Image = null;
            this.cpImplementISerializable.NeedsSelection = false;
            this.cpImplementISerializable.ParentMenu = null;
            this.cpImplementISerializable.ProviderName = "Implement ISerializable";
            this.cpImplementISerializable.Register = true;
            this.cpImplementISerializable.RequiresSubMenuChoice = false;
            this.cpImplementISerializable.SupportsAsyncMode = false;
            this.cpImplementISerializable.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpImplementISerializable_CheckAvailability);
            this.cpImplementISerializable.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpImplementISerializable_Apply);
            // 
            // cpImplementComparable
            // 
            this.cpImplementComparable.ActionHintText = "";
            this.cpImplementComparable.ApplicationSphere.CodeMoving = false;
            this.cpImplementComparable.ApplicationSphere.CodeSimplification = false;
            this.cpImplementComparable.ApplicationSphere.MemberSignature = false;
            this.cpImplementComparable.AutoActivate = true;
            this.cpImplementComparable.AutoUndo = false;
            this.cpImplementComparable.CodeIssueMessage = null;
            this.cpImplementComparable.Description = "";
            this.cpImplementComparable.Image = null;
            this.cpImplementComparable.NeedsSelection = false;
            this.cpImplementComparable.ParentMenu = null;
            this.cpImplementComparable.ProviderName = "Implement IComparable";
            this.cpImplementComparable.Register = true;
            this.cpImplementComparable.RequiresSubMenuChoice = false;
            this.cpImplementComparable.SupportsAsyncMode = false;
            this.cpImplementComparable.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpImplementComparable_CheckAvailability);
            this.cpImplementComparable.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpImplementComparable_Apply);
            // 
            // cpImplementIEquatable
            // 
            this.cpImplementIEquatable.ActionHintText = "";
            this.cpImplementIEquatable.ApplicationSphere.CodeMoving = false;
            this.cpImplementIEquatable.ApplicationSphere.CodeSimplification = false;
            this.cpImplementIEquatable.ApplicationSphere.MemberSignature = false;
            this.cpImplementIEquatable.AutoActivate = true;
            this.cpImplementIEquatable.AutoUndo = false;
            this.cpImplementIEquatable.CodeIssueMessage = null;
            this.cpImplementIEquatable.Description = "";
            this.cpImplementIEquatable.Image = null;
            this.cpImplementIEquatable.NeedsSelection = false;
            this.cpImplementIEquatable.ParentMenu = null;
            this.cpImplementIEquatable.ProviderName = "Implement IEquatable";
            this.cpImplementIEquatable.Register = true;
            this.cpImplementIEquatable.RequiresSubMenuChoice = false;
            this.cpImplementIEquatable.SupportsAsyncMode = false;
            this.cpImplementIEquatable.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpImplementIEquatable_CheckAvailability);
            this.cpImplementIEquatable.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpImplementIEquatable_LanguageSupported);
            this.cpImplementIEquatable.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpImplementIEquatable_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpImplementISerializable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpImplementComparable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpImplementIEquatable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #region InitializePlugIn/FinalizePlugIn
        /// <summary>
        /// Both lifetime overrides only forward to the base class; the providers need no setup
        /// beyond what InitializeComponent already did.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Implement ISerializable
        /// <summary>
        /// Resolves one written ancestor reference and compares the resolved type's full name with
        /// interfaceName exactly. A null reference, or one that does not resolve to a type element,
        /// counts as no match rather than an error.
        /// </summary>
        private bool IsAncestor(DevExpress.CodeRush.StructuralParser.ITypeReferenceExpression ancestor, SourceTreeResolver sourceTreeResolver, string interfaceName)
        {
            if (ancestor == null)
                return false;
            ITypeElement type = ancestor.Resolve(sourceTreeResolver) as ITypeElement;
            if (type == null)
                return false;

            return type.FullName == interfaceName;
        }
        /// <summary>
        /// Looks only at the ancestors written on this declaration: the primary one first, then
        /// each secondary one in order, stopping at the first match. Ancestors of those ancestors
        /// are not visited, so an interface that reaches the type only through its base class is
        /// not found here. A null declaration, resolver or secondary list gives false.
        /// </summary>
        private bool IsAncestor(ITypeElement typeDeclaration, SourceTreeResolver sourceTreeResolver, string interfaceName)
        {
            if (typeDeclaration == null)
                return false;

            if (sourceTreeResolver == null)
                return false;

            if (IsAncestor(typeDeclaration.PrimaryAncestor, sourceTreeResolver, interfaceName))
                return true;
            if (typeDeclaration.SecondaryAncestors == null)
                return false;

            for (int i = 0; i < typeDeclaration.SecondaryAncestors.Count; i++)
            {
                if (IsAncestor(typeDeclaration.SecondaryAncestors[i], sourceTreeResolver, interfaceName))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Used for every interface test in this class, not only ISerializable: it runs the
        /// written-ancestor check for whatever full interface name is passed. It needs the global
        /// resolver to be a SourceTreeResolver and answers false when it is not.
        /// </summary>
        private bool DerivedFromSerializable(ITypeElement typeDeclaration, string interfaceName)
        {
            SourceTreeResolver sourceTreeResolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            if (sourceTreeResolver == null)
                return false;
            if (typeDeclaration == null)
                return false;

            if (IsAncestor(typeDeclaration, sourceTreeResolver, interfaceName))
                return true;

            return false;
        }
        /// <summary>
        /// Finds a method named CompareTo with exactly one parameter whose return type resolves to
        /// a type that Is System.Int32. The parameter's type is not looked at, so CompareTo(object)
        /// and CompareTo(T) both count. A candidate whose return type fails to resolve is passed
        /// over, and the search goes on to the next member.
        /// </summary>
        private bool GetCompareToIsImplemented(ITypeElement typeDeclaration)
        {
            if (typeDeclaration == null)
                return false;
            IMemberElementCollection nodes = typeDeclaration.Members;
            if (nodes == null)
                return false;
            if (nodes.Count == 0)
                return false;
            for (int i = 0; i < nodes.Count; i++)
            {
                IMethodElement method = nodes[i] as IMethodElement;
                if (method == null)
                    continue;
                if (method.Name != STR_CompareTo)
                    continue;
                if (method.Parameters == null)
                    continue;
                if (method.Parameters.Count != 1)
                    continue;
                if (method.Type == null)
                    continue;
                ITypeElement typeElement = method.Type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                if (typeElement == null)
                    continue;
                if (typeElement.Is("System.Int32"))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Accepts any method named GetObjectData that has two parameters; neither the parameter
        /// types nor the return type are examined.
        /// </summary>
        private bool GetObjectDataIsImplemented(ITypeElement typeDeclaration)
        {
            if (typeDeclaration == null)
                return false;
            IMemberElementCollection nodes = typeDeclaration.Members;
            if (nodes == null)
                return false;
            if (nodes.Count == 0)
                return false;
            for (int i = 0; i < nodes.Count; i++)
            {
                IMethodElement method = nodes[i] as IMethodElement;
                if (method == null)
                    continue;
                if (method.Name != STR_GetObjectData)
                    continue;
                if (method.Parameters == null)
                    continue;
                if (method.Parameters.Count != 2)
                    continue;
                return true;
            }
            return false;
        }
        /// <summary>
        /// A type counts as serializable when ISerializable is written among its own ancestors or
        /// when it already has a two-parameter GetObjectData; either one hides the provider.
        /// </summary>
        private bool SerializableIsImplemented(ITypeElement typeDeclaration)
        {
            if (typeDeclaration == null)
                return false;

            if (DerivedFromSerializable(typeDeclaration, "System.Runtime.Serialization.ISerializable"))
                return true;

            if (GetObjectDataIsImplemented(typeDeclaration))
                return true;

            return false;
        }
        /// <summary>
        /// A type counts as comparable when IComparable is written among its own ancestors or when
        /// it already has a one-parameter CompareTo returning int; either one hides the provider.
        /// </summary>
        private bool ComparableIsImplemented(ITypeElement typeDeclaration)
        {
            if (typeDeclaration == null)
                return false;

            if (DerivedFromSerializable(typeDeclaration, "System.IComparable"))
                return true;

            if (GetCompareToIsImplemented(typeDeclaration))
                return true;

            return false;
        }
        /// <summary>
        /// Collects the instance state the generators work on: non-const, non-static fields and
        /// non-static auto-implemented properties, in the order Members lists them. Properties with
        /// bodies, constants and static members are left out. Returns null only for a null type; a
        /// type without members gives an empty list, which the ISerializable and IComparable paths
        /// treat as nothing to do.
        /// </summary>
        private List<IMemberElement> GetFields(ITypeElement typeDeclaration)
        {
            if (typeDeclaration == null)
                return null;
            List<IMemberElement> fields = new List<IMemberElement>();
            IMemberElementCollection nodes = typeDeclaration.Members;
            if (nodes == null)
                return fields;
            for (int i = 0; i < nodes.Count; i++)
            {
                IFieldElement field = nodes[i] as IFieldElement;
                // A field that fails this test falls to the property branch, where the cast yields
                // null, so nothing is added for it.
                if (field != null && !field.IsConst && !field.IsStatic)
                    fields.Add(field);
                else
                {
                    IPropertyElement property = nodes[i] as IPropertyElement;
                    if (property != null && property.IsAutoImplemented && !property.IsStatic)
                        fields.Add(property);
                }
            }
            return fields;
        }
        /// <summary>
        /// Offers the provider only when the active element is a type declaration that is not a
        /// delegate, the caret sits on its name, it resolves to a type element, the type does not
        /// already look serializable and it has at least one field or auto property. Each failed
        /// step returns without setting Available.
        /// </summary>
        private void cpImplementISerializable_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            LanguageElement currentElement = ea.CodeActive;
            if (currentElement == null)
                return;
            TypeDeclaration typeDeclaration = currentElement as TypeDeclaration;
            if (typeDeclaration == null)
                return;
            // Delegates are type declarations too, but they have no body that members could be
            // added to.
            if (typeDeclaration.ElementType == LanguageElementType.Delegate)
                return;
            // The caret must be on the type's name; anywhere else inside the type the provider
            // stays hidden.
            if (!typeDeclaration.NameRange.Contains(ea.Caret))
                return;
            SourceTreeResolver sourceTreeResolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            if (sourceTreeResolver == null)
                return;
            // GetDeclaration turns the syntax node into the resolved type element that the
            // ancestor and member checks below work on.
            ITypeElement typeElement = sourceTreeResolver.GetDeclaration(typeDeclaration) as ITypeElement;
            if (typeElement == null)
                return;

            if (SerializableIsImplemented(typeElement))
                return;

            List<IMemberElement> fields = GetFields(typeElement);
            // With no fields or auto properties there is nothing to write out, so the provider
            // stays hidden.
            if (fields == null || fields.Count == 0)
                return;
            ea.Available = true;
        }

        /// <summary>
        /// Shorthand for a null guard whose body is a bare return, used at the top of the generated
        /// void members.
        /// </summary>
        private LanguageElement BuildParamContract(ElementBuilder builder, string paramName)
        {
            return BuildParamContract(builder, paramName, null);
        }

        /// <summary>
        /// The null literal in the active language: Nothing for Visual Basic, null for every other
        /// language.
        /// </summary>
        private LanguageElement BuildNullReference(ElementBuilder builder)
        {
            if (CodeRush.Language.IsBasic)
                return builder.BuildPrimitive("Nothing");

            return builder.BuildPrimitive("null");
        }

        /// <summary>
        /// Builds an if that returns when the parameter is null, returning returnValue when one is
        /// given and nothing otherwise. Visual Basic gets an Is Nothing test, other languages an
        /// equality test against null. For example, paramName obj with returnValue 1 renders in C#
        /// as if (obj == null) return 1;.
        /// </summary>
        private LanguageElement BuildParamContract(ElementBuilder builder, string paramName, object returnValue)
        {
            Expression exp1 = builder.BuildElementReference(paramName);
            Expression condition = null;
            if (CodeRush.Language.IsBasic)
                condition = builder.BuildIs(exp1, BuildNullReference(builder));
            else
                condition = builder.BuildRelationalOperation(exp1, RelationalOperator.Equal, BuildNullReference(builder));

            If ifNode = builder.BuildIf(condition);
            if (returnValue != null)
                ifNode.AddNode(builder.BuildReturn(returnValue));
            else
                ifNode.AddNode(builder.BuildReturn());
            return ifNode;
        }

        /// <summary>
        /// Same null test as BuildParamContract, but the body throws new
        /// ArgumentException(message), so the generated member stops with an error instead of
        /// returning.
        /// </summary>
        private LanguageElement BuildParamContractWithException(ElementBuilder builder, string paramName, string message)
        {
            Expression exp1 = builder.BuildElementReference(paramName);
            Expression condition = null;
            if (CodeRush.Language.IsBasic)
                condition = builder.BuildIs(exp1, BuildNullReference(builder));
            else
                condition = builder.BuildRelationalOperation(exp1, RelationalOperator.Equal, BuildNullReference(builder));

            If ifNode = builder.BuildIf(condition);
            ExpressionCollection argList = new ExpressionCollection();
            argList.Add(builder.BuildPrimitiveFromObject(message));
            ObjectCreationExpression exceptionObj = builder.BuildObjectCreationExpression("ArgumentException", argList);
            ifNode.AddNode(builder.BuildThrow(exceptionObj));
            return ifNode;
        }

        /// <summary>
        /// Returns the name unchanged. Serializing and deserializing both take their key from it,
        /// so the key written by GetObjectData matches the one the constructor reads back; a field
        /// named count is stored under the key "count".
        /// </summary>
        private string GetFieldName(string name)
        {
            return name;
        }
        /// <summary>
        /// Chooses the SerializationInfo reader for a member's resolved type. A type whose full
        /// name is in the list gets its typed getter and no cast, so an int count reads as
        /// info.GetInt32("count"). Any other type falls through to GetValue, and typeCast receives
        /// the type the caller wraps around the call, for example
        /// (List&lt;int&gt;)info.GetValue("items", typeof(List&lt;int&gt;)).
        /// </summary>
        private string GetDeserializeMethodInfo(IMemberElement field, ITypeElement resolvedFieldType, out TypeReferenceExpression typeCast)
        {
            typeCast = null;

            if (resolvedFieldType.FullName == "System.Boolean") return "GetBoolean";
            if (resolvedFieldType.FullName == "System.Byte") return "GetByte";
            if (resolvedFieldType.FullName == "System.Char") return "GetChar";
            if (resolvedFieldType.FullName == "System.DateTime") return "GetDateTime";
            if (resolvedFieldType.FullName == "System.Decimal") return "GetDecimal";
            if (resolvedFieldType.FullName == "System.Double") return "GetDouble";
            if (resolvedFieldType.FullName == "System.Int16") return "GetInt16";
            if (resolvedFieldType.FullName == "System.Int32") return "GetInt32";
            if (resolvedFieldType.FullName == "System.Int64") return "GetInt64";
            if (resolvedFieldType.FullName == "System.SByte") return "GetSByte";
            if (resolvedFieldType.FullName == "System.Single") return "GetSingle";
            if (resolvedFieldType.FullName == "System.String") return "GetString";
            if (resolvedFieldType.FullName == "System.UInt16") return "GetUInt16";
            if (resolvedFieldType.FullName == "System.UInt32") return "GetUInt32";
            if (resolvedFieldType.FullName == "System.UInt64") return "GetUInt64";

            // Made from the member's type, which keeps the type arguments its declaration has not.
            TypeReferenceExpression typeReference = SourceModelUtils.CreateTypeReferenceExpression(((IHasType)field).Type);
            // A type written in the member's declaration reads right in the generated code of the
            // same type; another is shortened in the context of the field's own file, so the
            // generated typeof and cast read as they would there.
            if (((IHasType)field).Type is TypeReferenceExpression)
                typeCast = typeReference;
            else
                typeCast = SourceModelUtils.SimplifyTypeReference(field.FirstFile as SourceFile, typeReference);
            return "GetValue";
        }
        /// <summary>
        /// Appends one assignment of the member from info to the deserializing constructor. A
        /// member with no type, an empty name or a type that does not resolve is skipped and writes
        /// no line. Without a cast the value is info.GetX(name); with one, typeof(T) becomes the
        /// second argument and the whole call is cast to T.
        /// </summary>
        private void AddFieldDeserializing(ElementBuilder builder, IMemberElement field, Method addConstructor)
        {
            if (field == null)
                return;
            IHasType fieldWithType = field as IHasType;
            if (fieldWithType == null || fieldWithType.Type == null)
                return;
            ITypeReferenceExpression fieldTypeReference = fieldWithType.Type;
            string fieldName = GetFieldName(field.Name);
            if (String.IsNullOrEmpty(fieldName))
                return;
            ITypeElement resolvedFieldType = ParserServices.SourceTreeResolver.GetDeclaration(fieldTypeReference) as ITypeElement;
            if (resolvedFieldType == null)
                return;
            TypeReferenceExpression typeCast;
            string deserializeMethodInfo = GetDeserializeMethodInfo(field, resolvedFieldType, out typeCast);

            ElementReferenceExpression elementReference = builder.BuildQualifiedElementReference(builder.BuildElementReference("info"), deserializeMethodInfo);

            ExpressionCollection argList = new ExpressionCollection();
            argList.Add(builder.BuildPrimitiveFromObject(fieldName));

            object right = null;
            if (typeCast == null)
                right = builder.BuildMethodCallExpression(elementReference, argList);
            else
            {
                // typeCast is cloned for each of its two uses, so the typeof argument and the cast
                // each hold a node of their own.
                argList.Add(builder.BuildTypeOfExpression(typeCast.Clone() as TypeReferenceExpression));
                MethodCallExpression methodCall = builder.BuildMethodCallExpression(elementReference, argList);
                right = builder.BuildTypeCast(typeCast.Clone() as TypeReferenceExpression, methodCall);
            }
            // The member is assigned by its plain name, which is also its key, giving for example
            // count = info.GetInt32("count").
            addConstructor.AddNode(builder.BuildAssignment(field.Name, right));
        }

        /// <summary>
        /// Every member type is written with the one AddValue call; the resolved type is accepted
        /// but does not change the choice.
        /// </summary>
        private string GetSerializeMethodInfo(IMemberElement field, ITypeElement resolvedFieldType)
        {
            return "AddValue";
        }
        /// <summary>
        /// Appends info.AddValue("name", name) for one member to GetObjectData. It skips the same
        /// members the deserializing side skips, those untyped, unnamed or unresolved, so the two
        /// generated methods stay in step member for member.
        /// </summary>
        private void AddFieldSerializing(ElementBuilder builder, IMemberElement field, Method method)
        {
            if (field == null)
                return;
            IHasType fieldWithType = field as IHasType;
            if (fieldWithType == null || fieldWithType.Type == null)
                return;
            string fieldName = GetFieldName(field.Name);
            if (String.IsNullOrEmpty(fieldName))
                return;
            ITypeElement resolvedFieldType = ParserServices.SourceTreeResolver.GetDeclaration(fieldWithType.Type) as ITypeElement;
            if (resolvedFieldType == null)
                return;
            string serializeMethodInfo = GetSerializeMethodInfo(field, resolvedFieldType);

            ElementReferenceExpression elementReference = builder.BuildQualifiedElementReference(builder.BuildElementReference("info"), serializeMethodInfo);

            MethodCall methodCall = builder.BuildMethodCall(elementReference);
            methodCall.AddArgument(builder.BuildPrimitiveFromObject(fieldName));
            methodCall.AddArgument(builder.BuildElementReference(field.Name));
            method.AddNode(methodCall);
        }
        /// <summary>
        /// Emits the protected (a structure's: private) deserializing constructor (SerializationInfo
        /// info, StreamingContext context). A null info returns at once; otherwise each member is
        /// assigned from info in list order.
        /// </summary>
        private void CreateConstructor(TypeDeclaration typeDeclaration, List<IMemberElement> fieldsToSerialize, ElementBuilder builder)
        {
            if (typeDeclaration == null)
                return;
            if (fieldsToSerialize == null)
                return;
            if (builder == null)
                return;
            // The constructor is added at the builder's top level, next to GetObjectData, and both
            // are rendered together when the Apply handler calls GenerateCode.
            Method constructor = builder.BuildConstructor(typeDeclaration.Name);
            builder.AddNode(null, constructor);

            constructor.Visibility = MemberVisibility.Protected;
            // A structure has no protected members, and in C# its constructor assigns every field
            // before a return, which the call of its default constructor does.
            if (typeDeclaration.ElementType == LanguageElementType.Struct)
            {
                constructor.Visibility = MemberVisibility.Private;
                if (!CodeRush.Language.IsBasic)
                    builder.AddConstructorInitializer(constructor, builder.BuildThisConstructorInitializer(new ExpressionCollection()));
            }
            // The parameter types are written by their simple names; the Apply handler then
            // declares the System.Runtime.Serialization namespace reference that lets them
            // resolve.
            constructor.Parameters.Add(builder.BuildParameter("SerializationInfo", "info", ArgumentDirection.In));
            constructor.Parameters.Add(builder.BuildParameter("StreamingContext", "context", ArgumentDirection.In));
            constructor.AddNode(BuildParamContract(builder, "info"));
            for (int i = 0; i < fieldsToSerialize.Count; i++)
            {
                AddFieldDeserializing(builder, fieldsToSerialize[i], constructor);
            }
        }
        /// <summary>
        /// Emits public void GetObjectData(SerializationInfo info, StreamingContext context). It
        /// returns at once for a null info and otherwise adds each member to info in list order,
        /// the same order in which the constructor reads them back.
        /// </summary>
        private void CreateGetObjectData(TypeDeclaration typeDeclaration, List<IMemberElement> fieldsToSerialize, ElementBuilder builder)
        {
            if (typeDeclaration == null)
                return;
            if (fieldsToSerialize == null)
                return;
            if (builder == null)
                return;

            Method member = builder.AddMethod(null, "void", STR_GetObjectData);
            member.Visibility = MemberVisibility.Public;
            member.MethodType = MethodTypeEnum.Void;

            // Interface
            if (CodeRush.Language.IsBasic)
            {
                // Visual Basic needs an explicit Implements ISerializable.GetObjectData clause on
                // the method; C# ties the member to the interface by its signature alone.
                Expression expreff = builder.BuildElementReference("ISerializable");
                Expression qrelref = builder.BuildQualifiedElementReference(expreff, STR_GetObjectData);
                member.AddImplementsExpression(qrelref);
            }

            member.Parameters.Add(builder.BuildParameter("SerializationInfo", "info", ArgumentDirection.In));
            member.Parameters.Add(builder.BuildParameter("StreamingContext", "context", ArgumentDirection.In));
            member.AddNode(BuildParamContract(builder, "info"));
            for (int i = 0; i < fieldsToSerialize.Count; i++)
            {
                AddFieldSerializing(builder, fieldsToSerialize[i], member);
            }
        }
        /// <summary>
        /// Builds and inserts the deserializing constructor and GetObjectData for the type at the
        /// caret. It gathers the fields again, so an empty list still ends without any edit. The
        /// code text is rendered from the builder before any edit, and the insertion point is taken
        /// from the declaration as it stood before the insertion.
        /// </summary>
        private void cpImplementISerializable_Apply(object sender, ApplyContentEventArgs ea)
        {
            LanguageElement currentElement = ea.CodeActive;
            if (currentElement == null)
                return;
            TypeDeclaration typeDeclaration = currentElement as TypeDeclaration;
            SourceTreeResolver sourceTreeResolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            if (sourceTreeResolver == null)
                return;
            ITypeElement typeElement = sourceTreeResolver.GetDeclaration(typeDeclaration) as ITypeElement;
            if (typeElement == null)
                return;
            List<IMemberElement> fields = GetFields(typeElement);
            if (fields == null || fields.Count == 0)
                return;
            // The builder is taken for the active language, which also decides whether
            // GenerateCode produces Visual Basic or C# text.
            ElementBuilder builder = CodeRush.Language.GetElementBuilder(ea.ActiveLanguage);
            CreateConstructor(typeDeclaration, fields, builder);
            CreateGetObjectData(typeDeclaration, fields, builder);
            string code = builder.GenerateCode(ea.ActiveLanguage);
            SourcePoint insertionPoint = GetInsertionPoint(typeDeclaration);
            // Every edit runs inside one compound action named after the provider: the text is
            // inserted and formatted, ISerializable is added to the type's ancestor list, and the
            // System.Runtime.Serialization namespace is declared so the new parameter types
            // resolve.
            using (ea.TextDocument.NewCompoundAction(cpImplementISerializable.DisplayName))
            {
                SourceRange range = ea.TextDocument.InsertText(insertionPoint, CodeRush.Language.IsBasic ? "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(code) : code);
                // The end is moved one line down so that the Format call also covers the line
                // right after the inserted text.
                range = new SourceRange(range.Start, range.End.OffsetPoint(1, 0));
                ea.TextDocument.Format(range);
                CodeRush.Source.ImplementInterface(typeDeclaration, new Interface("ISerializable"));
                CodeRush.Source.DeclareNamespaceReference("System.Runtime.Serialization");
            }
        }
        #endregion

        #region Impement IComparable
        /// <summary>
        /// Same gate as the ISerializable provider, except that the type must not already have
        /// IComparable as a written ancestor or an int CompareTo with one parameter, and at least
        /// one member's type must itself be IComparable, since only such members can be compared.
        /// </summary>
        private void cpImplementComparable_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            LanguageElement currentElement = ea.CodeActive;
            if (currentElement == null)
                return;
            TypeDeclaration typeDeclaration = currentElement as TypeDeclaration;
            if (typeDeclaration == null)
                return;
            if (typeDeclaration.ElementType == LanguageElementType.Delegate)
                return;
            if (!typeDeclaration.NameRange.Contains(ea.Caret))
                return;
            SourceTreeResolver sourceTreeResolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            if (sourceTreeResolver == null)
                return;
            ITypeElement typeElement = sourceTreeResolver.GetDeclaration(typeDeclaration) as ITypeElement;
            if (typeElement == null)
                return;

            if (ComparableIsImplemented(typeElement))
                return;

            List<IMemberElement> fields = GetIComparableFields(typeElement);
            if (fields == null || fields.Count == 0)
                return;
            ea.Available = true;
        }
        /// <summary>
        /// Narrows GetFields down to members whose resolved type Is System.IComparable, keeping
        /// their order; members int a, object o and string s give [a, s], as Int32 and String
        /// implement IComparable and Object does not. Members with no type or an unresolved type
        /// are dropped, and a null list from GetFields gives an empty list.
        /// </summary>
        private List<IMemberElement> GetIComparableFields(ITypeElement typeElement)
        {
            List<IMemberElement> iComparableFields = new List<IMemberElement>();
            List<IMemberElement> fields = GetFields(typeElement);
            if (fields == null)
                return iComparableFields;
            for (int i = 0; i < fields.Count; i++)
            {
                IMemberElement field = fields[i];
                IHasType typedElement = field as IHasType;
                if (typedElement == null || typedElement.Type == null)
                    continue;
                ITypeElement resolvedType = typedElement.Type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                if (resolvedType == null)
                    continue;
                if (resolvedType.Is("System.IComparable"))
                    iComparableFields.Add(field);
            }
            return iComparableFields;
        }
        /// <summary>
        /// Appends the comparison step for one member: the call's result goes into result, and a
        /// nonzero result is returned at once. Missing arguments, an unresolved type or a type that
        /// is not IComparable end the call with nothing emitted.
        /// </summary>
        private void AddCompare(ElementBuilder builder, string tempVarName, IMemberElement field, Method method)
        {
            if (builder == null)
                return;
            if (String.IsNullOrEmpty(tempVarName))
                return;
            if (field == null)
                return;
            if (method == null)
                return;
            IHasType fieldWithType = field as IHasType;
            if (fieldWithType == null || fieldWithType.Type == null)
                return;
            ITypeElement typeOfField = fieldWithType.Type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            // left names the other instance's member and right names this instance's; right
            // becomes the receiver, so the sign tells how this stands relative to other.
            ElementReferenceExpression left = builder.BuildQualifiedElementReference(builder.BuildElementReference(tempVarName), field.Name);
            ElementReferenceExpression right = builder.BuildQualifiedElementReference(builder.BuildThisReferenceExpression(), field.Name);
            if (typeOfField != null && typeOfField.Is("System.IComparable"))
            {
                ElementReferenceExpression methodReference = builder.BuildQualifiedElementReference(right.Clone(), STR_CompareTo);
                ExpressionCollection arguments = new ExpressionCollection();
                arguments.Add(left.Clone());
                MethodCallExpression methodCall = builder.BuildMethodCallExpression(methodReference, arguments);
                method.AddNode(builder.BuildAssignment(builder.BuildElementReference("result"), methodCall));
                Expression queryUri = builder.BuildElementReference("result");
                Expression condition = builder.BuildRelationalOperation(queryUri, RelationalOperator.NotEqual, builder.BuildPrimitiveFromObject(0));

                If ifNode = builder.BuildIf(condition);
                ifNode.AddNode(builder.BuildReturn(builder.BuildElementReference("result")));
                method.AddNode(ifNode);
            }
        }
        /// <summary>
        /// Emits the object-taking CompareTo that forwards to the typed one. A null obj returns 1,
        /// so null sorts before every instance. For a class, obj is converted with an as cast into
        /// other, a failed conversion throws ArgumentException with a message like "obj is not a
        /// P", and the result is CompareTo(other). The message uses the bare name, without type
        /// parameters.
        /// </summary>
        private void CreateCompareTo(TypeDeclaration typeDeclaration, List<IMemberElement> fields, ElementBuilder builder)
        {
            if (typeDeclaration == null)
                return;
            if (fields == null)
                return;
            if (builder == null)
                return;
            Method compareToMethod = builder.AddMethod(null, "int", STR_CompareTo);
            compareToMethod.Visibility = MemberVisibility.Public;

            //Interface
            if (CodeRush.Language.IsBasic)
                compareToMethod.AddImplementsExpression(builder.BuildQualifiedElementReference(builder.BuildElementReference("IComparable"), STR_CompareTo));

            string paramName = "obj";
            compareToMethod.Parameters.Add(builder.BuildParameter("object", paramName, ArgumentDirection.In));

            // The guard returns 1 for a null obj before any cast or type test is tried.
            compareToMethod.AddNode(BuildParamContract(builder, paramName, 1));
            if (typeDeclaration.ElementType == LanguageElementType.Struct)
            {
                // A structure can be neither the type of an "as" cast nor compared with null, so obj
                // is checked for the type and cast to it.
                If ifNode = builder.BuildIf(builder.BuildTypeCheck(builder.BuildElementReference(paramName), builder.BuildTypeReference(GetTypeName(typeDeclaration))));
                ExpressionCollection castArguments = new ExpressionCollection();
                castArguments.Add(builder.BuildTypeCast(builder.BuildTypeReference(GetTypeName(typeDeclaration)), builder.BuildElementReference(paramName)));
                ifNode.AddNode(builder.BuildReturn(builder.BuildMethodCallExpression(builder.BuildElementReference(STR_CompareTo), castArguments)));
                compareToMethod.AddNode(ifNode);
                ExpressionCollection messageArguments = new ExpressionCollection();
                messageArguments.Add(builder.BuildPrimitiveFromObject(String.Format("obj is not a {0}", typeDeclaration.Name)));
                compareToMethod.AddNode(builder.BuildThrow(builder.BuildObjectCreationExpression("ArgumentException", messageArguments)));
                // The structure path is complete at this point; returning keeps the class-only as
                // cast and its null check from being added after the throw.
                return;
            }
            const string tempVarName = "other";

            compareToMethod.AddNode(builder.BuildInitializedVariable(GetTypeName(typeDeclaration),
                tempVarName, builder.BuildConditionalTypeCast(builder.BuildElementReference(paramName), builder.BuildTypeReference(GetTypeName(typeDeclaration)))));

            compareToMethod.AddNode(BuildParamContractWithException(builder, tempVarName, String.Format("obj is not a {0}", typeDeclaration.Name)));

            ExpressionCollection arguments = new ExpressionCollection();
            arguments.Add(builder.BuildElementReference(tempVarName));
            MethodCallExpression method = builder.BuildMethodCallExpression(builder.BuildElementReference(STR_CompareTo), arguments);
            compareToMethod.AddNode(builder.BuildReturn(method));
        }
        /// <summary>
        /// Emits the typed CompareTo. A null other of a class returns 1. Members are then compared in
        /// declaration order with this.m.CompareTo(other.m), and the first nonzero result is
        /// returned; 0 means all members were equal. For members (a, b), a decides unless it ties,
        /// then b decides.
        /// </summary>
        private void CreateTypedCompareTo(TypeDeclaration typeDeclaration, List<IMemberElement> fields, ElementBuilder builder)
        {
            if (typeDeclaration == null)
                return;
            if (fields == null)
                return;
            if (builder == null)
                return;
            Method compareToMethod = builder.AddMethod(null, "int", STR_CompareTo);
            compareToMethod.Visibility = MemberVisibility.Public;
            const string tempVarName = "other";

            //Interface
            if (CodeRush.Language.IsBasic)
            {
                // Visual Basic names the generic interface member explicitly, as Implements
                // IComparable(Of P).CompareTo, built from the type name with its type parameters.
                TypeReferenceExpression typeRef = builder.BuildTypeReference("IComparable");
                typeRef.TypeArguments.Add(builder.BuildTypeReference(GetTypeName(typeDeclaration)));
                compareToMethod.AddImplementsExpression(builder.BuildQualifiedElementReference(typeRef, STR_CompareTo));
            }

            compareToMethod.Parameters.Add(builder.BuildParameter(GetTypeName(typeDeclaration), tempVarName, ArgumentDirection.In));
            // A structure parameter cannot be null, so structures get no guard here.
            if (typeDeclaration.ElementType != LanguageElementType.Struct)
                compareToMethod.AddNode(BuildParamContract(builder, tempVarName, 1));

            // result starts at 0 and is returned unchanged when every member ties. With members a
            // and b, this.a = 1 against other.a = 1 leaves 0 and moves on, then this.b = 5 against
            // other.b = 2 gives a positive value, which is returned.
            compareToMethod.AddNode(builder.BuildInitializedVariable("int", "result", 0));
            for (int i = 0; i < fields.Count; i++)
            {
                AddCompare(builder, tempVarName, fields[i], compareToMethod);
            }
            compareToMethod.AddNode(builder.BuildReturn(builder.BuildElementReference("result")));
        }
        /// <summary>
        /// Adds name&lt;T&gt; to the type's ancestor list, where T is the text GetTypeName gives,
        /// for example IComparable&lt;P&lt;T&gt;&gt; for P&lt;T&gt;. That whole text is passed as
        /// the name of a single type parameter, so it carries the type's own type arguments with
        /// it.
        /// </summary>
        private void ImplementGeneric(TypeDeclaration typeDeclaration, string name)
        {
            if (typeDeclaration == null)
                return;
            Interface generic = new Interface(name);
            GenericModifier modifier = new GenericModifier(new TypeParameterCollection() { new TypeParameter(GetTypeName(typeDeclaration)) });
            generic.SetGenericModifier(modifier);
            CodeRush.Source.ImplementInterface(typeDeclaration, generic);
        }
        /// <summary>
        /// Repeats the availability checks, also refusing enums, then generates both CompareTo
        /// methods from the IComparable members and inserts them with the same insertion and
        /// formatting steps as the ISerializable provider.
        /// </summary>
        private void cpImplementComparable_Apply(object sender, ApplyContentEventArgs ea)
        {
            SourcePoint initialCaret = SourcePoint.Empty;
            LanguageElement currentElement = ea.CodeActive;
            if (currentElement == null)
                return;
            TypeDeclaration typeDeclaration = currentElement as TypeDeclaration;
            if (typeDeclaration == null)
                return;
            if (typeDeclaration.ElementType == LanguageElementType.Delegate)
                return;
            if (!typeDeclaration.NameRange.Contains(ea.Caret))
                return;
            // Text is inserted only after the type's name, so this point still falls on the name
            // after the edits and is used below to find the reparsed declaration.
            initialCaret = ea.Caret;
            SourceTreeResolver sourceTreeResolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            if (sourceTreeResolver == null)
                return;
            ITypeElement typeElement = sourceTreeResolver.GetDeclaration(typeDeclaration) as ITypeElement;
            if (typeElement == null || typeElement.ElementType == LanguageElementType.Enum)
                return;

            if (ComparableIsImplemented(typeElement))
                return;

            List<IMemberElement> fields = GetIComparableFields(typeElement);
            if (fields == null || fields.Count == 0)
                return;

            ElementBuilder builder = CodeRush.Language.GetElementBuilder(ea.ActiveLanguage);
            CreateCompareTo(typeDeclaration, fields, builder);
            CreateTypedCompareTo(typeDeclaration, fields, builder);
            string code = builder.GenerateCode(ea.ActiveLanguage);
            SourcePoint insertionPoint = GetInsertionPoint(typeDeclaration);
            using (ea.TextDocument.NewCompoundAction(cpImplementComparable.DisplayName))
            {
                SourceRange range = ea.TextDocument.InsertText(insertionPoint, CodeRush.Language.IsBasic ? "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(code) : code);
                range = new SourceRange(range.Start, range.End.OffsetPoint(1, 0));
                ea.TextDocument.Format(range);
                CodeRush.Source.ImplementInterface(typeDeclaration, new Interface("IComparable"));
                // Adding IComparable changes the text, so the file is reparsed and the type is
                // fetched again at the saved caret; ImplementGeneric then works on that fresh node
                // to add IComparable<T> beside the plain interface.
                CodeRush.Source.ParseIfTextChanged();
                typeDeclaration = CodeRush.Source.GetNodeAt(initialCaret) as TypeDeclaration;
                ImplementGeneric(typeDeclaration, "IComparable");
            }
        }
        #endregion

        #region Implement IEquatable
        /// <summary>
        /// Treats the type as done when IEquatable, in either its plain or its `1 full-name form,
        /// is a written ancestor, or when it has a public override named Equals with any parameter
        /// list. A type that already overrides Equals(object) is therefore never offered the
        /// provider.
        /// </summary>
        private bool EquatableIsImplemented(ITypeElement typeDeclaration)
        {
            if (typeDeclaration == null)
                return false;

            if (DerivedFromSerializable(typeDeclaration, "System.IEquatable") || DerivedFromSerializable(typeDeclaration, "System.IEquatable`1"))
                return true;

            IMemberElementCollection nodes = typeDeclaration.Members;
            if (nodes == null)
                return false;
            if (nodes.Count == 0)
                return false;
            for (int i = 0; i < nodes.Count; i++)
            {
                IMethodElement method = nodes[i] as IMethodElement;
                if (method == null)
                    continue;
                if (method.Name != STR_Equals)
                    continue;
                if (method.Visibility != MemberVisibility.Public)
                    continue;
                if (!method.IsOverride)
                    continue;
                return true;
            }
            return false;
        }

        private void cpImplementIEquatable_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            LanguageElement currentElement = ea.CodeActive;
            if (currentElement == null)
                return;
            TypeDeclaration typeDeclaration = currentElement as TypeDeclaration;
            if (typeDeclaration == null)
                return;
            if (typeDeclaration.ElementType == LanguageElementType.Delegate)
                return;
            if (!typeDeclaration.NameRange.Contains(ea.Caret))
                return;
            SourceTreeResolver sourceTreeResolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            if (sourceTreeResolver == null)
                return;
            ITypeElement typeElement = sourceTreeResolver.GetDeclaration(typeDeclaration) as ITypeElement;
            if (typeElement == null)
                return;

            if (EquatableIsImplemented(typeElement))
                return;

            ea.Available = true;
        }
        /// <summary>
        /// Emits public override bool Equals(object obj). When obj is of this type it is cast and
        /// passed to the typed Equals; otherwise base.Equals(obj) decides. A null obj fails the
        /// type test, so the base call handles it.
        /// </summary>
        private void AddEqualsOverride(ElementBuilder elementBuilder, TypeDeclaration typeDeclaration)
        {
            Method equalsMethod = elementBuilder.AddMethod(null, "bool", STR_Equals);
            equalsMethod.Visibility = MemberVisibility.Public;
            equalsMethod.IsOverride = true;

            Param param = elementBuilder.BuildParameter("object", "obj", ArgumentDirection.In);
            equalsMethod.AddParameter(param);

            TypeCheck conditionTypeCheck = elementBuilder.BuildTypeCheck(elementBuilder.BuildElementReference("obj"), elementBuilder.BuildTypeReference(GetTypeName(typeDeclaration)));
            If ifNode = elementBuilder.BuildIf(conditionTypeCheck);
            TypeCastExpression typeCastExpression = elementBuilder.BuildTypeCast(elementBuilder.BuildTypeReference(GetTypeName(typeDeclaration)), elementBuilder.BuildElementReference("obj"));
            ExpressionCollection argList = new ExpressionCollection();
            argList.Add(typeCastExpression);
            MethodCallExpression methodCall = elementBuilder.BuildMethodCallExpression(elementBuilder.BuildElementReference(STR_Equals), argList);
            ifNode.AddNode(elementBuilder.BuildReturn(methodCall));
            equalsMethod.AddNode(ifNode);

            ExpressionCollection argList2 = new ExpressionCollection();
            argList2.Add(elementBuilder.BuildElementReference("obj"));
            Expression left = elementBuilder.BuildQualifiedElementReference(elementBuilder.BuildBaseReferenceExpression(), STR_Equals);
            MethodCallExpression methodCall2 = elementBuilder.BuildMethodCallExpression(left, argList2);
            equalsMethod.AddNode(elementBuilder.BuildReturn(methodCall2));
        }

        /// <summary>
        /// Emits a static equality operator for two instances of the type, its name taken from the
        /// active language. If first is null it returns whether second is also null; otherwise it
        /// returns first.Equals(second), which reaches the typed Equals. So null == null gives true
        /// and null == x gives false.
        /// </summary>
        private void AddEquality(ElementBuilder elementBuilder, TypeDeclaration typeDeclaration)
        {
            string equalityOperatorName = CodeRush.Language.GetOverloadableOperatorName(OperatorType.ValueEquality, 2);
            Method equalityOperator = elementBuilder.AddMethod(null, "bool", equalityOperatorName);
            const string param1Name = "first";
            const string param2Name = "second";
            equalityOperator.AddParameter(elementBuilder.BuildParameter(GetTypeName(typeDeclaration), param1Name, ArgumentDirection.In));
            equalityOperator.AddParameter(elementBuilder.BuildParameter(GetTypeName(typeDeclaration), param2Name, ArgumentDirection.In));
            equalityOperator.IsStatic = true;
            equalityOperator.Visibility = MemberVisibility.Public;
            equalityOperator.IsClassOperator = true;
            equalityOperator.OverloadsOperator = OperatorType.ValueEquality;

            Expression left = elementBuilder.BuildQualifiedElementReference(elementBuilder.BuildElementReference(param1Name), STR_Equals);
            ExpressionCollection argList = new ExpressionCollection();
            argList.Add(elementBuilder.BuildElementReference(param2Name));
            MethodCallExpression methodCall = elementBuilder.BuildMethodCallExpression(left, argList);

            // Casting both operands to object makes the null tests reference comparisons instead
            // of calls back into this operator.
            TypeCastExpression first = elementBuilder.BuildTypeCast(elementBuilder.BuildTypeReference("object"), elementBuilder.BuildElementReference(param1Name));
            TypeCastExpression second = elementBuilder.BuildTypeCast(elementBuilder.BuildTypeReference("object"), elementBuilder.BuildElementReference(param2Name));
            LanguageElement condition1 = GetNullCompareCondition(elementBuilder, first);
            LanguageElement condition2 = GetNullCompareCondition(elementBuilder, second);

            If ifNode = elementBuilder.BuildIf((Expression)condition1);
            ifNode.AddNode(elementBuilder.BuildReturn(condition2));
            equalityOperator.AddNode(ifNode);

            equalityOperator.AddNode(elementBuilder.BuildReturn(methodCall));
        }

        /// <summary>
        /// Emits the inequality operator as the negation of first == second in parentheses, so it
        /// always agrees with the equality operator built beside it.
        /// </summary>
        private void AddInequality(ElementBuilder elementBuilder, TypeDeclaration typeDeclaration)
        {
            string inequalityOperatorName = CodeRush.Language.GetOverloadableOperatorName(OperatorType.NonValueEquality, 2);
            Method inequalityOperator = elementBuilder.AddMethod(null, "bool", inequalityOperatorName);
            const string param1Name = "first";
            const string param2Name = "second";
            inequalityOperator.AddParameter(elementBuilder.BuildParameter(GetTypeName(typeDeclaration), param1Name, ArgumentDirection.In));
            inequalityOperator.AddParameter(elementBuilder.BuildParameter(GetTypeName(typeDeclaration), param2Name, ArgumentDirection.In));
            inequalityOperator.IsStatic = true;
            inequalityOperator.Visibility = MemberVisibility.Public;
            inequalityOperator.IsClassOperator = true;
            inequalityOperator.OverloadsOperator = OperatorType.NonValueEquality;

            RelationalOperation equalsOperator = elementBuilder.BuildRelationalOperation(elementBuilder.BuildElementReference(param1Name), RelationalOperator.Equal, elementBuilder.BuildElementReference(param2Name));
            ParenthesizedExpression wrapExpr = elementBuilder.BuildParenthesizedExpression(equalsOperator);
            LogicalInversion returnValue = elementBuilder.BuildLogicalInversion(wrapExpr);
            inequalityOperator.AddNode(elementBuilder.BuildReturn(returnValue));
        }
        /// <summary>
        /// Appends the member comparison to the typed Equals. Without an equatable base, one
        /// equality test per member is joined with logical And and returned; members a (a value
        /// type) and b (a reference type) give this.a.Equals(other.a) &amp;&amp; Equals(this.b,
        /// other.b). With an equatable base each test is inverted and joined with Or, so any
        /// differing member returns false and otherwise base.Equals(other) decides.
        /// </summary>
        private void AddFieldsComparison(Method equals, List<IMemberElement> fields, ElementBuilder elementBuilder, bool baseTypeIsEquatable)
        {
            Expression lastExpression = null;
            if (fields.Count == 0)
                equals.AddNode(elementBuilder.BuildComment("TODO: add a comparison of properties and fields here.", CommentType.Undefined));

            for (int i = 0; i < fields.Count; i++)
            {
                IMemberElement field = fields[i];
                if (field == null)
                    continue;
                IHasType fieldWithType = field as IHasType;
                if (fieldWithType == null || fieldWithType.Type == null)
                    continue;
                ITypeElement typeOfField = fieldWithType.Type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                // Members whose type does not resolve are skipped, except arrays and nullables,
                // which are compared without a resolved type.
                if (typeOfField == null && !fieldWithType.Type.IsArrayType && !fieldWithType.Type.IsNullable)
                    continue;
                if (fieldWithType.Type.IsArrayType)
                    equals.AddNode(elementBuilder.BuildComment("TODO: add structural comparison for arrays.", CommentType.Undefined));
                ElementReferenceExpression left1 = elementBuilder.BuildQualifiedElementReference(elementBuilder.BuildThisReferenceExpression(), field.Name);
                ElementReferenceExpression right = elementBuilder.BuildQualifiedElementReference(elementBuilder.BuildElementReference("other"), field.Name);
                ExpressionCollection argList = new ExpressionCollection();
                Expression equalExpr = null;
                // Value types, arrays and nullables are compared with the member's own Equals. Any
                // other type uses the two-argument static Equals, which accepts null on either
                // side, so a null this.b does not throw.
                if (fieldWithType.Type.IsArrayType || fieldWithType.Type.IsNullable || typeOfField.Is("System.ValueType"))
                {
                    ElementReferenceExpression left = elementBuilder.BuildQualifiedElementReference(left1, STR_Equals);
                    argList.Add(right);
                    equalExpr = elementBuilder.BuildMethodCallExpression(left, argList);

                    // With an equatable base each test is negated here, so the joined chain asks
                    // whether any member differs rather than whether all match.
                    if (baseTypeIsEquatable)
                        equalExpr = elementBuilder.BuildLogicalInversion(equalExpr);
                }
                else
                {
                    ElementReferenceExpression left = elementBuilder.BuildElementReference(STR_Equals);
                    argList.Add(left1);
                    argList.Add(right);
                    equalExpr = elementBuilder.BuildMethodCallExpression(left, argList);
                    if (baseTypeIsEquatable)
                        equalExpr = elementBuilder.BuildLogicalInversion(equalExpr);
                }
                // The first test starts the chain and each later one is joined on the right, so
                // the tests read in member order.
                if (lastExpression != null)
                    lastExpression = elementBuilder.BuildLogicalOperation(lastExpression, baseTypeIsEquatable ? LogicalOperator.BooleanOr : LogicalOperator.BooleanAnd, equalExpr);
                else
                    lastExpression = equalExpr;
            }
            if (baseTypeIsEquatable)
            {
                if (lastExpression != null)
                {
                    If ifNode = elementBuilder.BuildIf(lastExpression);
                    ifNode.AddNode(elementBuilder.BuildReturn(elementBuilder.BuildPrimitiveFromObject(false)));
                    equals.AddNode(ifNode);
                }
                ExpressionCollection argList = new ExpressionCollection();
                argList.Add(elementBuilder.BuildElementReference("other"));
                Expression equalsMethodReference = elementBuilder.BuildQualifiedElementReference(elementBuilder.BuildBaseReferenceExpression(), STR_Equals);
                MethodCallExpression equalsBaseCall = elementBuilder.BuildMethodCallExpression(equalsMethodReference, argList);
                equals.AddNode(elementBuilder.BuildReturn(equalsBaseCall));
            }
            else
            {
                if (lastExpression != null)
                    equals.AddNode(elementBuilder.BuildReturn(lastExpression));
                else
                    equals.AddNode(elementBuilder.BuildReturn(elementBuilder.BuildPrimitiveFromObject(false)));
            }
        }
        /// <summary>
        /// Emits the Equals that takes the type itself, the member the interface requires. Before
        /// any member is compared it returns false when other is null and true when other is this
        /// very instance; Visual Basic also gets an Implements IEquatable(Of P).Equals clause.
        /// </summary>
        private void AddTypedEquals(ElementBuilder elementBuilder, TypeDeclaration typeDeclaration, List<IMemberElement> fields, bool baseTypeIsEquatable)
        {
            Method equalsMethod = elementBuilder.AddMethod(null, "bool", STR_Equals);

            //Interface
            if (CodeRush.Language.IsBasic)
            {
                TypeReferenceExpression typeRef = elementBuilder.BuildTypeReference("IEquatable");
                typeRef.TypeArguments.Add(elementBuilder.BuildTypeReference(GetTypeName(typeDeclaration)));
                equalsMethod.AddImplementsExpression(elementBuilder.BuildQualifiedElementReference(typeRef, STR_Equals));
            }

            equalsMethod.IsOverloads = true;
            equalsMethod.Visibility = MemberVisibility.Public;
            Param param = elementBuilder.BuildParameter(GetTypeName(typeDeclaration), "other", ArgumentDirection.In);
            equalsMethod.AddParameter(param);

            ExpressionCollection argList = new ExpressionCollection();
            // ReferenceEquals compares references directly, whatever equality operators the type
            // defines, which here includes the ones generated beside this method.
            argList.Add(BuildNullReference(elementBuilder));
            argList.Add(elementBuilder.BuildElementReference("other"));
            MethodCallExpression methodCall = elementBuilder.BuildMethodCallExpression(elementBuilder.BuildElementReference("ReferenceEquals"), argList);
            If ifNode = elementBuilder.BuildIf(methodCall);
            ifNode.AddNode(elementBuilder.BuildReturn(elementBuilder.BuildPrimitiveFromObject(false)));
            equalsMethod.AddNode(ifNode);

            ExpressionCollection argList2 = new ExpressionCollection();
            argList2.Add(elementBuilder.BuildThisReferenceExpression());
            argList2.Add(elementBuilder.BuildElementReference("other"));
            MethodCallExpression methodCall2 = elementBuilder.BuildMethodCallExpression(elementBuilder.BuildElementReference("ReferenceEquals"), argList2);
            If ifNode2 = elementBuilder.BuildIf(methodCall2);
            ifNode2.AddNode(elementBuilder.BuildReturn(elementBuilder.BuildPrimitiveFromObject(true)));
            equalsMethod.AddNode(ifNode2);

            AddFieldsComparison(equalsMethod, fields, elementBuilder, baseTypeIsEquatable);
        }

        /// <summary>
        /// Builds the C# body of GetHashCode inside unchecked, so the repeated multiplication wraps
        /// on overflow instead of throwing in a checked build. hashCode starts from
        /// base.GetHashCode() for an equatable base and from 47 otherwise; each member is then
        /// mixed in and hashCode is returned.
        /// </summary>
        private Unchecked GetUncheckedStatement(ElementBuilder elementBuilder, List<IMemberElement> fields, bool baseTypeIsEquatable)
        {
            Unchecked uncheckedNode = elementBuilder.BuildUnchecked();

            Expression fistValue;
            if (baseTypeIsEquatable)
                fistValue = elementBuilder.BuildMethodCallExpression(elementBuilder.BuildQualifiedElementReference(elementBuilder.BuildBaseReferenceExpression(), "GetHashCode"));
            else
                fistValue = elementBuilder.BuildPrimitiveFromObject(47);
            uncheckedNode.AddNode(elementBuilder.BuildInitializedVariable("int", "hashCode", fistValue));
            AddFieldsGetHashCode(elementBuilder, fields, uncheckedNode);
            uncheckedNode.AddNode(elementBuilder.BuildReturn(elementBuilder.BuildElementReference("hashCode")));
            return uncheckedNode;
        }

        /// <summary>
        /// Emits public override int GetHashCode(). C# gets the unchecked block; Visual Basic,
        /// which has no unchecked block, keeps hashCode in a Long, masks each step to 31 bits and
        /// returns CInt(hashCode).
        /// </summary>
        private void AddGetHashCode(ElementBuilder elementBuilder, List<IMemberElement> fields, bool baseTypeIsEquatable)
        {
            Method getHashCodeMethod = elementBuilder.AddMethod(null, "int", "GetHashCode");
            getHashCodeMethod.Visibility = MemberVisibility.Public;
            getHashCodeMethod.IsOverride = true;
            if (!CodeRush.Language.IsBasic)
            {
                Unchecked uncheckedNode = GetUncheckedStatement(elementBuilder, fields, baseTypeIsEquatable);
                getHashCodeMethod.AddNode(uncheckedNode);
            }
            else
            {
                Expression fistValue;
                if (baseTypeIsEquatable)
                    fistValue = elementBuilder.BuildMethodCallExpression(elementBuilder.BuildQualifiedElementReference(elementBuilder.BuildBaseReferenceExpression(), "GetHashCode"));
                else
                    fistValue = elementBuilder.BuildPrimitiveFromObject(47);
                // With the seed 47 and one member whose hash is 3, the step gives (47 * 53 + 3)
                // And &H7FFFFFFF = 2494, which the closing CInt takes without overflow.
                getHashCodeMethod.AddNode(elementBuilder.BuildInitializedVariable("Long", "hashCode", fistValue));
                AddVBFieldsGetHashCode(elementBuilder, fields, getHashCodeMethod);

                ExpressionCollection argList = new ExpressionCollection();
                argList.Add(elementBuilder.BuildElementReference("hashCode"));
                getHashCodeMethod.AddNode(elementBuilder.BuildReturn(elementBuilder.BuildMethodCallExpression(elementBuilder.BuildElementReference("CInt"), argList)));
            }
        }
        /// <summary>
        /// Null test in the active language, Is Nothing in Visual Basic and == null elsewhere. The
        /// reference is cloned, leaving the caller's node free for its other uses.
        /// </summary>
        private LanguageElement GetNullCompareCondition(ElementBuilder elementBuilder, Expression reference)
        {
            LanguageElement result;

            if (CodeRush.Language.IsBasic)
                result = elementBuilder.BuildIs(reference.Clone(), BuildNullReference(elementBuilder));
            else
                result = elementBuilder.BuildRelationalOperation(reference.Clone(), RelationalOperator.Equal, BuildNullReference(elementBuilder));

            return result;
        }
        /// <summary>
        /// Not-null test in the active language, IsNot Nothing in Visual Basic and != null
        /// elsewhere; as with the null test, the reference is cloned so the caller can still place
        /// it elsewhere.
        /// </summary>
        private LanguageElement GetNotNullCompareCondition(ElementBuilder elementBuilder, Expression reference)
        {
            LanguageElement result;

            if (CodeRush.Language.IsBasic)
                result = elementBuilder.BuildIsNot(reference.Clone(), BuildNullReference(elementBuilder));
            else
                result = elementBuilder.BuildRelationalOperation(reference.Clone(), RelationalOperator.NotEqual, BuildNullReference(elementBuilder));

            return result;
        }
        /// <summary>
        /// Appends one mixing step per member: hashCode = (hashCode * 53) ^ this.m.GetHashCode().
        /// From the seed 47 and a member hash of 3 this gives 2491 ^ 3 = 2488. Members are skipped
        /// on the same terms as in the Equals comparison, so both methods look at the same members.
        /// </summary>
        private void AddFieldsGetHashCode(ElementBuilder elementBuilder, List<IMemberElement> fields, LanguageElement parent)
        {
            if (fields.Count == 0)
            {
                parent.AddNode(elementBuilder.BuildComment("TODO: add a hash code calculation of properties and fields here.", CommentType.Undefined));
                return;
            }
            for (int i = 0; i < fields.Count; i++)
            {
                IMemberElement field = fields[i];
                if (field == null)
                    continue;
                IHasType fieldWithType = field as IHasType;
                if (fieldWithType == null || fieldWithType.Type == null)
                    continue;
                ITypeElement typeOfField = fieldWithType.Type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                if (typeOfField == null && !fieldWithType.Type.IsArrayType && !fieldWithType.Type.IsNullable)
                    continue;
                if (fieldWithType.Type.IsArrayType)
                    parent.AddNode(elementBuilder.BuildComment("TODO: add hash code calculation for array content.", CommentType.Undefined));

                Expression leftInBrackets = new BinaryOperatorExpression(elementBuilder.BuildElementReference("hashCode"), BinaryOperatorType.Multiply, elementBuilder.BuildPrimitiveFromObject(53));
                leftInBrackets = elementBuilder.BuildParenthesizedExpression(leftInBrackets);

                ElementReferenceExpression left = elementBuilder.BuildQualifiedElementReference(elementBuilder.BuildThisReferenceExpression(), field.Name);
                MethodCallExpression right = elementBuilder.BuildMethodCallExpression(elementBuilder.BuildQualifiedElementReference(left, "GetHashCode"));
                LogicalOperation bitOrExpr = elementBuilder.BuildLogicalOperation(leftInBrackets, LogicalOperator.BitwiseXor, right);
                Assignment assignment = elementBuilder.BuildAssignment(elementBuilder.BuildElementReference("hashCode"), bitOrExpr);
                // Reference types and arrays run the step only when the member is not null,
                // nullables only when HasValue is true, and other value types always, so a null or
                // empty member leaves hashCode unchanged instead of calling GetHashCode on it.
                if (fieldWithType.Type.IsArrayType || (typeOfField != null && !typeOfField.Is("System.ValueType")))
                {
                    LanguageElement ifCondition = null;
                    ifCondition = GetNotNullCompareCondition(elementBuilder, left);
                    If nullCheck = elementBuilder.BuildIf((Expression)ifCondition);
                    nullCheck.AddNode(assignment);
                    parent.AddNode(nullCheck);
                }
                else if (fieldWithType.Type.IsNullable)
                {
                    ElementReferenceExpression hasValue = elementBuilder.BuildQualifiedElementReference(left, "HasValue");
                    If nullCheck = elementBuilder.BuildIf(hasValue);
                    nullCheck.AddNode(assignment);
                    parent.AddNode(nullCheck);
                }
                else
                    parent.AddNode(assignment);
            }
        }

        /// <summary>
        /// Visual Basic form of the same loop: hashCode = CInt((hashCode * 53 +
        /// this.m.GetHashCode()) And &amp;H7FFFFFFFL). Addition takes the place of the xor, and the
        /// mask clears the sign bit and everything above 31 bits, so the Long stays small and the
        /// CInt never overflows.
        /// </summary>
        private void AddVBFieldsGetHashCode(ElementBuilder elementBuilder, List<IMemberElement> fields, Method parent)
        {
            if (fields.Count == 0)
            {
                parent.AddNode(elementBuilder.BuildComment("TODO: add a hash code calculation of properties and fields here.", CommentType.Undefined));
                return;
            }
            for (int i = 0; i < fields.Count; i++)
            {
                IMemberElement field = fields[i];
                if (field == null)
                    continue;
                IHasType fieldWithType = field as IHasType;
                if (fieldWithType == null || fieldWithType.Type == null)
                    continue;
                ITypeElement typeOfField = fieldWithType.Type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                if (typeOfField == null && !fieldWithType.Type.IsArrayType && !fieldWithType.Type.IsNullable)
                    continue;
                if (fieldWithType.Type.IsArrayType)
                    parent.AddNode(elementBuilder.BuildComment("TODO: add hash code calculation for array content.", CommentType.Undefined));

                Expression leftInBrackets = new BinaryOperatorExpression(elementBuilder.BuildElementReference("hashCode"), BinaryOperatorType.Multiply, elementBuilder.BuildPrimitiveFromObject(53));

                ElementReferenceExpression left = elementBuilder.BuildQualifiedElementReference(elementBuilder.BuildThisReferenceExpression(), field.Name);
                MethodCallExpression right = elementBuilder.BuildMethodCallExpression(elementBuilder.BuildQualifiedElementReference(left, "GetHashCode"));
                leftInBrackets = new BinaryOperatorExpression(leftInBrackets, BinaryOperatorType.Add, right);
                leftInBrackets = elementBuilder.BuildParenthesizedExpression(leftInBrackets);
                LogicalOperation bitOrExpr = elementBuilder.BuildLogicalOperation(leftInBrackets, LogicalOperator.BitwiseAnd, elementBuilder.BuildPrimitive("&H7FFFFFFFL"));
                ExpressionCollection argList = new ExpressionCollection();
                argList.Add(bitOrExpr);
                MethodCallExpression cintExpr = elementBuilder.BuildMethodCallExpression(elementBuilder.BuildElementReference("CInt"), argList);
                Assignment assignment = elementBuilder.BuildAssignment(elementBuilder.BuildElementReference("hashCode"), cintExpr);
                // Same guards as in the C# loop: a not-null test for reference types and arrays,
                // HasValue for nullables, and no guard for other value types.
                if (fieldWithType.Type.IsArrayType || (typeOfField != null && !typeOfField.Is("System.ValueType")))
                {
                    LanguageElement ifCondition = null;
                    ifCondition = GetNotNullCompareCondition(elementBuilder, left);
                    If nullCheck = elementBuilder.BuildIf((Expression)ifCondition);
                    nullCheck.AddNode(assignment);
                    parent.AddNode(nullCheck);
                }
                else if (fieldWithType.Type.IsNullable)
                {
                    ElementReferenceExpression hasValue = elementBuilder.BuildQualifiedElementReference(left, "HasValue");
                    If nullCheck = elementBuilder.BuildIf(hasValue);
                    nullCheck.AddNode(assignment);
                    parent.AddNode(nullCheck);
                }
                else
                    parent.AddNode(assignment);
            }
        }

        /// <summary>
        /// Basic inserts at the end of the declaration line, the code (less its last line end) then
        /// starting on a line of its own; C# inserts just after the opening brace.
        /// </summary>
        /// <summary>
        /// The type's name with its type parameters, as the active language writes it (P&lt;T&gt;,
        /// P(Of T)), for the members' parameters, casts and the interfaces' type arguments.
        /// </summary>
        private string GetTypeName(TypeDeclaration typeDeclaration)
        {
            if (!typeDeclaration.IsGeneric)
                return typeDeclaration.Name;
            List<string> names = new List<string>();
            foreach (TypeParameter parameter in typeDeclaration.TypeParameters)
                names.Add(parameter.Name);
            if (CodeRush.Language.IsBasic)
                return typeDeclaration.Name + "(Of " + String.Join(", ", names) + ")";
            return typeDeclaration.Name + "<" + String.Join(", ", names) + ">";
        }

        /// <summary>
        /// C# members go right after the opening brace of the body, ahead of any members already
        /// there.
        /// </summary>
        private SourcePoint GetInsertionPoint(TypeDeclaration typeDeclaration)
        {
            if (CodeRush.Language.IsBasic)
            {
                // A Visual Basic type opens with its Inherits and Implements statements; the members
                // go in after the last of them, else after the type's header.
                SourcePoint start = typeDeclaration.BlockCodeRange.Start;
                if (typeDeclaration.PrimaryAncestorType != null)
                    start = typeDeclaration.PrimaryAncestorType.Range.End;
                // Tested after the primary ancestor, so when both are present the end of the last
                // Implements entry wins.
                if (typeDeclaration.SecondaryAncestorTypes != null && typeDeclaration.SecondaryAncestorTypes.Count > 0)
                    start = typeDeclaration.SecondaryAncestorTypes[typeDeclaration.SecondaryAncestorTypes.Count - 1].Range.End;
                return start;
            }
            else
                return typeDeclaration.BlockStart.End;
        }

        /// <summary>
        /// Resolves the base type and asks whether it descends from IEquatable in either name form;
        /// no base type, or one that does not resolve, counts as false. The answer decides whether
        /// Equals and GetHashCode build on the base implementations.
        /// </summary>
        private bool BaseTypeIsEquatable(TypeDeclaration type, SourceTreeResolver resolver)
        {
            ITypeElement baseType = type.GetBaseType(resolver);

            if (baseType == null)
                return false;

            return baseType.DescendsFrom("System.IEquatable`1") || baseType.DescendsFrom("System.IEquatable");
        }

        private void cpImplementIEquatable_Apply(object sender, ApplyContentEventArgs ea)
        {
            LanguageElement currentElement = ea.CodeActive;
            if (currentElement == null)
                return;
            TypeDeclaration typeDeclaration = currentElement as TypeDeclaration;
            if (typeDeclaration == null)
                return;
            if (typeDeclaration.ElementType == LanguageElementType.Delegate)
                return;
            if (!typeDeclaration.NameRange.Contains(ea.Caret))
                return;
            SourceTreeResolver sourceTreeResolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            if (sourceTreeResolver == null)
                return;
            ITypeElement typeElement = sourceTreeResolver.GetDeclaration(typeDeclaration) as ITypeElement;
            if (typeElement == null)
                return;

            if (EquatableIsImplemented(typeElement))
                return;

            List<IMemberElement> fields = GetFields(typeElement);
            // Asked once here and handed to both the typed Equals and GetHashCode, so the two
            // agree on whether to defer to the base type.
            bool baseTypeIsEquatable = BaseTypeIsEquatable(typeDeclaration, sourceTreeResolver);

            ElementBuilder elementBuilder = CodeRush.Language.GetElementBuilder(ea.ActiveLanguage);
            AddEqualsOverride(elementBuilder, typeDeclaration);
            AddEquality(elementBuilder, typeDeclaration);
            AddInequality(elementBuilder, typeDeclaration);
            AddTypedEquals(elementBuilder, typeDeclaration, fields, baseTypeIsEquatable);
            AddGetHashCode(elementBuilder, fields, baseTypeIsEquatable);

            string code = elementBuilder.GenerateCode(ea.ActiveLanguage);
            SourcePoint insertionPoint = GetInsertionPoint(typeDeclaration);
            using (ea.TextDocument.NewCompoundAction(cpImplementIEquatable.DisplayName))
            {
                SourceRange range = ea.TextDocument.InsertText(insertionPoint, CodeRush.Language.IsBasic ? "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(code) : code);
                range = new SourceRange(range.Start, range.End.OffsetPoint(1, 0));
                ea.TextDocument.Format(range);
                ImplementGeneric(typeDeclaration, "IEquatable");
            }
        }
        #endregion

        #region Shared
        /// <summary>
        /// Only the IEquatable provider has this handler; Handled is set for every language asked
        /// about, and it is true just for the CSharp and Basic IDs.
        /// </summary>
        private void cpImplementIEquatable_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = (ea.LanguageID == "CSharp" || ea.LanguageID == "Basic");
        }
        #endregion
    }
}
