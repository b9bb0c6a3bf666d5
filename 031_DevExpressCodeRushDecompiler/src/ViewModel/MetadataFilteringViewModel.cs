/*
 * Searches the loaded assemblies' metadata for type and member names that match the user's
 * pattern, and publishes the hits as search symbols. Each filter run snapshots Pattern,
 * SearchMembers and SearchTypes into a MetadataFilterCommandArgs. MetadataSearchOperation then
 * spreads the assemblies over worker tasks, and each task calls ProcessAssembly with its own sync
 * object and cancellation token. Loading or unloading assemblies re-runs filtering, as does
 * toggling Active, SearchMembers or SearchTypes.
 */
namespace DevExpress.CodeRush.Decompiler.ViewModel {
	using System;
	using System.Threading;
	using System.Linq;
	using System.Windows.Input;
	using System.Collections.Generic;
	using System.Reflection.Metadata;
	using System.Reflection.PortableExecutable;
	using DevExpress.Mvvm;
	using DevExpress.CodeRush.Wpf;
	using DevExpress.CodeRush.Wpf.Filtering;
	using DevExpress.CodeRush.Metadata;
	using DevExpress.CodeRush.Decompiler.DataModel;
	using DevExpress.CodeRush.Decompiler.DataModel.SearchSymbols;
	using DevExpress.CodeRush.Decompiler.Loader;
	using DevExpress.CodeRush.Wpf.TreeView;

	public class MetadataFilteringViewModel : FilteringViewModel<IMetadataSearchSymbol>, IMetadataFilteringViewModel {
		/// <summary>
		/// Matching ignores case under invariant culture rules, so the pattern "list" matches
		/// "List" and "LIST". Each call builds a new matcher from the current Pattern.
		/// </summary>
		protected override IStringMatcher CreateMatcher() {
			return new DefaultMatcher(base.Pattern, false, StringComparison.InvariantCultureIgnoreCase);
		}
		/// <summary>
		/// The worker count is half the logical processors, by integer division: 8 processors give
		/// 4 threads and 3 give 1.
		/// </summary>
		protected override IFilteringAsyncOperation<IMetadataSearchSymbol> CreateOperation() {
			return new MetadataSearchOperation() { Owner = this, MaxThreadCount = Environment.ProcessorCount / 2 };
		}
		/// <summary>
		/// Args must be set before Execute, because each worker task reads the pattern and flags
		/// from the operation's Args.
		/// </summary>
		protected override void DoFilter(IFilterCommandArgs args) {
			base.Operation.Args = args;
			((MetadataSearchOperation)base.Operation).Execute(AssemblyLoader.LoadedAssemblies);
		}
		/// <summary>
		/// Filtering stays off until Active is true, on top of the base class's own conditions.
		/// </summary>
		protected override bool CanFilter(IFilterCommandArgs args) {
			return this.Active && base.CanFilter(args);
		}
		/// <summary>
		/// Activate, CheckMembers and CheckTypes only flip a flag. The constructor's
		/// PropertyChanged handler turns each flip into a new filtering pass.
		/// </summary>
		private void DoActivate(object arg) {
			this.Active = !Active;
		}
		private bool CanActivate(object arg) {
			return true;
		}
		private void DoCheckMembers(object arg) {
			this.SearchMembers = !this.SearchMembers;
		}
		private bool CanCheckMembers(object arg) {
			return true;
		}
		private void DoCheckTypes(object arg) {
			this.SearchTypes = !this.SearchTypes;
		}
		private bool CanCheckTypes(object arg) {
			return true;
		}
		private void DoAnalyze(IMetadataSearchSymbol param) {
			this.RaiseAnalyzeSymbol(this, param);
		}
		private bool CanAnalyze(IMetadataSearchSymbol param) {
			return param != null;
		}
		/// <summary>
		/// The delegate is copied to a local first, so a handler removed after the null check
		/// cannot cause a null invocation.
		/// </summary>
		private void RaiseAnalyzeSymbol(object sender, IMetadataSearchSymbol e) {
			EventHandler<IMetadataSearchSymbol> handler = this.AnalyzeSymbol;
			if(handler != null)
				handler(sender, e);
		}
		/// <summary>
		/// Loading and unloading both re-filter, so the results follow the current set of loaded
		/// assemblies.
		/// </summary>
		private void AssemblyLoader_LoadAssemblies(IEnumerable<IAssemblyItem> loadedAssemblies) {
			this.UpdateFilteringResult();
		}
		private void AssemblyLoader_AfterUnloadAssemblies(IEnumerable<IAssemblyItem> unloadedAssemblies) {
			this.UpdateFilteringResult();
		}
		/// <summary>
		/// Cancellation is checked before each type row. When SearchMembers is set, each type's
		/// properties and events are scanned in the same pass, because their symbols need the
		/// declaring type's handle.
		/// </summary>
		private void SearchTypeDefs(IMetadataFilterCommandArgs opArgs, SymbolArgs args, IList<IMetadataSearchSymbol> result) {
			IStringMatcher matcher = args.Matcher;
			MetadataReader reader = args.Assembly.Reader;
			foreach (TypeDefinitionHandle typeHandle in reader.TypeDefinitions) {
				opArgs.Token.ThrowIfCancellationRequested();
				TypeDefinition typeDef = reader.GetTypeDefinition(typeHandle);
				string typeName = reader.GetString(typeDef.Name);
				Matches match = matcher.Matches(typeName);
				if (!match.IsEmpty)
					result.SafeAdd(new TypeSearchSymbol(typeName, typeHandle, args, match));
				if (opArgs.SearchMembers) {
					SearchProperties(typeHandle, typeDef.GetProperties(), opArgs, args, result);
					SearchEvents(typeHandle, typeDef.GetEvents(), opArgs, args, result);
				}
			}
		}
		/// <summary>
		/// Methods come straight from the assembly-wide MethodDefinitions table, so no declaring
		/// type handle goes into the symbol.
		/// </summary>
		private void SearchMethods(IMetadataFilterCommandArgs opArgs, SymbolArgs args, IList<IMetadataSearchSymbol> result) {
			IStringMatcher matcher = args.Matcher;
			MetadataReader reader = args.Assembly.Reader;
			foreach (MethodDefinitionHandle methodHandle in reader.MethodDefinitions) {
				opArgs.Token.ThrowIfCancellationRequested();
				MethodDefinition methodDef = reader.GetMethodDefinition(methodHandle);
				string methodName = reader.GetString(methodDef.Name);
				Matches match = matcher.Matches(methodName);
				if (!match.IsEmpty)
					result.SafeAdd(new MethodSearchSymbol(methodName, methodHandle, args, match));
			}
		}
		private void SearchFields(IMetadataFilterCommandArgs opArgs, SymbolArgs args, IList<IMetadataSearchSymbol> result) {
			IStringMatcher matcher = args.Matcher;
			MetadataReader reader = args.Assembly.Reader;
			foreach (FieldDefinitionHandle fieldHandle in reader.FieldDefinitions) {
				opArgs.Token.ThrowIfCancellationRequested();
				FieldDefinition fieldDef = reader.GetFieldDefinition(fieldHandle);
				string fieldName = reader.GetString(fieldDef.Name);
				Matches match = matcher.Matches(fieldName);
				if (!match.IsEmpty)
					result.SafeAdd(new FieldSearchSymbol(fieldName, fieldHandle, args, match));
			}
		}
		/// <summary>
		/// The declaring type's handle is passed through so each PropertySearchSymbol can refer
		/// back to its type.
		/// </summary>
		private void SearchProperties(TypeDefinitionHandle typeHandle, PropertyDefinitionHandleCollection propHandleList,
			IMetadataFilterCommandArgs opArgs, SymbolArgs args, IList<IMetadataSearchSymbol> result) {
			IStringMatcher matcher = args.Matcher;
			MetadataReader reader = args.Assembly.Reader;
			foreach (PropertyDefinitionHandle propHandle in propHandleList) {
				opArgs.Token.ThrowIfCancellationRequested();
				PropertyDefinition propDef = reader.GetPropertyDefinition(propHandle);
				string propName = reader.GetString(propDef.Name);
				Matches match = matcher.Matches(propName);
				if (!match.IsEmpty)
					result.SafeAdd(new PropertySearchSymbol(propName, propHandle, typeHandle, args, match));
			}
		}
		private void SearchEvents(TypeDefinitionHandle typeHandle, EventDefinitionHandleCollection eventHandleList,
			IMetadataFilterCommandArgs opArgs, SymbolArgs args, IList<IMetadataSearchSymbol> result) {
			IStringMatcher matcher = args.Matcher;
			MetadataReader reader = args.Assembly.Reader;
			foreach (EventDefinitionHandle eventHandle in eventHandleList) {
				opArgs.Token.ThrowIfCancellationRequested();
				EventDefinition eventDef = reader.GetEventDefinition(eventHandle);
				string eventName = reader.GetString(eventDef.Name);
				Matches match = matcher.Matches(eventName);
				if (!match.IsEmpty)
					result.SafeAdd(new EventSearchSymbol(eventName, eventHandle, typeHandle, args, match));
			}
		}
		/// <summary>
		/// ProcessAssembly uses this method only when members are searched without types. It walks
		/// the types just to reach their properties and events and never matches the type names
		/// themselves.
		/// </summary>
		private void SearchPropertiesAndEvents(IMetadataFilterCommandArgs opArgs, SymbolArgs args, IList<IMetadataSearchSymbol> result) {
			MetadataReader reader = args.Assembly.Reader;
			foreach (TypeDefinitionHandle typeHandle in reader.TypeDefinitions) {
				opArgs.Token.ThrowIfCancellationRequested();
				TypeDefinition typeDef = reader.GetTypeDefinition(typeHandle);
				SearchProperties(typeHandle, typeDef.GetProperties(), opArgs, args, result);
				SearchEvents(typeHandle, typeDef.GetEvents(), opArgs, args, result);
			}
		}
		/// <summary>
		/// This method tries to resolve the whole pattern as a path through the assembly's
		/// metadata, ignoring case. A non-empty handle stack yields one symbol, built from the
		/// final handle and its parent. Any exception is swallowed, so a pattern that does not
		/// resolve adds nothing and the name scans still run.
		/// </summary>
		private void ProcessFullName(SymbolArgs sa, IList<IMetadataSearchSymbol> result) {
			try
			{
				IAssemblyItem asmItem = sa.Assembly;
				System.Collections.Generic.Stack<Handle> stack = new MetadataPathBuilder(asmItem) { ComparisonType = StringComparison.InvariantCultureIgnoreCase }.BuildPath(sa.Matcher.Pattern);
				if (stack.Count > 0)
				{
					Handle destination = stack.GetDestination<Handle>();
					Handle destinationParent = stack.GetDestinationParent<Handle>();
					IMetadataSearchSymbol symbol = SearchSymbolsExt.CreateSearchSymbol(asmItem, destination, destinationParent, sa);
					result.SafeAdd(symbol);
				}
			}
			catch { }
		}
		/// <summary>
		/// The full-name hit goes in first, then type names, then methods and fields.
		/// SearchPropertiesAndEvents runs only when SearchTypes is off. With both flags on,
		/// SearchTypeDefs has already scanned properties and events, and a second scan would add
		/// them twice. For example, SearchTypes=false with SearchMembers=true yields methods,
		/// fields, properties and events, but no type names.
		/// </summary>
		protected void ProcessAssembly(IAssemblyItem assembly, IList<IMetadataSearchSymbol> result, IStringMatcher matcher, IMetadataFilterCommandArgs opArgs) {
			opArgs.Token.ThrowIfCancellationRequested();
			if(!assembly.HasMetadata)
				return;
			MetadataReader asmReader = assembly.Reader;
			SymbolArgs sa = new SymbolArgs() { Assembly = assembly, Matcher = matcher };
			ProcessFullName(sa, result);
			if(opArgs.SearchTypes)
				SearchTypeDefs(opArgs, sa, result);
			if(opArgs.SearchMembers) {
				SearchMethods(opArgs, sa, result);
				SearchFields(opArgs, sa, result);
				if(!opArgs.SearchTypes)
					SearchPropertiesAndEvents(opArgs, sa, result);
			}
		}
		/// <summary>
		/// This single-threaded path loops over a ToList snapshot, so assemblies loaded or unloaded
		/// mid-run do not change the loop. Progress goes from 0 to the snapshot count, one step per
		/// assembly.
		/// </summary>
		protected override IEnumerable<IMetadataSearchSymbol> UpdateFilteringResult(IFilteringAsyncOperation<IMetadataSearchSymbol> operation, CancellationToken token) {
			IList<IMetadataSearchSymbol> result = CreateEmptyFilteredList();
			IStringMatcher matcher = CreateMatcher();
			List<IAssemblyItem> loadedAssemblies = this.AssemblyLoader.LoadedAssemblies.ToList();
			// With attaches a fresh sync object and this call's token and leaves the stored Args
			// unchanged.
			IMetadataFilterCommandArgs opArgs = ((IMetadataFilterCommandArgs)operation.Args).With(new object(), token);
			base.ProgressInfo = new AsyncProgressInfo(0, loadedAssemblies.Count);
			foreach(IAssemblyItem assembly in loadedAssemblies) {
				ProcessAssembly(assembly, result, matcher, opArgs);
				this.ProgressInfo = this.ProgressInfo.Increment(1);
			}
			return result;
		}
		protected override IFilterCommandArgs CreateFilterCommandArgs() {
			return new MetadataFilterCommandArgs() { Pattern = this.Pattern, SearchMembers = this.SearchMembers, SearchTypes = this.SearchTypes };
		}
		/// <summary>
		/// The three flags get their defaults before the PropertyChanged handler is attached, so
		/// setting them here does not start a filtering pass.
		/// </summary>
		public MetadataFilteringViewModel(IDecompilerViewModel model) {
			this.Model = model;
			AssemblyLoader.LoadAssemblies += this.AssemblyLoader_LoadAssemblies;
			AssemblyLoader.AfterUnloadAssemblies += this.AssemblyLoader_AfterUnloadAssemblies;
			this.SearchMembers = true;
			this.SearchTypes = true;
			this.Active = false;
			this.PropertyChanged += (s, e) => {
				switch(e.PropertyName) {
					case "Active":
					case "SearchMembers":
					case "SearchTypes":
						UpdateFilteringResult();
						break;
				}
			};
		}
		public IDecompilerViewModel Model { get; private set; }
		/// <summary>
		/// AssemblyLoader is read through Model on every access, which is why the constructor
		/// assigns Model before subscribing to the loader's events.
		/// </summary>
		public AssemblyLoader AssemblyLoader {
			get { return this.Model.AssemblyLoader; }
		}
		/// <summary>
		/// The DevExpress.Mvvm property store raises PropertyChanged when a value changes, and the
		/// constructor's handler relies on that to re-filter.
		/// </summary>
		public bool Active {
			get { return GetProperty(() => Active); }
			set { SetProperty(() => Active, value); }
		}
		public bool SearchMembers {
			get { return GetProperty(() => SearchMembers); }
			set { SetProperty(() => SearchMembers, value); }
		}
		public bool SearchTypes {
			get { return GetProperty(() => SearchTypes); }
			set { SetProperty(() => SearchTypes, value); }
		}
		private ICommand activate;
		/// <summary>
		/// Each command is created on first access and then reused.
		/// </summary>
		public ICommand Activate {
			get { return this.activate ?? (this.activate = RelayCommandExt.Command(this.DoActivate, this.CanActivate, false)); }
		}
		private ICommand checkMembers;
		public ICommand CheckMembers {
			get { return this.checkMembers ?? (this.checkMembers = RelayCommandExt.Command(this.DoCheckMembers, this.CanCheckMembers, false)); }
		}
		private ICommand checkTypes;
		public ICommand CheckTypes {
			get { return this.checkTypes ?? (this.checkTypes = RelayCommandExt.Command(this.DoCheckTypes, this.CanCheckTypes, false)); }
		}
		private ICommand<IMetadataSearchSymbol> analyze;
		public ICommand<IMetadataSearchSymbol> Analyze {
			get { return this.analyze ?? (this.analyze = RelayCommandExt.Command<IMetadataSearchSymbol>(this.DoAnalyze, this.CanAnalyze, false)); }
		}
		public event EventHandler<IMetadataSearchSymbol> AnalyzeSymbol;
		/// <summary>
		/// Holds the filter settings for one run. With copies Pattern and both flags into a new
		/// instance that carries the given sync object and token, so each run or worker gets its
		/// own token without changing the shared Args.
		/// </summary>
		public class MetadataFilterCommandArgs : IMetadataFilterCommandArgs {
			public string Pattern { get; set; }
			public object SyncObj { get; set; } = new object();
			public bool SearchMembers { get; set; }
			public bool SearchTypes { get; set; }
			public CancellationToken Token { get; set; }
			public IMetadataFilterCommandArgs With(object syncObj, CancellationToken token) {
				return new MetadataFilterCommandArgs() { Pattern = Pattern, SearchMembers = SearchMembers, SearchTypes = SearchTypes, SyncObj = syncObj, Token = token };
			}
		}
		/// <summary>
		/// Owner must be a MetadataFilteringViewModel, because Model casts it.
		/// </summary>
		protected class MetadataSearchOperation : MultiThreadCancellableOperation<IAssemblyItem, IList<IMetadataSearchSymbol>>, IFilteringAsyncOperation<IMetadataSearchSymbol> {
			public IFilterCommandArgs Args { get; set; }
			public IFilteringViewModel<IMetadataSearchSymbol> Owner { get; set; }
			public MetadataFilteringViewModel Model {
				get { return (MetadataFilteringViewModel)this.Owner; }
			}
			protected override IList<IMetadataSearchSymbol> CreateEmptyResult() {
				return Model.CreateEmptyFilteredList();
			}
			/// <summary>
			/// The finished list is published to Symbols, then a non-blocking, non-compacting,
			/// optimized generation-2 collection is requested.
			/// </summary>
			protected override void ProcessResult(IList<IMetadataSearchSymbol> result) {
				this.Model.Symbols = result;
				GC.Collect(2, GCCollectionMode.Optimized, false, false);
			}
			/// <summary>
			/// Each task item gets its own matcher and rebinds the operation's Args to the task's
			/// sync object and token. A cancelled token then stops the scans at their next row
			/// check.
			/// </summary>
			protected override void ProcessTaskItem(ProcessTaskItemArgs args) {
				IStringMatcher matcher = Model.CreateMatcher();
				IMetadataFilterCommandArgs opArgs = (IMetadataFilterCommandArgs)((MetadataSearchOperation)args.Operation).Args;
				foreach(IAssemblyItem assembly in args.Items) {
					args.Token.ThrowIfCancellationRequested();
					Model.ProcessAssembly(assembly, args.Result, matcher, opArgs.With(args.SyncObj, args.Token));
					args.Session.ProgressInfo = args.Session.ProgressInfo.Increment(1);
				}
			}
		}
	}
}
