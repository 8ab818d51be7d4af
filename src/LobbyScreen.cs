/*
 * Runs the multiplayer lobby of a card game. The constructor builds a fixed-position Neoforce
 * layout with a room list, a pending-player list, a hosting form, chat and log tabs, an avatar and
 * a deck picker. Start takes the shared server connection and launches a background receiver
 * thread that polls it and dispatches each incoming Command by its code to update the room list,
 * the player list, the join dialogs or the screen change. hostList and the room ListBox are
 * touched by both that thread and the per-frame Update, which drops rooms not refreshed within
 * three seconds, and both sides lock on hostList while they do so. End stops the receiver and
 * tells the server the player is back in the lobby.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using NeoLabel = TomShane.Neoforce.Controls.Label;
using ListBox = TomShane.Neoforce.Controls.ListBox;
using ListBoxItem = TomShane.Neoforce.Controls.ListBoxItem;
using System.Collections;
using System.Xml.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Xml.Serialization;
using BinaryFormat = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;
using Microsoft.Xna.Framework.Content;

namespace WindowsGame1
{
    public class LobbyScreen : Screen
    {
        private int currentRoom;
        /// <summary>
        /// Read once when the screen object is built, so a later change to the variable is not
        /// seen; Start uses it to create both the SqlConnection and the data context.
        /// </summary>
        private String connectionString = Environment.GetEnvironmentVariable("DB_CONNECTION");
        /// <summary>
        /// Created in Start and opened and closed only inside getHostList.
        /// </summary>
        private SqlConnection cnn;
        private DataClasses1DataContext ctx;
        /// <summary>
        /// Replaced wholesale by each Get_Room_Player reply and then used to prune userListbox of
        /// names the server no longer reports.
        /// </summary>
        private List<string> userList = new List<string>();
        private List<string> roomIpList = new List<string>();
        /// <summary>
        /// Mirrors the Host objects stored as Tags on the room ListBox items; additions and
        /// removals happen under lock(hostList) on the receiver thread and in checkStatusHost on
        /// the update thread.
        /// </summary>
        private List<Host> hostList = new List<Host>();
        /// <summary>
        /// Filled from the XML card database by ReadXMLData.
        /// </summary>
        public List<Card> listCard = new List<Card>();
        /// <summary>
        /// Main and side decks read from a .dek file by LoadDeckData; both are emptied each time
        /// the screen starts.
        /// </summary>
        public List<Card> deckList = new List<Card>();
        public List<Card> deckSideList = new List<Card>();
        /// <summary>
        /// Holds only the file name with its ".dek" extension, not the folder; it is set only when
        /// Deck/&lt;combo text&gt;.dek exists, otherwise the previous value stays.
        /// </summary>
        public String deckName = "";
        /// <summary>
        /// Room this client advertises; createRoom sets it, End_Broadcast clears it, and the
        /// broadcast methods send nothing while it is null.
        /// </summary>
        private Host myRoom;
        /// <summary>
        /// Set true only by the Accept button of the join-request dialog and false when Start_Game
        /// arrives; the auto-accept path leaves it unchanged.
        /// </summary>
        public bool isHost;
        /// <summary>
        /// True while this client waits for an answer to its own join request; a Decline_Join reply
        /// shows the declined dialog only while it is true, and btnCancelJoinClick sets it back to
        /// false.
        /// </summary>
        private bool joinStatus = false;
        TomShane.Neoforce.Controls.TextBox txtChatLog, txtLog;
        private TomShane.Neoforce.Controls.TextBox chatEnter;
        Microsoft.Xna.Framework.Content.ContentManager Content;
        Texture2D cardZoneTexture, cardZoneHighlightTexture, cardBackTexture;
        TomShane.Neoforce.Controls.TextBox txtYourIP, txtPassword;
        TomShane.Neoforce.Controls.TextBox txtHostName;
        TomShane.Neoforce.Controls.Label txtPlayerName;
        TomShane.Neoforce.Controls.CheckBox cbAutoAccept;
        TomShane.Neoforce.Controls.Button btnHost, btnJoin,btnRefresh, btnBack;
        TomShane.Neoforce.Controls.ComboBox cbbDeckName;
        ListBox lb,userListbox;
        /// <summary>
        /// Single dialog slot shared by the "waiting for accept" dialog and the "declined" dialog;
        /// Start_Game closes whichever one it holds.
        /// </summary>
        TomShane.Neoforce.Controls.Dialog dl;
        TomShane.Neoforce.Controls.PictureBox avatar;

        /// <summary>
        /// receiverRun keeps the receiver loop alive; both are set true again when their threads
        /// are started.
        /// </summary>
        private bool receiverRun = true, broadcastRun = true;
        /// <summary>
        /// Volatile so the write in End_Receiver, made on another thread, is seen by the receiver
        /// loop, which checks it on every pass and breaks out.
        /// </summary>
        volatile bool StoppedTcp;

        /// <summary>
        /// Thread running ServerReceiver; End joins it.
        /// </summary>
        Thread waitingThread;
        /// <summary>
        /// Thread created by Start_Broadcast to run sendRoomRequest once.
        /// </summary>
        Thread broadcastingThread;
        public LobbyScreen(GraphicsDeviceManager graphics, 
                          ContentManager Content,
                          SivEventHandler theScreenEvent, 
                          Game1 parent,TomShane.Neoforce.Controls.Manager manager) : base("LobbyScreen", theScreenEvent, parent,manager)
        {
            // Asset paths are relative to the ContentManager root and must match built content
            // names.
            BackgroundImage = Content.Load<Texture2D>("Resources/image/railgun-bg1");
            cardBackTexture = Content.Load<Texture2D>("Resources/image/back");

            // One-pixel textures filled with a single translucent colour, meant to be stretched
            // over rectangles when drawn; the second is a bluer highlight variant.
            cardZoneTexture = new Texture2D(graphics.GraphicsDevice, 1, 1);
            cardZoneTexture.SetData(new Color[] { new Color(100,100,100,100) });
            cardZoneHighlightTexture = new Texture2D(graphics.GraphicsDevice, 1, 1);
            cardZoneHighlightTexture.SetData(new Color[] { new Color(100, 100, 200, 100) });

            Texture2D avatarBorder = Content.Load<Texture2D>("Resources/graphic/avatar-border");
            var cardZoneColor = new Color(150, 150, 150, 150);

            // Kept so Start can load the user's avatar and GetTexture can load other assets after
            // construction.
            this.Content = Content;

            // Every control uses absolute pixel positions: the room list sits on the left, the
            // pending-player list on the right, and the hosting form below the room list.
            var hostPanel = new TomShane.Neoforce.Controls.SideBar(Manager);
            hostPanel.Init();
            Manager.Add(hostPanel);

            hostPanel.Top = 80;
            hostPanel.Left = 70;
            hostPanel.Width = 700;
            hostPanel.Height = 420;

            var userPanel = new TomShane.Neoforce.Controls.SideBar(Manager);
            userPanel.Init();
            Manager.Add(userPanel);

            userPanel.Top = 80;
            userPanel.Left = 830;
            userPanel.Width = 400;
            userPanel.Height = 400;

            var hostingPanel = new TomShane.Neoforce.Controls.SideBar(Manager);
            hostingPanel.Init();
            Manager.Add(hostingPanel);

            hostingPanel.Top = 570;
            hostingPanel.Left = 70;
            hostingPanel.Width = 500;
            hostingPanel.Height = 130;

            // Header bars sit at Top 30 and are 50 high, so each ends at 80, exactly where its
            // panel below begins.
            var hostBarPanel = new TomShane.Neoforce.Controls.SideBarPanel(Manager);
            hostBarPanel.Init();
            Manager.Add(hostBarPanel);

            hostBarPanel.Top = 30;
            hostBarPanel.Left = 70;
            hostBarPanel.Width = hostPanel.Width;
            hostBarPanel.Height = 50;

            var userBarPanel = new TomShane.Neoforce.Controls.SideBarPanel(Manager);
            userBarPanel.Init();
            Manager.Add(userBarPanel);

            userBarPanel.Top = 30;
            userBarPanel.Left = userPanel.Left;
            userBarPanel.Width = userPanel.Width;
            userBarPanel.Height = 50;

            // Chained assignments give both list panels the same etched one-pixel bevel.
            hostPanel.BevelBorder = userPanel.BevelBorder = TomShane.Neoforce.Controls.BevelBorder.All;
            hostPanel.BevelStyle = userPanel.BevelStyle = TomShane.Neoforce.Controls.BevelStyle.Etched;
            hostPanel.BevelMargin = userPanel.BevelMargin = 1;

            // A borderless passive TextBox serves as a heading; Passive keeps it out of input
            // handling.
            TomShane.Neoforce.Controls.TextBox gamesLabel = new TomShane.Neoforce.Controls.TextBox(Manager);
            gamesLabel.Init();
            Manager.Add(gamesLabel);

            gamesLabel.Top = 30;
            gamesLabel.Left = 90;
            gamesLabel.DrawBorders = false;
            gamesLabel.Text = "List of Games";
            gamesLabel.Font = Content.Load<SpriteFont>("Resources/font/Tahoma_20_Bold");
            gamesLabel.Width = 400;
            gamesLabel.Height = 50;
            gamesLabel.Passive = true;
            gamesLabel.TextColor = Color.LightGray;

            TomShane.Neoforce.Controls.TextBox pendingLabel = new TomShane.Neoforce.Controls.TextBox(Manager);
            pendingLabel.Init();
            Manager.Add(pendingLabel);

            pendingLabel.Top = 30;
            pendingLabel.Left = 850;
            pendingLabel.DrawBorders = false;
            pendingLabel.Text = "Pending Players";
            pendingLabel.Font = Content.Load<SpriteFont>("Resources/font/Tahoma_20_Bold");
            pendingLabel.Width = 400;
            pendingLabel.Height = 50;
            pendingLabel.Passive = true;
            pendingLabel.TextColor = Color.LightGray;

            txtPlayerName = new NeoLabel(Manager);
            txtPlayerName.Init();
            Manager.Add(txtPlayerName);
            txtPlayerName.Top = 680;
            txtPlayerName.Left = 630;
            txtPlayerName.Font = Game1.arial14Regular;
            
            txtPlayerName.Width = 100;
            // Height equals the font's line spacing so exactly one line of the name fits.
            txtPlayerName.Height = txtPlayerName.Font.LineSpacing;
            txtPlayerName.Passive = true;
            txtPlayerName.TextColor = new Color(200,0,0,250);
            txtPlayerName.BackColor = new Color(200,200,200,250);
            txtPlayerName.Alignment = TomShane.Neoforce.Controls.Alignment.MiddleCenter;

            // Page 0 ("Chat") holds the read-only chat log and the entry box; page 1 ("Logs")
            // holds txtLog, which ShowLogs appends to.
            TomShane.Neoforce.Controls.TabControl chatTabControl = new TomShane.Neoforce.Controls.TabControl(Manager);
            txtChatLog = new TomShane.Neoforce.Controls.TextBox(Manager);
            txtLog = new TomShane.Neoforce.Controls.TextBox(Manager);
            chatEnter = new TomShane.Neoforce.Controls.TextBox(Manager);

            chatTabControl.Init();
            chatTabControl.AddPage("Chat");
            chatTabControl.AddPage("Logs");

            chatTabControl.Alpha = 220;
            chatTabControl.Left = 830;
            chatTabControl.Top = 490;
            chatTabControl.Width = 400;
            chatTabControl.Height = 220;
            chatTabControl.Anchor =
                TomShane.Neoforce.Controls.Anchors.Bottom |
                TomShane.Neoforce.Controls.Anchors.Left |
                TomShane.Neoforce.Controls.Anchors.Top |
                TomShane.Neoforce.Controls.Anchors.Right;
            chatTabControl.MinimumHeight = 96;
            chatTabControl.MinimumWidth = 245;
            // TabPages are indexed in the order AddPage was called, so 0 is Chat and 1 is Logs.
            chatTabControl.TabPages[0].Add(txtChatLog);
            chatTabControl.TabPages[0].Add(chatEnter);
            chatTabControl.TabPages[1].Add(txtLog);

            txtChatLog.Init();
            txtChatLog.Width = chatTabControl.ClientWidth;
            // The bottom 22 pixels are left free for chatEnter, which is placed one pixel below
            // the log.
            txtChatLog.Height = chatTabControl.ClientHeight - 22;
            txtChatLog.Anchor =
                TomShane.Neoforce.Controls.Anchors.Top;
            txtChatLog.Mode = TomShane.Neoforce.Controls.TextBoxMode.Multiline;
            txtChatLog.TextColor = Color.White;
            txtChatLog.ReadOnly = true;
            txtChatLog.ScrollBars = TomShane.Neoforce.Controls.ScrollBars.Both;

            chatEnter.Init();
            chatEnter.Top = txtChatLog.Height + 1;
            chatEnter.Width = chatTabControl.ClientWidth;
            chatEnter.Anchor =
            TomShane.Neoforce.Controls.Anchors.Bottom |
            TomShane.Neoforce.Controls.Anchors.Left |
            TomShane.Neoforce.Controls.Anchors.Right;
            chatEnter.Mode = TomShane.Neoforce.Controls.TextBoxMode.Normal;
            chatEnter.TextColor = Color.White;
            chatEnter.Focused = true;

            txtLog.Init();
            txtLog.Width = chatTabControl.ClientWidth;
            txtLog.Height = chatTabControl.ClientHeight;
            txtLog.Anchor =
            TomShane.Neoforce.Controls.Anchors.Top;
            txtLog.Mode = TomShane.Neoforce.Controls.TextBoxMode.Multiline;
            txtLog.TextColor = Color.White;
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = TomShane.Neoforce.Controls.ScrollBars.Both;

            Manager.Add(chatTabControl);

            btnHost = new TomShane.Neoforce.Controls.Button(Manager);
            btnJoin = new TomShane.Neoforce.Controls.Button(Manager);
            btnRefresh = new TomShane.Neoforce.Controls.Button(Manager);
            btnBack = new TomShane.Neoforce.Controls.Button(Manager);

            btnHost.Init();
            btnJoin.Init();
            btnRefresh.Init();
            btnBack.Init();

            Manager.Add(btnHost);
            Manager.Add(btnJoin);
            Manager.Add(btnRefresh);
            Manager.Add(btnBack);

            // All four buttons are 100 wide and 120 apart, giving left edges 90, 210, 330 and 450.
            btnHost.Top = btnJoin.Top = btnRefresh.Top = btnBack.Top = 510;
            btnHost.Width = btnJoin.Width = btnRefresh.Width = btnBack.Width = 100;
            btnHost.Height = btnJoin.Height = btnRefresh.Height = btnBack.Height = 40;
            btnHost.Left = 90;
            btnJoin.Left = 210;
            btnRefresh.Left = 330;
            btnBack.Left = 450;

            btnHost.Text = "Host";
            btnJoin.Text = "Join";
            btnBack.Text = "Back";
            btnRefresh.Text = "Refresh";

            // btnHost starts wired to btnHost_Click; btnHost_Click and btnCancel_Click swap this
            // handler back and forth as hosting starts and stops.
            btnHost.Click += new TomShane.Neoforce.Controls.EventHandler(btnHost_Click);
            btnBack.Click += new TomShane.Neoforce.Controls.EventHandler(btnBack_Click);
            btnRefresh.Click += new TomShane.Neoforce.Controls.EventHandler(btnRefresh_Click);
            // Reuses the double-click handler with the selected item as sender; ItemIndex is -1
            // when nothing is selected, so nothing happens then. lb is assigned a few lines later,
            // which is fine because the lambda reads it only at click time.
            btnJoin.Click += (sender, e) => { if (lb.ItemIndex >= 0) lb_ItemDoubleClick(lb.Items[lb.ItemIndex], e); };

            // Each item is one advertised room whose Tag is its Host object; the receiver and
            // checkStatusHost cast every Tag back to Host.
            lb = new ListBox(Manager);
            lb.Init();

            hostPanel.Add(lb);
            lb.Width = hostPanel.Width - 5;
            lb.Height = hostPanel.Height - 5;
            lb.Margins = new TomShane.Neoforce.Controls.Margins(10, 10, 0, 0);
            lb.ClientMargins = new TomShane.Neoforce.Controls.Margins(10, 10, 0, 0);
            lb.Color = Color.Transparent;
            lb.TextColor = Color.White;
            lb.ItemDoubleClick += new TomShane.Neoforce.Controls.EventHandler(lb_ItemDoubleClick);

            // Each item's Tag is the bare player name, and the receiver compares those tags with
            // the server's player list.
            userListbox = new ListBox(Manager);
            userListbox.Init();

            userPanel.Add(userListbox);
            userListbox.Width = userPanel.Width - 5;
            userListbox.Height = userPanel.Height - 5;
            userListbox.Margins = new TomShane.Neoforce.Controls.Margins(10, 10, 0, 0);
            userListbox.ClientMargins = new TomShane.Neoforce.Controls.Margins(10, 10, 0, 0);
            userListbox.Color = Color.Transparent;
            userListbox.TextColor = Color.White;

            NeoLabel roomName = new NeoLabel(Manager);
            roomName.Init();

            hostingPanel.Add(roomName);
            roomName.Top = 10;
            roomName.Left = 50;
            roomName.Text = "Room Name: ";
            // Width is measured from the label's own text and font so the text fits without
            // clipping; the same pattern follows for the other labels.
            roomName.Width = (int)roomName.Font.MeasureString(roomName.Text).X;
            roomName.TextColor = Color.White;

            txtHostName = new TomShane.Neoforce.Controls.TextBox(Manager);
            txtHostName.Init();

            hostingPanel.Add(txtHostName);
            txtHostName.Top = roomName.Top - 3;
            txtHostName.Left = 150;
            txtHostName.Width = 200;
            // Placeholder only; Start replaces it with "<username>'s Game".
            txtHostName.Text = "Test02";
            txtHostName.TextColor = Color.White;

            NeoLabel ipAddress = new NeoLabel(Manager);
            ipAddress.Init();

            hostingPanel.Add(ipAddress);
            ipAddress.Top = 60;
            ipAddress.Left = 50;
            ipAddress.Text = "Your IP: ";
            ipAddress.Width = (int)ipAddress.Font.MeasureString(ipAddress.Text).X;
            ipAddress.TextColor = Color.White;

            txtYourIP = new TomShane.Neoforce.Controls.TextBox(Manager);
            txtYourIP.Init();

            hostingPanel.Add(txtYourIP);
            txtYourIP.Top = ipAddress.Top - 3;
            txtYourIP.Left = 150;
            txtYourIP.Width = 200;
            // Local IPv4 address at construction; Start overwrites it with the address stored on
            // the logged-in user.
            txtYourIP.Text = getLocalIP();
            txtYourIP.ReadOnly = true;
            txtYourIP.TextColor = Color.White;

            NeoLabel passwordLabel = new NeoLabel(Manager);
            passwordLabel.Init();

            hostingPanel.Add(passwordLabel);
            passwordLabel.Top = 35;
            passwordLabel.Left = 50;
            passwordLabel.Text = "Password: ";
            passwordLabel.Width = (int)passwordLabel.Font.MeasureString(passwordLabel.Text).X;
            passwordLabel.TextColor = Color.White;

            txtPassword = new TomShane.Neoforce.Controls.TextBox(Manager);
            txtPassword.Init();

            hostingPanel.Add(txtPassword);
            txtPassword.Top = passwordLabel.Top - 3;
            txtPassword.Left = 150;
            txtPassword.Width = 200;
            txtPassword.Text = "";
            txtPassword.TextColor = Color.White;

            NeoLabel autoAcceptLabel = new NeoLabel(Manager);
            autoAcceptLabel.Init();

            hostingPanel.Add(autoAcceptLabel);
            autoAcceptLabel.Top = 85;
            autoAcceptLabel.Left = 50;
            autoAcceptLabel.Text = "Auto Accept: ";
            autoAcceptLabel.Width = (int)autoAcceptLabel.Font.MeasureString(autoAcceptLabel.Text).X;
            autoAcceptLabel.TextColor = Color.White;

            cbAutoAccept = new TomShane.Neoforce.Controls.CheckBox(Manager);
            cbAutoAccept.Init();

            hostingPanel.Add(cbAutoAccept);
            cbAutoAccept.Top = autoAcceptLabel.Top;
            cbAutoAccept.Left = 150;
            cbAutoAccept.Text = "";
            // Starts checked, so incoming join requests are accepted at once without a dialog
            // unless the box is unchecked.
            cbAutoAccept.Checked = true;
            cbAutoAccept.Passive = true;


            // Frame picture holding the border image; the avatar picture is added inside it at
            // offset 14, 12 so the 120-pixel image sits within the 150-pixel border.
            TomShane.Neoforce.Controls.PictureBox picAvatar = new
        TomShane.Neoforce.Controls.PictureBox(Manager);
            picAvatar.Init();
            Manager.Add(picAvatar);

            picAvatar.Image = avatarBorder;
            picAvatar.Left = 610;
            picAvatar.Top = 520;
            picAvatar.Width = 150;
            picAvatar.Height = 150;
            picAvatar.SizeMode = TomShane.Neoforce.Controls.SizeMode.Zoomed;
            picAvatar.Margins = new TomShane.Neoforce.Controls.Margins(20, 20, 20, 20);
            picAvatar.Anchor =
                TomShane.Neoforce.Controls.Anchors.Bottom |
                TomShane.Neoforce.Controls.Anchors.Left |
                TomShane.Neoforce.Controls.Anchors.Top |
                TomShane.Neoforce.Controls.Anchors.Right;

            avatar = new TomShane.Neoforce.Controls.PictureBox(Manager);

            avatar.Init();
            picAvatar.Add(avatar);
            avatar.Top = 12;
            avatar.Left = 14;
            avatar.Width = 120;
            avatar.Height = 120;
            avatar.Image = Content.Load<Texture2D>("Resources/avatar/ws-ava");
            avatar.SizeMode = TomShane.Neoforce.Controls.SizeMode.Zoomed;

            TomShane.Neoforce.Controls.Panel deckPanel = new TomShane.Neoforce.Controls.Panel(Manager);
            Manager.Add(deckPanel);
            deckPanel.Passive = true;
            deckPanel.Left = 310;
            deckPanel.Top = 25;
            deckPanel.Width = 1000;
            deckPanel.Height = 50;
            deckPanel.BevelBorder = TomShane.Neoforce.Controls.BevelBorder.All;
            deckPanel.BevelMargin = 5;
            deckPanel.BevelStyle = TomShane.Neoforce.Controls.BevelStyle.Flat;
            deckPanel.Color = Color.Transparent;

            cbbDeckName = new TomShane.Neoforce.Controls.ComboBox(Manager);
            cbbDeckName.Init();
            deckPanel.Add(cbbDeckName);
            cbbDeckName.Top = 0;
            cbbDeckName.Left = 280;
            cbbDeckName.Width = 170;
            cbbDeckName.Height = 20;
            // Caps the drop-down at 100 entries.
            cbbDeckName.MaxItems = 100;
            cbbDeckName.ReadOnly = false;
            cbbDeckName.TextColor = Color.White;
            cbbDeckName.OutlineMoving = cbbDeckName.OutlineResizing = true;
            // Changing the selection points deckName at the matching deck file when one exists.
            cbbDeckName.ItemIndexChanged += new TomShane.Neoforce.Controls.EventHandler(cbbDeckName_ItemIndexChanged);

            //-----------get combobox name------------//
            try
            {
                DirectoryInfo dir = new DirectoryInfo("Deck/");
                FileInfo[] info = dir.GetFiles("*.dek");
                foreach (FileInfo f in info)
                {
                    cbbDeckName.Items.Add(Path.GetFileNameWithoutExtension(f.Name));
                }
                cbbDeckName.ItemIndex = 0;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }


            OnRightMouseClick += LobbyScreen_OnRightMouseClick;

            OnKeysDown += LobbyScreen_OnKeysDown;
        }

        /// <summary>
        /// Blank or whitespace-only text is ignored. Otherwise the text "Red" yields the path
        /// Deck/Red.dek, and deckName becomes "Red.dek" only if that file exists; if it does not,
        /// deckName keeps its previous value.
        /// </summary>
        private void cbbDeckName_ItemIndexChanged(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            if (cbbDeckName.Text.Trim() == "")
            {
                return;
            }
            string filename = cbbDeckName.Text + ".dek";
            string folder = "Deck/";
            string path = Path.Combine(folder, filename);
            if (System.IO.File.Exists(path))
            {
                deckName = filename;
            }
        }


        /// <summary>
        /// Runs each time the screen is entered. It resets the decks, creates fresh database
        /// objects, copies the user's name, avatar and IP into the form, and takes the server
        /// connection from the game. It then starts the receiver and sends Get_Room_Player. The
        /// receiver handles that reply and follows it with a Get_Host_List request, so both lists
        /// fill in.
        /// </summary>
        public override void Start(Command command)
        {
            Console.WriteLine("LobbyScreen Start");

            main_game.Manager = Manager;
            deckList.Clear();
            deckSideList.Clear();

            cnn = new SqlConnection(connectionString);
            ctx = new DataClasses1DataContext(connectionString);

            txtPlayerName.Text = main_game.myUser.Username;
            // Avatar asset name comes from the user record and is loaded from Resources/avatar.
            avatar.Image = Content.Load<Texture2D>("Resources/avatar/" + main_game.myUser.Avatar);
            txtYourIP.Text = main_game.myUser.Ip;
            txtHostName.Text = main_game.myUser.Username + "'s Game";

            server = main_game.server;
            InitializeReceiver();
            server.hostRequest(new Command(CommandCode.Get_Room_Player));

        }

        /// <summary>
        /// Signals the receiver to stop, tells the server the player returned to the lobby, and
        /// waits up to one second for the receiver to finish. The wait is skipped when End runs on
        /// the receiver thread itself, as it can when a Start_Game message raises the screen event
        /// from inside that thread, because a thread cannot wait for itself.
        /// </summary>
        public override void End(Command command)
        {
            End_Receiver();
            server.hostRequest(new Command(CommandCode.Go_To_Lobby));
            if (waitingThread != Thread.CurrentThread) waitingThread.Join(1000);
            server = null;
        }
        /// <summary>
        /// Resets both stop flags before creating a new thread, so a screen that was ended and
        /// started again polls once more.
        /// </summary>
        public void InitializeReceiver()
        {
            receiverRun = true;
            StoppedTcp = false;
            ThreadStart start = new ThreadStart(ServerReceiver);
            waitingThread = new Thread(start);
            waitingThread.Name = "Lobby Receiver";
            waitingThread.Start();
        }

        /// <summary>
        /// Loops until a stop flag is set, and polls the server only while it reports a connection;
        /// a null response means nothing arrived, and the loop goes round again. Each non-null
        /// Command is dispatched by its code. Any exception other than a thread abort ends the loop
        /// and is written to both the console and the log tab.
        /// </summary>
        private void ServerReceiver()
        {
            try
            {
                while (receiverRun)
                {
                    if (StoppedTcp == true)
                    {
                        break;
                    }

                    if (server.connectStatus)
                    {

                        Command command = server.getHostResponse();
                        if (command != null)
                        {
                            // A room advertisement: the receipt is acknowledged to the server by
                            // host name first. While this client is not hosting (button still
                            // reads "Host"), an existing entry with the same HostName has its
                            // LastTime renewed, which keeps it alive in checkStatusHost; otherwise
                            // a new entry is added.
                            if (command.Command_Code == CommandCode.Hosting)
                            {
                                Host theHost = (Host)command.Data1;
                                server.hostRequest(new Command(CommandCode.Received_Host, theHost.HostName));

                                // The lock covers the whole if statement that follows, serialising
                                // list changes with checkStatusHost on the update thread.
                                lock (hostList)
                                if (btnHost.Text == "Host")
                                {
                                    bool roomExist = false;
                                    for (int d = 0; d < lb.Items.Count; d++)
                                    {
                                        Host rm = (Host)lb.Items[d].Tag;
                                        if (rm.HostName == theHost.HostName)
                                        {
                                            rm.LastTime = System.DateTime.Now;
                                            roomExist = true;
                                        }
                                    }
                                    if (roomExist == false)
                                    {
                                        // For room "Duel" hosted by "p1" without a password this
                                        // gives "  Duel  [p1]   [<time>] "; a non-empty password
                                        // appends "[*]".
                                        string roomString =  "  " + theHost.RoomName + "  [" + theHost.HostName + "]   [" + theHost.LastTime + "] " + (theHost.Password != "" ? "[*]" : "");
                                        hostList.Add(theHost);
                                        lb.Items.Add(new ListBoxItem(roomString, theHost));
                                        lb.Refresh();
                                    }
                                }
                            }
                            else if (command.Command_Code == CommandCode.Cancel_Host)
                            {
                                // Removal is keyed by RoomID here, while adverts are matched by
                                // HostName.
                                string hostID = command.String_Value;

                                lock (hostList)
                                for(int i=hostList.Count-1;i>=0;i--){
                                    if(hostList[i].RoomID == hostID){
                                        hostList.RemoveAt(i);
                                    }
                                }
                                lock (hostList)
                                for (int i = lb.Items.Count - 1; i >= 0; i--)
                                {
                                    Host delHost = (Host)lb.Items[i].Tag;
                                    if (delHost.RoomID == hostID)
                                    {
                                        lb.Items.RemoveAt(i);
                                    }
                                }
                            }
                            else if (command.Command_Code == CommandCode.Join_Game)
                            {
                                // Received by the host: the value is the name of the player asking
                                // to join, and the reply to the server carries that name back.
                                string joinningName = command.String_Value;
                                if (!cbAutoAccept.Checked)
                                {
                                    TomShane.Neoforce.Controls.Dialog joinDialog = new TomShane.Neoforce.Controls.Dialog(Manager);
                                    joinDialog.Init();
                                    joinDialog.Top = 200;
                                    joinDialog.Left = 500;
                                    joinDialog.Width = 300;
                                    joinDialog.Height = 200;
                                    joinDialog.Movable = true;
                                    joinDialog.StayOnTop = true;
                                    joinDialog.Focused = true;
                                    joinDialog.Resizable = false;
                                    joinDialog.Text = "Join Request...";
                                    joinDialog.Caption.Visible = false;
                                    joinDialog.Description.Text = joinningName + " want to join your host...";
                                    // The name is stored on the dialog so the Accept handler can
                                    // read it back from the dialog it closes.
                                    joinDialog.Tag = joinningName;
                                    joinDialog.Description.Width = 400;
                                    TomShane.Neoforce.Controls.Button decline = new TomShane.Neoforce.Controls.Button(Manager);
                                    decline.Init();
                                    joinDialog.Add(decline);
                                    decline.Width = 100;
                                    decline.Height = 40;
                                    decline.Top = 80;
                                    decline.Left = 155;
                                    decline.Text = "DECLINE";
                                    decline.Click += (sender, e) =>
                                    {
                                        TomShane.Neoforce.Controls.Button btn = (TomShane.Neoforce.Controls.Button)sender;
                                        // The cast expects the button's parent's parent to be the
                                        // dialog that was just built.
                                        TomShane.Neoforce.Controls.Dialog parentDiag = (TomShane.Neoforce.Controls.Dialog)btn.Parent.Parent;
                                        parentDiag.Close();
                                        Command newCommand = new Command(CommandCode.Decline_Join, joinningName);
                                        server.hostRequest(newCommand);
                                    };

                                    TomShane.Neoforce.Controls.Button accept = new TomShane.Neoforce.Controls.Button(Manager);
                                    accept.Init();
                                    joinDialog.Add(accept);
                                    accept.Width = 100;
                                    accept.Height = 40;
                                    accept.Top = 80;
                                    accept.Left = 35;
                                    accept.Text = "Accept";
                                    accept.Click += (sender, e) =>
                                    {
                                        TomShane.Neoforce.Controls.Button btn = (TomShane.Neoforce.Controls.Button)sender;
                                        TomShane.Neoforce.Controls.Dialog parentDiag = (TomShane.Neoforce.Controls.Dialog)btn.Parent.Parent;
                                        string tag = (string)parentDiag.Tag;
                                        parentDiag.Close();

                                        // Re-reads the deck selection at accept time, so a deck
                                        // chosen after the request arrived is still used.
                                        string filename = cbbDeckName.Text + ".dek";
                                        string folder = "Deck/";
                                        string path = Path.Combine(folder, filename);
                                        if (System.IO.File.Exists(path))
                                        {
                                            deckName = filename;
                                        }
                                        isHost = true;
                                        ShowLogs("Game Starting...\n");
                                        ShowLogs("Accept " + tag + " for joining your game\n");
                                        Command newCommand = new Command(CommandCode.OK_to_Join, joinningName);
                                        server.hostRequest(newCommand);
                                    };
                                    Manager.Add(joinDialog);

                                    // Shown modal, then centred, which overrides the Top and Left
                                    // set above.
                                    joinDialog.ShowModal();
                                    joinDialog.Center();
                                }
                                else
                                {
                                    // Auto-accept answers at once, without touching deckName or
                                    // isHost.
                                    Command newCommand = new Command(CommandCode.OK_to_Join, joinningName);
                                    server.hostRequest(newCommand);
                                }
                            }
                            else if (command.Command_Code == CommandCode.Start_Game)
                            {
                                // Closes the joiner's waiting dialog, if one is open, before
                                // leaving the lobby.
                                if (dl != null)
                                {
                                    dl.Close();
                                }
                                string joinningName = command.String_Value;
                                string filename = cbbDeckName.Text + ".dek";
                                string folder = "Deck/";
                                string path = Path.Combine(folder, filename);
                                if (System.IO.File.Exists(path))
                                {
                                    deckName = filename;
                                }
                                isHost = false;
                                ShowLogs("Game Starting...");
                                // Raises Done_Process with the value from the message, letting the
                                // parent game switch away from the lobby.
                                ScreenEvent.Invoke(this, new SivEventArgs((int)CommandCode.Done_Process, joinningName));

                            }
                            else if (command.Command_Code == CommandCode.Get_Room_Player)
                            {
                                // Two-pass sync of the player list. For a server list {a, b} and
                                // displayed {b, c}, the first pass adds a, and the second pass,
                                // walking backwards, removes c, leaving {b, a}.
                                userList = (List<string>)command.Data1;
                                foreach (string player in userList)
                                {
                                    bool userExist = false;
                                    foreach (ListBoxItem playerItem in userListbox.Items)
                                    {
                                        string playerNameString = playerItem.Tag.ToString();
                                        if (player == playerNameString)
                                        {
                                            userExist = true;
                                            break;
                                        }

                                    }
                                    if (!userExist)
                                    {
                                        // The level shown is the fixed text "1".
                                        string userString = player + " - [Lv."+ "1"+"]";
                                        userListbox.Items.Add(new ListBoxItem(userString, player));
                                    }
                                }
                                for (int i = userListbox.Items.Count - 1; i >= 0; i--)
                                {
                                    string playerNameString = userListbox.Items[i].Tag.ToString();
                                    if (!userList.Contains(playerNameString))
                                    {
                                        userListbox.Items.RemoveAt(i);
                                    }
                                }
                                // Chains the room-list request, so one Refresh updates both
                                // players and rooms.
                                server.hostRequest(new Command(CommandCode.Get_Host_List));
                            }
                            else if (command.Command_Code == CommandCode.Get_Host_List)
                            {
                                // Values of the table are Host objects. Each is stamped with the
                                // current time, a displayed room with the same HostName only has
                                // its LastTime renewed, and unknown rooms are added. Unlike the
                                // Hosting branch, this does not depend on the Host button's text.
                                Hashtable hostTable = (Hashtable)command.Data1;
                                lock (hostList)
                                foreach (DictionaryEntry de in hostTable)
                                {
                                    Host host = (Host)de.Value;
                                    host.LastTime = System.DateTime.Now;
                                    bool roomExist = false;
                                    for (int d = 0; d < lb.Items.Count; d++)
                                    {
                                        Host rm = (Host)lb.Items[d].Tag;
                                        if (rm.HostName == host.HostName)
                                        {
                                            rm.LastTime = System.DateTime.Now;
                                            roomExist = true;
                                        }
                                    }
                                    if (!roomExist)
                                    {
                                        host.LastTime = System.DateTime.Now;
                                        string PasswordString = "";
                                        if (host.Password != "")
                                        {
                                            PasswordString = "[*]";
                                        }
                                        string roomString = "  " + host.RoomName + "  [" + host.HostName + "]   [" + host.LastTime + "] " + PasswordString;

                                        hostList.Add(host);
                                        lb.Items.Add(new ListBoxItem(roomString, host));
                                        lb.Refresh();
                                    }
                                }
                            }
                            else if (command.Command_Code == CommandCode.Decline_Join)
                            {
                                // Ignored unless this client is still waiting on its own request,
                                // so a decline that arrives after the user cancelled shows
                                // nothing.
                                if (joinStatus == true)
                                {
                                    if (dl != null)
                                    {
                                        dl.Close();
                                    }
                                    dl = new TomShane.Neoforce.Controls.Dialog(Manager);
                                    dl.Init();
                                    dl.Top = 200;
                                    dl.Left = 500;
                                    dl.Width = 300;
                                    dl.Height = 200;
                                    dl.Movable = true;
                                    dl.StayOnTop = true;
                                    dl.Focused = true;
                                    dl.Resizable = false;
                                    dl.Text = "Declined...";
                                    dl.Caption.Visible = false;
                                    dl.Description.Text = "Joining Request is Declined!";
                                    dl.Description.Width = 400;
                                    TomShane.Neoforce.Controls.Button ok = new TomShane.Neoforce.Controls.Button(Manager);
                                    ok.Init();
                                    dl.Add(ok);
                                    ok.Width = 100;
                                    ok.Height = 40;
                                    ok.Top = 80;
                                    ok.Left = 90;
                                    ok.Text = "OK";
                                    // The OK button reuses the cancel handler, which clears
                                    // joinStatus and closes this dialog.
                                    ok.Click += new TomShane.Neoforce.Controls.EventHandler(btnCancelJoinClick);
                                    Manager.Add(dl);


                                    dl.ShowModal();
                                    dl.Center();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Thread aborts are excluded from the console and log output.
                if (!(ex is System.Threading.ThreadAbortException))
                {
                    Console.WriteLine(ex.ToString());
                    ShowLogs(ex.Message);

                }

            }
        }
        /// <summary>
        /// Only sets flags; the loop exits at its next check, after any poll already in progress
        /// returns.
        /// </summary>
        public void End_Receiver()
        {
            receiverRun = false;
            StoppedTcp = true;
        }

        /// <summary>
        /// Runs sendRoomRequest once on a background thread, so it does not keep the process alive.
        /// </summary>
        public void Start_Broadcast()
        {
            broadcastRun = true;
            ThreadStart start = new ThreadStart(sendRoomRequest);
            broadcastingThread = new Thread(start);
            broadcastingThread.Name = "Lobby Broadcast";
            broadcastingThread.IsBackground = true;
            broadcastingThread.Start();
        }
        /// <summary>
        /// Sends the advert only while a room is being hosted.
        /// </summary>
        private void Broadcaster()
        {


            if (myRoom != null)
            {
                sendRoomRequest();
            }
        }
        /// <summary>
        /// Sends one Hosting command carrying myRoom, or nothing if no room is set; errors other
        /// than a thread abort go to the log tab.
        /// </summary>
        private void sendRoomRequest()
        {
            try
            {
                if (myRoom != null)
                {
                    Command sendingRoomList = new Command(CommandCode.Hosting, myRoom);

                    server.hostRequest(sendingRoomList);
                }
            }
            catch (Exception e)
            {
                if (!(e is System.Threading.ThreadAbortException))
                {
                    ShowLogs(e.Message);
                }
            }

        }
        /// <summary>
        /// Clears myRoom so any later send does nothing, then aborts the broadcast thread if one
        /// was started.
        /// </summary>
        public void End_Broadcast()
        {
            broadcastRun = false;
            myRoom = null;
            if (broadcastingThread != null)
            {
                broadcastingThread.Abort();
            }
        }
        /// <summary>
        /// Prunes stale rooms every frame before the base update runs.
        /// </summary>
        public override void Update(GameTime theTime)
        {
            checkStatusHost();
            base.Update(theTime);
        }
        /// <summary>
        /// A room whose LastTime is more than three seconds old is removed from the ListBox, along
        /// with every hostList entry sharing its HostName. A room last refreshed four seconds ago
        /// is dropped, while one at exactly three seconds stays, because the comparison is strict.
        /// Rooms therefore survive only while adverts or host-list replies keep renewing them.
        /// </summary>
        private void checkStatusHost(){

            lock (hostList)
            for (int i = lb.Items.Count - 1; i >= 0; i--)
            {
                Host rm = (Host)lb.Items[i].Tag;
                if ((DateTime.Now - rm.LastTime) > new TimeSpan(0, 0, 3))
                {
                    for (int k = hostList.Count - 1; k >= 0; k--)
                    {
                        if (hostList[k].HostName == rm.HostName)
                        {
                            hostList.RemoveAt(k);
                        }
                    }
                    lb.Items.RemoveAt(i);
                    lb.Refresh();
                }
                
                
            }
        }

        /// <summary>
        /// Deserialises Database/CardData.xml as a list of Card into listCard; on any error
        /// listCard keeps its previous contents and nothing is reported.
        /// </summary>
        private void ReadXMLData()
        {
            try
            {
                String folder = "Database/";
                String path = Path.Combine(folder, "CardData.xml");
                XmlSerializer deserializer = new XmlSerializer(typeof(List<Card>));
                TextReader reader = new StreamReader(path);

                listCard = (List<Card>)deserializer.Deserialize(reader);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The file holds two serialised lists in sequence, the main deck then the side deck, so
        /// they must be read in that order from the same stream. DeckBinder is set as the
        /// formatter's binder before reading. If the second read fails, deckList is already
        /// replaced while deckSideList keeps its old value.
        /// </summary>
        private void LoadDeckData(String path)
        {
            try
            {
                using (Stream stream = File.Open(path, FileMode.Open))
                {
                    var formatter = new BinaryFormatter();
                    formatter.Binder = new DeckBinder();
                    deckList = (List<Card>)formatter.Deserialize(stream);
                    deckSideList = (List<Card>)formatter.Deserialize(stream);
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Loads from the "Resource/character/" content folder.
        /// </summary>
        private Texture2D GetTexture(string asset)
        {
            return Content.Load<Texture2D>("Resource/character/" + asset);
        }
        /// <summary>
        /// Every "gif" in the path becomes "data", so "gif/a.gif" becomes "Resources/data/a.data".
        /// That file is read as a serialised Image, saved as PNG into memory and turned into a
        /// Texture2D. The method returns null when the image could not be read.
        /// </summary>
        private Texture2D LoadImage(string path)
        {
            String dataPath = path.Replace("gif", "data");
            string folder = "Resources/";
            string fullPath = Path.Combine(folder, dataPath);
            System.Drawing.Bitmap image = (System.Drawing.Bitmap)BinaryToImage(fullPath);
            Microsoft.Xna.Framework.Graphics.Texture2D texture = null;
            if (image != null)
            {
                using (var memoryStream = new MemoryStream())
                {
                    image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                    // Saving leaves the stream position at the end; rewinding is needed so
                    // FromStream reads the PNG from its start.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    texture = Texture2D.FromStream(main_game.GraphicsDevice, memoryStream);
                }
            }

            return texture;

        }
        /// <summary>
        /// Returns the deserialised image, or null after writing any error to the console.
        /// </summary>
        public System.Drawing.Image BinaryToImage(string imagePath)
        {
            try
            {
                using (Stream stream = File.Open(imagePath, FileMode.Open))
                {
                    var formatter = new BinaryFormatter();
                    System.Drawing.Image image = (System.Drawing.Image)formatter.Deserialize(stream);
                    return image;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            return null;
        }

        /// <summary>
        /// Always appends a newline, so a caller that already ends its text with "\n" leaves an
        /// empty line in the log.
        /// </summary>
        private void ShowLogs(string text)
        {
            txtLog.Text += text + "\n";
        }
        /// <summary>
        /// Returns the first IPv4 address registered for this machine's host name. If there is
        /// none, FirstOrDefault yields null and the ToString call throws.
        /// </summary>
        public static string getLocalIP()
        {
            return Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork).ToString();
        }
        /// <summary>
        /// Fetches a plain page that reports the caller's public address and strips its fixed HTML
        /// prefix and suffix; if the page's markup differs, the leftover tags stay in the returned
        /// string.
        /// </summary>
        private string GetComputer_InternetIP()
        {
            WebRequest request = WebRequest.Create("http://checkip.dyndns.org");
            WebResponse response = request.GetResponse();
            StreamReader stream = new StreamReader(response.GetResponseStream());
            string result = stream.ReadToEnd();
            stream.Close();
            response.Close();
            return result.Replace("<html><head><title>Current IP Check</title></head><body>Current IP Address: ", String.Empty).Replace("</body></html>",String.Empty);
        }
        /// <summary>
        /// Reads every row of the Host table, taking columns by position (0, 1, 2, 3, 5 and 6). A
        /// row is kept only if a TCP probe to its IP on the main port succeeds. hostList is cleared
        /// first and refilled, then every kept room not at this client's own IP is added to the
        /// ListBox, without clearing existing items. Any failure, such as a NULL column, goes to
        /// the console and the log tab.
        /// </summary>
        private void getHostList(){
            try
            {
                cnn.Open();
                SqlCommand sqlComm = new SqlCommand();
                sqlComm.CommandText = "SELECT * FROM Host";
                sqlComm.CommandType = CommandType.Text;
                sqlComm.Connection = cnn;
                SqlDataReader reader = sqlComm.ExecuteReader();
                hostList.Clear();
                while (reader.Read())
                {
                    string number = reader.GetString(0);
                    string room_name = reader.GetString(1);
                    string host_name = reader.GetString(2);
                    string host_ip = reader.GetString(3);
                    DateTime lastTime = reader.GetDateTime(5);
                    string password = reader.GetString(6);

                    if (checkExistingHost(host_ip, main_game.mainPort))
                    {
                        Host host = new Host();
                        host.RoomID = number;
                        host.Password = password;
                        host.Port = main_game.mainPort;
                        host.RoomName = room_name;
                        host.HostName = host_name;
                        host.HostIP = host_ip;
                        host.Status = true;
                        host.LastTime = lastTime;
                        hostList.Add(host);
                    }
                }
                cnn.Close();
                foreach (Host aHost in hostList)
                {
                    if (aHost.Status && aHost.HostIP != main_game.myUser.Ip)
                    {
                        String roomString = "  " + aHost.RoomName + "  [" + aHost.HostName + "]  [" + aHost.HostIP+ "]";
                        lb.Items.Add(new ListBoxItem(roomString, aHost));
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                ShowLogs(e.Message);
            }

        }
        /// <summary>
        /// The reply arrives through the receiver, which then also requests the host list.
        /// </summary>
        private void getPlayerInRoom(){
            server.hostRequest(new Command(CommandCode.Get_Room_Player));
        }
        /// <summary>
        /// Treats a host as alive when a TCP connection opens and a serialised Check_Status command
        /// can be written to it; any exception, such as a refused connection, yields false.
        /// </summary>
        private bool checkExistingHost(String ip,int port)
        {
            bool status = true;
            try
            {
                Command checkStatus = new Command(CommandCode.Check_Status);
                byte[] snd = checkStatus.Serialize();
                TcpClient tcpClient = new TcpClient(ip, port);
                NetworkStream networkStream = tcpClient.GetStream();

                // Send the message to the connected TcpServer. 
                networkStream.Write(snd, 0, snd.Length);
                tcpClient.Close();
            }
            catch (Exception e)
            {
                status = false;
                Console.WriteLine(e.ToString());
            }
            return status;
        }
        /// <summary>
        /// Runs every check and logs each failure rather than stopping at the first. The room name
        /// must be 1 to 199 characters, the password under 100, and the IP non-empty. For example,
        /// a 200-character name with a blank IP logs two errors and returns false. On success it
        /// builds myRoom with a new GUID as RoomID and sends one Hosting command.
        /// </summary>
        private bool createRoom()
        {
            try
            {
                Guid g = Guid.NewGuid();
                string hostName = main_game.myUser.Username;
                string roomName = txtHostName.Text;
                string ipAddress = txtYourIP.Text;
                int port =main_game.mainPort;
                DateTime lastTime = System.DateTime.Now;
                String password = txtPassword.Text;
                bool canCreate = true;
                if (roomName.Length >= 200)
                {
                    ShowLogs("ERROR!!! Host Name cannot exeed 200 characters!");
                    canCreate = false;
                }
                if (password.Length >= 100)
                {
                    ShowLogs("ERROR!!! Password cannot exeed 100 characters!");
                    canCreate = false;

                }
                if (ipAddress.Length < 1)
                {
                    ShowLogs("ERROR!!! IP cannot blank!");
                    canCreate = false;

                }
                if (roomName.Length < 1)
                {
                    ShowLogs("ERROR!!! Host Name cannot blank!");
                    canCreate = false;

                }
                if (!canCreate)
                {
                    return canCreate;
                }

                myRoom = new Host();
                myRoom.RoomID = g.ToString();
                myRoom.RoomName = roomName;
                myRoom.Status = true;
                myRoom.Port = port;
                myRoom.Password = password;
                myRoom.LastTime = lastTime;
                myRoom.HostIP = ipAddress ;
                myRoom.HostName = hostName ;
                if (myRoom != null)
                {
                    Command sendingRoomList = new Command(CommandCode.Hosting, myRoom);
                    server.hostRequest(sendingRoomList);
                }
            }
            catch (Exception e)
            {
                ShowLogs(e.Message);
                return false;
            }
            return true;
        }
 

        private void LobbyScreen_OnRightMouseClick(MouseState mouseState, MouseState lastMouseState)
        {
        }

        /// <summary>
        /// After a room is created, the button becomes "Cancel" with the handler swapped, and
        /// joining and the hosting fields are disabled. The "Cancel" text also makes the receiver
        /// ignore other rooms' adverts while hosting.
        /// </summary>
        private void btnHost_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            if (createRoom())
            {
                btnHost.Text = "Cancel";
                btnHost.Click -= new TomShane.Neoforce.Controls.EventHandler(btnHost_Click);
                btnHost.Click += new TomShane.Neoforce.Controls.EventHandler(btnCancel_Click);
                btnJoin.Enabled = false;
                txtHostName.Enabled = false;
                txtPassword.Enabled = false;
                txtYourIP.Enabled = false;
                cbAutoAccept.Enabled = false;
            }
        }
        /// <summary>
        /// Sends Cancel_Host with no room value, re-enables the form, and swaps the button back to
        /// its hosting handler; if sending throws, the message is logged and the button stays in
        /// its cancel state.
        /// </summary>
        private void btnCancel_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            try
            {
                Command sendingCommand = new Command(CommandCode.Cancel_Host);
                server.hostRequest(sendingCommand);
                txtHostName.Enabled = true;
                txtPassword.Enabled = true;
                txtYourIP.Enabled = true;
                cbAutoAccept.Enabled = true;
                btnHost.Text = "Host";
                btnHost.Click += new TomShane.Neoforce.Controls.EventHandler(btnHost_Click);
                btnHost.Click -= new TomShane.Neoforce.Controls.EventHandler(btnCancel_Click);
                btnJoin.Enabled = true;
            }
            catch (Exception ex)
            {
                ShowLogs(ex.Message);
            }
        }
        /// <summary>
        /// The sender must be the ListBoxItem itself, as the Join button passes it. The method
        /// marks this client as waiting, shows a centred non-modal waiting dialog in dl, and asks
        /// the server to join by the room's HostName. The host's answer comes back through the
        /// receiver as Decline_Join or Start_Game.
        /// </summary>
        void lb_ItemDoubleClick(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
                ListBoxItem item = (ListBoxItem)sender;
                Host host = (Host)item.Tag;
                if (host != null)
                {
                    String hostIP = host.HostIP;
                    joinStatus = true;
                    dl = new TomShane.Neoforce.Controls.Dialog(Manager);
                    dl.Init();
                    dl.Top = 200;
                    dl.Left = 500;
                    dl.Width = 300;
                    dl.Height = 200;
                    dl.Movable = true;
                    dl.StayOnTop = true;
                    dl.Focused = true;
                    dl.Resizable = false;
                    dl.Text = "Waiting for accept...";
                    dl.Caption.Visible = false;
                    dl.Description.Text = "Joining " + host.RoomName + "'s host...";
                    dl.Description.Width = 400;
                    TomShane.Neoforce.Controls.Button cancel = new TomShane.Neoforce.Controls.Button(Manager);
                    cancel.Init();
                    dl.Add(cancel);
                    cancel.Width = 100;
                    cancel.Height = 40;
                    cancel.Top = 80;
                    cancel.Left = 90;
                    cancel.Text = "CANCEL";
                    cancel.Click += new TomShane.Neoforce.Controls.EventHandler(btnCancelJoinClick);
                    Manager.Add(dl);
                    dl.Center();

                    server.hostRequest(new Command(CommandCode.Join_Game, host.HostName));
                }

        }
        /// <summary>
        /// Clears the waiting flag and closes the dialog holding the button; nothing is sent to the
        /// server, so a later Start_Game can still arrive.
        /// </summary>
        private void btnCancelJoinClick(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            TomShane.Neoforce.Controls.Button btn = (TomShane.Neoforce.Controls.Button)sender;
            joinStatus = false;
            TomShane.Neoforce.Controls.Dialog parentDiag = (TomShane.Neoforce.Controls.Dialog)btn.Parent.Parent;
            parentDiag.Close();
        }
        private void btnDeclineJoinClick(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
        }
        private void btnAcceptJoinClick(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
        }
        /// <summary>
        /// Raises End_Game to the parent game, which decides where to go next.
        /// </summary>
        private void btnBack_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            ScreenEvent.Invoke(this, new SivEventArgs((int)CommandCode.End_Game));
        }
        /// <summary>
        /// Same as asking the server for the player list; the room list follows through the
        /// receiver.
        /// </summary>
        private void btnRefresh_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            getPlayerInRoom();
        }
        private void LobbyScreen_OnKeysDown(Keys[] keys)
        {
            foreach (Keys key in keys)
            {
            }
        }

        /// <summary>
        /// Draws only what the base screen draws.
        /// </summary>
        public override void Draw(
                     GraphicsDeviceManager graphics,
                     SpriteBatch spriteBatch,
                     GameTime gameTime)
        {
            base.Draw(graphics, spriteBatch, gameTime);
        }
    }
}
