// Starts the program as its user does, under the X display that DISPLAY names, and reads the
// pointer with xdotool. The pointer is one for the whole display: the tests of this class run in turn.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

public class ProgramTests
{
    static readonly string Exe = Path.GetFullPath(Path.Combine(
        AppDomain.CurrentDomain.BaseDirectory, "../../../../src/bin/Debug/net48/Program.exe"));

    static Process Start(string args, string gaze = null)
    {
        var info = new ProcessStartInfo("mono", "\"" + Exe + "\" " + args)
        {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
        };
        if (gaze != null) info.EnvironmentVariables["GAZE_POINTS"] = gaze;
        return Process.Start(info);
    }

    static void Exit(Process p)
    {
        p.StandardInput.WriteLine("exit");
        Assert.True(p.WaitForExit(10000));
        Assert.Equal(0, p.ExitCode);
    }

    [Fact]
    public void StartsWithDisplayDpiAndDefaultCount()
    {
        var p = Start("");
        Exit(p);
        Assert.Equal("Dpi_x = 144\nListening for gaze data, input 'exit' command to exit...\n30\nStartUp\n",
            p.StandardOutput.ReadToEnd());
    }
}
