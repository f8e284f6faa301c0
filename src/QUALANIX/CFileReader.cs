using System.Data.OleDb;

namespace QUALANIX
{
	/// <summary>
	/// Base of the input file readers. A reader hands each row of the file to its screen
	/// (ProcessRow) and keeps the screen's progress display up to date.
	/// </summary>
	public abstract class CFileReader
	{
		protected string filename;
		protected Mapping mapping;
		protected FileReaderScreen screen;
		protected int rowsRead = 0;
		private bool cancelled = false;

		public CFileReader(string filename, Mapping mapping, FileReaderScreen screen)
		{
			this.filename = filename;
			this.mapping = mapping;
			this.screen = screen;
		}

		/// <summary>
		/// True once Cancel was called or the screen itself was cancelled (WDataLoad cancels
		/// its own screen when it cannot set up the load).
		/// </summary>
		protected bool CancelPressed
		{
			get { return cancelled || (screen != null && screen.CancelPressed); }
		}

		public void Cancel()
		{
			cancelled = true;
		}

		public virtual string[] ReadColumnNamesFromFile() { return null; }

		public virtual bool LoopThroughFile() { return false; }

		public virtual void GetColumnInputDatatypes(OleDbDataReader rdr) { }
	}
}
