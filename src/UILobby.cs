/*
 * Drives the lobby screen. It sends host, join, search, start and disconnect requests through the
 * local Player, then handles the HostSuccess, JoinSuccess and SearchGameSuccess callbacks by
 * showing the lobby canvas and rebuilding one UIPlayer row per player. The players list mirrors
 * the rows under UIPlayerParent, so SpawnPlayerUIPrefab and RemovePlayerUIPrefab keep both in step
 * and Clear empties both. Lobby controls are disabled while a request is pending and re-enabled on
 * failure or disconnect. Each row's icon comes from a shuffle seeded by the match ID, and that
 * seeding also replaces the shared Player.random.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Turnbased
{
    public class UILobby : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, so it stays null until this component's first Start has run.
        /// </summary>
        public static UILobby instance;
        /// <summary>
        /// Controls that are disabled while a host or join request is pending and re-enabled on
        /// failure or on DisconnectGame.
        /// </summary>
        [SerializeField] private List<Selectable> lobbySelectables = new List<Selectable>();

        [Header("Host Join")]
        [SerializeField] private InputField joinMatchInput;
        [SerializeField] private Canvas lobbyCanvas;
        [SerializeField] public Canvas searchCanvas;
        [Header("Lobby")]
        [SerializeField] private Transform UIPlayerParent;
        [SerializeField] private GameObject UIPlayerPrefab;
        [SerializeField] private Text matchIDText;
        [SerializeField] private GameObject beginGameButton;

        [SerializeField] private InputField username;
        [SerializeField] private GameObject cover;

        /// <summary>
        /// Keeps the Searching coroutine looping; CancelSearchGame or a successful search clears
        /// it.
        /// </summary>
        private bool searching = false;
        /// <summary>
        /// Players that currently have a row under UIPlayerParent; SpawnPlayerUIPrefab checks it to
        /// skip duplicates.
        /// </summary>
        private List<Player> players = new List<Player>();

        void Start()
        {
            instance = this;
            // Timed start-up sequence: a random name is applied at 0.1 s and a private match is
            // hosted at 0.5 s. At 1 s the match is disconnected and the cover is hidden, so
            // hosting and teardown both happen while the cover is shown.
            Invoke(nameof(SetRandomName), 0.1f);
            cover.SetActive(true);
            Invoke(nameof(HostPrivate), 0.5f);
            Invoke(nameof(DisconnectGame), 1f);
            Invoke(nameof(DisableCover), 1f);
        }

        private void DisableCover()
        {
            cover.SetActive(false);
        }

        private void SetRandomName()
        {
            username.text = Game.Nicknames.GetRandomName();
            OnNameChanged(username.textComponent);
        }

        public void HostPublic()
        {
            // The current name is sent before the host request, and the controls stay disabled
            // until HostSuccess reports failure or DisconnectGame runs.
            lobbySelectables.ForEach(x => x.interactable = false);
            OnNameChanged(username.textComponent);
            Player.localPlayer.HostGame(true);
        }

        public void HostPrivate()
        {
            lobbySelectables.ForEach(x => x.interactable = false);
            OnNameChanged(username.textComponent);
            Player.localPlayer.HostGame(false);
        }

        public void HostSuccess(bool success, string matchID)
        {
            if (success)
            {
                lobbyCanvas.enabled = true;
                // The existing rows are collected into a list first and then destroyed, after
                // which only the local player's row is added.
                List<GameObject> children = new List<GameObject>();
                foreach (Transform t in UIPlayerParent.transform) children.Add(t.gameObject);
                children.ForEach(child => Destroy(child));
                SpawnPlayerUIPrefab(Player.localPlayer);
                matchIDText.text = matchID;
                // The begin button is shown only to the host; DisconnectGame hides it again.
                beginGameButton.SetActive(true);
            }
            else
            {
                lobbySelectables.ForEach(x => x.interactable = true);
            }
        }

        public void Join()
        {
            lobbySelectables.ForEach(x => x.interactable = false);
            OnNameChanged(username.textComponent);
            Player.localPlayer.JoinGame(joinMatchInput.text.ToUpper());
        }

        public void Clear()
        {
            List<GameObject> children = new List<GameObject>();
            foreach (Transform t in UIPlayerParent.transform) children.Add(t.gameObject);
            children.ForEach(child => Destroy(child));
            players.Clear();
        }

        public void JoinSuccess(bool success, string matchID)
        {
            if (success)
            {
                // Clear empties players first so no one is skipped as a duplicate. Rows are then
                // rebuilt from the match's player list plus the local player, and the local player
                // is skipped if the match list already included it.
                Clear();
                lobbyCanvas.enabled = true;
                foreach (GameObject playerObj in Player.localPlayer.currentMatch.players)
                {
                    SpawnPlayerUIPrefab(playerObj.GetComponent<Player>());
                }
                SpawnPlayerUIPrefab(Player.localPlayer);
                matchIDText.text = matchID;
            }
            else
            {
                lobbySelectables.ForEach(x => x.interactable = true);
            }
        }

        public void DisconnectGame()
        {
            Player.localPlayer.DisconnectGame();
            lobbyCanvas.enabled = false;
            lobbySelectables.ForEach(x => x.interactable = true);
            beginGameButton.SetActive(false);
        }

        public void SpawnPlayerUIPrefab(Player player)
        {
            Debug.Log($"Trying Spawning UI Prefab for {player.GetPlayerName()} {player.playerIndex}");

            // Duplicates and players whose index is not positive get no row, because the index is
            // used below as a 1-based icon and sibling position.
            if (players.Contains(player)) return;
            if (player.playerIndex <= 0) return;

            Debug.Log($"Spawning UI Prefab for {player.GetPlayerName()} {player.playerIndex}");

            List<Sprite> shuffledIcons = new List<Sprite>(); 
            shuffledIcons.AddRange(player.playerIcons);
            // Seeding from the match ID hash gives every player of the same match the same shuffle
            // in this process, so distinct indices get distinct icons; for example, index 2 takes
            // the second shuffled icon. The index must not exceed the icon count. This also
            // replaces the shared Player.random that PickCard draws from, which restarts its
            // sequence.
            Player.random = new System.Random(player.matchID.GetHashCode());
            Shuffle(shuffledIcons, Player.random);
            player.playerIcon = shuffledIcons[player.playerIndex - 1];

            GameObject newUIPlayer = Instantiate(UIPlayerPrefab, UIPlayerParent);
            newUIPlayer.GetComponent<UIPlayer>().SetPlayer(player);
            // The row is named by netId so that RemovePlayerUIPrefab can find it again.
            newUIPlayer.name = player.netId.ToString();
            // Orders the rows by player index, with index 1 first.
            newUIPlayer.transform.SetSiblingIndex(player.playerIndex - 1);
            players.Add(player);
        }
        
        public void RemovePlayerUIPrefab(Player player)
        {
            if (!players.Contains(player)) return;
            players.Remove(player);
            // Looks up the row by the netId name given in SpawnPlayerUIPrefab.
            Destroy(UIPlayerParent.Find(player.netId.ToString()).gameObject);
        }

        public void BeginGame()
        {
            Player.localPlayer.BeginGame();
        }

        public void SearchGame()
        {
            OnNameChanged(username.textComponent);
            StartCoroutine(Searching());
        }

        public void CancelSearchGame()
        {
            searching = false;
        }

        /// <summary>
        /// A failed search is ignored here, so the Searching loop keeps retrying.
        /// </summary>
        public void SearchGameSuccess(bool success, string matchID)
        {
            if (success)
            {
                searchCanvas.enabled = false;
                searching = false;
                JoinSuccess(success, matchID);
            }
        }

        private IEnumerator Searching()
        {
            searchCanvas.enabled = true;
            searching = true;

            // The first search request goes out after one second of accumulated frame time, then
            // one more each second. Once searching is cleared, the loop exits on the next frame
            // and the canvas is hidden.
            float searchInterval = 1f;
            float currentTime = searchInterval;

            while (searching)
            {
                if (currentTime > 0)
                {
                    currentTime -= Time.deltaTime;
                }
                else
                {
                    currentTime = searchInterval;
                    Player.localPlayer.SearchGame();
                }
                yield return null;
            }
            searchCanvas.enabled = false;
        }

        public void OnNameChanged(Text text)
        {
            // Names that are empty or made only of spaces are not sent; other whitespace, such as
            // tabs, still counts as content.
            if (text.text.Replace(" ", "").Length > 0) Player.localPlayer.CmdSetPlayerName(text.text);
        }

        /// <summary>
        /// Fisher–Yates shuffle in place: for n from Count-1 down to 1, item n is swapped with a
        /// random index from 0 to n. With three items, n=2 picks k in 0..2, then n=1 picks k in
        /// 0..1. Lists of zero or one item are left unchanged.
        /// </summary>
        public void Shuffle<T>(IList<T> list, System.Random random)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = random.Next(n + 1);
                T tmp = list[k];
                list[k] = list[n];
                list[n] = tmp;
            }
        }
    }
}
