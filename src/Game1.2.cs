using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TomShane.Neoforce.Controls;


namespace WindowsGame1
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        public GraphicsDeviceManager graphics;
        int currentScreenWidth;
        int currentScreenHeight;
        int supportScreenWidth;
        int supportScreenHeight;
        InGameScreen inGameScreen;
        int hasSetupScreen;

        public SpriteBatch spriteBatch;

        // Define the screens we are going to use
        public Screen currentScreen, newScreen;

        /// <summary>
        /// If we are in a transition from one screen to another
        /// </summary>
        public Boolean IsTransitioning = false;

        public KeyboardState keyPressed;

        public KeyboardState previousKeyPressed;

        SpriteFont menuFont;

        Manager manager;

        public static SpriteFont arial11;

        public static SpriteFont arial13;

        public static SpriteFont arial13Bold;

        public static SpriteFont arial16;

        public static SpriteFont arial16Bold;

        public static SpriteFont arial18;

        public static SpriteFont arial24;

        public Manager Manager
        {
            get { return manager; }
            set { manager = value; }
        }

        public KeyboardState KeyPressed
        {
            get { return keyPressed; }
            set { keyPressed = value; }
        }

        // Sever
        public Server server;

        public User myUser;
        
        public Game1()
            : base()
        {
            supportScreenWidth = 1200;
            supportScreenHeight = 700;
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = supportScreenWidth;
            graphics.PreferredBackBufferHeight = supportScreenHeight;
            graphics.DeviceCreated += new EventHandler<System.EventArgs>(graphics_DeviceCreated);
            graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);
            Content.RootDirectory = "Content";
            currentScreenHeight = supportScreenHeight;
            currentScreenWidth = supportScreenWidth;
        }

        private void graphics_DeviceCreated(object sender, System.EventArgs e)
        {
            if (currentScreenWidth != GraphicsDevice.Adapter.CurrentDisplayMode.Width ||
                currentScreenHeight != GraphicsDevice.Adapter.CurrentDisplayMode.Height)
            {
                currentScreenWidth = GraphicsDevice.Adapter.CurrentDisplayMode.Width;
                currentScreenHeight = GraphicsDevice.Adapter.CurrentDisplayMode.Height;
                graphics.PreferredBackBufferWidth = currentScreenWidth;
                graphics.PreferredBackBufferHeight = currentScreenHeight;
                graphics.ApplyChanges();
            }

            Mouse.SetPosition(
                (int)(Convert.ToSingle(GraphicsDevice.PresentationParameters.BackBufferWidth) / Convert.ToSingle(supportScreenWidth) * SpriteMouse.Instance.Position.X),
               (int)(Convert.ToSingle(GraphicsDevice.PresentationParameters.BackBufferHeight) / Convert.ToSingle(supportScreenHeight) * SpriteMouse.Instance.Position.Y));
        }

        private void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            e.GraphicsDeviceInformation.PresentationParameters.IsFullScreen = true;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            server = new Server();
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Microsoft.Xna.Framework.Media.MediaPlayer.Play(Content.Load<Song>("Lewis_Gibson_-_Parra_Quitaigua"));
            MediaPlayer.IsRepeating = true;
            //Setup the manager
            manager = new Manager(this, spriteBatch, "DefaultSkin");
            manager.Initialize();
            manager.CurrentSkin.Controls["Label"].Layers[0].States["Disabled"].FontColor = Color.White;
            arial11 = Content.Load<SpriteFont>("Fonts/Arial11.0");
            arial13 = Content.Load<SpriteFont>("Fonts/Arial13.0");
            arial13Bold = Content.Load<SpriteFont>("Fonts/Arial13.0_Bold");
            arial16 = Content.Load<SpriteFont>("Fonts/Arial16Bold");
            arial16Bold = Content.Load<SpriteFont>("Fonts/Arial16.0_Bold");
            arial18 = Content.Load<SpriteFont>("Fonts/Arial18.0");
            arial24 = Content.Load<SpriteFont>("Fonts/Arial24Bold");
            inGameScreen = new InGameScreen(graphics, this.Content, InGameScreenEvent, this, manager);

            currentScreen = new InGameScreen(graphics, this.Content, InGameScreenEvent, this, manager);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        public void ChangeScreens(string screenName)
        {
            newScreen = (Screen)inGameScreen;
            //Flag that we're transitioning
            IsTransitioning = true;
        }

        /// <summary>
        /// Event handler for all the different screens
        /// </summary>
        /// <param name="command">The command sent by the screen</param>
        public void MenuScreenEvent(Command command)
        {
            if (command.Command_Code.Equals(CommandCode.HostStart))
            {

                myUser = new User(command.Data1, "");
                // Start Listrening
                server.Host(command.Data2);
                command.Command_Description = "svStart";
            }
            if (command.Command_Code.Equals(CommandCode.ClientStart))
            {

                myUser = new User(command.Data1, "");
                // Start Listrening
                server.Client(command.Data2, command.Data3);
                command.Command_Description = "clStart";
                ChangeScreens("InGameScreen");
            }
        }

        public void OpeningScreenEvent(Command command)
        {
            if (command.Command_Code.Equals(CommandCode.OpeningScreen))
            {
                ChangeScreens("MenuScreen");
            }
        }

        public void InGameScreenEvent(Command command)
        {
            if (command.Command_Code.Equals(CommandCode.Disconnect))
            {
                server.hostRequest(new Command( CommandCode.Disconnect));
                ChangeScreens("MenuScreen");
            }
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {

            SpriteMouse.Instance.Update();

             //Tell the current screen to check for input
            currentScreen.CheckInput();
            if (currentScreen.currentPhase == Screen.Phase.Transitioning)
            {
                if (newScreen.currentPhase == Screen.Phase.Transitioning)
                {
                    // Screens are Transitioning...
                    newScreen.Update(gameTime);
                    currentScreen.Update(gameTime);
                    if (newScreen.Transition(true) && currentScreen.Transition(false))
                    {
                        // And the new Screen is ready, meaning we can change screens!
                        currentScreen = newScreen;
                        IsTransitioning = false;
                    }
                }
            }
            if (currentScreen.currentPhase == Screen.Phase.Running)
            {

                // call the current screen's update function
                // once we change screens, the current screen will become the new screen
                currentScreen.Update(gameTime);

            }
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {


            GraphicsDevice.Clear(Color.White);

            // Calculate the current resolution which the game is being played at.
            currentScreenWidth = GraphicsDevice.PresentationParameters.BackBufferWidth;
            currentScreenHeight = GraphicsDevice.PresentationParameters.BackBufferHeight;

            // Calculate the scale ratio which we need to multiply all sprite.
            // Note: For this ratio to work as expected the width and height of the resolution
            // that you are designing for must have the same proportion (aspect ratio) as the current resolution.
            float ratioX = Convert.ToSingle(currentScreenWidth) / Convert.ToSingle(supportScreenWidth);
            float ratioY = Convert.ToSingle(currentScreenHeight) / Convert.ToSingle(supportScreenHeight);

            // Begin the sprite batch using the scale transform matrix we've created.
            spriteBatch.Begin(SpriteSortMode.FrontToBack,
                              BlendState.AlphaBlend,
                              null,
                              null,
                              null,
                              null,
                              Matrix.CreateScale(ratioX, ratioY, 1));
            currentScreen.Draw(graphics, spriteBatch, gameTime);

            // If we are transitioning screens, we draw the new screen ontop of the old one.
            if (IsTransitioning)
            {
                newScreen.Draw(graphics, spriteBatch, gameTime);
            }

            spriteBatch.End();
        }
    }
}
