/*
 * Names three kinds of archive file: an assembly, a manifest, or an unsupported file.
 */
using System.Windows.Forms;

namespace CR_SlUnitTesting
{
    public enum ArchiveFileType { Assembly, Manifest, Unsupported }
}
