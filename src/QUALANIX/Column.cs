namespace QUALANIX
{
	public class Column
	{
	}
}
