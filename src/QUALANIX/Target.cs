namespace QUALANIX
{
	/// <summary>
	/// Which kind of report a wizard run builds.
	/// </summary>
	public enum Target
	{
		Area,
		Provider
	}
}
