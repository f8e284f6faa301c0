using System.Windows.Forms;

namespace QUALANIX
{
	public class SSStratifierSet : Panel
	{
	}
}
