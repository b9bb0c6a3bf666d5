/*
 * Writes C++ and C++/CLI type declarations as source text. Each declaration kind maps to a
 * keyword, and GenerateTypeDeclaration writes the access specifiers, the keyword, the qualified
 * name, the base list and the braced body, in that order. Managed kinds first write a generic
 * parameter header with its where clauses and the member visibility, then take the same path.
 * Module declarations produce no output.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using System.Collections;

namespace TelraTro
{
    public class CppTypeDeclarationCodeGen : TypeDeclarationCodeGenBase
    {
        public CppTypeDeclarationCodeGen(CodeGen codeGen) : base(codeGen)
        {
        }

        protected override void GenerateModuleDeclaration(Module type)
        {
        }

        /// <summary>
        /// Writes the keyword for an inheritance visibility; Unspecified, and any value without a
        /// case, writes nothing, which is why the caller adds the following space only for
        /// specified values.
        /// </summary>
        void WriteAncestorVisibility(AncestorVisibilityType visibilityType)
        {
            switch (visibilityType)
            {
                case AncestorVisibilityType.Public:
                    Code.Write("public");
                    break;
                case AncestorVisibilityType.Private:
                    Code.Write("private");
                    break;
                case AncestorVisibilityType.Protected:
                    Code.Write("protected");
                    break;
                case AncestorVisibilityType.Internal:
                    Code.Write("internal");
                    break;
                case AncestorVisibilityType.ProtectedPublic:
                    Code.Write("protected public");
                    break;
                case AncestorVisibilityType.ProtectedPrivate:
                    Code.Write("protected private");
                    break;
                case AncestorVisibilityType.PrivateProtected:
                    Code.Write("private protected");
                    break;
                case AncestorVisibilityType.PublicProtected:
                    Code.Write("public protected");
                    break;
            }
        }

        /// <summary>
        /// A null ancestor writes nothing; an AncestorTypeReference is prefixed with its
        /// visibility, so a public ancestor named Base gives "public Base", while a plain type
        /// reference writes only its name.
        /// </summary>
        void GenerateAncestorType(TypeReferenceExpression ancestor)
        {
            if (ancestor == null)
                return;

            if(ancestor is AncestorTypeReference)
            {
                AncestorVisibilityType visibilityType = ((AncestorTypeReference)ancestor).AncestorVisibility;
                WriteAncestorVisibility(visibilityType);
                if (visibilityType != AncestorVisibilityType.Unspecified)
                    Code.Write(" ");
            }
            Code.Write(ancestor.Name);
        }

        /// <summary>
        /// With neither a primary nor a secondary ancestor nothing is written, not even the colon.
        /// Each secondary ancestor is preceded by ", ", so primary "public A" and secondary "B"
        /// give " : public A, B".
        /// </summary>
        void GenerateAncestorTypes(TypeDeclaration type)
        {
            int count = type.SecondaryAncestorTypes.Count;
            if (type.PrimaryAncestorType == null && count == 0)
                return;
            Code.Write(" : ");
            if (type.PrimaryAncestorType != null)
                GenerateAncestorType(type.PrimaryAncestorType);
            for (int i = 0; i < count; i++)
            {
                Code.Write(", ");
                GenerateAncestorType(type.SecondaryAncestorTypes[i]);
            }
        }

        /// <summary>
        /// For a class Foo deriving from public Bar this writes the access specifiers, then "class
        /// Foo : public Bar", a line break and the braced body.
        /// </summary>
        void GenerateTypeDeclaration(TypeDeclaration type, string keyword)
        {
            CppHelperCodeGen.GenerateAccessSpecifiers(Code, type.AccessSpecifiers);
            Code.Write(keyword + " ");
            CppHelperCodeGen.GenerateQualifiedName(CodeGen, type);
            GenerateAncestorTypes(type);
            Code.WriteLine();
            GenerateTypeDeclBody(type);
        }

        /// <summary>
        /// Non-generic types write nothing. For a generic type it writes "generic &lt;", each
        /// parameter through the helpers joined by ", ", then "&gt;" with a line break; the helpers
        /// also return each parameter's name and constraints, kept in list so the where clauses can
        /// follow the header.
        /// </summary>
        protected void GenerateGenericClassType(TypeDeclaration type)
        {
            if (type.IsGeneric)
            {
                ArrayList list = new ArrayList();
                GenericElements typeDict = new GenericElements();

                GenericModifier generic = type.GenericModifier;
                Code.Write("generic <");
                bool isFirst = true;

                for (int j = 0; j < generic.DetailNodeCount; j++)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        Code.Write(", ");
                    }

                    // Only typename and class parameters are written and recorded; other detail
                    // node kinds add nothing to the list.
                    if (generic.DetailNodes[j] is TypenameTypeParameter)
                    {
                        TypenameTypeParameter ttParam = (TypenameTypeParameter)generic.DetailNodes[j];
                        typeDict = CppHelperCodeGen.GenerateTypenameType(ttParam, Code);
                        list.Add(typeDict);
                    }
                    else if (generic.DetailNodes[j] is ClassTypeParameter)
                    {
                        ClassTypeParameter ctParam = (ClassTypeParameter)generic.DetailNodes[j];
                        typeDict = CppHelperCodeGen.GenerateClassTypeParameter(ctParam, Code);
                        list.Add(typeDict);
                    }
                }

                Code.WriteLine(">");

                // Generate the constraint clauses
                for (int i = 0; i < list.Count; ++i)
                {
                    // Each recorded parameter with constraints gets one clause, so T with two
                    // constraints gives "where T: " and both constraints joined by ", "; a
                    // parameter with no constraints writes no clause.
                    typeDict = (GenericElements)list[i];

                    int count = typeDict.GenericNodes.Count;
                    if (count != 0)
                    {
                        Code.Write("where ");
                        Code.Write(typeDict.Name);
                        Code.Write(": ");
                        // isFirst must be reset here because the header loop left it false.
                        isFirst = true;

                        for (int j = 0; j < count; j++)
                        {
                            if (isFirst)
                            {
                                isFirst = false;
                            }
                            else
                            {
                                Code.Write(", ");
                            }

                            TypeParameterConstraint tpc = (TypeParameterConstraint)(typeDict.GenericNodes[j]);

                            CppHelperCodeGen.GenerateTypeParameterConstraint(tpc, Code, CodeGen);

                            // The line break follows only the last constraint, so each where
                            // clause ends its own line.
                            if (j == count - 1)
                            {
                                Code.WriteLine();
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// The generic header and the visibility are written before the shared path, so they come
        /// ahead of the access specifiers and the keyword.
        /// </summary>
        protected void GenerateManagedTypeDeclaration(TypeDeclaration type, string keyword)
        {
            GenerateGenericClassType(type);
            CppHelperCodeGen.GenerateMemberVisibility(Code, type.Visibility);
            GenerateTypeDeclaration(type, keyword);
        }

        void GenerateTypeDeclBody(TypeDeclaration type)
        {
            GenerateTypeDeclBody(type, string.Empty);
        }

        /// <summary>
        /// Members are written indented inside the braces, separated by the delimiter. The line
        /// break before "};" is added only when the type has child nodes, so an empty type gives
        /// "{", a line break and "};". No line break follows "};".
        /// </summary>
        void GenerateTypeDeclBody(TypeDeclaration type, string delimeter)
        {
            Code.WriteLine("{");
            Code.IncreaseIndent();
            GenerateElementCollection(type.Nodes, delimeter, true);
            Code.DecreaseIndent();
            if (type.NodeCount > 0)
                Code.WriteLine();
            Code.Write("};");
        }

        protected override void GenerateClassDeclaration(Class type)
        {
            GenerateTypeDeclaration(type, "class");
        }

        protected override void GenerateStructDeclaration(Struct type)
        {
            GenerateTypeDeclaration(type, "struct");
        }

        protected override void GenerateInterfaceDeclaration(Interface type)
        {
            // Native interfaces use "__interface", while the managed interface kinds below use
            // "interface class" and "interface struct".
            GenerateTypeDeclaration(type, "__interface");
        }

        protected override void GenerateEnumDeclaration(Enumeration type)
        {
            GenerateTypeDeclaration(type, "enum");
        }

        protected override void GenerateUnionDeclaration(Union type)
        {
            GenerateTypeDeclaration(type, "union");
        }

        /// <summary>
        /// Managed kinds go through GenerateManagedTypeDeclaration, so they also get the generic
        /// header and the visibility before the keyword.
        /// </summary>
        protected override void GenerateManagedClassDeclaration(ManagedClass type)
        {
            GenerateManagedTypeDeclaration(type, "ref class");
        }

        protected override void GenerateManagedStructDeclaration(ManagedStruct type)
        {
            GenerateManagedTypeDeclaration(type, "ref struct");
        }

        protected override void GenerateInterfaceClassDeclaration(InterfaceClass type)
        {
            GenerateManagedTypeDeclaration(type, "interface class");
        }

        protected override void GenerateInterfaceStructDeclaration(InterfaceStruct type)
        {
            GenerateManagedTypeDeclaration(type, "interface struct");
        }

        protected override void GenerateValueClassDeclaration(ValueClass type)
        {
            GenerateManagedTypeDeclaration(type, "value class");
        }

        protected override void GenerateValueStructDeclaration(ValueStruct type)
        {
            GenerateManagedTypeDeclaration(type, "value struct");
        }
    }
}
