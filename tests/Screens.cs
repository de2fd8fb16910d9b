/*
 * Test helpers. Screen runs a copy of the program and drives it with typed commands, as a player
 * does; Pair is a host and a client in one match. Table is the program's own scene and host in
 * this process, one player alone in a begun game, so that a test picks the rolls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mirror;
using Turnbased;
using Turnbased.Game;
using UnityEngine;
using Xunit;
using Application = UnityEngine.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Screen : IDisposable
    {
        private static int nextPort = 20000 + Process.GetCurrentProcess().Id % 20000;
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();
        public readonly StringBuilder errors = new StringBuilder();
        /// <summary>The first screen, from the first frame on.</summary>
        public readonly string first;

        public static int NextPort() => Interlocked.Increment(ref nextPort);

        public Screen(string mode, int port)
        {
            process = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Turnbased.exe")}\" {mode} {port}")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            });
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (errors) errors.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            first = Show(s => s.Contains("Username"));
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        public void Do(string command)
        {
            if (process.HasExited) throw new Exception("exited " + process.ExitCode + ": " + errors + Output);
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
        }

        /// <summary>What `show` prints, once it satisfies until (tried for about 10 seconds).</summary>
        public string Show(Func<string, bool> until = null)
        {
            for (int i = 0; ; i++)
            {
                int from = Output.Length;
                Do("show");
                Thread.Sleep(300);
                string screen = Output.Substring(from);
                if (until == null || until(screen) || i == 30) return screen;
            }
        }

        public void Dispose()
        {
            if (!process.HasExited) Do("quit");
            if (!process.WaitForExit(3000)) process.Kill();
        }
    }

    public sealed class Pair : IDisposable
    {
        public readonly Screen host, client;
        public readonly int port = Screen.NextPort();
        public string id;

        public Pair()
        {
            host = new Screen("host", port);
            client = new Screen("client", port);
            host.Show(s => !s.Contains("Cover"));
            client.Show(s => !s.Contains("Cover"));
        }

        /// <summary>Alice hosts a public match and Bob joins it by its ID in lower case.</summary>
        public void Join()
        {
            host.Do("type Username Alice");
            host.Do("click HostPublic");
            id = Regex.Match(host.Show(s => s.Contains("MatchID")), "MatchID \"(\\w+)\"").Groups[1].Value;
            client.Do("type Username Bob");
            client.Do("type JoinMatchInput " + id.ToLower());
            client.Do("click Join");
            host.Show(s => s.Contains("\"Bob\""));
        }

        public void Begin()
        {
            Join();
            host.Do("click Begin");
            client.Show(s => s.Contains("Board"));
        }

        public void Dispose()
        {
            client.Dispose();
            host.Dispose();
        }
    }

    public sealed class Table
    {
        public readonly NetworkManager manager;
        public readonly Player player;
        public TableInit game => player.game;

        public Table(bool begin = true)
        {
            Application.roots.Clear();
            Application.pending.Clear();
            Application.updating.Clear();
            Application.timers.Clear();
            Application.coroutines.Clear();
            NetworkManager.spawned.Clear();
            MatchMaker.instance = new MatchMaker();
            manager = Program.BuildScene();
            manager.port = Screen.NextPort();
            manager.StartHost();
            player = Player.localPlayer;
            Run(1.2f);
            Application.Execute("type Username Alice");
            if (!begin) return;
            Application.Execute("click HostPublic");
            Application.Execute("click Begin");
            Run(0.1f);
        }

        public void Run(float seconds)
        {
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < seconds; Thread.Sleep(10)) Application.Frame();
        }

        /// <summary>The local player rolls this number, through the same Command as the Roll button.</summary>
        public void Roll(int roll) => player.CmdStep(nameof(Player.Roll), roll);

        public string Show()
        {
            TextWriter console = Console.Out;
            var screen = new StringWriter();
            Console.SetOut(screen);
            Application.Execute("show");
            Console.SetOut(console);
            return screen.ToString();
        }

        /// <summary>Another player of the match, known to this client only: it has no connection.</summary>
        public Player Other(string name)
        {
            var other = UnityEngine.Object.Instantiate(manager.playerPrefab).GetComponent<Player>();
            other.playerName = name;
            other.playerIcon = new Sprite { name = "Icon" + name };
            other.currentMatch = player.currentMatch;
            other.isServer = true;
            player.currentMatch.players.Add(other.gameObject);
            game.playerListInGame.AddPlayer(other);
            return other;
        }
    }
}
