/*
 * The networked player. Lobby requests go to the server's MatchMaker as Commands, and the answers
 * come back as TargetRpcs to every client of the match. In a game each click of the player whose
 * turn it is goes to the server as a Command, and the server hands it on to every client of the
 * match, where it runs on that client's own copies: tile actions, event cards and menu answers then
 * agree on every screen. AP and GP are kept that way too, on every client, not synced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using Turnbased.Game;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Turnbased
{
    public class Player : NetworkBehaviour
    {
        public static Player localPlayer;
        /// <summary>
        /// UILobby reseeds it from the match ID, so every client of a match draws the same event
        /// cards from it.
        /// </summary>
        public static System.Random random = new System.Random();

        [SyncVar] public string matchID = "";
        [SyncVar] public int playerIndex;
        [SyncVar] public string playerName = "";
        [SyncVar] public int skipsTurns;

        public string NetworkmatchID { get => matchID; set => SetSyncVar(ref matchID, value, nameof(matchID)); }
        public int NetworkplayerIndex { get => playerIndex; set => SetSyncVar(ref playerIndex, value, nameof(playerIndex)); }
        public string NetworkplayerName { get => playerName; set => SetSyncVar(ref playerName, value, nameof(playerName)); }
        public int NetworkskipsTurns { get => skipsTurns; set => SetSyncVar(ref skipsTurns, value, nameof(skipsTurns)); }

        public Sprite[] playerIcons;
        public Sprite playerIcon;
        /// <summary>This client's copy of the player's match, set for each player of it.</summary>
        public Match currentMatch;

        public TableInit game;
        public BuyMenu buyMenu;
        public JailMenu jailMenu;
        public EnvCardMenu envCardMenu;
        public GameObject conferenceMenu;

        public bool myTurn;
        public int minRoll = 1;
        public int maxRoll = 6;
        public int currentCardIndex;
        public Action<int, Player> currentRollAction;
        public Action<int, Player> defaultRollAction;
        public Action button1Action;
        public Action button2Action;

        private int ap = 5;
        private int gp;
        /// <summary>The icon that stands on the player's tile.</summary>
        private GameObject pawn;

        private void Awake()
        {
            game = FindObjectOfType<TableInit>();
            buyMenu = FindObjectOfType<BuyMenu>(true);
            jailMenu = FindObjectOfType<JailMenu>(true);
            envCardMenu = FindObjectOfType<EnvCardMenu>(true);
            conferenceMenu = game.board.transform.Find("ConferenceMenu").gameObject;
            defaultRollAction = MoveForward;
            currentRollAction = defaultRollAction;
        }

        public override void OnStartLocalPlayer() => localPlayer = this;

        public void AddAP(int amount)
        {
            ap += amount;
            UpdateStats();
        }

        /// <summary>AP never goes below 0.</summary>
        public void RemoveAP(int amount)
        {
            ap = Math.Max(0, ap - amount);
            UpdateStats();
        }

        public int GetAP() => ap;

        public void AddGP(int amount)
        {
            gp += amount;
            UpdateStats();
        }

        /// <summary>GP never goes below 0; returns what was taken.</summary>
        public int RemoveGP(int amount)
        {
            int taken = Math.Min(gp, amount);
            gp -= taken;
            UpdateStats();
            return taken;
        }

        public int GetGP() => gp;

        private void UpdateStats()
        {
            if (currentMatch != null && currentMatch.inMatch) game.playerListInGame.UpdateStats(this);
        }

        public string GetPlayerName() => playerName;

        public string GetBoldName() => $"<b>{playerName}</b>";

        public List<Player> GetPlayers() => currentMatch.players.Select(p => p.GetComponent<Player>()).ToList();

        public Player GetNextPlayer()
        {
            List<Player> players = GetPlayers();
            return players[(players.IndexOf(this) + 1) % players.Count];
        }

        public void HostGame(bool publicMatch) => CmdHostGame(publicMatch);

        public void JoinGame(string id) => CmdJoinGame(id);

        public void SearchGame() => CmdSearchGame();

        public void BeginGame() => CmdBeginGame();

        public void DisconnectGame() => CmdDisconnectGame();

        [Command]
        public void CmdSetPlayerName(string name)
        {
            if (Send(nameof(CmdSetPlayerName), name)) return;
            NetworkplayerName = name;
        }

        [Command]
        public void CmdHostGame(bool publicMatch)
        {
            if (Send(nameof(CmdHostGame), publicMatch)) return;
            Entered(nameof(UILobby.HostSuccess), MatchMaker.instance.HostGame(MatchMaker.GetRandomMatchID(), this, publicMatch));
        }

        [Command]
        public void CmdJoinGame(string id)
        {
            if (Send(nameof(CmdJoinGame), id)) return;
            Entered(nameof(UILobby.JoinSuccess), MatchMaker.instance.JoinGame(id, this));
        }

        [Command]
        public void CmdSearchGame()
        {
            if (Send(nameof(CmdSearchGame))) return;
            Entered(nameof(UILobby.SearchGameSuccess), MatchMaker.instance.SearchGame(this));
        }

        /// <summary>The requester alone hears of a failure; every client of the match hears of a success.</summary>
        private void Entered(string reply, Match match)
        {
            if (match == null) TargetEntered(connectionToClient, reply, null);
            else ForMatch(match.players, c => TargetEntered(c, reply, Copy(match)));
        }

        [TargetRpc]
        private void TargetEntered(NetworkConnection target, string reply, Match match)
        {
            if (Send(nameof(TargetEntered), target, reply, match)) return;
            if (match != null) SetMatch(match);
            if (!isLocalPlayer) UILobby.instance.SpawnPlayerUIPrefab(this);
            else if (reply == nameof(UILobby.HostSuccess)) UILobby.instance.HostSuccess(match != null, matchID);
            else if (reply == nameof(UILobby.JoinSuccess)) UILobby.instance.JoinSuccess(match != null, matchID);
            else UILobby.instance.SearchGameSuccess(match != null, matchID);
        }

        [Command]
        public void CmdDisconnectGame()
        {
            if (Send(nameof(CmdDisconnectGame))) return;
            LeaveMatch();
        }

        /// <summary>A closed connection leaves its match too.</summary>
        public override void OnStopServer() => LeaveMatch();

        private void LeaveMatch()
        {
            Match match = MatchMaker.instance.LeaveGame(this);
            if (match != null) ForMatch(match.players.Append(gameObject), c => TargetLeft(c, Copy(match)));
        }

        /// <summary>
        /// The others drop the leaver from the lobby rows and, in a game, from the in-game list and
        /// every tile's buyers; the turn passes if it was the leaver's.
        /// </summary>
        [TargetRpc]
        private void TargetLeft(NetworkConnection target, Match match)
        {
            if (Send(nameof(TargetLeft), target, match)) return;
            if (currentMatch != null && currentMatch.inMatch)
            {
                if (myTurn) EndTurn();
                game.playerListInGame.RemovePlayer(this);
                foreach (ActionCard card in game.allCards.OfType<ActionCard>())
                    while (card.boughtPlayers.Contains(this)) card.RemoveBoughtPlayer(this);
                Destroy(pawn);
            }
            if (isLocalPlayer) UILobby.instance.Clear();
            else UILobby.instance.RemovePlayerUIPrefab(this);
            SetMatch(match);
            currentMatch = null;
        }

        [Command]
        public void CmdBeginGame()
        {
            if (Send(nameof(CmdBeginGame))) return;
            Match match = MatchMaker.instance.BeginGame(matchID);
            if (match != null) ForMatch(match.players, c => TargetBeginGame(c, Copy(match)));
        }

        /// <summary>The lobby hides and the board shows; every player stands on Start, and the
        /// first of the match begins.</summary>
        [TargetRpc]
        private void TargetBeginGame(NetworkConnection target, Match match)
        {
            if (Send(nameof(TargetBeginGame), target, match)) return;
            SetMatch(match);
            UILobby.instance.gameObject.SetActive(false);
            game.board.SetActive(true);
            List<Player> players = GetPlayers();
            foreach (Player player in players)
            {
                player.myTurn = player == players[0];
                Destroy(player.pawn);
                player.pawn = new GameObject("Pawn");
                player.pawn.AddComponent<Image>().sprite = player.playerIcon;
                player.MoveTo(0, false);
                game.playerListInGame.AddPlayer(player);
                player.UpdateStats();
            }
            game.rollButton.gameObject.SetActive(localPlayer.myTurn);
        }

        public void Roll()
        {
            if (myTurn) CmdStep(nameof(Roll), Random.Range(minRoll, maxRoll + 1));
        }

        public void Buy() => Answer(nameof(Buy));

        public void Pass() => Answer(nameof(Pass));

        public void Button1() => Answer(nameof(Button1));

        public void Button2() => Answer(nameof(Button2));

        public void GetOut() => Answer(nameof(GetOut));

        public void Attend() => Answer(nameof(Attend));

        /// <summary>Only the player whose turn it is answers a menu.</summary>
        private void Answer(string step)
        {
            if (myTurn) CmdStep(step, 0);
        }

        /// <summary>Leaves as DisconnectGame does and shows the lobby again.</summary>
        public void Leave()
        {
            game.board.SetActive(false);
            UILobby.instance.gameObject.SetActive(true);
            UILobby.instance.DisconnectGame();
        }

        [Command]
        public void CmdStep(string step, int roll)
        {
            if (Send(nameof(CmdStep), step, roll)) return;
            ForMatch(MatchPlayers(), c => TargetStep(c, step, roll));
        }

        [TargetRpc]
        private void TargetStep(NetworkConnection target, string step, int roll)
        {
            if (Send(nameof(TargetStep), target, step, roll)) return;
           
            switch (step)
            {
                case nameof(Roll):
                    game.rollButton.gameObject.SetActive(false);
                    Debug.Log($"{playerName} rolled {roll}");
                    currentRollAction(roll, this);
                    break;
                case nameof(Buy):
                    var card = (ActionCard) game.allCards[currentCardIndex];
                    RemoveAP(card.costAP);
                    card.AddBoughtPlayer(this);
                    card.badNeighbor.CheckReformed(currentMatch.players.Count);
                    CloseAndEndTurn(buyMenu.gameObject);
                    break;
                case nameof(Pass):
                    CloseAndEndTurn(buyMenu.gameObject);
                    break;
                case nameof(Button1):
                    button1Action?.Invoke();
                    envCardMenu.gameObject.SetActive(false);
                    break;
                case nameof(Button2):
                    button2Action?.Invoke();
                    envCardMenu.gameObject.SetActive(false);
                    break;
                case nameof(GetOut):
                    CloseAndEndTurn(jailMenu.gameObject);
                    break;
                case nameof(Attend):
                    CloseAndEndTurn(conferenceMenu);
                    break;
            }
        }

        private void CloseAndEndTurn(GameObject menu)
        {
            menu.SetActive(false);
            EndTurn();
        }

        /// <summary>Passes the turn to the next player of the match; one with skipped turns loses
        /// one of them and is passed over.</summary>
        public void EndTurn()
        {
            myTurn = false;
            Player next = GetNextPlayer();
            while (next.skipsTurns > 0)
            {
                next.NetworkskipsTurns = next.skipsTurns - 1;
                next = next.GetNextPlayer();
            }
            next.myTurn = true;
            game.rollButton.gameObject.SetActive(next.isLocalPlayer);
        }

        [Command]
        public void CmdSendChatMessage(Player player, string message)
        {
            if (Send(nameof(CmdSendChatMessage), player, message)) return;
            ForMatch(player.MatchPlayers(), c => TargetChatMessage(c, player, message));
        }

        [TargetRpc]
        private void TargetChatMessage(NetworkConnection target, Player player, string message)
        {
            if (Send(nameof(TargetChatMessage), target, player, message)) return;
            game.chat.AddMessage(player, message);
        }

        /// <summary>Taken from any client: RisingSea moves every player of the match.</summary>
        [Command(requiresAuthority = false)]
        public void CmdMoveTo(Player player, int index, bool withAction)
        {
            if (Send(nameof(CmdMoveTo), player, index, withAction)) return;
            ForMatch(player.MatchPlayers(), c => TargetMoveTo(c, player, index, withAction));
        }

        [TargetRpc]
        private void TargetMoveTo(NetworkConnection target, Player player, int index, bool withAction)
        {
            if (Send(nameof(TargetMoveTo), target, player, index, withAction)) return;
            player.MoveTo(index, withAction);
        }

        private void MoveTo(int index, bool withAction)
        {
            currentCardIndex = index;
            pawn.transform.SetParent(game.allCards[index].transform);
            if (withAction) game.allCards[index].Action(this);
        }

        /// <summary>Moves roll tiles forward, wrapping; passing Start without landing on it counts
        /// as passing it, and landing runs the tile's action.</summary>
        private static void MoveForward(int roll, Player player)
        {
            int index = (player.currentCardIndex + roll) % player.game.allCards.Count;
            if (index < player.currentCardIndex && index != 0) player.game.startCornerCard.Passed(player);
            player.MoveTo(index, true);
        }

        /// <summary>On the server: the players of this player's match.</summary>
        private List<GameObject> MatchPlayers() =>
            MatchMaker.instance.matches.FirstOrDefault(m => m.matchID == matchID)?.players ?? new List<GameObject>();

        /// <summary>
        /// On the server: calls send with the connection of each player, the host's own last, so
        /// that the SyncVars its client sets reach the others after the call that set them.
        /// </summary>
        private static void ForMatch(IEnumerable<GameObject> players, Action<NetworkConnection> send)
        {
            foreach (Player player in players.Select(p => p.GetComponent<Player>()).OrderBy(p => p.isLocalPlayer).ToList())
                send(player.connectionToClient);
        }

        /// <summary>A copy, so that the host's own client never shares the server's match.</summary>
        private static Match Copy(Match match) => new Match
        {
            matchID = match.matchID, publicMatch = match.publicMatch, inMatch = match.inMatch, players = match.players.ToList()
        };

        private static void SetMatch(Match match)
        {
            foreach (GameObject player in match.players) player.GetComponent<Player>().currentMatch = match;
        }
    }
}
