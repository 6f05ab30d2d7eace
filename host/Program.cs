// The host: plays the game in a terminal, doing Unity's part. Starts GameHost, runs frames in real
// time (about 30 a second) and takes commands from standard input; after each it prints the screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

static class Program
{
    const string Help = "commands: tap PATH | type PATH TEXT | drag PATH DX DY [DROP_PATH] | key NAME | wait SECONDS | screen | quit\n"
        + "PATH is an object's path from its root, e.g. Canvas/login_panel/btn_login; put it in double quotes when it has spaces (\"Main Camera\").";

    static int Main(string[] args)
    {
        // The first argument, or a game-host folder under the temp path, becomes the persistent
        // data path that GameHost.Start creates.
        string data = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "game-host");
        var commands = new BlockingCollection<string>();
        // Console.ReadLine blocks, so a background thread feeds lines into the queue and the frame
        // loop never waits on input. End of input queues a quit, so the loop still ends.
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        });
        reader.IsBackground = true;
        reader.Start();
        Console.WriteLine(Help);
        try
        {
            GameHost.Start(data);
            var clock = Stopwatch.StartNew();
            // showAt is the frame count at which the screen is next printed, or 0 once it has been
            // printed; starting at 30 runs 30 frames before the first screen.
            long frames = 0, showAt = 30;
            while (!StandIn.HasQuit)
            {
                // Frame n is due n frame-times after the start. With a frame time of 1/30 s, frame
                // 60 is due at 2000 ms, so at 1990 ms elapsed the loop sleeps 10 ms; when behind,
                // it runs at once to catch up.
                long sleep = (long)(frames * StandIn.FrameTime * 1000) - clock.ElapsedMilliseconds;
                if (sleep > 0) Thread.Sleep((int)sleep);
                StandIn.Frame();
                frames++;
                if (frames < showAt) continue;
                if (showAt > 0) { Console.Write(StandIn.Screen()); Console.WriteLine(">"); showAt = 0; }
                string command;
                // Commands are only taken after the screen is printed, and TryTake never blocks,
                // so frames keep running while no command waits.
                if (!commands.TryTake(out command)) continue;
                long wait = Run(command);
                if (wait < 0) break;
                // Frames still run after a command: wait 0 prints after one more frame, because
                // frames is raised before the check.
                showAt = frames + wait;
            }
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("error: " + e.Message);
            return 1;
        }
    }

    /// <summary>Runs one command; returns how many frames to run before the screen is shown, or -1 to quit.</summary>
    static long Run(string line)
    {
        List<string> words = Words(line);
        if (words.Count == 0) return 0;
        try
        {
            switch (words[0])
            {
                case "quit": return -1;
                case "screen": return 0;
                case "tap": if (!StandIn.Tap(words[1])) Console.WriteLine("(nothing there takes a tap)"); return 1;
                case "type":
                    {
                        // The text is taken from the raw line so that its inner spaces survive. In
                        // type Canvas/name hello world, cutting the 11 characters of Canvas/name
                        // from rest leaves hello world; a quoted path also skips its two quotes.
                        string rest = line.Trim().Substring(4).TrimStart();
                        string text = rest.Substring(rest.StartsWith("\"") ? words[1].Length + 2 : words[1].Length).Trim();
                        StandIn.Type(words[1], text);
                        return 1;
                    }
                case "drag":
                    StandIn.Drag(words[1], Number(words[2]), Number(words[3]), words.Count > 4 ? words[4] : null);
                    return 1;
                case "key": StandIn.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); return 1;
                case "wait": return (long)Math.Ceiling(Number(words[1]) / StandIn.FrameTime);
                default: Console.WriteLine(Help); return 0;
            }
        }
        catch (Exception e) when (e is InvalidOperationException || e is ArgumentException || e is FormatException)
        {
            // Reading past the end of words throws ArgumentOutOfRangeException, which is shown as
            // a missing argument. Other caught errors, such as an unknown key name from
            // Enum.Parse, print their own message.
            Console.WriteLine("error: " + (e is ArgumentOutOfRangeException ? "missing argument" : e.Message));
            return 0;
        }
    }

    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    /// <summary>
    /// Splits on white space. A double-quoted word keeps its spaces and loses its quotes, and a
    /// quote that is never closed runs to the end of the line, so tap "Main Camera" gives tap and
    /// Main Camera.
    /// </summary>
    static List<string> Words(string line)
    {
        var words = new List<string>();
        int i = 0;
        while (i < line.Length)
        {
            if (char.IsWhiteSpace(line[i])) { i++; continue; }
            bool quoted = line[i] == '"';
            int start = quoted ? i + 1 : i;
            int end = quoted ? line.IndexOf('"', start) : start;
            if (quoted) { if (end < 0) end = line.Length; }
            else while (end < line.Length && !char.IsWhiteSpace(line[end])) end++;
            words.Add(line.Substring(start, end - start));
            i = quoted ? end + 1 : end;
        }
        return words;
    }
}
