namespace QUALANIX
{
	public class Mapping
	{
	}
}
