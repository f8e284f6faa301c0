namespace QUALANIX
{
	/// <summary>
	/// Which warnings a data quality report shows.
	/// </summary>
	public enum WarningLevelsToDisplay
	{
		FileWarnings,
		RowWarnings,
		AllWarnings
	}
}
