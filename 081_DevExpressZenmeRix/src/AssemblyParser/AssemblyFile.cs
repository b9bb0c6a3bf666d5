/*
 * Checks that a PE image has a CLI header and metadata, then reads the metadata block from its
 * resolved position into a MetaData object. Each failed check throws before any read.
 */
using System;

namespace DevExpress.ZenmeRix.AssemblyParser {
	class AssemblyFile {
		MetaData m_MetaData;

		internal AssemblyFile(PEImage peImage) {
			if(peImage == null) {
				throw new ArgumentNullException("peImage");
			}
			// Data directory 14 is the CLI header entry of the PE optional header. Zero means the
			// image is not managed.
			if(peImage.OptionalHeader.DataDirectories[14].VirtualAddress == 0) {
				throw new ArgumentException("Image does not contain a CLI header.", "peImage");
			}
			CLIHeader cliHeader = new CLIHeader(peImage);
			if(cliHeader.MetaData.VirtualAddress == 0) {
				throw new ArgumentException("Image does not contain any metadata.", "peImage");
			}
			peImage.Reader.Position = peImage.ResolveRVA(cliHeader.MetaData.VirtualAddress);
			m_MetaData = new MetaData(peImage.Reader.Read(cliHeader.MetaData.Size), peImage);
		}
	}
}
