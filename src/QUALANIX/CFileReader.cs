using System.Data.OleDb;

namespace QUALANIX
{
	public abstract class CFileReader
	{
		protected Mapping mapping;
		protected FileReaderScreen screen;

		public CFileReader(string filename, Mapping mapping, FileReaderScreen screen)
		{
			this.mapping = mapping;
			this.screen = screen;
		}

		public virtual string[] ReadColumnNamesFromFile() { return null; }

		public virtual bool LoopThroughFile() { return false; }

		public virtual void GetColumnInputDatatypes(OleDbDataReader rdr) { }
	}
}
