/*
 * Walks the login screen as the B tests and C1 run in name order: a failed login, a login by
 * Enter, the Register button, changing the avatar, choosing a room, a full room, and the menu.
 * Each test starts where the previous one left the shared game. B1 leaves the user logged out, B2
 * logs in with the room panel open, B5 settles on room index 2, and C1 ends logged out again.
 * Peers on the server check from outside that the user appears in a player list, and host.Sql
 * reads the Users table to check the saved avatar.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TomShane.Neoforce.Controls;
using WindowsGame1;
using Xunit;
using Label = TomShane.Neoforce.Controls.Label;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace WSOnline.Tests
{
    public partial class GameTests
    {
        [Fact]
        public void B1_Login_WrongPassword_ShowsLoginFailed_OkClearsThePassword()
        {
            host.Do(g =>
            {
                Get<TextBox>(g.mLoginScreen, "txtUsername").Text = host.Alice;
                Get<TextBox>(g.mLoginScreen, "txtPassword").Text = "wrong";
                Ui.Click(Get<Button>(g.mLoginScreen, "btnLogin"));
                // A wrong password opens a 'Login Failed...' dialog at once and leaves myUser
                // null.
                Window dialog = Ui.Dialog(g.Manager, "Login Failed...");
                Assert.Equal("Wrong Username or Password!", ((Dialog)dialog).Description.Text);
                Assert.Null(g.myUser);
                // OK closes the dialog and clears only the password; the user name and the login
                // panel stay.
                Ui.Click(Ui.Button(dialog, "OK"));
                Assert.Null(Ui.Dialog(g.Manager, "Login Failed..."));
                Assert.Equal("", Get<TextBox>(g.mLoginScreen, "txtPassword").Text);
                Assert.Equal(host.Alice, Get<TextBox>(g.mLoginScreen, "txtUsername").Text);
                Assert.True(Get<Panel>(g.mLoginScreen, "loginPanel").Visible);
            });
        }

        [Fact]
        public void B2_Login_EnterInThePasswordBox_LoadsTheAvatar_SendsLogin_ShowsTheRooms()
        {
            host.Do(g =>
            {
                Get<TextBox>(g.mLoginScreen, "txtUsername").Text = host.Alice;
                Get<TextBox>(g.mLoginScreen, "txtPassword").Text = "secret";
                // Enter in the password box logs in as the button does. The user record gets the
                // name, the loopback IP and the saved avatar ava1, and the room panel replaces the
                // login panel.
                Ui.Key(Get<TextBox>(g.mLoginScreen, "txtPassword"), Keys.Enter);
                Assert.Equal(host.Alice, g.myUser.Username);
                Assert.Equal("127.0.0.1", g.myUser.Ip);
                Assert.Equal("Resources/avatar/ava1", Get<PictureBox>(g.mLoginScreen, "avatar").Image.Name);
                Assert.Equal(host.Alice, Get<Label>(g.mLoginScreen, "txtPlayerName").Text);
                Assert.False(Get<Panel>(g.mLoginScreen, "loginPanel").Visible);
                Assert.True(Get<Panel>(g.mLoginScreen, "roomSelectPanel").Visible);
            });
            // A peer created with a null room checks that the server lists the user right after
            // login.
            using (var bob = new Peer(host.Bob, null))
                Assert.True(bob.Lists(host.Alice));
        }

        [Fact]
        public void B3_Register_OpensTheCommunityPageInTheBrowser()
        {
            // A shell script named xdg-open, put first on PATH, writes the URL it is given to the
            // 'opened' file; this shows what Register asks the system to open.
            string dir = Path.Combine(Path.GetTempPath(), GameHost.Tag + "bin"), opened = Path.Combine(dir, "opened");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + "\n");
            // Mode 755, read as octal, makes the script executable.
            File.SetUnixFileMode(Path.Combine(dir, "xdg-open"), (UnixFileMode)Convert.ToInt32("755", 8));
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            try
            {
                host.Do(g => Ui.Click(Get<Button>(g.mLoginScreen, "btnRegister")));
                // Polls up to 300 times at 50 ms, 15 s in all, until the file exists and ends with
                // echo's newline, so a half-written file is not read.
                for (int i = 0; i < 300 && !(File.Exists(opened) && File.ReadAllText(opened).EndsWith("\n")); i++)
                    System.Threading.Thread.Sleep(50);
                Assert.Equal("https://community.example/register\n", File.ReadAllText(opened));
            }
            finally
            {
                // PATH is restored and the folder removed even when the assertion fails.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void B4_Avatar_ChangeAvatarListsEveryAvatar_PickingOneShowsItAndWritesUsers()
        {
            host.Do(g =>
            {
                Ui.Click(Get<PictureBox>(g.mLoginScreen, "avatar"));
                Window window = Ui.Dialog(g.Manager, "Change Avatar");
                // The avatar pictures sit one level inside the dialog, so their parent's parent is
                // the window.
                List<PictureBox> pictures = Ui.Controls(g.Manager).OfType<PictureBox>().Where(p => p.Parent != null && p.Parent.Parent == window).ToList();
                Assert.Equal(new[] { "ava1", "ava2", "ava3", "ava4" }, pictures.Select(p => p.Name).OrderBy(n => n));
                Ui.Click(pictures.Single(p => p.Name == "ava3"));
                Assert.Null(Ui.Dialog(g.Manager, "Change Avatar"));
                Assert.Equal("Resources/avatar/ava3", Get<PictureBox>(g.mLoginScreen, "avatar").Image.Name);
                // Picking ava3 closes the dialog, shows the picture and sets myUser.Avatar. The
                // Users table then holds ava3 for the user, while the other account keeps ava2.
                Assert.Equal("ava3", g.myUser.Avatar);
            });
            Assert.Equal("ava3", host.Sql("SELECT Avatar FROM Users WHERE Username = $a", host.Alice).Single()[0]);
            Assert.Equal("ava2", host.Sql("SELECT Avatar FROM Users WHERE Username = $a", host.Bob).Single()[0]);
        }

        [Fact]
        public void B5_Room_ChoosingShowsThePlayersInIt_OkPicksIt()
        {
            using (var bob = new Peer(host.Bob, 2))
            {
                host.Do(g =>
                {
                    // OK with no room chosen keeps the menu hidden.
                    Ui.Click(Ui.Button(Get<Panel>(g.mLoginScreen, "roomSelectPanel"), "OK"));
                    Assert.False(Get<Panel>(g.mLoginScreen, "menuPanel").Visible);
                    Get<ComboBox>(g.mLoginScreen, "cbbRoom").ItemIndex = 2;
                });
                // The status shows players over capacity; with only the peer in room 2, it reads
                // '1/100'.
                host.Until(g => Get<Label>(g.mLoginScreen, "lbRoomStatus").Text == "1/100");
                host.Do(g =>
                {
                    Ui.Click(Ui.Button(Get<Panel>(g.mLoginScreen, "roomSelectPanel"), "OK"));
                    // OK stores the chosen index in myUser.Room and swaps the room panel for the
                    // menu.
                    Assert.Equal(2, g.myUser.Room);
                    Assert.True(Get<Panel>(g.mLoginScreen, "menuPanel").Visible);
                    Assert.False(Get<Panel>(g.mLoginScreen, "roomSelectPanel").Visible);
                });
                Assert.True(bob.Lists(host.Alice));
            }
        }

        [Fact]
        public void B6_Room_AtFiftyPlayersTheRoomIsFull()
        {
            // Fifty peers are created with room value 4. The loop asks the last one for the room's
            // players up to 100 times, until 50 are counted.
            List<Peer> crowd = Enumerable.Range(0, 50).Select(i => new Peer(GameHost.Tag + "p" + i, 4)).ToList();
            try
            {
                int players = 0;
                for (int i = 0; i < 100 && players < 50; i++)
                    players = crowd[49].RoomPlayers().Count;
                host.Do(g =>
                {
                    Ui.Click(Ui.Find<Button>(g.Manager, "SELECT ROOM"));
                    Get<ComboBox>(g.mLoginScreen, "cbbRoom").ItemIndex = 4;
                });
                // The label must show the counted players, for example '50/100'; the room counts
                // as full at 50 even though the label shows 100.
                host.Until(g => Get<Label>(g.mLoginScreen, "lbRoomStatus").Text == players + "/100");
                host.Do(g =>
                {
                    // OK on a full room opens a refusal dialog and keeps the old room, 2, with the
                    // menu still hidden.
                    Ui.Click(Ui.Button(Get<Panel>(g.mLoginScreen, "roomSelectPanel"), "OK"));
                    Dialog dialog = (Dialog)Ui.Dialog(g.Manager, "Cannot choose this room...");
                    Assert.Equal("This room is full! Please choose another room!", dialog.Description.Text);
                    Assert.Equal(2, g.myUser.Room);
                    Assert.False(Get<Panel>(g.mLoginScreen, "menuPanel").Visible);
                    Ui.Click(Ui.Button(dialog, "OK"));
                    Assert.Null(Ui.Dialog(g.Manager, "Cannot choose this room..."));
                });
            }
            finally
            {
                // Every peer is disposed even when an assertion fails.
                crowd.ForEach(p => p.Dispose());
            }
        }

        [Fact]
        public void C1_Menu_EditDeckFindGameSelectRoomQuit_BackLogsOut()
        {
            LogIn();
            host.Do(g =>
            {
                Ui.Click(Ui.Find<Button>(g.Manager, "EDIT DECK"));
                Assert.Same(g.mDeckEditScreen, g.mCurrentScreen);
                // Each screen has its own Manager, and the game switches to that one.
                Assert.Same(g.mDeckEditScreen.Manager, g.Manager);
                Ui.Click(Ui.Find<Button>(g.Manager, "Back"));
                Assert.Same(g.mLoginScreen, g.mCurrentScreen);
                Assert.True(Get<Panel>(g.mLoginScreen, "menuPanel").Visible);

                Ui.Click(Ui.Find<Button>(g.Manager, "FIND GAME"));
                Assert.Same(g.mLobbyScreen, g.mCurrentScreen);
                Assert.Same(g.mLobbyScreen.Manager, g.Manager);
            });
            // The lobby's player list must show the user before Back is pressed.
            host.Until(g => Players(g.mLobbyScreen).Contains(host.Alice));
            host.Do(g =>
            {
                Ui.Click(Ui.Find<Button>(g.Manager, "Back"));
                Assert.Same(g.mLoginScreen, g.mCurrentScreen);
                Assert.True(Get<Panel>(g.mLoginScreen, "menuPanel").Visible);

                // QUIT GAME asks the game to exit at the end of this frame; the request is taken back
                // here, since closing is the last test's.
                Ui.Click(Ui.Find<Button>(g.Manager, "QUIT GAME"));
                Assert.True(Get<bool>(g, "_shouldExit"));
                Ui.Set(g, "_shouldExit", false);

                Ui.Click(Ui.Find<Button>(g.Manager, "SELECT ROOM"));
                Assert.True(Get<Panel>(g.mLoginScreen, "roomSelectPanel").Visible);
                // SELECT ROOM reopens the room panel with no room chosen.
                Assert.Equal(-1, Get<ComboBox>(g.mLoginScreen, "cbbRoom").ItemIndex);

                Ui.Click(Ui.Button(Get<Panel>(g.mLoginScreen, "roomSelectPanel"), "BACK"));
                // BACK on the room panel logs out: myUser becomes null, the name label empties and
                // the avatar goes back to ws-ava.
                Assert.Null(g.myUser);
                Assert.True(Get<Panel>(g.mLoginScreen, "loginPanel").Visible);
                Assert.Equal("", Get<Label>(g.mLoginScreen, "txtPlayerName").Text);
                Assert.Equal("Resources/avatar/ws-ava", Get<PictureBox>(g.mLoginScreen, "avatar").Image.Name);
            });
        }
    }
}
