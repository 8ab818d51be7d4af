/*
 * Runs the deck-building screen. A card database is read from XML into memory, the search form
 * filters it, and the results are shown 12 per page in a 4-by-3 grid. Cards move into a main deck
 * grid (up to 50) or a side row (up to 10) by double-click, right-click or drag, and leave it by
 * right-click or by dragging back. The picture boxes in the deck and side panels are the live
 * deck: each box's Tag holds its Card, and saving, sorting and re-layout all read the cards back
 * from those Tags. A deck file holds two BinaryFormatter-serialized lists, deck then side, read
 * back in that same order. Hovering a card fills the large detail image and two text boxes, and
 * card images come from binary-serialized System.Drawing images that are re-encoded as PNG
 * textures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Text;
using TomShane.Neoforce.Controls;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Net;
using NeoLabel = TomShane.Neoforce.Controls.Label;

namespace WindowsGame1
{
    /// <summary>
    /// Screen that owns every control of the deck editor. All controls are built once in the
    /// constructor and registered with the screen's Manager. Every later change goes through the
    /// event handlers below.
    /// </summary>
    public class DeckEditScreen : Screen
    {

        /// <summary>
        /// Size of each picture box placed in the deck and side panels. The spacing between those
        /// boxes uses the full size below, which leaves a small gap around each card.
        /// </summary>
        int cardMiniWidth = 60;
        int cardMiniHeight = 86;

        /// <summary>
        /// Size of the twelve search-result slots. It is also the cell size of the deck and side
        /// layouts, plus 2 pixels: 67 pixels across and 93 pixels down.
        /// </summary>
        int cardFullWidth = 65;
        int cardFullHeight = 91;

        /// <summary>
        /// Whole card database as read by ReadXMLData. It stays an empty list if the XML cannot be
        /// read, and then every search returns nothing.
        /// </summary>
        public List<Card> listCard = new List<Card>();
        /// <summary>
        /// Zero-based page of searchResult shown in the slots. Slot i shows searchResult[i + page *
        /// 12].
        /// </summary>
        private int page;
        /// <summary>
        /// Cards matching the last search, or every card after a reset, sorted by CardNo. Paging
        /// and UpdateSearch read from this list. It is replaced, not edited, on each search.
        /// </summary>
        private List<Card> searchResult = new List<Card>();
        /// <summary>
        /// Filled only by LoadDeckData as a staging list while a deck file is read, then emptied
        /// again by LoadDeck. It is also cleared on clear and delete. The shown deck itself lives
        /// in deckPanel.
        /// </summary>
        public List<Card> deckList = new List<Card>();
        public List<Card> deckSideList = new List<Card>();
        
        private Container detailImgContainer;
        private Container deckContainer;
        private Container sideContainer;
        private Container cardSearchContainer;
        private Panel cardSearchPanel;
        private Panel deckPanel;
        private Panel sidePanel;
        private ImageBox detailImg;
        private TextBox richTextBox1;
        private TextBox richTextBox2;
        private TextBox txtName;
        private TextBox txtCardNo;
        private TextBox txtPower;
        private TextBox txtTrait1;
        private TextBox txtTrait2;
        private TextBox txtKeyword;
        private ComboBox txtLevel;
        private ComboBox txtCost;
        private ComboBox txtColor;
        private ComboBox txtType;
        private ComboBox txtTrigger;
        private ComboBox txtSoul;
        private ComboBox sortMode;
        private ComboBox cbbDeckName;
        
        /// <summary>
        /// The twelve search slots in the order 1 to 12. The position in this list is the offset
        /// within the current page that UpdateSearch writes into each slot.
        /// </summary>
        private List<PictureBox> cardSearchImgList = new List<PictureBox>();

        private PictureBox cardSearchImg1;
        private PictureBox cardSearchImg2;
        private PictureBox cardSearchImg3;
        private PictureBox cardSearchImg4;
        private PictureBox cardSearchImg5;
        private PictureBox cardSearchImg6;
        private PictureBox cardSearchImg7;
        private PictureBox cardSearchImg8;
        private PictureBox cardSearchImg9;
        private PictureBox cardSearchImg10;
        private PictureBox cardSearchImg12;
        private PictureBox cardSearchImg11;

        /// <summary>
        /// One-pixel translucent grey texture. It is stretched over search slots that have no card
        /// on the current page.
        /// </summary>
        private Texture2D cardZoneTexture;
        /// <summary>
        /// One-pixel translucent bluish texture, built the same way as cardZoneTexture.
        /// </summary>
        private Texture2D cardZoneHighlightTexture;
        private Texture2D cardBackTexture;

        /// <summary>
        /// Show the current page and the page count, both 1-based, separated by a "/" label.
        /// </summary>
        NeoLabel pageCurrent;
        NeoLabel pageMax;

        /// <summary>
        /// Kept for GetTexture, which loads through the content pipeline after construction.
        /// </summary>
        private ContentManager Content;

        /// <summary>
        /// Builds the whole screen in one pass: background and textures, the detail area, the three
        /// card zones, the search form and slots, the deck buttons, and the header combos. It then
        /// lists saved decks, loads the card database and fills the search grid. The database must
        /// be read before btnReset_Click runs, because the reset copies listCard into searchResult.
        /// </summary>
        public DeckEditScreen(GraphicsDeviceManager graphics, ContentManager Content, SivEventHandler theScreenEvent, Game1 parent, Manager manager)
            : base("DeckEditScreen", theScreenEvent, parent, manager)
        {
            BackgroundImage = Content.Load<Texture2D>("Resources/image/sao-bg1");
            cardBackTexture = Content.Load<Texture2D>("Resources/image/back");
            // Solid one-pixel textures made from a single colour. SizeMode.Stretched on the slots
            // scales them up to the full slot size.
            cardZoneTexture = new Texture2D(graphics.GraphicsDevice, 1, 1);
            cardZoneTexture.SetData(new[] { new Microsoft.Xna.Framework.Color(100, 100, 100, 100) });
            cardZoneHighlightTexture = new Texture2D(graphics.GraphicsDevice, 1, 1);
            cardZoneHighlightTexture.SetData(new[] { new Microsoft.Xna.Framework.Color(100, 100, 200, 100) });
            this.Content = Content;

            // The detail image sits inside its own container so that both can be resized and moved
            // together. DisplayDetailCard and card_MouseOver switch them between portrait (130x182
            // at 58,21) and landscape (182x130 at 35,35).
            detailImgContainer = new Container(Manager);
            detailImgContainer.Width = 130;
            detailImgContainer.Height = 182;
            detailImgContainer.Left = 58;
            detailImgContainer.Top = 21;
            detailImgContainer.Init();
            Manager.Add(detailImgContainer);

            detailImg = new ImageBox(Manager);
            detailImg.Init();
            detailImg.Image = Content.Load<Texture2D>("Resources/image/back");
            detailImg.SizeMode = SizeMode.Stretched;
            detailImg.Parent = detailImgContainer;
            detailImg.Left = 0;
            detailImg.Top = 0;
            detailImg.Width = 130;
            detailImg.Height = 182;

            // Read-only multiline box that shows the hovered card's stats, one "Label: value" line
            // each.
            richTextBox1 = new TextBox(Manager);
            richTextBox1.Init();
            Manager.Add(richTextBox1);
            richTextBox1.Alpha = 220;
            richTextBox1.Left = 20;
            richTextBox1.Top = 217;
            richTextBox1.Height = 230;
            richTextBox1.Width = 210;

            richTextBox1.Anchor = Anchors.Left | Anchors.Right | Anchors.Bottom | Anchors.Top;
            richTextBox1.Mode = TomShane.Neoforce.Controls.TextBoxMode.Multiline;
            richTextBox1.TextColor = Microsoft.Xna.Framework.Color.White;
            richTextBox1.ReadOnly = true;
            richTextBox1.WordWrap = true;
            richTextBox1.ScrollBars = ScrollBars.Vertical;

            // Read-only box below the stats that shows the hovered card's rule text after
            // decodeSymbols, in the bold Arial font.
            richTextBox2 = new TextBox(Manager);
            richTextBox2.Init();
            Manager.Add(richTextBox2);
            richTextBox2.Alpha = 220;
            richTextBox2.Left = 20;
            richTextBox2.Top = 457;
            richTextBox2.Height = 240;
            richTextBox2.Width = 210;

            richTextBox2.Anchor = Anchors.Left | Anchors.Right | Anchors.Bottom | Anchors.Top;
            richTextBox2.Mode = TomShane.Neoforce.Controls.TextBoxMode.Multiline;
            richTextBox2.TextColor = Microsoft.Xna.Framework.Color.White;
            richTextBox2.ReadOnly = true;
            richTextBox2.WordWrap = true;
            richTextBox2.ScrollBars = ScrollBars.Vertical;
            richTextBox2.Font = Game1.arial13Bold;

            // The three containers only supply the black translucent background of each zone. The
            // matching panels below cover the same rectangle and hold the actual card boxes.
            deckContainer = new Container(Manager);
            deckContainer.Init();
            Manager.Add(deckContainer);
            deckContainer.Passive = true;// Prevents control from recieving focus.
            deckContainer.Top = 50;
            deckContainer.Left = 240;
            deckContainer.Width = 690;
            deckContainer.Height = 500;
            deckContainer.Alpha = 150; // Transparency.

            sideContainer = new Container(Manager);
            sideContainer.Init();
            Manager.Add(sideContainer);
            sideContainer.Passive = true;// Prevents control from recieving focus.
            sideContainer.Top = 590;
            sideContainer.Left = 240;
            sideContainer.Width = 690;
            sideContainer.Height = 100;
            sideContainer.Alpha = 150; // Transparency.

            cardSearchContainer = new Container(Manager);
            cardSearchContainer.Init();
            Manager.Add(cardSearchContainer);
            cardSearchContainer.Passive = true;// Prevents control from recieving focus.
            cardSearchContainer.Top = 50;
            cardSearchContainer.Left = 940;
            cardSearchContainer.Width = 340;
            cardSearchContainer.Height = 590;
            cardSearchContainer.Alpha = 150; // Transparency.
            cardSearchContainer.Passive = true;// Prevents control from recieving focus.

            deckContainer.Color = sideContainer.Color = cardSearchContainer.Color = Microsoft.Xna.Framework.Color.Black;

            // Transparent etched panel over deckContainer. Deck card boxes are added here, and the
            // drop handlers hit-test its AbsoluteRect.
            deckPanel = new Panel(Manager);
            Manager.Add(deckPanel);
            deckPanel.Passive = true;
            deckPanel.Left = deckContainer.Left;
            deckPanel.Top = deckContainer.Top;
            deckPanel.Width = deckContainer.Width;
            deckPanel.Height = deckContainer.Height;
            deckPanel.BevelBorder = BevelBorder.All;
            deckPanel.BevelMargin = 1;
            deckPanel.BevelStyle = BevelStyle.Etched;
            deckPanel.Color = Microsoft.Xna.Framework.Color.Transparent;

            sidePanel = new Panel(Manager);
            Manager.Add(sidePanel);
            sidePanel.Passive = true;
            sidePanel.Left = sideContainer.Left;
            sidePanel.Top = sideContainer.Top;
            sidePanel.Width = sideContainer.Width;
            sidePanel.Height = sideContainer.Height;
            sidePanel.BevelBorder = BevelBorder.All;
            sidePanel.BevelMargin = 1;
            sidePanel.BevelStyle = BevelStyle.Etched;
            sidePanel.Color = Microsoft.Xna.Framework.Color.Transparent;

            cardSearchPanel = new Panel(Manager);
            Manager.Add(cardSearchPanel);
            cardSearchPanel.Passive = true;
            cardSearchPanel.Left = cardSearchContainer.Left;
            cardSearchPanel.Top = cardSearchContainer.Top;
            cardSearchPanel.Width = cardSearchContainer.Width;
            cardSearchPanel.Height = cardSearchContainer.Height;
            cardSearchPanel.BevelBorder = BevelBorder.All;
            cardSearchPanel.BevelMargin = 1;
            cardSearchPanel.BevelStyle = BevelStyle.Etched;
            cardSearchPanel.Color = Microsoft.Xna.Framework.Color.Transparent;

            #region form tìm kiếm
            // Each label in the search form's left column sits 10 pixels below the previous
            // label's height. The right column starts at x = 180.
            NeoLabel lblName = new NeoLabel(Manager);
            lblName.Init();
            cardSearchPanel.Add(lblName);
            lblName.Left = 10;
            lblName.Top = 10;
            lblName.Text = "Name:";
            lblName.TextColor = Microsoft.Xna.Framework.Color.White;

            NeoLabel lblCardNo = new NeoLabel(Manager);
            lblCardNo.Init();
            cardSearchPanel.Add(lblCardNo);
            lblCardNo.Left = lblName.Left;
            lblCardNo.Top = lblName.Top + 10 + lblName.Height;
            lblCardNo.Text = "Card No.:";
            lblCardNo.TextColor = Microsoft.Xna.Framework.Color.White;

            NeoLabel lblKeyword = new NeoLabel(Manager);
            lblKeyword.Init();
            cardSearchPanel.Add(lblKeyword);
            lblKeyword.Left = lblName.Left;
            lblKeyword.Top = lblCardNo.Top + 10 + lblCardNo.Height;
            lblKeyword.Text = "Keyword:";
            lblKeyword.TextColor = Microsoft.Xna.Framework.Color.White;

            NeoLabel lblPower = new NeoLabel(Manager);
            lblPower.Init();
            cardSearchPanel.Add(lblPower);
            lblPower.Left = lblName.Left;
            lblPower.Top = lblKeyword.Top + 10 + lblKeyword.Height;
            lblPower.Text = "Power:";
            lblPower.TextColor = Microsoft.Xna.Framework.Color.White;

            NeoLabel lblSoul = new NeoLabel(Manager);
            lblSoul.Init();
            cardSearchPanel.Add(lblSoul);
            lblSoul.Left = lblName.Left;
            lblSoul.Top = lblPower.Top + 10 + lblPower.Height;
            lblSoul.Text = "Soul:";
            lblSoul.TextColor = Microsoft.Xna.Framework.Color.White;

            NeoLabel lblTrait1 = new NeoLabel(Manager);
            lblTrait1.Init();
            cardSearchPanel.Add(lblTrait1);
            lblTrait1.Left = lblName.Left;
            lblTrait1.Top = lblSoul.Top + 10 + lblSoul.Height;
            lblTrait1.Text = "Trait 1:";
            lblTrait1.TextColor = Microsoft.Xna.Framework.Color.White;

            NeoLabel lblType = new NeoLabel(Manager);
            lblType.Init();
            cardSearchPanel.Add(lblType);
            lblType.Left = 180;
            lblType.Top = 10;
            lblType.Text = "Type:";
            lblType.TextColor = Microsoft.Xna.Framework.Color.White;

            NeoLabel lblColor = new NeoLabel(Manager);
            lblColor.Init();
            cardSearchPanel.Add(lblColor);
            lblColor.Left = lblType.Left;
            lblColor.Top = lblType.Top + 10 + lblType.Height;
            lblColor.Text = "Color:";
            lblColor.TextColor = Microsoft.Xna.Framework.Color.White;

            NeoLabel lblLevel = new NeoLabel(Manager);
            lblLevel.Init();
            cardSearchPanel.Add(lblLevel);
            lblLevel.Left = lblType.Left;
            lblLevel.Top = lblColor.Top + 10 + lblColor.Height;
            lblLevel.Text = "Level:";
            lblLevel.TextColor = Microsoft.Xna.Framework.Color.White;

            NeoLabel lblCost = new NeoLabel(Manager);
            lblCost.Init();
            cardSearchPanel.Add(lblCost);
            lblCost.Left = lblType.Left;
            lblCost.Top = lblLevel.Top + 10 + lblLevel.Height;
            lblCost.Text = "Cost:";
            lblCost.TextColor = Microsoft.Xna.Framework.Color.White;

            NeoLabel lblTrigger = new NeoLabel(Manager);
            lblTrigger.Init();
            cardSearchPanel.Add(lblTrigger);
            lblTrigger.Left = lblType.Left;
            lblTrigger.Top = lblCost.Top + 10 + lblCost.Height;
            lblTrigger.Text = "Trigger:";
            lblTrigger.TextColor = Microsoft.Xna.Framework.Color.White;

            NeoLabel lblTrait2 = new NeoLabel(Manager);
            lblTrait2.Init();
            cardSearchPanel.Add(lblTrait2);
            lblTrait2.Left = lblType.Left;
            lblTrait2.Top = lblTrigger.Top + 10 + lblTrigger.Height;
            lblTrait2.Text = "Trait 2:";
            lblTrait2.TextColor = Microsoft.Xna.Framework.Color.White;

            // Page indicator near the bottom of the search panel, updated by RefreshPageNumber.
            pageCurrent = new NeoLabel(Manager);
            pageCurrent.Init();
            cardSearchPanel.Add(pageCurrent);
            pageCurrent.Left = 160;
            pageCurrent.Top = 520;
            pageCurrent.Text = "0";
            pageCurrent.TextColor = Microsoft.Xna.Framework.Color.White;

            pageMax = new NeoLabel(Manager);
            pageMax.Init();
            cardSearchPanel.Add(pageMax);
            pageMax.Left = 190;
            pageMax.Top = 520;
            pageMax.Text = "0";
            pageMax.TextColor = Microsoft.Xna.Framework.Color.White;

            NeoLabel lblPageSeparator = new NeoLabel(Manager);
            lblPageSeparator.Init();
            cardSearchPanel.Add(lblPageSeparator);
            lblPageSeparator.Left = 180;
            lblPageSeparator.Top = 520;
            lblPageSeparator.Text = "/";
            lblPageSeparator.TextColor = Microsoft.Xna.Framework.Color.White;

            // Input fields sit 3 pixels higher than their label and 60 pixels to its right in the
            // left column, or 50 pixels to its right in the right column.
            txtName = new TextBox(Manager);
            txtName.Init();
            cardSearchPanel.Add(txtName);
            txtName.Top = lblName.Top - 3;
            txtName.Left = lblName.Left + 10 + 50;
            txtName.Width = 100;
            txtName.TextColor = Microsoft.Xna.Framework.Color.White;
            txtName.Focused = true;

            txtCardNo = new TextBox(Manager);
            txtCardNo.Init();
            cardSearchPanel.Add(txtCardNo);
            txtCardNo.Top = lblCardNo.Top - 3;
            txtCardNo.Left = lblCardNo.Left + 10 + 50;
            txtCardNo.Width = 100;
            txtCardNo.TextColor = Microsoft.Xna.Framework.Color.White;

            txtPower = new TextBox(Manager);
            txtPower.Init();
            cardSearchPanel.Add(txtPower);
            txtPower.Top = lblPower.Top - 3;
            txtPower.Left = lblPower.Left + 10 + 50;
            txtPower.Width = 100;
            txtPower.TextColor = Microsoft.Xna.Framework.Color.White;

            txtKeyword = new TextBox(Manager);
            txtKeyword.Init();
            cardSearchPanel.Add(txtKeyword);
            txtKeyword.Top = lblKeyword.Top - 3;
            txtKeyword.Left = lblKeyword.Left + 10 + 50;
            txtKeyword.Width = 100;
            txtKeyword.TextColor = Microsoft.Xna.Framework.Color.White;

            // Each filter combo starts with a single-space item. It trims to an empty string, so
            // btnSearch_Click treats that item as "any value".
            txtSoul = new ComboBox(Manager);
            txtSoul.Init();
            cardSearchPanel.Add(txtSoul);
            txtSoul.Top = lblSoul.Top - 3;
            txtSoul.Left = lblSoul.Left + 10 + 50;
            txtSoul.Width = 100;
            txtSoul.TextColor = Microsoft.Xna.Framework.Color.White;

            // Soul values 0 to 3. ReadOnly limits the choice to these items, so Convert.ToInt32 in
            // btnSearch_Click only ever sees a digit or the blank item.
            txtSoul.Items.Add(" ");
            txtSoul.Items.Add("0");
            txtSoul.Items.Add("1");
            txtSoul.Items.Add("2");
            txtSoul.Items.Add("3");

            txtSoul.ItemIndex = 0;
            txtSoul.ReadOnly = true;

            txtTrait1 = new TextBox(Manager);
            txtTrait1.Init();
            cardSearchPanel.Add(txtTrait1);
            txtTrait1.Top = lblTrait1.Top - 3;
            txtTrait1.Left = lblTrait1.Left + 10 + 50;
            txtTrait1.Width = 100;
            txtTrait1.TextColor = Microsoft.Xna.Framework.Color.White;

            txtType = new ComboBox(Manager);
            txtType.Init();
            cardSearchPanel.Add(txtType);
            txtType.Top = lblType.Top - 3;
            txtType.Left = lblType.Left + 50;
            txtType.Width = 100;
            txtType.TextColor = Microsoft.Xna.Framework.Color.White;

            txtType.Items.Add(" ");
            txtType.Items.Add("Character");
            txtType.Items.Add("Event");
            txtType.Items.Add("Climax");

            txtType.ItemIndex = 0;
            txtType.ReadOnly = true;

            txtColor = new ComboBox(Manager);
            txtColor.Init();
            cardSearchPanel.Add(txtColor);
            txtColor.Top = lblColor.Top - 3;
            txtColor.Left = lblColor.Left + 50;
            txtColor.Width = 100;
            txtColor.TextColor = Microsoft.Xna.Framework.Color.White;

            txtColor.Items.Add(" ");
            txtColor.Items.Add("Red");
            txtColor.Items.Add("Green");
            txtColor.Items.Add("Blue");
            txtColor.Items.Add("Yellow");

            txtColor.ItemIndex = 0;
            txtColor.ReadOnly = true;

            txtLevel = new ComboBox(Manager);
            txtLevel.Init();
            cardSearchPanel.Add(txtLevel);
            txtLevel.Top = lblLevel.Top - 3;
            txtLevel.Left = lblLevel.Left + 50;
            txtLevel.Width = 100;
            txtLevel.TextColor = Microsoft.Xna.Framework.Color.White;

            txtLevel.Items.Add(" ");
            txtLevel.Items.Add("0");
            txtLevel.Items.Add("1");
            txtLevel.Items.Add("2");
            txtLevel.Items.Add("3");

            txtLevel.ItemIndex = 0;
            txtLevel.ReadOnly = true;

            txtCost = new ComboBox(Manager);
            txtCost.Init();
            cardSearchPanel.Add(txtCost);
            txtCost.Top = lblCost.Top - 3;
            txtCost.Left = lblCost.Left + 50;
            txtCost.Width = 100;
            txtCost.TextColor = Microsoft.Xna.Framework.Color.White;

            txtCost.Items.Add(" ");
            txtCost.Items.Add("0");
            txtCost.Items.Add("1");
            txtCost.Items.Add("2");
            txtCost.Items.Add("3");
            txtCost.Items.Add("4");
            txtCost.Items.Add("5");
            txtCost.Items.Add("6");
            txtCost.Items.Add("7");
            txtCost.Items.Add("8");
            txtCost.Items.Add("9");

            txtCost.ItemIndex = 0;
            txtCost.ReadOnly = true;

            txtTrigger = new ComboBox(Manager);
            txtTrigger.Init();
            cardSearchPanel.Add(txtTrigger);
            txtTrigger.Top = lblTrigger.Top - 3;
            txtTrigger.Left = lblTrigger.Left + 50;
            txtTrigger.Width = 100;
            txtTrigger.TextColor = Microsoft.Xna.Framework.Color.White;

            // Trigger names are matched as substrings of each card's stored CardTrigger value, not
            // of the decoded text shown in the detail box.
            txtTrigger.Items.Add(" ");
            txtTrigger.Items.Add("2 Soul");
            txtTrigger.Items.Add("Wind");
            txtTrigger.Items.Add("Flame");
            txtTrigger.Items.Add("Gate");
            txtTrigger.Items.Add("Book");
            txtTrigger.Items.Add("Arch");
            txtTrigger.Items.Add("Bag");
            txtTrigger.Items.Add("Gold");

            txtTrigger.ItemIndex = 0;
            txtTrigger.ReadOnly = true;

            txtTrait2 = new TextBox(Manager);
            txtTrait2.Init();
            cardSearchPanel.Add(txtTrait2);
            txtTrait2.Top = lblTrait2.Top - 3;
            txtTrait2.Left = lblTrait2.Left + 50;
            txtTrait2.Width = 100;
            txtTrait2.TextColor = Microsoft.Xna.Framework.Color.White;

            // Search and Reset sit under the form, at the same height.
            Button btnSearch = new Button(Manager);
            btnSearch.Init();
            cardSearchPanel.Add(btnSearch);
            btnSearch.Top = 170;
            btnSearch.Left = 100;
            btnSearch.Text = "Search";
            btnSearch.Click += new TomShane.Neoforce.Controls.EventHandler(btnSearch_Click);

            Button btnReset = new Button(Manager);
            btnReset.Init();
            cardSearchPanel.Add(btnReset);
            btnReset.Top = 170;
            btnReset.Left = 180;
            btnReset.Text = "Reset";
            btnReset.Click += new TomShane.Neoforce.Controls.EventHandler(btnReset_Click);

            // Paging buttons. Each one changes page, then redraws the slots through UpdateSearch.
            Button btnFirst = new Button(Manager);
            btnFirst.Init();
            cardSearchPanel.Add(btnFirst);
            btnFirst.Top = 550;
            btnFirst.Left = 10;
            btnFirst.Text = "First";
            btnFirst.Click += new TomShane.Neoforce.Controls.EventHandler(btnFirst_Click);

            Button btnLast = new Button(Manager);
            btnLast.Init();
            cardSearchPanel.Add(btnLast);
            btnLast.Top = 550;
            btnLast.Left = 250;
            btnLast.Text = "Last";
            btnLast.Click += new TomShane.Neoforce.Controls.EventHandler(btnLast_Click);

            Button btnNext = new Button(Manager);
            btnNext.Init();
            cardSearchPanel.Add(btnNext);
            btnNext.Top = 550;
            btnNext.Left = 170;
            btnNext.Text = "Next";
            btnNext.Click += new TomShane.Neoforce.Controls.EventHandler(btnNext_Click);

            Button btnPrevious = new Button(Manager);
            btnPrevious.Init();
            cardSearchPanel.Add(btnPrevious);
            btnPrevious.Top = 550;
            btnPrevious.Left = 90;
            btnPrevious.Text = "Previous";
            btnPrevious.Click += new TomShane.Neoforce.Controls.EventHandler(btnPrevious_Click);
            #endregion

            #region khởi tạo 12 thẻ bài
            // The twelve search slots, created one by one so that each also has a named field for
            // the layout code below.
            cardSearchImg1 = new PictureBox(Manager);
            cardSearchImg2 = new PictureBox(Manager);
            cardSearchImg3 = new PictureBox(Manager);
            cardSearchImg4 = new PictureBox(Manager);
            cardSearchImg5 = new PictureBox(Manager);
            cardSearchImg6 = new PictureBox(Manager);
            cardSearchImg7 = new PictureBox(Manager);
            cardSearchImg8 = new PictureBox(Manager);
            cardSearchImg9 = new PictureBox(Manager);
            cardSearchImg10 = new PictureBox(Manager);
            cardSearchImg11 = new PictureBox(Manager);
            cardSearchImg12 = new PictureBox(Manager);

            cardSearchImgList.Add(cardSearchImg1);
            cardSearchImgList.Add(cardSearchImg2);
            cardSearchImgList.Add(cardSearchImg3);
            cardSearchImgList.Add(cardSearchImg4);
            cardSearchImgList.Add(cardSearchImg5);
            cardSearchImgList.Add(cardSearchImg6);
            cardSearchImgList.Add(cardSearchImg7);
            cardSearchImgList.Add(cardSearchImg8);
            cardSearchImgList.Add(cardSearchImg9);
            cardSearchImgList.Add(cardSearchImg10);
            cardSearchImgList.Add(cardSearchImg11);
            cardSearchImgList.Add(cardSearchImg12);

            // Every slot starts showing the card back, and every slot gets drag-and-drop.
            // UpdateSearch later turns dragging off for slots with no card.
            for (int i = 0; i < cardSearchImgList.Count; i++)
            {
                cardSearchImgList[i].Init();
                cardSearchPanel.Add(cardSearchImgList[i]);
                cardSearchImgList[i].Width = cardFullWidth;
                cardSearchImgList[i].Height = cardFullHeight;
                cardSearchImgList[i].Image = cardBackTexture;
                cardSearchImgList[i].SizeMode = SizeMode.Stretched;
                cardSearchImgList[i].AllowDragDrop = true;
                cardSearchImgList[i].Drag += new TomShane.Neoforce.Controls.MouseEventHandler(DeckEditScreen_Drag);
                cardSearchImgList[i].Drop += new TomShane.Neoforce.Controls.MouseEventHandler(DeckEditScreen_Drop);
            }

            // Three rows 100 pixels apart. Slots 1 to 4 form the first row, 5 to 8 the second and
            // 9 to 12 the third.
            cardSearchImg1.Top = cardSearchImg2.Top = cardSearchImg3.Top = cardSearchImg4.Top = 220;
            cardSearchImg5.Top = cardSearchImg6.Top = cardSearchImg7.Top = cardSearchImg8.Top = 320;
            cardSearchImg9.Top = cardSearchImg10.Top = cardSearchImg11.Top = cardSearchImg12.Top = 420;

            // Four columns 80 pixels apart, so slot n sits in column (n - 1) % 4.
            cardSearchImg1.Left = cardSearchImg5.Left = cardSearchImg9.Left = 17;
            cardSearchImg2.Left = cardSearchImg6.Left = cardSearchImg10.Left = 97;
            cardSearchImg3.Left = cardSearchImg7.Left = cardSearchImg11.Left = 177;
            cardSearchImg4.Left = cardSearchImg8.Left = cardSearchImg12.Left = 257;

            // Double-clicking a search slot adds its card to the main deck.
            cardSearchImg1.DoubleClick += new TomShane.Neoforce.Controls.EventHandler(cardSearchImg_DoubleClick);
            cardSearchImg2.DoubleClick += new TomShane.Neoforce.Controls.EventHandler(cardSearchImg_DoubleClick);
            cardSearchImg3.DoubleClick += new TomShane.Neoforce.Controls.EventHandler(cardSearchImg_DoubleClick);
            cardSearchImg4.DoubleClick += new TomShane.Neoforce.Controls.EventHandler(cardSearchImg_DoubleClick);
            cardSearchImg5.DoubleClick += new TomShane.Neoforce.Controls.EventHandler(cardSearchImg_DoubleClick);
            cardSearchImg6.DoubleClick += new TomShane.Neoforce.Controls.EventHandler(cardSearchImg_DoubleClick);
            cardSearchImg7.DoubleClick += new TomShane.Neoforce.Controls.EventHandler(cardSearchImg_DoubleClick);
            cardSearchImg8.DoubleClick += new TomShane.Neoforce.Controls.EventHandler(cardSearchImg_DoubleClick);
            cardSearchImg9.DoubleClick += new TomShane.Neoforce.Controls.EventHandler(cardSearchImg_DoubleClick);
            cardSearchImg10.DoubleClick += new TomShane.Neoforce.Controls.EventHandler(cardSearchImg_DoubleClick);
            cardSearchImg11.DoubleClick += new TomShane.Neoforce.Controls.EventHandler(cardSearchImg_DoubleClick);
            cardSearchImg12.DoubleClick += new TomShane.Neoforce.Controls.EventHandler(cardSearchImg_DoubleClick);

            // Pressing a search slot with the right button also adds its card to the main deck.
            cardSearchImg1.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardSearchImg_MousePress);
            cardSearchImg2.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardSearchImg_MousePress);
            cardSearchImg3.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardSearchImg_MousePress);
            cardSearchImg4.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardSearchImg_MousePress);
            cardSearchImg5.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardSearchImg_MousePress);
            cardSearchImg6.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardSearchImg_MousePress);
            cardSearchImg7.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardSearchImg_MousePress);
            cardSearchImg8.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardSearchImg_MousePress);
            cardSearchImg9.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardSearchImg_MousePress);
            cardSearchImg10.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardSearchImg_MousePress);
            cardSearchImg11.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardSearchImg_MousePress);
            cardSearchImg12.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardSearchImg_MousePress);
            #endregion

            // Deck buttons along the top edge: Clear empties both zones, Delete removes the named
            // file, and Save writes both zones to the named file.
            Button btnClear = new Button(Manager);
            btnClear.Init();
            Manager.Add(btnClear);
            btnClear.Top = 20;
            btnClear.Left = 930;
            btnClear.Text = "Clear";
            btnClear.Click += new TomShane.Neoforce.Controls.EventHandler(btnClearDeck_Click);

            Button btnDelete = new Button(Manager);
            btnDelete.Init();
            Manager.Add(btnDelete);
            btnDelete.Top = 20;
            btnDelete.Left = 850;
            btnDelete.Text = "Delete";
            btnDelete.Click += new TomShane.Neoforce.Controls.EventHandler(btnDeleteDeck_Click);

            Button btnSave = new Button(Manager);
            btnSave.Init();
            Manager.Add(btnSave);
            btnSave.Top = 20;
            btnSave.Left = 770;
            btnSave.Text = "Save";
            btnSave.Click += new TomShane.Neoforce.Controls.EventHandler(btnSaveDeck_Click);

            Panel pnlHeader = new Panel(Manager);
            Manager.Add(pnlHeader);
            pnlHeader.Passive = true;
            pnlHeader.Left = 320;
            pnlHeader.Top = 15;
            pnlHeader.Width = 1000;
            pnlHeader.Height = 50;
            pnlHeader.BevelBorder = BevelBorder.All;
            pnlHeader.BevelMargin = 5;
            pnlHeader.BevelStyle = BevelStyle.Flat;
            pnlHeader.Color = Microsoft.Xna.Framework.Color.Transparent;


            // Editable deck-name box. Typing gives the name to save under, and choosing an
            // existing item loads that deck through cbbDeckName_ItemIndexChanged.
            cbbDeckName = new ComboBox(Manager);
            cbbDeckName.Init();
            pnlHeader.Add(cbbDeckName);
            cbbDeckName.Top = 0;
            cbbDeckName.Left = 280;
            cbbDeckName.Width = 150;
            cbbDeckName.Height = 20;
            cbbDeckName.MaxItems = 100;
            cbbDeckName.ReadOnly = false;
            cbbDeckName.TextColor = Microsoft.Xna.Framework.Color.White;
            cbbDeckName.OutlineMoving = cbbDeckName.OutlineResizing = true;

            cbbDeckName.ItemIndexChanged += cbbDeckName_ItemIndexChanged;

            // Sort key picker. Its item positions are the integer codes that SortDeckAndSide
            // switches on.
            sortMode = new ComboBox(Manager);
            sortMode.Init();
            pnlHeader.Add(sortMode);
            sortMode.Top = 0;
            sortMode.Left = 0;
            sortMode.Width = 150;
            sortMode.MaxItems = 5;
            sortMode.ReadOnly = true;
            sortMode.OutlineMoving = sortMode.OutlineResizing = true;
            sortMode.Height = 20;
            sortMode.TextColor = Microsoft.Xna.Framework.Color.White;

            // The order here fixes the codes: 0 is CardNo, 1 is level, 2 is cost, 3 is power and 4
            // is colour.
            sortMode.Items.Add("Card No.");
            sortMode.Items.Add("Card Level");
            sortMode.Items.Add("Card Cost");
            sortMode.Items.Add("Card Power");
            sortMode.Items.Add("Card Color");

            sortMode.ItemIndex = 0;

            NeoLabel lblSortBy = new NeoLabel(Manager);
            lblSortBy.Init();
            Manager.Add(lblSortBy);
            lblSortBy.Top = 23;
            lblSortBy.Left = 270;
            lblSortBy.Text = "Sort By:";
            lblSortBy.TextColor = Microsoft.Xna.Framework.Color.White;

            Button btnSort = new Button(Manager);
            btnSort.Init();
            Manager.Add(btnSort);
            btnSort.Top = 20;
            btnSort.Left = 480;
            btnSort.Text = "Sort";
            btnSort.Click += new TomShane.Neoforce.Controls.EventHandler(btnSort_Click);

            // Back raises the screen event with the End_Game command code.
            Button btnBack = new Button(Manager);
            btnBack.Init();
            Manager.Add(btnBack);
            btnBack.Top = 650;
            btnBack.Left = 1010;
            btnBack.Width = 200;
            btnBack.Height = 50;
            btnBack.Text = "Back";
            btnBack.Click += new TomShane.Neoforce.Controls.EventHandler(btnBack_Click);

            // Deck files are the *.dek files in the "Deck/" folder under the working directory,
            // listed without their extension. If the folder is missing, GetFiles throws, the error
            // is printed, and the list stays empty.
            try
            {
                DirectoryInfo d = new DirectoryInfo("Deck/");
                FileInfo[] Files = d.GetFiles("*.dek");

                foreach (FileInfo file in Files)
                {
                    cbbDeckName.Items.Add(Path.GetFileNameWithoutExtension(file.Name));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            //Doc du lieu XLM
            ReadXMLData();

            //Load kho bai
            btnReset_Click(null, null); // bien source k can su dung, ket qua se la danh sach tat ca cac la bai co trong DB

            // The key handler is registered last, once every control exists.
            OnKeysDown += new KeyboardEventHandler(DeckEditScreen_OnKeysDown);
        }

        /// <summary>
        /// Loads the deck whose name is selected. Its file is Deck/&lt;name&gt;.dek.
        /// </summary>
        private void cbbDeckName_ItemIndexChanged(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            // A blank or whitespace-only name means nothing is selected, so no file lookup is
            // made.
            if (cbbDeckName.Text.Trim() == "")
                return;

            string filenameDeck = cbbDeckName.Text + ".dek";
            string pathDeckDir = "Deck/";
            string pathDeck = Path.Combine(pathDeckDir, filenameDeck);
            // A name typed for a deck that has not been saved yet has no file, so the current deck
            // stays as it is.
            if (File.Exists(pathDeck))
            {
                LoadDeck(filenameDeck);
            }
        }

        /// <summary>
        /// Hands this screen's control manager to the game object each time the screen starts.
        /// </summary>
        public override void Start(Command command)
        {
            main_game.Manager = Manager;

        }

        public override void End(Command command) { }

        /// <summary>
        /// Only forwards to the base screen; all work on this screen is event-driven.
        /// </summary>
        public override void Update(GameTime theTime) 
        {
            base.Update(theTime);
        }

        #region Method

        /// <summary>
        /// Doc danh sach la bai tu file XML trong Database
        /// </summary>
        private void ReadXMLData()
        {
            // Deserializes Database/CardData.xml as a List<Card> with XmlSerializer. Any failure
            // (missing file, bad XML) is swallowed, and listCard keeps its earlier value, which is
            // empty at construction.
            try
            {
                string pathDatabaseDir = "Database/";
                string pathCardData = Path.Combine(pathDatabaseDir, "CardData.xml");
                var deserializer = new XmlSerializer(typeof(List<Card>));
                using (var reader = new StreamReader(pathCardData))
                listCard = (List<Card>)deserializer.Deserialize(reader);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds both lists from the Card in each panel box's Tag, in panel order, and writes
        /// them to path. Failures are only printed to the console, and the caller gets no signal.
        /// </summary>
        private void SaveDeckData(string path)
        {
            try
            {
                List<Card> bodyDeckList = new List<Card>();
                List<Card> bodySideList = new List<Card>();

                // Each child of the panel is cast to PictureBox, which matches what AddCardToDeck
                // and AddCardToSide put there.
                foreach (PictureBox pb in deckPanel.ClientArea.Controls)
                {
                    Card card = (Card)pb.Tag;
                    bodyDeckList.Add(card);
                }

                foreach (PictureBox pb in sidePanel.ClientArea.Controls)
                {
                    Card card = (Card)pb.Tag;
                    bodySideList.Add(card);
                }

                // FileMode.Create replaces an existing file with the same name. The deck list is
                // written first and the side list second, and LoadDeckData must read them in that
                // order.
                using (System.IO.Stream stream = System.IO.File.Open(path, System.IO.FileMode.Create))
                {
                    var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    binaryFormatter.Serialize(stream, bodyDeckList);
                    binaryFormatter.Serialize(stream, bodySideList);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Reads the two lists written by SaveDeckData into deckList and deckSideList. If the read
        /// fails part way, the lists keep whatever was assigned before the failure.
        /// </summary>
        private void LoadDeckData(string path)
        {
            try
            {
                using (System.IO.Stream stream = System.IO.File.Open(path, System.IO.FileMode.Open))
                {
                    var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // The binder chosen here, DeckBinder, is applied to every type the formatter
                    // meets while deserializing this stream.
                    binaryFormatter.Binder = new DeckBinder();
                    deckList = (List<Card>)binaryFormatter.Deserialize(stream);
                    // The second Deserialize call continues from where the first one stopped in
                    // the same stream, which is how the side list is found after the deck list.
                    deckSideList = (List<Card>)binaryFormatter.Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Replaces whatever is shown with the deck stored in Deck/&lt;deckName&gt;. deckName must
        /// already include the ".dek" extension.
        /// </summary>
        private void LoadDeck(string deckName)
        {
            // Reset doi tuong bai trong DeckPanel va sidePanel
            for (int i = deckPanel.ClientArea.Controls.Count() - 1; i >= 0; i--)
            {
                // The loop counts down, so that if disposing a control removes it from the list,
                // the indices still to be visited stay valid.
                deckPanel.ClientArea.Controls.ElementAt(i).Dispose();
            }
            for (int i = sidePanel.ClientArea.Controls.Count() - 1; i >= 0; i--)
            {
                sidePanel.ClientArea.Controls.ElementAt(i).Dispose();
            }
            // Redraws both panels once they are empty, before the new cards are added.
            sidePanel.Refresh();
            deckPanel.Refresh();

            //reset danh sach bai trong DeckList va deckSideList
            deckList.Clear();
            // Both staging lists are emptied, so a failed read leaves an empty deck rather than
            // the previous one.
            deckSideList.Clear();

            //Load deck
            string pathDeckDir = "Deck/";
            string pathDeck = Path.Combine(pathDeckDir, deckName);

            // This fills deckList and deckSideList from the file, or leaves them empty on failure.
            LoadDeckData(pathDeck);

            // The cards are copied out and the list is emptied before the panels are rebuilt one
            // card at a time. AddCardToDeck enforces its 50-card cap and its grid layout on each
            // card. Afterwards the panels, not these lists, hold the deck.
            List<Card> deckListClone = new List<Card>();
            deckListClone.AddRange(deckList);

            deckList.Clear();

            // Adding in file order reproduces the saved layout. Cards past the 50th are dropped by
            // AddCardToDeck.
            foreach (Card cardz in deckListClone)
            {
                AddCardToDeck(cardz);
            }

            List<Card> deckSideListClone = new List<Card>();
            deckSideListClone.AddRange(deckSideList);
            deckSideList.Clear();

            foreach (Card cardz in deckSideListClone)
            {
                AddCardToSide(cardz);
            }
        }

        /// <summary>
        /// Loads a texture through the content pipeline from the "Resource/character/" folder, so
        /// asset names are relative to that folder.
        /// </summary>
        private Texture2D GetTexture(string asset)
        {
            return Content.Load<Texture2D>("Resource/character/" + asset);
        }

        /// <summary>
        /// Builds a CardForm at (x, y) with the small card size. It passes the card's image, with
        /// "gif" replaced by "data", and the card back texture.
        /// </summary>
        private CardForm CreateCardForm(Card card, float x, float y)
        {
            CardForm cf = new CardForm(card, new RectangleF(x, y, cardMiniWidth, cardMiniHeight), LoadImage(card.CardImg.Replace("gif", "data")), cardBackTexture, this);
            return cf;
        }

        /// <summary>
        /// Turns a card image path into a texture. Every "gif" in the path becomes "data", so
        /// "a.gif" is read from "Resources/a.data". It returns null when the file cannot be read.
        /// </summary>
        private Texture2D LoadImage(string path)
        {
            // Callers that already replaced "gif" are unaffected, because the result contains no
            // "gif" to replace again.
            string imgName = path.Replace("gif", "data");
            string imgDir = "Resources/";
            string imgPath = Path.Combine(imgDir, imgName);

            // The file holds a serialized System.Drawing.Image, not a normal image file, so it is
            // deserialized first.
            System.Drawing.Image img = BinaryToImage(imgPath);
            Texture2D tex = null;
            if (img != null)
            {
                using (MemoryStream s = new MemoryStream())
                {
                    img.Save(s, System.Drawing.Imaging.ImageFormat.Png);
                    // Image.Save leaves the stream position at its end. Rewinding is needed before
                    // Texture2D.FromStream can read the PNG bytes that were just written.
                    s.Seek(0, SeekOrigin.Begin);
                    tex = Texture2D.FromStream(main_game.GraphicsDevice, s);
                }
                // The GDI+ image is disposed once its pixels have been copied into the texture.
                img.Dispose();
            }
            return tex;
        }

        /// <summary>
        /// Deserializes one System.Drawing.Image from the file with BinaryFormatter. A missing file
        /// or a wrong type prints the message and returns null.
        /// </summary>
        public System.Drawing.Image BinaryToImage(string imagePath)
        {
            try
            {
                using (System.IO.Stream stream = System.IO.File.Open(imagePath, System.IO.FileMode.Open))
                {
                    var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // The cast throws if the file holds some other type. That exception is caught
                    // below, the same way as a read error.
                    System.Drawing.Image image = (System.Drawing.Image)binaryFormatter.Deserialize(stream);
                    return image;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Places one card in the next free cell of the 10-column deck grid. It counts the boxes
        /// already in the panel to find that cell. Null cards (from empty search slots) and a deck
        /// that already holds 50 cards are ignored.
        /// </summary>
        private void AddCardToDeck(Card card)
        {
            // tinh toan vị trị can add la bai
            int currentI = 0;
            int currentJ = 0;
            int currentK = 0;
            foreach (Control control in deckPanel.ClientArea.Controls)
            {
                PictureBox pb = (PictureBox)control;
                // Columns are counted from 0 to 10. Reaching 10 starts a new row, so each row
                // holds 10 cards.
                if (currentI > 9)
                {
                    currentJ = currentJ + 1;
                    currentI = 0;
                }
                currentI = currentI + 1;
                currentK = currentK + 1;
            }
            // Wraps once more after the loop, so that exactly 10 existing cards put the new card
            // at row 1, column 0 instead of at column 10. With 11 existing cards the loop ends at
            // column 1 of row 1.
            if (currentI > 9)
            {
                currentJ = currentJ + 1;
                currentI = 0;
            }

            // With 50 cards the grid is 5 rows deep. The last row's top is 20 + 93 * 4 = 392, so
            // the boxes end inside the 500-pixel-high deck area.
            if (card == null || deckPanel.ClientArea.Controls.Count() >= 50)
                return;

            //add 
            PictureBox pictureBox = new PictureBox(Manager);
            pictureBox.Init();
            deckPanel.Add(pictureBox);
            pictureBox.Width = cardMiniWidth;
            pictureBox.Height = cardMiniHeight;
            // Cell (column 3, row 1) lands at left 10 + 67 * 3 = 211 and top 20 + 93 * 1 = 113.
            pictureBox.Top = 20 + (2 + cardFullHeight) * currentJ;
            pictureBox.Left = 10 + (2 + cardFullWidth) * currentI;
            pictureBox.Tag = card;
            // CardIndex records the card's position in panel order. The remove methods renumber
            // it.
            pictureBox.CardIndex = currentK;
            pictureBox.Image = LoadImage(card.CardImg);
            pictureBox.MouseOver += new TomShane.Neoforce.Controls.MouseEventHandler(card_MouseOver);
            pictureBox.SizeMode = SizeMode.Stretched;
            pictureBox.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardRemove_MousePress);
            pictureBox.AllowDragDrop = true;
            pictureBox.Drop += new TomShane.Neoforce.Controls.MouseEventHandler(cardDeckRemove_Drop);
            // Climax cards are shown turned 90 degrees.
            if (card.CardType.ToLower() == "climax")
            {
                pictureBox.RotateFlip = PictureBox.RotateFlipType.Rotate90FlipNone;
            }
        }

        /// <summary>
        /// Removes one deck box, then lays out the remaining boxes again from the top-left corner.
        /// Any gap closes and CardIndex runs from 0 again.
        /// </summary>
        private void RemoveCardFromDeck(PictureBox pb)
        {
            pb.Dispose();

            int currentI = 0;
            int currentJ = 0;
            int currentK = 0;
            // Walks whatever the panel still lists after the disposal, using the same 10-per-row
            // rule as AddCardToDeck. After removing one of 12 cards, the 11 left fill row 0 and
            // the first cell of row 1.
            foreach (PictureBox pbTemp in deckPanel.ClientArea.Controls)
            {
                if (currentI > 9)
                {
                    currentJ = currentJ + 1;
                    currentI = 0;
                }

                pbTemp.Top = 20 + (2 + cardFullHeight) * currentJ;
                pbTemp.Left = 10 + (2 + cardFullWidth) * currentI;
                pbTemp.CardIndex = currentK;
                currentI = currentI + 1;
                currentK = currentK + 1;
            }
        }

        /// <summary>
        /// Appends a card to the single side row, up to 10 cards. Null cards are ignored, and so
        /// are cards past the tenth.
        /// </summary>
        private void AddCardToSide(Card cardz)
        {
            if (cardz == null || sidePanel.ClientArea.Controls.Count() >= 10)
                return;
            PictureBox pictureBox = new PictureBox(Manager);
            pictureBox.Init();
            pictureBox.Width = cardMiniWidth;
            pictureBox.Height = cardMiniHeight;
            pictureBox.Top = 5;
            // The count is read before the box is added to the panel, so it equals the new card's
            // index. The tenth card, index 9, sits at left 10 + 67 * 9 = 613.
            pictureBox.Left = 10 + (2 + cardFullWidth) * sidePanel.ClientArea.Controls.Count();
            pictureBox.Tag = cardz;
            pictureBox.CardIndex = sidePanel.ClientArea.Controls.Count();
            pictureBox.Image = LoadImage(cardz.CardImg);
            pictureBox.MouseOver += new TomShane.Neoforce.Controls.MouseEventHandler(card_MouseOver);
            pictureBox.MousePress += new TomShane.Neoforce.Controls.MouseEventHandler(cardRemove_MousePress);
            pictureBox.SizeMode = SizeMode.Stretched;
            pictureBox.AllowDragDrop = true;
            pictureBox.Drop += new TomShane.Neoforce.Controls.MouseEventHandler(cardSideRemove_Drop);
            // The box joins the panel only after its position and index have been computed from
            // the old count.
            sidePanel.Add(pictureBox);


            if (cardz.CardType.ToLower() == "climax")
            {
                pictureBox.RotateFlip = PictureBox.RotateFlipType.Rotate90FlipNone;
            }
        }

        /// <summary>
        /// Removes one side box and shifts the rest left, so that positions and CardIndex run 0, 1,
        /// 2 and so on with no gap.
        /// </summary>
        private void RemoveCardFromSide(PictureBox pb)
        {
            pb.Dispose();

            int currentI = 0;
            int currentK = 0;
            foreach (PictureBox pbTemp in sidePanel.ClientArea.Controls)
            {
                pbTemp.Top = 5;
                pbTemp.Left = 10 + (2 + cardFullWidth) * currentI;
                pbTemp.CardIndex = currentK;
                currentI = currentI + 1;
                currentK = currentK + 1;
            }
        }

        /// <summary>
        /// Fills the detail area from a CardForm, but only when it is face up. The image
        /// orientation follows the texture's shape. Any exception, for example from a null texture,
        /// is swallowed, which can leave the detail area partly updated.
        /// </summary>
        private void DisplayDetailCard(CardForm cf)
        {
            try
            {
                Card card = cf.Card;
                // Face-down forms leave the detail area as it was.
                if (cf.FaceUp == true)
                {
                    StringBuilder str = new StringBuilder();
                    str.Append("Name: " + WebUtility.HtmlDecode(card.CardName) + " \n");
                    str.Append("Card No: " + card.CardNo + " \n");
                    str.Append("Color: " + card.CardColor + " \n");
                    str.Append("Type: " + card.CardType + " \n");
                    str.Append("Level:  " + card.CardLevel.ToString() + " \n");
                    str.Append("Cost:  " + card.CardCost.ToString() + " \n");
                    str.Append("Power:  " + card.CardPower.ToString() + " \n");
                    str.Append("Soul: " + card.CardSoul.ToString() + " \n");
                    str.Append("Trigger:  " + decodeSymbols(card.CardTrigger) + " \n");
                    str.Append("Traits 1:  " + card.CardTrail1.ToString() + " \n");
                    str.Append("Traits 2:  " + card.CardTrail2.ToString());

                    richTextBox1.Text = str.ToString();
                    richTextBox2.Text = decodeSymbols(card.CardText);

                    //hieu chinh anh to nhet vua vao picturebox
                    detailImg.Image = cf.Texture;

                    // A texture wider than it is tall gets the landscape frame. Otherwise the
                    // portrait frame set up in the constructor is restored.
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
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Đổi ký tự đặc biệt trong file Xml bị mã hoá - &lt;br&gt; , [A], [C],...
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public string decodeSymbols(string text)
        {
            // Turns the stored card text into display text. It decodes numeric character entities,
            // drops formatting tags and markers, and renames several terms, with each Replace
            // working on the output of the one before. A null text makes the first Replace throw,
            // which is caught, so null comes back unchanged.
            string intendedString = text;
            try
            {
                // Entity replacements run before the tag removals, so "&#60;b&#62;" becomes the
                // literal "<b>" and is not stripped by the later "<b>" rule.
                intendedString = intendedString.Replace("&#91;", "[");
                intendedString = intendedString.Replace("&#93;", "]");
                intendedString = intendedString.Replace("&nbsp;", "");
                intendedString = intendedString.Replace("<br>", "\n");
                intendedString = intendedString.Replace("\\b ", "");
                intendedString = intendedString.Replace(" \\b0", "");
                intendedString = intendedString.Replace("\\line", "\n");
                intendedString = intendedString.Replace("</br>", "");
                intendedString = intendedString.Replace("<b>", "");
                intendedString = intendedString.Replace("</b>", "");

                intendedString = intendedString.Replace("<B>", "");
                intendedString = intendedString.Replace("</B>", "");
                intendedString = intendedString.Replace("&#34;", "\"");
                intendedString = intendedString.Replace("&#35;", "#");
                intendedString = intendedString.Replace("&#38;", "&");
                intendedString = intendedString.Replace("&#39;", "'");
                intendedString = intendedString.Replace("&#40;", "(");
                intendedString = intendedString.Replace("&#41;", ")");
                intendedString = intendedString.Replace("&#45;", "-");
                intendedString = intendedString.Replace("&#47;", "/");
                intendedString = intendedString.Replace("&#60;", "<");
                intendedString = intendedString.Replace("&#61;", "=");
                intendedString = intendedString.Replace("&#62;", ">");
                intendedString = intendedString.Replace("<i>", "");
                intendedString = intendedString.Replace("</i>", "");

                // The bracketed abbreviations are expanded: "[A]" becomes "[Auto]", "[C]" becomes
                // "[Continuous]" and "[S]" becomes "[Startup]".
                intendedString = intendedString.Replace("BRAINSTORM", "CONCENTRATION");
                intendedString = intendedString.Replace("[A]", "[Auto]");
                intendedString = intendedString.Replace("[C]", "[Continuous]");
                intendedString = intendedString.Replace("[S]", "[Startup]");

                // These renames run in order. "Soul Salvage" first becomes "Soul Gate" and is then
                // turned into "Arch" by the later rule.
                intendedString = intendedString.Replace("Soul Shot", "Flame");
                intendedString = intendedString.Replace("Soul Bounce ", "Wind");
                intendedString = intendedString.Replace("Salvage", "Gate");
                intendedString = intendedString.Replace("Draw", "Book");
                intendedString = intendedString.Replace("Treasure", "Gold");
                intendedString = intendedString.Replace("Soul Gate", "Arch");
                intendedString = intendedString.Replace("Stock", "Bag");
                intendedString = intendedString.Replace("ASSIST", "SUPPORT");

                //chuyển đâu cũ thành đầu mới của Draw: "::" thành ">>" và "::" cuối thành "<<"
                //Dau dong
                intendedString = intendedString.Replace(" ::", " <<");
                //Dau dong
                intendedString = intendedString.Replace(":: ", ">> ");
                // The text ":: X ::" first becomes ":: X <<" through the " ::" rule, and then ">>
                // X <<" through the ":: " rule.
                intendedString = intendedString.Replace("for the turn", "for the rest of this turn");

            }
            catch (Exception)
            {
            }
            return intendedString;
        }

        /// <summary>
        /// xuất xứ thẻ ngay lập tức lên màn hình (pictureBox)
        /// </summary>
        public void UpdateSearch()
        {
            // Redraws the twelve slots for the current page of searchResult. Each slot gets the
            // card's image (turned for climax cards), its Card in Tag and a hover handler. Slots
            // past the end get the grey zone texture and a null Tag. Finally it updates the page
            // labels.
            try
            {
                for (int i = 0; i < 12; i++)
                {
                    // Removing the hover handler first means each slot never holds more than one,
                    // however many times pages are turned. Empty slots stay without one, so
                    // hovering them never reads a null Tag.
                    cardSearchImgList[i].MouseOver -= new TomShane.Neoforce.Controls.MouseEventHandler(card_MouseOver);

                    // For page 2, slot 5 shows searchResult[29]. With 30 results, slots 6 to 11 of
                    // that page are empty.
                    if (i + page * 12 >= searchResult.Count)
                    {
                        cardSearchImgList[i].Image = cardZoneTexture;
                        cardSearchImgList[i].RotateFlip = PictureBox.RotateFlipType.RotateFlipNone;
                        cardSearchImgList[i].Tag = null;
                    }
                    else
                    {
                        // The image is loaded before the rotation and Tag are set, so a slot shows
                        // the new card's picture together with its matching orientation.
                        Texture2D texture = LoadImage(searchResult[i + page * 12].CardImg.Replace("gif", "data"));
                        if (searchResult[i + page * 12].CardType.ToLower() == "climax")
                        {
                            cardSearchImgList[i].RotateFlip = PictureBox.RotateFlipType.Rotate90FlipNone;
                        }
                        else
                        {
                            cardSearchImgList[i].RotateFlip = PictureBox.RotateFlipType.RotateFlipNone;
                        }

                        cardSearchImgList[i].Image = texture;
                        cardSearchImgList[i].Tag = searchResult[i + page * 12];
                        cardSearchImgList[i].MouseOver += new TomShane.Neoforce.Controls.MouseEventHandler(card_MouseOver);
                    }
                }

                // Only slots that hold a card can be dragged.
                foreach (PictureBox pb in cardSearchImgList)
                {
                    if (pb.Tag == null)
                        pb.AllowDragDrop = false;
                    else
                        pb.AllowDragDrop = true;
                }

                RefreshPageNumber();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows page + 1 over GetMaxPage() + 1, so both numbers are 1-based.
        /// </summary>
        private void RefreshPageNumber()
        {
            pageCurrent.Text = (page + 1).ToString();
            pageMax.Text = (GetMaxPage() + 1).ToString();
        }

        /// <summary>
        /// Returns the zero-based index of the last page of 12 results. With 30 results the sum of
        /// 12s first reaches 30 when i is 2, which gives pages 0 to 2. With exactly 24 it returns
        /// 1. With 0 results the loop never runs and the method returns 0.
        /// </summary>
        private int GetMaxPage()
        {
            int maxPage = 0;
            for (int i = 0; i < searchResult.Count; i++)
            {
                if (maxPage + 12 >= searchResult.Count)
                {
                    return i;
                }
                maxPage += 12;
            }
            return 0;
        }

        /// <summary>
        /// Returns every card in listCard that passes all the filters at once. A null string filter
        /// or a negative number filter means "any value". String filters match case-insensitive
        /// substrings, and number filters must match exactly.
        /// </summary>
        private List<Card> SearchCard(Card cardSearch)
        {
            List<Card> res = new List<Card>();
            foreach (Card card in listCard)
            {
                // Each test only reads the database card's field when the matching filter is set.
                if (cardSearch.CardName == null || card.CardName.ToLower().Contains(cardSearch.CardName.ToLower()))
                {
                    if (cardSearch.CardNo == null || card.CardNo.ToLower().Contains(cardSearch.CardNo.ToLower()))
                    {
                        if (cardSearch.CardColor == null || card.CardColor.ToLower().Contains(cardSearch.CardColor.ToLower()))
                        {
                            if (cardSearch.CardType == null || card.CardType.ToLower().Contains(cardSearch.CardType.ToLower()))
                            {
                                // Level, cost, soul and power use -1 for "any", as set by
                                // btnSearch_Click. A filter of 0 therefore still matches only
                                // cards with 0.
                                if (cardSearch.CardLevel < 0 || card.CardLevel == cardSearch.CardLevel)
                                {
                                    if (cardSearch.CardCost < 0 || card.CardCost == cardSearch.CardCost)
                                    {
                                        if (cardSearch.CardSoul < 0 || card.CardSoul == cardSearch.CardSoul)
                                        {
                                            if (cardSearch.CardPower < 0 || card.CardPower == cardSearch.CardPower)
                                            {
                                                if (cardSearch.CardText == null || card.CardText.ToLower().Contains(cardSearch.CardText.ToLower()))
                                                {
                                                    if (cardSearch.CardTrigger == null || card.CardTrigger.ToLower().Contains(cardSearch.CardTrigger.ToLower()))
                                                    {
                                                        if (cardSearch.CardTrail1 == null || card.CardTrail1.ToLower().Contains(cardSearch.CardTrail1.ToLower()))
                                                        {
                                                            if (cardSearch.CardTrail2 == null || card.CardTrail2.ToLower().Contains(cardSearch.CardTrail2.ToLower()))
                                                            {
                                                                res.Add(card);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return res;
        }
        #endregion

        #region Event

        /// <summary>
        /// Collects the cards from both panels' Tags, orders each list by the chosen key, then
        /// writes them back into the existing boxes position by position. Box positions and
        /// CardIndex stay the same; only image, Tag and rotation change. The codes follow the
        /// sortMode combo's items, and any other code keeps the current order but reloads the
        /// images.
        /// </summary>
        private void SortDeckAndSide(int sortMode)
        {
            List<Card> listOrderDeck = new List<Card>();
            List<Card> listOrderSide = new List<Card>();
            foreach (PictureBox pb in deckPanel.ClientArea.Controls)
            {
                listOrderDeck.Add((Card)pb.Tag);
            }
            foreach (PictureBox pb in sidePanel.ClientArea.Controls)
            {
                listOrderSide.Add((Card)pb.Tag);
            }

            // OrderBy is a stable sort, so cards with equal keys keep their current relative
            // order.
            if (sortMode == 0)
            {
                listOrderDeck = listOrderDeck.OrderBy(card => card.CardNo).ToList();
                listOrderSide = listOrderSide.OrderBy(card => card.CardNo).ToList();
            }
            else
                if (sortMode == 1)
                {
                    listOrderDeck = listOrderDeck.OrderBy(card => card.CardLevel).ToList();
                    listOrderSide = listOrderSide.OrderBy(card => card.CardLevel).ToList();
                }
                else
                    if (sortMode == 2)
                    {
                        listOrderDeck = listOrderDeck.OrderBy(card => card.CardCost).ToList();
                        listOrderSide = listOrderSide.OrderBy(card => card.CardCost).ToList();
                    }
                    else
                        if (sortMode == 3)
                        {
                            listOrderDeck = listOrderDeck.OrderBy(card => card.CardPower).ToList();
                            listOrderSide = listOrderSide.OrderBy(card => card.CardPower).ToList();
                        }
                        else
                            if (sortMode == 4)
                            {
                                listOrderDeck = listOrderDeck.OrderBy(card => card.CardColor).ToList();
                                listOrderSide = listOrderSide.OrderBy(card => card.CardColor).ToList();
                            }

            // The sorted lists hold one card per box, so index i of the list and of the panel
            // refer to the same slot.
            for (int i = 0; i < deckPanel.ClientArea.Controls.Count(); i++)
            {
                PictureBox pb = (PictureBox)deckPanel.ClientArea.Controls.ElementAt(i);
                pb.Image = LoadImage(listOrderDeck[i].CardImg);
                pb.Tag = listOrderDeck[i];
                if (listOrderDeck[i].CardType.ToLower() == "climax")
                {
                    pb.RotateFlip = PictureBox.RotateFlipType.Rotate90FlipNone;
                }
                else
                {
                    pb.RotateFlip = PictureBox.RotateFlipType.RotateFlipNone;
                }
            }

            for (int i = 0; i < sidePanel.ClientArea.Controls.Count(); i++)
            {
                PictureBox pb = (PictureBox)sidePanel.ClientArea.Controls.ElementAt(i);
                pb.Image = LoadImage(listOrderSide[i].CardImg);
                pb.Tag = listOrderSide[i];
                if (listOrderSide[i].CardType.ToLower() == "climax")
                {
                    pb.RotateFlip = PictureBox.RotateFlipType.Rotate90FlipNone;
                }
                else
                {
                    pb.RotateFlip = PictureBox.RotateFlipType.RotateFlipNone;
                }
            }
        }

        private void DeckEditScreen_OnRightMouseClick(MouseState mouseState, MouseState lastMouseState)
        {
        }

        /// <summary>
        /// Right-pressing a search slot adds its card to the main deck. An empty slot has a null
        /// Tag, which AddCardToDeck ignores.
        /// </summary>
        private void cardSearchImg_MousePress(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButton.Right)
            {
                PictureBox pb = (PictureBox)sender;
                Card card = (Card)pb.Tag;
                AddCardToDeck(card);
            }
        }

        /// <summary>
        /// Adds the slot's card to the main deck. A null Tag from an empty slot is ignored by
        /// AddCardToDeck.
        /// </summary>
        private void cardSearchImg_DoubleClick(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            PictureBox pb = (PictureBox)sender;
            Card card = (Card)pb.Tag;
            AddCardToDeck(card);
        }

        private void DeckEditScreen_Drag(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Handles a search slot being dropped. The mouse position at release decides the target:
        /// the deck panel first, then the side panel. A drop anywhere else does nothing.
        /// </summary>
        private void DeckEditScreen_Drop(object sender, MouseEventArgs e)
        {
            PictureBox pb = (PictureBox)sender;
            Card card = (Card)pb.Tag;

            Microsoft.Xna.Framework.Point mousePoint = new Microsoft.Xna.Framework.Point(e.State.X, e.State.Y);
            Microsoft.Xna.Framework.Rectangle rectDeck = deckPanel.AbsoluteRect;
            // AbsoluteRect is in screen coordinates, the same space as the mouse state position.
            if (rectDeck.Contains(mousePoint))
            {
                AddCardToDeck(card);
            }
            else
                if (sidePanel.AbsoluteRect.Contains(mousePoint))
                {
                    AddCardToSide(card);
                }
        }

        /// <summary>
        /// Right-pressing a card in either zone removes it. Its parent tells which zone's re-layout
        /// to run.
        /// </summary>
        private void cardRemove_MousePress(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButton.Right)
            {
                PictureBox pb = (PictureBox)sender;
                // Boxes live in each panel's ClientArea, not in the panel itself, so that is what
                // Parent is compared against.
                if (pb.Parent == deckPanel.ClientArea)
                    RemoveCardFromDeck(pb);
                else
                    if (pb.Parent == sidePanel.ClientArea)
                        RemoveCardFromSide(pb);
            }

        }

        /// <summary>
        /// Handles a side card being dropped. On the search panel it is discarded, and on the deck
        /// panel it moves to the deck. Dropped anywhere else, including back on the side row, it
        /// stays where it was.
        /// </summary>
        private void cardSideRemove_Drop(object sender, MouseEventArgs e)
        {
            PictureBox pb = (PictureBox)sender;
            Card card = (Card)pb.Tag;

            Microsoft.Xna.Framework.Point mousePoint = new Microsoft.Xna.Framework.Point(e.State.X, e.State.Y);
            Microsoft.Xna.Framework.Rectangle rectSearch = cardSearchPanel.AbsoluteRect;
            // The card is read from Tag before removal, so it is still available to AddCardToDeck
            // after the box is disposed.
            if (rectSearch.Contains(mousePoint))
            {
                RemoveCardFromSide(pb);
            }
            else
                if (deckPanel.AbsoluteRect.Contains(mousePoint))
                {
                    RemoveCardFromSide(pb);
                    AddCardToDeck(card);
                }
        }

        /// <summary>
        /// Handles a deck card being dropped. On the search panel it is discarded, and on the side
        /// panel it moves there. Anywhere else leaves it in place.
        /// </summary>
        private void cardDeckRemove_Drop(object sender, MouseEventArgs e)
        {
            PictureBox pb = (PictureBox)sender;
            Card card = (Card)pb.Tag;

            Microsoft.Xna.Framework.Point mousePoint = new Microsoft.Xna.Framework.Point(e.State.X, e.State.Y);
            Microsoft.Xna.Framework.Rectangle rectSearch = cardSearchPanel.AbsoluteRect;
            if (rectSearch.Contains(mousePoint))
            {
                RemoveCardFromDeck(pb);
            }
            else
                if (sidePanel.AbsoluteRect.Contains(mousePoint) && sidePanel.ClientArea.Controls.Count() < 10)
                {
                    // The side count was checked before this line, so the card is only removed
                    // from the deck when the side row has room to take it.
                    RemoveCardFromDeck(pb);
                    AddCardToSide(card);
                }
        }

        /// <summary>
        /// Forwards a CardForm hover to DisplayDetailCard.
        /// </summary>
        private void CardForm_Hover(object sender, FormEventData e)
        {
            CardForm cf = (CardForm)sender;
            DisplayDetailCard(cf);
        }

        /// <summary>
        /// Fills the stats, rule text and large image for the card under the mouse. Handlers are
        /// attached only to boxes that hold a card, so Tag is not null here.
        /// </summary>
        private void card_MouseOver(object sender, MouseEventArgs e)
        {
            PictureBox pb = (PictureBox)sender;

            Card card = (Card)pb.Tag;

            StringBuilder str = new StringBuilder();
            str.Append("Name: " + WebUtility.HtmlDecode(card.CardName) + " \n");
            str.Append("Card No: " + card.CardNo + " \n");
            str.Append("Color: " + card.CardColor + " \n");
            str.Append("Type: " + card.CardType + " \n");
            str.Append("Level:  " + card.CardLevel.ToString() + " \n");
            str.Append("Cost:  " + card.CardCost.ToString() + " \n");
            str.Append("Power:  " + card.CardPower.ToString() + " \n");
            str.Append("Soul: " + card.CardSoul.ToString() + " \n");
            str.Append("Trigger:  " + decodeSymbols(card.CardTrigger) + " \n");
            str.Append("Traits 1:  " + card.CardTrail1.ToString() + " \n");
            str.Append("Traits 2:  " + card.CardTrail2.ToString());

            richTextBox1.Text = str.ToString();
            richTextBox2.Text = decodeSymbols(card.CardText);

            // The image is loaded from disk again on every hover.
            detailImg.Image = LoadImage(card.CardImg.Replace("gif", "data"));

            // Climax cards use the landscape frame, since their boxes are shown turned. Every
            // other type uses the portrait frame.
            if (card.CardType.ToLower() == "climax")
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

        #region Button Click Event

        /// <summary>
        /// Moves forward only while a further card exists. With 24 results, page 1 is already the
        /// last page because 2 * 12 is not less than 24.
        /// </summary>
        private void btnNext_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            if ((page + 1) * 12 < searchResult.Count)
            {
                page++;
                UpdateSearch();
                RefreshPageNumber();
            }
        }

        /// <summary>
        /// Stops at the first page.
        /// </summary>
        private void btnPrevious_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            if (page > 0)
            {
                page--;
                UpdateSearch();
                RefreshPageNumber();
            }
        }

        /// <summary>
        /// Jumps to the last page index as computed by GetMaxPage.
        /// </summary>
        private void btnLast_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            page = GetMaxPage();
            UpdateSearch();
            RefreshPageNumber();
        }

        /// <summary>
        /// Returns to the first page.
        /// </summary>
        private void btnFirst_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            page = 0;
            UpdateSearch();
            RefreshPageNumber();
        }

        /// <summary>
        /// Builds a query Card from the form and runs SearchCard. The results are sorted by CardNo,
        /// and the grid goes back to the first page.
        /// </summary>
        private void btnSearch_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            //gán biến
            string name, cardNo, keyword, color, type, trigger, trait1, trait2;
            int level, cost, soul, power;

            // A blank or whitespace-only box becomes null, meaning "any". A non-blank value is
            // passed on untrimmed.
            if (txtName.Text.Trim() != "") name = txtName.Text;
            else name = null;
            if (txtCardNo.Text.Trim() != "") cardNo = txtCardNo.Text;
            else cardNo = null;
            if (txtKeyword.Text.Trim() != "") keyword = txtKeyword.Text;
            else keyword = null;
            if (txtColor.Text.Trim() != "") color = txtColor.Text;
            else color = null;

            // The combos hold only digits or the blank first item, so Convert.ToInt32 receives a
            // digit whenever the text is not blank.
            if (txtLevel.Text.Trim() != "") level = Convert.ToInt32(txtLevel.Text);
            else level = -1;
            if (txtCost.Text.Trim() != "") cost = Convert.ToInt32(txtCost.Text);
            else cost = -1;
            if (txtSoul.Text.Trim() != "") soul = Convert.ToInt32(txtSoul.Text);
            else soul = -1;
            // Power is free text, so TryParse is used. An empty or non-numeric entry becomes -1,
            // meaning any power.
            if (!int.TryParse(txtPower.Text, out power)) power = -1;

            if (txtType.Text.Trim() != "") type = txtType.Text;
            else type = null;
            if (txtTrigger.Text.Trim() != "") trigger = txtTrigger.Text;
            else trigger = null;
            if (txtTrait1.Text.Trim() != "") trait1 = txtTrait1.Text;
            else trait1 = null;
            if (txtTrait2.Text.Trim() != "") trait2 = txtTrait2.Text;
            else trait2 = null;

            // The keyword is the last argument, and the third argument is null.
            Card _card = new Card(name, cardNo, null, color, type, level, power, cost, soul, trigger, trait1, trait2, keyword);

            searchResult.Clear();
            searchResult = SearchCard(_card);
            // Results are ordered by CardNo, so paging is stable between searches.
            searchResult = searchResult.OrderBy(c => c.CardNo).ToList();

            if (searchResult.Count >= 0)
            {
                page = 0;
                UpdateSearch();
            }
        }

        /// <summary>
        /// Shows the whole database again and blanks every search field. The constructor calls it
        /// with null arguments to fill the grid the first time, which is why ReadXMLData has to run
        /// before it.
        /// </summary>
        private void btnReset_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            #region reset if txt all
            searchResult.Clear();
            // searchResult gets its own copy of the cards, so sorting it below does not reorder
            // listCard.
            searchResult.AddRange(listCard);

            txtName.Text = "";
            txtKeyword.Text = "";
            txtCardNo.Text = "";

            txtTrait1.Text = "";
            txtTrait2.Text = "";
            txtPower.Text = "";

            // Index 0 is each combo's blank item.
            txtSoul.ItemIndex = 0;
            txtType.ItemIndex = 0;
            txtColor.ItemIndex = 0;
            txtCost.ItemIndex = 0;
            txtLevel.ItemIndex = 0;
            txtTrigger.ItemIndex = 0;
            #endregion

            page = 0;
            searchResult = searchResult.OrderBy(c => c.CardNo).ToList();
            UpdateSearch();
        }

        /// <summary>
        /// Empties both zones on screen and the staging lists. The deck file on disk is not
        /// touched.
        /// </summary>
        private void btnClearDeck_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            // Disposes from the last index down, as in LoadDeck.
            for (int i = deckPanel.ClientArea.Controls.Count() - 1; i >= 0; i--)
            {
                deckPanel.ClientArea.Controls.ElementAt(i).Dispose();
            }
            for (int i = sidePanel.ClientArea.Controls.Count() - 1; i >= 0; i--)
            {
                sidePanel.ClientArea.Controls.ElementAt(i).Dispose();
            }
            deckPanel.Refresh();
            sidePanel.Refresh();

            // Both staging lists are cleared as well.
            deckList.Clear();
            deckSideList.Clear();
        }

        /// <summary>
        /// Raises the screen event with the End_Game command code.
        /// </summary>
        private void btnBack_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            ScreenEvent.Invoke(this, new SivEventArgs((int)CommandCode.End_Game));
        }

        /// <summary>
        /// The combo's ItemIndex is the sort code that SortDeckAndSide expects.
        /// </summary>
        private void btnSort_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            SortDeckAndSide(sortMode.ItemIndex);
        }

        /// <summary>
        /// Deletes Deck/&lt;name&gt;.dek for the typed or selected name, rebuilds the name list
        /// from the folder, clears the name box and empties both zones. A blank name does nothing.
        /// </summary>
        private void btnDeleteDeck_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            if (cbbDeckName.Text.Trim() == "")
                return;

            string filenameDeck = cbbDeckName.Text + ".dek";
            string pathDeckDir = "Deck/";
            string pathDeck = Path.Combine(pathDeckDir, filenameDeck);
            if (File.Exists(pathDeck))
            {
                // A name with no file skips the delete but still clears the screen below.
                File.Delete(pathDeck);
            }
            // The list is rebuilt from disk, so the deleted name disappears from the dropdown.
            cbbDeckName.Items.Clear();
            DirectoryInfo d = new DirectoryInfo("Deck/");
            FileInfo[] Files = d.GetFiles("*.dek");

            foreach (FileInfo file in Files)
            {
                cbbDeckName.Items.Add(Path.GetFileNameWithoutExtension(file.Name));
            }
            // Both the selection and the typed text are cleared.
            cbbDeckName.ItemIndex = -1;
            cbbDeckName.Text = "";

            for (int i = deckPanel.ClientArea.Controls.Count() - 1; i >= 0; i--)
            {
                deckPanel.ClientArea.Controls.ElementAt(i).Dispose();
            }
            for (int i = sidePanel.ClientArea.Controls.Count() - 1; i >= 0; i--)
            {
                sidePanel.ClientArea.Controls.ElementAt(i).Dispose();
            }
            deckPanel.Refresh();
            sidePanel.Refresh();

            deckList.Clear();
            deckSideList.Clear();
        }

        /// <summary>
        /// Saves both zones to Deck/&lt;name&gt;.dek under the typed name, then rebuilds the
        /// dropdown from the folder so that a new name shows up. A blank name opens a modal message
        /// instead.
        /// </summary>
        private void btnSaveDeck_Click(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            // Whitespace-only names count as blank here too.
            if (cbbDeckName.Text.Trim() == "")
            {
                Dialog dlgSavingFailed = new Dialog(Manager);
                dlgSavingFailed.Init();
                dlgSavingFailed.Top = 200;
                dlgSavingFailed.Left = 500;
                dlgSavingFailed.Width = 300;
                dlgSavingFailed.Height = 200;
                dlgSavingFailed.Movable = true;
                dlgSavingFailed.StayOnTop = true;
                dlgSavingFailed.Focused = true;
                dlgSavingFailed.Resizable = false;
                dlgSavingFailed.Text = "Saving Faile...!";
                dlgSavingFailed.Caption.Visible = false;
                dlgSavingFailed.Description.Text = "Deck name cannot be empty!";
                dlgSavingFailed.Description.Width = 400;

                Button btnOk = new Button(Manager);
                btnOk.Init();
                dlgSavingFailed.Add(btnOk);
                btnOk.Width = 100;
                btnOk.Height = 40;
                btnOk.Top = 80;
                btnOk.Left = 90;
                btnOk.Text = "OK";
                btnOk.Click += new TomShane.Neoforce.Controls.EventHandler(btnSavingFailedClick);

                Manager.Add(dlgSavingFailed);
                btnOk.Focused = true;
                // The dialog is shown modal first and centred afterwards.
                dlgSavingFailed.ShowModal();
                dlgSavingFailed.Center();

                return;
            }

            // The typed text is used directly as the file name, and an existing deck with the same
            // name is replaced.
            string filenameDeck = cbbDeckName.Text + ".dek";
            string pathDeckDir = "Deck/";
            string pathDeck = Path.Combine(pathDeckDir, filenameDeck);

            SaveDeckData(pathDeck);

            // Re-listing the folder includes the file just written.
            cbbDeckName.Items.Clear();
            DirectoryInfo d = new DirectoryInfo("Deck/");
            FileInfo[] Files = d.GetFiles("*.dek");

            foreach (FileInfo file in Files)
            {
                cbbDeckName.Items.Add(Path.GetFileNameWithoutExtension(file.Name));
            }
        }

        /// <summary>
        /// Closes the empty-name dialog and puts the focus back on the deck name box.
        /// </summary>
        private void btnSavingFailedClick(object sender, TomShane.Neoforce.Controls.EventArgs e)
        {
            Button btn = (Button)sender;
            // The OK button was added to the dialog, and its grandparent is cast back to that
            // dialog.
            Dialog dlg = (Dialog)btn.Parent.Parent;
            dlg.Close();
            cbbDeckName.Focused = true;
        }
        
        #endregion

        #region DeckEditScreen_OnKeysDown

        private void DeckEditScreen_OnKeysDown(Keys[] keys)
        {
        }

        #endregion

        #region Draw

        /// <summary>
        /// Drawing is left to the base screen, which also draws the GUI controls.
        /// </summary>
        public override void Draw(
            GraphicsDeviceManager graphics,
            SpriteBatch spriteBatch,
            GameTime gameTime)
        {
            base.Draw(graphics, spriteBatch, gameTime);
        }

        #endregion
    }
}
