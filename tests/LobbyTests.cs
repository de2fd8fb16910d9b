/*
 * The lobby's jobs, run as players run them, and the MatchMaker's refusals.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Turnbased;
using Xunit;
using Application = UnityEngine.Application;

namespace Tests
{
    public class LobbyTests
    {
        /// <summary>
        /// Counts player rows: lines indented six spaces that start with a number and a quoted
        /// name.
        /// </summary>
        private static int Rows(string screen) => Regex.Matches(screen, "^      \\d+ \"", RegexOptions.Multiline).Count;

        /// <summary>
        /// While the first screen shows, the Cover is up. After it goes, the name shown in Username
        /// has had its UI spawned, no lobby panel or [off] mark shows and nothing was written to
        /// stderr.
        /// </summary>
        [Fact]
        public void Start_up_runs_behind_the_cover()
        {
            using (var host = new Screen("host", Screen.NextPort()))
            {
                Assert.Contains("  Cover", host.first);
                string screen = host.Show(s => !s.Contains("Cover"));
                string name = Regex.Match(screen, "Username \"(\\w+)\"").Groups[1].Value;
                Assert.Contains($"Spawning UI Prefab for {name} 1", host.Output);
                Assert.DoesNotContain("LobbyCanvas", screen);
                Assert.DoesNotContain("[off]", screen);
                Assert.Equal("", host.errors.ToString().Trim());
            }
        }

        /// <summary>
        /// The client learns the host's name from the server after joining.
        /// </summary>
        [Fact]
        public void The_name_is_held_by_the_server()
        {
            using (var pair = new Pair())
            {
                pair.Join();
                Assert.Contains("\"Alice\"", pair.client.Show(s => s.Contains("\"Bob\"")));
            }
        }

        /// <summary>
        /// A private match shows a five-letter upper-case ID, Alice's row, Begin and four [off]
        /// marks. Disconnect removes the panel.
        /// </summary>
        [Fact]
        public void Hosting_shows_the_match_panel_until_disconnect()
        {
            var table = new Table(begin: false);
            Application.Execute("click HostPrivate");
            string screen = table.Show();
            Assert.Matches("MatchID \"[A-Z]{5}\"", screen);
            Assert.Matches("      \\d+ \"Alice\" \\[Icon\\d\\]", screen);
            Assert.Contains("    Begin", screen);
            Assert.Equal(4, Regex.Matches(screen, "\\[off\\]").Count);
            Application.Execute("click Disconnect");
            screen = table.Show();
            Assert.DoesNotContain("LobbyCanvas", screen);
            Assert.DoesNotContain("[off]", screen);
        }

        /// <summary>
        /// An unknown ID leaves the client with no match panel. The real ID, typed in lower case,
        /// gives both screens the same two rows with the same icons.
        /// </summary>
        [Fact]
        public void Joining_by_id_lists_both_players_with_the_same_icons()
        {
            using (var pair = new Pair())
            {
                pair.client.Do("type JoinMatchInput zzzzz");
                pair.client.Do("click Join");
                Assert.DoesNotContain("[off]", pair.client.Show(s => !s.Contains("[off]")));
                pair.Join();
                string host = pair.host.Show(), client = pair.client.Show(s => Rows(s) == 2);
                string rows = Regex.Match(host, "Players\\n(.*\\n.*\\n)").Groups[1].Value;
                Assert.Matches("\"Alice\" \\[Icon\\d\\]\\n.*\"Bob\" \\[Icon\\d\\]", rows);
                Assert.Contains(rows, client);
            }
        }

        [Fact]
        public void Search_finds_a_public_match_only()
        {
            using (var pair = new Pair())
            {
                pair.host.Do("click HostPrivate");
                pair.client.Do("click Search");
                // After this wait the client is still searching, since a private match is not
                // found.
                Thread.Sleep(2500);
                string screen = pair.client.Show();
                Assert.Contains("SearchCanvas", screen);
                Assert.DoesNotContain("LobbyCanvas", screen);
                pair.client.Do("click CancelSearch");
                Assert.DoesNotContain("SearchCanvas", pair.client.Show(s => !s.Contains("SearchCanvas")));
                pair.host.Do("click Disconnect");
                // Once the private match is closed, a public one is found and joined, giving two
                // rows and closing SearchCanvas.
                pair.host.Do("click HostPublic");
                pair.client.Do("click Search");
                Assert.Equal(2, Rows(pair.client.Show(s => Rows(s) == 2)));
                Assert.DoesNotContain("SearchCanvas", pair.client.Show(s => !s.Contains("SearchCanvas")));
            }
        }

        /// <summary>
        /// The host's list falls back to one row both when Bob clicks Disconnect and when his
        /// program quits. The second Join works without retyping, using what is left in
        /// JoinMatchInput.
        /// </summary>
        [Fact]
        public void Disconnect_or_quit_removes_the_row()
        {
            using (var pair = new Pair())
            {
                pair.Join();
                pair.client.Do("click Disconnect");
                Assert.Equal(1, Rows(pair.host.Show(s => Rows(s) == 1)));
                string client = pair.client.Show();
                Assert.DoesNotContain("LobbyCanvas", client);
                Assert.DoesNotContain("[off]", client);
                pair.client.Do("click Join");
                pair.host.Show(s => Rows(s) == 2);
                pair.client.Do("quit");
                Assert.Equal(1, Rows(pair.host.Show(s => Rows(s) == 1)));
            }
        }

        /// <summary>
        /// After Begin, neither screen shows the lobby, and each lists both players at 5 AP and 0
        /// of 20 GP.
        /// </summary>
        [Fact]
        public void Begin_shows_the_board_on_both_screens()
        {
            using (var pair = new Pair())
            {
                pair.Begin();
                foreach (string screen in new[] { pair.host.Show(), pair.client.Show() })
                {
                    Assert.DoesNotContain("Lobby", screen);
                    Assert.Equal(2, Regex.Matches(screen, "Indicator\\(Clone\\) \"\\w+\" \"5 AP 0/20 GP\"").Count);
                }
            }
        }

        [Fact]
        public void MatchMaker_refuses_a_taken_or_unknown_id_a_full_or_begun_match_and_private_search()
        {
            var table = new Table();
            // A fresh MatchMaker holds only this test's matches, so its list can be checked for
            // emptiness at the end.
            var maker = new MatchMaker();
            Player[] players = Enumerable.Range(0, 5).Select(i => table.Other("P" + i)).ToArray();
            // The match is hosted with false, and the search below finds nothing.
            Assert.NotNull(maker.HostGame("ABCDE", players[0], false));
            Assert.Null(maker.HostGame("ABCDE", players[1], true));
            Assert.Null(maker.JoinGame("ZZZZZ", players[1]));
            Assert.Null(maker.SearchGame(players[1]));
            // Three joins make four players, and a fifth is refused.
            for (int i = 1; i < 4; i++) Assert.NotNull(maker.JoinGame("ABCDE", players[i]));
            Assert.Null(maker.JoinGame("ABCDE", players[4]));
            maker.LeaveGame(players[1]);
            // A leaver frees a seat, and the newcomer is given playerIndex 2.
            Assert.NotNull(maker.JoinGame("ABCDE", players[4]));
            Assert.Equal(2, players[4].playerIndex);
            maker.BeginGame("ABCDE");
            maker.LeaveGame(players[4]);
            // Once begun, the match refuses a join even with a free seat.
            Assert.Null(maker.JoinGame("ABCDE", players[4]));
            // players[1] has already left, and leaving again is accepted. When the last player
            // leaves, the match is removed.
            foreach (Player player in players.Take(4)) maker.LeaveGame(player);
            Assert.Empty(maker.matches);
        }
    }
}
