/*
 * Generates the syntax of unit tests for a tested method from argument values captured at run
 * time. StandardTestBuilder builds attribute-tagged test classes whose methods declare locals,
 * call the method and leave assertion placeholders. Its three subclasses supply only the attribute
 * names and the framework namespace. MSpecTestBuilder instead emits one class per test, holding
 * static fields plus Establish and Because lambdas. For both, BuildTestTypeElements fills the type
 * that BuildTestFileElements hands back through its out parameter. NewFile creates and registers a
 * project file, and Messages formats the status strings shown to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// Supplies only the attribute names and framework namespace; all generation logic comes from
    /// StandardTestBuilder.
    /// </summary>
    class MBUnitTestBuilder : StandardTestBuilder
    {
        protected override string GetTestMethodAttributeName(TestBuilderContext context)
        {
            return "Test";
        }

        protected override string GetTestFixtureAttributeName(TestBuilderContext context)
        {
            return "TestFixture";
        }

        protected override string GetTestFrameworkNamespace(TestBuilderContext context)
        {
            return "MbUnit.Framework";
        }
    }

    static class Messages
    {
        /// <summary>
        /// A count of exactly 1 gets the singular form; every other value is plural, including 0,
        /// which yields "Generated 0 tests".
        /// </summary>
        public static string GeneratedTests(int count)
        {
            if (count == 1)
                return "Generated 1 test";
            return string.Format("Generated {0} tests", count);
        }

        /// <summary>
        /// For example, count 3 and "Customer" give "Place 3 new Customer tests at target
        /// location.", while count 1 omits the number.
        /// </summary>
        public static string PlaceNewTests(string testedClassName, int count)
        {
            if (count == 1)
                return string.Format("Place new {0} test at target location.", testedClassName);
            return string.Format("Place {0} new {1} tests at target location.", count, testedClassName);
        }

        public static string SkipTests(string testedClassName)
        {
            return string.Format("Skip tests for {0} type.", testedClassName);
        }
    }

    /// <summary>
    /// Emits each test as its own class whose members are static fields and delegate fields, named
    /// through an all-lower-with-underscore convention.
    /// </summary>
    class MSpecTestBuilder : ITestBuilder
    {
        /// <summary>
        /// Formats captured runtime values as expressions and makes field names unique; _Builder
        /// creates the language elements themselves.
        /// </summary>
        CodeBuilder _CodeBuilder = new CodeBuilder(CodeBuilderOptions.HumanReadable);
        ElementBuilder _Builder = ElementBuilderFactory.CreateElementBuilder();
        NamingConvention _NamingConvention = new NamingConvention { Format = NamingConventionFormats.AllLowerWithUnderscore };

        /// <summary>
        /// Each generated context class carries exactly one Because member, so a fixture never
        /// receives a second test.
        /// </summary>
        public bool SupportsMultipleTestsPerFixture
        {
            get { return false; }
        }

        public NamingConvention NamingConvention
        {
            get { return _NamingConvention; }
        }

        /// <summary>
        /// Uses only the first entry of fixture.NewTests; First throws if that list is empty. It
        /// always builds a fresh class, unlike the standard builder, which reuses an existing one.
        /// </summary>
        public IEnumerable<LanguageElement> BuildTestFileElements(TestFixture fixture, out TypeDeclaration testType)
        {
            // Code for all MSpec test classes.
            List<LanguageElement> code = new List<LanguageElement>()
            {
                _Builder.BuildNamespaceReference("System"),
                _Builder.BuildNamespaceReference("System.Collections.Generic"),
                _Builder.BuildNamespaceReference("System.Linq"),
                _Builder.BuildNamespaceReference("Machine.Specifications"),
            };

            // Extract first fully qualified test.
            TestToGenerate testToGenerate = fixture.NewTests.First();

            // Make sure type name is unique in project namespace.
            testToGenerate.TestType.Name = UnitTestsHelper.GetUniqueTestTypeName(fixture.Project, testToGenerate.TestType.Name);
            // The unique name was written back into the test's TestType, so later steps that read
            // it see the adjusted name.
            string testTypeName = testToGenerate.TestType.Name;

            // Visual Studio test class.
            testType = _Builder.BuildClass(testTypeName);

            // Add XML remarks if specified.
            if (!string.IsNullOrEmpty(testToGenerate.Remarks))
            {
                // Remarks are wrapped in newlines inside a summary element so they render on their
                // own lines, then rendered as text in the fixture's language.
                XmlDocComment comment = new XmlDocComment();
                XmlElement summaryElement = new XmlElement("summary");
                summaryElement.AddNode(new XmlText(Environment.NewLine + testToGenerate.Remarks + Environment.NewLine));
                comment.AddNode(summaryElement);
                string text = CodeRush.Language.GenerateElement(comment, fixture.Language);
                _Builder.AddXmlDocComment(testType, text);
            }

            // Generate test class.
            testType.Visibility = MemberVisibility.Public;

            // [ Subject( typeof( T ) ) ].
            string testedTypeAttributeName = "Subject";
            AttributeSection section = _Builder.AddAttributeSection(testType);
            // Produces [Subject(typeof(T))] using the tested type's full name, so no namespace
            // import is required for it.
            _Builder.AddAttribute(section, testedTypeAttributeName).AddArgument(_Builder.BuildTypeOfExpression(_Builder.BuildTypeReference(testToGenerate.TestedTypeFullName)));

            // Finally, add namespace to hold the new test class.
            Namespace ns = _Builder.BuildNamespace(fixture.Project.DefaultNamespace);
            // The using directives come first in the returned list, followed by this namespace
            // containing the class.
            ns.AddNode(testType);
            code.Add(ns);

            return code;
        }

        /// <summary>
        /// Returns the class members in order: static fields for the SUT, each argument and the
        /// result, then an Establish field, a Because field and an assertion placeholder comment.
        /// The fields are static because C# field initializers, which hold these lambdas, cannot
        /// reference instance members.
        /// </summary>
        public IEnumerable<LanguageElement> BuildTestTypeElements(TestFixture fixture, TestGeneratorOptions options, TypeDeclaration testType, TestToGenerate testToGenerate)
        {
            List<LanguageElement> code = new List<LanguageElement>();

            // Names of the Establish and Because fields.
            string prefix = CodeRush.Strings.Get("FormatFieldName", "that");
            // The formatted Establish and Because field names seed the names list, so no argument
            // or result field can take either name.
            string typeOf = CodeRush.Strings.Get("FormatFieldName", "of");
            List<string> names = new List<string> { prefix, typeOf };

            // Variable name for SUT instance.
            string instanceName = CodeRush.Strings.Get("FormatFieldName", options.TestedVariableName);

            // The SUT field is declared only when requested, but later the instance call target
            // references instanceName either way.
            if (testToGenerate.GenerateSutVariable)
            {
                // Declare field for SUT instance.
                Variable testedVariable = _Builder.BuildVariable(testToGenerate.TestedTypeFullName, instanceName);
                testedVariable.IsStatic = true;
                code.Add(testedVariable);

                // Add name to list of variable names in use.
                names.Add(instanceName);
            }

            // Process each argument.
            ExpressionCollection arguments = new ExpressionCollection();
            List<KeyValuePair<string, RuntimeArgument>> variables = new List<KeyValuePair<string, RuntimeArgument>>();
            foreach (RuntimeArgument argument in testToGenerate.MethodParameters)
            {
                IRuntimeValue value = argument.Value;
                // Each argument name is formatted as a field name and checked against every name
                // used so far; the chosen name is then added so later arguments avoid it.
                string variableName = _CodeBuilder.FormatUniqueName(CodeRush.Strings.Get("FormatFieldName", argument.Name), names);

                // Declare field for argument.
                Variable argumentVariable = _Builder.BuildVariable(value.Type, variableName);
                argumentVariable.IsStatic = true;
                code.Add(argumentVariable);

                // Add name to list of variable names in use.
                names.Add(variableName);

                // Add "reference" expression for MethodReferenceExpression to call and mark ref/out.
                if (argument.Direction != ArgumentDirection.In && argument.Direction != ArgumentDirection.Ref)
                {
                    arguments.Add(new ElementReferenceExpression(variableName));
                }
                else
                {
                    arguments.Add(new ArgumentDirectionExpression(argument.Direction, new ElementReferenceExpression(variableName)));
                }

                // Remember this argument to populate the Establish context.
                variables.Add(new KeyValuePair<string, RuntimeArgument>(variableName, argument));
            }

            // Build a context only when there are fields to initialize.
            bool addContextVariable = code.Count > 0;

            // Compose name of new variable to hold any result.
            string resultVariableName = _CodeBuilder.FormatUniqueName(CodeRush.Strings.Get("FormatFieldName", options.ResultVariableName), names);

            if (testToGenerate.GenerateResultVariable)
            {
                // Declare field for method return value, if any.
                Variable resultVariable = _Builder.BuildVariable(testToGenerate.ReturnTypeFullName, resultVariableName);
                resultVariable.IsStatic = true;
                code.Add(resultVariable);
            }

            // Generate code for context.
            if (addContextVariable)
            {
                // Build assignment code for setup code.
                LambdaExpression establish = _Builder.BuildLambdaExpression();
                if (testToGenerate.GenerateSutVariable)
                {
                    Assignment create = _Builder.AddAssignment(establish, instanceName, null);
                    _Builder.AddComment(create, "TODO: Add initialization of " + instanceName, CommentType.SingleLine);
                }

                // Add assignments for variable arguments.
                foreach (KeyValuePair<string, RuntimeArgument> item in variables)
                {
                    RuntimeArgument argument = item.Value;
                    IRuntimeValue value = argument.Value;

                    Expression expression = _CodeBuilder.GenerateValueExpression(value, argument.Type, fixture.Language);
                    Assignment initialization = _Builder.AddAssignment(establish, item.Key, expression);
                    if (expression == null)
                        _Builder.AddComment(initialization, "TODO: Add initialization of " + item.Key, CommentType.SingleLine);
                }

                // Append assignments to context code.
                InitializedVariable context = _Builder.BuildInitializedVariable("Establish", prefix, establish);
                code.Add(context);
            }

            // Build assignment to call method.
            LambdaExpression call = _Builder.BuildLambdaExpression();
            Expression target = null;
            if (testToGenerate.IsStatic)
            {
                // Static methods are called through a reference to the tested type rather than an
                // instance field.
                target = _CodeBuilder.GenerateTypeReferenceExpression(testToGenerate.TestedTypeFullName, fixture.Language);
            }
            else
            {
                target = new ElementReferenceExpression(instanceName);
            }

            // Append result, if any.
            if (testToGenerate.GenerateResultVariable)
            {
                // result = this.myType.Method( argN );
                MethodReferenceExpression method = _Builder.BuildMethodReference(target, testToGenerate.MethodName);
                // The call expression uses the argument list collected above, so argument order
                // matches MethodParameters.
                MethodCallExpression methodCall = _Builder.BuildMethodCallExpression(method, arguments);
                
                _Builder.AddAssignment(call, resultVariableName, methodCall);
            }
            else
            {
                // this.myType.Method( argN );
                _Builder.AddMethodCall(call, testToGenerate.MethodName, arguments, target);
            }

            // Add method call.
            InitializedVariable because = _Builder.BuildInitializedVariable("Because", typeOf, call);
            code.Add(because);

            Comment concern = _Builder.BuildComment("TODO: Add assertions here...", CommentType.SingleLine);
            code.Add(concern);
               
            return code;
        }

        /// <summary>
        /// Splits off the first word of the method name and turns it into a gerund. For example, if
        /// ExtractFirstPart returns "Get" for "GetValue", the name becomes "when_Getting_Value"
        /// before formatting. If the verb is the whole name, such as "Save", the result is
        /// "when_Saving".
        /// </summary>
        public string GetTestTypeName(string testedTypeName, string testedMethodName)
        {
            string verb = _NamingConvention.ExtractFirstPart(testedMethodName);
            string verbIng = AddIngSuffix(verb);
            string formattedVerb = verb == testedMethodName ? "when_" + verbIng : "when_" + verbIng + "_" + testedMethodName.Substring(verb.Length);
            return _NamingConvention.FormatName(formattedVerb);
        }

        public string GetTestMethodName(string testedTypeName, string testedMethodName)
        {
            // MSpec tests are expressed through fields of the class, so no method name is
            // produced.
            return string.Empty;
        }

        /// <summary>
        /// The rules are tried in order, so the vowel-then-consonant rule wins over the
        /// trailing-'e' rule. The vowel set is lowercase only and includes 'y'. For example, "Get"
        /// becomes "Getting", "Save" becomes "Saving" and "Add" becomes "Adding". Null, empty and
        /// one-letter verbs come back unchanged, without "ing".
        /// </summary>
        private string AddIngSuffix(string verb)
        {
            if (string.IsNullOrEmpty(verb))
                return verb;

            // If less than two letters return the verb.
            if (verb.Length < 2)
                return verb;

            // If ends with a vowel followed by a consonant, double the last letter and add 'ing'.
            char[] vowels = { 'a', 'e', 'i', 'o', 'u', 'y' };
            if (vowels.Contains(verb[verb.Length - 2]) && !vowels.Contains(verb[verb.Length - 1]))
                return verb + verb[verb.Length - 1] + "ing";
            // If ends with an 'e', strip off the 'e' and add 'ing'.
            else if (verb[verb.Length - 1] == 'e')
                return verb.Substring(0, verb.Length - 1) + "ing";

            // Default: add 'ing'.
            return verb + "ing";
        }

    }

    /// <summary>
    /// Represents the contents of a new file.
    /// </summary>
    public class NewFile
    {
        /// <summary>
        /// Instantiates a new instance of the <see cref="NewFile"/> object.
        /// </summary>
        /// <param name="project">Project target.</param>
        /// <param name="testTypeName">Name of the new file.</param>
        /// <param name="code">Contents of the new file.</param>
        public NewFile(ProjectElement project, string testTypeName, string code)
        {
            Project = project;
            TestTypeName = testTypeName;
            Code = code;
        }

        /// <summary>
        /// Gets the code to put in the new file.
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// Gets the name of the new type.
        /// </summary>
        public string TestTypeName { get; private set; }

        /// <summary>
        /// Gets the project that the file will be put into.
        /// </summary>
        public ProjectElement Project { get; private set; }

        /// <summary>
        /// Creates the actual file.
        /// </summary>
        public string CreateFile()
        {
            // Give the type a unique name within the project.
            string name = TestTypeName;
            // The project derives a base file name that does not collide with existing files; a
            // null or empty result makes CreateFile return null without touching the disk.
            name = Project.GenerateUniqueBaseFileName(name);
            if (string.IsNullOrEmpty(name))
                return null;

            // Create the new file.
            string path = Project.BuildFilePath(name);
            // The file is created at the project's path for that name and then added to the
            // project by project name; the resulting path is returned.
            CodeRush.File.WriteTextFile(path);
            CodeRush.Solution.AddFileToProject(Project.Name, path);
            return path;
        }
    }

    /// <summary>
    /// Supplies only the attribute names and framework namespace; all generation logic comes from
    /// StandardTestBuilder.
    /// </summary>
    class NUnitTestBuilder : StandardTestBuilder
    {
        protected override string GetTestMethodAttributeName(TestBuilderContext context)
        {
            return "Test";
        }

        protected override string GetTestFixtureAttributeName(TestBuilderContext context)
        {
            return "TestFixture";
        }

        protected override string GetTestFrameworkNamespace(TestBuilderContext context)
        {
            return "NUnit.Framework";
        }
    }

    /// <summary>
    /// An immutable record of one parameter's name, declared type, captured runtime value and
    /// direction, read by both builders when they declare variables and build call arguments.
    /// </summary>
    class RuntimeArgument
    {
        readonly ArgumentDirection _Direction;
        readonly IRuntimeValue _Value;
        readonly ITypeElement _Type;
        readonly string _Name;

        public RuntimeArgument(string parameterName, ITypeElement parameterType, IRuntimeValue value, ArgumentDirection direction)
        {
            _Direction = direction;
            _Value = value;
            _Type = parameterType;
            _Name = parameterName;
        }

        public string Name { get { return _Name; } }
        public ITypeElement Type { get { return _Type; } }
        public ArgumentDirection Direction { get { return _Direction; } }
        public IRuntimeValue Value { get { return _Value; } }
    }

    /// <summary>
    /// Uses the attribute names and namespace of the Visual Studio unit testing framework;
    /// everything else is inherited.
    /// </summary>
    class SilverlightTestBuilder : StandardTestBuilder
    {
        protected override string GetTestMethodAttributeName(TestBuilderContext context)
        {
            return "TestMethod";
        }

        protected override string GetTestFixtureAttributeName(TestBuilderContext context)
        {
            return "TestClass";
        }

        protected override string GetTestFrameworkNamespace(TestBuilderContext context)
        {
            return "Microsoft.VisualStudio.TestTools.UnitTesting";
        }
    }
    
    /// <summary>
    /// Subclasses provide the attribute names and namespace through these hooks, each receiving
    /// fixture.Context. A null or empty attribute name makes the builder skip that attribute.
    /// </summary>
    abstract class StandardTestBuilder : ITestBuilder
    {
        protected abstract string GetTestMethodAttributeName(TestBuilderContext context);
        protected abstract string GetTestFixtureAttributeName(TestBuilderContext context);
        protected abstract string GetTestFrameworkNamespace(TestBuilderContext context);

        CodeBuilder _CodeBuilder = new CodeBuilder(CodeBuilderOptions.HumanReadable);
        ElementBuilder _Builder = ElementBuilderFactory.CreateElementBuilder();
        /// <summary>
        /// PascalCase allowing underscores governs both the generated class names and the method
        /// names.
        /// </summary>
        NamingConvention _NamingConvention = new NamingConvention { Format = NamingConventionFormats.PascalCaseAllowingUnderscore };

        public bool SupportsMultipleTestsPerFixture
        {
            // Many test methods can be appended to one class, which is why BuildTestFileElements
            // reuses an existing type.
            get { return true; }
        }

        public NamingConvention NamingConvention
        {
            get { return _NamingConvention; }
        }

        /// <summary>
        /// Returns a single public test method. The method name is made unique within testType and
        /// written back into testToGenerate. The body declares a local for each argument, calls the
        /// tested method and ends with an assertion placeholder.
        /// </summary>
        public IEnumerable<LanguageElement> BuildTestTypeElements(TestFixture fixture, TestGeneratorOptions options, TypeDeclaration testType, TestToGenerate testToGenerate)
        {
            // Make sure method name is unique in type.
            testToGenerate.TestMethodName = UnitTestsHelper.GetUniqueTestMethodName(testType, testToGenerate.TestMethodName);

            // Create method.
            string methodName = testToGenerate.TestMethodName;
            Method method = _Builder.BuildMethod(null, methodName);

            // Add XML remarks if specified.
            if (!string.IsNullOrEmpty(testToGenerate.Remarks))
            {
                XmlDocComment comment = new XmlDocComment();
                XmlElement summaryElement = new XmlElement("summary");
                summaryElement.AddNode(new XmlText(Environment.NewLine + testToGenerate.Remarks + Environment.NewLine));
                comment.AddNode(summaryElement);
                string text = CodeRush.Language.GenerateElement(comment, fixture.Language);
                _Builder.AddXmlDocComment(method, text);
            }

            // Make method public.
            method.Visibility = MemberVisibility.Public;

            // Tag the test as such.
            string testMethodAttributeName = GetTestMethodAttributeName(fixture.Context);
            if (!string.IsNullOrEmpty(testMethodAttributeName))
            {
                AttributeSection section = _Builder.AddAttributeSection(method);
                _Builder.AddAttribute(section, testMethodAttributeName);
            }

            // Process each argument.
            List<string> names = new List<string> { };
            ExpressionCollection arguments = new ExpressionCollection();
            foreach (RuntimeArgument argument in testToGenerate.MethodParameters)
            {
                IRuntimeValue value = argument.Value;
                Expression expression = _CodeBuilder.GenerateValueExpression(value, argument.Type, fixture.Language);
                string variableName = _CodeBuilder.FormatUniqueName(CodeRush.Strings.Get("FormatLocalName", argument.Name), names);
                names.Add(variableName);
                if (expression == null)
                {
                    Comment comment = _Builder.BuildComment("TODO: Add initialization of " + variableName, CommentType.SingleLine);
                    method.AddNode(comment);

                    Variable innerVariable = _Builder.BuildVariable(value.Type, variableName);
                    method.AddNode(innerVariable);
                }
                else
                {
                    InitializedVariable innerVariable = _CodeBuilder.GenerateInitializedVariable(variableName, value.Type, expression);
                    method.AddNode(innerVariable);
                }

                // Add "reference" expression for MethodReferenceExpression to call and mark ref/out.
                if (argument.Direction != ArgumentDirection.In && argument.Direction != ArgumentDirection.Ref)
                    arguments.Add(new ElementReferenceExpression(variableName));
                else
                    arguments.Add(new ArgumentDirectionExpression(argument.Direction, new ElementReferenceExpression(variableName)));
            }

            // Build method reference for call.
            Expression target = null;
            // The choice of target decides whether the call goes through the type name or through
            // an instance variable.
            if (testToGenerate.IsStatic)
            {
                // People tend to preface static methods with type name!
                target = _CodeBuilder.GenerateTypeReferenceExpression(testToGenerate.TestedTypeFullName, fixture.Language);
            }
            else
            {
                // Create variable to hold instance of tested type.
                string testedVariableName = null;
                IBaseVariable testedVariable = FindSutVariable(testType, options.TestedVariableName, testToGenerate.TestedTypeFullName);
                if (testedVariable != null)
                {
                    // Use variable collected in first test generation request.
                    testedVariableName = testedVariable.Name;
                }
                else
                {
                    // Create temp variable name as instance for first test in fixture.
                    testedVariableName = _CodeBuilder.FormatUniqueName(CodeRush.Strings.Get("FormatLocalName", options.TestedVariableName), names);
                    names.Add(testedVariableName);
                    Variable instanceVariable = _Builder.AddVariable(method, testToGenerate.TestedTypeFullName, testedVariableName);
                    _Builder.AddComment(instanceVariable, "TODO: Add initialization of " + testedVariableName, CommentType.SingleLine);
                }

                // Point target to variable name.
                target = new ElementReferenceExpression(testedVariableName);
            }

            // Add some white space before the invocation.
            method.AddNode(new SnippetExpression(Environment.NewLine));

            // Append result, if any.
            if (testToGenerate.GenerateResultVariable)
            {
                // this.myType.Method( argN )
                MethodReferenceExpression methodReference = _Builder.BuildMethodReference(target, testToGenerate.MethodName);
                MethodCallExpression methodCall = _Builder.BuildMethodCallExpression(methodReference, arguments);

                // expectedResult = this.myType.Method( argN );
                string resultVariableName = _CodeBuilder.FormatUniqueName(CodeRush.Strings.Get("FormatLocalName", options.ResultVariableName), names);               
                names.Add(resultVariableName);
                _Builder.AddInitializedVariable(method, testToGenerate.ReturnTypeFullName, resultVariableName, methodCall);
            }
            else
            {
                // this.myType.Method( argN );
                _Builder.AddMethodCall(method, testToGenerate.MethodName, arguments, target);
            }

            // Add some white space after the invocation.
            method.AddNode(new SnippetExpression(Environment.NewLine));

            // Add a placeholder for assertions.
            Comment assertionsComment = _Builder.BuildComment("TODO: Add assertions here...", CommentType.SingleLine);
            method.AddNode(assertionsComment);

            return new LanguageElement[] { method };
        }

        /// <summary>
        /// Looks for a project type with the test type's name. When one exists, it is returned
        /// through testType together with an empty list, so only new methods get added. Otherwise
        /// the method builds the using directives and a namespace holding a new public class. The
        /// name is not made unique here.
        /// </summary>
        public IEnumerable<LanguageElement> BuildTestFileElements(TestFixture fixture, out TypeDeclaration testType)
        {
            // Extract first fully qualified test.
            TestToGenerate testToGenerate = fixture.NewTests.First();

            // Does this type already exist (in case we need to add methods to it)?
            testType = fixture.Project.AllTypes.Cast<TypeDeclaration>().FirstOrDefault(t => t.Name == testToGenerate.TestType.Name);
            
            // Add additional methods to an existing type if it already exists.
            List<LanguageElement> code = new List<LanguageElement>();
            if (testType != null)
                return code;

            // Add namespace name space for the test type input.
            code.Add(_Builder.BuildNamespaceReference("System"));
            code.Add(_Builder.BuildNamespaceReference("System.Collections.Generic"));
            code.Add(_Builder.BuildNamespaceReference("System.Linq"));
            // The framework namespace comes from the subclass, so the attribute names resolve
            // without qualification.
            code.Add(_Builder.BuildNamespaceReference(GetTestFrameworkNamespace(fixture.Context)));

            // Visual Studio test class.
            string testTypeName = testToGenerate.TestType.Name;
            testType = _Builder.BuildClass(testTypeName);

            // Generate test class.
            testType.Visibility = MemberVisibility.Public;

            // Tag test class as a [TestFixture].
            string testClassAttributeName = GetTestFixtureAttributeName(fixture.Context);
            if (!string.IsNullOrEmpty(testClassAttributeName))
            {
                AttributeSection section = _Builder.AddAttributeSection(testType);
                _Builder.AddAttribute(section, testClassAttributeName);
            }

            // Finally, add namespace to hold the new test class.
            Namespace testNamespace = _Builder.BuildNamespace(fixture.Project.DefaultNamespace);
            testNamespace.AddNode(testType);
            code.Add(testNamespace);

            return code;
        }

        public string GetTestTypeName(string testedTypeName, string testedMethodName)
        {
            // For example, "Customer" becomes "CustomerTests" before the naming convention is
            // applied.
            return _NamingConvention.FormatName(testedTypeName + "Tests");
        }

        public string GetTestMethodName(string testedTypeName, string testedMethodName)
        {
            // For example, "Save" becomes "TestSave" before the naming convention is applied.
            return _NamingConvention.FormatName("Test" + testedMethodName);
        }

        /// <summary>
        /// True only when the element is a field, not a local or parameter, and its type satisfies
        /// Is(fullName).
        /// </summary>
        static bool IsVariableOfType(IElement element, string fullName)
        {
            IBaseVariable variable = element as IBaseVariable;
            if (variable == null || !variable.IsField)
                return false;
            
            IHasType hasType = element as IHasType;
            if (hasType == null || !hasType.Is(fullName))
                return false;

            return true;
        }

        /// <summary>
        /// Among the fields of the tested type, a field whose name matches the formatted SUT name
        /// is returned immediately. Otherwise the method returns the single field of that type if
        /// there is exactly one, and null if there are none or several. For example, with fields a
        /// and b of the tested type and neither name matching, a is noted first, b resets the
        /// result to null, and null is returned.
        /// </summary>
        static IBaseVariable FindSutVariable(TypeDeclaration testType, string sutName, string testedTypeFullName)
        {
            sutName = CodeRush.Strings.Get("FormatFieldName", sutName);

            PredicateElementFilter filter = new PredicateElementFilter(e => IsVariableOfType(e, testedTypeFullName));
            ElementEnumerable members = new ElementEnumerable(testType, filter, false);
            IBaseVariable foundVariable = null;
            // alreadyFoundVariable stays true until the first candidate is seen; every later
            // candidate clears foundVariable.
            bool alreadyFoundVariable = true;
            foreach (IBaseVariable variable in members)
            {
                // Check for name match first.
                if (variable.Name == sutName)
                    return variable;

                // Otherwise, note the first matching type.
                if (alreadyFoundVariable)
                {
                    foundVariable = variable;
                    alreadyFoundVariable = false;
                }
                else
                    foundVariable = null; // More than one matching variable.
            }

            return foundVariable;
        }
    }

    /// <summary>
    /// Computed once from the project and passed to the builder hooks through fixture.Context.
    /// </summary>
    class TestBuilderContext
    {
        public TestBuilderContext(ProjectElement project)
        {
            IsWinRT = project.ContainsProjectTypeGuid("{BC8A1FFA-BEE3-4634-8014-F334798102B3}"); // Windows Store
        }

        public bool IsWinRT { get; private set; }
    }
}
