using System;

/// <summary>
/// Plays the game from typed commands: tap, click NAME, key escape, wait SECONDS, shot in,
/// shot miss, net off, net on, show, quit.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host host = new Host();
        host.Start();
        Console.Write(host.Execute("show"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string output = host.Execute(line);
            if (output == null)
            {
                break;
            }
            Console.Write(output);
            Console.Out.Flush();
        }
    }
}
