using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.ChangeManager;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Services;

namespace DevExpress.CodeAnalysis.Refactorings.Actions {
	/// <summary>
	/// A refactoring of the engine, exported with <see cref="ExportCodeRefactoringAttribute"/>: offered where
	/// <see cref="IsAvailable"/> says so for a document of one of its <see cref="Languages"/>, and run by
	/// <see cref="Apply"/>. The services a refactoring takes as properties (a code manager, the project operations of
	/// the IDE) are handed in before it runs: a new code manager, and the other services the engine registered.
	/// </summary>
	public abstract class RefactoringAction {
		public abstract string Name { get; }
		public virtual string Caption => Name;
		public virtual string Description => string.Empty;
		public virtual string[] Languages => new[] { LanguageNames.CSharp, LanguageNames.VisualBasic };
		public virtual bool ShowPreview => true;
		/// <summary>Whether the caller applies the changes of the result; false for a refactoring that applies them
		/// itself (through <see cref="CodeActionHandler"/>) and returns its document unchanged.</summary>
		public virtual bool ShouldProcessOperations => true;

		protected abstract Task<bool> RefactoringIsAvailable(RefactoringContext context);
		protected abstract Task<RefactoringResult> ApplyRefactoring(RefactoringContext context);

		bool SupportsLanguage(RefactoringContext context) {
			string language = context?.Document?.Project?.Language;
			return language != null && Languages != null && Languages.Contains(language);
		}

		public async Task<bool> IsAvailable(RefactoringContext context) {
			if(!SupportsLanguage(context))
				return false;
			try {
				SatisfyServices(context);
				return await RefactoringIsAvailable(context).ConfigureAwait(false);
			}
			catch(OperationCanceledException) {
				return false;
			}
			catch(Exception e) {
				Log.SendException(e);
				return false;
			}
		}

		public async Task<RefactoringResult> Apply(RefactoringContext context) {
			if(!SupportsLanguage(context))
				return context;
			SatisfyServices(context);
			return await ApplyRefactoring(context).ConfigureAwait(false);
		}

		/// <summary>
		/// Fills each public settable service property (of an interface type) that is still empty.
		/// </summary>
		void SatisfyServices(RefactoringContext context) {
			foreach(PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
				if(!property.CanWrite || !property.CanRead || !property.PropertyType.IsInterface || property.GetIndexParameters().Length > 0)
					continue;
				if(property.GetValue(this) != null)
					continue;
				object service = property.PropertyType == typeof(ICodeManager) ? new CodeManager() : GetExport(property.PropertyType, context);
				if(service != null)
					property.SetValue(this, service);
			}
		}

		/// <summary>A service the engine registered (see <see cref="ServiceLocator"/>).</summary>
		static object GetExport(Type serviceType, RefactoringContext context) => ServiceLocator.GetService(serviceType);
	}
}
