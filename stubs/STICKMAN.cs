// Stand-in for the game: writes started.txt beside itself, so a run can see that the updater started it.
using System;
using System.IO;

static class GameStandIn
{
    static void Main()
    {
        File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "started.txt"), DateTime.Now + "\n");
    }
}
