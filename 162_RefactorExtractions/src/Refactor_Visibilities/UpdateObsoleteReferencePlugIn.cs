/*
 * Offers a refactoring on an expression that refers to a method, property or event marked with an
 * Obsolete attribute whose message begins "Use ...". It replaces the expression text with the name
 * given in that message. The availability check resolves the expression's declaration. For
 * properties and events, it reads the attributes from an accessor and looks for a single-argument
 * Obsolete attribute. Applying resolves the declaration again, takes the second word of the
 * Obsolete message from the member's own attributes and rewrites the document. When the document,
 * element, declaration or new name is missing, the code logs an error and leaves the text
 * unchanged.
 */
using System;
using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_Visibilities
{
    public class UpdateObsoleteReferencePlugIn : StandardPlugIn
    {
        private const string STR_Obsolete = "Obsolete";
        /// <summary>
        /// The leading quote means the argument text is expected to include the string literal's
        /// opening quote, as in "Use Bar()" with its quotes.
        /// </summary>
        private const string STR_Use = "\"Use ";

        // ZenmeRix-generated code...
        #region InitializePlugIn
        private RefactoringProvider rpUpdateReference;
        private IContainer components;
        public UpdateObsoleteReferencePlugIn()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required by designer
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpUpdateReference = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpUpdateReference)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpUpdateReference
            // 
            this.rpUpdateReference.ActionHintText = "Update Obsolete Reference";
            this.rpUpdateReference.AutoActivate = true;
            this.rpUpdateReference.AutoUndo = false;
            this.rpUpdateReference.Description = "Converts the obsolete member reference to the newer equivalent method.";
            this.rpUpdateReference.ProviderName = "Update Obsolete Reference";
            this.rpUpdateReference.Register = true;
            this.rpUpdateReference.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUpdateReference_CheckAvailability);
            this.rpUpdateReference.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUpdateReference_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpUpdateReference)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #region Helpers

        /// <summary>
        /// True only if some attribute named exactly "Obsolete" has one argument whose text starts
        /// with STR_Use. An Obsolete attribute with zero or two arguments gets an empty value and
        /// fails the check.
        /// </summary>
        private bool ObsoleteAttributeExists(IMemberElement member)
        {
            if (member == null)
                return false;

            // Get member attributes
            IAttributeElementCollection list = GetMemberAttributes(member);
            if (list == null || list.Count < 1)
                return false;

            foreach (IAttributeElement attr in list)
            {
                string name, value;
                GetAttributeNameValue(attr, out name, out value);
                // The value is never null here, because GetAttributeNameValue starts it as an
                // empty string.
                if (name == STR_Obsolete && value.StartsWith(STR_Use))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reports the Rename kind of availability when the caret expression resolves to a member
        /// carrying a qualifying Obsolete attribute; otherwise it reports None.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;

            // Get member
            IMemberElement member = GetElementDeclaration(ea.Element);
            if (member == null)
                return RefactoringAvailability.None;

            // Check if member has Obsolete attribute 
            if (!ObsoleteAttributeExists(member))
                return RefactoringAvailability.None;

            return RefactoringAvailability.Rename;
        }
        // Get name & value of the attribute. Example attribute name: "Obsolete", attribute value "Use Foo(String)"
        private void GetAttributeNameValue(IAttributeElement attribute, out string attrName, out string attrValue)
        {
            // Both outputs start empty, so every early return gives callers empty strings rather
            // than null.
            attrName = string.Empty;
            attrValue = string.Empty;

            if (attribute == null)
                return;

            attrName = attribute.Name;

            // Get attribute arguments
            IExpressionCollection arguments = attribute.Arguments;
            // Exactly one argument is required, so Obsolete("Use X()", true) yields an empty value
            // and is ignored.
            if (arguments == null || arguments.Count != 1)
                return;
            IExpression expression = arguments[0];
            if (expression == null)
                return;

            attrValue = expression.Name;
        }
        /// <summary>
        /// A method uses its own attributes, a property prefers its getter over its setter, and an
        /// event prefers its add accessor over its remove accessor. Any other member kind returns
        /// null.
        /// </summary>
        private IAttributeElementCollection GetMemberAttributes(IMemberElement member)
        {
            if (member == null)
                return null;
            IMethodElement holdingMethod = null;
            if (member is IMethodElement)
                holdingMethod = (IMethodElement)member;
            else
                if (member is IPropertyElement)
                {
                    // Get property Get accessor
                    holdingMethod = ((IPropertyElement)member).GetMethod;
                    if (holdingMethod == null)
                        // Get property Set accessor
                        holdingMethod = ((IPropertyElement)member).SetMethod;
                }
                else
                    if (member is IEventElement)
                    {
                        // Get event Add accessor
                        holdingMethod = ((IEventElement)member).AddMethod;
                        if (holdingMethod == null)
                            // Get event Remove accessor
                            holdingMethod = ((IEventElement)member).RemoveMethod;
                    }

            if (holdingMethod == null)
                return null;

            return holdingMethod.Attributes;
        }
        // Example of value: "Use Bar()" - reference is "Bar()"
        private string GetReferenceNameFromValue(string attrValue)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(attrValue))
                return string.Empty;
            // Splits on single spaces and keeps only the second word, so "Use Foo(String)" gives
            // "Foo(String)" (the literal's closing quote trimmed) and "Use Foo(String
            // a)" gives "Foo(String".
            string[] values = attrValue.Split(' ');
            if (values == null)
                return string.Empty;
            // A message that is just "Use" splits into a single word and produces an empty name.
            if (values.Length < 2)
                return string.Empty;
            return values[1].TrimEnd('"');
        }
        /// <summary>
        /// Scans the member's own attributes, not an accessor's. The first attribute named Obsolete
        /// decides the result, whether or not its message starts with "Use".
        /// </summary>
        private string GetNewReferenceName(IMemberElement member)
        {
            if (member == null)
                return string.Empty;
            foreach (IAttributeElement attributeElement in member.Attributes)
            {
                string name, value;
                GetAttributeNameValue(attributeElement, out name, out value);
                if (name != STR_Obsolete)
                    continue;

                return GetReferenceNameFromValue(value);
            }
            return string.Empty;
        }
        private IMemberElement GetElementDeclaration(LanguageElement active)
        {
            if (active == null)
                return null;
            // Only Expression elements can be resolved; for any other element the result is null.
            Expression expSelected = active as Expression;
            if (expSelected == null)
                return null;
            return expSelected.GetDeclaration() as IMemberElement;
        }
        private void UpdateObsoleteReference(TextDocument document, LanguageElement active, IMemberElement member)
        {
            if (document == null || active == null || member == null)
                return;

            string newReference = GetNewReferenceName(member);
            // An empty name logs an error and leaves the document untouched.
            if (CodeRush.StrUtil.IsNullOrEmpty(newReference))
            {
                Log.SendErrorWithStackTrace("Can't retrieve the new reference name from the attribute value.");
                return;
            }

            // The start is captured before the deletion, and the new name is inserted at that same
            // point. For example, an expression referring to a member marked Obsolete("Use Bar()")
            // becomes Bar().
            SourcePoint startPoint = active.Range.Start.Clone();

            document.DeleteText(active.Range);
            document.InsertText(startPoint, newReference);
        }
        private void ApplyRefactoring(TextDocument document, LanguageElement element)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active document is null.");
                return;
            }

            if (element == null)
            {
                Log.SendErrorWithStackTrace("Active element is null.");
                return;
            }

            // Get member
            IMemberElement member = GetElementDeclaration(element);
            if (member == null)
            {
                Log.SendErrorWithStackTrace("Can't resolve type element.");
                return;
            }

            // The declaration is resolved again here instead of reusing the result from the
            // availability check.
            UpdateObsoleteReference(document, element, member);
        }
        #endregion
        #region Refactorings
        #region rpUpdateReference
        private void rpUpdateReference_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Availability is recomputed on every check, with no dependence on solution state.
            ea.Availability = GetAvailability(ea);
        }
        private void rpUpdateReference_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea.TextDocument, ea.Element);
        }
        #endregion
        #endregion
    }
}
