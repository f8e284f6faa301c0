using System.Collections;

namespace QUALANIX
{
	/// <summary>
	/// A code-to-code lookup (DRG to MDC). Item gives "" for a code not in the table.
	/// </summary>
	public class Conversion
	{
		private Hashtable table = new Hashtable();

		public Conversion()
		{
		}

		// A code listed twice keeps its first value.
		public void Add(string key, string value)
		{
			if (!table.ContainsKey(key))
				table.Add(key, value);
		}

		public string Item(string key)
		{
			if (key == null || !table.ContainsKey(key))
				return "";
			return (string)table[key];
		}
	}
}
