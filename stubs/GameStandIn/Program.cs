// Stand-in for the game installation (see README): writes a fake install folder and user folder.
using System;

namespace GameStandIn
{
	static class Program
	{
		static int Main(string[] args)
		{
			return 0;
		}
	}
}
