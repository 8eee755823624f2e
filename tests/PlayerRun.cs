// Runs the player as its own process, as a user would: typed commands in, screens out.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

public sealed class PlayerRun : IDisposable
{
    readonly Process _process;
    public readonly string Dir;
    public string Screen { get; private set; }

    /// <summary>Starts the player in a new run folder (or aDir, to start again on the same data).</summary>
    public PlayerRun(string aDir = null, params string[] aArgs)
    {
        Dir = aDir ?? Path.Combine(Path.GetTempPath(), "edu-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Dir);
        ProcessStartInfo tInfo = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, StandardOutputEncoding = Encoding.UTF8 };
        tInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        tInfo.ArgumentList.Add("--dir");
        tInfo.ArgumentList.Add(Dir);
        foreach (string a in aArgs) tInfo.ArgumentList.Add(a);
        _process = Process.Start(tInfo);
        _process.StandardInput.AutoFlush = true;
        Screen = Read();
    }

    /// <summary>Types one command and returns the screen printed after it.</summary>
    public string Do(string aCommand)
    {
        _process.StandardInput.WriteLine(aCommand);
        return Screen = Read();
    }

    /// <summary>Types the command and checks that the screen then shows aExpected.</summary>
    public string Expect(string aCommand, string aExpected)
    {
        Do(aCommand);
        Assert.True(Screen.Contains(aExpected), "after '" + aCommand + "' the screen lacks '" + aExpected + "':\n" + Screen);
        return Screen;
    }

    string Read()
    {
        StringBuilder s = new StringBuilder();
        string tLine;
        while ((tLine = _process.StandardOutput.ReadLine()) != null && tLine.Length > 0) s.Append(tLine).Append('\n');
        return s.ToString();
    }

    public void Dispose()
    {
        if (!_process.HasExited) { _process.StandardInput.WriteLine("quit"); if (!_process.WaitForExit(5000)) _process.Kill(); }
        _process.Dispose();
    }
}
