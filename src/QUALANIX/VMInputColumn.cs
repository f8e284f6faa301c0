using System.Windows.Forms;

namespace QUALANIX
{
	public class VMInputColumn : Panel
	{
	}
}
