// Stand-in for 7-Zip's 7zr.exe: hands its command line to p7zip's 7zr (Debian package p7zip),
// waits for it and returns its exit code.
using System.Diagnostics;
using System.Linq;

static class SevenZipStandIn
{
    static int Main(string[] args)
    {
        var p7zip = Process.Start(new ProcessStartInfo("7zr", string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false });
        p7zip.WaitForExit();
        return p7zip.ExitCode;
    }
}
