// The start: what Unity and the game's first scene do, and no more. It boots the stand-in engine
// on the repository's Assets folder and a persistent folder, starts the resource loader, makes the
// scene's ADManager and CUDLR Server, and starts the update check that enters the game. Frames then
// run in real time, about 60 a second, and typed commands act between frames, one a line:
//   tap NAME      press the visible object NAME (e.g. tap img_bg, tap btn_switch)
//   key KEY       press a key for one frame (e.g. key F1)
//   look          print the visible texts
//   wait SECONDS  read the next line that much later
//   quit          stop (so does the end of input)
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using AlnoLor.Res;
using MainGame;
using UnityEngine;

public static class Program
{
    /// <summary>The scene's start, on the given folders.</summary>
    public static void Start(string dataPath, string persistentDataPath, int serverPort = 55055, int? seed = null)
    {
        Engine.Boot(dataPath, persistentDataPath, seed);
        LTABLoader.InitLoader();
        new GameObject("ADManager").AddComponent<ADManager>();
        new GameObject("CUDLR").AddComponent<CUDLR.Server>().Port = serverPort;
        new LTUpdateComponent(MainStart.GetVersion()).StartCheck(MainStart.OnFirstEnter);
    }

    public static string RepositoryFolder()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "src", "MainGame.csproj")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        return dir;
    }

    /// <summary>Usage: dotnet run --project example [persistent folder]</summary>
    public static void Main(string[] args)
    {
        string persistent = args.Length > 0 ? args[0]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MainGame");
        Start(Path.Combine(RepositoryFolder(), "Assets"), persistent);

        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    continue;
                }
                commands.Add(line.Trim());
            }
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0;
        while (true)
        {
            while (commands.TryTake(out string command))
            {
                if (command == "quit")
                {
                    return;
                }
                Run(command);
            }
            double now = clock.Elapsed.TotalSeconds;
            Engine.Frame((float)Math.Min(now - last, 0.1));
            last = now;
            Thread.Sleep(Math.Max(0, (int)(1000.0 / 60 - (clock.Elapsed.TotalSeconds - now) * 1000)));
        }
    }

    static void Run(string command)
    {
        string[] words = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length == 0 ? "" : words[0])
        {
            case "tap" when words.Length == 2:
                if (!Engine.Press(words[1]))
                {
                    Console.WriteLine("> nothing visible is called " + words[1]);
                }
                break;
            case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                Engine.PressKey(key);
                break;
            case "look":
                Console.WriteLine("> screen: " + string.Join(" | ", Engine.VisibleTexts()));
                break;
            case "":
                break;
            default:
                Console.WriteLine("> commands: tap NAME, key KEY, look, wait SECONDS, quit");
                break;
        }
    }
}
