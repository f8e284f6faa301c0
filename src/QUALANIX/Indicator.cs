namespace QUALANIX
{
	public class Indicator
	{
	}
}
