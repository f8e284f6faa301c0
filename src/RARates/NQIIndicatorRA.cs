namespace RARates
{
	internal class NQIIndicatorRA : QIRARates
	{
	}
}
