namespace QUALANIX
{
	/// <summary>
	/// The kinds of input file the data load reads.
	/// </summary>
	public enum FileType
	{
		Error,
		CommaSeparatedText,
		Excel,
		MSAccess
	}
}
