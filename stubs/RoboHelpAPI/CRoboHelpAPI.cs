// Stand-in for the help viewer's API (a host program that is not on these machines): it shows
// nothing and writes to standard output what it was asked to show.
using System;

namespace RoboHelpAPI
{
    public class CRoboHelpAPI
    {
        public int RH_ShowHelp(int hParent, string helpFile, int command, int contextId)
        {
            Console.WriteLine("RH_ShowHelp parent={0} file={1} command={2} topic={3}", hParent, helpFile, command, contextId);
            return 0;
        }
    }
}
