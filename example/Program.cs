using System;

/// <summary>
/// Plays the game from typed commands: tap, click NAME, key escape, wait SECONDS, shot in,
/// shot miss, shot star, net off, net on, show, quit.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host host = new Host();
        host.Start();
        Console.Write(host.Execute("show"));
        while (true)
        {
            Console.Write("> ");
            Console.Out.Flush();
            string line = Console.ReadLine();
            string output = line == null ? null : host.Execute(line);
            if (output == null)
            {
                break;
            }
            Console.Write(output);
        }
    }
}
