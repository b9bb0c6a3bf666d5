/*
 * Scans one assembly file into two cached tables: the assembly list and its namespace and type
 * names. Execute reads the file, hashes it with MD5 and stops at once when the hash equals the one
 * stored on the record. Otherwise it creates or refreshes the assembly record and attaches
 * ScopeManager_TypeDefRowLoaded. It then loads the metadata, and each type row the loader reports
 * is added under its namespace or parent type, with _NamesIndex linking children to parents within
 * this scan. Xmlns attributes are recorded on the assembly record. The record is then saved, and
 * its hash is cleared unless loading completed.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using CR_ImportNamespace.Caching;
using CR_ImportNamespace.Threading;
using DevExpress.ZenmeRix.MetaData;
using System.Collections;

namespace CR_ImportNamespace.CustomImplementation
{
    public class AssemblyScanningTask : SyncCacheTaskBase
    {
        /// <summary>
        /// Null when the path has no cached record yet; UpdateAssemblyRecord creates it, and the
        /// handler and xmlns code rely on it being set from then on.
        /// </summary>
        AssemblyRecord _AssemblyRecord;
        string _AssemblyPath;
        ICachedTable _AssembliesTable;
        ICachedTable _QualifiedNamesTable;

        /// <summary>
        /// Maps each namespace name, and each type's qualified name built as parent name plus "."
        /// plus type name, to the record added during this scan.
        /// </summary>
        Hashtable _NamesIndex = new Hashtable();

        public AssemblyScanningTask(IBackgroundTaskProvider owner, AssemblyRecord record, string path, ICachedTable assembliesTable, ICachedTable qualifiedNamesTable)
            : base(owner, new ICachedTable[]{assembliesTable, qualifiedNamesTable})
        {
            _AssembliesTable = assembliesTable;
            _QualifiedNamesTable = qualifiedNamesTable;
            _AssemblyRecord = record;
            _AssemblyPath = path;
        }

        /// <summary>
        /// Sizes the buffer from the stream length and fills it with a single read.
        /// </summary>
        byte[] GetAssemblyBytes(string name)
        {
            using(Stream stream = File.Open(name, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                long length = stream.Length;
                byte[] result = new byte[length];
                stream.Read(result, 0, (int)length);
                return result;
            }
        }

        /// <summary>
        /// The hash is computed and returned even when the result is false, so the caller can store
        /// it. True only when a non-empty stored hash matches byte for byte; an empty stored hash,
        /// as written after an incomplete load, always forces a rescan.
        /// </summary>
        bool ValidateMD5IfNeed(byte[] bytes, out byte[] hash)
        {
            using (MD5 md5 = MD5.Create())
            {
                hash = md5.ComputeHash(bytes);
            }
            if (_AssemblyRecord == null)
                return false;
            if (_AssemblyRecord.MD5Hash == null || _AssemblyRecord.MD5Hash.Length == 0)
                return false;
            if (_AssemblyRecord.MD5Hash.Length != hash.Length)
                return false;
            for (int i = 0; i < hash.Length; i++)
                if (hash[i] != _AssemblyRecord.MD5Hash[i])
                    return false;
            return true;
        }

        /// <summary>
        /// An existing record gets the new hash and is updated in place; otherwise a new record for
        /// the path is added. Either way _AssemblyRecord is non-null afterwards, and its Key is
        /// what the name records point to.
        /// </summary>
        void UpdateAssemblyRecord(byte[] hash)
        {
            if (_AssemblyRecord != null)
            {
                _AssemblyRecord.MD5Hash = hash;
                _AssembliesTable.UpdateRecord(_AssemblyRecord, true);
            }
            else
            {
                _AssemblyRecord = new AssemblyRecord();
                _AssemblyRecord.Path = _AssemblyPath;
                _AssemblyRecord.MD5Hash = hash;
                _AssembliesTable.AddRecord(_AssemblyRecord);
            }
        }

        /// <summary>
        /// A namespace takes precedence over a parent type, and each namespace gets one record per
        /// scan: two types in "A.B" share the first record created. A nested type is found only if
        /// its parent was already indexed by the handler. With no match the result is null with an
        /// empty name, and the handler drops the type.
        /// </summary>
        QualifiedNamesRecord RequestParentRecord(TypeDefRowLoadedEventArgs e, out string parentName)
        {
            if (!string.IsNullOrEmpty(e.Namespace))
            {
                parentName = e.Namespace;
                QualifiedNamesRecord result = (QualifiedNamesRecord)_NamesIndex[e.Namespace];
                // A type "B" in namespace "A" is indexed as "A.B", the same key as a namespace
                // "A.B". The IsNamespace check keeps that type record from being reused as the
                // namespace; the new namespace record then takes over the index entry.
                if (result != null && result.IsNamespace)
                    return result;
                result = new QualifiedNamesRecord();
                result.LocationKey = _AssemblyRecord.Key;
                result.Name = e.Namespace;
                result.IsNamespace = true;
                _QualifiedNamesTable.AddRecord(result);
                _NamesIndex[parentName] = result;
                return result;
            }
            if (!string.IsNullOrEmpty(e.ParentTypeName))
            {
                parentName = e.ParentTypeName;
                QualifiedNamesRecord result = (QualifiedNamesRecord)_NamesIndex[e.ParentTypeName];
                if (result != null && !result.IsNamespace)
                    return result;
            }
            parentName = string.Empty;
            return null;
        }

        /// <summary>
        /// Casts every argument value to string, so each attribute argument is expected to hold a
        /// string.
        /// </summary>
        void PrepareXmlnsAttribute(ICustomAttributeInfo attribute, out string[] args)
        {
            DevExpress.ZenmeRix.MetaData.CustomAttributeArgument[] arguments = attribute.Arguments;
            args = new string[arguments.Length];
            for (int j = 0; j < arguments.Length; j++)
                args[j] = (string)arguments[j].Value;
        }

        /// <summary>
        /// Returns quietly when the scope, its assembly or its attributes are missing. Attributes
        /// are matched by full type name, and their first two arguments are passed to the assembly
        /// record.
        /// </summary>
        void RetrieveXmlnsDefinitions(IMetaDataScope scope)
        {
            IAssemblyInfo assemblyInfo = scope == null ? null : scope.Assembly;
            if (assemblyInfo == null)
                return;
            ICustomAttributeInfo[] customAttributes = assemblyInfo.GetCustomAttributes(false);
            if (customAttributes == null || customAttributes.Length == 0)
                return;
            foreach (ICustomAttributeInfo attribute in customAttributes)
            {
                if (attribute.Name == "System.Windows.Markup.XmlnsDefinitionAttribute")
                {
                    string[] args;
                    PrepareXmlnsAttribute(attribute, out args);
                    _AssemblyRecord.RegisterXmlnsDef(args[0], args[1]);
                }
                if (attribute.Name == "System.Windows.Markup.XmlnsPrefixAttribute")
                {
                    string[] args;
                    PrepareXmlnsAttribute(attribute, out args);
                    _AssemblyRecord.RegisterXmlnsPrefix(args[0], args[1]);
                }
            }
        }

        /// <summary>
        /// The row carries the type's raw visibility bits: 1 is public, 2 nested public; the rest
        /// are not visible outside their assembly.
        /// </summary>
        static Visibility GetTypeVisibility(uint typeVisibility)
        {
            return typeVisibility == 1 || typeVisibility == 2 ? Visibility.Public : Visibility.Assembly;
        }

        /// <summary>
        /// Runs once per type row reported while FromBytes loads. Without tables or an owner it
        /// returns before locking. It takes the table lock before the owner's lock and checks
        /// Aborted again inside, because the task can be aborted while waiting.
        /// </summary>
        void ScopeManager_TypeDefRowLoaded(object sender, TypeDefRowLoadedEventArgs e)
        {
            if (Aborted || Owner == null || !HasAttachedTables)
                return;

            lock (AttachedTablesSyncObject)
            lock (Owner.TaskServiceSyncObject)
            {
                if (Aborted)
                    return;

                string parentName;
                QualifiedNamesRecord parent = RequestParentRecord(e, out parentName);
                if (parent == null || string.IsNullOrEmpty(parentName))
                    return;
                QualifiedNamesRecord record = new QualifiedNamesRecord();

                record.LocationKey = _AssemblyRecord.Key;
                record.Name = e.Name;
                record.Visibility = GetTypeVisibility(e.Visiblility);
                record.ParentKey = parent.Key;

                _QualifiedNamesTable.AddRecord(record);

                // For example, a type "C" in namespace "A.B" is indexed as "A.B.C", the key a type
                // nested in it must report as its parent.
                _NamesIndex[parentName + "." + e.Name] = record;
            }
        }
        /// <summary>
        /// A missing file throws InvalidOperationException. The record must exist before the
        /// handler is attached, because each name record takes its Key. The handler is attached
        /// before FromBytes, whose option asks it to raise TypeDefRowLoaded.
        /// </summary>
        public override void Execute()
        {
            if (!File.Exists(_AssemblyPath))
                throw new InvalidOperationException();
            byte[] bytes = GetAssemblyBytes(_AssemblyPath);
            byte[] hash;
            if (ValidateMD5IfNeed(bytes, out hash))
                return;
            UpdateAssemblyRecord(hash);
            bool loaded = false;
            try
            {
                ScopeManager.TypeDefRowLoaded += new TypeDefRowLoadedEventHandler(ScopeManager_TypeDefRowLoaded);
                IMetaDataScope scope = ScopeManager.FromBytes(bytes, ScopeOptions.RaiseTypeDefRowLoadedEvent, null, true);
                RetrieveXmlnsDefinitions(scope);
                // An abort during loading leaves loaded false, so the stored hash is cleared and
                // the next run scans the file again.
                loaded = !Aborted;
            }
            finally
            {
                // Runs even if loading fails, so any xmlns mappings gathered so far are saved; the
                // new hash is kept only when loading completed.
                if (!loaded)
                    _AssemblyRecord.MD5Hash = new byte[0];
                _AssembliesTable.UpdateRecord(_AssemblyRecord, false);
                // A new delegate over the same method and instance compares equal, so this removes
                // the handler attached above.
                ScopeManager.TypeDefRowLoaded -= new TypeDefRowLoadedEventHandler(ScopeManager_TypeDefRowLoaded);
            }
        }
    }
}
