using System;
using System.Diagnostics;
using System.IO;
using System.Text;

/// <summary>
/// Plays the game through the host program, as a player types at it: one process a launch, a
/// data folder of its own unless one is handed over.
/// </summary>
public sealed class HostSession : IDisposable
{
    private readonly Process process;
    private readonly StringBuilder log = new StringBuilder();

    public string DataDir { get; }

    /// <summary>The game's log lines so far.</summary>
    public string Log
    {
        get { lock (log) { return log.ToString(); } }
    }

    /// <summary>What the host printed on start: the first screen.</summary>
    public string FirstScreen { get; }

    public HostSession(string dataDir = null, string serverUrl = null)
    {
        DataDir = dataDir ?? Directory.CreateTempSubdirectory("basketball-test").FullName;
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        start.Environment["GAME_DATA_DIR"] = DataDir;
        start.Environment["GAME_SERVER_URL"] = serverUrl ?? "http://127.0.0.1:9";
        start.Environment["GAME_LOG"] = "1";
        process = Process.Start(start);
        process.ErrorDataReceived += (sender, e) => { lock (log) { log.AppendLine(e.Data); } };
        process.BeginErrorReadLine();
        FirstScreen = ReadToPrompt();
    }

    /// <summary>Types one command and returns what the host printed for it.</summary>
    public string Send(string command)
    {
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
        return ReadToPrompt();
    }

    /// <summary>The whole screen now.</summary>
    public string Show()
    {
        return Send("show");
    }

    /// <summary>
    /// Server answers arrive in real time: lets the game run until the text shows, 10 s at most,
    /// and returns the screen.
    /// </summary>
    public string WaitFor(string text)
    {
        Stopwatch watch = Stopwatch.StartNew();
        string screen = Show();
        while (!screen.Contains(text) && watch.Elapsed < TimeSpan.FromSeconds(10))
        {
            Send("wait 0.1");
            screen = Show();
        }
        return screen;
    }

    private string ReadToPrompt()
    {
        StringBuilder text = new StringBuilder();
        while (!text.ToString().EndsWith("> "))
        {
            int c = process.StandardOutput.Read();
            if (c < 0)
            {
                throw new InvalidOperationException("the host ended:\n" + text);
            }
            text.Append((char)c);
        }
        return text.ToString(0, text.Length - 2);
    }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            process.StandardInput.WriteLine("quit");
            if (!process.WaitForExit(10000))
            {
                process.Kill();
            }
        }
        process.Dispose();
    }
}
