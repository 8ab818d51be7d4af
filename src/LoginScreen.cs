/*
 * Builds and drives the game's opening screen: a login form, a room picker and a main menu, laid
 * out as three panels. The CurrentState property keeps exactly one of these panels visible and
 * enabled. Credentials are checked against a SQL database through a LINQ to SQL context. A
 * successful check fills main_game.myUser, sends a Login command to the host and moves on to room
 * selection. Picking a room sends CheckRoom, and a background receiver thread started in Start
 * reads the host's replies and writes the room's occupancy into lbRoomStatus. End stops that
 * thread, sends Go_To_Lobby and resets the panels, while the menu buttons hand control back to the
 * owning game through ScreenEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Data.SqlClient;
using System.Threading;
using TomShane.Neoforce.Controls;
using System.IO;
using System.Net.NetworkInformation;
using Mono.Nat;
using NeoLabel = TomShane.Neoforce.Controls.Label;

namespace WindowsGame1
{
	public class LoginScreen : Screen
	{
		/// <summary>
		/// Opened nowhere in this class; the database queries below each build a fresh
		/// DataClasses1DataContext from connectionString instead.
		/// </summary>
		private SqlConnection cnn;
		private DataClasses1DataContext ctx;
		/// <summary>
		/// Read once per instance from the DB_CONNECTION environment variable; if it is unset this
		/// is null and every database call fails, which login catches and reports as a failed
		/// login.
		/// </summary>
		private string connectionString = Environment.GetEnvironmentVariable("DB_CONNECTION");

		private TextBox txtUsername;
		private TextBox txtPassword;
		private Button btnLogin;
		private Button btnRegister;

		private Panel loginPanel;
		private Panel roomSelectPanel;
		private Panel menuPanel;

		private NeoLabel lbRoomStatus;
		private NeoLabel txtPlayerName;

		private ComboBox cbbRoom;

		private PictureBox avatar;

		private ContentManager Content;

		private enum GameMode { Practice, Timed, CaptureTheFlag };
		private enum SkillLevel { Beginner, Intermediate, Advanced };
		private enum SessionProperty { GameMode, SkillLevel, ScoreToWin };
		private enum PacketType { Enter, Leave, Data };

		/// <summary>
		/// Loop flag for ServerReceiver, set back to true by InitializeReceiver so the screen can
		/// be started again after End.
		/// </summary>
		private bool receiverRun = true;
		private enum GameState
		{
			Login,
			ChooseServer,
			Menu
		}

		private GameState gameState;
		/// <summary>
		/// Setting the state only toggles panel visibility and enablement; exactly one panel is
		/// shown for each of the three values before the backing field is stored. No navigation
		/// logic runs here.
		/// </summary>
		private GameState CurrentState
		{
			get { return gameState; }
			set
			{
				if (value == GameState.Login)
				{
					loginPanel.Visible = true;
					loginPanel.Enabled = true;
					roomSelectPanel.Visible = false;
					roomSelectPanel.Enabled = false;
					menuPanel.Visible = false;
					menuPanel.Enabled = false;
				}
				else if (value == GameState.ChooseServer)
				{
					loginPanel.Visible = false;
					loginPanel.Enabled = false;
					roomSelectPanel.Visible = true;
					roomSelectPanel.Enabled = true;
					menuPanel.Visible = false;
					menuPanel.Enabled = false;
				}
				else if (value == GameState.Menu)
				{
					loginPanel.Visible = false;
					loginPanel.Enabled = false;
					roomSelectPanel.Visible = false;
					roomSelectPanel.Enabled = false;
					menuPanel.Visible = true;
					menuPanel.Enabled = true;
				}
				gameState = value;
			}
		}

		/// <summary>
		/// Builds every control for all three panels up front and only hides the two that are not
		/// in use, so switching state later never creates controls.
		/// </summary>
		public LoginScreen(GraphicsDeviceManager graphics, ContentManager Content, SivEventHandler theScreenEvent, Game1 parent, Manager manager)
			: base("LoginScreen", theScreenEvent, parent, manager)
		{
			// LoadContent returns a name-to-texture dictionary for the folder; the "back" entry is
			// removed so it is never picked as a random background.
			var backgroundimglist = Content.LoadContent<Texture2D>("Resources/image");
			backgroundimglist.Remove("back");
			Random rnd = new Random();
			// Next(Count) yields an index from 0 to Count-1, so ElementAt always lands on an
			// existing entry as long as at least one image remains.
			int bgnum = rnd.Next(backgroundimglist.Count);
			BackgroundImage = backgroundimglist.ElementAt(bgnum).Value;

			Texture2D lgnbg = new Texture2D(graphics.GraphicsDevice, 1, 1);
			lgnbg.SetData(new[] { new Color(100, 100, 100, 100) });

			var lgncolor = new Color(150, 150, 150, 150);
			var avatarborder = Content.Load<Texture2D>("Resources/graphic/avatar-border");

			NoSiv = true;
			this.Content = Content;
			#region Login
			loginPanel = new Panel(Manager);
			loginPanel.Init();
			loginPanel.Left = 500;
			loginPanel.Top = 250;
			loginPanel.Width = 300;
			loginPanel.Height = 200;
			loginPanel.BevelBorder = BevelBorder.All;
			loginPanel.BevelMargin = 1;
			loginPanel.BevelStyle = BevelStyle.Raised;
			loginPanel.Color = lgncolor;
			Manager.Add(loginPanel);


			txtUsername = new TextBox(Manager);
			txtUsername.Init();
			txtUsername.Left = 20;
			txtUsername.Top = 30;
			txtUsername.Width = 250;
			txtUsername.Height = 30;
			txtUsername.Color = new Color(150, 150, 200, 200);
			loginPanel.Add(txtUsername);
			// Both text boxes share this handler, so pressing Enter in either field submits the
			// form.
			txtUsername.KeyDown += txtUsername_KeyDown ;

			txtPassword = new TextBox(Manager);
			txtPassword.Init();
			txtPassword.Left = 20;
			txtPassword.Top = 80;
			txtPassword.Width = 250;
			txtPassword.Height = 30;
			txtPassword.Mode = TomShane.Neoforce.Controls.TextBoxMode.Password;
			txtPassword.Color = new Color(150, 150, 200, 200);
			loginPanel.Add(txtPassword);
			txtPassword.KeyDown += txtUsername_KeyDown;

			btnLogin = new Button(Manager);
			btnLogin.Init();
			btnLogin.Text = "LOGIN";
			btnLogin.Width = 100;
			btnLogin.Height = 40;
			btnLogin.Top = 130;
			btnLogin.Left = 40;
			loginPanel.Add(btnLogin);
			btnLogin.Click += new TomShane.Neoforce.Controls.EventHandler(btnLogin_Click);

			btnRegister = new Button(Manager);
			btnRegister.Init();
			btnRegister.Text = "REGISTER";
			btnRegister.Width = 100;
			btnRegister.Height = 40;
			btnRegister.Top = 130;
			btnRegister.Left = 160;
			loginPanel.Add(btnRegister);
			btnRegister.Click += new TomShane.Neoforce.Controls.EventHandler(btnRegister_Click);

			// The offline button is added to the Manager rather than to loginPanel, so it stays on
			// screen in every state.
			Button btnOffline = new Button(Manager);
			btnOffline.Init();
			btnOffline.Text = "OFFLINE";
			btnOffline.Width = 100;
			btnOffline.Height = 40;
			btnOffline.Top = 470;
			btnOffline.Left = 610;
			Manager.Add(btnOffline);
			btnOffline.Click += new TomShane.Neoforce.Controls.EventHandler(btnOffline_Click);
			#endregion

			#region ChooseServer

			roomSelectPanel = new Panel(Manager);
			roomSelectPanel.Init();
			roomSelectPanel.Passive = true;
			roomSelectPanel.Left = 500;
			roomSelectPanel.Top = 250;
			roomSelectPanel.Width = 300;
			roomSelectPanel.Height = 200;
			roomSelectPanel.BevelBorder = BevelBorder.All;
			roomSelectPanel.BevelMargin = 1;
			roomSelectPanel.BevelStyle = BevelStyle.Raised;
			roomSelectPanel.Color = lgncolor;
			roomSelectPanel.Visible = false;
			Manager.Add(roomSelectPanel);

			NeoLabel statusLabel = new NeoLabel(Manager);
			statusLabel.Init();
			statusLabel.Left = 20;
			statusLabel.Top = 80;
			statusLabel.Text = "Status: ";
			statusLabel.TextColor = Color.Black;
			roomSelectPanel.Add(statusLabel);

			lbRoomStatus = new NeoLabel(Manager);
			lbRoomStatus.Init();
			lbRoomStatus.Left = 100;
			lbRoomStatus.Top = 80;
			lbRoomStatus.Text = "0/100";
			lbRoomStatus.TextColor = Color.Black;
			roomSelectPanel.Add(lbRoomStatus);
			// Seeded with 0 so the (int) cast in btnOk_Click works even before any CheckRoom reply
			// has arrived.
			lbRoomStatus.Tag = 0;

			NeoLabel roomLabel = new NeoLabel(Manager);
			roomLabel.Init();
			roomLabel.Left = 20;
			roomLabel.Top = 40;
			roomLabel.Text = "Room: ";
			roomLabel.TextColor = Color.Black;
			roomSelectPanel.Add(roomLabel);

			cbbRoom = new ComboBox(Manager);
			cbbRoom.Init();
			cbbRoom.Top = 37;
			cbbRoom.Left = 100;
			cbbRoom.Width = 150;
			cbbRoom.TextColor = Color.White;
			roomSelectPanel.Add(cbbRoom);
			// Room indices sent to the host are the combo box positions, so "Room 1" goes out as 0
			// and "Room 5" as 4.
			cbbRoom.Items.Add("Room 1");
			cbbRoom.Items.Add("Room 2");
			cbbRoom.Items.Add("Room 3");
			cbbRoom.Items.Add("Room 4");
			cbbRoom.Items.Add("Room 5");
			cbbRoom.ItemIndexChanged += new TomShane.Neoforce.Controls.EventHandler(cbbRoom_ItemIndexChanged);
		

			Button btnOk = new Button(Manager);
			btnOk.Init();
			btnOk.Text = "OK";
			btnOk.Width = 100;
			btnOk.Height = 40;
			btnOk.Top = 130;
			btnOk.Left = 40;
			roomSelectPanel.Add(btnOk);
			btnOk.Click += new TomShane.Neoforce.Controls.EventHandler(btnOk_Click);

			Button btnBack = new Button(Manager);
			btnBack.Init();
			btnBack.Text = "BACK";
			btnBack.Width = 100;
			btnBack.Height = 40;
			btnBack.Top = 130;
			btnBack.Left = 160;
			roomSelectPanel.Add(btnBack);
			btnBack.Click += new TomShane.Neoforce.Controls.EventHandler(btnBack_Click);
			#endregion

			#region Menu
			menuPanel = new Panel(Manager);
			menuPanel.Init();
			menuPanel.Passive = true;
			menuPanel.Left = 500;
			menuPanel.Top = 250;
			menuPanel.Width = 300;
			menuPanel.Height = 400;
			menuPanel.BevelBorder = BevelBorder.All;
			menuPanel.BevelMargin = 1;
			menuPanel.BevelStyle = BevelStyle.Raised;
			menuPanel.Color = lgncolor;
			menuPanel.Visible = false;
			Manager.Add(menuPanel);

			Button btnStart = new Button(Manager);
			Button btnEditDeck = new Button(Manager);
			Button btnSelectRoom = new Button(Manager);
			Button btnQuit = new Button(Manager);
			btnStart.Init();
			btnEditDeck.Init();
			btnSelectRoom.Init();
			btnQuit.Init();
			btnStart.Width = btnEditDeck.Width = btnSelectRoom.Width = btnQuit.Width = 200;
			btnStart.Height = btnEditDeck.Height = btnSelectRoom.Height = btnQuit.Height = 60;
			btnStart.Left = btnEditDeck.Left = btnSelectRoom.Left = btnQuit.Left = 50;
			btnStart.Top = 30;
			btnEditDeck.Top = 120;
			btnSelectRoom.Top = 210;
			btnQuit.Top = 300;
			btnStart.Text = "FIND GAME";
			btnSelectRoom.Text = "SELECT ROOM";
			btnQuit.Text = "QUIT GAME";
			btnEditDeck.Text = "EDIT DECK";
			btnStart.Click += new TomShane.Neoforce.Controls.EventHandler(btnStart_Click);
			btnEditDeck.Click +=new TomShane.Neoforce.Controls.EventHandler(btnEditDeck_Click);
			btnSelectRoom.Click += new TomShane.Neoforce.Controls.EventHandler(btnSelectRoom_Click);
			btnQuit.Click += new TomShane.Neoforce.Controls.EventHandler(btnQuit_Click);
			menuPanel.Add(btnStart);
			menuPanel.Add(btnSelectRoom);
			menuPanel.Add(btnQuit);
			menuPanel.Add(btnEditDeck);
			#endregion

			//Login display
			#region Information
			PictureBox infoPicture  = new PictureBox(Manager);
			infoPicture.Init();
			Manager.Add(infoPicture);
			infoPicture.Image = avatarborder;
			infoPicture.Left = 570;
			infoPicture.Top = 50;
			infoPicture.Width = 150;
			infoPicture.Height = 150;
			infoPicture.SizeMode = SizeMode.Stretched;
			infoPicture.Margins = new Margins(20, 20, 20, 20);
			infoPicture.Anchor = Anchors.Left | Anchors.Right | Anchors.Top | Anchors.Bottom;

			// Placed inside infoPicture at offset (14,12) with a 120 px size, so it sits within
			// the 150 px frame texture drawn by its parent.
			avatar = new PictureBox(Manager);
			avatar.Init();
			infoPicture.Add(avatar);
			avatar.Top = 12;
			avatar.Left = 14;
			avatar.Width = 120;
			avatar.Height = 120;
			avatar.Image = Content.Load<Texture2D>("Resources/avatar/ws-ava");
			avatar.SizeMode = SizeMode.Stretched;
			avatar.Click += new TomShane.Neoforce.Controls.EventHandler(avatar_Click);


			txtPlayerName= new NeoLabel(Manager);
			txtPlayerName.Init();
			Manager.Add(txtPlayerName);
			txtPlayerName.Text = "";
			txtPlayerName.Top = 210;
			txtPlayerName.Left = 570;
			txtPlayerName.Font = Game1.arial14Regular;
			txtPlayerName.Width = 150;
			// Height matches one line of the chosen font so the name label fits a single line.
			txtPlayerName.Height = txtPlayerName.Font.LineSpacing;
			txtPlayerName.Passive = true;
			txtPlayerName.TextColor = (new Color(50, 50, 200, 250));
			txtPlayerName.BackColor = (new Color(100, 100, 200, 100));
			txtPlayerName.Alignment = TomShane.Neoforce.Controls.Alignment.MiddleCenter;
			#endregion

			txtUsername.Focused = true ;
			cnn = new SqlConnection(connectionString);
			OnKeysDown+=new KeyboardEventHandler(LoginScreen_OnKeysDown);
		}

		#region Receiver
		/// <summary>
		/// Called each time the screen becomes active; it takes the shared UI manager and server
		/// connection from the game before starting the receiver, because ServerReceiver reads
		/// server.
		/// </summary>
		public override void Start(Command command)
		{
			main_game.Manager = Manager;
			server = main_game.server;
			InitializeReceiver();
			// A user that is still set from an earlier visit skips login and goes straight to the
			// menu.
			if (main_game.myUser != null)
			{
				CurrentState = GameState.Menu; 
			}
			else
			{
				CurrentState = GameState.Login;
				txtUsername.Focused=true;
			}
		}


		/// <summary>
		/// Shutdown order matters: the receiver flags are cleared first, then Go_To_Lobby is sent.
		/// The join waits at most one second, and it is skipped when End runs on the receiver
		/// thread itself, since a thread cannot join itself.
		/// </summary>
		public override void End(Command command)
		{
			End_Receiver();
			server.hostRequest(new Command(CommandCode.Go_To_Lobby));
			if (waitingThread != Thread.CurrentThread) waitingThread.Join(1000);
			server = null;
			CurrentState = GameState.Login;
		}
		private bool StoppedTcp = false;
		private Thread waitingThread;

		/// <summary>
		/// Resets both stop flags before starting a new thread, so a screen ended earlier can be
		/// restarted.
		/// </summary>
		public void InitializeReceiver()
		{
			receiverRun = true;
			StoppedTcp = false;
			ThreadStart start = new ThreadStart(this.ServerReceiver);
			waitingThread = new Thread(start);
			waitingThread.Name = "Login Receiver";
			waitingThread.Start();
		}

		/// <summary>
		/// Polls the host while receiverRun is true and the connection is up. Only CheckRoom
		/// changes anything here: its integer value becomes both the label text and the label Tag
		/// that btnOk_Click compares against.
		/// </summary>
		private void ServerReceiver()
		{
			try
			{
				while (receiverRun)
				{
					if (StoppedTcp)
						break;
					// When the connection is down the loop spins without reading, until
					// End_Receiver clears the flags.
					if (server.connectStatus == true)
					{
						Command response = server.getHostResponse();
						if (response != null)
						{
							switch (response.Command_Code)
							{
								case CommandCode.Hosting: break;
								case CommandCode.Cancel_Host: break;
								case CommandCode.Decline_Join: break;
								case CommandCode.Login: break;
								case CommandCode.Choose_Room: break;
								case CommandCode.Received_Host: break;
								case CommandCode.Get_Game_Info: break;
								case CommandCode.Synchronize_Deck: break;
								case CommandCode.Go_To_Lobby: break;

								case CommandCode.CheckRoom:
									// A reply of 37, for example, shows "37/100" and stores 37 in
									// Tag.
									int roomnum = response.Int_Value;
									lbRoomStatus.Text = roomnum + "/100";
									lbRoomStatus.Tag = roomnum;
									break;
								case CommandCode.Get_Room_Player:
									Console.WriteLine("Chua dong receiver cua LoginScreen");
									break;
							}
						}
						// Checked again after each response so a stop requested during the
						// blocking read ends the loop at once.
						if (StoppedTcp)
							break;
					}
				}
			}
			catch (Exception e)
			{
				// Thread aborts are the expected way the thread can be torn down, so only other
				// exceptions are printed.
				if (!(e is ThreadAbortException))
				{
					  Console.WriteLine(e.ToString());
				}
					
			}
		}

		/// <summary>
		/// Sets both flags; the thread notices them on its next loop pass or after its current read
		/// returns.
		/// </summary>
		public void End_Receiver()
		{
			receiverRun = false;
			StoppedTcp = true;
		}
		#endregion Receiver
		
		public override void Update(GameTime theTime)
		{
			base.Update(theTime);
		}

		/// <summary>
		/// login fills main_game.myUser on success. The avatar load uses the name stored in that
		/// user; if the texture is missing the error is printed and the current image stays.
		/// </summary>
		private void btnLogin_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
		{
			User user;
			if (login(txtUsername.Text, txtPassword.Text))
			{
				try { avatar.Image = Content.Load<Texture2D>("Resources/avatar/" + main_game.myUser.Avatar); }
				catch (Exception ex)
				{
					Console.WriteLine(ex.ToString());
				}


				//Send login
				user = main_game.myUser;
				Command login = new Command(CommandCode.Login, user);
				server.hostRequest(login);

				txtPlayerName.Text = user.Username;
				txtUsername.Text = "";
				txtPassword.Text = "";

				// Clearing both fields before the state change means a later return to the login
				// panel starts empty.
				CurrentState = GameState.ChooseServer;
				return;
			}
			else
			{
				Dialog dialog = new Dialog(Manager);
				dialog.Init();
				dialog.Top = 200;
				dialog.Left = 500;
				dialog.Width = 300;
				dialog.Height = 200;
				dialog.Movable = true;
				dialog.StayOnTop = true;
				dialog.Focused = true;
				dialog.Resizable = false;
				dialog.Text = "Login Failed...";
				dialog.Caption.Visible = false;
				dialog.Description.Text = "Wrong Username or Password!";
				dialog.Description.Width = 400;

				Button btnOk = new Button(Manager);
				btnOk.Init();
				dialog.Add(btnOk);
				btnOk.Width = 100;
				btnOk.Height = 40;
				btnOk.Top = 80;
				btnOk.Left = 90;
				btnOk.Text = "OK";
				btnOk.Click += new TomShane.Neoforce.Controls.EventHandler(btnLoginFailedClick);

				Manager.Add(dialog);
				btnOk.Focused = true;
				// The modal dialog blocks the rest of the UI until its OK button runs
				// btnLoginFailedClick.
				dialog.ShowModal();
				dialog.Center();
			}
		}

		/// <summary>
		/// Shared by the login-failure dialog and the room-full dialog. The button's grandparent is
		/// cast to Dialog, which assumes the dialog holds added controls in an inner container, one
		/// level below itself. Both dialogs end by clearing the password and focusing it.
		/// </summary>
		private void btnLoginFailedClick(object sender, TomShane.Neoforce.Controls.EventArgs e)
		{
			Button btn = (Button)sender;
			Dialog dialog = (Dialog)btn.Parent.Parent;
			dialog.Close();
			txtPassword.Text = "";
			txtPassword.Focused = true;
		}

		private void btnRegister_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
		{
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://community.example/register") { UseShellExecute = true });
		}

		/// <summary>
		/// Raises Done_Process to the owner, which decides which screen follows; btnEditDeck_Click
		/// raises the same code.
		/// </summary>
		private void btnOffline_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
		{
			ScreenEvent(this, new SivEventArgs((int)CommandCode.Done_Process));
		}

		/// <summary>
		/// Only sends the request; the occupancy appears later, when the receiver thread handles
		/// the host's CheckRoom reply.
		/// </summary>
		void cbbRoom_ItemIndexChanged(object sender, TomShane.Neoforce.Controls.EventArgs e)
		{
			int roomnum = cbbRoom.ItemIndex;
			try
			{

				server.hostRequest(new Command(CommandCode.CheckRoom, roomnum));
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}


		private void btnOk_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
		{
			// A negative index means no room is selected, for instance right after
			// btnSelectRoom_Click resets the box, so OK does nothing.
			if (cbbRoom.ItemIndex < 0)
				return;
			// Any last reported count of 50 or more blocks entry; with a count of 50 the room-full
			// dialog is shown and the state stays ChooseServer.
			if ((int)lbRoomStatus.Tag >= 50)
			{
				Dialog dialog = new Dialog(Manager);
				dialog.Init();
				dialog.Top = 200;
				dialog.Left = 500;
				dialog.Width = 300;
				dialog.Height = 200;
				dialog.Movable = true;
				dialog.StayOnTop = true;
				dialog.Focused = true;
				dialog.Resizable = false;
				dialog.Text = "Cannot choose this room...";
				dialog.Caption.Visible = false;
				dialog.Description.Text = "This room is full! Please choose another room!";
				dialog.Description.Width = 400;

				Button btnOk = new Button(Manager);
				btnOk.Init();
				dialog.Add(btnOk);
				btnOk.Width = 100;
				btnOk.Height = 40;
				btnOk.Top = 80;
				btnOk.Left = 90;
				btnOk.Text = "OK";
				btnOk.Click += new TomShane.Neoforce.Controls.EventHandler(btnLoginFailedClick);

				Manager.Add(dialog);
				btnOk.Focused = true;
				dialog.ShowModal();
				dialog.Center();
			}
			else
			{
				try
				{
					int roomnum = cbbRoom.ItemIndex;
					// The room index is stored on the local user before the host is told, and the
					// screen moves to Menu even if the send throws.
					main_game.myUser.Room = roomnum;
					server.hostRequest(new Command(CommandCode.Choose_Room, roomnum));
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.ToString());
				}
				CurrentState = GameState.Menu;
			}
		}

		/// <summary>
		/// Logs out locally by dropping main_game.myUser and restoring the default avatar; the host
		/// is not sent any command here.
		/// </summary>
		private void btnBack_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
		{
			CurrentState = GameState.Login;
			main_game.myUser = null;
			txtPlayerName.Text = "";
			avatar.Image = Content.Load<Texture2D>("Resources/avatar/ws-ava");
		}

		/// <summary>
		/// Raises End_Game to the owner; the owning game decides what that code leads to from this
		/// screen.
		/// </summary>
		private void btnStart_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
		{
			ScreenEvent(this, new SivEventArgs((int)CommandCode.End_Game));
		}

		private void btnSelectRoom_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
		{
			// Clearing the selection forces the user to pick a room again before OK has any
			// effect.
			cbbRoom.ItemIndex = -1;
			CurrentState = GameState.ChooseServer;
		}

		private void btnEditDeck_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
		{
			ScreenEvent(this, new SivEventArgs((int)CommandCode.Done_Process));
		}

		private void btnQuit_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
		{
			main_game.Exit();
		}

		private void txtUsername_KeyDown(object sender, TomShane.Neoforce.Controls.KeyEventArgs e)
		{
			// Calls the click handler with null sender and args; btnLogin_Click reads neither, so
			// this is equivalent to pressing the button.
			if (e.Key == Keys.Enter)
				btnLogin_Click(null, null);
		}

		/// <summary>
		/// Opens a modal window and fills it with every avatar texture except the default "ws-ava",
		/// arranged in rows of six.
		/// </summary>
		private void avatar_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
		{
			Window changeAvatar = new Window(Manager);
			changeAvatar.Init();
			Manager.Add(changeAvatar);
			changeAvatar.Width = 700;
			changeAvatar.Height = 500;
			changeAvatar.Resizable = false;
			changeAvatar.Shadow = true;
			changeAvatar.IconVisible = false;
			changeAvatar.Anchor = Anchors.Left | Anchors.Right | Anchors.Top | Anchors.Bottom;
			changeAvatar.Text = "Change Avatar";
			changeAvatar.ShowModal();
			changeAvatar.Center();

			Dictionary<string, Texture2D> theTexture = Content.LoadContent<Texture2D>("Resources/avatar");
			int i = 0;
			foreach (var file in theTexture)
			{
				if (file.Key != "ws-ava")
				{
					// The loop computes x = i mod 6 and y = i / 6; for i = 13 that gives x = 1, y
					// = 2, so the picture lands at Left 120, Top 230.
					int x = i, y = 0;
					while (x > 5)
					{
						x -= 6;
						y++;
					}
					PictureBox newAvatar = new PictureBox(Manager);
					newAvatar.Init();
					newAvatar.Width = 100;
					newAvatar.Height = 100;
					newAvatar.Top = 10 + y * 110;
					// Each cell is 110 px wide for a 100 px image, which leaves a 10 px gap
					// between cells.
					newAvatar.Left = 10 + 110 * x;
					newAvatar.Image = file.Value;
					// The texture key is stored as the control name; avatarChooseClick reads it
					// back to know which avatar was chosen.
					newAvatar.Name = file.Key;
					ToolTip tool = new ToolTip(Manager);
					tool.Init();
					tool.Text = file.Key;
					newAvatar.ToolTip = tool;
					newAvatar.SizeMode = SizeMode.Stretched;
					newAvatar.Click += new TomShane.Neoforce.Controls.EventHandler(avatarChooseClick);
					changeAvatar.Add(newAvatar);
					// The counter advances only for placed images, so skipping "ws-ava" leaves no
					// hole in the grid.
					i++;
				}
			}
		}
		/// <summary>
		/// Applies the chosen avatar in three places: the in-memory user, the on-screen picture and
		/// the matching database row, found by username. With no logged-in user it only closes the
		/// window.
		/// </summary>
		private void avatarChooseClick(object sender, TomShane.Neoforce.Controls.EventArgs e)
		{
			PictureBox chosen = (PictureBox)sender;
			// The same two-level parent walk as in btnLoginFailedClick, here reaching the avatar
			// window from a picture added to it.
			Window changeAvatar = (Window)chosen.Parent.Parent;
			string newAvatar = chosen.Name;
			if (main_game.myUser != null)
			{
				main_game.myUser.Avatar = newAvatar;
				avatar.Image = Content.Load<Texture2D>("Resources/avatar/" + newAvatar);
				ctx = new DataClasses1DataContext(connectionString);
				User user = ctx.Users.SingleOrDefault(x => x.Username == main_game.myUser.Username);
				if (user != null)
				{
					user.Avatar = newAvatar;
					ctx.SubmitChanges();
				}
			}
			changeAvatar.Close();
		}

		public override void Draw(GraphicsDeviceManager graphics, SpriteBatch spriteBatch, GameTime gameTime)
		{
			base.Draw(graphics, spriteBatch, gameTime);
		}

		/// <summary>
		/// Looks up a row matching both username and password. On a match it copies the row's
		/// fields into a new main_game.myUser, along with the machine's public IP. Any exception,
		/// including one from the IP lookup, is printed and leaves the result false.
		/// </summary>
		private bool login(string user, string pass)
		{
			bool isLogin=false;
			try
			{
				User userinfo;
				ctx = new DataClasses1DataContext(connectionString);
				userinfo = ctx.Users.SingleOrDefault(x => x.Username == user && x.Password == pass);
				if (userinfo != null)
				{
					main_game.username = userinfo.Username;
					main_game.myUser = new User();
					main_game.myUser.Username = userinfo.Username;
					main_game.myUser.Password = userinfo.Password;
					// The IP lookup makes a blocking web request on the UI thread, so login waits
					// for that response.
					main_game.myUser.Ip = GetComputer_InternetIP();
					main_game.myUser.Avatar = userinfo.Avatar;
					main_game.myUser.Role = userinfo.Role;
					isLogin= true;
				}
				else
				{
					isLogin= false;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}

			return isLogin;
		}

		/// <summary>
		/// Downloads a small HTML page from an external IP-echo service and removes the fixed
		/// markup around the address, plus any newlines. Anything the page adds beyond that markup
		/// stays in the returned string.
		/// </summary>
		private string GetComputer_InternetIP()
		{
			WebRequest req = WebRequest.Create("http://checkip.dyndns.org");
			WebResponse resp = req.GetResponse();
			StreamReader sr = new StreamReader(resp.GetResponseStream());
			string response = sr.ReadToEnd();
			sr.Close();
			resp.Close();
			string ip = response.Replace("<html><head><title>Current IP Check</title></head><body>Current IP Address: ", "").Replace("</body></html>", "");
			ip = ip.Replace(System.Environment.NewLine, "");
			return ip;
		}

		#region TestKeyboard
		private void LoginScreen_OnKeysDown(Keys[] keys)
		{
			foreach (var key in keys)
			{
				return;
			}
		}
		#endregion
	}
}
