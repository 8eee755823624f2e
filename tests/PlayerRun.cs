// Runs the player as its own process, as a user would: typed commands in, screens out.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

public sealed class PlayerRun : IDisposable
{
    readonly Process _process;
    readonly StringBuilder _log = new StringBuilder();
    public readonly string Dir;
    public string Screen { get; private set; }

    /// <summary>Starts the player in a new run folder (or aDir, to start again on the same data).</summary>
    public PlayerRun(string aDir = null, params string[] aArgs)
    {
        Dir = aDir ?? Path.Combine(Path.GetTempPath(), "edu-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Dir);
        ProcessStartInfo tInfo = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, StandardOutputEncoding = Encoding.UTF8 };
        tInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        tInfo.ArgumentList.Add("--dir");
        tInfo.ArgumentList.Add(Dir);
        foreach (string a in aArgs) tInfo.ArgumentList.Add(a);
        _process = Process.Start(tInfo);
        _process.ErrorDataReceived += (o, e) => { lock (_log) _log.Append(e.Data).Append('\n'); };
        _process.BeginErrorReadLine();
        _process.StandardInput.AutoFlush = true;
        Screen = Read();
    }

    /// <summary>What the player wrote to standard error (every log line when started with --log).</summary>
    public string Log { get { lock (_log) return _log.ToString(); } }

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

    /// <summary>Skips the splash and signs in; the index is up when it returns.</summary>
    public string SignIn(string aUser = "alumno")
    {
        Expect("click Saltar", "Iniciar sesión");
        Do("wait 1");
        Do("type Username " + aUser);
        Do("type Password clave123");
        Do("click Entrar");
        return Expect("wait 3", "Juego de cartas");
    }

    /// <summary>From the index, opens unit 10's book at its games page (the section "Desafíos").</summary>
    public string GamesPage()
    {
        Do("click La Tierra y sus plantas");
        Do("click Desafíos");
        return Expect("wait 2", "Completa la palabra");
    }

    /// <summary>Starts a game scene on its backup data and taps its help away.</summary>
    public static PlayerRun Game(string aScene, string aSeed = "0", bool aLog = false)
    {
        PlayerRun p = new PlayerRun(null, "--scene", aScene, "--seed", aSeed, aLog ? "--log" : "--seed", aSeed);
        p.Expect("wait 1", "Toca la pantalla para continuar");
        Assert.DoesNotContain("Toca la pantalla", p.Do("click 540,960"));
        return p;
    }

    string Read()
    {
        StringBuilder s = new StringBuilder();
        string tLine;
        while ((tLine = _process.StandardOutput.ReadLine()) != null && tLine.Length > 0) s.Append(tLine).Append('\n');
        return s.ToString();
    }

    bool _disposed;

    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        if (!_process.HasExited) { _process.StandardInput.WriteLine("quit"); if (!_process.WaitForExit(5000)) _process.Kill(); }
        _process.WaitForExit();
        _process.Dispose();
    }
}
