/*
 * Persists parsed source data for one project into a single cache file system made of a storage
 * file and an index file, and reads it back. Each source file gets one entry, keyed by a hash of
 * its name, that holds a signature followed by reference hashes, friend assemblies, XML namespaces
 * and prefixes, tag prefixes, macro calls, file settings and symbols, always in that order. Type
 * members, member children, JavaScript script models, and project macros go to separate entries
 * whose names come from type names, source ranges, or prefixes. Loading a file means first calling
 * CanLoadFromCache to check the signature and get a reader, then LoadDataFromCache on that reader.
 * Public calls record an access time so an idle cache can be closed by ReleaseUnusedData and
 * reopened lazily by UpdateAccessInfo.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser {
  public class SourceCacheManager : IFileCacheProvider, IAccessTimeInfoCollector {
    /// <summary>
    /// Becomes null after ReleaseUnusedData; UpdateAccessInfo recreates it, so code that uses it
    /// right after an access update sees an open instance.
    /// </summary>
    CacheFileSystem _CacheFileSystem;
    ProjectElement _Project;
    const string STR_IndexFileName = "Index.dat";
    const string STR_StorageFileName = "Storage.dat";
    const string STR_JSElementsHashPrefix = "__JSDATAFULL__";
    const string STR_JSScriptModelPrefix = "__JSDATASHORT__";
    /// <summary>
    /// Folder that holds the storage, index and Info files; it is the project's storage path, or
    /// the system temp folder when there is no project.
    /// </summary>
    string _BaseStoragePath;
    const string STR_ProjectMacros = "PM";

    /// <summary>
    /// Order matters: the folder must exist before the cache file system opens files inside it, and
    /// the access time is set last so a new instance does not look idle at once.
    /// </summary>
    public SourceCacheManager(ProjectElement project) {
      _Project = project;
      if (project != null)
        _BaseStoragePath = project.GetStorageBasePath();
      else
        _BaseStoragePath = Path.GetTempPath();
      CreateStorageFoldersIfNeeded();
      InitializeCacheFileSystem();
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
    }
    void InitializeCacheFileSystem() {
      _CacheFileSystem = new CacheFileSystem(Path.Combine(_BaseStoragePath, STR_StorageFileName), Path.Combine(_BaseStoragePath, STR_IndexFileName));
    }
    /// <summary>
    /// The Info file, holding the project name and path on two lines, is written only when the
    /// folder is newly created, so an existing folder keeps whatever Info it already has.
    /// </summary>
    void CreateStorageFoldersIfNeeded() {
      if (string.IsNullOrEmpty(_BaseStoragePath))
        return;
      if (!System.IO.Directory.Exists(_BaseStoragePath))
      {
        System.IO.Directory.CreateDirectory(_BaseStoragePath);
        if (_Project != null)
        {
          System.IO.File.WriteAllText(System.IO.Path.Combine(_BaseStoragePath, "Info"), _Project.Name + "\r\n" + _Project.FilePath);
        }
      }
    }
    /// <summary>
    /// The true flag selects the same named-element mode that ReadMembers passes to
    /// ProjectSourceModelCache.Read, so the two must change together.
    /// </summary>
    void WriteMembers(BinaryWriter writer, IElementCollection members) {
      ProjectSourceModelCache.Write(writer, members, true);
    }
    /// <summary>
    /// With no parent type the overload without a type argument is used; otherwise members are read
    /// as belonging to the given type.
    /// </summary>
    IElementCollection ReadMembers(Stream membersStream, ProjectElement project, ITypeElement type) {
      if (type == null)
        return ProjectSourceModelCache.Read(membersStream, project, null, true);
      else
        return ProjectSourceModelCache.Read(membersStream, project, type, null, true);
    }
    /// <summary>
    /// Builds one signature per file the type reports, in the same order as GetFiles returns them.
    /// </summary>
    List<FileSignature> GetFileSignatures(ICachedMemberType type) {
      List<FileSignature> result = new List<FileSignature>();
      List<string> names = type.GetFiles();
      int count = names.Count;
      for (int i = 0; i < count; i++)
      {
        FileSignature signature = new FileSignature(names[i]);
        result.Add(signature);
      }
      return result;
    }
    /// <summary>
    /// Layout is a count followed by that many signatures.
    /// </summary>
    void WriteSignatures(BinaryWriter writer, ICachedMemberType type) {
      List<FileSignature> signatures = GetFileSignatures(type);
      int count = signatures.Count;
      writer.Write(count);
      for (int i = 0; i < count; i++)
      {
        FileSignature signature = (FileSignature)signatures[i];
        signature.Write(writer);
      }
      writer.Flush();
    }
    /// <summary>
    /// Produces one storage name per range per file, so a type with two ranges in one file yields
    /// two names for that file.
    /// </summary>
    List<string> GetStorageFileNames(ICachedMemberType type) {
      List<string> fileNames = type.GetFiles();
      List<string> result = new List<string>();
      for (int i = 0; i < fileNames.Count; i++)
      {
        string fileName = fileNames[i];
        ITextRangeCollection ranges = type.GetRangesInFile(fileName);
        for (int rangeIndex = 0; rangeIndex < ((ICollection)ranges).Count; rangeIndex++)
        {
          result.Add(GetStorageFileName(type, fileName, ranges[rangeIndex]));
        }
      }
      return result;
    }
    void WriteSignature(BinaryWriter writer, string fileName) {
      FileSignature signature = new FileSignature(fileName);
      signature.Write(writer);
      writer.Flush();
    }

    string GetRangeString(TextRange textRange) {
      TextPoint p1 = textRange.Start;
      TextPoint p2 = textRange.End;
      string sRange = string.Format("{0},{1},{2},{3}", p1.Line, p1.Offset, p2.Line, p2.Offset);
      return sRange;
    }
    /// <summary>
    /// Joins source file name, member name and range, then hashes the result, so the same member at
    /// a shifted range maps to a different entry.
    /// </summary>
    string GetChildrenStorageFileName(string memberName, string proxyName, TextRange range) {
      string rangeString = GetRangeString(range);
      string fileName = proxyName + memberName + rangeString;
      return CacheUtils.GetHashedFileName(fileName);
    }
    /// <summary>
    /// A name already stored on a lite member wins, so its children stay findable after the member
    /// moves; without a name, file or file name the result is empty and callers skip the read or
    /// write.
    /// </summary>
    string GetChildrenStorageFileName(IElement member) {
      LiteMemberElement liteMember = member as LiteMemberElement;
      if (liteMember != null && !string.IsNullOrEmpty(liteMember.ChildrenStorageFileName))
        return liteMember.ChildrenStorageFileName;
      if (member == null || member.Name == null || member.FirstFile == null || member.FirstFile.Name == null)
        return string.Empty;
      TextRange memberRange = member.FirstRange;
      return GetChildrenStorageFileName(member.Name, member.FirstFile.Name, memberRange);
    }

    /// <summary>
    /// The type name is lowered for case-insensitive languages so types differing only by case
    /// share one entry.
    /// </summary>
    string GetStorageFileName(ICachedMemberType type, string sourceFileName, TextRange range) {
      string name;
      if (_Project.IsCaseSensitiveLanguage)
        name = type.FullName;
      else
        name = type.FullName.ToLower();
      return GetStorageFileName(name, sourceFileName, range);
    }

    /// <summary>
    /// Unlike the children names, this name is not hashed; for example "a.cs" + "ns.foo" +
    /// "1,0,9,1" gives "a.csns.foo1,0,9,1".
    /// </summary>
    string GetStorageFileName(string name, string sourceFileName, TextRange range) {
      return sourceFileName + name + GetRangeString(range);
    }
    /// <summary>
    /// Reads the signature to advance the stream past it; the returned value is not compared by
    /// LoadMembers.
    /// </summary>
    FileSignature ReadSignature(Stream storageStream) {
      BinaryReader reader = new CacheDataReader(storageStream, new ElementStorageOptions(true));
      return FileSignature.Read(reader);
    }
    /// <summary>
    /// Moves each element into the bucket for its first file and removes it from the input
    /// collection, so the caller's collection is emptied of matched members; members whose first
    /// file is not listed are left behind and get no bucket. A repeated file name in the list makes
    /// Dictionary.Add throw.
    /// </summary>
    Dictionary<string, IElementCollection> SplitMembersByFiles(IElementCollection elements, List<string> list) {
      Dictionary<string, IElementCollection> members = new Dictionary<string, IElementCollection>();
      for (int i = 0; i < list.Count; i++)
      {
        string name = list[i];
        members.Add(name, new IElementCollection());
        for (int memberIndex = 0; memberIndex < elements.Count; )
        {
          IElement member = (IElement)elements[memberIndex];
          if (member.FirstFile != null && member.FirstFile.Name == name)
          {
            members[name].Add(member);
            elements.RemoveAt(memberIndex);
          }
          else
            memberIndex++;
        }
      }
      return members;
    }
    /// <summary>
    /// Null file or null document counts as no in-memory changes.
    /// </summary>
    public static bool HasChangesInMemory(SourceFile parsedFile) {
      if (parsedFile == null)
        return false;
      IDocument document = parsedFile.Document;
      if (document == null)
        return false;
      return document.HasChangesInMemory();
    }
    /// <summary>
    /// Keys are strings when storeStrings is set, otherwise 32-bit integers, matching
    /// WriteFileReferenceCacheHashTable.
    /// </summary>
    object ReadHashtableKey(bool storeStrings, BinaryReader reader) {
      if (storeStrings)
        return reader.ReadString();
      else
        return reader.ReadInt32();
    }
    /// <summary>
    /// Count 0 gives null and count 1 gives a single boxed int rather than an array, so a
    /// one-element array written by WriteHashtableValue comes back as a plain int.
    /// </summary>
    object ReadHashtableValue(bool storeStrings, BinaryReader reader) {
      int count = reader.ReadInt32();
      if (count == 0)
        return null;
      if (count == 1)
        return reader.ReadInt32();
      int[] result = new int[count];
      for (int i = 0; i < count; i++)
      {
        result[i] = reader.ReadInt32();
      }
      return result;
    }
    /// <summary>
    /// Layout is a count, then that many key and value pairs; a duplicate key makes Hashtable.Add
    /// throw.
    /// </summary>
    Hashtable ReadFileReferenceCacheHashTable(bool storeStrings, BinaryReader reader) {
      int count = reader.ReadInt32();
      Hashtable result = new Hashtable(count);
      for (int i = 0; i < count; i++)
      {
        object key = ReadHashtableKey(storeStrings, reader);
        object value = ReadHashtableValue(storeStrings, reader);
        result.Add(key, value);
      }
      return result;
    }
    /// <summary>
    /// Null writes count 0; a non-array value is cast to int and written with count 1; an array
    /// writes its length then each item.
    /// </summary>
    void WriteHashtableValue(bool storeStrings, object value, BinaryWriter writer) {
      if (value == null)
      {
        writer.Write(0);
        return;
      }
      List<int> ranges = new List<int>();
      int[] ints = value as int[];
      if (ints == null)
      {
        writer.Write(1);
        writer.Write((int)value);
        return;
      }
      writer.Write(ints.Length);
      for (int i = 0; i < ints.Length; i++)
      {
        writer.Write(ints[i]);
      }
    }
    /// <summary>
    /// A null table writes a zero count, which reads back as an empty table rather than null.
    /// </summary>
    void WriteFileReferenceCacheHashTable(Hashtable hash, bool storeStrings, BinaryWriter writer) {
      if (hash == null)
      {
        writer.Write(0);
        return;
      }
      writer.Write(hash.Count);
      IDictionaryEnumerator enumerator = hash.GetEnumerator();
      while (enumerator.MoveNext())
      {
        if (storeStrings)
          writer.Write((string)enumerator.Key);
        else
          writer.Write((int)enumerator.Key);
        WriteHashtableValue(storeStrings, enumerator.Value, writer);
      }
    }
    /// <summary>
    /// The storeStrings flag comes first in the stream and decides how keys are decoded.
    /// </summary>
    Hashtable LoadFileReferenceCacheData(BinaryReader reader, out bool storeStrings)
    {
      lock (this)
      {
      Hashtable result = null;
      storeStrings = reader.ReadBoolean();      
      result = ReadFileReferenceCacheHashTable(storeStrings, reader);
      return result;
      }
    }
    void SaveFileReferenceCacheData(BinaryWriter writer, Hashtable hash, bool storeStrings)
    {
      lock (this)
      {
        writer.Write(storeStrings);
        WriteFileReferenceCacheHashTable(hash, storeStrings, writer);
      }
    }
    /// <summary>
    /// The lock serializes this ProjectSourceModelCache call with the other locked reads and writes
    /// on this instance.
    /// </summary>
    IElementCollection LoadProjectSourceModelCacheData(SourceFile parsedFile, BinaryReader reader)
    {
      lock (this)
      {
        IElementCollection members = ProjectSourceModelCache.Read(reader, _Project, parsedFile, true);
        return members;
      }
    }
    void SaveProjectSourceModelCacheData(BinaryWriter writer, IElementCollection symbols)
    {
      lock (this)
      {
        ProjectSourceModelCache.Write(writer, symbols, true);
      }
    }
    /// <summary>
    /// Writes with the false flag, the unnamed-element mode that LoadJSElementsHash reads with.
    /// </summary>
    void SaveElementsHashCacheData(BinaryWriter writer, IElementCollection symbols)
    {
      lock (this)
      {
        ProjectSourceModelCache.Write(writer, symbols, false);
      }
    }
    /// <summary>
    /// Null writes count 0, which ReadStringCollection turns back into null rather than an empty
    /// list.
    /// </summary>
    void SaveInvalidateMacros(BinaryWriter writer, List<string> invalidateMacros) {
      if (invalidateMacros == null) {
        writer.Write(0);
        return;
      }
      int count = invalidateMacros.Count;
      writer.Write(count);
      for (int i = 0; i < count; i++) {
        writer.Write(invalidateMacros[i]);
      }
    }
    /// <summary>
    /// Mirrors SaveXmlNamespaces: a count of namespace groups, each a namespace string and its
    /// infos, then a count of unresolved triples stored as ranges.
    /// </summary>
    DevExpress.CodeRush.Common.Collections.XmlNamespaces LoadXmlNamespaces(BinaryReader reader, SourceFile file)
    {
      var retVal = new DevExpress.CodeRush.Common.Collections.XmlNamespaces();
      //namespaces
      int namespacesCount = reader.ReadInt32();
      for (int index = 0; index < namespacesCount; index++)
      {
        string xmlns = reader.ReadString();
        var namespaces = LoadXmlNamespaceInfos(reader);
        retVal.AddRange(xmlns, namespaces);
      }
      //unresolved namespaces
      int unresolvedNamespacesCount = reader.ReadInt32();
      for (int index = 0; index < unresolvedNamespacesCount; index++)
      {
        // Each of the three reads consumes four ints; an expression that cannot be found again
        // comes back as null and is still passed to AddUnresolved.
        var exprXmlns = LoadExpressionByRange(reader, file);
        var exprNsName = LoadExpressionByRange(reader, file);
        var exprAssemblyName = LoadExpressionByRange(reader, file);
        retVal.AddUnresolved(exprXmlns, exprNsName, exprAssemblyName);
      }
      return retVal;
    }
    /// <summary>
    /// Names and assembly names use the flagged string format, so a null or empty value reads back
    /// as empty.
    /// </summary>
    System.Collections.Generic.IList<DevExpress.CodeRush.Common.Collections.NamespaceInfo> LoadXmlNamespaceInfos(BinaryReader reader)
    {
      var retVal = new System.Collections.Generic.List<DevExpress.CodeRush.Common.Collections.NamespaceInfo>();
      int count = reader.ReadInt32();
      for (int index = 0; index < count; index++)
      {
        string nsName = ReadString(reader);
        string assemblyName = ReadString(reader);
        retVal.Add(new DevExpress.CodeRush.Common.Collections.NamespaceInfo(nsName, assemblyName));
      }
      return retVal;
    }
    /// <summary>
    /// Mirrors SaveXmlPrefixes: prefix groups per namespace, then unresolved pairs of namespace and
    /// prefix ranges.
    /// </summary>
    DevExpress.CodeRush.Common.Collections.XmlPrefixes LoadXmlPrefixes(BinaryReader reader, SourceFile file)
    {
      var retVal = new DevExpress.CodeRush.Common.Collections.XmlPrefixes();
      //prefixes
      int prefixesCount = reader.ReadInt32();
      for (int index = 0; index < prefixesCount; index++)
      {
        string xmlns = reader.ReadString();
        var prefixes = LoadXmlPrefixes(reader);
        retVal.AddRange(xmlns, prefixes);
      }
      //unresolved prefixes
      int unresolvedPrefixesCount = reader.ReadInt32();
      for (int index = 0; index < unresolvedPrefixesCount; index++)
      {
        var exprXmlns = LoadExpressionByRange(reader, file);
        var exprPrefix = LoadExpressionByRange(reader, file);
        retVal.AddUnresolved(exprXmlns, exprPrefix);
      }
      return retVal;
    }
    System.Collections.Generic.IList<string> LoadXmlPrefixes(BinaryReader reader)
    {
      var retVal = new System.Collections.Generic.List<string>();
      int count = reader.ReadInt32();
      for (int index = 0; index < count; index++)
      {
        string prefix = ReadString(reader);
        retVal.Add(prefix);
      }
      return retVal;
    }
    /// <summary>
    /// For null input two zeros are written so the loader still finds both the group count and the
    /// unresolved count.
    /// </summary>
    void SaveXmlNamespaces(BinaryWriter writer, DevExpress.CodeRush.Common.Collections.XmlNamespaces xmlns)
    {
      if (xmlns == null)
      {
        writer.Write(0);
        writer.Write(0);
        return;
      }
      int namespacesCount = xmlns.Count;
      writer.Write(namespacesCount);
      var enumerator = xmlns.GetEnumerator();
      while (enumerator.MoveNext())
      {
        // Keys and values are cast with as, so a key of another type becomes null and a value of
        // another type is written as an empty group.
        SaveXmlNamespaces(writer, enumerator.Key as string, enumerator.Value as System.Collections.Generic.IList<DevExpress.CodeRush.Common.Collections.NamespaceInfo>);
      }
      //unresloved 
      int unresloved = 0;
      if (xmlns != null && xmlns.UnresolvedNamespaces != null)
        unresloved = xmlns.UnresolvedNamespaces.Count;
      writer.Write(unresloved);
      for (int index = 0; index < unresloved; index++)
      {
        var item = xmlns.UnresolvedNamespaces[index];
        SaveExpressionRange(writer, item.XmlNamespace as IExpression);
        SaveExpressionRange(writer, item.NamespaceName as IExpression);
        SaveExpressionRange(writer, item.AssemblyName as IExpression);
      }
    }
    /// <summary>
    /// Same layout rules as SaveXmlNamespaces, with pairs instead of triples for unresolved items.
    /// </summary>
    void SaveXmlPrefixes(BinaryWriter writer, DevExpress.CodeRush.Common.Collections.XmlPrefixes xmlnsPrefixes)
    {
      if (xmlnsPrefixes == null)
      {
        writer.Write(0);
        writer.Write(0);
        return;
      }
      int prefixesCount = xmlnsPrefixes.Count;
      writer.Write(prefixesCount);
      var enumerator = xmlnsPrefixes.GetEnumerator();
      while (enumerator.MoveNext())
      {
        SaveXmlPrefix(writer, enumerator.Key as string, enumerator.Value as System.Collections.Generic.IList<string>);
      }
      //unresloved 
      int unresloved = 0;
      if (xmlnsPrefixes != null && xmlnsPrefixes.UnresolvedPrefixes != null) unresloved = xmlnsPrefixes.UnresolvedPrefixes.Count;
      writer.Write(unresloved);
      for (int index = 0; index < unresloved; index++)
      {
        var item = xmlnsPrefixes.UnresolvedPrefixes[index];
        SaveExpressionRange(writer, item.XmlNamespace as IExpression);
        SaveExpressionRange(writer, item.Prefix as IExpression);
      }
    }
    /// <summary>
    /// The namespace string is written plainly, so it must not be null, while the info fields use
    /// the flagged format.
    /// </summary>
    void SaveXmlNamespaces(BinaryWriter writer, string xmlns, System.Collections.Generic.IList<DevExpress.CodeRush.Common.Collections.NamespaceInfo> nsInfos)
    {
      writer.Write(xmlns);
      //namespace sets
      int count = 0;
      if (nsInfos != null) count = nsInfos.Count;
      writer.Write(count);
      for (int index = 0; index < count; index++)
      {
        var item = nsInfos[index];
        WriteString(writer, item.NamespaceName);
        WriteString(writer, item.AssemblyName);
      }
    }
    void SaveXmlPrefix(BinaryWriter writer, string xmlns, System.Collections.Generic.IList<string> prefixes)
    {
      writer.Write(xmlns);
      //prefix sets
      int count = prefixes == null ? 0 : prefixes.Count;
      writer.Write(count);
      for (int index = 0; index < count; index++)
      {
        WriteString(writer, prefixes[index]);
      }
    }
    TagPrefixInfoDictionary LoadTagPrefixes(BinaryReader reader)
    {
      var retVal = new TagPrefixInfoDictionary();
      retVal.Read(reader);
      return retVal;
    }
    /// <summary>
    /// A null dictionary is replaced by an empty one so LoadTagPrefixes always finds data to read.
    /// </summary>
    void SaveTagPrefixes(BinaryWriter writer, TagPrefixInfoDictionary tagPrefixes)
    {
      if (tagPrefixes == null)
      {
        tagPrefixes = new TagPrefixInfoDictionary();
      }
      tagPrefixes.Write(writer);
    }
    /// <summary>
    /// Layout is a name count and plain names, then a count of unresolved expressions stored as
    /// four-int ranges.
    /// </summary>
    void SaveFriendAssemblyNames(BinaryWriter writer, FriendAssemblies friendAssemblies)
    {
      //Assemblies
      int assemblyCount = 0;
      if (friendAssemblies != null)
        assemblyCount = friendAssemblies.FriendAssembliesNames.Length;
      writer.Write(assemblyCount);
      for (int i = 0; i < assemblyCount; i++)
      {
        writer.Write(friendAssemblies.FriendAssembliesNames[i]);
      }
      //Unresolved
      int unresolvedCount = 0;
      if (friendAssemblies != null && friendAssemblies.UnresolvedExpressions != null)
        unresolvedCount = friendAssemblies.UnresolvedExpressions.Count;
      writer.Write(unresolvedCount);
      for (int index = 0; index < unresolvedCount; index++)
      {
        SaveExpressionRange(writer, friendAssemblies.UnresolvedExpressions[index] as IExpression);
      }
    }
    /// <summary>
    /// Unresolved entries that no longer match a node in the file are dropped.
    /// </summary>
    FriendAssemblies LoadFriendAssemblies(BinaryReader reader, SourceFile file)
    {
      var retVal = new FriendAssemblies();
      //Assemblies
      int assemblyCount = reader.ReadInt32(); ;
      for (int index = 0; index < assemblyCount; index++)
      {
        retVal.Add(reader.ReadString());
      }
      //unresolved
      int unresolvedCount = reader.ReadInt32(); ;
      for (int index = 0; index < unresolvedCount; index++)
      {
        IExpression expression = LoadExpressionByRange(reader, file);
        if (expression != null)
          retVal.AddUnresolved(expression);
      }
      return retVal;
    }
    /// <summary>
    /// Only the first range of an expression is kept; a null expression or one without ranges
    /// writes an empty range, which LoadExpressionByRange turns back into null.
    /// </summary>
    void SaveExpressionRange(BinaryWriter writer, IExpression expr)
    {
      SourceRange range = SourceRange.Empty;
      if (expr != null && expr.Ranges.Count > 0)
        range = expr.Ranges[0].ToSourceRange();
      writer.Write(range.Start.Line);
      writer.Write(range.Start.Offset);
      writer.Write(range.End.Line);
      writer.Write(range.End.Offset);
    }
    /// <summary>
    /// Starts at the node under the range start and climbs parents until one has exactly the stored
    /// range; if the file changed so that no ancestor matches, or the match is not an expression,
    /// the result is null.
    /// </summary>
    IExpression LoadExpressionByRange(BinaryReader reader, SourceFile file)
    {
      SourceRange range = new SourceRange(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
      if (range.IsEmpty)
        return null;
      LanguageElement node = file.GetNodeAt(range.Start);
      while (node != null && node.Range != range)
        node = node.Parent;
      return node as IExpression;
    }
    /// <summary>
    /// Non-string list values and a null base type are written as empty strings so every item has a
    /// string to read back.
    /// </summary>
    void SaveSourceFileData(BinaryWriter writer, SourceFile proxy) {
      SaveSortedList(writer, (SortedList)proxy.UsingList);
      SaveSortedList(writer, (SortedList)proxy.AssemblyList);
      writer.Write((int)proxy.AspPageLanguage);
      string baseType = proxy.AspPageBaseType;
      if (baseType == null)
        baseType = string.Empty;
      writer.Write(baseType);
      writer.Write((int)proxy.OptionStrict);
      if (string.IsNullOrEmpty(proxy.CodeBehindFileName))
        writer.Write(string.Empty);
      else
        writer.Write(proxy.CodeBehindFileName);
    }
    /// <summary>
    /// Existing macro calls are removed before the stored ones are assigned, so calls are replaced
    /// rather than merged.
    /// </summary>
    void LoadInvalidateMacros(BinaryReader reader, SourceFile proxy) {
      proxy.RemoveMacrosCalls();
      proxy.MacrosCalls = ReadStringCollection(reader);
    }
    List<string> ReadStringCollection(BinaryReader reader) {
      int count = reader.ReadInt32();
      if (count == 0)
        return null;
      List<string> list = new List<string>();
      for (int i = 0; i < count; i++)
        list.Add(reader.ReadString());
      return list;
    }
    /// <summary>
    /// Empty stored lists leave the proxy's current using and assembly lists in place; the other
    /// fields are always overwritten, and the code-behind name reads back as empty when none was
    /// saved.
    /// </summary>
    void LoadSourceFileData(BinaryReader reader, SourceFile proxy) {
      SortedList sortedList = LoadSortedList(reader);
      if (sortedList != null && sortedList.Count != 0)
        proxy.UsingList = sortedList;
      sortedList = LoadSortedList(reader);
      if (sortedList != null && sortedList.Count != 0)
        proxy.AssemblyList = sortedList;
      proxy.AspPageLanguage = (DotNetLanguageType)reader.ReadInt32();
      proxy.AspPageBaseType = reader.ReadString();
      proxy.OptionStrict = (OptionStrict)reader.ReadInt32();
      proxy.CodeBehindFileName = reader.ReadString();
    }
    void SaveSortedList(BinaryWriter writer, SortedList list) {
      int count = 0;
      if (list != null)
        count = list.Count;
      writer.Write(count);
      for (int i = 0; i < count; i++)
      {
        string value = list.GetByIndex(i) as string;
        if (value == null)
          value = string.Empty;
        writer.Write(value);
      }
    }
    /// <summary>
    /// Each value is both key and value; SortedList.Add throws if the same string appears twice.
    /// </summary>
    SortedList LoadSortedList(BinaryReader reader) {
      SortedList list = new SortedList();
      int count = reader.ReadInt32();
      if (count == 0)
        return list;
      for (int i = 0; i < count; i++)
      {
        string value = reader.ReadString();
        list.Add(value, value);
      }
      return list;
    }
    /// <summary>
    /// The same hash of the file name is used by RemoveFileEntryFromCache, so both reach the same
    /// entry.
    /// </summary>
    string GetCacheFileName(SourceFile proxy) {
      if (proxy == null || string.IsNullOrEmpty(proxy.Name))
        return string.Empty;
      return CacheUtils.GetHashedFileName(proxy.Name);
    }

    /// <summary>
    /// The reader must already be past the signature, as left by CanLoadFromCache with its out
    /// reader, because SaveDataToCache writes the signature before everything read here. Steps
    /// follow the write order exactly; reordering either side misreads every later field.
    /// </summary>
    public void LoadDataFromCache (SourceFile proxy, BinaryReader reader, out SourceCacheData data, out bool storeStrings) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      // Overwritten by the out parameter on the next call; the initial value only ensures it is
      // assigned.
      storeStrings = true; 
      data = new SourceCacheData();
      data.FileReferenceHash = LoadFileReferenceCacheData(reader, out storeStrings);
      data.FriendAssemblyNames = LoadFriendAssemblies(reader, proxy);
      data.Xmlns = LoadXmlNamespaces(reader, proxy);
      data.XmlnsPrefixes = LoadXmlPrefixes(reader, proxy);
      data.TagPrefixes = LoadTagPrefixes(reader);
      LoadInvalidateMacros(reader, proxy); // must load before files in order to get full file symbols
      LoadSourceFileData(reader, proxy);
      data.Symbols = LoadProjectSourceModelCacheData(proxy, reader);
      LoadJavaScriptSymbolsIfNeeded(proxy, data);
    }
    /// <summary>
    /// JavaScript script scopes live in a separate entry, so they are merged into the data only for
    /// JavaScript files.
    /// </summary>
    void LoadJavaScriptSymbolsIfNeeded(SourceFile proxy, SourceCacheData data) {
      if (!SourceModelUtils.IsJavaScriptFile(proxy))
        return;
      var hashedSymbolsFileName = GetJavaScriptInfoFileName(proxy, false);
      if (string.IsNullOrEmpty(hashedSymbolsFileName))
        return;
      LoadJSScriptModelHashes(hashedSymbolsFileName, proxy.Name, data);
    }
    string GetJavaScriptInfoFileName(SourceFile proxy, bool isHashElementsName) {
      if (proxy == null)
        return string.Empty;
      return GetJavaScriptInfoFileName(proxy.Name, isHashElementsName);
    }
    /// <summary>
    /// The true flag selects the full elements-hash prefix and false the script-model prefix,
    /// giving two distinct hashed entries per file.
    /// </summary>
    string GetJavaScriptInfoFileName(string proxyName, bool isHashElementsName) {
      if (string.IsNullOrEmpty(proxyName))
        return string.Empty;
      string hashedFileName = STR_JSElementsHashPrefix;
      if (!isHashElementsName)
        hashedFileName = STR_JSScriptModelPrefix;
      string fileName = hashedFileName + proxyName;
      return CacheUtils.GetHashedFileName(fileName);
    }
    /// <summary>
    /// A null scope writes nothing, which would leave fewer scopes in the stream than the count
    /// written by SaveScriptModel.
    /// </summary>
    void SaveScriptScope(BinaryWriter writer, ScriptScope scriptScope) {
      if (scriptScope == null)
        return;
      scriptScope.SaveData(writer);
    }
    void SaveScriptModel(BinaryWriter writer, SourceCacheData data) {
      int scopesCount = 0;
      if (data != null && data.ScriptScopeList != null)
        scopesCount = data.ScriptScopeList.Count;
      writer.Write(scopesCount);
      for (int index = 0; index < scopesCount; index++) {
        SaveScriptScope(writer, data.ScriptScopeList[index]);
      }
    }
    public void LoadJSScriptModelHashes(SourceFile fileNode, SourceCacheData data) {
      string jsInfoFileName = GetJavaScriptInfoFileName(fileNode, false);
      this.LoadJSScriptModelHashes(jsInfoFileName, fileNode.Name, data);
    }
    /// <summary>
    /// A missing or empty entry leaves HasJavaScriptData false; an entry with zero scopes sets the
    /// flag but leaves ScriptScopeList unchanged.
    /// </summary>
    public void LoadJSScriptModelHashes(string cachefileName, string parentFileName, SourceCacheData data) {
      Stream storageStream = _CacheFileSystem.Read(cachefileName);
      if (storageStream == null)
        return;
      if (storageStream.Length == 0)
        return;
      data.HasJavaScriptData = true;
      BinaryReader reader = new CacheDataReader(storageStream, new ElementStorageOptions(false));
      int scriptScopeCount = reader.ReadInt32();
      if (scriptScopeCount == 0)
        return;
      List<ScriptScope> scriptScopes = new List<ScriptScope>();
      for (int index = 0; index < scriptScopeCount; index++) {
        ScriptScope scriptScope = new ScriptScope(reader, parentFileName, _Project);
        if (scriptScope != null)
          scriptScopes.Add(scriptScope);
      }
      data.ScriptScopeList = scriptScopes;
    }
    /// <summary>
    /// The writer uses unnamed-element mode, matching the reader in LoadJSScriptModelHashes.
    /// </summary>
    public void SaveJSScriptModelHashes(string fileName, SourceCacheData data) {
      MemoryStream mstream = new MemoryStream();
      BinaryWriter writer = new CacheDataWriter(mstream, new ElementStorageOptions(false)); //unnamed elements
      SaveScriptModel(writer, data);
      writer.Flush();
      mstream.Seek(0, SeekOrigin.Begin);
      _CacheFileSystem.Write(fileName, mstream);
      mstream.Close();
    }
    public void SaveJSElementsHash(string fileName, SourceCacheData data) {
      MemoryStream mstream = new MemoryStream();
      BinaryWriter writer = new CacheDataWriter(mstream, new ElementStorageOptions(false)); //unnamed elements
      SaveElementsHashCacheData(writer, data.ElementsHashSymbols);
      writer.Flush();
      mstream.Seek(0, SeekOrigin.Begin);
      _CacheFileSystem.Write(fileName, mstream);
      mstream.Close();
    }
    /// <summary>
    /// Both names must be available or neither entry is written.
    /// </summary>
    public void SaveJavaScriptData(SourceFile proxy, SourceCacheData data) {
      string jsInfo = GetJavaScriptInfoFileName(proxy, true);
      string scriptInfo = GetJavaScriptInfoFileName(proxy, false);
      if (string.IsNullOrEmpty(scriptInfo) || string.IsNullOrEmpty(jsInfo))
        return;
      SaveJSScriptModelHashes(scriptInfo, data);
      SaveJSElementsHash(jsInfo, data);
    }
    public IElementCollection LoadJSElementsHash(SourceFile proxy) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      string jsInfo = GetJavaScriptInfoFileName(proxy, true);
      return LoadJSElementsHash(jsInfo, proxy);
    }
    public bool HasJSElementsHashData(SourceFile proxy) {
      string jsInfo = GetJavaScriptInfoFileName(proxy, true);
      if (string.IsNullOrEmpty(jsInfo))
        return false;
      return _CacheFileSystem.FileExists(jsInfo);
    }
    /// <summary>
    /// Reads with the false flag to match SaveJSElementsHash; an unknown name or missing entry
    /// gives null.
    /// </summary>
    public IElementCollection LoadJSElementsHash(string fileName, SourceFile proxy) {
      if (string.IsNullOrEmpty(fileName))
        return null;
      Stream storageStream = _CacheFileSystem.Read(fileName);
      if (storageStream == null)
        return null;
      BinaryReader reader = new CacheDataReader(storageStream, new ElementStorageOptions(false)); //unnamed elements
      IElementCollection elements = null;
      lock (this) {
        elements = ProjectSourceModelCache.Read(reader, _Project, proxy, false);
        return elements;
      }
    }

    /// <summary>
    /// Files with unsaved changes in memory are not written, mirroring CanLoadFromCache, so cache
    /// contents always reflect saved text.
    /// </summary>
    public void SaveDataToCache(SourceFile proxy, SourceCacheData data, bool storeStrings) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      if (HasChangesInMemory(proxy))
        return;
      string fileName = GetCacheFileName(proxy);
      if (string.IsNullOrEmpty(fileName))
        return;
      IElementCollection members = data.Symbols;
      Hashtable fileReferenceHash = data.FileReferenceHash;
      FriendAssemblies friends = data.FriendAssemblyNames;
      DevExpress.CodeRush.Common.Collections.XmlNamespaces xmlns = data.Xmlns;
      DevExpress.CodeRush.Common.Collections.XmlPrefixes xmlnsPrefixes = data.XmlnsPrefixes;

      MemoryStream mstream = new MemoryStream();
      FileSignature signature = new FileSignature(proxy.Name);
      BinaryWriter writer = new CacheDataWriter(mstream, new ElementStorageOptions(true));
      // The signature must come first; CanLoadFromCache reads and compares it before any other
      // field.
      signature.Write(writer);
      SaveFileReferenceCacheData(writer, fileReferenceHash, storeStrings);
      SaveFriendAssemblyNames(writer, friends);
      SaveXmlNamespaces(writer, xmlns);
      SaveXmlPrefixes(writer, xmlnsPrefixes);
      SaveTagPrefixes(writer, data.TagPrefixes);
      SaveInvalidateMacros(writer, proxy.MacrosCalls); //members calls should ve stored before members
      SaveSourceFileData(writer, proxy); //members calls should ve stored before members
      SaveProjectSourceModelCacheData(writer, members);
      // JavaScript data goes to its own entries immediately, independent of the main stream
      // written below.
      SaveJavaScriptData(proxy, data);

      writer.Flush();
      mstream.Seek(0, SeekOrigin.Begin);
      _CacheFileSystem.Write(fileName, mstream);
      mstream.Close();
    }

    public bool CanLoadFromCache(SourceFile parsedFile, out BinaryReader reader) {
      reader = null;
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      try
      {
        if (parsedFile == null || string.IsNullOrEmpty(parsedFile.Name))
          return false;
        // Files with unsaved changes in memory are never loaded from the cache.
        if (HasChangesInMemory(parsedFile))
          return false;

        string fileName = GetCacheFileName(parsedFile);
        if (string.IsNullOrEmpty(fileName))
          return false;
        // An entry that is not a MemoryStream is treated like a missing entry.
        MemoryStream storageStream = _CacheFileSystem.Read(fileName) as MemoryStream;
        if (storageStream == null || storageStream.Length == 0)
          return false;
        reader = new CacheDataReader(storageStream, new ElementStorageOptions(true));

        FileSignature signature1 = new FileSignature(parsedFile.Name);
        FileSignature signature2 = FileSignature.Read(reader);
        // A mismatch means the file changed since it was cached, so the reader is closed and the
        // entry is ignored.
        if (!signature1.Match(signature2))
        {
          reader.Close();
          return false;
        }
      }
      catch (Exception)
      {
        return false;
      }
      // On success the caller owns the reader, which is positioned just after the signature.
      return true;
    }

    /// <summary>
    /// Only answers the question, so the reader obtained on success is closed here.
    /// </summary>
    public bool CanLoadFromCache(SourceFile parsedFile) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      BinaryReader reader = null;
      bool result = CanLoadFromCache(parsedFile, out reader);
      if (result && reader != null)
        reader.Close();
      return result;
    }
    /// <summary>
    /// Only storage names go into the caller's stream; the members themselves go to per-file
    /// entries through SaveMembers. Types that are not cached member types write nothing.
    /// </summary>
    public void SaveMembersInSeparateStream(ITypeElement type, IMemberElementCollection members, BinaryWriter writer) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      ICachedMemberType cachedType = type as ICachedMemberType;
      if (cachedType == null) {
        return;
      }
      List<string> fileNames = GetStorageFileNames(cachedType);
      writer.Write(fileNames.Count);
      for (int i = 0; i < fileNames.Count; i++)
        writer.Write(fileNames[i]);
      SaveMembers(cachedType, members);
    }
    public NodeList ReadMembersFromSeparateStream(ITypeElement type, BinaryReader reader) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      // The names are read even when members load on demand, so the caller's stream stays
      // positioned after this block.
      List<string> fileNames = new List<string>();
      int count = reader.ReadInt32();
      for (int index = 0; index < count; index++)
        fileNames.Add(reader.ReadString());
      if (ProjectSourceModelCache.LoadMembersOnDemand)
        return null;
      LiteDataReader liteReader = reader as LiteDataReader;
      NodeList members1 = LoadMembers(fileNames, _Project, type);
      return members1;
    }
    public void SaveMembers(ICachedMemberType type) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      SaveMembers(type, type.Members);
    }
    /// <summary>
    /// Writes one entry per source file of the type, named from the first range of the type in that
    /// file; each entry is a signature followed by that file's members.
    /// </summary>
    public void SaveMembers(ICachedMemberType type, IMemberElementCollection members) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      IElementCollection fullTypeMembers = new IElementCollection();
      if (members != null)
        fullTypeMembers.AddRange(members);
      Dictionary<string, IElementCollection> membersByFiles = SplitMembersByFiles(fullTypeMembers, type.GetFiles());
      foreach (KeyValuePair<string, IElementCollection> item in membersByFiles)
      {
        string fileName = item.Key;
        IElementCollection fileMembers = item.Value;
        string storageFileName = GetStorageFileName(type, fileName, type.GetRangesInFile(fileName)[0]);
        MemoryStream mstream = new MemoryStream();
        BinaryWriter writer = new CacheDataWriter(mstream, new ElementStorageOptions(true));
        WriteSignature(writer, fileName);
        WriteMembers(writer, fileMembers);
        writer.Flush();
        mstream.Seek(0, SeekOrigin.Begin);
        _CacheFileSystem.Write(storageFileName, mstream);
      }

    }
    /// <summary>
    /// Reads the plain string-array format; the dictionary overload of WriteProjectMacros writes
    /// tagged values into the same entry, so the reader must match the writer used.
    /// </summary>
    public string[] ReadProjectMacros(string projectName) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      if (string.IsNullOrEmpty(projectName))
        return null;
      string fileName = CacheUtils.GetHashedFileName(projectName + STR_ProjectMacros);
      Stream storageStream = _CacheFileSystem.Read(fileName);
      if (storageStream == null || storageStream.Length == 0)
        return null;
      BinaryReader reader = new CacheDataReader(storageStream, new ElementStorageOptions(true));
      int count = reader.ReadInt32();
      string[] result = new string[count];
      for (int i = 0; i < count; i++)
        result[i] = reader.ReadString();
      return result;
    }
    /// <summary>
    /// Unlike ReadProjectMacros, an existing empty entry yields an empty dictionary while a missing
    /// one yields null.
    /// </summary>
    public Dictionary<string, object> ReadProjectMacrosDictionary(string projectName) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      if (string.IsNullOrEmpty(projectName))
        return null;
      string fileName = CacheUtils.GetHashedFileName(projectName + STR_ProjectMacros);
      Stream storageStream = _CacheFileSystem.Read(fileName);
      if (storageStream == null)
        return null;
      if (storageStream.Length == 0)
        return new Dictionary<string, object>();
      BinaryReader reader = new CacheDataReader(storageStream, new ElementStorageOptions(true));
      int count = reader.ReadInt32();
      Dictionary<string, object> result = new Dictionary<string, object>(count);
      string key;
      object value;
      for (int i = 0; i < count; i++)
      {
        key = reader.ReadString();
        value = ReadValue(reader);
        result[key] = value;
      }
      return result;
    }
    /// <summary>
    /// The entry name is the hashed project name alone, kept apart from the macros entry by the
    /// "PM" suffix used there.
    /// </summary>
    public DefinesNames ReadMacrosCalls(string projectName) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      if (string.IsNullOrEmpty(projectName))
        return null;
      string fileName = CacheUtils.GetHashedFileName(projectName);
      Stream storageStream = _CacheFileSystem.Read(fileName);
      if (storageStream == null || storageStream.Length == 0)
        return null;
      BinaryReader reader = new CacheDataReader(storageStream, new ElementStorageOptions(true));
      int count = reader.ReadInt32();
      DefinesNames result = new DefinesNames();
      for (int i = 0; i < count; i++)
      {
        string definedItem = reader.ReadString();
        // An entry written with an empty key and zero callers adds nothing here.
        int calleRangesCount = reader.ReadInt32();
        for (int calleeIndex = 0; calleeIndex < calleRangesCount; calleeIndex++)
        {
          string caller = reader.ReadString();
          result.AddDefineName(definedItem, caller);
        }
      }
      return result;
    }
    public void WriteProjectMacros(string projectName, string[] macros) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      if (string.IsNullOrEmpty(projectName) || macros == null)
        return;
      string fileName = CacheUtils.GetHashedFileName(projectName + STR_ProjectMacros);
      MemoryStream stream = new MemoryStream();
      BinaryWriter writer = new CacheDataWriter(stream, new ElementStorageOptions(true));
      int count = macros.Length;
      writer.Write(count);
      for (int i = 0; i < count; i++)
      {
        string macro = macros[i];
        writer.Write(macro);
      }
      writer.Flush();
      stream.Seek(0, SeekOrigin.Begin);
      _CacheFileSystem.Write(fileName, stream);
    }

    /// <summary>
    /// Layout is a count, then each name followed by a tagged value from WriteValue.
    /// </summary>
    public void WriteProjectMacros(string projectName, Dictionary<string, object> valueDefines) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      if (string.IsNullOrEmpty(projectName) || valueDefines == null)
        return;
      string fileName = CacheUtils.GetHashedFileName(projectName + STR_ProjectMacros);
      MemoryStream stream = new MemoryStream();
      BinaryWriter writer = new CacheDataWriter(stream, new ElementStorageOptions(true));
      string[] macros = GetDefines(valueDefines);
      int count = macros.Length;
      writer.Write(count);
      for (int i = 0; i < count; i++)
      {
        string defName = macros[i];
        writer.Write(defName);
        WriteValue(writer, valueDefines[defName]);
      }
      writer.Flush();
      stream.Seek(0, SeekOrigin.Begin);
      _CacheFileSystem.Write(fileName, stream);
    }
    string[] GetDefines(Dictionary<string, object> defines) {
      int count = defines.Count;
      if (count == 0)
        return new string[0];
      string[] result = new string[count];
      defines.Keys.CopyTo(result, 0);
      return result;
    }

    /// <summary>
    /// Removal overwrites an existing entry with an empty stream; readers treat zero-length entries
    /// as absent.
    /// </summary>
    void RemoveTypeFromCache(ITypeElement type, SourceFile proxy, TextRange range) {
      if (type == null)
        return;
      string typeName = _Project.IsCaseSensitiveLanguage ? type.FullName : type.FullName.ToLower();
      string storageFileName = GetStorageFileName(typeName, proxy.Name, range);
      IMemberElementCollection members = type.Members;
      if (!_CacheFileSystem.FileExists(storageFileName))
        return;
      MemoryStream memStream = new MemoryStream();
      _CacheFileSystem.Write(storageFileName, memStream);
    }
    /// <summary>
    /// Types are handled by RemoveTypeFromCache, so they are skipped here; the stored children name
    /// is preferred over one rebuilt from the range.
    /// </summary>
    void RemoveMemberFromCache(IMemberElement memberElement, SourceFile proxy, TextRange range) {
      if (memberElement == null)
        return;
      if (memberElement is ITypeElement)
        return;
      LiteMemberElement liteMember = memberElement as LiteMemberElement;
      string storageFileName = string.Empty;
      if (liteMember != null && !string.IsNullOrEmpty(liteMember.ChildrenStorageFileName))
        storageFileName = liteMember.ChildrenStorageFileName;
      else
        storageFileName = GetChildrenStorageFileName(memberElement.Name, proxy.Name, range);
      if (!_CacheFileSystem.FileExists(storageFileName))
        return;
      MemoryStream memStream = new MemoryStream();
      _CacheFileSystem.Write(storageFileName, memStream);
    }
    /// <summary>
    /// Writes a type tag byte, then the payload; unrecognized types are tagged None and read back
    /// as null.
    /// </summary>
    void WriteValue(BinaryWriter writer, object value) {
      if (value == null)
      {
        writer.Write((byte)PreprocessingValueType.None);
        return;
      }
      Nothing nothing = value as Nothing;
      if (nothing != null)
      {
        writer.Write((byte)PreprocessingValueType.Nothing);
        return;
      }
      string str = value as string;
      if (str != null)
      {
        writer.Write((byte)PreprocessingValueType.String);
        writer.Write(str);
        return;
      }
      IntNum intNum = value as IntNum;
      if (intNum != null)
      {
        writer.Write((byte)PreprocessingValueType.Int);
        writer.Write((int)intNum.Item);
        return;
      }
      FloatNum floatNum = value as FloatNum;
      if (floatNum != null)
      {
        writer.Write((byte)PreprocessingValueType.FloatNum);
        writer.Write((decimal)floatNum.Item);
        return;
      }
      if (value is bool)
      {
        writer.Write((byte)PreprocessingValueType.Boolean);
        writer.Write((bool)value);
        return;
      }
      writer.Write((byte)PreprocessingValueType.None);
    }
    /// <summary>
    /// Tags must match WriteValue; None or an unknown tag returns null.
    /// </summary>
    object ReadValue(BinaryReader reader) {
      PreprocessingValueType valueType = (PreprocessingValueType)reader.ReadByte();
      switch (valueType)
      {
        case PreprocessingValueType.String:
          return reader.ReadString();
        case PreprocessingValueType.Nothing:
          return new Nothing();
        case PreprocessingValueType.Int:
          IntNum intNum = new IntNum();
          intNum.Item = reader.ReadInt32();
          return intNum;
        case PreprocessingValueType.FloatNum:
          FloatNum floatNum = new FloatNum();
          floatNum.Item = reader.ReadDecimal();
          return floatNum;
        case PreprocessingValueType.Boolean:
          return reader.ReadBoolean();
      }
      return null;
    }

    /// <summary>
    /// The stream is written in the finally block even when there are no macros, producing an entry
    /// holding a single zero count.
    /// </summary>
    public void WriteMacrosCalls(string projectName, DefinesNames macrosNames) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      if (string.IsNullOrEmpty(projectName))
        return;
      string fileName = CacheUtils.GetHashedFileName(projectName);

      MemoryStream stream = new MemoryStream();
      BinaryWriter writer = new CacheDataWriter(stream, new ElementStorageOptions(true));
      try
      {
        //-- macro calls
        if (macrosNames == null || macrosNames.Count == 0)
        {
          writer.Write(0);
          return;
        }
        int count = macrosNames.Count;
      
        writer.Write(count);
        IDictionaryEnumerator macrosEnumerator = macrosNames.GetEnumerator();
        while (macrosEnumerator.MoveNext())
        {
          DictionaryEntry item = (DictionaryEntry)macrosEnumerator.Current;
          string key = item.Key as string;
          List<string> callers = item.Value as List<string>;
          // Entries with no key or callers still write an empty key and zero count so the number
          // of entries matches the count already written.
          if (string.IsNullOrEmpty(key) || callers == null || callers.Count == 0)
          {
            writer.Write(string.Empty);
            writer.Write(0);
            continue;
          }
          writer.Write(key);
          int callersCount = callers.Count;
          writer.Write(callersCount);
          for (int callerIndex = 0; callerIndex < callersCount; callerIndex++)
          {
            string callee = callers[callerIndex];
            writer.Write(callee);
          }
        }
      }
      finally {
        writer.Flush();
        stream.Seek(0, SeekOrigin.Begin);
        _CacheFileSystem.Write(fileName, stream);
      }

    }
    /// <summary>
    /// When the type is not a lite type element the cast yields null and members are read without a
    /// parent type.
    /// </summary>
    public IElementCollection LoadMembers(ICachedMemberType type) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      return LoadMembers(GetStorageFileNames(type), _Project, type as LiteTypeElement);
    }
    /// <summary>
    /// Missing or empty entries are skipped, so the result holds whatever parts could be read,
    /// possibly none.
    /// </summary>
    public IElementCollection LoadMembers(List<string> memberFileNames, ProjectElement project, ITypeElement type) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      IElementCollection resultNodeList = new IElementCollection();
      for (int i = 0; i < memberFileNames.Count; i++)
      {
        Stream storageStream = _CacheFileSystem.Read(memberFileNames[i]);
        if (storageStream == null || storageStream.Length == 0)
        {
          Console.WriteLine("members is null");
          continue;
        }
        ReadSignature(storageStream);
        IElementCollection resultOne = ReadMembers(storageStream, project, type);
        if (resultOne != null)
          resultNodeList.AddRange(resultOne);
      }
      return resultNodeList;
    }
    /// <summary>
    /// The computed name is stored on the member so ReadChildrens and removal find the same entry
    /// later.
    /// </summary>
    public void WriteChildrens(IElement member, IElementCollection childrenList, bool useSeparateMembersStorage) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      string storageFileName = GetChildrenStorageFileName(member);
      if (string.IsNullOrEmpty(storageFileName))
        return;
      LiteMemberElement liteMember = member as LiteMemberElement;
      liteMember.ChildrenStorageFileName = storageFileName;
      MemoryStream stream = new MemoryStream();
      BinaryWriter writer = new CacheDataWriter(stream, new ElementStorageOptions(useSeparateMembersStorage));
      ProjectSourceModelCache.Write(writer, childrenList, useSeparateMembersStorage);
      writer.Flush();
      stream.Seek(0, SeekOrigin.Begin);
      _CacheFileSystem.Write(storageFileName, stream);
    }
    /// <summary>
    /// Children of a member inside a type are read with that type as parent; otherwise only the
    /// source file is supplied.
    /// </summary>
    public IElementCollection ReadChildrens(IElement member) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      string memberFileName = GetChildrenStorageFileName(member);
      if (string.IsNullOrEmpty(memberFileName))
        return IElementCollection.Empty;
      Stream storageStream = _CacheFileSystem.Read(memberFileName);
      if (storageStream == null || storageStream.Length == 0)
        return IElementCollection.Empty;
      ITypeElement parentType = member.Parent as ITypeElement;
      if (parentType != null)
        return ProjectSourceModelCache.Read(storageStream, _Project, parentType, member.FirstFile as SourceFile, true);
      else
        return ProjectSourceModelCache.Read(storageStream, _Project, member.FirstFile as SourceFile, true);
    }
    public void Close() {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      _CacheFileSystem.Close();
    }
    /// <summary>
    /// True when the type has no storage names, any name is empty, or any entry does not exist.
    /// </summary>
    internal bool TypePartsAreMissed(ICachedMemberType type) {
      if (type == null)
        return false;
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      List<string> fileNames = GetStorageFileNames(type);
      if (fileNames == null || fileNames.Count == 0)
        return true;
      for (int i = 0; i < fileNames.Count; i++)
      {
        string fileName = fileNames[i];
        if (string.IsNullOrEmpty(fileName))
          return true;
        if (!_CacheFileSystem.FileExists(fileName))
          return true;
      }
      return false;
    }
    internal void RemoveSymbol(LiteElement symbol, SourceFile proxy, TextRange range) {
      if (proxy == null || symbol == null || string.IsNullOrEmpty(proxy.Name) || string.IsNullOrEmpty(symbol.Name))
        return;
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      ITypeElement type = symbol as ITypeElement;
      if (type != null)
        RemoveTypeFromCache(type, proxy, range);
      else
        RemoveMemberFromCache(symbol as IMemberElement, proxy, range);
    }
    internal void RemoveFileEntryFromCache(SourceFile proxy) {
      if (proxy == null || string.IsNullOrEmpty(proxy.Name))
        return;
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      string cacheFileName = CacheUtils.GetHashedFileName(proxy.Name);
      if (!_CacheFileSystem.FileExists(cacheFileName))
        return;
      MemoryStream memStream = new MemoryStream();
      _CacheFileSystem.Write(cacheFileName, memStream);
    }
    /// <summary>
    /// A flag precedes the text; null and empty both write only false, and ReadString returns empty
    /// for them.
    /// </summary>
    internal static void WriteString(BinaryWriter writer, string text)
    {
      if (String.IsNullOrEmpty(text))
      {
        writer.Write(false);
        return;
      }
      writer.Write(true);
      writer.Write(text);     
    }
    internal static string ReadString(BinaryReader reader)
    {
      bool hasValue = reader.ReadBoolean();
      if (!hasValue) return string.Empty;
      return reader.ReadString();
    }
    /// <summary>
    /// Reopens the cache file system if ReleaseUnusedData closed it, so each call that updates
    /// access time can use the cache right after.
    /// </summary>
    public void UpdateAccessInfo(long time) {
      _LastAccessTime = time;
      if (_CacheFileSystem == null)
        InitializeCacheFileSystem();
    }
    /// <summary>
    /// Data can be released only while the file system is open and the time since last access is at
    /// least the release interval, measured in either direction.
    /// </summary>
    public bool CanReleaseData(long time, object data) {
      if (_CacheFileSystem == null)
        return false;
      long diff = Math.Abs(time - _LastAccessTime);
      return diff >= AccessTimeInfoHelper.ReleaseInterval;
    }
    public void ReleaseUnusedData(object data) {
      if (_CacheFileSystem != null) {
        _CacheFileSystem.Close();
        _CacheFileSystem = null;
      }
    }

    /// <summary>
    /// Reads only the reference hash that follows the signature; the using block closes the reader
    /// obtained from CanLoadFromCache.
    /// </summary>
    public Hashtable LoadFileReferenceCacheHashtable(SourceFile proxy) {
      UpdateAccessInfo(DateTime.UtcNow.Ticks);
      bool storeStrings = true;
      BinaryReader reader = null;
      if (!CanLoadFromCache(proxy, out reader) || reader == null)
        return null;
      using (reader)
      {
        return LoadFileReferenceCacheData(reader, out storeStrings);
      }
    }
    /// <summary>
    /// Set in ticks by UpdateAccessInfo and compared by CanReleaseData.
    /// </summary>
    long _LastAccessTime;
  }
}
