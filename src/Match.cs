/*
 * One match of the lobby: its ID, whether search may find it, whether its game has begun, and its
 * players in turn order. The server keeps these in MatchMaker and sends copies to the match's
 * clients, where players holds each client's own player objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Turnbased
{
    public class Match
    {
        public string matchID;
        public bool publicMatch;
        public bool inMatch;
        public List<GameObject> players = new List<GameObject>();
    }
}
