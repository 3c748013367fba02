/*
 * Runs a PlayerSession frame by frame while a background thread feeds standard input lines into a
 * queue. Each loop takes at most one command without blocking, runs it, then runs a frame, so the
 * game keeps moving while no input arrives. The loop ends on the session's quit request, on the
 * quit command, or at end of input once every queued line has run. Afterwards session.Quit is
 * always called.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Norvelia.Player
{
    /// <summary>
    /// The player console: runs the game in real time and takes one command a line on standard
    /// input — click PATH, point PATH, type PATH TEXT, choose PATH OPTION, key NAME, screens, wait FRAMES [PATH], quit. The end of the input quits.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            BlockingCollection<string> commands = new BlockingCollection<string>();
            // ReadLine blocks, so reading runs on its own thread and the frame loop never waits
            // for input.
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = System.Console.In.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                // Marks the end of input; IsCompleted becomes true only after every queued command
                // has been taken.
                commands.CompleteAdding();
            });
            // As a background thread it does not keep the process alive if it is still blocked in
            // ReadLine when Main returns.
            reader.IsBackground = true;
            reader.Start();

            PlayerSession session = new PlayerSession();
            session.Start(true);

            while (!session.QuitRequested)
            {
                string command;
                if (commands.TryTake(out command))
                {
                    if (!Run(session, command.Trim()))
                    {
                        break;
                    }
                }
                else if (commands.IsCompleted)
                {
                    break;
                }
                session.RunFrame();
            }

            session.Quit();
            return 0;
        }

        /// <summary>
        /// Runs one command and prints its result; false for quit.
        /// </summary>
        static bool Run(PlayerSession session, string command)
        {
            // Blank lines do nothing. The caller has already trimmed the line, so parts[0] below
            // always exists.
            if (command.Length == 0)
            {
                return true;
            }
            // The split yields at most three parts: "type a/b hello world" gives type, a/b and
            // "hello world". Only the last argument may therefore hold spaces.
            string[] parts = command.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0])
            {
                case "click":
                    // "click " and "point " are both six characters, so the path is the rest of
                    // the line and may hold spaces.
                    System.Console.WriteLine(parts.Length > 1 ? session.Click(command.Substring(6).Trim()) : "usage: click PATH");
                    return true;
                case "point":
                    System.Console.WriteLine(parts.Length > 1 ? session.Point(command.Substring(6).Trim()) : "usage: point PATH");
                    return true;
                case "type":
                    System.Console.WriteLine(parts.Length > 1 ? session.Type(parts[1], parts.Length > 2 ? parts[2] : "") : "usage: type PATH TEXT");
                    return true;
                case "choose":
                    System.Console.WriteLine(parts.Length > 2 ? session.Choose(parts[1], parts[2]) : "usage: choose PATH OPTION");
                    return true;
                case "key":
                    System.Console.WriteLine(parts.Length > 1 ? session.Key(parts[1]) : "usage: key NAME");
                    return true;
                case "screens":
                    System.Console.WriteLine("== screens");
                    System.Console.Write(session.Screens());
                    System.Console.WriteLine("--");
                    return true;
                case "wait":
                    int frames;
                    if (parts.Length > 1 && int.TryParse(parts[1], out frames))
                    {
                        // With a path: waits until an active object stands there, at most the frames given.
                        System.Console.WriteLine(parts.Length > 2 ? (session.WaitFor(parts[2], frames) ? "found " : "not found: ") + parts[2] : session.Wait(frames));
                    }
                    else
                    {
                        System.Console.WriteLine("usage: wait FRAMES [PATH]");
                    }
                    return true;
                case "quit":
                    System.Console.WriteLine("quit");
                    return false;
                default:
                    System.Console.WriteLine("unknown command: " + parts[0] + " (click PATH, point PATH, type PATH TEXT, choose PATH OPTION, key NAME, screens, wait FRAMES [PATH], quit)");
                    return true;
            }
        }
    }
}
