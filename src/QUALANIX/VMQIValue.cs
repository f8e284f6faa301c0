namespace QUALANIX
{
	/// <summary>
	/// A QI value (dataset_values row) offered in the crosswalk; shown as "id - description".
	/// </summary>
	public class VMQIValue
	{
		public int id;
		public string description;

		public VMQIValue(int id, string description)
		{
			this.id = id;
			this.description = description;
		}

		public override string ToString()
		{
			return id + " - " + description;
		}
	}
}
