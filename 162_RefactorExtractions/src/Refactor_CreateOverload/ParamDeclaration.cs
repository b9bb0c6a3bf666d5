/*
 * Wraps one parameter of a method whose overload is being built, keeping a clone of the parameter
 * together with its source range, a fallback name, a type-based default initializer, and copies of
 * its attributes and comments. A selection flag marks the parameter as one to drop from the
 * overload. For a selected parameter, ToVariable turns it into a local declaration and
 * ToConstructorArg passes a default value in its place. Draw strikes it through and grays it in
 * the editor, and Invalidate clears that. Unnamed parameters take names from a static counter
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.TextClassification;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.Constants;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using static DevExpress.Refactor.Core.UI;
using Color = System.Drawing.Color;

namespace Refactor_CreateOverload
{
    public class ParamDeclaration
    {
        /// <summary>
        /// Key under which the gray classification is both set and removed, so DrawCrossLine and
        /// Invalidate act on the same classification.
        /// </summary>
        private const String STR_ParamDeclarationGrayColor = "ParamDeclarationGrayColor";
        /// <summary>
        /// Prefix for generated names: with the counter at 3, an unnamed parameter is named
        /// "param3" and the counter moves to 4.
        /// </summary>
        private const String STR_DefaultName = "param";

        private MethodDescription _MethodDescription;
        private Param _Parameter;
        private SourceRange _TextRange;
        private String _Text;
        private Color _CrossLineColor = Color.Red;
        private String _DefaultParamName;
        private String _DefaultParamValue;
        private Expression _DefValueExpression;
        private List<AttributeSection> _AttributeSections;
        private NodeList _Comments;
        private Boolean _IsSelected;

        private Boolean _IsExtension;

        /// <summary>
        /// Shared by all instances and only advanced when an unnamed parameter needs a name; the
        /// public ParamsCounter property lets callers set it.
        /// </summary>
        private static Int32 _ParamsCounter;

        /// <summary>
        /// Fields are filled from the parameter passed in, but the range and text are read from the
        /// active document now, so CorrectRange must refresh the range if the parameter later
        /// moves.
        /// </summary>
        public ParamDeclaration(Param param, MethodDescription methodDescription)
        {
            _MethodDescription = methodDescription;
            _Parameter = param.Clone() as Param;
            _DefValueExpression = GetDefaultValueExpression(param.MemberTypeReference);
            _TextRange = GetParamRange(param);
            _Text = CodeRush.Documents.ActiveTextDocument.GetText(_TextRange);
            _DefaultParamName = GetDefaultParamName(param);
            // Kept apart from _Parameter.DefaultValue, so setting DefaultParamValue does not
            // change what ToVariable and ToConstructorArg read.
            _DefaultParamValue = param.DefaultValue;
            _AttributeSections = GetAttributeSections(param);
            _Comments = GetAttachedComments(param);
            _IsSelected = false;
        }

        /// <summary>
        /// The ref/out modifier is stripped first, so "out int" gets the initializer for "int"; a
        /// null result here later makes ToVariable report the array warning for array types.
        /// </summary>
        private Expression GetDefaultValueExpression(TypeReferenceExpression typeRef)
        {
            TypeReferenceExpression strippedTypeRef = StripFromReferenceModificator(typeRef);
            if (CodeRush.Language.IsCPlusPlus && strippedTypeRef.IsArrayType)
            {
                //this is an array in C++
                //you cannot initialize it by default
                return null;
            }
            return DefaultValueGenerator.GetDefaultInitializerForType(strippedTypeRef);
        }

        /// <summary>
        /// Any earlier strike-through and gray classification over the range are removed before
        /// anything is drawn, so an unselected parameter ends up plain and a selected one carries a
        /// single mark.
        /// </summary>
        private void DrawCrossLine(TextView view, SourceRange range)
        {
            if (range.IsEmpty)
                return;
            StrikeThrough.Remove();

            CodeRush.TextClassification.RemoveTextClassification(view, STR_ParamDeclarationGrayColor, range);

            if (IsSelected)
            {
                StrikeThrough.Range = new SourceRange(range.Start, range.End);
                StrikeThrough.Add(view);
                ClassificationProperties gray = new ClassificationProperties(Colors.Gray);
                CodeRush.TextClassification.SetTextClassification(view, STR_ParamDeclarationGrayColor, range, gray);
            }
        }


        private void DrawReplacedText(TextView textView, SourceRange range)
        {
            if (textView == null || range.IsEmpty)
                return;
            DrawCrossLine(textView, range);
        }

        private String GetFromattedName()
        {
            return CodeRush.Strings.Get("FormatLocalName", Name);
        }

        private String GetLinkedName()
        {
            return TextCommands.Link(Name);
        }

        private String GetLinkedFromattedName()
        {
            return CodeRush.TextCommands.Format("Link", GetFromattedName());
        }

        /// <summary>
        /// The parameter's own name wins; the counter is read and then incremented, so each unnamed
        /// parameter gets a distinct suffix.
        /// </summary>
        private String GetDefaultParamName(Param param)
        {
            if (!CodeRush.StrUtil.IsNullOrEmpty(param.Name))
                return param.Name;
            return String.Format("{0}{1}", STR_DefaultName, _ParamsCounter++);
        }

        /// <summary>
        /// Returns null rather than an empty list when there are no attributes, so callers must
        /// check for null; each section is added as a clone.
        /// </summary>
        private List<AttributeSection> GetAttributeSections(Param param)
        {
            if (param == null)
                return null;
            if (param.AttributeCount == 0)
                return null;
            List<AttributeSection> attSections = new List<AttributeSection>();
            foreach (AttributeSection attSection in param.AttributeSections)
                attSections.Add(attSection.Clone() as AttributeSection);
            return attSections;
        }

        /// <summary>
        /// Returns null when the parameter has no comments, like GetAttributeSections, otherwise a
        /// deep clone of them.
        /// </summary>
        private NodeList GetAttachedComments(Param param)
        {
            if (param == null)
                return null;
            if (param.CommentCount == 0)
                return null;
            return param.Comments.DeepClone(); ;
        }

        /// <summary>
        /// The range is widened back to the first attribute section, so for "[In] int x" the
        /// strike-through starts at "[" rather than at "int".
        /// </summary>
        private SourceRange GetParamRange(Param param)
        {
            if (param == null)
                return SourceRange.Empty;
            SourceRange result = new SourceRange(param.Range.Start, param.Range.End);
            if (param.AttributeSectionsCount == 0)
                return result;
            LanguageElement firstAttSection = param.AttributeSections[0] as LanguageElement;
            if (firstAttSection == null)
                return result;
            return new SourceRange(firstAttSection.Range.Start, param.Range.End);
        }

        /// <summary>
        /// Check if type has ref or out modificator
        /// </summary>
        /// <param name="type">Type reference expression</param>
        /// <returns>True - if it is out or ref</returns>
        public static Boolean HasReferenceModificator(TypeReferenceExpression type)
        {
            if (type == null)
                return false;
            return type.IsReferenceType;
        }

        /// <summary>
        /// Repeatedly striping from reference modificators
        /// </summary>
        /// <param name="type">Type reference expression</param>
        /// <returns>out int -> int</returns>
        public static TypeReferenceExpression StripFromReferenceModificator(TypeReferenceExpression type)
        {
            if (type == null)
                return null;
            while ((type != null) && HasReferenceModificator(type))
                type = type.BaseType;
            return type;
        }

        public void Select()
        {
            _IsSelected = true;
        }

        public void UnSelect()
        {
            _IsSelected = false;
        }

        public void InvertSelection()
        {
            _IsSelected = !_IsSelected;
        }

        public void CorrectRange(Param param)
        {
            // A null parameter leaves the old range in place.
            if (param == null)
                return;
            _TextRange = GetParamRange(param);
        }

        /// <summary>
        /// Builds the local declaration that stands in for the parameter. The initializer comes
        /// from the parameter's default expression, else its default text as a snippet, else the
        /// type default. A const parameter stays a Const. An out parameter with no explicit default
        /// becomes a plain Variable with no initializer. Any other parameter with an expression
        /// becomes an InitializedVariable.
        /// </summary>
        public Variable ToVariable(out String warning)
        {
            warning = "";
            if (_Parameter == null)
                return null;

            Variable variable;
            bool isInitExpr = (_Parameter.DefaultValueExpression != null) || (!CodeRush.StrUtil.IsNullOrEmpty(_Parameter.DefaultValue));
            Expression expression = _DefValueExpression;
            if (isInitExpr)
            {
                if (_Parameter.DefaultValueExpression != null)
                    expression = _Parameter.DefaultValueExpression.Clone() as Expression;
                else
                    expression = new SnippetExpression(_Parameter.DefaultValue);
            }

            // Example: "out int r" with no default gives a Variable, "int n" gives an
            // InitializedVariable holding the type default, and "int n = 5" gives one holding the
            // snippet "5".
            if (_Parameter.IsConst)
                variable = new Const();
            else if (expression != null && ((_Parameter.Direction != ArgumentDirection.Out) || isInitExpr))
                variable = new InitializedVariable();
            else
                variable = new Variable();

            variable.Name = GetLinkedFromattedName();
            variable.MemberTypeReference = StripFromReferenceModificator(_Parameter.MemberTypeReference);
            if (variable is InitializedVariable)
                (variable as InitializedVariable).Expression = expression;
            else if (variable is Const)
                (variable as Const).Expression = expression;

            // The warning is set only for array types that have no generated default; otherwise it
            // stays the empty string assigned at the top.
            if ((variable.MemberTypeReference != null) && variable.MemberTypeReference.IsArrayType && (_DefValueExpression == null))
                warning = CreateOverload.ArrayNeedsInitialization;
            return variable;
        }

        /// <summary>
        /// A selected parameter is referred to by the same linked, formatted name that ToVariable
        /// gives its local, and an unselected one by its plain name.
        /// </summary>
        public Expression ToElementReferenceExpression()
        {
            String name = Name;
            if (_IsSelected)
                name = GetLinkedFromattedName();
            return new ElementReferenceExpression(name);
        }

        /// <summary>
        /// In-direction arguments are returned bare, while ref and out references are wrapped so
        /// the call keeps the modifier.
        /// </summary>
        public Expression ToDirectionExpression()
        {
            Expression elementRef = ToElementReferenceExpression();
            if (elementRef == null)
                return null;
            if (Direction == ArgumentDirection.In)
                return elementRef;
            return new ArgumentDirectionExpression(Direction, elementRef);
        }

        /// <summary>
        /// A selected parameter supplies a value instead of a reference: its default value text if
        /// present, else the type default, which may be null. Unlike ToVariable, this branch does
        /// not consult DefaultValueExpression. An unselected ref/out parameter is passed with its
        /// direction, and any other parameter as a plain reference.
        /// </summary>
        public Expression ToConstructorArg()
        {
            if (IsSelected)
            {
                Boolean isInitExpr = (!CodeRush.StrUtil.IsNullOrEmpty(_Parameter.DefaultValue));
                Expression expression = _DefValueExpression;
                if (isInitExpr)
                    expression = new SnippetExpression(_Parameter.DefaultValue);
                return expression;
            }
            if ((Direction == ArgumentDirection.Out) || (Direction == ArgumentDirection.Ref))
                return ToDirectionExpression();
            return ToElementReferenceExpression();
        }

        public void Draw(TextView textView)
        {
            try
            {
                // Exceptions are logged and not rethrown, so a failed drawing does not stop the
                // caller.
                DrawReplacedText(textView, TextRange);
            }
            catch (Exception ex)
            {
                LogBase<Log>.SendError(String.Format("CreateOverload : Exception {0} was getting during drowing of the cross line", ex.Message));
            }
        }

        /// <summary>
        /// The strike-through object is dropped so the next access creates a new one. The gray
        /// classification is removed over the current TextRange, which matches what Draw marked
        /// only while the range has not been changed since.
        /// </summary>
        public void Invalidate(TextView textView)
        {
            StrikeThrough.Remove();
            _StrikeThrough = null;
            CodeRush.TextClassification.RemoveTextClassification(textView, STR_ParamDeclarationGrayColor, TextRange);
        }

        private String Marker
        {
            get { return CodeRush.TextCommands.Format("Marker"); }
        }

        private StrikeThrough _StrikeThrough;

        /// <summary>
        /// Created on first use and recreated after Invalidate clears the field.
        /// </summary>
        private StrikeThrough StrikeThrough
        {
            get
            {
                if (_StrikeThrough == null)
                    _StrikeThrough = new StrikeThrough();
                return _StrikeThrough;
            }
        }

        public MethodDescription MethodDescription
        {
            get { return _MethodDescription; }
        }

        public Param Parameter
        {
            get { return _Parameter; }
        }

        /// <summary>
        /// Falls back to the generated name when the clone has no name, and to an empty string when
        /// there is no parameter.
        /// </summary>
        public String Name
        {
            get
            {
                if (_Parameter == null)
                    return String.Empty;
                if (CodeRush.StrUtil.IsNullOrEmpty(_Parameter.Name))
                    return _DefaultParamName;
                return _Parameter.Name;
            }
        }

        public String LinkedName
        {
            get { return GetLinkedFromattedName(); }
        }

        public String ParamType
        {
            get
            {
                if (_Parameter == null)
                    return String.Empty;
                return _Parameter.ParamType;
            }
        }

        /// <summary>
        /// Reports In when there is no parameter, so ToDirectionExpression then returns a bare
        /// reference.
        /// </summary>
        public ArgumentDirection Direction
        {
            get
            {
                if (_Parameter == null)
                    return ArgumentDirection.In;
                return _Parameter.Direction;
            }
        }

        public SourceRange TextRange
        {
            get { return _TextRange; }
        }

        public String DefaultParamName
        {
            get { return _DefaultParamName; }
        }

        /// <summary>
        /// The setter changes only this field and not the cloned parameter.
        /// </summary>
        public String DefaultParamValue
        {
            get { return _DefaultParamValue; }
            set { _DefaultParamValue = value; }
        }

        public List<AttributeSection> AttributeSections
        {
            get { return _AttributeSections; }
        }

        public NodeList Comments
        {
            get { return _Comments; }
        }

        public Boolean IsSelected
        {
            get { return _IsSelected; }
        }

        public static Int32 ParamsCounter
        {
            get { return _ParamsCounter; }
            set { _ParamsCounter = value; }
        }

        public Boolean IsExtension
        {
            get { return _IsExtension; }
            set { _IsExtension = value; }
        }
    }
}
