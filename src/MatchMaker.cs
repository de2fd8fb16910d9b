/*
 * Keeps the server's matches. Hosting takes a new ID, joining needs an open match with a free
 * player icon, search finds the first open public match. A player's index is the lowest from 1
 * that its match does not use, and players stay in index order. A match with no players left is
 * removed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Turnbased
{
    public class MatchMaker
    {
        public static MatchMaker instance = new MatchMaker();
        public readonly List<Match> matches = new List<Match>();

        /// <summary>Five random upper-case letters.</summary>
        public static string GetRandomMatchID() =>
            new string(Enumerable.Range(0, 5).Select(i => (char) ('A' + Random.Range(0, 26))).ToArray());

        /// <summary>Null when the ID is taken.</summary>
        public Match HostGame(string matchID, Player player, bool publicMatch)
        {
            if (matches.Any(m => m.matchID == matchID)) return null;
            var match = new Match { matchID = matchID, publicMatch = publicMatch };
            matches.Add(match);
            return JoinGame(matchID, player);
        }

        /// <summary>Null unless the match exists, has not begun and has a free player icon.</summary>
        public Match JoinGame(string matchID, Player player)
        {
            Match match = matches.FirstOrDefault(m => m.matchID == matchID);
            if (match == null || match.inMatch || match.players.Count >= player.playerIcons.Length) return null;
            List<int> used = match.players.Select(p => p.GetComponent<Player>().playerIndex).ToList();
            int index = Enumerable.Range(1, used.Count + 1).First(i => !used.Contains(i));
            player.NetworkmatchID = matchID;
            player.NetworkplayerIndex = index;
            match.players.Insert(index - 1, player.gameObject);
            return match;
        }

        public Match SearchGame(Player player)
        {
            Match match = matches.FirstOrDefault(m => m.publicMatch && !m.inMatch && m.players.Count < player.playerIcons.Length);
            return match == null ? null : JoinGame(match.matchID, player);
        }

        public Match BeginGame(string matchID)
        {
            Match match = matches.FirstOrDefault(m => m.matchID == matchID);
            if (match != null) match.inMatch = true;
            return match;
        }

        /// <summary>The match that the player left, or null when it was in none.</summary>
        public Match LeaveGame(Player player)
        {
            Match match = matches.FirstOrDefault(m => m.players.Contains(player.gameObject));
            if (match == null) return null;
            match.players.Remove(player.gameObject);
            if (match.players.Count == 0) matches.Remove(match);
            player.NetworkmatchID = "";
            player.NetworkplayerIndex = 0;
            return match;
        }
    }
}
