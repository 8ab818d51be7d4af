/*
 * Runs the in-game table screen for a two-player card game. The constructor lays out zone images,
 * count labels, power spin boxes, a card-detail panel and chat and log tabs. Start loads and
 * shuffles the local deck from a binary file, sends it to the server and starts a background
 * thread that polls server replies; the Synchronize_Deck reply triggers a Get_Game_Info request,
 * whose reply supplies the Game from which both players are read and both decks are built as
 * CardForm stacks. Player actions arrive through per-card context menus, a deck double-click and
 * stage-slot clicks, and they move CardForm objects between parallel lists (deck, hand, clock,
 * stock, waiting room, memory) and single-card Image slots whose Value holds the card (stage,
 * climax, level). Each Update rewrites the count labels from those lists, and End stops the
 * polling loop and drops the server and user references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TomShane.Neoforce.Controls;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.IO;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;

namespace WindowsGame1
{
    public class InGameScreen : Screen
    {
        // Constants representing the size of the unscaled card
        int cardMiniWidth = 60;

        /// <summary>
        /// Card height paired with the 60-pixel width; stage slots use it for both sides so a card
        /// turned sideways still fits, and the power spin boxes take it as their width.
        /// </summary>
        int cardMiniHeight = 86;

        /// <summary>
        /// Keyboard menu whose third item text ContextMenu_Item_Selected toggles between "Pause"
        /// and "Resume".
        /// </summary>
        private Menu ContextMenu;

        public bool isHost = false;

        /// <summary>
        /// Opponent account row, looked up by oppName in Start and cleared in End.
        /// </summary>
        private User opp;

        /// <summary>
        /// Local account taken from main_game in Start and cleared in End.
        /// </summary>
        private User me;

        /// <summary>
        /// Must be set before Start, since it keys both the database lookup there and the player
        /// lookup in the Get_Game_Info reply.
        /// </summary>
        public string oppName;

        // Igame field
        Game game;

        /// <summary>
        /// Filled from the server's Game object, keyed by the local username.
        /// </summary>
        Player myPlayer;
        /// <summary>
        /// Keyed by oppName; its DeckList is what LoadDeckOpp turns into face-down forms.
        /// </summary>
        Player oppPlayer;

        // Connect to Database server
        string connectionString = Environment.GetEnvironmentVariable("DB_CONNECTION");
        // Reference to LINQ to SQL Datacontext
        DataClasses1DataContext ctx;

        // Card
        List<Card> listCard = new List<Card>();

        // Two deck of client's and server's
        public List<Card> deckList = new List<Card>();

        public List<Card> handList = new List<Card>();

        public List<Card> waitingRoom = new List<Card>();

        public List<Card> memoryList = new List<Card>();

        public List<Card> stockList = new List<Card>();

        // Declare the lists that we're going to use to hold the card textures
        List<CardForm> cardDeckImage = new List<CardForm>();

        /// <summary>
        /// Index order is the left-to-right hand order; RefreshHand and
        /// CalculateNewHandCardPosition place each form by its index.
        /// </summary>
        List<CardForm> cardHandImage = new List<CardForm>();

        /// <summary>
        /// The last element is the top of the pile: Return Top To Library and Return_All_WR_To_Deck
        /// both take from the end.
        /// </summary>
        List<CardForm> cardWRImage = new List<CardForm>();

        /// <summary>
        /// The form at index i is laid out 30 * i pixels right of the clock zone's left edge.
        /// </summary>
        List<CardForm> cardClockImage = new List<CardForm>();

        /// <summary>
        /// Stacked downward from the stock zone top at 20, 15 or 10 pixels per card depending on
        /// how many there are.
        /// </summary>
        List<CardForm> cardStockImage = new List<CardForm>();

        /// <summary>
        /// Stacked with a one-pixel shift every six cards; its count feeds myMemoryNumber.
        /// </summary>
        List<CardForm> cardMemoryImage = new List<CardForm>();

        /// <summary>
        /// Card waiting for a stage slot to be clicked; set by To_Stage(CardForm) and consumed by
        /// ChooseStage_OnClick.
        /// </summary>
        CardForm processingCard;

        /// <summary>
        /// Rebuilt by LoadDeckOpp from the opponent's deck; its count feeds oppDeckNumber.
        /// </summary>
        List<CardForm> cardDeckImageOpp = new List<CardForm>();

        List<CardForm> cardHandImageOpp = new List<CardForm>();

        /// <summary>
        /// Its count, like the opponent memory list's, is written to an opponent label on every
        /// Update.
        /// </summary>
        List<CardForm> cardWRImageOpp = new List<CardForm>();

        List<CardForm> cardClockImageOpp = new List<CardForm>();

        List<CardForm> cardStockImageOpp = new List<CardForm>();

        List<CardForm> cardMemoryImageOpp = new List<CardForm>();

        /// <summary>
        /// Target of SongNameDisplay.
        /// </summary>
        Label songName;

        // Texture2D for the card's back
        Texture2D cardBackTexture;

        // Images for display zone backgrounds
        Image myDeck;

        Image myWaitingRoom;

        Image myMemory;

        Image myChar1;
        Image myChar2;
        Image myChar3;
        Image myChar4;
        Image myChar5;

        /// <summary>
        /// The order myChar1 to myChar5 matches powerDisplayList, so index i in one list pairs with
        /// index i in the other.
        /// </summary>
        List<Image> stageList = new List<Image>();        

        Image myClimax;

        Image myLevel1;
        Image myLevel2;
        Image myLevel3;

        Image myClock1;
        Image myClock2;
        Image myClock3;
        Image myClock4;
        Image myClock5;
        Image myClock6;
        Image myClock7;

        Image oppChar1;
        Image oppChar2;
        Image oppChar3;
        Image oppChar4;
        Image oppChar5;

        Image oppMemory;

        Image oppClimax;

        Image oppDeck;

        Image oppWaitingRoom;

        Image oppLevel1;
        Image oppLevel2;
        Image oppLevel3;

        /// <summary>
        /// Background rectangles for the level, hand, clock and stock areas; their Rect positions
        /// are the anchors the layout methods add offsets to.
        /// </summary>
        Image myLevelZone;
        Image myHandZone;
        Image myClockZone;
        Image myStockZone;
        Image oppClockZone;
        Image oppLevelZone;

        /// <summary>
        /// Shows the texture of the card last hovered; DisplayDetailCard swaps its width and height
        /// for landscape textures.
        /// </summary>
        ImageBox detailImg;

        /// <summary>
        /// txtLog receives ShowLogs text and caught exception messages; txtChatLog holds chat
        /// lines.
        /// </summary>
        TomShane.Neoforce.Controls.TextBox txtChatLog, txtLog;
        /// <summary>
        /// Card attribute summary written by DisplayDetailCard and card_MouseOver.
        /// </summary>
        TextBox richTextBox1;
        /// <summary>
        /// Decoded card rules text.
        /// </summary>
        TextBox richTextBox2;
        /// <summary>
        /// Opponent summary written when the game info arrives.
        /// </summary>
        TextBox richTextBox3;

        TomShane.Neoforce.Controls.TextBox chatEnter;

        /// <summary>
        /// One spin box per stage slot, placed just below the slot and set to the power of the card
        /// played there.
        /// </summary>
        SpinBox powerDisplay1;
        SpinBox powerDisplay2;
        SpinBox powerDisplay3;
        SpinBox powerDisplay4;
        SpinBox powerDisplay5;

        // declare a texture2d called cardZoneTexture
        // this is the plain texture that we using drawing everywhere
        Texture2D cardZoneTexture;
        /// <summary>
        /// Swapped onto stage slots while a slot is being chosen, and swapped back afterwards.
        /// </summary>
        Texture2D cardZoneHighlightTexture;

        ContextMenu handMenu, stageMenu, climaxMenu, clockMenu, stockMenu, waitingroomMenu, memoryMenu, levelMenu;

        Label myDeckNumber;

        Label myWRNumber;

        Label myMemoryNumber;

        Label oppDeckNumber;

        Label oppWRNumber;

        Label oppMemoryNumber;

        /// <summary>
        /// Same order as stageList.
        /// </summary>
        List<SpinBox> powerDisplayList = new List<SpinBox>();

        TomShane.Neoforce.Controls.Container detailImgContainer;

        /// <summary>
        /// Kept from the constructor for GetTexture.
        /// </summary>
        ContentManager Content;

        /// <summary>
        /// Runs ServerReceiver; a new thread is created by each InitializeReceiver call.
        /// </summary>
        Thread waitingThread;

        NetworkStream hostNetworkStream;

        /// <summary>
        /// Either flag ends the polling loop; End_Receiver sets both and InitializeReceiver resets
        /// both.
        /// </summary>
        Boolean StoppedTcp = false;

        Boolean receiverRun = true;

        // Declare the constructor
        public InGameScreen(GraphicsDeviceManager graphics, ContentManager Content, SivEventHandler theScreenEvent, Game1 parent, Manager manager) :
            base("InGameScreen", theScreenEvent, parent, manager)
        {
            // The constructor only builds the screen; the server, deck and players are set up
            // later in Start. The background image is loaded first.
            this.BackgroundImage = Content.Load<Texture2D>("Resources/image/ab-bg4");

            // Load the texture for the card's back. We have a single texture for this so we don't have to worry about visibility later on.
            
            cardBackTexture = Content.Load<Texture2D>("Resources/image/back");

            // Setup the Texture2D
            cardZoneTexture = new Texture2D(graphics.GraphicsDevice, 1, 1);
            // A 1x1 texture stretched over each zone rectangle; the four components give a
            // translucent grey.
            cardZoneTexture.SetData(new Color[] { new Color(100, 100, 100, 100) });

            cardZoneHighlightTexture = new Texture2D(graphics.GraphicsDevice, 1, 1);
            // Same size and alpha with more blue, used to mark stage slots that can be clicked.
            cardZoneHighlightTexture.SetData(new[] { new Color(100, 100, 200, 100) });

            // Shared translucent background for the six count labels.
            Color labelready = new Color(150, 150, 150, 150);

            this.Content = Content;

            #region My Field
            // My Deck                       
            myDeck = new Image(new RectangleF(800, 500, cardMiniWidth, cardMiniHeight), this);
            myDeck.Texture = cardZoneTexture;
            // Starts as "00"; UpdateFieldCardNumber overwrites it every frame with the number of
            // forms in cardDeckImage.
            myDeckNumber = new Label("00", 880, 526, 30, this);
            myDeckNumber.CenterAlign = true;
            myDeckNumber.Color = Color.Black;
            myDeckNumber.BackgroundColor = labelready;

            // My Waiting Room
            myWaitingRoom = new Image(new RectangleF(800, 400, cardMiniWidth, cardMiniHeight), this);
            myWaitingRoom.Texture = cardZoneTexture;
            // The waiting room menu is attached to the zone once, while hand, stage, clock and
            // stock menus are attached to each card as it arrives.
            myWaitingRoom.ContextMenu = getWaitingRoomMenu();
            myWRNumber = new Label("00", 870, 436, 30, this);
            myWRNumber.CenterAlign = true;
            myWRNumber.Color = Color.Black;
            myWRNumber.BackgroundColor = labelready;

            // My Memory           
            myMemory = new Image(new RectangleF(785, 325, cardMiniWidth, cardMiniHeight), this);
            myMemory.Texture = cardZoneTexture;
            // Rotated so memory cards lie sideways, matching the 90-degree turn To_Memory gives
            // each card.
            myMemory.RotateFlip = Image.RotateFlipType.Rotate270FlipNone;
            myMemoryNumber = new Label("00", 880, 350, 30, this);
            myMemoryNumber.CenterAlign = true;
            myMemoryNumber.Color = Color.Black;
            myMemoryNumber.BackgroundColor = labelready;

            // My Climax
            myClimax = new Image(new RectangleF(370, 325, cardMiniWidth, cardMiniHeight), this);
            myClimax.Texture = cardZoneTexture;
            myClimax.RotateFlip = Image.RotateFlipType.Rotate90FlipNone;

            // My Stage
            myChar1 = new Image(new RectangleF(490, 310, cardMiniHeight, cardMiniHeight), this);
            myChar2 = new Image(new RectangleF(580, 310, cardMiniHeight, cardMiniHeight), this);
            myChar3 = new Image(new RectangleF(670, 310, cardMiniHeight, cardMiniHeight), this);
            myChar4 = new Image(new RectangleF(536, 405, cardMiniHeight, cardMiniHeight), this);
            myChar5 = new Image(new RectangleF(626, 405, cardMiniHeight, cardMiniHeight), this);
            myChar1.Texture = myChar2.Texture = myChar3.Texture = myChar4.Texture = myChar5.Texture = cardZoneTexture;

            // The order here fixes the index pairing with the power spin boxes.
            stageList.Add(myChar1);
            stageList.Add(myChar2);
            stageList.Add(myChar3);
            stageList.Add(myChar4);
            stageList.Add(myChar5);

            // 240 wide, enough for seven 60-pixel cards overlapped at 30-pixel steps (6 * 30 + 60
            // = 240).
            myClockZone = new Image(new RectangleF(500, 505, 240, cardMiniHeight), this);
            myClockZone.Texture = cardZoneTexture;
            myClockZone.DrawOrder = 0.51f;

            // My Clock
            myClock1 = new Image(new RectangleF(500, 505, cardMiniWidth, cardMiniHeight), this);
            myClock2 = new Image(new RectangleF(530, 505, cardMiniWidth, cardMiniHeight), this);
            myClock3 = new Image(new RectangleF(560, 505, cardMiniWidth, cardMiniHeight), this);
            myClock4 = new Image(new RectangleF(590, 505, cardMiniWidth, cardMiniHeight), this);
            myClock5 = new Image(new RectangleF(620, 505, cardMiniWidth, cardMiniHeight), this);
            myClock6 = new Image(new RectangleF(650, 505, cardMiniWidth, cardMiniHeight), this);
            myClock7 = new Image(new RectangleF(680, 505, cardMiniWidth, cardMiniHeight), this);

            myClock1.Texture = cardZoneTexture;
            myClock2.Texture = cardZoneTexture;
            myClock3.Texture = cardZoneTexture;
            myClock4.Texture = cardZoneTexture;
            myClock5.Texture = cardZoneTexture;
            myClock6.Texture = cardZoneTexture;
            myClock7.Texture = cardZoneTexture;

            // Each placeholder's DrawOrder is 0.01 lower than the one to its left.
            myClock1.DrawOrder = 0.5f;
            myClock2.DrawOrder = 0.49f;
            myClock3.DrawOrder = 0.48f;
            myClock4.DrawOrder = 0.47f;
            myClock5.DrawOrder = 0.46f;
            myClock6.DrawOrder = 0.45f;
            myClock7.DrawOrder = 0.44f;

            myClock1.Visible = false;
            myClock2.Visible = false;
            myClock3.Visible = false;
            myClock4.Visible = false;
            myClock5.Visible = false;
            myClock6.Visible = false;
            myClock7.Visible = false;


            // My Level
            myLevel1 = new Image(new RectangleF(370, 490, cardMiniWidth, cardMiniHeight), this);
            myLevel2 = new Image(new RectangleF(370, 460, cardMiniWidth, cardMiniHeight), this);
            myLevel3 = new Image(new RectangleF(370, 430, cardMiniWidth, cardMiniHeight), this);
            // ContentManager caches loaded assets by name, so these three loads return the same
            // back texture.
            myLevel1.Texture = Content.Load<Texture2D>("Resources/image/back");
            myLevel2.Texture = Content.Load<Texture2D>("Resources/image/back");
            myLevel3.Texture = Content.Load<Texture2D>("Resources/image/back");

            myLevel1.RotateFlip = myLevel2.RotateFlip = myLevel3.RotateFlip = Image.RotateFlipType.Rotate90FlipNone;
            myLevel1.DrawOrder = 0.5f;
            myLevel2.DrawOrder = 0.49f;
            myLevel3.DrawOrder = 0.48f;

            myLevel1.Visible = false;
            myLevel2.Visible = false;
            myLevel3.Visible = false;

            // Covers the three level slots: 86 wide for the sideways cards and 120 tall, from y
            // 430 down to 550.
            myLevelZone = new Image(new RectangleF(370, 430, cardMiniHeight, 120), this);
            myLevelZone.Texture = cardZoneTexture;
            myLevelZone.DrawOrder = 0.51f;

            // My Hand
            myHandZone = new Image(new RectangleF(350, 605, 600, 120), this);
            myHandZone.Texture = cardZoneTexture;
            myHandZone.DrawOrder = 0.6f;

            // My Stock
            myStockZone = new Image(new RectangleF(264, 325, cardMiniHeight, cardMiniWidth), this);
            myStockZone.Texture = cardZoneTexture;
            myStockZone.DrawOrder = 0.51f;

            // Left is copied from the matching slot and Top is 60 below the slot top: 310 + 60 =
            // 370 for the front row, 405 + 60 = 465 for the back row.
            powerDisplay1 = new SpinBox(Manager, SpinBoxMode.Range);
            powerDisplay1.Init();
            Manager.Add(powerDisplay1);
            powerDisplay1.Left = System.Convert.ToInt32(myChar1.Rect.X);
            powerDisplay1.Top = 370;
            powerDisplay1.Width = cardMiniHeight;
            powerDisplay1.TextColor = Color.White;
            // All five boxes share one key filter that lets only digits and Enter through.
            powerDisplay1.KeyDown += new TomShane.Neoforce.Controls.KeyEventHandler(powerDisplay_KeyDown);

            powerDisplay2 = new SpinBox(Manager, SpinBoxMode.Range);
            powerDisplay2.Init();
            Manager.Add(powerDisplay2);
            powerDisplay2.Left = System.Convert.ToInt32(myChar2.Rect.X);
            powerDisplay2.Top = 370;
            powerDisplay2.Width = cardMiniHeight;
            powerDisplay2.TextColor = Color.White;
            powerDisplay2.KeyDown += new TomShane.Neoforce.Controls.KeyEventHandler(powerDisplay_KeyDown);

            powerDisplay3 = new SpinBox(Manager, SpinBoxMode.Range);
            powerDisplay3.Init();
            Manager.Add(powerDisplay3);
            powerDisplay3.Left = System.Convert.ToInt32(myChar3.Rect.X);
            powerDisplay3.Top = 370;
            powerDisplay3.Width = cardMiniHeight;
            powerDisplay3.TextColor = Color.White;
            powerDisplay3.KeyDown += new TomShane.Neoforce.Controls.KeyEventHandler(powerDisplay_KeyDown);

            powerDisplay4 = new SpinBox(Manager, SpinBoxMode.Range);
            powerDisplay4.Init();
            Manager.Add(powerDisplay4);
            powerDisplay4.Left = System.Convert.ToInt32(myChar4.Rect.X);
            powerDisplay4.Top = 465;
            powerDisplay4.Width = cardMiniHeight;
            powerDisplay4.TextColor = Color.White;
            powerDisplay4.KeyDown += new TomShane.Neoforce.Controls.KeyEventHandler(powerDisplay_KeyDown);

            powerDisplay5 = new SpinBox(Manager, SpinBoxMode.Range);
            powerDisplay5.Init();
            Manager.Add(powerDisplay5);
            powerDisplay5.Left = System.Convert.ToInt32(myChar5.Rect.X);
            powerDisplay5.Top = 465;
            powerDisplay5.Width = cardMiniHeight;
            powerDisplay5.TextColor = Color.White;
            powerDisplay5.KeyDown += new TomShane.Neoforce.Controls.KeyEventHandler(powerDisplay_KeyDown);

            // Values move in steps of 500 up to 50000 and show no decimal places.
            powerDisplay1.Step = powerDisplay2.Step = powerDisplay3.Step = powerDisplay4.Step = powerDisplay5.Step = 500;
            powerDisplay1.Maximum = powerDisplay2.Maximum = powerDisplay3.Maximum = powerDisplay4.Maximum = powerDisplay5.Maximum = 50000;
            powerDisplay1.Rounding = powerDisplay2.Rounding = powerDisplay3.Rounding = powerDisplay4.Rounding = powerDisplay5.Rounding = 0;
            powerDisplay1.Alpha = powerDisplay2.Alpha = powerDisplay3.Alpha = powerDisplay4.Alpha = powerDisplay5.Alpha = 200;

            // The order matches stageList so StageMenu_Click can clear the box at the same index
            // as the freed slot.
            powerDisplayList.Add(powerDisplay1);
            powerDisplayList.Add(powerDisplay2);
            powerDisplayList.Add(powerDisplay3);
            powerDisplayList.Add(powerDisplay4);
            powerDisplayList.Add(powerDisplay5);

            #endregion

            #region Opp Field
            // Opponent's Deck
            oppDeck = new Image(new RectangleF(380, 20, cardMiniWidth, cardMiniHeight), this);
            oppDeck.Texture = Content.Load<Texture2D>("Resources/image/back");
            oppDeck.RotateFlip = Image.RotateFlipType.Rotate180FlipNone;

            // Opponent's Waiting Room
            oppWaitingRoom = new Image(new RectangleF(380, 120, cardMiniWidth, cardMiniHeight), this);
            oppWaitingRoom.Texture = cardZoneTexture;
            oppWaitingRoom.RotateFlip = Image.RotateFlipType.Rotate180FlipNone;

            // Opponent's Memory
            oppMemory = new Image(new RectangleF(370, 220, cardMiniWidth, cardMiniHeight), this);
            oppMemory.RotateFlip = Image.RotateFlipType.Rotate90FlipNone;
            oppMemory.Texture = cardZoneTexture;

            // Opponent's Stage
            oppChar1 = new Image(new RectangleF(490, 210, cardMiniHeight, cardMiniHeight), this);
            oppChar2 = new Image(new RectangleF(580, 210, cardMiniHeight, cardMiniHeight), this);
            oppChar3 = new Image(new RectangleF(670, 210, cardMiniHeight, cardMiniHeight), this);
            oppChar4 = new Image(new RectangleF(536, 110, cardMiniHeight, cardMiniHeight), this);
            oppChar5 = new Image(new RectangleF(626, 110, cardMiniHeight, cardMiniHeight), this);
            oppChar1.RotateFlip = oppChar2.RotateFlip = oppChar3.RotateFlip = oppChar4.RotateFlip = oppChar5.RotateFlip = Image.RotateFlipType.Rotate180FlipNone;
            oppChar1.Texture = oppChar2.Texture = oppChar3.Texture = oppChar4.Texture = oppChar5.Texture = cardZoneTexture;                              

            // Opponent's Climax
            oppClimax = new Image(new RectangleF(785, 220, cardMiniWidth, cardMiniHeight), this);
            oppClimax.RotateFlip = Image.RotateFlipType.Rotate270FlipNone;
            oppClimax.Texture = cardZoneTexture;

            // Opponent's Level
            oppLevel1 = new Image(new RectangleF(785, 50, cardMiniWidth, cardMiniHeight), this);
            oppLevel2 = new Image(new RectangleF(785, 80, cardMiniWidth, cardMiniHeight), this);
            oppLevel3 = new Image(new RectangleF(785, 110, cardMiniWidth, cardMiniHeight), this);
            oppLevel1.Texture = oppLevel2.Texture = oppLevel3.Texture = cardZoneTexture;

            oppLevel1.RotateFlip = oppLevel2.RotateFlip = oppLevel3.RotateFlip =  Image.RotateFlipType.Rotate270FlipNone;
            oppLevel1.DrawOrder = 0.5f;
            oppLevel2.DrawOrder = 0.49f;
            oppLevel3.DrawOrder = 0.48f;

            oppLevel1.Visible = false;
            oppLevel2.Visible = false;
            oppLevel3.Visible = false;

            // Same 86 by 120 footprint as the local level zone, starting at the first opponent
            // level slot.
            oppLevelZone = new Image(new RectangleF(785, 50, cardMiniHeight, 120), this);
            oppLevelZone.Texture = cardZoneTexture;
            oppLevelZone.DrawOrder = 0.51f;

            // Opponent's Clock
            oppClockZone = new Image(new RectangleF(500, 15, 240, cardMiniHeight), this);
            oppClockZone.Texture = cardZoneTexture;
            oppClockZone.DrawOrder = 0.51f;

            // Opponent's number
            oppDeckNumber = new Label("00", 340, 50, 30, this);
            oppDeckNumber.CenterAlign = true;
            oppDeckNumber.Color = Color.Black;
            oppDeckNumber.BackgroundColor = labelready;

            oppWRNumber = new Label("00", 340, 150, 30, this);
            oppWRNumber.CenterAlign = true;
            oppWRNumber.Color = Color.Black;
            oppWRNumber.BackgroundColor = labelready;

            oppMemoryNumber = new Label("00", 330, 240, 30, this);
            oppMemoryNumber.CenterAlign = true;
            oppMemoryNumber.Color = Color.Black;
            oppMemoryNumber.BackgroundColor = labelready;

            #endregion

            #region Deck's ContextMenu

            // Every item click goes to DeckMenu_Click, which dispatches on the item's Text, so
            // renaming an item here changes which branch runs.
            ContextMenu deckMenu = new ContextMenu(Manager);
            deckMenu.Init();
            deckMenu.TextColor = Microsoft.Xna.Framework.Color.White;
            deckMenu.Items.Add(new MenuItem("Draw"));
            deckMenu.Items.Add(new MenuItem("Concentrate"));
            deckMenu.Items.Add(new MenuItem("Shuffle"));
            deckMenu.Items.Add(new MenuItem("Trigger"));
            deckMenu.Items.Add(new MenuItem("View Library"));
            deckMenu.Items.Add(new MenuItem("Reveal Top"));
            deckMenu.Items.Add(new MenuItem("To Stock"));
            deckMenu.Items.Add(new MenuItem("To Clock"));
            
            myDeck.ContextMenu = deckMenu;
            // A double-click draws the top card, the same as the Draw item.
            myDeck.OnDoubleClick = deck_DoubleClick;
            foreach (MenuItem mi in deckMenu.Items)
            {
                mi.Click += new TomShane.Neoforce.Controls.EventHandler(DeckMenu_Click);
            }

            # endregion

            #region Card detail

            // The container sets the detail image's position; DisplayDetailCard resizes both
            // together.
            this.detailImgContainer = new TomShane.Neoforce.Controls.Container(this.Manager);
            this.detailImgContainer.Width = 130;
            this.detailImgContainer.Height = 182;
            this.detailImgContainer.Left = 58;
            this.detailImgContainer.Top = 21;
            this.detailImgContainer.Init();
            this.Manager.Add(this.detailImgContainer);

            detailImg = new ImageBox(this.Manager);
            detailImg.Init();
            // Shows the card back until a face-up card is hovered.
            detailImg.Image = Content.Load<Texture2D>("Resources/image/back");
            detailImg.SizeMode = SizeMode.Stretched;
            detailImg.Parent = this.detailImgContainer;
            detailImg.Left = 0;
            detailImg.Top = 0;
            detailImg.Width = 130;
            detailImg.Height = 182;

            // Read-only attribute panel filled on hover.
            this.richTextBox1 = new TextBox(this.Manager);
            this.richTextBox1.Init();
            this.Manager.Add(this.richTextBox1);
            
            this.richTextBox1.Alpha = 220;
            this.richTextBox1.Left = 20;
            this.richTextBox1.Top = 217;
            this.richTextBox1.Height = 230;
            this.richTextBox1.Width = 210;
            this.richTextBox1.Anchor = Anchors.Top | Anchors.Left | Anchors.Right | Anchors.Bottom;
            this.richTextBox1.Mode = TomShane.Neoforce.Controls.TextBoxMode.Multiline;
            this.richTextBox1.TextColor = Microsoft.Xna.Framework.Color.White;
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.WordWrap = true;
            this.richTextBox1.ScrollBars = ScrollBars.Vertical;

            // Read-only rules-text panel, in bold.
            this.richTextBox2 = new TextBox(this.Manager);
            this.richTextBox2.Init();
            this.Manager.Add(this.richTextBox2);
            
            this.richTextBox2.Alpha = 220;
            this.richTextBox2.Left = 20;
            this.richTextBox2.Top = 457;
            this.richTextBox2.Height = 240;
            this.richTextBox2.Width = 210;
            this.richTextBox2.Anchor = Anchors.Top | Anchors.Left | Anchors.Right | Anchors.Bottom;
            this.richTextBox2.Mode = TomShane.Neoforce.Controls.TextBoxMode.Multiline;
            this.richTextBox2.TextColor = Microsoft.Xna.Framework.Color.White;
            this.richTextBox2.ReadOnly = true;
            this.richTextBox2.WordWrap = true;
            this.richTextBox2.ScrollBars = ScrollBars.Vertical;
            this.richTextBox2.Font = Game1.arial13Bold;

            // Add an BBCode richtext box
            this.richTextBox3 = new TextBox(this.Manager);
            this.richTextBox3.Init();
            this.richTextBox3.Alpha = 220;
            this.Manager.Add(this.richTextBox3);

            // Opponent summary panel, filled from the game info reply.
            this.richTextBox3.Left = 1025;
            this.richTextBox3.Top = 50;
            this.richTextBox3.Height = 145;
            this.richTextBox3.Width = 245;
            this.richTextBox3.Anchor = Anchors.Top | Anchors.Left | Anchors.Right | Anchors.Bottom;
            this.richTextBox3.Mode = TomShane.Neoforce.Controls.TextBoxMode.Multiline;
            this.richTextBox3.TextColor = Microsoft.Xna.Framework.Color.White;
            this.richTextBox3.ReadOnly = true;
            this.richTextBox3.WordWrap = true ;
            this.richTextBox3.ScrollBars = ScrollBars.Vertical;


            #endregion

            # region Chat and Log

            // Page 0 holds chat and page 1 holds the log; the code below indexes TabPages by that
            // order.
            TabControl tc = new TabControl(this.Manager);
            tc.Init();
            tc.AddPage("Chat");
            tc.AddPage("Logs");
            tc.Alpha = 220;
            tc.Left = 1025;
            tc.Top = 220;
            tc.Width = 245;
            tc.Height = 350;
            tc.Anchor = Anchors.Top | Anchors.Left | Anchors.Right | Anchors.Bottom;
            tc.MinimumHeight = 96;
            tc.MinimumWidth = 245;

            txtChatLog = new TomShane.Neoforce.Controls.TextBox(this.Manager);
            tc.TabPages[0].Add(txtChatLog);
            txtChatLog.Init();
            txtChatLog.Width = tc.ClientWidth;
            // Leaves 22 pixels at the bottom of the page for the entry box placed just below.
            txtChatLog.Height = tc.ClientHeight - 22;
            txtChatLog.Anchor = Anchors.Top;
            txtChatLog.Mode = TomShane.Neoforce.Controls.TextBoxMode.Multiline;
            txtChatLog.TextColor = Microsoft.Xna.Framework.Color.White;
            txtChatLog.ReadOnly = true;
            txtChatLog.ScrollBars = ScrollBars.Both;

            chatEnter = new TomShane.Neoforce.Controls.TextBox(this.Manager);
            tc.TabPages[0].Add(chatEnter);
            chatEnter.Init();
            chatEnter.Top = txtChatLog.Height + 1;
            chatEnter.Width = tc.ClientWidth;
            chatEnter.Anchor = Anchors.Left | Anchors.Bottom | Anchors.Right;
            chatEnter.Mode = TomShane.Neoforce.Controls.TextBoxMode.Normal;
            chatEnter.TextColor = Microsoft.Xna.Framework.Color.White;
            // Enter appends the typed line to the chat log.
            chatEnter.KeyDown += new TomShane.Neoforce.Controls.KeyEventHandler(chatEnter_KeyDown);
            chatEnter.Focused = true;

            txtLog = new TomShane.Neoforce.Controls.TextBox(this.Manager);
            tc.TabPages[1].Add(txtLog);
            txtLog.Init();
            txtLog.Width = tc.ClientWidth;
            // The log page has no entry box, so the log takes the full page height.
            txtLog.Height = tc.ClientHeight;
            txtLog.Anchor = Anchors.Top;
            txtLog.Mode = TomShane.Neoforce.Controls.TextBoxMode.Multiline;
            txtLog.TextColor = Microsoft.Xna.Framework.Color.White;
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = ScrollBars.Both;

            Manager.Add(tc);

            # endregion
            
            // Built and hidden; its click opens a dialog with a Load button.
            Button btnLoadDeck = new Button(Manager);
                btnLoadDeck.Init();
                Manager.Add(btnLoadDeck);
                btnLoadDeck.Top = 600;
                btnLoadDeck.Left = 1050;
                btnLoadDeck.Text = "Load Deck";
                btnLoadDeck.Click += new TomShane.Neoforce.Controls.EventHandler(btnLoadDeck_Click);
                btnLoadDeck.Visible = false;
                # region LoadXMLDatabase

                // Called after txtLog exists, because a read failure is written to txtLog.
                ReadXMLData();

                #endregion

            // Right-click cancels stage selection through handlers added later; key presses
            // control music.
            OnRightMouseClick += new MouseEventHandler(InGameScreen_OnRightMouseClick);
            OnKeysDown +=new KeyboardEventHandler(InGameScreen_OnKeysDown);

        }
        /// <summary>
        /// Order matters here: server is taken from main_game before InitializeReceiver because the
        /// receiver thread polls it, and the deck is loaded and shuffled before the
        /// Synchronize_Deck request that carries it. command.Data2 must hold the deck file name.
        /// </summary>
        public override void Start(Command command)
        {           
            // Set manager
            main_game.Manager = this.Manager;
            server = main_game.server;
            InitializeReceiver();

            // Connect to database
            ctx = new DataClasses1DataContext(connectionString);
            // Set user
            me = main_game.myUser;
            // SingleOrDefault gives null when no user has that name and throws if more than one
            // does.
            opp = ctx.Users.SingleOrDefault(x => x.Username == oppName);

            // Set Deck

            // Read file from path to create object
            string deckName = (string)command.Data2;
            string folder = "Deck/";
            // GetFileName strips any directory part, so the deck is read from the Deck folder:
            // "x/My.deck" becomes "Deck/My.deck".
            string path = System.IO.Path.Combine(folder, System.IO.Path.GetFileName(deckName));
            LoadDeckData(path);
            // Shuffled before sending, so the server receives the shuffled order.
            deckList.Shuffle();

            //Send deck to server
            server.hostRequest(new Command(CommandCode.Synchronize_Deck, deckList));

        }
        /// <summary>
        /// The receiver flags are cleared before server is set to null, so the polling loop is told
        /// to stop before the reference it reads is dropped.
        /// </summary>
        public override void End(Command command)
        {
            //End Receiver
            End_Receiver();

            // Send end command to server
            server.hostRequest(new Command());
            // The reference is released after the empty Command is sent.
            server = null;

            //Set Null
            listCard = null;

            //Clear users
            me = null;
            opp = null;


        }

        /// <summary>
        /// Both flags are reset so a screen started again after End can poll again; a background
        /// thread does not keep the process running on exit.
        /// </summary>
        public void InitializeReceiver()
        {
            receiverRun = true;
            StoppedTcp = false;
            ThreadStart start = delegate()
            {
                ServerReceiver();
            };
            waitingThread = new Thread(start);
            waitingThread.IsBackground = true;
            waitingThread.Start();
        }

        private void ServerReceiver()
        {
            try
            {
                // The flags are checked in the loop condition and again inside; either one ends
                // the loop.
                while (receiverRun)
                {
                    if (StoppedTcp)
                        break;

                    // Nothing is read while the connection is down, and the loop keeps cycling
                    // until it comes up or is stopped.
                    if (server.connectStatus)
                    {
                        //Check message server
                        Command command = server.getHostResponse();

                        // Handshake: Start sends Synchronize_Deck, its reply makes this loop send
                        // Get_Game_Info, and that reply carries the Game and builds both decks.
                        // Received_Deck needs no action.
                        if (command != null)
                        {
                            switch (command.Command_Code)
                            {
                                case CommandCode.Received_Deck:
                                    // Sent deck for opponent is enough. Just wait for server to say that opponent already get deck and processed.

                                    break;
                                case CommandCode.Get_Game_Info:


                                    ShowLogs("Game Started!");

                                    // Data1 carries the Game; its GamePlayer table is indexed by
                                    // username, which is why oppName must already be set.
                                    game = (Game)command.Data1;
                                    myPlayer = (Player)game.GamePlayer[main_game.myUser.Username];
                                    oppPlayer = (Player)game.GamePlayer[oppName];

                                    // Call and display opponent's data in game.
                                    StringBuilder builder = new StringBuilder();
                                    builder.Append("Player Name: " + oppPlayer.PlayerInfo.Username + "\n");
                                    builder.Append("Deck: " + oppPlayer.DeckList.Count + "\n");
                                    builder.Append("Hand: " + oppPlayer.HandList.Count + "\n");
                                    builder.Append("Clock: " + oppPlayer.ClockList.Count + "\n");
                                    builder.Append("Stock: " + oppPlayer.StockList.Count + "\n");
                                    builder.Append("Waiting Room: " + oppPlayer.WaitingRoom.Count + "\n");
                                    builder.Append("Memory: " + oppPlayer.MemoryList.Count + "\n");
                                    builder.Append("Phase: " + oppPlayer.PlayerPhase.ToString() + "\n");

                                    // Loading deck
                                    richTextBox3.Text = builder.ToString();
                                    // Both decks are rebuilt from scratch here, so a repeated
                                    // Get_Game_Info reply replaces the forms rather than adding to
                                    // them.
                                    LoadDeck();
                                    LoadDeckOpp();

                                    break;
                                case CommandCode.Synchronize_Deck:

                                    // Get message from server
                                    ShowLogs("Synchronize Completed! Game is starting...");

                                    // Sent notice to server that we ready. 
                                    // If host is ready, game will had be sent.
                                    server.hostRequest(new Command( CommandCode.Get_Game_Info));                              
                                    break;
                            }
                        }
                        

                    }
                }
            }
            catch (Exception e)
            {
                // A ThreadAbortException is not logged. Because the catch sits outside the loop,
                // any other exception ends polling after its message is written to the console and
                // the log.
                if (!(e is ThreadAbortException))
                {
                    Console.WriteLine(e.ToString());
                    ShowLogs(e.Message);
                }
            }
        }
        /// <summary>
        /// Only sets the flags; the thread leaves at its next check.
        /// </summary>
        public void End_Receiver()
        {
            receiverRun = false;
            StoppedTcp = true;
        }

        /// <summary>
        /// Allows the screen to run logic such as updating the world and moving things around.
        /// Will only be called by the Screen Manager when the Screen is ready to run (after loading).
        /// </summary>
        /// <param name="theTime">Snapshot of the Game's timing values.</param>
        public override void Update(GameTime theTime)
        {
            // Labels are rewritten before the base update every frame, so they track the list
            // counts.
            UpdateFieldCardNumber();
            base.Update(theTime);
        }

        /// <summary>
        /// Counts come from the CardForm lists, not from the Card data lists.
        /// </summary>
        private void UpdateFieldCardNumber()
        {
            myDeckNumber.Text = cardDeckImage.Count.ToString();

            myWRNumber.Text = cardWRImage.Count.ToString();

            myMemoryNumber.Text = cardMemoryImage.Count.ToString();

            oppDeckNumber.Text = cardDeckImageOpp.Count.ToString();

            oppWRNumber.Text = cardWRImageOpp.Count.ToString(); ;

            oppMemoryNumber.Text = cardMemoryImageOpp.Count.ToString(); 
        }

        #region Extant Method Region

            /// <summary>
            /// Reads Database/CardData.xml as a List&lt;Card&gt; into listCard; on failure listCard
            /// keeps its previous value and the message goes to the log.
            /// </summary>
            private void ReadXMLData()
        {
            try
            {
                string folder = "Database/";
                string path = System.IO.Path.Combine(folder, "CardData.xml");

                XmlSerializer serializer = new XmlSerializer(typeof(List<Card>));
                using (StreamReader reader = new StreamReader(path))
                listCard = (List<Card>)(serializer.Deserialize(reader));
            }
            catch (Exception e)
            {
                txtLog.Text += e.Message + "\n";
            }
        }

        /// <summary>
        /// The file holds two BinaryFormatter graphs back to back, the main deck then a side deck,
        /// read in that order with DeckBinder resolving the stored types. If the second read fails,
        /// deckList has already been replaced by the first.
        /// </summary>
        private void LoadDeckData(string path)
        {
            List<Card> sideList = new List<Card>();

            try
            {
                // Get all cards' passed imformation and add new cards
                using (Stream stream = File.Open(path, FileMode.Open))
                {
                    var bformatter = new BinaryFormatter();
                    bformatter.Binder = new DeckBinder();
                    this.deckList = (List<Card>)bformatter.Deserialize(stream);
                    sideList = (List<Card>)bformatter.Deserialize(stream);

                }
            }
            catch (Exception e)
            {
                ShowLogs(e.Message);
            }
        }

        /// <summary>
        /// Deletes and clears the existing deck forms before building one face-down form per card
        /// in deckList, so calling it twice does not duplicate the stack.
        /// </summary>
        private void LoadDeck()
        {
            lock (this)
            foreach (CardForm cf in cardDeckImage)
            {
                cf.Delete();
            }
            lock (this)
            cardDeckImage.Clear();

            int i = 0;
            foreach (Card card in deckList)
            {
                // Integer division shifts the card one pixel right and up every six cards: card 13
                // sits at (802, 498) since 13 / 6 = 2. Each later card also gets a DrawOrder
                // 0.0001 lower.
                CardForm cf = CreateCardForm(card, myDeck.Rect.X + i/6, myDeck.Rect.Y - i/6);
                //Layer
                cf.DrawOrder = (cf.DrawOrder - 0.0001f*i);
                cf.FaceUp = false;
                lock (this)
                cardDeckImage.Add(cf);
                i++;

                // Hovering any deck form goes to DisplayDetailCard, which ignores face-down cards.
                cf.OnMouseHover += CardForm_Hover;
            }
        }

        /// <summary>
        /// Builds the opponent's deck cards
        /// </summary>
        private void LoadDeckOpp()
        {
            // Same rebuild as LoadDeck, but from oppPlayer.DeckList at the opponent deck position,
            // so oppPlayer must be set first.
            lock (this)
            foreach (CardForm cf in cardDeckImageOpp)
            {
                cf.Delete();
            }
            lock (this)
            cardDeckImageOpp.Clear();

            int i = 0;
            foreach (Card card in oppPlayer.DeckList)
            {
                CardForm cf = CreateCardForm(card, oppDeck.Rect.X + i/6, oppDeck.Rect.Y - i/6);
                //Layer
                cf.DrawOrder = (cf.DrawOrder - 0.0001f*i);
                cf.FaceUp = false;
                lock (this)
                cardDeckImageOpp.Add(cf);
                i++;

                cf.OnMouseHover += CardForm_Hover;
            }
        }

        /// <summary>
        /// Prefixes the asset name with the character folder before loading it through
        /// ContentManager.
        /// </summary>
        private Texture2D GetTexture(string asset)
        {
            return Content.Load<Texture2D>("Resource/character/" + asset);
        }

        /// <summary>
        /// Shows the player state and the active song's name.
        /// </summary>
        private void SongNameDisplay()
        {
            songName.Text = MediaPlayer.State.ToString() + " " + Microsoft.Xna.Framework.Media.MediaPlayer.Queue.ActiveSong.Name;
        }
        #endregion

        #region Form Method Region


        /// <summary>
        /// Presets the card's texture, location and layering
        /// </summary>
        /// <param name="card">Card id</param>
        /// <param name="x">loaction x</param>
        /// <param name="y">location y</param>
        private CardForm CreateCardForm(Card card, float x, float y)
        {
            // Create a new CardForm - which essentially is a card and all it's variables in one
            CardForm cardForm = new CardForm(card, new RectangleF(x, y, cardMiniWidth, cardMiniHeight), LoadImage(card.CardImg.Replace("gif", "data")), cardBackTexture, this);
            // Each form gets its face texture from LoadImage, using the card's image path with
            // every "gif" replaced by "data", plus the shared card-back texture.
            return cardForm;
        }
        /// <summary>
        /// Rewrites the path, reads a serialized System.Drawing.Image under Resources, re-encodes
        /// it as PNG in memory and loads that into a Texture2D. For "cards/a.gif" the file read is
        /// "Resources/cards/a.data". Returns null when the file could not be read.
        /// </summary>
        private Texture2D LoadImage(string path)
        {
            // Paths already rewritten by the caller contain no "gif" and pass through unchanged.
            string newPath = path.Replace("gif", "data");
            string folder = "Resources/";
            string localpath = System.IO.Path.Combine(folder, newPath);
            System.Drawing.Bitmap image = (System.Drawing.Bitmap)BinaryToImage(localpath);
            Texture2D texture = null;
            if (image != null)
            {
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    // Save leaves the stream at its end, so it is rewound before the texture reads
                    // it.
                    stream.Seek(0, SeekOrigin.Begin);
                    texture = Texture2D.FromStream(this.main_game.GraphicsDevice, stream);
                }  
                // The bitmap is disposed once its PNG copy has been taken.
                image.Dispose();
            }
            return texture;
        }

        /// <summary>
        /// A method to convert a Binary format to System.Drawing.Image
        /// </summary>
        /// <param name="imagePath">The file patch.</param>        
        /// <returns>Binary image with the format of System.Drawing.Image</returns>
        public System.Drawing.Image BinaryToImage(string imagePath)
        {
            // The file must hold one BinaryFormatter graph whose root is a System.Drawing.Image;
            // any read or cast error is logged and null is returned.
            try
            {
                using (Stream stream = File.Open(imagePath, FileMode.Open))
                {
                    var bformatter = new BinaryFormatter();
                    System.Drawing.Image image = (System.Drawing.Image)bformatter.Deserialize(stream);
                    return image;
                }
            }
            catch (Exception e)
            {
                txtLog.Text += e.Message + "\n";
            }
            return null;
        }
  
        /// <summary>
        /// Appends one line to the Logs tab.
        /// </summary>
        private void ShowLogs(string text)
        {
            txtLog.Text += text + "\n";
        }

        /// <summary>
        /// Lays out the whole hand at once. If n cards at 65 pixels each (60 wide plus a 5-pixel
        /// gap) exceed 560, the excess divided by n is taken off each step: for 10 cards, 650 - 560
        /// = 90, an overlap of 9, so card i sits at 20 + 51i from the zone edge. Eight cards (520)
        /// still use the 65-pixel step.
        /// </summary>
        private void RefreshHand()
        {           
            float handsize = 560;
            float distance = 5;
            float handDraworder = 0.30f;

            if (cardHandImage.Count > 0)
            {
                // 60 is the width and 5 is the distance between, 560 is the usable hand width. 
                float x = cardHandImage.Count * (cardMiniWidth + distance);
                // Check if the hand can fill up the handzone width. 
                float remainspace = x - handsize;
                if (remainspace >0)
                {                   
                    distance = remainspace / cardHandImage.Count;
                    // The first card sits 20 pixels inside the zone corner, and the others step
                    // from it.
                    cardHandImage[0].Rect.X = myHandZone.Rect.X + 20;
                    cardHandImage[0].Rect.Y = myHandZone.Rect.Y + 20;
                    for (int i = 1; i < (cardHandImage.Count); i++)
                    {
                        cardHandImage[i].Rect.X = myHandZone.Rect.X + 20 + cardMiniWidth * i - distance * i ;
                        cardHandImage[i].Rect.Y = myHandZone.Rect.Y + 20;
                    }
                }
                else
                {
                    distance = 5;
                    cardHandImage[0].Rect.X = myHandZone.Rect.X + 20;
                    cardHandImage[0].Rect.Y = myHandZone.Rect.Y + 20;
                    for (int i = 1; i < (cardHandImage.Count); i++)
                    {
                        cardHandImage[i].Rect.X = myHandZone.Rect.X + 20 + (cardMiniWidth + distance) * i;
                        cardHandImage[i].Rect.Y = myHandZone.Rect.Y + 20;
                    }
                }
            }

            // DrawOrder falls by 0.0001 per card from 0.30, so each card has its own layer value
            // in hand order.
            foreach (CardForm a in cardHandImage)
            {
                a.DrawOrder = handDraworder;
                handDraworder = handDraworder - 0.0001f;
            }
        }

        /// <summary>
        /// Spacing shrinks with the pile: 20 pixels for up to 10 cards, 15 for 11 to 15, and 10 for
        /// 16 or more, so with 16 cards the last sits 150 below the zone top. Every card is forced
        /// face down and sideways, and only cards not already at their Y are animated.
        /// </summary>
        private void RefreshStock()
        {
            float stockDrawOrder = 0.40f;
            float distance = 20;
            if (cardStockImage.Count > 10)
            {
                distance = 15;
            }
            if (cardStockImage.Count > 15)
            {
                distance = 10;
            }
            for (int i = 0; i < cardStockImage.Count; i++)
            {   
                cardStockImage[i].FaceUp = false;
                cardStockImage[i].RotateFlip = CardForm.RotateFlipType.Rotate270FlipNone;

                float y = myStockZone.Rect.Y + distance*i;
                if (y != cardStockImage[i].Rect.Y)
                    cardStockImage[i].MoveBySpeed(cardStockImage[i].Rect.X, y, 500);
                cardStockImage[i].DrawOrder = stockDrawOrder - 0.0001f * i;                
            }
        }

        /// <summary>
        /// Card i belongs 30i right of the zone edge: the seventh card (i = 6) lands at 680, the
        /// seventh placeholder's X. Cards already there are not animated.
        /// </summary>
        private void RefreshClock()
        {
            float ClockDrawOrder = 0.40f;
            for (int i = 0; i < cardClockImage.Count; i++)
            {
                float x = myClockZone.Rect.X + 30 * i;

                if (x != cardClockImage[i].Rect.X)
                    cardClockImage[i].MoveBySpeed(x, cardClockImage[i].Rect.Y, 500);
                cardClockImage[i].DrawOrder = ClockDrawOrder - 0.0001f * i;
            }
        }

        /// <summary>
        /// Fills the two text panels and the detail image for face-up cards only; hovering a
        /// face-down card leaves the panels unchanged. A texture wider than tall is shown at 182 by
        /// 130 and moved to (35, 35), any other at 130 by 182 at (58, 21). Exceptions are logged
        /// rather than raised.
        /// </summary>
        private void DisplayDetailCard(CardForm cf)
        {
            try
            {
                Card card = cf.Card;

                // Only display the image on face up card
                if (cf.FaceUp)
                {
                    StringBuilder builder = new StringBuilder();

                    // HtmlDecode turns entities in the stored name into characters.
                    builder.Append("Name: " + WebUtility.HtmlDecode(card.CardName) + " \n");
                    builder.Append("Card No: " + card.CardNo + " \n");
                    builder.Append("Color: " + card.CardColor + " \n");
                    builder.Append("Type: " + card.CardType + " \n");
                    builder.Append("Level:  " + card.CardLevel.ToString() + " \n");
                    builder.Append("Cost:  " + card.CardCost.ToString() + " \n");
                    builder.Append("Power:  " + card.CardPower.ToString() + " \n");
                    builder.Append("Soul: " + card.CardSoul.ToString() + " \n");
                    builder.Append("Trigger:  " + decodeSymbols(card.CardTrigger) + " \n");
                    builder.Append("Traits 1:  " + card.CardTrail1.ToString() + " \n");
                    builder.Append("Traits 2:  " + card.CardTrail2.ToString());

                    richTextBox1.Text = builder.ToString();
                    richTextBox2.Text = decodeSymbols(card.CardText);
                    detailImg.Image = cf.Texture;
                    if (cf.Texture.Bounds.Width > cf.Texture.Bounds.Height)
                    {
                        detailImg.Height = 130;
                        detailImg.Width = 182;
                        detailImgContainer.Width = detailImg.Width;
                        detailImgContainer.Height = detailImg.Height;
                        detailImgContainer.Left = 35;
                        detailImgContainer.Top = 35;
                    }
                    else
                    {
                        detailImg.Height = 182;
                        detailImg.Width = 130;
                        detailImgContainer.Width = detailImg.Width;
                        detailImgContainer.Height = detailImg.Height;
                        detailImgContainer.Left = 58;
                        detailImgContainer.Top = 21;
                    }
                }
            }
            catch (Exception e)
            {
                ShowLogs(e.Message);
            }
        }

        /// <summary>
        /// Replace all the java script symbol to normal words
        /// </summary>
        /// <param name="text">card description</param>
        /// <returns>New description with symbols replaced</returns>
        public String decodeSymbols(String text)
        {
            // check if the data from database null
            String newString = text;
            // Replacements run in order, so entity decoding comes first: "&#91;A&#93; Draw"
            // becomes "[A] Draw", then "[Auto] Draw", then "[Auto] Book". Replace is
            // case-sensitive, which is why upper- and lower-case tags are listed separately. A
            // null text throws on the first Replace; the message is logged and null is returned.
            try
            {

                // Since java sprip's [ is not recongnize to system, so have to translated to normal [...
                newString = newString.Replace("&#91;", "[");
                newString = newString.Replace("&#93;", "]");
                newString = newString.Replace("&nbsp;", "");
                newString = newString.Replace("<br>", "\n");
                newString = newString.Replace("\\b ", "");
                newString = newString.Replace(" \\b0", "");
                newString = newString.Replace("\\line", "\n");
                newString = newString.Replace("</br>", "");
                newString = newString.Replace("<b>", "");
                newString = newString.Replace("</b>", "");
                newString = newString.Replace("<B>", "");
                newString = newString.Replace("</B>", "");
                newString = newString.Replace("&#34;", "\"");
                newString = newString.Replace("&#35;", "#");
                newString = newString.Replace("&#38;", "&");
                newString = newString.Replace("&#39;", "\'");
                newString = newString.Replace("&#40;", "(");
                newString = newString.Replace("&#41;", ")");
                newString = newString.Replace("&#45;", "-");
                newString = newString.Replace("&#47;", "/");
                newString = newString.Replace("&#60;", "<");
                newString = newString.Replace("&#61;", "=");
                newString = newString.Replace("&#62;", ">");
                newString = newString.Replace("<i>", "");
                newString = newString.Replace("</i>", "");
                // The remaining lines rename terms and markers; each runs on the result of the one
                // before, so reordering them can change the output.
                newString = newString.Replace("BRAINSTORM", "CONCENTRATION");
                newString = newString.Replace("[A]", "[Auto]");
                newString = newString.Replace("[C]", "[Continuous]");
                newString = newString.Replace("[S]", "[Startup]");
                newString = newString.Replace("Soul Shot", "Flame");
                newString = newString.Replace("Soul Bounce ", "Wind");
                newString = newString.Replace("Salvage", "Gate");
                newString = newString.Replace("Draw", "Book");
                newString = newString.Replace("Treasure", "Gold");
                newString = newString.Replace("Soul Gate", "Arch");
                newString = newString.Replace("Stock", "Bag");
                newString = newString.Replace("ASSIST", "SUPPORT");
                // " ::" and ":: " become angle-quote pairs, so "a ::b:: c" reads "a <<b>> c".
                newString = newString.Replace(" ::", " <<");
                newString = newString.Replace(":: ", ">> ");
                newString = newString.Replace("for the turn", "for the rest of this turn");
            }
            catch (Exception e)
            {
                ShowLogs(e.Message);
            }
            return newString;
        }

        #endregion

        #region Vector2
        #region Calculate Method Region
        /// <summary>
        /// Calculate position of card drawing in hand
        /// </summary>
        /// <returns></returns>
        private Vector2 CalculateNewHandCardPosition()
        {
            // Called after the new card has been appended: it positions cards 0 to n-2 with
            // RefreshHand's formula and returns where the last, new card belongs without moving
            // it. For 10 cards it returns zone X + 20 + 51 * 9 = X + 479. With zero or one card it
            // returns the zone corner offset by 20. Hand DrawOrder is re-stamped as in
            // RefreshHand.
            Vector2 v = Vector2.Zero;

            float handsize = 560;

            float distance = 5;

            float handDraworder = 0.3f;
            if (cardHandImage.Count > 1)
            {
                // 60 is the width and 5 is the distance between, 560 is the usable hand width. 
                float x = cardHandImage.Count * (cardMiniWidth + distance);

                // Check if the hand can fill up the handzone width. 
                float remainspace = x - handsize;
                if (remainspace > 0)
                {

                    distance = remainspace / cardHandImage.Count;
                    cardHandImage[0].Rect.X = myHandZone.Rect.X + 20;
                    cardHandImage[0].Rect.Y = myHandZone.Rect.Y + 20;
                    // The loop stops before the last index, leaving the newest card for the caller
                    // to animate.
                    for (int i = 1; i < (cardHandImage.Count - 1); i++)
                    {
                        cardHandImage[i].Rect.X = myHandZone.Rect.X + 20 + cardMiniWidth * i - distance * i;
                        cardHandImage[i].Rect.Y = myHandZone.Rect.Y + 20;
                    }
                    float vX = myHandZone.Rect.X + 20 + cardMiniWidth * (cardHandImage.Count - 1) - distance * (cardHandImage.Count - 1);
                    float vY = myHandZone.Rect.Y + 20;
                    v = new Vector2(vX, vY);
                }
                else
                {
                    distance = 5;
                    cardHandImage[0].Rect.X = myHandZone.Rect.X + 20;
                    cardHandImage[0].Rect.Y = myHandZone.Rect.Y + 20;
                    for (int i = 1; i < (cardHandImage.Count - 1); i++)
                    {
                        cardHandImage[i].Rect.X = myHandZone.Rect.X + 20 + (cardMiniWidth + distance) * i;
                        cardHandImage[i].Rect.Y = myHandZone.Rect.Y + 20;
                    }
                    float vX = myHandZone.Rect.X + 20 + (cardMiniWidth + distance) * (cardHandImage.Count - 1);
                    float vY = myHandZone.Rect.Y + 20;
                    v = new Vector2(vX, vY);
                }
            }
            else
            {
                v = new Vector2(myHandZone.Rect.X + 20, myHandZone.Rect.Y + 20);
            }

            foreach (CardForm a in cardHandImage)
            {
                a.DrawOrder = handDraworder;
                handDraworder = handDraworder - 0.0001f;
            }

            return v;
        }



        #endregion
        #endregion

        #region ContextMenu Region

        /// <summary>
        /// The first item depends on the card type compared in lower case (character, climax or
        /// event), and the rest are common. Every item goes to HandMenu_Click, which reads the card
        /// from the item's Tag.
        /// </summary>
        private ContextMenu getHandMenu(CardForm cf)
        {
            ContextMenu menu = new ContextMenu(this.Manager);
            menu.Init();
            menu.TextColor = Microsoft.Xna.Framework.Color.White;
            if (cf.Card.CardType.ToLower() == "character")
                menu.Items.Add(new MenuItem("To Stage"));
            if (cf.Card.CardType.ToLower() == "climax")
                menu.Items.Add(new MenuItem("Use Climax"));
            if (cf.Card.CardType.ToLower() == "event")
                menu.Items.Add(new MenuItem("Use Event"));
            menu.Items.Add(new MenuItem("Discard"));
            menu.Items.Add(new MenuItem("To Top Library"));
            menu.Items.Add(new MenuItem("To Bottom Library"));
            menu.Items.Add(new MenuItem("To Memory"));
            menu.Items.Add(new MenuItem("To Stock"));
            menu.Items.Add(new MenuItem("To Clock"));
            menu.Items.Add(new MenuItem("To Level"));

            foreach (MenuItem mi in menu.Items)
            {
                mi.Click += new TomShane.Neoforce.Controls.EventHandler(HandMenu_Click);
            }
            return menu;
        }

        /// <summary>
        /// Only character cards get Change Zone, Rest and Reverse; To_Climax also attaches this
        /// menu to climax cards.
        /// </summary>
        private ContextMenu getStageMenu(CardForm cf)
        {
            ContextMenu menu = new ContextMenu(this.Manager);
            menu.Init();
            menu.TextColor = Microsoft.Xna.Framework.Color.White;
            if (cf.Card.CardType.ToLower() == "character")
            {
                menu.Items.Add(new MenuItem("Change Zone"));
                menu.Items.Add(new MenuItem("Rest"));
                menu.Items.Add(new MenuItem("Reverse"));
            }
            menu.Items.Add(new MenuItem("To Hand"));
            menu.Items.Add(new MenuItem("To Waiting Room"));
            menu.Items.Add(new MenuItem("To Top Library"));
            menu.Items.Add(new MenuItem("To Bottom Library"));
            menu.Items.Add(new MenuItem("To Stock"));
            menu.Items.Add(new MenuItem("To Level"));
            menu.Items.Add(new MenuItem("To Clock"));
            menu.Items.Add(new MenuItem("To Memory"));

            foreach (MenuItem mi in menu.Items)
            {
                mi.Click += new TomShane.Neoforce.Controls.EventHandler(StageMenu_Click);
            }
            return menu;


        }

        /// <summary>
        /// Pay Cost acts on the top stock card, while Send To Waiting Room acts on the clicked
        /// card.
        /// </summary>
        private ContextMenu getStockMenu(CardForm cf)
        {
            ContextMenu menu = new ContextMenu(this.Manager);
            menu.Init();
            menu.TextColor = Microsoft.Xna.Framework.Color.White;

            menu.Items.Add(new MenuItem("Pay Cost"));
            menu.Items.Add(new MenuItem("View Stock"));
            menu.Items.Add(new MenuItem("Send To Waiting Room"));

            foreach (MenuItem mi in menu.Items)
            {
                mi.Click += new TomShane.Neoforce.Controls.EventHandler(StockMenu_Click);
            }
            return menu;

        }

        /// <summary>
        /// Offers To Stage or To Climax by card type, then the shared moves; all go to
        /// ClockMenu_Click.
        /// </summary>
        private ContextMenu getClockMenu(CardForm cf)
        {
            ContextMenu menu = new ContextMenu(this.Manager);
            menu.Init();
            menu.TextColor = Microsoft.Xna.Framework.Color.White;
            if (cf.Card.CardType.ToLower() == "character")
                menu.Items.Add(new MenuItem("To Stage"));
            if (cf.Card.CardType.ToLower() == "climax")
                menu.Items.Add(new MenuItem("To Climax"));
            menu.Items.Add(new MenuItem("To Hand"));
            menu.Items.Add(new MenuItem("To Waiting Room"));
            menu.Items.Add(new MenuItem("To Top Library"));
            menu.Items.Add(new MenuItem("To Bottom Library"));
            menu.Items.Add(new MenuItem("To Memory"));
            menu.Items.Add(new MenuItem("To Stock"));
            menu.Items.Add(new MenuItem("To Level"));

            foreach (MenuItem mi in menu.Items)
            {
                mi.Click += new TomShane.Neoforce.Controls.EventHandler(ClockMenu_Click);
            }
            return menu;

        }

        /// <summary>
        /// Attached once to the waiting room zone rather than to each card.
        /// </summary>
        private ContextMenu getWaitingRoomMenu()
        {
            ContextMenu menu = new ContextMenu(this.Manager);
            menu.Init();
            menu.TextColor = Microsoft.Xna.Framework.Color.White;

            menu.Items.Add(new MenuItem("View Waiting Room"));
            menu.Items.Add(new MenuItem("Return All To Library"));
            menu.Items.Add(new MenuItem("Return Top To Library"));

            foreach (MenuItem mi in menu.Items)
            {
                mi.Click += new TomShane.Neoforce.Controls.EventHandler(WaitingRoomMenu_Click);
            }
            return menu;

        }

        /// <summary>
        /// Items go to MemoryMenu_Click.
        /// </summary>
        private ContextMenu getMemoryMenu()
        {
            ContextMenu menu = new ContextMenu(this.Manager);
            menu.Init();
            menu.TextColor = Microsoft.Xna.Framework.Color.White;

            menu.Items.Add(new MenuItem("View Memory"));
            menu.Items.Add(new MenuItem("Return All To Library"));
            menu.Items.Add(new MenuItem("Return Top Card"));

            foreach (MenuItem mi in menu.Items)
            {
                mi.Click += new TomShane.Neoforce.Controls.EventHandler(MemoryMenu_Click);
            }
            return menu;
        }

        #endregion

        #region Event Region
        /// <summary>
        /// Builds a dialog with a text box and a Load button; clicking Load closes the dialog.
        /// </summary>
        private void btnLoadDeck_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            Dialog dlg = new Dialog(Manager);
            dlg.Init();
            Manager.Add(dlg);

            dlg.Top = 200;
            dlg.Left = 300;
            dlg.Width = 300;
            dlg.Height = 200;

            TextBox textBox = new TextBox(Manager);
            textBox.Init();
            dlg.Add(textBox);

            textBox.Top = 80;
            textBox.Left = 10;
            textBox.Width = 200;

            Button btnAccept = new Button(Manager);
            btnAccept.Init();
            dlg.Add(btnAccept);

            btnAccept.Top = 80;
            btnAccept.Left = 220;
            btnAccept.Text = "Load";
            btnAccept.Click += (sender2, e2) =>
            {
                dlg.Close();
            };
        }

        /// <summary>
        /// The top of the deck is the last list element; an empty deck is ignored.
        /// </summary>
        private void deck_DoubleClick(object sender, FormEventData e)
        {
            if (cardDeckImage.Count == 0) return;
            CardForm cf = cardDeckImage.Last();
            cardDeckImage.RemoveAt(cardDeckImage.Count - 1);
            To_Hand(cf);
        }

        private void DeckMenu_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {

            MenuItem mi = sender as MenuItem;

            // With an empty deck only Shuffle and View Library go on, since every other item takes
            // the last element.
            if (cardDeckImage.Count == 0 && mi.Text != "Shuffle" && mi.Text != "View Library") return;

            if (mi.Text == "Draw")
            {
                CardForm cf = cardDeckImage.Last();
                cardDeckImage.RemoveAt(cardDeckImage.Count - 1);
                To_Hand(cf);
            }

            if (mi.Text == "Concentrate")
            {
                // Concentrate sends the top card straight to the waiting room.
                CardForm cf = cardDeckImage.Last();
                cardDeckImage.RemoveAt(cardDeckImage.Count - 1);
                To_WaitingRoom(cf);
            }

            if (mi.Text == "Shuffle")
            {

                Shuffle_Deck_Animation(0);

            }

            if (mi.Text == "Trigger")
            {
                CardForm cf = cardDeckImage.Last();
                cardDeckImage.RemoveAt(cardDeckImage.Count - 1);
                // Trigger removes the top card and shows it face up at (590, 360); the move's
                // callback starts a two-second timer that turns the card face down and puts it in
                // stock.
                cf.FaceUp = true;

                Action callback = delegate
                {
                    TimerCallback timerCallback = delegate(Object state)
                    {

                        cf.FaceUp = false;
                        lock (this)
                        To_Stock(cf);

                        // A Timer built with only a callback passes itself as state, so the
                        // callback can dispose it; Change(2000, 0) fires once after two seconds.
                        Timer timer = (Timer)state;
                        timer.Dispose();
                    };

                    Timer waitTimer = new Timer(timerCallback);
                    waitTimer.Change(2000, 0);
                };
                cf.MoveBySpeed(590f, 360f, 1000, callback);

            }

            if (mi.Text == "View Library")
            {
                View_Library();
            }

            if (mi.Text == "Reveal Top")
            {
                // Reveal Top leaves the card in the deck list, remembers its position and sends it
                // back there face down two seconds after it arrives.
                CardForm cf = cardDeckImage.Last();
                float x = cf.Rect.X;
                float y = cf.Rect.Y;
                cf.FaceUp = true;

                Action callback = delegate
                {
                    TimerCallback timerCallback = delegate(Object state)
                    {

                        cf.FaceUp = false;
                        cf.MoveBySpeed(x, y, 1000);

                        Timer timer = (Timer)state;
                        timer.Dispose();
                    };

                    Timer waitTimer = new Timer(timerCallback);
                    waitTimer.Change(2000, 0);
                };
                cf.MoveBySpeed(590f, 360f, 1000, callback);

            }

            if (mi.Text == "To Stock")
            {
                // The top card is removed here because To_Stock and To_Clock only add it to their
                // own list.
                CardForm cf = cardDeckImage.Last();
                cardDeckImage.RemoveAt(cardDeckImage.Count - 1);
                To_Stock(cf);
            }

            if (mi.Text == "To Clock")
            {
                CardForm cf = cardDeckImage.Last();
                cardDeckImage.RemoveAt(cardDeckImage.Count - 1);
                To_Clock(cf);
            }
        }

        private void HandMenu_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {

            MenuItem mi = sender as MenuItem;
            CardForm cf = (CardForm)mi.Tag;
            if (cf == null) return;

            // To Stage leaves the card in hand until a slot is clicked, since ChooseStage_OnClick
            // removes it, so a cancelled choice keeps it in hand. Every other item removes it from
            // the hand, lays the hand out again and drops its menu before the move method attaches
            // a new one.
            if (mi.Text != "To Stage")
            {
                cardHandImage.Remove(cf);
                RefreshHand();
                cf.ContextMenu = null;
            }

            if (mi.Text == "To Stage")
                To_Stage(cf);
            else if (mi.Text == "Use Climax")
                To_Climax(cf);
            else if (mi.Text == "Use Event")
                Use_Event(cf);
            else if (mi.Text == "Discard")
                To_WaitingRoom(cf);
            else if (mi.Text == "To Top Library")
                To_TopDeck(cf);
            else if (mi.Text == "To Bottom Library")
                To_BottomDeck(cf);
            else if (mi.Text == "To Stock")
                To_Stock(cf);
            else if (mi.Text == "To Clock")
                To_Clock(cf);
            else if (mi.Text == "To Level")
                To_Level(cf);
            else if (mi.Text == "To Memory")
                To_Memory(cf);

        }

        private void StageMenu_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            CardForm cf = (CardForm)mi.Tag;
            if (cf == null) return;

            // Moves that leave the stage clear the card from whichever slot holds it, zero and
            // blank the spin box at the same index, and clear the climax slot if it holds the
            // card; Change Zone, Rest and Reverse keep the card in place.
            if (mi.Text != "Change Zone" && mi.Text != "Rest" && mi.Text != "Reverse")
            {
                for (int i = 0; i < stageList.Count; i++)
                {
                    if (stageList[i].Value == cf)
                    {
                        stageList[i].Value = null;
                        powerDisplayList[i].Value = 0;
                        powerDisplayList[i].Text = "";
                    }
                }
                if (myClimax.Value == cf)
                    myClimax.Value = null;
                cf.ContextMenu = null;
            }

            if (mi.Text == "To Hand")
                To_Hand(cf);
            else if (mi.Text == "Change Zone")
            {
            }
            else if (mi.Text == "Rest")
            {
                // 13=70-57=90-77
                if (cf.RotateFlip == CardForm.RotateFlipType.RotateFlipNone)
                {
                    // Turning a 60 by 86 card sideways about its centre shifts its box by half the
                    // difference, (86 - 60) / 2 = 13, hence X minus 13 and Y plus 13; turning back
                    // undoes it.
                    cf.RotateFlip = CardForm.RotateFlipType.Rotate270FlipNone;
                    cf.Rect.X -= 13;
                    cf.Rect.Y += 13;
                }
                else if (cf.RotateFlip == CardForm.RotateFlipType.Rotate270FlipNone)
                {
                    cf.RotateFlip = CardForm.RotateFlipType.RotateFlipNone;
                    cf.Rect.X += 13;
                    cf.Rect.Y -= 13;
                }
                else if (cf.RotateFlip == CardForm.RotateFlipType.Rotate180FlipNone)
                {
                    // An upside-down card is rested straight to 270 degrees with the same offset.
                    cf.RotateFlip = CardForm.RotateFlipType.Rotate270FlipNone;
                    cf.Rect.X -= 13;
                    cf.Rect.Y += 13;
                }

            }
            else if (mi.Text == "Reverse")
            {
                // Reverse toggles between upright and 180 degrees; a rested card is stood up
                // first, undoing the 13-pixel shift.
                if (cf.RotateFlip == CardForm.RotateFlipType.RotateFlipNone)
                {
                    cf.RotateFlip = CardForm.RotateFlipType.Rotate180FlipNone;
                }
                else if (cf.RotateFlip == CardForm.RotateFlipType.Rotate270FlipNone)
                {
                    cf.RotateFlip = CardForm.RotateFlipType.Rotate180FlipNone;
                    cf.Rect.X += 13;
                    cf.Rect.Y -= 13;
                }
                else if (cf.RotateFlip == CardForm.RotateFlipType.Rotate180FlipNone)
                {
                    cf.RotateFlip = CardForm.RotateFlipType.RotateFlipNone;
                }
            }

            else if (mi.Text == "To Waiting Room")
                To_WaitingRoom(cf);
            else if (mi.Text == "To Top Library")
                To_TopDeck(cf);
            else if (mi.Text == "To Bottom Library")
                To_BottomDeck(cf);
            else if (mi.Text == "To Stock")
                To_Stock(cf);
            else if (mi.Text == "To Clock")
                To_Clock(cf);
            else if (mi.Text == "To Level")
                To_Level(cf);
            else if (mi.Text == "To Memory")
                To_Memory(cf);
        }

        private void StockMenu_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {

            MenuItem mi = sender as MenuItem;
            CardForm cf = (CardForm)mi.Tag;
            if (cf == null) return;

            // Pay Cost ignores the clicked card and pays from the top (last) of the stock; in
            // every branch RefreshStock closes the gap afterwards.
            if (mi.Text == "Pay Cost")
            {
                cf = cardStockImage.Last();
                cardStockImage.Remove(cf);
                To_WaitingRoom(cf);
            }
            else if (mi.Text == "View Stock")
                View_Stock();
            else if (mi.Text == "Send To Waiting Room")
            {
                cardStockImage.Remove(cf);
                To_WaitingRoom(cf);
            }

            RefreshStock();

        }

        private void ClockMenu_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            CardForm cf = (CardForm)mi.Tag;
            if (cf == null) return;

            // As with the hand, To Stage keeps the card in the clock until a slot is chosen; every
            // other item removes it and lays the clock out again first.
            if (mi.Text != "To Stage")
            {
                cardClockImage.Remove(cf);
                cf.ContextMenu = null;
                RefreshClock();
            }

            if (mi.Text == "To Stage")
                To_Stage(cf);
            else if (mi.Text == "To Climax")
                To_Climax(cf);
            else if (mi.Text == "To Hand")
                To_Hand(cf);
            else if (mi.Text == "To Waiting Room")
                To_WaitingRoom(cf);
            else if (mi.Text == "To Top Library")
                To_TopDeck(cf);
            else if (mi.Text == "To Bottom Library")
                To_BottomDeck(cf);
            else if (mi.Text == "To Stock")
                To_Stock(cf);
            else if (mi.Text == "To Level")
                To_Level(cf);
            else if (mi.Text == "To Memory")
                To_Memory(cf);

        }

        private void WaitingRoomMenu_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            MenuItem mi = sender as MenuItem;

            // An empty waiting room makes every item do nothing, View included.
            if (cardWRImage.Count == 0) return;

            if (mi.Text == "View Waiting Room")
            {
                View_WaitingRoom();
            }
            else if (mi.Text == "Return All To Library")
            {
                Return_All_WR_To_Deck();
            }
            else if (mi.Text == "Return Top To Library")
            {
                // Return Top moves the top card onto the top of the deck; it is turned face down
                // only in the move callback, so it travels face up.
                CardForm cf = cardWRImage.Last();
                cardWRImage.RemoveAt(cardWRImage.Count - 1);
                Action callback = delegate
                {

                    cf.FaceUp = false;
                };
                cf.RotateFlip = CardForm.RotateFlipType.RotateFlipNone;
                cardDeckImage.Add(cf);
                // Here DrawOrder steps by 0.001 per deck card.
                cf.DrawOrder = 0.4f - 0.001f * (cardDeckImage.Count - 1);
                cf.MoveBySpeed(myDeck.Rect.X + (cardDeckImage.Count - 1) / 6, myDeck.Rect.Y - (cardDeckImage.Count - 1) / 6, 1500, callback);
            }
        }

        private void MemoryMenu_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
        }
        #endregion

        #region Event Handling
        private void ChooseStage_OnClick(object sender, FormEventData e)
        {
            // Runs when a highlighted slot is clicked. It unhooks and unhighlights every slot so
            // the choice happens once, removes processingCard from hand and clock (List.Remove
            // does nothing for an absent item), lays both out again, then places the card. A card
            // already in the slot goes to the waiting room first.
            Image Stage = (Image)sender;
            CardForm stageCard = (CardForm)Stage.Value;

            foreach (Image theStage in stageList)
            {
                theStage.OnClick -= ChooseStage_OnClick;
                theStage.Texture = cardZoneTexture;

            }

            cardHandImage.Remove(processingCard);
            cardClockImage.Remove(processingCard);

            RefreshHand();
            RefreshClock();

            //Change
            if (Stage.Value != null)
            {
                stageCard = (CardForm)Stage.Value;
                To_WaitingRoom(stageCard);
                Stage.Value = processingCard;
                To_Stage(processingCard, Stage);
            }
            else
            {
                Stage.Value = processingCard;
                stageCard = (CardForm)Stage.Value;
                To_Stage(stageCard, Stage);
            }
        }

        private void CancelChooseStage_OnClick(MouseState mouseState, MouseState lastMouseState)
        {
            // Right-click during selection restores every slot and unsubscribes itself;
            // processingCard stays in its source list.
            foreach (Image Stage in stageList)
            {
                Stage.OnClick -= ChooseStage_OnClick;
                Stage.Texture = cardZoneTexture;

            }

            OnRightMouseClick -= CancelChooseStage_OnClick;
        }
        private void chatEnter_KeyDown(object sender, TomShane.Neoforce.Controls.KeyEventArgs e)
        {
            // On Enter, a non-empty line is added to the chat log with the local time and the
            // literal "[Name]" tag, and the box is cleared.
            string strMsg = chatEnter.Text;
            //Press Enter
            if (e.Key == Keys.Enter)
            {
                if (strMsg != "")
                {
                    txtChatLog.Text += "[" + System.DateTime.Now.ToLongTimeString() + "]" + "[Name]: " + strMsg + "\n";
                    chatEnter.Text = "";
                }
            }
            
        }
        #endregion

        private void powerDisplay_KeyDown(object sender, TomShane.Neoforce.Controls.KeyEventArgs e)
        {
            // Enter drops focus; any key other than a top-row or keypad digit is marked handled so
            // the box does not receive it.
            TomShane.Neoforce.Controls.TextBox box = (TomShane.Neoforce.Controls.TextBox)sender;
            if (e.Key == Keys.Enter)
            {
                box.Focused = false;
            }
            else if (e.Key != Keys.D0 && e.Key != Keys.D1 && e.Key != Keys.D2 && e.Key != Keys.D3 &&
                      e.Key != Keys.D4 && e.Key != Keys.D5 && e.Key != Keys.D6 && e.Key != Keys.D7 &&
                      e.Key != Keys.D8 && e.Key != Keys.D9 && e.Key != Keys.NumPad0 && e.Key != Keys.NumPad1 &&
                      e.Key != Keys.NumPad2 && e.Key != Keys.NumPad3 && e.Key != Keys.NumPad4 && e.Key != Keys.NumPad5 &&
                      e.Key != Keys.NumPad6 && e.Key != Keys.NumPad7 && e.Key != Keys.NumPad8 && e.Key != Keys.NumPad9)
            {
                e.Handled = true;
            }
        }


        private void ContextMenu_Item_Selected(Menu sender, int index)
        {
            // Index 0 skips to the next song and 1 to the previous; 2 pauses or resumes depending
            // on its current label and swaps the label. The menu is hidden after any selection.
            if (index == 0)
            {
                MediaPlayer.MoveNext();
            }
            if (index == 1)
            {
                MediaPlayer.MovePrevious();
            }
            if (index == 2)
            {
                if (ContextMenu.ItemsList[2] == "Pause")
                {
                    MediaPlayer.Pause();
                    ContextMenu.ItemsList[2] = "Resume";
                }
                else if (ContextMenu.ItemsList[2] == "Resume")
                {
                    MediaPlayer.Resume();
                    ContextMenu.ItemsList[2] = "Pause";
                }
            }
            ContextMenu.Hide();
        }

        private void InGameScreen_OnRightMouseClick(MouseState mouseState, MouseState lastMouseState)
        {
        }


        #region Sent message

        private void CardForm_Hover(Object sender, FormEventData e)
        {
            // Hovering a table card shows its details.
            CardForm cf = (CardForm)sender;
            DisplayDetailCard(cf);
        }

        private void card_MouseOver(object sender, TomShane.Neoforce.Controls.MouseEventArgs e)
        {
            // Expects the PictureBox Tag to hold a CardForm, as View_Library, View_WaitingRoom and
            // View_Stock set it; with no face-up check, face-down cards shown in those windows
            // display their details too.
            PictureBox pb = (PictureBox)sender;
            CardForm cf = (CardForm)pb.Tag;
            Card card = cf.Card;

            StringBuilder builder = new StringBuilder();

            builder.Append("Name: " + WebUtility.HtmlDecode(card.CardName) + " \n");
            builder.Append("Card No: " + card.CardNo + " \n");
            builder.Append("Color: " + card.CardColor + " \n");
            builder.Append("Type: " + card.CardType + " \n");
            builder.Append("Level:  " + card.CardLevel.ToString() + " \n");
            builder.Append("Cost:  " + card.CardCost.ToString() + " \n");
            builder.Append("Power:  " + card.CardPower.ToString() + " \n");
            builder.Append("Soul: " + card.CardSoul.ToString() + " \n");
            builder.Append("Trigger:  " + decodeSymbols(card.CardTrigger) + " \n");
            builder.Append("Traits 1:  " + card.CardTrail1.ToString() + " \n");
            builder.Append("Traits 2:  " + card.CardTrail2.ToString());

            richTextBox1.Text = builder.ToString();
            richTextBox2.Text = decodeSymbols(card.CardText);
            detailImg.Image = cf.Texture;
            if (cf.Texture.Bounds.Width > cf.Texture.Bounds.Height)
            {
                detailImg.Height = 130;
                detailImg.Width = 182;
                detailImgContainer.Width = detailImg.Width;
                detailImgContainer.Height = detailImg.Height;
                detailImgContainer.Left = 35;
                detailImgContainer.Top = 35;
            }
            else
            {
                detailImg.Height = 182;
                detailImg.Width = 130;
                detailImgContainer.Width = detailImg.Width;
                detailImgContainer.Height = detailImg.Height;
                detailImgContainer.Left = 58;
                detailImgContainer.Top = 21;
            }
        }

        #endregion     

        #region Image Logic
        // To metholds...
        /// <summary>
        /// Moves a card from one of your zones and into your Waiting Room
        /// </summary>
        /// <param name="cf">The card being moved</param>
        private void To_WaitingRoom(CardForm cf)
        {
            // Increment(to front layer) all cards in Waiting Room
            float handDraworder = 0.4f;
            // Restacks the existing pile with the six-card offset and a falling DrawOrder, then
            // gives the new card the next position and the next lower DrawOrder, face up and
            // upright. With seven cards already there, the new one goes to X + 1, Y - 1. Callers
            // remove the card from its source list first.
            int i = 0;
            foreach (CardForm a in cardWRImage)
            {
                a.DrawOrder = handDraworder;
                a.Rect.X = myWaitingRoom.Rect.X + i / 6;
                a.Rect.Y = myWaitingRoom.Rect.Y - i / 6;
                handDraworder = handDraworder - 0.0001f;
                i++;
            }

            cf.RotateFlip = CardForm.RotateFlipType.RotateFlipNone;
            cf.FaceUp = true;
            cf.DrawOrder = handDraworder;
            cardWRImage.Add(cf);
            cf.ContextMenu = null;
            cf.MoveBySpeed(myWaitingRoom.Rect.X + i / 6, myWaitingRoom.Rect.Y - i / 6, 1500);
        }

        /// <summary>
        /// Highlights the stage zones so the player can pick where the card goes
        /// </summary>
        /// <param name="cf">The card to be played</param>
        private void To_Stage(CardForm cf)
        {
            // Starts a slot choice: each slot gets the click handler (removed first so it is never
            // doubled) and the highlight texture. The right-click cancel handler is also removed
            // and then added, so the five passes leave one subscription.
            foreach (Image Stage in stageList)
            {
                Stage.OnClick -= ChooseStage_OnClick;
                Stage.OnClick += ChooseStage_OnClick;
                Stage.Texture = cardZoneHighlightTexture;
                OnRightMouseClick -= CancelChooseStage_OnClick;
                OnRightMouseClick += CancelChooseStage_OnClick;
            }

            processingCard = cf;
        }

        /// <summary>
        /// Draws a card from a deck into players hand
        /// </summary>
        /// <param name="cf">The Card being drawn</param>
        private void To_Hand(CardForm cf)
        {
            // Added before CalculateNewHandCardPosition, which returns the place for the last card
            // in the list.
            cardHandImage.Add(cf);

            cf.RotateFlip = CardForm.RotateFlipType.RotateFlipNone;
            cf.ContextMenu = getHandMenu(cf);
            cf.FaceUp = true;
            // Get the target positin of drawing card
            Vector2 v = CalculateNewHandCardPosition();

            cf.MoveBySpeed(v.X, v.Y, 1500);
        }

        private void To_Clock(CardForm cf)
        {
            // The target uses the count before the card is added, which is the new card's index:
            // with three clock cards already there, it goes to zone X + 90.
            float ClockDrawOrder = 0.40f;

            cf.RotateFlip = CardForm.RotateFlipType.RotateFlipNone;
            cf.FaceUp = true;
            cf.ContextMenu = getClockMenu(cf);

            // Move then
            cf.MoveBySpeed(myClockZone.Rect.X + 30 * cardClockImage.Count, myClockZone.Rect.Y, 1000);

            cardClockImage.Add(cf);

            foreach (CardForm a in cardClockImage)
            {
                a.DrawOrder = ClockDrawOrder;
                ClockDrawOrder = ClockDrawOrder - 0.0001f;
            }
        }

        private void To_Stock(CardForm cf)
        {
            // Spacing is picked from the count before adding, while the RefreshStock callback uses
            // the count after: the 11th card targets Y + 200 (10 * 20), then RefreshStock moves
            // the whole pile to the 15-pixel step, putting it at Y + 150.
            float StockDrawOrder = 0.40f;
            float distance = 20;
            if (cardStockImage.Count > 10)
            {
                distance = 15;
            }
            if (cardStockImage.Count > 15)
            {
                distance = 10;
            }
            Action callback = delegate
            {
                RefreshStock();
            };
            cf.FaceUp = false;
            cf.RotateFlip = CardForm.RotateFlipType.Rotate270FlipNone;
            cf.MoveBySpeed(myStockZone.Rect.X, myStockZone.Rect.Y + distance * cardStockImage.Count, 1500, callback);
            cf.ContextMenu = getStockMenu(cf);
            cardStockImage.Add(cf);

            foreach (CardForm a in cardStockImage)
            {
                a.DrawOrder = StockDrawOrder;
                StockDrawOrder = StockDrawOrder - 0.0001f;
            }
        }

        private void To_Level(CardForm cf)
        {
            // With all three level slots filled, the card is not moved and no slot changes;
            // otherwise the first empty slot takes it.
            if (myLevel1.Value != null && myLevel2.Value != null && myLevel3.Value != null)
            {
                return;
            }
            else
            {
                // 0.35 for the first level card, then 0.29 and 0.28 for the second and third.
                cf.DrawOrder = 0.35f;
                cf.RotateFlip = CardForm.RotateFlipType.Rotate90FlipNone;
                if (myLevel1.Value == null)
                {
                    myLevel1.Value = cf;
                    cf.MoveBySpeed(myLevel1.Rect.X, myLevel1.Rect.Y, 1500);
                }
                else if (myLevel2.Value == null)
                {
                    cf.DrawOrder = 0.29f;
                    myLevel2.Value = cf;
                    cf.MoveBySpeed(myLevel2.Rect.X, myLevel2.Rect.Y, 1500);
                }
                else if (myLevel3.Value == null)
                {
                    cf.DrawOrder = 0.28f;
                    myLevel3.Value = cf;
                    cf.MoveBySpeed(myLevel3.Rect.X, myLevel3.Rect.Y, 1500);
                }

            }

        }

        private void To_Memory(CardForm cf)
        {
            // Stacked with the six-card offset, at DrawOrder 0.3 minus 0.001 per card already
            // there.
            cf.RotateFlip = CardForm.RotateFlipType.Rotate90FlipNone;

            cardMemoryImage.Add(cf);

            cf.DrawOrder = 0.3f - 0.001f * (cardMemoryImage.Count - 1);
            cf.MoveBySpeed(myMemory.Rect.X + (cardMemoryImage.Count - 1) / 6, myMemory.Rect.Y - (cardMemoryImage.Count - 1) / 6, 1500);
        }

        private void To_Stage(CardForm cf, Image destination)
        {
            // X + 13 centres the 60-wide card in the 86-wide slot. The menu and the spin-box power
            // are set only in the move callback.
            cf.DrawOrder = 0.30f;
            cf.RotateFlip = CardForm.RotateFlipType.RotateFlipNone;

            Action callback = delegate
            {
                cf.ContextMenu = getStageMenu(cf);
                if (destination == myChar1)
                    powerDisplay1.SetValue(cf.Card.CardPower);
                if (destination == myChar2)
                    powerDisplay2.SetValue(cf.Card.CardPower);
                if (destination == myChar3)
                    powerDisplay3.SetValue(cf.Card.CardPower);
                if (destination == myChar4)
                    powerDisplay4.SetValue(cf.Card.CardPower);
                if (destination == myChar5)
                    powerDisplay5.SetValue(cf.Card.CardPower);
            };

            cf.MoveBySpeed(destination.Rect.X + 13, destination.Rect.Y, 1500, callback);
            ShowLogs("Play Character");

        }

        private void To_TopDeck(CardForm cf)
        {
            // Appending makes it the new top, since draws take the last element.
            cf.FaceUp = false;
            cf.RotateFlip = CardForm.RotateFlipType.RotateFlipNone;
            cardDeckImage.Add(cf);
            cf.MoveBySpeed(myDeck.Rect.X + (cardDeckImage.Count - 1) / 6, myDeck.Rect.Y - (cardDeckImage.Count - 1) / 6, 1500);
            cf.DrawOrder = 0.4f - 0.001f * (cardDeckImage.Count - 1);
        }

        private void To_BottomDeck(CardForm cf)
        {
            // Inserting at 0 makes it the bottom; the card first moves to the deck's base
            // position, then the callback restacks every card with the six-card offset and a
            // DrawOrder falling from 0.4.
            cf.FaceUp = false;
            cf.RotateFlip = CardForm.RotateFlipType.RotateFlipNone;
            cardDeckImage.Insert(0, cf);

            //Enumeration all cards in deck and update layer & position to whole deck
            Action callback = delegate
            {
                int i = 0;
                foreach (CardForm deckCard in cardDeckImage)
                {
                    deckCard.Rect.X = myDeck.Rect.X + i / 6;
                    deckCard.Rect.Y = myDeck.Rect.Y - i / 6;
                    deckCard.DrawOrder = 0.4f - 0.0001f * i;
                    deckCard.FaceUp = false;
                    i++;

                }
            };
            cf.MoveBySpeed(myDeck.Rect.X, myDeck.Rect.Y, 1500, callback);
        }

        private void To_Climax(CardForm cf)
        {
            // An existing climax is sent to the waiting room before the new card takes the slot.
            if (myClimax.Value != null)
            {
                CardForm oldClimax = (CardForm)myClimax.Value;
                oldClimax.RotateFlip = CardForm.RotateFlipType.RotateFlipNone;
                To_WaitingRoom(oldClimax);
            }
            myClimax.Value = cf;

            cf.DrawOrder = 0.30f;
            cf.RotateFlip = CardForm.RotateFlipType.Rotate90FlipNone;
            cf.ContextMenu = getStageMenu(cf);
            cf.MoveBySpeed(myClimax.Rect.X, myClimax.Rect.Y, 1500);
        }

        private void Use_Event(CardForm cf)
        {

            Action callback = delegate
            {
                //Only displayed for a short time
                TimerCallback timerCallback = delegate(Object state)
                {
                    lock (this)
                    To_WaitingRoom(cf);
                    Timer timer = (Timer)state;
                    timer.Dispose();
                };

                Timer waitTimer = new Timer(timerCallback);
                waitTimer.Change(2000, 0);

            };

            // DrawOrder 0.0 is the lowest value given to any card; the event card is shown over
            // the second stage slot and goes to the waiting room two seconds after it arrives.
            cf.DrawOrder = 0.0f;
            cf.MoveBySpeed(myChar2.Rect.X + 10, myChar2.Rect.Y + 40, 1500, callback);

        }

        private void Shuffle_Deck_Animation(int times)
        {
            // Animates one card at a time through callbacks: card i slides 20 left, the Back step
            // slides it 20 right and calls this with i + 1. When the index reaches the count, the
            // list is shuffled and restacked face down. Three cards give six moves then the
            // shuffle; an empty deck is shuffled at once.
            if (times == cardDeckImage.Count)
            {
                cardDeckImage.Shuffle();
                int i = 0;
                foreach (CardForm cf in cardDeckImage)
                {
                    cf.Rect.X = myDeck.Rect.X + i / 6;
                    cf.Rect.Y = myDeck.Rect.Y - i / 6;
                    cf.DrawOrder = 0.4f - 0.0001f * i;
                    cf.FaceUp = false;
                    i++;
                }
                return;
            }
            float newX = cardDeckImage[times].Rect.X - 20;

            Action callback = delegate
            {
                Shuffle_Deck_Animation_Back(times);
            };
            cardDeckImage[times].MoveBySpeed(newX, cardDeckImage[times].Rect.Y, 1000, callback);
        }

        private void Shuffle_Deck_Animation_Back(int times)
        {
            // Stops when the index has reached the deck size, so the index below stays in range.
            if (times == cardDeckImage.Count)
                return;
            float newX = cardDeckImage[times].Rect.X + 20;
            Action callback = delegate
            {
                Shuffle_Deck_Animation(times + 1);
            };
            cardDeckImage[times].MoveBySpeed(newX, cardDeckImage[times].Rect.Y, 1000, callback);
        }

        private void Return_All_WR_To_Deck()
        {
            // Moves the top waiting room card onto the deck's top and recurses from the move
            // callback, so cards travel one at a time; once the waiting room is empty, the shuffle
            // animation starts.
            if (cardWRImage.Count > 0)
            {
                CardForm cf = cardWRImage.Last();
                cardWRImage.RemoveAt(cardWRImage.Count - 1);

                Action callback = delegate
                {
                    cf.FaceUp = false;
                    Return_All_WR_To_Deck();
                };
                cf.RotateFlip = CardForm.RotateFlipType.RotateFlipNone;
                cardDeckImage.Add(cf);
                cf.DrawOrder = 0.4f - 0.001f * (cardDeckImage.Count - 1);

                cf.MoveBySpeed(myDeck.Rect.X + (cardDeckImage.Count - 1) / 6, myDeck.Rect.Y - (cardDeckImage.Count - 1) / 6, 1500, callback);
            }
            else
                Shuffle_Deck_Animation(0);
        }

        private void View_Library()
        {

            // Shows the face texture of every deck card, including cards lying face down on the
            // table, in a grid of ten per row.
            Window win = new Window(Manager);

            win.Init();
            Manager.Add(win);

            win.Top = 100;
            win.Left = 200;
            win.Width = 780;
            win.Height = 550;
            win.Resizable = false;

            win.Shadow = true;
            win.IconVisible = false;
            win.Anchor = Anchors.Top | Anchors.Left | Anchors.Right | Anchors.Bottom;
            win.Text = "Library";

            int i = 0;
            foreach (CardForm cf in cardDeckImage)
            {
                //Setup the list
                PictureBox card = new PictureBox(Manager);
                card.Init();

                int tempi = i;
                int j = 0;
                // The loop computes i mod 10 and i / 10: i = 23 gives column 3 and row 2, so Left
                // 235 and Top 212.
                while (tempi > 9)
                {
                    tempi = tempi - 10;
                    j++;
                }

                win.Add(card);

                card.Left = 10 + 75 * tempi;
                card.Top = 10 + j * (91 + 10);
                card.Width = 65;
                card.Height = 91;
                card.Image = cf.Texture;
                card.Tag = cf;
                card.MouseOver += card_MouseOver;
                // Climax cards are turned 90 degrees.
                if (cf.Card.CardType.ToLower() == "climax")
                    card.RotateFlip = PictureBox.RotateFlipType.Rotate90FlipNone;
                card.SizeMode = SizeMode.Stretched;
                i++;

            }
            win.Focused = true;
        }

        private void View_WaitingRoom()
        {
            // Same grid and hover details as View_Library, for the waiting room.
            Window win = new Window(Manager);

            win.Init();
            Manager.Add(win);

            win.Top = 100;
            win.Left = 200;
            win.Width = 780;
            win.Height = 550;
            win.Resizable = false;

            win.Shadow = true;
            win.IconVisible = false;
            win.Anchor = Anchors.Top | Anchors.Left | Anchors.Right | Anchors.Bottom;
            win.Text = "Viewing Waiting Room";

            int i = 0;
            foreach (CardForm cf in cardWRImage)
            {
                //Setup the list
                PictureBox card = new PictureBox(Manager);
                card.Init();

                int tempi = i;
                int j = 0;
                while (tempi > 9)
                {
                    tempi = tempi - 10;
                    j++;
                }

                win.Add(card);

                card.Left = 10 + 75 * tempi;
                card.Top = 10 + j * (91 + 10);
                card.Width = 65;
                card.Height = 91;
                card.Image = cf.Texture;
                card.Tag = cf;
                card.MouseOver += card_MouseOver;
                if (cf.Card.CardType.ToLower() == "climax")
                    card.RotateFlip = PictureBox.RotateFlipType.Rotate90FlipNone;
                card.SizeMode = SizeMode.Stretched;
                i++;

            }
            win.Focused = true;
        }

        private void View_Stock()
        {
            // Same grid and hover details as View_Library, for the stock.
            Window win = new Window(Manager);

            win.Init();
            Manager.Add(win);

            win.Top = 100;
            win.Left = 200;
            win.Width = 780;
            win.Height = 550;
            win.Resizable = false;

            win.Shadow = true;
            win.IconVisible = false;
            win.Anchor = Anchors.Top | Anchors.Left | Anchors.Right | Anchors.Bottom;
            win.Text = "Viewing Stock";

            int i = 0;
            foreach (CardForm cf in cardStockImage)
            {
                //Setup the list
                PictureBox card = new PictureBox(Manager);
                card.Init();

                int tempi = i;
                int j = 0;
                while (tempi > 9)
                {
                    tempi = tempi - 10;
                    j++;
                }

                win.Add(card);

                card.Left = 10 + 75 * tempi;
                card.Top = 10 + j * (91 + 10);
                card.Width = 65;
                card.Height = 91;
                card.Image = cf.Texture;
                card.Tag = cf;
                card.MouseOver += card_MouseOver;
                if (cf.Card.CardType.ToLower() == "climax")
                    card.RotateFlip = PictureBox.RotateFlipType.Rotate90FlipNone;
                card.SizeMode = SizeMode.Stretched;
                i++;

            }
            win.Focused = true;
        }

        private void ViewAnyList(List<Card> list)
        {
            // Same grid for plain Card data: each texture is loaded from disk through LoadImage,
            // and each PictureBox Tag holds the Card itself.
            Window win = new Window(Manager);

            win.Init();
            Manager.Add(win);

            win.Top = 100;
            win.Left = 200;
            win.Width = 780;
            win.Height = 550;
            win.Resizable = false;

            win.Shadow = true;
            win.IconVisible = false;
            win.Anchor = Anchors.Top | Anchors.Left | Anchors.Right | Anchors.Bottom;
            win.Text = "Viewing List";

            int i = 0;
            foreach (Card card in list)
            {
                //Setup the list
                PictureBox pb = new PictureBox(Manager);
                pb.Init();

                int tempi = i;
                int j = 0;
                while (tempi > 9)
                {
                    tempi = tempi - 10;
                    j++;
                }

                win.Add(pb);

                pb.Left = 10 + 75 * tempi;
                pb.Top = 10 + j * (91 + 10);
                pb.Width = 65;
                pb.Height = 91;
                pb.Image = LoadImage(card.CardImg.Replace("gif", "data"));
                pb.Tag = card;
                pb.MouseOver += card_MouseOver;
                if (card.CardType.ToLower() == "climax")
                    pb.RotateFlip = PictureBox.RotateFlipType.Rotate90FlipNone;
                pb.SizeMode = SizeMode.Stretched;
                i++;

            }
            win.Focused = true;
        }

        #endregion

        #region Keys Control
        private void InGameScreen_OnKeysDown(Keys[] keys)
        {
            // Handles every key in the reported array: P skips to the next song, and keypad plus
            // and minus change the volume by 0.1 each.
            foreach (Keys key in keys)
            {
                if (key == Keys.P)
                    MediaPlayer.MoveNext();
                if (key == Keys.Add)
                {
                    Console.WriteLine(MediaPlayer.Volume);
                    MediaPlayer.Volume = MediaPlayer.Volume + 0.1f;
                }
                if (key == Keys.Subtract)
                {

                    Console.WriteLine(MediaPlayer.Volume);
                    MediaPlayer.Volume = MediaPlayer.Volume - 0.1f;
                }
            }
        }
        #endregion

        public override void Draw(GraphicsDeviceManager graphics, SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Drawing is left to the base screen.
            base.Draw(graphics, spriteBatch, gameTime);
        }
    }
}
