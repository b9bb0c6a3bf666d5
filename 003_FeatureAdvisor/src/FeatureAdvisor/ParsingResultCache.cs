/*
 * Maps file paths to their AfterParseResult so results can be looked up, replaced or dropped per
 * file. Keys use the default string comparison, which is case-sensitive.
 */
using System.Collections.Generic;

namespace FeatureAdvisor
{
    class ParsingResultCache
    {
        Dictionary<string, AfterParseResult> _ParsedFiles = new Dictionary<string, AfterParseResult>();
        public AfterParseResult this[ string filePath ]
        {
            get
            {
                AfterParseResult result;
                // A path with no entry yields null rather than throwing, so callers must check for
                // null.
                if( _ParsedFiles.TryGetValue( filePath, out result ) )
                    return result;
                return null;
            }
            set
            {
                // Assigning to a path that is already stored overwrites its entry, so the latest
                // result wins.
                if( _ParsedFiles.ContainsKey( filePath ) )
                {
                    _ParsedFiles[ filePath ] = value;
                    return;
                }
                _ParsedFiles.Add( filePath, value );
            }
        }

        public void Clear()
        {
            _ParsedFiles.Clear();
        }

        public void Remove( string filePath )
        {
            // Removing a path that has no entry does nothing.
            if( _ParsedFiles.ContainsKey( filePath ) )
                _ParsedFiles.Remove( filePath );
        }

        public bool ContainsKey( string filePath )
        {
            return _ParsedFiles.ContainsKey( filePath );
        }
    }
}
