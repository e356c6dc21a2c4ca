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

    static string Run(string file, string args)
    {
        var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
        var output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
    }

    /// <summary>
    /// xdotool prints "x:… y:… screen:… window:…", so this keeps only the "x:… y:…" part.
    /// </summary>
    static string Pointer() => Run("xdotool", "getmouselocation").Split(new[] { " screen" }, StringSplitOptions.None)[0];

    static void WaitForPointer(string expected)
    {
        // Polls about ten seconds, then asserts once more so a failure reports the last position.
        for (int i = 0; i < 100 && Pointer() != expected; i++) Thread.Sleep(100);
        Assert.Equal(expected, Pointer());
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

    [Theory]
    [InlineData("2")]
    [InlineData("2.5")]
    public void MovesPointerToAverageOfLastPointsScaledByDpi(string count)
    {
        Run("xdotool", "mousemove 0 0");
        var file = Path.GetTempFileName();
        File.WriteAllText(file, "100 200\n300 400\n500 600\n700 800\n");
        var p = Start(count, file);
        // With count 2 the last two points average to (600, 700), and scaling by 1.5 at 144 dpi
        // gives 900 and 1050; a count of 2.5 must give the same.
        WaitForPointer("x:900 y:1050");
        Exit(p);
    }

    [Fact]
    public void MouseOffStopsAndMouseOnResumesFollowing()
    {
        var fifo = Path.GetTempFileName();
        // mkfifo fails on an existing path, so the temporary name is freed first.
        File.Delete(fifo);
        Run("mkfifo", fifo);
        var p = Start("1", fifo);
        using (var gaze = new StreamWriter(fifo) { AutoFlush = true })
        {
            gaze.WriteLine("100 100\n200 200");
            WaitForPointer("x:300 y:300");
            while (p.StandardOutput.ReadLine() != "StartUp") { }
            // The blank line and the misspelt command must print nothing, since the next two
            // replies are "1" and "0".
            p.StandardInput.WriteLine("mouse_off\n\nmouse_of");
            Assert.Equal("1", p.StandardOutput.ReadLine());
            gaze.WriteLine("400 400");
            Thread.Sleep(1000);
            Assert.Equal("x:300 y:300", Pointer());
            p.StandardInput.WriteLine("mouse_on");
            Assert.Equal("0", p.StandardOutput.ReadLine());
            gaze.WriteLine("600 600");
            // With count 1 only the newest point counts: 600 × 1.5 = 900.
            WaitForPointer("x:900 y:900");
        }
        Exit(p);
    }

    [Fact]
    public void EndOfInputEnds()
    {
        var p = Start("");
        // End of input alone must end the program, without "exit".
        p.StandardInput.Close();
        Assert.True(p.WaitForExit(10000));
    }
}
