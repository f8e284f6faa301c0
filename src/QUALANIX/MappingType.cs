namespace QUALANIX
{
	/// <summary>
	/// How input columns are matched to QI variables: by column name or by position.
	/// </summary>
	public enum MappingType
	{
		ByName,
		ByPosition
	}
}
