// Runs the player as its own process, as a user would: typed commands in, screens out.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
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
        return SignInOnTheLoginScreen(aUser);
    }

    /// <summary>On the login screen, enters aUser's name and password: the courses download and the index is up when it returns.</summary>
    public string SignInOnTheLoginScreen(string aUser = "alumno")
    {
        Do("type Username " + aUser);
        Do("type Password clave123");
        Expect("click Entrar", "Descargando cursos");
        Expect("wait 3", "Juego de cartas");
        Assert.DoesNotContain("!!", Screen);
        return Screen;
    }

    /// <summary>Signs in as alumno, opens unit 10's book at its games page (the section "Desafíos"), scrolls the list
    /// down when aScrollDown, starts the game aName and taps its help away.</summary>
    public static PlayerRun GameFromTheGamesPage(string aName, bool aScrollDown = false, params string[] aArgs)
    {
        PlayerRun p = new PlayerRun(null, aArgs);
        p.SignIn();
        p.Do("click La Tierra y sus plantas");
        p.Do("click Desafíos");
        p.Expect("wait 2", "Completa la palabra");
        if (aScrollDown) p.Do("drag 540,500 540,1200");
        p.Do("click " + aName);
        p.TapTheGameHelpAway("wait 3");
        return p;
    }

    /// <summary>A copy of the server stand-in's content in a new folder, for a test to change before it starts a server on it.</summary>
    public static string CopyOfTheServersContent()
    {
        string tDir = Path.Combine(Path.GetTempPath(), "edu-content-" + Guid.NewGuid().ToString("N"));
        foreach (string f in Directory.GetFiles(ServerStub.DefaultContentDir, "*", SearchOption.AllDirectories))
        {
            string t = Path.Combine(tDir, Path.GetRelativePath(ServerStub.DefaultContentDir, f));
            Directory.CreateDirectory(Path.GetDirectoryName(t));
            File.Copy(f, t);
        }
        return tDir;
    }

    /// <summary>Starts a game scene on its backup data, its random draws from aSeed, and taps its help away.</summary>
    public static PlayerRun Game(string aScene, string aSeed = "0", bool aLog = false)
    {
        PlayerRun p = new PlayerRun(null, aLog ? new[] { "--scene", aScene, "--seed", aSeed, "--log" } : new[] { "--scene", aScene, "--seed", aSeed });
        p.TapTheGameHelpAway("wait 1");
        return p;
    }

    /// <summary>After aCommand the game's help shows; a tap takes it away.</summary>
    public void TapTheGameHelpAway(string aCommand)
    {
        Expect(aCommand, "Toca la pantalla para continuar");
        Assert.DoesNotContain("Toca la pantalla", Do("click 540,960"));
    }

    /// <summary>The game's end menu shows aStars of the three stars with their word, and no error.</summary>
    public void AssertTheGameEndedWithStars(int aStars)
    {
        Assert.Contains("Victory: \"" + new[] { "¡Bien!", "¡Muy bien!", "¡Excelente!" }[aStars - 1] + "\"", Screen);
        for (int i = 1; i <= 3; i++) Assert.Equal(i <= aStars, Screen.Contains("Star" + i + ": [img star]"));
        Assert.DoesNotContain("!!", Screen);
    }

    /// <summary>The text the screen shows for the object named aName.</summary>
    public string ShownText(string aName) => Regex.Match(Screen, "(?m)^\\s*" + aName + ": \"([^\"]*)\"").Groups[1].Value;

    /// <summary>The app's SaveData as the run left it in its data folder.</summary>
    public SaveData SavedData()
    {
        using FileStream tFile = File.OpenRead(Path.Combine(Dir, "data", "save.edu"));
#pragma warning disable SYSLIB0011
        return (SaveData)new BinaryFormatter().Deserialize(tFile);
#pragma warning restore SYSLIB0011
    }

    /// <summary>The server's answer to GET aPath, asked with a token of aUser's own (password clave123).</summary>
    public static JArray ServerGetWithToken(ServerStub aServer, string aUser, string aPath)
    {
        using HttpClient c = new HttpClient();
        FormUrlEncodedContent tForm = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = aUser, ["password"] = "clave123" });
        c.DefaultRequestHeaders.Add("Authorization", "Bearer " + JObject.Parse(c.PostAsync(aServer.BaseUrl + "oauth/token", tForm).Result.Content.ReadAsStringAsync().Result)["access_token"]);
        return JArray.Parse(c.GetStringAsync(aServer.BaseUrl + aPath).Result);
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
