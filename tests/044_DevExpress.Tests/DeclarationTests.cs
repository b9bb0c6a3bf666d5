using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class DeclarationTests
	{
		// a.cs > namespace Shop > public class Cart : Base, IDisposable
		//   bool Add(int count, ref string name) { }   bool Add(string item)   void Clear()
		//   decimal Total { get; }   int _count;   enum State { Empty }   // comment
		class Tree
		{
			public SourceFile File = new SourceFile("/src/a.cs");
			public Namespace Shop = new Namespace("Shop");
			public Class Cart = new Class("Cart");
			public Method Add = new Method("bool", "Add");
			public Param Count = new Param("int", "count");
			public Param Name = new Param("string", "name", ArgumentDirection.Ref);
			public Method AddItem = new Method("bool", "Add");
			public Method Clear = new Method("Clear");
			public Property Total = new Property("decimal", "Total");
			public Get Getter = new Get();
			public Variable Field = new Variable("int", "_count");
			public Enumeration State = new Enumeration("State");
			public EnumElement Empty = new EnumElement("Empty");
			public Comment Comment = new Comment();

			public Tree()
			{
				File.AddNode(Shop);
				Shop.AddNode(Cart);
				Cart.SetVisibility(MemberVisibility.Public);
				Cart.PrimaryAncestorType = new TypeReferenceExpression("Base");
				Cart.AddSecondaryAncestorType(new TypeReferenceExpression("System.IDisposable"));
				Add.AddParameter(Count);
				Add.AddParameter(Name);
				AddItem.AddParameter(new Param("string", "item"));
				Total.AddNode(Getter);
				State.AddNode(Empty);
				Cart.AddNode(Add);
				Cart.AddNode(AddItem);
				Cart.AddNode(Clear);
				Cart.AddNode(Total);
				Cart.AddNode(Field);
				Cart.AddNode(State);
				Cart.AddNode(Comment);
			}
		}

		[Fact]
		public void Members_AreFoundByNameAndKind()
		{
			Tree t = new Tree();

			Assert.Equal(6, t.Cart.Members.Count);                  // the comment is no member
			Assert.Same(t.Total, t.Cart.FindMember("Total"));
			Assert.Null(t.Cart.FindMember("Missing"));
			Assert.Equal(2, t.Cart.FindMembers("Add").Count);
			ITypeElement type = t.Cart;
			Assert.Same(t.State, type.FindMember("State"));
			Assert.IsAssignableFrom<IMethodElement>(type.FindMember("Clear"));
			Assert.IsAssignableFrom<IFieldElement>(type.FindMember("_count"));
			Assert.IsAssignableFrom<IPropertyElement>(type.FindMember("Total"));
			Assert.Equal(new object[] { t.Add, t.AddItem, t.Clear }, t.Cart.AllMethods.Cast<object>());
			Assert.Equal(new object[] { t.Cart }, t.Shop.Types.Cast<object>());
			Assert.Same(t.Empty, ((ITypeElement)t.State).Members[0]);
		}

		[Fact]
		public void Visibility_WrittenOrDefaultForWhereItStands()
		{
			Tree t = new Tree();
			Class top = new Class("Top");
			t.Shop.AddNode(top);
			Interface contract = new Interface("IContract");
			Method declared = new Method("void", "Run");
			contract.AddNode(declared);
			t.Shop.AddNode(contract);

			Assert.Equal(MemberVisibility.Public, t.Cart.Visibility);
			Assert.False(t.Cart.IsDefaultVisibility);
			Assert.Equal(MemberVisibility.Internal, top.Visibility);          // a type outside any type
			Assert.Equal(MemberVisibility.Private, t.State.Visibility);       // a nested type
			Assert.Equal(MemberVisibility.Private, t.Clear.Visibility);
			Assert.True(t.Clear.IsDefaultVisibility);
			Assert.Equal(MemberVisibility.Public, declared.Visibility);       // an interface member
			Assert.Equal(MemberVisibility.Public, t.Empty.Visibility);        // an enumeration item

			t.Total.SetVisibility(MemberVisibility.Protected);
			Assert.Equal(MemberVisibility.Protected, t.Getter.Visibility);    // an accessor takes its property's
			t.Getter.Visibility = MemberVisibility.Private;
			Assert.Equal(MemberVisibility.Private, t.Getter.Visibility);
		}

		[Fact]
		public void Modifiers_ReadBackEachOnItsOwn()
		{
			Tree t = new Tree();
			t.Add.IsStatic = true;
			t.Add.IsVirtual = true;
			t.Add.IsVirtual = false;
			IMemberElement member = t.Add;

			Assert.True(member.IsStatic);
			Assert.False(member.IsVirtual);
			Assert.False(member.IsAbstract);
			Assert.False(t.AddItem.IsStatic);
			Assert.True(t.Total.IsReadOnly);                // a getter without a setter
			t.Total.AddNode(new Set());
			Assert.False(t.Total.IsReadOnly);
			Assert.True(new Const("int", "Max", null).IsConst);
			Assert.Equal(MethodTypeEnum.Function, t.Add.MethodType);
			Assert.Equal(MethodTypeEnum.Void, new Method("void", "Run").MethodType);
		}

		[Fact]
		public void Signature_NamesParameterTypesWithDirections()
		{
			Tree t = new Tree();
			Property indexer = new Property("string", "this");
			indexer.AddParameter(new Param("int", "index"));
			Method extension = new Method("int", "Count");
			extension.IsStatic = true;
			extension.AddParameter(new ExtensionMethodParam("string", "s"));
			extension.AddParameter(new Param("char[]", "chars", ArgumentDirection.ParamArray));

			Assert.Equal("Add(int, ref string)", t.Add.Signature);
			Assert.Equal("Add(string)", SignatureBuilder.GetSignature(t.AddItem));
			Assert.Equal("Clear()", t.Clear.Signature);
			Assert.Equal("Total", t.Total.Signature);
			Assert.Equal("this(int)", indexer.Signature);
			Assert.True(indexer.IsIndexed);
			Assert.False(t.Total.IsIndexed);
			Assert.Equal("Count(string, params char[])", extension.Signature);
			Assert.True(extension.IsExtensionMethod());
			Assert.False(t.Add.IsExtensionMethod());
		}

		[Fact]
		public void Parents_AreTheEnclosingDeclarations()
		{
			Tree t = new Tree();
			IElement count = t.Count;

			Assert.Same(t.Add, count.ParentMethod);
			Assert.Same(t.Add, count.ParentMember);
			Assert.Same(t.Cart, count.ParentType);
			Assert.Same(t.Shop, count.ParentNamespace);
			Assert.Same(t.Cart, t.Add.ParentType);
			Assert.Same(t.Cart, t.Add.ParentMember);
			Assert.Same(t.Cart, t.State.ParentType);
			Assert.Null(t.Cart.ParentType);
			Assert.Same(t.Total, t.Getter.ParentProperty);
			Assert.Same(t.Total, t.Getter.ParentMember);
			Assert.Equal("Shop.Cart.Add", t.Add.FullName);
			Assert.Same(t.Cart, t.Empty.GetParentClassInterfaceStructOrModule());
			Assert.True(t.State.IsNestedType);
			Assert.False(t.Cart.IsNestedType);
			Assert.True(t.Cart.IsTypeDeclaration);
			Assert.True(t.Field.IsField);
			Assert.False(t.Count.IsField);
			Assert.True(t.Count.IsParameter);
			Assert.Null(t.Getter.ParentMethod);                 // a property is no method
		}

		[Fact]
		public void Parameters_WriteThroughToTheMethod()
		{
			Tree t = new Tree();
			Param extra = new Param("int", "extra");

			t.Clear.Parameters.Add(extra);
			Assert.Same(t.Clear, extra.Parent);
			Assert.Equal(1, t.Clear.ParameterCount);
			Assert.Equal(new object[] { t.Count, t.Name }, t.Add.Parameters.Cast<object>());
			Assert.Equal(1, ((IWithParameters)t.Add).Parameters.IndexOf(t.Name));

			t.Add.Parameters.Remove(t.Count);
			Assert.Null(t.Count.Parent);
			Assert.Equal("Add(ref string)", t.Add.Signature);
		}

		[Fact]
		public void Ancestors_PrimaryFirstAndDelegateTypesAreNone()
		{
			Tree t = new Tree();
			DelegateDefinition handler = new DelegateDefinition("void", "Handler");
			handler.AddParameter(new Param("object", "sender"));

			Assert.Equal("Base", t.Cart.PrimaryAncestorType.Name);
			Assert.Equal("System.IDisposable", Assert.Single(t.Cart.SecondaryAncestorTypes).Name);
			Assert.True(t.Cart.DescendsFrom("Base"));
			Assert.True(t.Cart.DescendsFrom("System.IDisposable"));
			Assert.False(t.Cart.DescendsFrom("Other"));
			Assert.True(t.Cart.Is("Shop.Cart"));
			Assert.Null(t.Cart.GetBaseType());                      // Base is declared nowhere

			Class root = new Class("Root");
			Class baseClass = new Class("Base");
			baseClass.PrimaryAncestorType = new TypeReferenceExpression("Root");
			t.Shop.AddNode(root);
			t.Shop.AddNode(baseClass);
			Assert.Same(baseClass, t.Cart.GetBaseType());
			Assert.Equal(new ITypeElement[] { baseClass }, t.Cart.GetBaseTypes());
			Assert.True(t.Cart.DescendsFrom("Shop.Root"));          // through Base
			Assert.False(root.DescendsFrom("Shop.Cart"));
			Assert.Empty(handler.SecondaryAncestorTypes);
			Assert.False(handler.DescendsFrom("void"));
			Assert.Equal("Handler(object)", SignatureBuilder.GetSignature(handler));
		}

		[Fact]
		public void Clone_MapsOwnedReferencesToTheCopies()
		{
			Tree t = new Tree();
			t.Add.AddTypeParameter(new TypeParameter("T"));
			t.Add.ImplementsExpressions.Add(new ElementReferenceExpression("IAdder.Add"));

			Method copy = (Method)t.Add.Clone();
			Assert.NotSame(t.Add.MemberTypeReference, copy.MemberTypeReference);
			Assert.Same(copy, copy.MemberTypeReference.Parent);
			Assert.Equal("bool", copy.MemberType);
			Assert.Equal("Add(int, ref string)", copy.Signature);
			Assert.NotSame(t.Count, copy.Parameters[0]);
			Assert.Same(copy, copy.GenericModifier.Parent);
			Assert.NotNull(copy.TypeParameters.Find("T"));
			Assert.True(copy.IsGeneric);
			Expression implemented = copy.ImplementsExpressions[0];
			Assert.NotSame(t.Add.ImplementsExpressions[0], implemented);
			Assert.Same(copy, implemented.Parent);
			Assert.Equal("IAdder.Add", ((IMemberElement)copy).Implements[0].Name);

			ElementCloneOptions upToMembers = new ElementCloneOptions();
			upToMembers.CloneUpToMembers = true;
			t.Clear.AddNode(new Comment());
			t.Getter.AddNode(new Comment());
			Class shape = (Class)t.Cart.Clone(upToMembers);
			Method clear = (Method)shape.FindMember("Clear");
			Property total = (Property)shape.FindMember("Total");
			Assert.Equal(0, clear.NodeCount);                        // bodies are left out
			Assert.NotNull(total.Getter);                            // accessors stay, without bodies
			Assert.Equal(0, total.Getter.NodeCount);
			Assert.Equal("Add(int, ref string)", ((Member)shape.FindMember("Add")).Signature);

			TypeReferenceExpression text = new TypeReferenceExpression("string");
			LanguageElement.ReplaceChildElement(copy.MemberTypeReference, text);
			Assert.Same(text, copy.MemberTypeReference);
			Assert.Equal("bool", t.Add.MemberType);
		}

		[Fact]
		public void SourceTreeComparer_ReportsChangedSignatureAsDeleteAndInsert()
		{
			Tree before = new Tree();
			Tree after = new Tree();
			after.Name.MemberType = "object";                     // Add(int, ref object): a new signature
			after.Clear.AddNode(new Comment());                   // Clear's body changed
			after.Total.SetVisibility(MemberVisibility.Public);   // Total's visibility changed

			CodeDifferenceCollection differences = new SourceTreeComparer().FindCodeDifferences(before.Cart, after.Cart);

			Assert.Equal(5, differences.Count);
			Assert.Equal(CodeDifferenceType.DeletedElement, differences[0].Difference);
			Assert.Same(before.Add, differences[0].Element);
			Assert.Equal(CodeDifferenceType.NewElement, differences[1].Difference);
			Assert.Same(after.Add, differences[1].Element);
			Assert.Equal(CodeDifferenceType.MemberContent, differences[2].Difference);
			Assert.Same(before.Clear, differences[2].Element);
			Assert.Same(before.Total, differences[3].Element);
			Assert.Same(after.Total, differences[4].Element);
		}
	}
}
