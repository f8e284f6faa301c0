namespace QUALANIX
{
	public class Conversion
	{
	}
}
