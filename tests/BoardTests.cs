/*
 * The board's jobs and the rules they rest on: purchases and payouts, reform, the Start
 * tile's switch, the event cards, skipped turns, AP and GP at zero.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Turnbased;
using Turnbased.EnvCards;
using Turnbased.Game;
using Xunit;
using Application = UnityEngine.Application;

namespace Tests
{
    public class BoardTests
    {
        /// <summary>
        /// Keeps only the indented lines of a show dump and drops any line naming Roll,
        /// ConferenceMenu or Attend. The two-screen test expects those lines to differ between host
        /// and client while everything else matches.
        /// </summary>
        private static string Normal(string screen) =>
            string.Join("\n", screen.Split('\n').Where(l => l.StartsWith(" ") && !Regex.IsMatch(l, "Roll|ConferenceMenu|Attend")));

        [Fact]
        public void A_roll_moves_the_pawn_and_start_pays_with_bigger_dice_once()
        {
            var table = new Table();
            Player alice = table.player;
            table.Other("Bob");
            // From index 28, a roll of 4 reaches Tile0, so positions wrap after 32 tiles.
            alice.currentCardIndex = 28;
            table.Roll(4);
            // Alice starts with 5 AP and 0 GP. Her first arrival on Start gives her 3 AP and 2 GP,
            // making 8 and 2, and sets her dice range to 2 to 12.
            Assert.Equal(new[] { 8, 2, 2, 12 }, new[] { alice.GetAP(), alice.GetGP(), alice.minRoll, alice.maxRoll });
            Assert.Matches("Tile0 .*\\n      Pawn \\[Icon\\d\\]", table.Show());
            // Landing on Tile0 leaves Roll on Alice's screen. After the next move, to Tile2, Roll
            // is gone.
            Assert.Contains("    Roll", table.Show());
            table.Roll(2);
            Assert.Matches("Tile2 .*\\n        Pawn \\[Icon\\d\\]", table.Show());
            Assert.DoesNotContain("    Roll", table.Show());
            // From 30, a roll of 4 passes Tile0 and lands on Tile2 again.
            alice.currentCardIndex = 30;
            table.Roll(4);
            // 8 less 1 for the first Tile2 landing is 7. Passing Start adds 3 and Tile2 takes 1
            // again, giving 9. GP stays at 2, so only the first pass paid GP.
            Assert.Equal(new[] { 9, 2 }, new[] { alice.GetAP(), alice.GetGP() });
            Assert.Contains("<b>Alice</b> passed the initial tile and received 3AP", table.Show());
        }

        /// <summary>
        /// Landing on an unbought action tile offers a BuyMenu with its title, price and asset.
        /// Buying puts Alice's icon on the tile, and her later landings there pay her instead of
        /// offering the menu.
        /// </summary>
        [Fact]
        public void An_action_tile_is_bought_or_passed_and_pays_its_buyers()
        {
            var table = new Table();
            Player alice = table.player;
            table.Roll(1);
            Assert.Contains("BuyMenu \"Cycle to work\" \"1 AP\" [cycle-to-work]", table.Show());
            Application.Execute("click Buy");
            string screen = table.Show();
            Assert.Matches($"Tile1 .*\\n.*\\n        {alice.playerIcon.name} \\[{alice.playerIcon.name}\\]", screen);
            Assert.DoesNotContain("BuyMenu", screen);
            // 5 AP less the 1 AP price.
            Assert.Equal(4, alice.GetAP());
            alice.currentCardIndex = 0;
            table.Roll(1);
            // Landing on her own tile pays her 1 AP and offers no menu.
            Assert.Equal(5, alice.GetAP());
            Assert.Contains("<b>Alice</b> received 1AP", table.Show());
            Assert.DoesNotContain("BuyMenu", table.Show());
            // From Tile1, two steps reach Tile3, which she has not bought, so the menu comes back.
            table.Roll(2);
            Assert.Contains("BuyMenu", table.Show());
            Application.Execute("click Pass");
            Assert.DoesNotContain("BuyMenu", table.Show());
            // After 5 less 5, AP is zero, so the unowned Tile29 (25 plus 4) offers no BuyMenu.
            // With Alice alone in the match, Roll is hers again.
            alice.RemoveAP(5);
            alice.currentCardIndex = 25;
            table.Roll(4);
            Assert.DoesNotContain("BuyMenu", table.Show());
            Assert.Contains("    Roll", table.Show());
        }

        /// <summary>
        /// Alice, Bob, Carol and Dan make four players, so the card's buyer limit is three.
        /// </summary>
        [Fact]
        public void ActionCard_pays_each_purchase_and_limits_buyers_to_one_fewer_than_players()
        {
            var table = new Table();
            Player bob = table.Other("Bob"), carol = table.Other("Carol");
            table.Other("Dan");
            var card = (ActionCard) table.game.allCards[1];
            card.AddBoughtPlayer(bob);
            // One buyer fills the card in a two-player game but not in a three-player one, so the
            // limit is the player count less one.
            Assert.True(card.IsFull(2));
            Assert.False(card.IsFull(3));
            // Bob's second purchase counts as a separate entry. With Bob twice and Carol, the list
            // holds three entries and fills the four-player card.
            card.AddBoughtPlayer(bob);
            Assert.False(card.IsFull(4));
            card.AddBoughtPlayer(carol);
            Assert.True(card.IsFull(4));
            // Action pays 1 AP per purchase, so Bob goes from 5 to 7 and Carol from 5 to 6. Alice,
            // who triggered it, gets no BuyMenu.
            card.Action(table.player);
            Assert.Equal(new[] { 7, 6 }, new[] { bob.GetAP(), carol.GetAP() });
            Assert.DoesNotContain("BuyMenu", table.Show());
        }

        /// <summary>
        /// Tile2 takes 1 AP per landing until its neighbours Tile1 and Tile3 are both bought. After
        /// that its asset changes and a landing pays 3 GP instead.
        /// </summary>
        [Fact]
        public void A_bad_tile_costs_AP_until_both_neighbours_are_full_then_pays_GP()
        {
            var table = new Table();
            Player alice = table.player;
            table.Roll(2);
            Assert.Equal(4, alice.GetAP());
            Assert.Contains("<b>Alice</b> lost 1AP", table.Show());
            alice.currentCardIndex = 0;
            table.Roll(1);
            Application.Execute("click Buy");
            // With only one neighbour bought, the jam asset stays.
            Assert.Contains("Tile2 [traffic-jams]", table.Show());
            // Raising Tile3's price to 2 leaves Alice's AP at 5 − 1 − 1 − 2 = 1. The landing on
            // the solved tile then leaves it there.
            alice.currentCardIndex = 2;
            ((ActionCard) table.game.allCards[3]).costAP = 2;
            table.Roll(1);
            Application.Execute("click Buy");
            Assert.Contains("Tile2 [traffic-jams-solved]", table.Show());
            alice.currentCardIndex = 0;
            table.Roll(2);
            Assert.Equal(new[] { 1, 4 }, new[] { alice.GetAP(), alice.GetGP() });
            Assert.Contains("<b>Alice</b> received 3GP", table.Show());
        }

        /// <summary>
        /// Rolling 8 three times from Tile0 reaches jail on Tile8, a conference on Tile16 and gas
        /// emissions on Tile24.
        /// </summary>
        [Fact]
        public void Corners_jail_conference_and_gas_emissions()
        {
            var table = new Table();
            Player alice = table.player;
            table.Roll(8);
            // Jail sets two skipped turns and opens JailMenu, which GetOut closes.
            Assert.Equal(2, alice.skipsTurns);
            Assert.Contains("    JailMenu", table.Show());
            Application.Execute("click GetOut");
            Assert.DoesNotContain("JailMenu", table.Show());
            table.Roll(8);
            // While ConferenceMenu is open, Roll is hidden. Attend closes the menu and brings Roll
            // back.
            Assert.Contains("    ConferenceMenu", table.Show());
            Assert.DoesNotContain("    Roll", table.Show());
            Application.Execute("click Attend");
            Assert.DoesNotContain("ConferenceMenu", table.Show());
            Assert.Contains("    Roll", table.Show());
            table.Roll(8);
            Assert.Equal(new[] { 3, 1 }, new[] { alice.GetAP(), alice.GetGP() });
            Assert.Contains("    Roll", table.Show());
        }

        /// <summary>
        /// Tile4 draws an event card shown with its asset name in brackets, a quoted title and
        /// text, and a Button1 with a one-word label. Clicking Button1 removes the card.
        /// </summary>
        [Fact]
        public void An_event_card_shows_its_asset_and_its_button_closes_it()
        {
            var table = new Table();
            table.Roll(4);
            Assert.Matches("    EnvCard \\[[a-z-]+\\] \"[^\"]+\" \"[^\"]+\"\\n      Button1 \"\\w+\"", table.Show());
            Application.Execute("click Button1");
            Assert.DoesNotContain("EnvCard", table.Show());
        }

        /// <summary>
        /// Each event card class is shown directly to Alice and one of its buttons pressed. The
        /// test then compares the AP and GP changes for Alice and Bob with the expected values.
        /// </summary>
        [Fact]
        public void Event_cards_do_what_their_classes_say()
        {
            var table = new Table();
            Player alice = table.player, bob = table.Other("Bob");
            // Bob buys five tiles, so the cases can expect changes for a player who owns tiles.
            foreach (int tile in new[] { 9, 13, 17, 21, 29 }) ((ActionCard) table.game.allCards[tile]).AddBoughtPlayer(bob);
            // The extra 50 AP and 20 GP keep every loss above zero, the point where RemoveAP and
            // RemoveGP stop.
            alice.AddAP(50);
            alice.AddGP(20);
            alice.currentCardIndex = 3;
            // Each row gives the card, the button to press, a roll for its roll action (0 for
            // none) and the expected change to Alice's AP and GP and Bob's AP and GP.
            var cases = new (Type card, int button, int roll, int aliceAP, int aliceGP, int bobAP, int bobGP)[]
            {
                (typeof(FixLeak), 1, 0, 0, 1, 0, 1), (typeof(InvestCarbon), 1, 8, 0, 2, 0, 0), (typeof(InvestCarbon), 1, 7, -2, 0, 0, 0),
                (typeof(CarPooling), 1, 7, 3, 0, 3, 0), (typeof(FloodsInAsia), 1, 0, -2, 0, -1, 0), (typeof(MineCrypto), 1, 0, 0, -2, 0, 2),
                (typeof(CropDamage), 1, 0, 0, -2, 0, 2), (typeof(WorkHome), 1, 5, 2, 0, 0, 0), (typeof(RisingSea), 1, 0, 0, 0, 0, 0),
                (typeof(OceanAcid), 1, 0, 0, -1, 0, 0), (typeof(CarbonTax), 1, 0, -3, 1, 0, 2), (typeof(Landslides), 1, 0, -1, -1, 0, 0),
                (typeof(FastClothes), 1, 0, 0, -1, 0, 1), (typeof(RenewableEnergy), 1, 0, -2, 1, 0, 0), (typeof(HomeAudit), 1, 0, -5, 2, 0, 2),
                (typeof(HomeAudit), 2, 0, -3, 1, 0, 2), (typeof(Cyclone), 1, 0, -2, 0, 0, 0), (typeof(TrainPlane), 2, 0, 0, 0, 0, 0),
                (typeof(ReplaceBulb), 1, 0, -1, 1, 0, 1),
            };
            foreach (var c in cases)
            {
                // Changes are measured from this snapshot because totals carry over from row to
                // row.
                int[] before = { alice.GetAP(), alice.GetGP(), bob.GetAP(), bob.GetGP() };
                alice.maxRoll = 12;
                ((EnvCard) Activator.CreateInstance(c.card)).Show(alice);
                Assert.NotEqual("", alice.envCardMenu.title.text);
                // Only HomeAudit and TrainPlane show a second button. HomeAudit's button 1 costs
                // Alice 5 AP for 2 GP, while button 2 costs 3 AP for 1 GP.
                Assert.Equal(c.card == typeof(HomeAudit) || c.card == typeof(TrainPlane), alice.envCardMenu.button2.gameObject.activeSelf);
                (c.button == 1 ? alice.button1Action : alice.button2Action)();
                // A card waiting for a roll leaves currentRollAction set, and calling it plays the
                // row's roll. For example, InvestCarbon gives 2 GP on an 8 but costs 2 AP on a 7.
                if (c.roll > 0) alice.currentRollAction(c.roll, alice);
                Assert.Equal(new[] { c.aliceAP, c.aliceGP, c.bobAP, c.bobGP },
                    new[] { alice.GetAP() - before[0], alice.GetGP() - before[1], bob.GetAP() - before[2], bob.GetGP() - before[3] });
                // Once each card is done, the roll action must be back to the default.
                Assert.Same(alice.defaultRollAction, alice.currentRollAction);
            }
            // Some cards move Alice, and the run leaves her at index 30.
            Assert.Equal(30, alice.currentCardIndex);
            // RenewableEnergy shown to Bob leaves the hidden Roll button hidden.
            table.game.rollButton.gameObject.SetActive(false);
            new RenewableEnergy().Show(bob);
            Assert.False(table.game.rollButton.gameObject.activeSelf);
            // Cyclone on Alice gives Bob one skipped turn and leaves Alice's maxRoll at 12.
            new Cyclone().Show(alice);
            Assert.Equal(1, bob.skipsTurns);
            Assert.Equal(12, alice.maxRoll);
            // Pressing TrainPlane's first button narrows Alice's dice to 1 to 6.
            alice.button1Action = new TrainPlane().GetAction1();
            new TrainPlane().Show(alice);
            alice.button1Action();
            Assert.Equal(new[] { 1, 6 }, new[] { alice.minRoll, alice.maxRoll });
        }

        /// <summary>
        /// Bob's two skips are used up one per pass. The turn goes Alice to Carol, Carol to Alice,
        /// Alice to Carol again, then Carol to Alice and Alice to Bob.
        /// </summary>
        [Fact]
        public void EndTurn_passes_over_skipped_turns_and_AP_and_GP_stop_at_zero()
        {
            var table = new Table();
            Player alice = table.player, bob = table.Other("Bob"), carol = table.Other("Carol");
            bob.skipsTurns = 2;
            alice.EndTurn();
            Assert.True(carol.myTurn);
            carol.EndTurn();
            Assert.True(alice.myTurn);
            alice.EndTurn();
            Assert.Equal(new[] { false, false, true }, new[] { alice.myTurn, bob.myTurn, carol.myTurn });
            carol.EndTurn();
            alice.EndTurn();
            Assert.True(bob.myTurn);
            // 5 AP less 9 stops at 0. RemoveGP(3) on 1 GP takes and returns only 1.
            alice.RemoveAP(9);
            alice.AddGP(1);
            Assert.Equal(1, alice.RemoveGP(3));
            Assert.Equal(new[] { 0, 0 }, new[] { alice.GetAP(), alice.GetGP() });
        }

        /// <summary>
        /// AP is 5, less 1 on Tile2, plus 3 for passing Start, less 1 on Tile2 again, giving 6,
        /// with GP at 2 of 20. The log lists the three entries newest first, with the pass above
        /// the second landing.
        /// </summary>
        [Fact]
        public void The_list_shows_stats_after_each_change_and_the_log_puts_the_newest_first()
        {
            var table = new Table();
            table.Roll(2);
            table.player.currentCardIndex = 30;
            table.Roll(4);
            string screen = table.Show();
            Assert.Contains("Indicator(Clone) \"Alice\" \"6 AP 2/20 GP\"", screen);
            Assert.Matches("PlayLog\\n.*lost 1AP\"\\n.*passed the initial tile.*\\n.*lost 1AP\"\\n  ", screen);
        }

        /// <summary>
        /// Each step compares both screens, clicks every answer on both and rolls on the screen
        /// showing Roll. The loop stops after 40 steps or once an event card and both players'
        /// turns have been seen.
        /// </summary>
        [Fact]
        public void Both_screens_play_the_same_game_taking_turns()
        {
            using (var pair = new Pair())
            {
                pair.Begin();
                bool card = false, hostTurn = false, clientTurn = false;
                for (int step = 0; step < 40 && !(card && hostTurn && clientTurn); step++)
                {
                    string host = pair.host.Show(), client = pair.client.Show();
                    Assert.Equal(Normal(host), Normal(client));
                    card |= host.Contains("    EnvCard");
                    foreach (string answer in new[] { "Buy", "Pass", "Button1", "GetOut", "Attend" })
                    {
                        pair.host.Do("click " + answer);
                        pair.client.Do("click " + answer);
                    }
                    hostTurn |= host.Contains("    Roll");
                    clientTurn |= client.Contains("    Roll");
                    (host.Contains("    Roll") ? pair.host : pair.client).Do("click Roll");
                    // The pause lets both programs take the roll before the next comparison.
                    Thread.Sleep(500);
                }
                Assert.True(card && hostTurn && clientTurn);
            }
        }

        /// <summary>
        /// A third program on the same port hosts and begins its own private match, and its screen
        /// must show none of the chat.
        /// </summary>
        [Fact]
        public void Chat_reaches_the_players_of_the_match_alone()
        {
            using (var pair = new Pair())
            using (var other = new Screen("client", pair.port))
            {
                other.Do("click HostPrivate");
                other.Do("click Begin");
                pair.Begin();
                // Bob sends hello with Enter, then clicks Send with a blank input. Each screen
                // must still show hello from Bob exactly once.
                pair.client.Do("enter ChatInput hello");
                pair.client.Do("type ChatInput ");
                pair.client.Do("click Send");
                pair.host.Do("type ChatInput hi");
                foreach (Screen screen in new[] { pair.host, pair.client })
                    Assert.Single(Regex.Matches(screen.Show(s => s.Contains("hello")), "Message.*<b><color=#178745>Bob> </color></b>hello"));
                // Alice's typed hi reaches Bob only after she clicks Send.
                Assert.DoesNotContain("Alice> ", pair.client.Show());
                pair.host.Do("click Send");
                Assert.Contains("Alice> </color></b>hi", pair.client.Show(s => s.Contains("hi")));
                Assert.DoesNotContain("Message", other.Show(s => s.Contains("Board")));
            }
        }

        /// <summary>
        /// When Alice leaves, Bob's screen drops her indicator and pawn and gives him Roll. Alice's
        /// screen goes back to the lobby.
        /// </summary>
        [Fact]
        public void A_leaver_goes_back_to_the_lobby_and_the_turn_passes()
        {
            using (var pair = new Pair())
            {
                pair.Begin();
                pair.host.Do("click Leave");
                string client = pair.client.Show(s => !s.Contains("\"Alice\""));
                Assert.Contains("    Roll", client);
                Assert.Single(Regex.Matches(client, "Indicator"));
                Assert.Single(Regex.Matches(client, "Pawn"));
                string host = pair.host.Show();
                Assert.Contains("Lobby", host);
                Assert.DoesNotContain("Board", host);
            }
        }
    }
}
