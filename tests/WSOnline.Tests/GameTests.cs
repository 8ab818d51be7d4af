/*
 * Drives one running game through the GameHost fixture, and adds two checks of its own: the window
 * at start-up and how server commands are framed over TCP. xUnit builds one fixture for the class
 * and hands the same instance to every test, so each test starts from the state the earlier ones
 * left. The orderer sorts tests by name, so login (B) runs before menu (C), lobby (E), in-game (F)
 * and the closing test (Z). LogIn is the shared step that reaches the menu whether or not the user
 * is already logged in.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Media;
using TomShane.Neoforce.Controls;
using WindowsGame1;
using Xunit;
using Label = TomShane.Neoforce.Controls.Label;

namespace WSOnline.Tests
{
    /// <summary>
    /// The program's jobs and the rules they rest on, on one running game; the tests run in the order of
    /// their names, as a user goes from the login screen to the lobby and into a game.
    /// </summary>
    [TestCaseOrderer("WSOnline.Tests.ByName", "WSOnline.Tests")]
    public partial class GameTests : IClassFixture<GameHost>
    {
        readonly GameHost host;
        public GameTests(GameHost host) { this.host = host; }

        static T Get<T>(object o, string name) { return Ui.Get<T>(o, name); }

        /// <summary>Logs in unless logged in, and picks Room 3 (index 2): the menu shows.</summary>
        void LogIn()
        {
            host.Do(g =>
            {
                if (g.myUser == null)
                {
                    Get<TextBox>(g.mLoginScreen, "txtUsername").Text = host.Alice;
                    Get<TextBox>(g.mLoginScreen, "txtPassword").Text = "secret";
                    Ui.Click(Get<Button>(g.mLoginScreen, "btnLogin"));
                }
                // Setting the index to -1 first makes the choice of index 2 a change, even when
                // index 2 was already selected.
                Get<ComboBox>(g.mLoginScreen, "cbbRoom").ItemIndex = -1;
                Get<ComboBox>(g.mLoginScreen, "cbbRoom").ItemIndex = 2;
            });
            // The label's Tag is read as an int and must be below 50 before OK is pressed, since
            // B6 shows that OK is refused once 50 players are in a room.
            host.Until(g => (int)Get<Label>(g.mLoginScreen, "lbRoomStatus").Tag < 50);
            host.Do(g => Ui.Click(Ui.Button(Get<Panel>(g.mLoginScreen, "roomSelectPanel"), "OK")));
            host.Do(g => Assert.True(Get<Panel>(g.mLoginScreen, "menuPanel").Visible));
        }

        [Fact]
        public void A1_Start_ShowsLoginScreenInA1290x730WindowTitledWithTheFrameRate()
        {
            host.Until(g => MediaPlayer.State == MediaState.Playing && MediaPlayer.Queue.ActiveSong == g.Background_Music);
            host.Wait(1200);
            host.Do(g =>
            {
                Assert.Equal(1290, g.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(730, g.GraphicsDevice.PresentationParameters.BackBufferHeight);
                // The FPS must be a positive whole number with no leading zero: 'WS Battle - FPS:
                // 60' passes, while '0' or '060' fails.
                Assert.Matches(new Regex("^WS Battle - FPS: [1-9][0-9]*$"), g.Window.Title);
                Assert.Same(g.mLoginScreen, g.mCurrentScreen);
                Assert.Same(g.mLoginScreen.Manager, g.Manager);
                Assert.Matches("^Resources/image/", g.mLoginScreen.BackgroundImage.Name);
                // The login background is some image under Resources/image/ other than 'back'.
                Assert.NotEqual("Resources/image/back", g.mLoginScreen.BackgroundImage.Name);
                Assert.True(Get<Panel>(g.mLoginScreen, "loginPanel").Visible);
                Assert.Equal("Resources/avatar/ws-ava", Get<PictureBox>(g.mLoginScreen, "avatar").Image.Name);
                Assert.True(Ui.Find<Button>(g.Manager, "OFFLINE").Visible);
            });
        }

        [Fact]
        public void A2_ServerLink_ReadsEachCommandWhole_WhenTcpJoinsOrSplitsThem()
        {
            // Port 0 lets the OS pick a free port, and the real port is read back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ServerConnect server = new ServerConnect();
            using (var tcp = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port) { ReceiveTimeout = 5000 })
            using (Socket other = listener.AcceptSocket())
            {
                // The client stream is handed straight to ServerConnect, so getHostResponse reads
                // the bytes the test writes on the accepted socket.
                server.serverStream = tcp.GetStream();
                byte[] one = new Command(CommandCode.CheckRoom, 7).Serialize(), two = new Command(CommandCode.Get_Room_Player, "x").Serialize();
                // Both commands go out in one send, so one read may hold two commands; each
                // getHostResponse call must still return exactly one, in order.
                other.Send(one.Concat(two).ToArray());
                Assert.Equal(7, server.getHostResponse().Int_Value);
                Assert.Equal("x", server.getHostResponse().String_Value);
                // Ten bytes go now and the rest 300 ms later from another thread, so the read must
                // wait for the remainder; the 5 s receive timeout bounds that wait.
                other.Send(one.Take(10).ToArray());
                new Thread(() => { Thread.Sleep(300); other.Send(one.Skip(10).ToArray()); }).Start();
                Assert.Equal(7, server.getHostResponse().Int_Value);
            }
            server.closeConnection();
            listener.Stop();
        }
    }
}
