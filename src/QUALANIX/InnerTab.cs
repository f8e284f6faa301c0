using System.Windows.Forms;

namespace QUALANIX
{
	public class InnerTab : TabPage
	{
	}
}
