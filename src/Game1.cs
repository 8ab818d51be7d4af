/*
 * Runs the game's main loop. Initialize sets up a non-fullscreen window and the input dispatchers,
 * and LoadContent loads fonts, textures and looping music, builds the four screens and starts at
 * the login screen. Each Update takes fresh mouse and keyboard snapshots into current/last pairs.
 * A multicast delegate of dispatchers then compares the two snapshots and forwards edge and level
 * events to the screen in mCurrentScreen, before that screen's own Update runs. Screens report
 * back through callbacks carrying a command code, and those callbacks end one screen and start the
 * next, so mCurrentScreen decides where all input, updates and drawing go. Helpers also cover NAT
 * port mapping, local IPv4 lookup and an update check that launches an external updater process.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using System.Reflection;
using TomShane.Neoforce.Controls;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Net;
using Newtonsoft.Json;
using Mono.Nat;
using System.Xml;
using System.Diagnostics;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using ButtonState = Microsoft.Xna.Framework.Input.ButtonState;
using Label = TomShane.Neoforce.Controls.Label;

namespace WindowsGame1
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Milliseconds within which a new left press counts as a double click rather than a single
        /// click; Update compares it against ClickTimer.
        /// </summary>
        public const double TimerDelay = 300;
        public const string updaterPrefix = "M1234_";

        public GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;
        /// <summary>
        /// Previous frame's mouse snapshot; every edge test compares it with mouse_state, so both
        /// are refreshed together in update_input_state.
        /// </summary>
        public MouseState last_mouse_state;
        public MouseState mouse_state;
        /// <summary>
        /// Copy of the current pointer position, used by the hit-test helpers below.
        /// </summary>
        public Point mouse_pos;
        public KeyboardState last_keyboard_state;
        public KeyboardState keyboard_state;

        public User myUser;
        public string username = "";
        public string oppIP = "";
        /// <summary>
        /// Used as both the external and internal port in the NAT mappings made in DeviceFound and
        /// removed in DeviceLost.
        /// </summary>
        public int mainPort = 43000;
        public InGameScreen mInGameScreen;
        public DeckEditScreen mDeckEditScreen;
        public LobbyScreen mLobbyScreen;
        public LoginScreen mLoginScreen;
        /// <summary>
        /// Receives every dispatched input event plus Update and Draw; only the screen event
        /// callbacks switch it.
        /// </summary>
        public Screen mCurrentScreen;

        public ServerConnect server;

        /// <summary>
        /// Used for the back buffer size in Initialize and as the bounds for mouse enter, leave and
        /// hover; ApplyChanges is only called in Initialize, so later edits here do not resize the
        /// back buffer.
        /// </summary>
        public int window_width = 1290;
        public int window_height = 730;

        public Song Background_Music;

        /// <summary>
        /// A 1x1 opaque white pixel built in LoadContent; a sprite batch can stretch and tint it to
        /// fill rectangles of any colour.
        /// </summary>
        public static Texture2D whiteTexture;
        /// <summary>
        /// A 1x1 fully transparent pixel, also built in code rather than loaded as content.
        /// </summary>
        public static Texture2D zeroTexture;

        public static Texture2D transparentTextBox;
        public static Texture2D transparentTexture;
        public static Texture2D whiteTextbox;
        public static Texture2D highlightedTextbox;
        public static Texture2D caret;
        public static Texture2D scrollbarBackground;
        public static Texture2D scrollbar;

        public static SpriteFont font;
        public static SpriteFont arial14Bold;
        public static SpriteFont arial14Regular;
        public static SpriteFont arial12Bold;
        public static SpriteFont arial13Bold;
        public static SpriteFont tahoma12Bold;
        public static SpriteFont gautami12Regular;
        public static SpriteFont gautami14Bold;

        /// <summary>
        /// Milliseconds since the last press handled as a single click; it grows every Update and
        /// is reset only in the single-click branch.
        /// </summary>
        public double ClickTimer = 0;


        private Manager manager;
         
        /// <summary>
        /// LoadContent first assigns the manager it builds, then replaces it with the login
        /// screen's Manager.
        /// </summary>
        public virtual Manager Manager { get { return manager; } set { manager = value; } }

        private Texture2D backgroundImage;

        public virtual Texture2D BackgroundImage
        {
            get
            {
                return backgroundImage;
            }
            set
            {
                backgroundImage = value;
            }
        }

        /// <summary>
        /// Filled in Initialize and invoked once per Update; a multicast delegate calls its targets
        /// in the order they were added.
        /// </summary>
        public EventRaiserDelegate Event_Raiser_Delegate;

        /// <summary>
        /// Win32 MessageBox import, so it only works on Windows; the return value is the id of the
        /// button the user pressed.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        //Mouse Click
        private void On_Click_Dispatcher()
        {
            // Only the frame where the left button goes from released to pressed counts, so
            // holding the button raises one click, not one per frame.
            if (last_mouse_state.LeftButton == ButtonState.Released && mouse_state.LeftButton == ButtonState.Pressed)
                if (mCurrentScreen.OnClick != null)
                    mCurrentScreen.OnClick(mouse_state, last_mouse_state);
        }

        //Mouse Double Click
        private void On_Double_Click_Dispatcher()
        {
        }

        /// <summary>
        /// Raises OnMouseUp only on the single frame where the left button goes from pressed to
        /// released.
        /// </summary>
        private void On_Mouse_Up_Dispatcher()
        { 
            if (last_mouse_state.LeftButton == ButtonState.Pressed && mouse_state.LeftButton == ButtonState.Released)
                if (mCurrentScreen.OnMouseUp != null)
                    mCurrentScreen.OnMouseUp(mouse_state, last_mouse_state);
        }

        private void On_Mouse_Down_Dispatcher()
        {
            // Level-triggered: fires on every frame the button is held, unlike click and up, which
            // fire once per transition.
            if (mouse_state.LeftButton == ButtonState.Pressed)
                if (mCurrentScreen.OnMouseDown != null)
                    mCurrentScreen.OnMouseDown(mouse_state, last_mouse_state);
        }

        /// <summary>
        /// Right-button versions of click, up and down follow, with the same edge and level rules
        /// applied to RightButton.
        /// </summary>
        private void On_Right_Mouse_Click_Dispatcher()
        {
            if (last_mouse_state.RightButton == ButtonState.Released && mouse_state.RightButton == ButtonState.Pressed)
                if (mCurrentScreen.OnRightMouseClick != null)
                    mCurrentScreen.OnRightMouseClick(mouse_state, last_mouse_state);
        }

        private void On_Right_Mouse_Up_Dispatcher()
        {
            if (last_mouse_state.RightButton == ButtonState.Pressed && mouse_state.RightButton == ButtonState.Released)
                if (mCurrentScreen.OnRightMouseUp != null)
                    mCurrentScreen.OnRightMouseUp(mouse_state, last_mouse_state);
        }

        private void On_Right_Mouse_Down_Dispatcher()
        {
            if (mouse_state.RightButton == ButtonState.Pressed)
                if (mCurrentScreen.OnRightMouseDown != null)
                    mCurrentScreen.OnRightMouseDown(mouse_state, last_mouse_state);
        }

        /// <summary>
        /// Middle-button versions of click, up and down, with the same edge and level rules applied
        /// to MiddleButton.
        /// </summary>
        private void On_Middle_Mouse_Click_Dispatcher()
        {
            if (last_mouse_state.MiddleButton == ButtonState.Released && mouse_state.MiddleButton == ButtonState.Pressed)
                if (mCurrentScreen.OnMiddleMouseClick != null)
                    mCurrentScreen.OnMiddleMouseClick(mouse_state, last_mouse_state);
        }

        private void On_Middle_Mouse_Up_Dispatcher()
        {
            if (last_mouse_state.MiddleButton == ButtonState.Pressed && mouse_state.MiddleButton == ButtonState.Released)
                if (mCurrentScreen.OnMiddleMouseUp != null)
                    mCurrentScreen.OnMiddleMouseUp(mouse_state, last_mouse_state);
        }

        private void On_Middle_Mouse_Down_Dispatcher()
        {
            if (mouse_state.MiddleButton == ButtonState.Pressed)
                if (mCurrentScreen.OnMiddleMouseDown != null)
                    mCurrentScreen.OnMiddleMouseDown(mouse_state, last_mouse_state);
        }

        private void On_Mouse_Scroll_Dispatcher()
        {
            // ScrollWheelValue is a running total, so the per-frame amount is the difference; for
            // example, last 240 and now 360 passes 120 to the screen.
            int scroll_amount = mouse_state.ScrollWheelValue - last_mouse_state.ScrollWheelValue;
            if (scroll_amount != 0)
                if (mCurrentScreen.OnMouseScroll != null)
                    mCurrentScreen.OnMouseScroll(scroll_amount);
        }

        private void On_Mouse_Move_Dispatcher()
        {
            // Move, enter and leave are all evaluated only when the position changed, so a still
            // pointer raises none of them.
            if (mouse_state.X != last_mouse_state.X || mouse_state.Y != last_mouse_state.Y)
            {
                if (mCurrentScreen.OnMouseMove != null)
                    mCurrentScreen.OnMouseMove(mouse_state, last_mouse_state);

                Rectangle screenRect = new Rectangle(0, 0, window_width, window_height);

                // Enter means the last position was outside the window rectangle and the new one
                // inside; moving from (1300, 50) to (1280, 50) raises OnMouseEnter.
                // Rectangle.Contains includes the left and top edges but excludes the right and
                // bottom, so x = 1290 counts as outside.
                if (!screenRect.Contains(new Point(last_mouse_state.X, last_mouse_state.Y))
                    && screenRect.Contains(new Point(mouse_state.X, mouse_state.Y)))
                {
                    if (mCurrentScreen.OnMouseEnter != null)
                        mCurrentScreen.OnMouseEnter(mouse_state, last_mouse_state);
                }
                else if (!screenRect.Contains(new Point(mouse_state.X, mouse_state.Y))
                    && screenRect.Contains(new Point(last_mouse_state.X, last_mouse_state.Y)))
                {
                    if (mCurrentScreen.OnMouseLeave != null)
                        mCurrentScreen.OnMouseLeave(mouse_state, last_mouse_state);
                }
            }
        }

        /// <summary>
        /// Fires on every frame the pointer lies inside the window bounds, whether it moved or not.
        /// </summary>
        private void On_Mouse_Hover_Dispatcher()
        {
            Rectangle screenRect = new Rectangle(0, 0, window_width, window_height);

            if (screenRect.Contains(new Point(mouse_state.X, mouse_state.Y)))
                if (mCurrentScreen.OnMouseHover != null)
                    mCurrentScreen.OnMouseHover(mouse_state, last_mouse_state);
        }

        private void On_Keys_Pressed_Dispatcher()
        {
            // Level-triggered: passes all keys currently held, on every frame at least one is
            // down.
            Keys[] pressedKeys = keyboard_state.GetPressedKeys();
            if (pressedKeys.Length > 0)
                if (mCurrentScreen.OnKeysPress != null)
                    mCurrentScreen.OnKeysPress(pressedKeys);
        }

        private void On_Keys_Down_Dispatcher()
        {
            // Except is a set difference over distinct keys: with last {A} and now {A, B}, only B
            // is reported, so a held key raises OnKeysDown just on its first frame.
            IEnumerable<Keys> justDownKeys = keyboard_state.GetPressedKeys().Except(last_keyboard_state.GetPressedKeys());

            if (justDownKeys.Count() > 0)
                if (mCurrentScreen.OnKeysDown != null)
                    mCurrentScreen.OnKeysDown(justDownKeys.ToArray());
        }

        private void On_Keys_Up_Dispatcher()
        {
            // The reverse difference: with last {A, B} and now {B}, A is reported as released.
            IEnumerable<Keys> justUpKeys = last_keyboard_state.GetPressedKeys().Except(keyboard_state.GetPressedKeys());

            if (justUpKeys.Count() > 0)
                if (mCurrentScreen.OnKeysUp != null)
                    mCurrentScreen.OnKeysUp(justUpKeys.ToArray());
        }

        #region Constructor
        public Game1()
        {
            // The GraphicsDeviceManager has to exist when the game starts up, so it is created in
            // the constructor; Initialize sets its preferred back-buffer settings later.
            graphics = new GraphicsDeviceManager(this);
            // Relative names passed to Content.Load, such as Resources/font/Arial_12_Bold, resolve
            // under this folder.
            Content.RootDirectory = "Content";
        }

        #endregion

        /// <summary>
        /// Must run exactly once per frame, before the dispatchers: it moves current into last,
        /// then reads fresh state. Calling it twice in one frame would make both snapshots equal
        /// and lose every press and release edge.
        /// </summary>
        public void update_input_state()
        {
            last_mouse_state = mouse_state;
            mouse_state = Mouse.GetState();
            mouse_pos = new Point(mouse_state.X, mouse_state.Y);

            last_keyboard_state = keyboard_state;
            keyboard_state = Keyboard.GetState();

        }

        /// <summary>
        /// True only on the frame the left button goes down while the pointer is inside rec.
        /// </summary>
        public bool left_mouse_click(Rectangle rec)
        {
            if (last_mouse_state.LeftButton == ButtonState.Released && mouse_state.LeftButton == ButtonState.Pressed
                && rec.Contains(mouse_pos))
                return true;
            else return false;
        }

        public bool left_mouse_click(RectangleF rec)
        {
            if (last_mouse_state.LeftButton == ButtonState.Released && mouse_state.LeftButton == ButtonState.Pressed
                && rec.Contains(mouse_pos))
                return true;
            else return false;
        }

        /// <summary>
        /// The position is tested only on the release frame, so a press that began outside rec
        /// still counts if the button is let go inside it.
        /// </summary>
        public bool left_mouse_release(Rectangle rec)
        {
            if (last_mouse_state.LeftButton == ButtonState.Pressed && mouse_state.LeftButton == ButtonState.Released
                && rec.Contains(mouse_pos))
                return true;
            else return false;
        }

        public bool left_mouse_release(RectangleF rec)
        {
            if (last_mouse_state.LeftButton == ButtonState.Pressed && mouse_state.LeftButton == ButtonState.Released
                && rec.Contains(mouse_pos))
                return true;
            else return false;
        }

        /// <summary>
        /// Pure position test; button state is ignored.
        /// </summary>
        public bool mouse_hover(Rectangle rec)
        {
            if (rec.Contains(mouse_pos))
                return true;
            else return false;
        }

        public bool mouse_hover(RectangleF rec)
        {
            if (rec.Contains(mouse_pos))
                return true;
            else return false;
        }

        /// <summary>
        /// True only on the frame the key goes from up to down, not while it stays held.
        /// </summary>
        public bool key_press(Keys key)
        {
            if (last_keyboard_state.IsKeyUp(key) && keyboard_state.IsKeyDown(key))
                return true;
            else return false;
        }

        /// <summary>
        /// Time accumulated toward the one-second window that Update uses to compute frameRate.
        /// </summary>
        private TimeSpan elapsedTime = TimeSpan.Zero;
        private Label test;
        /// <summary>
        /// Frames drawn during the last full second; frameCounter counts Draw calls toward the next
        /// value.
        /// </summary>
        private int frameRate = 0;
        private int frameCounter = 0;

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {


            graphics.PreferredBackBufferHeight = window_height;
            graphics.PreferredBackBufferWidth = window_width;
            graphics.PreferredBackBufferFormat = SurfaceFormat.Color;
            graphics.IsFullScreen = false;
            graphics.PreferMultiSampling = false;
            // With vsync off and IsFixedTimeStep false below, frames are not held to the display's
            // refresh rate.
            graphics.SynchronizeWithVerticalRetrace = false;
            // Commits the preferred back-buffer settings set above.
            graphics.ApplyChanges();

            IsMouseVisible = true;
            IsFixedTimeStep = false;

            double desiredFrameRate = 120.000;
            // A TimeSpan tick is 100 ns, so one second is 1E7 ticks; 1E7 / 120 = 83333.33,
            // truncated to 83333 ticks, about 8.33 ms.
            long ticks = (long)(1E7 * (1.0 / desiredFrameRate));

            // TargetElapsedTime paces Update only under a fixed time step.
            TargetElapsedTime = new TimeSpan(ticks);

            // Dispatchers run in this order each frame, so mouse button handlers run before
            // scroll, move, hover and key handlers. Left click and double click are raised from
            // Update after this delegate.
            Event_Raiser_Delegate += On_Mouse_Up_Dispatcher;
            Event_Raiser_Delegate += On_Mouse_Down_Dispatcher;
            Event_Raiser_Delegate += On_Right_Mouse_Click_Dispatcher;
            Event_Raiser_Delegate += On_Right_Mouse_Up_Dispatcher;
            Event_Raiser_Delegate += On_Right_Mouse_Down_Dispatcher;
            Event_Raiser_Delegate += On_Middle_Mouse_Click_Dispatcher;
            Event_Raiser_Delegate += On_Middle_Mouse_Up_Dispatcher;
            Event_Raiser_Delegate += On_Middle_Mouse_Down_Dispatcher;
            Event_Raiser_Delegate += On_Mouse_Scroll_Dispatcher;
            Event_Raiser_Delegate += On_Mouse_Move_Dispatcher;
            Event_Raiser_Delegate += On_Mouse_Hover_Dispatcher;
            Event_Raiser_Delegate += On_Keys_Pressed_Dispatcher;
            Event_Raiser_Delegate += On_Keys_Down_Dispatcher;
            Event_Raiser_Delegate += On_Keys_Up_Dispatcher;

            // base.Initialize calls LoadContent, so the manager, the screens and mCurrentScreen
            // exist only after this returns.
            base.Initialize();


        }


        /// <summary>
        /// Creates the render target.
        /// </summary>
        /// <returns>The created render target.</returns>
        protected virtual RenderTarget2D CreateRenderTarget()
        {
            // Virtual so a subclass can supply its own target; LoadContent calls it after
            // manager.Initialize because automatic creation is switched off.
            return manager.CreateRenderTarget();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Builds the Neoforce controls manager with the skin named Default.
            manager = new Manager(this, graphics, "Default");
            // Turned off so the render target is assigned by hand through CreateRenderTarget a few
            // lines below.
            manager.AutoCreateRenderTarget = false;
            manager.TargetFrames = 60;
            manager.Initialize();
            Manager.RenderTarget = CreateRenderTarget();
            // Scale factors are screen size divided by target size, e.g. 1290 / 645 = 2.0 if the
            // target were half as wide; equal sizes give 1.0.
            Manager.Input.InputOffset = new InputOffset(0, 0, (float)Manager.ScreenWidth / Manager.TargetWidth, (float)Manager.ScreenHeight / Manager.TargetHeight);

            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            //This is the main font
            font = Content.Load<SpriteFont>("Resources/font/Arial_12_Bold");
            // Loads the same asset as font above.
            arial12Bold = Content.Load<SpriteFont>("Resources/font/Arial_12_Bold");
            arial13Bold = Content.Load<SpriteFont>("Resources/font/Arial_13_Bold");
            arial14Bold = Content.Load<SpriteFont>("Resources/font/Arial_14_Bold");
            arial14Regular = Content.Load<SpriteFont>("Resources/font/Arial_14_Regular");
            tahoma12Bold = Content.Load<SpriteFont>("Resources/font/Tahoma_12_Bold");
            gautami12Regular = Content.Load<SpriteFont>("Resources/font/Gautami_12_Regular");
            gautami14Bold = Content.Load<SpriteFont>("Resources/font/Gautami_14_Bold");


            // Built in code, so it needs no content file.
            whiteTexture = new Texture2D(graphics.GraphicsDevice, 1, 1);
            whiteTexture.SetData<Color>(new Color[] { Color.White });

            zeroTexture = new Texture2D(graphics.GraphicsDevice, 1, 1);
            zeroTexture.SetData<Color>(new Color[] { Color.Transparent });

            whiteTextbox = Content.Load<Texture2D>("Resources/graphic/white_textbox");
            transparentTextBox = Content.Load<Texture2D>("Resources/graphic/textbox");
            highlightedTextbox = Content.Load<Texture2D>("Resources/graphic/Highlighted_textbox");
            caret = Content.Load<Texture2D>("Resources/graphic/caret");
            scrollbarBackground = Content.Load<Texture2D>("Resources/graphic/ScrollbarBackground");
            scrollbar = Content.Load<Texture2D>("Resources/graphic/Scrollbar");

            // IsRepeating, set just after Play, makes the song loop for the rest of the session.
            Background_Music = Content.Load<Song>("Lewis_Gibson_-_Parra_Quitaigua");
            MediaPlayer.Play(Background_Music);
            MediaPlayer.IsRepeating = true;

            // OnExiting later closes this connection.
            server = new ServerConnect();
            // Each screen receives the callback it raises to ask for a screen change.
            mInGameScreen = new InGameScreen(graphics, Content, InGameEvent, this, Manager);
            mDeckEditScreen = new DeckEditScreen(graphics, Content, DeckEditScreenEvent, this, Manager);


            mLobbyScreen = new LobbyScreen(graphics, Content, LobbyScreenEvent, this, Manager);

            mLoginScreen = new LoginScreen(graphics, Content, LoginScreenEvent, this, Manager);
            // The login screen comes first; the screen callbacks move play on from here.
            mCurrentScreen = mLoginScreen;
            // The game's Manager property now refers to the login screen's manager.
            Manager = mCurrentScreen.Manager;
            mCurrentScreen.Start(new Command(CommandCode.Start_Game));

        }

        /// <summary>
        /// When the deck editor reports End_Game, control returns to the login screen; other codes
        /// are ignored.
        /// </summary>
        public void DeckEditScreenEvent(Object obj, SivEventArgs e)
        {
            if (e.Command_code == (int)CommandCode.End_Game)
            {
                mCurrentScreen = mLoginScreen;
                mCurrentScreen.Start(new Command(CommandCode.Start_Game));
            }
        }

        /// <summary>
        /// In-game events trigger no screen change; every code is ignored.
        /// </summary>
        public void InGameEvent(Object obj, SivEventArgs e)
        {
        }

        public void LobbyScreenEvent(Object obj, SivEventArgs e)
        {
            // End_Game ends the current screen and returns to the login screen.
            if (e.Command_code == (int)CommandCode.End_Game)
            {
                mCurrentScreen.End(new Command(CommandCode.Start_Game));
                mCurrentScreen = mLoginScreen;
                mCurrentScreen.Start(new Command(CommandCode.Start_Game));
            }

            // Done_Process moves on to the game. e.Data must be a string opponent name, because
            // the cast throws on any other type.
            if (e.Command_code == (int)CommandCode.Done_Process)
            {
                string player_name = (string)e.Data;
                String player_deck = mLobbyScreen.deckName;
                mInGameScreen.oppName = player_name;
                // mCurrentScreen is switched before End is called, so the lobby is ended through
                // mLobbyScreen rather than mCurrentScreen.
                mCurrentScreen = mInGameScreen;
                mLobbyScreen.End(new Command(CommandCode.Start_Game));
                // The start command carries the opponent name and the deck name chosen in the
                // lobby.
                mInGameScreen.Start(new Command(CommandCode.Start_Game, player_name, player_deck));
            }
        }

        public void LoginScreenEvent(Object obj, SivEventArgs e)
        {
            // End_Game moves from login to the lobby; the return skips the Done_Process check.
            if (e.Command_code == (int)CommandCode.End_Game)
            {
                mCurrentScreen.End(new Command(CommandCode.Start_Game));
                mCurrentScreen = mLobbyScreen;
                mCurrentScreen.Start(new Command(CommandCode.Start_Game));
                return;
            }
            // Done_Process moves from login to the deck editor.
            if (e.Command_code == (int)CommandCode.Done_Process)
            {
                mCurrentScreen = mDeckEditScreen;
                mLoginScreen.End(new Command(CommandCode.Start_Game));
                mCurrentScreen.Start(new Command(CommandCode.Start_Game));
            }
        }

        /// <summary>
        /// Returns the first IPv4 address found by a DNS lookup of this machine's own name. If
        /// there is none, FirstOrDefault yields null and ToString throws NullReferenceException.
        /// </summary>
        public static string getLocalIP()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            return host.AddressList.FirstOrDefault(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToString();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// The handler is attached before discovery starts so devices found right away still
        /// receive the mappings from DeviceFound.
        /// </summary>
        public void PortForward()
        {
            NatUtility.DeviceFound += DeviceFound;
            NatUtility.StartDiscovery();
        }

        public void CheckUpdate()
        {

            // The running assembly's version, compared below with the version read from the
            // downloaded file.
            string currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            try
            {
                string versionURL = "https://updates.example/trunk/version.xml";
                string updateURL = "https://updates.example/trunk/Update.exe";
                string downloadURL = "https://updates.example/trunk/Client.exe";

                WebClient webClient = new WebClient(); // Used to download the updates

                // DownloadFile blocks until done and overwrites any version.xml already in the
                // base directory.
                webClient.DownloadFile(versionURL, @"" + AppContext.BaseDirectory + "\\version.xml"); // Gets and downloads the version file

                var xmlreader = new XmlTextReader(AppContext.BaseDirectory + "\\version.xml");
                // A null resolver stops the reader from fetching external DTDs or entities named
                // in the file.
                xmlreader.XmlResolver = null;
                var xmldoc = new XmlDocument();
                xmldoc.Load(xmlreader);
                xmlreader.Close();
                var versionInfoNode = xmldoc.GetElementsByTagName("version");
                var fileInfoNode = xmldoc.GetElementsByTagName("file");
                var linkInfoNode = xmldoc.GetElementsByTagName("link");
                var updateVersionInfoNode = xmldoc.GetElementsByTagName("update-version");
                var updateFileInfoNode = xmldoc.GetElementsByTagName("update-file");
                var updateLinkInfoNode = xmldoc.GetElementsByTagName("update-link");

                // Only the first element of each name is read. A missing element makes [0] return
                // null, InnerText then throws, and the catch below handles it.
                string versionInfo = versionInfoNode[0].InnerText;
                string fileInfo = fileInfoNode[0].InnerText;
                string linkInfo = linkInfoNode[0].InnerText;
                string updateVersionInfo = updateVersionInfoNode[0].InnerText;
                string updateFileInfo = updateFileInfoNode[0].InnerText;
                string updateLinkInfo = updateLinkInfoNode[0].InnerText;

                // Check to see if the updater itself needs an update
                FileVersionInfo updaterInfo = FileVersionInfo.GetVersionInfo(AppContext.BaseDirectory + "/Update.exe");
                // Parsed by Version below; a null or non-numeric value throws and ends in the
                // catch.
                string updaterVersion = updaterInfo.ProductVersion;

                // The comparison gives 1 when the remote version is higher: 1.3 against 1.2 gives
                // 1 and downloads the updater, while equal gives 0 and older gives -1, both of
                // which leave the updater alone.
                int updateResult = new Version(updateVersionInfo).CompareTo(new Version(updaterVersion));
                if (updateResult == 1)
                {
                    // The updater is replaced before the client check, so installUpdateRestart
                    // launches the newer updater.
                    webClient.DownloadFile(updateURL, @"" + AppContext.BaseDirectory + "\\Update.exe");
                }

                // Same comparison for the client: 1 only when the remote version is higher than
                // the running one.
                int result = new Version(versionInfo).CompareTo(new Version(currentVersion));

                if (result == 1)
                {
                    // The folder argument begins with a double quote and ends with a backslash,
                    // and is passed as given. CheckUpdate does not wait for the updater or exit
                    // the game itself.
                    installUpdateRestart(downloadURL, fileInfo,
                        "\"" + AppContext.BaseDirectory + @"\", processToEnd, postProcess, "Updated", updater);
                }
            }
            catch (Exception e)
            {
                // Any failure here, whether network, XML, version format or file access, is only
                // written to the console, and the game carries on.
                Console.WriteLine(e.Message);
            }

        }

        /// <summary>
        /// Builds a pipe-separated argument string of alternating keys and values and starts the
        /// updater with it.
        /// </summary>
        public static void installUpdateRestart(string downloadsURL, string filename, string destinationFolder, string processToEnd, string postProcess, string startupCommand, string updater)
        {
            string cmdLn = "";
            // Each key sits between pipes and is followed by its value: filename a.exe and command
            // Updated give "|downloadFile|a.exe|URL|...|command| / Updated".
            cmdLn += "|downloadFile|" + filename;
            cmdLn += "|URL|" + downloadsURL;
            cmdLn += "|destinationFolder|" + destinationFolder;
            cmdLn += "|processToEnd|" + processToEnd;
            cmdLn += "|postProcess|" + postProcess;
            cmdLn += "|command| / " + startupCommand;

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = updater;
            startInfo.Arguments = cmdLn;
            // Starts the process and returns at once without waiting for it.
            Process.Start(startInfo);
        }

        /// <summary>
        /// Removes only the TCP mapping on mainPort for the lost device.
        /// </summary>
        private void DeviceLost(object sender, DeviceEventArgs e)
        {
            INatDevice device = e.Device;

            device.DeletePortMapAsync(
                new Mapping(Protocol.Tcp, mainPort, mainPort));

        }

        /// <summary>
        /// Static initializers run in the order written, so processToEnd is set before postProcess
        /// concatenates it.
        /// </summary>
        private static string processToEnd = "WSOnline";
        private static string postProcess = AppContext.BaseDirectory + @"\" + processToEnd + ".exe";
        /// <summary>
        /// Same path that CheckUpdate downloads a newer updater into, so the launch picks up that
        /// file.
        /// </summary>
        public static string updater = AppContext.BaseDirectory + "\\Update.exe";

        private void DeviceFound(object sender, DeviceEventArgs e)
        {

            INatDevice device = e.Device;

            // The same port on both sides, mapped for TCP and UDP alike.
            Mapping tcpMapping = new Mapping(Protocol.Tcp, mainPort, mainPort, 0, "WS Battle");
            Mapping udpMapping = new Mapping(Protocol.Udp, mainPort, mainPort, 0, "WS Battle");

            device.CreatePortMapAsync(tcpMapping);
            device.CreatePortMapAsync(udpMapping);

        }

        /// <summary>
        /// Ends the active screen and closes the server connection before the base exit handling
        /// runs.
        /// </summary>
        protected override void OnExiting(object sender, System.EventArgs args)
        {
            mCurrentScreen.End(new Command());
            server.closeConnection();
            base.OnExiting(sender, args);
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Accumulates real frame time toward the one-second FPS window.
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                // Subtracting instead of zeroing keeps the overshoot: 1.016 s leaves 0.016 s
                // toward the next second.
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }

            // Snapshots have to be refreshed before the dispatchers compare them.
            update_input_state();
            Event_Raiser_Delegate();
            key_press(Keys.OemTilde);

            // ClickTimer grows by this frame's milliseconds.
            ClickTimer += gameTime.ElapsedGameTime.TotalMilliseconds;

            if (last_mouse_state.LeftButton == ButtonState.Released && mouse_state.LeftButton == ButtonState.Pressed)
            {
                // Trace: a press at 1000 ms since the last click is single (OnClick, timer reset
                // to 0); a press 200 ms later is under 300, so OnDoubleClick; the timer was not
                // reset, so a press 250 ms after that, 450 ms in total, is single again.
                if (ClickTimer < TimerDelay)
                {
                    if (mCurrentScreen.OnDoubleClick != null)
                        mCurrentScreen.OnDoubleClick(mouse_state, last_mouse_state);
                }
                else
                {
                    mCurrentScreen.OnClick(mouse_state, last_mouse_state);
                    ClickTimer = 0;
                }
            }

            // The screen updates after the input events, so it sees any state those handlers
            // changed.
            mCurrentScreen.Update(gameTime);

            // Shows the draw count from the last complete second.
            Window.Title = "WS Battle - FPS: " + frameRate;

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // base.Draw runs first, then the current screen draws over it; every call adds one
            // frame to frameCounter.
            base.Draw(gameTime);
            frameCounter++;
            mCurrentScreen.Draw(graphics, spriteBatch, gameTime);
        }
    }
}
