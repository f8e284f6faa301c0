using System.Windows.Forms;

namespace QUALANIX
{
	public class OuterTab : TabPage
	{
	}
}
