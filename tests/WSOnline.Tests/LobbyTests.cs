/*
 * Covers the lobby, reached through Lobby, which logs in and presses FIND GAME only when the game
 * is not already there. Peers are other players on the same server: they send the commands a
 * remote player would send and expect the game's outgoing ones, such as Hosting, Cancel_Host,
 * Join_Game and Start_Game. Players and Room read the two list boxes through the items' Tags,
 * which hold user names and Host records. The last test hosts a room and accepts a join, which
 * leaves the game on the in-game screen with both decks dealt, ready for the F tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TomShane.Neoforce.Controls;
using WindowsGame1;
using Xunit;
using Label = TomShane.Neoforce.Controls.Label;

namespace WSOnline.Tests
{
    public partial class GameTests
    {
        /// <summary>Logs in if needed and goes to the lobby with FIND GAME.</summary>
        LobbyScreen Lobby()
        {
            if (host.Do(g => g.mCurrentScreen != g.mLobbyScreen))
            {
                // Back from the deck editor returns to the login screen's menu, where LogIn can go
                // on.
                host.Do(g => { if (g.mCurrentScreen == g.mDeckEditScreen) Ui.Click(Ui.Find<Button>(g.Manager, "Back")); });
                LogIn();
                host.Do(g => Ui.Click(Ui.Find<Button>(g.Manager, "FIND GAME")));
            }
            return host.Do(g => g.mLobbyScreen);
        }

        static IEnumerable<object> Players(LobbyScreen l)
        {
            return Get<ListBox>(l, "userListbox").Items.ToArray().Select(i => i.Tag);
        }

        static ListBoxItem Room(LobbyScreen l, string hostName)
        {
            // Finds the room row through its Host Tag by host name, or returns null when that host
            // has no listed room.
            return Get<ListBox>(l, "lb").Items.ToArray().FirstOrDefault(i => ((Host)i.Tag).HostName == hostName);
        }

        [Fact]
        public void E1_Lobby_HostRefusesEmptyOrLongFieldsInTheLog_HostAndCancelReachTheRoom()
        {
            using (var bob = new Peer(host.Bob, 2))
            {
                bob.RoomPlayers();
                LobbyScreen l = Lobby();
                // Each row holds the host name, password, IP and the one log line expected. 200
                // name characters or 100 password characters are refused, while 199 and 99 pass
                // below.
                string[][] refused =
                {
                    new[] { "", "", "127.0.0.1", "ERROR!!! Host Name cannot blank!" },
                    new[] { new string('r', 200), "", "127.0.0.1", "ERROR!!! Host Name cannot exeed 200 characters!" },
                    new[] { "room", new string('p', 100), "127.0.0.1", "ERROR!!! Password cannot exeed 100 characters!" },
                    new[] { "room", "", "", "ERROR!!! IP cannot blank!" },
                };
                host.Do(g =>
                {
                    foreach (string[] c in refused)
                    {
                        // The log is cleared for each case, so the check sees only that click's
                        // line.
                        Get<TextBox>(l, "txtLog").Text = "";
                        Get<TextBox>(l, "txtHostName").Text = c[0];
                        Get<TextBox>(l, "txtPassword").Text = c[1];
                        Get<TextBox>(l, "txtYourIP").Text = c[2];
                        Ui.Click(Get<Button>(l, "btnHost"));
                        Assert.Equal(c[3] + "\n", Get<TextBox>(l, "txtLog").Text);
                        // A refused click leaves the button reading Host.
                        Assert.Equal("Host", Get<Button>(l, "btnHost").Text);
                    }
                });
                // No refused click may reach the server: the peer sees no Hosting within 1.5 s.
                Assert.Null(bob.Take(CommandCode.Hosting, null, 1500));

                host.Do(g =>
                {
                    Get<TextBox>(l, "txtHostName").Text = new string('r', 199);
                    Get<TextBox>(l, "txtPassword").Text = new string('p', 99);
                    Get<TextBox>(l, "txtYourIP").Text = "127.0.0.1";
                    Ui.Click(Get<Button>(l, "btnHost"));
                    // While hosting, the button reads Cancel, and Join and the name box are
                    // disabled.
                    Assert.Equal("Cancel", Get<Button>(l, "btnHost").Text);
                    Assert.False(Get<Button>(l, "btnJoin").Enabled);
                    Assert.False(Get<TextBox>(l, "txtHostName").Enabled);
                });
                Host room = (Host)bob.Expect(CommandCode.Hosting).Data1;
                // The Host record carries the user as HostName and the typed name as RoomName; the
                // longest accepted values arrive whole.
                Assert.Equal(new[] { host.Alice, new string('r', 199), new string('p', 99) }, new[] { room.HostName, room.RoomName, room.Password });

                host.Do(g => Ui.Click(Get<Button>(l, "btnHost")));
                // Cancel sends Cancel_Host with the RoomID of the room just sent, and the lobby
                // controls come back.
                Assert.Equal(room.RoomID, bob.Expect(CommandCode.Cancel_Host).String_Value);
                host.Do(g =>
                {
                    Assert.Equal("Host", Get<Button>(l, "btnHost").Text);
                    Assert.True(Get<Button>(l, "btnJoin").Enabled);
                    Assert.True(Get<TextBox>(l, "txtHostName").Enabled);
                });
            }
        }

        [Fact]
        public void E2_Lobby_JoinWaitsForTheHost_DeclinedOrCancelled_StaleRoomsDrop()
        {
            using (var bob = new Peer(host.Bob, 2))
            {
                bob.RoomPlayers();
                // The peer announces a room of its own with Status true and LastTime set to now;
                // the lobby lists it under the peer's host name.
                bob.Send(new Command(CommandCode.Hosting, new Host { RoomID = Guid.NewGuid().ToString(), RoomName = "Bob Room", HostName = host.Bob, HostIP = "127.0.0.1", Password = "", LastTime = DateTime.Now, Status = true }));
                LobbyScreen l = Lobby();
                host.Until(g => Room(l, host.Bob) != null);
                host.Wait(4000);
                host.Do(g =>
                {
                    ListBox lb = Get<ListBox>(l, "lb");
                    lb.ItemIndex = lb.Items.IndexOf(Room(l, host.Bob));
                    Ui.Click(Get<Button>(l, "btnJoin"));
                    // Join opens a 'Waiting for accept...' dialog that names the room and offers
                    // CANCEL, and it sends Join_Game with the user's name.
                    Dialog waiting = (Dialog)Ui.Dialog(l.Manager, "Waiting for accept...");
                    Assert.Equal("Joining Bob Room's host...", waiting.Description.Text);
                    Assert.NotNull(Ui.Button(waiting, "CANCEL"));
                });
                Assert.Equal(host.Alice, bob.Expect(CommandCode.Join_Game).String_Value);
                bob.Send(new Command(CommandCode.Decline_Join, host.Alice));
                // A Decline_Join naming the user replaces the waiting dialog with 'Declined...'.
                host.Until(g => Ui.Dialog(l.Manager, "Declined...") != null);
                host.Do(g =>
                {
                    Assert.Null(Ui.Dialog(l.Manager, "Waiting for accept..."));
                    Ui.Click(Ui.Button(Ui.Dialog(l.Manager, "Declined..."), "OK"));
                    Assert.Null(Ui.Dialog(l.Manager, "Declined..."));

                    ListBox lb = Get<ListBox>(l, "lb");
                    int row = lb.Items.IndexOf(Room(l, host.Bob));
                    // Hits inside the room's row: rows start 2 px below the list top and are
                    // LineSpacing + 2 high, plus 3 px into the row. With LineSpacing 14, row 1 is
                    // hit 2 + 16 + 3 = 21 px down. A double click on the row joins just as the
                    // button does.
                    Ui.DoubleClick(lb, lb.AbsoluteLeft + 20, lb.AbsoluteTop + 2 + row * (lb.Font.LineSpacing + 2) + 3);
                    Ui.Click(Ui.Button(Ui.Dialog(l.Manager, "Waiting for accept..."), "CANCEL"));
                    Assert.Null(Ui.Dialog(l.Manager, "Waiting for accept..."));
                });
                // Join_Game still goes out, and after CANCEL a late decline must open no dialog
                // within 1 s.
                bob.Expect(CommandCode.Join_Game);
                bob.Send(new Command(CommandCode.Decline_Join, host.Alice));
                host.Wait(1000);
                host.Do(g => Assert.Null(Ui.Dialog(l.Manager, "Declined...")));

                // After Go_To_Lobby from the peer, its room must leave the list within 6 s.
                bob.Send(new Command(CommandCode.Go_To_Lobby));
                host.Until(g => Room(l, host.Bob) == null, 6000);
            }
        }

        [Fact]
        public void E3_Lobby_ShowsPlayerAndRoom_RefreshListsANewcomer_HostAutoAcceptsAJoin_BothEnterTheGameWithTheChosenDeck()
        {
            LobbyScreen l = Lobby();
            host.Until(g => Players(l).Contains(host.Alice));
            using (var carol = new Peer(GameHost.Tag + "carol", 2))
            {
                carol.RoomPlayers();
                host.Do(g =>
                {
                    Assert.Equal(host.Alice, Get<Label>(l, "txtPlayerName").Text);
                    Assert.Equal("Resources/avatar/ava3", Get<PictureBox>(l, "avatar").Image.Name);
                    Assert.Equal("127.0.0.1", Get<TextBox>(l, "txtYourIP").Text);
                    // Refresh must bring in the name of a peer that joined after the lobby opened.
                    Ui.Click(Get<Button>(l, "btnRefresh"));
                });
                host.Until(g => Players(l).Contains(carol.Name));
                host.Do(g =>
                {
                    ComboBox decks = Get<ComboBox>(l, "cbbDeckName");
                    decks.ItemIndex = -1;
                    // Setting -1 first makes picking the deck a change; deckName then holds the
                    // deck name with '.dek' added.
                    decks.ItemIndex = decks.Items.IndexOf(host.DeckName);
                    Assert.Equal(host.DeckName + ".dek", l.deckName);
                    Get<TextBox>(l, "txtHostName").Text = "Alice Room";
                    Get<TextBox>(l, "txtPassword").Text = "";
                    Ui.Click(Get<Button>(l, "btnHost"));
                });
                carol.Expect(CommandCode.Hosting, c => ((Host)c.Data1).HostName == host.Alice);
                // The host accepts with no dialog: the peer's Join_Game is answered by Start_Game
                // carrying the host's name, and the game moves to the in-game screen.
                carol.Send(new Command(CommandCode.Join_Game, host.Alice));
                Assert.Equal(host.Alice, carol.Expect(CommandCode.Start_Game).String_Value);
                host.Until(g => g.mCurrentScreen == g.mInGameScreen);

                // The two sides trade decks with Synchronize_Deck. Within 30 s the log must show
                // Game Started!, with 30 own cards and 16 opposing cards in the deck zones.
                carol.Send(new Command(CommandCode.Synchronize_Deck, host.Cards));
                carol.Expect(CommandCode.Synchronize_Deck);
                host.Until(g => Get<TextBox>(g.mInGameScreen, "txtLog").Text.Contains("Game Started!")
                    && Zone(g, "cardDeckImage").Count == 30 && Zone(g, "cardDeckImageOpp").Count == 16, 30000);
                host.Do(g =>
                {
                    Assert.Same(g.mInGameScreen.Manager, g.Manager);
                    Assert.Equal(carol.Name, g.mInGameScreen.oppName);
                    // deckList holds the chosen deck's card numbers in some order, and the deck
                    // zone shows them in deckList order, all face down.
                    Assert.Equal(host.Deck.Select(c => c.CardNo).OrderBy(n => n), g.mInGameScreen.deckList.Select(c => c.CardNo).OrderBy(n => n));
                    Assert.Equal(g.mInGameScreen.deckList.Select(c => c.CardNo), Zone(g, "cardDeckImage").Select(f => f.Card.CardNo));
                    Assert.All(Zone(g, "cardDeckImage"), f => Assert.False(f.FaceUp));
                });
            }
        }
    }
}
