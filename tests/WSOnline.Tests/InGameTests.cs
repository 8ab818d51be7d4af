/*
 * Plays the in-game screen by hand on the game E3 left there, with a dealt deck of 30. It draws,
 * moves cards between deck, hand, stock, clock, waiting room and stage, checks keys and chat, and
 * finally closes the window. Zones and places are private fields read by name, and At aims the
 * mouse at a form's centre. Zone lists are asserted right after each action, while card positions
 * are waited for with host.Until. State carries on between tests: F1 leaves two cards in hand, F2
 * leaves one, and F3 uses that one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TomShane.Neoforce.Controls;
using WindowsGame1;
using Xunit;
using Image = WindowsGame1.Image;

namespace WSOnline.Tests
{
    public partial class GameTests
    {
        static List<CardForm> Zone(Game1 g, string name) { return Get<List<CardForm>>(g.mInGameScreen, name); }
        static Image Place(Game1 g, string name) { return Get<Image>(g.mInGameScreen, name); }

        static MouseState At(SivForm f)
        {
            // Aims at the rectangle's centre, truncated to int: a form at X 100 with width 65 is
            // hit at x 132. No button is pressed and the scroll value is 0.
            return new MouseState((int)(f.Rect.X + f.Rect.Width / 2), (int)(f.Rect.Y + f.Rect.Height / 2), 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        }

        /// <summary>
        /// Uses exact float equality, so this holds only once the card's rectangle sits exactly on
        /// that point.
        /// </summary>
        static bool Lies(CardForm f, float x, float y) { return f.Rect.X == x && f.Rect.Y == y; }

        /// <summary>Right-clicks the deck and picks the item of its menu.</summary>
        static void DeckMenu(Game1 g, string item)
        {
            // Right-clicks the screen at the deck's centre so that the deck's context menu is
            // there for the item pick.
            g.mInGameScreen.OnRightMouseClick(At(Place(g, "myDeck")), default(MouseState));
            Ui.Choose(Place(g, "myDeck").ContextMenu, item);
        }

        /// <summary>Right-presses the card and picks the item of its menu.</summary>
        static void CardMenu(Game1 g, CardForm f, string item)
        {
            // Cards open their menu on right button down, while the deck and the waiting room use
            // a right click.
            g.mInGameScreen.OnRightMouseDown(At(f), default(MouseState));
            Ui.Choose(f.ContextMenu, item);
        }

        [Fact]
        public void F1_InGame_DeckMenuDrawAndDoubleClickDrawToTheHand_HoverShowsTheCard()
        {
            CardForm first = null, second = null;
            host.Do(g =>
            {
                List<CardForm> deck = Zone(g, "cardDeckImage");
                // The deck's top card is its last list element; Draw moves exactly that form into
                // the hand, turns it face up and gives it a Discard item.
                first = deck.Last();
                DeckMenu(g, "Draw");
                Assert.Equal(new[] { "Draw", "Concentrate", "Shuffle", "Trigger", "View Library", "Reveal Top", "To Stock", "To Clock" },
                    Place(g, "myDeck").ContextMenu.Items.Select(i => i.Text));
                Assert.Equal(new[] { first }, Zone(g, "cardHandImage"));
                // E3 leaves 30 cards in the deck, so one draw leaves 29; the counter label is
                // checked inside Until along with the card's position.
                Assert.Equal(29, deck.Count);
                Assert.True(first.FaceUp);
                Assert.Contains("Discard", first.ContextMenu.Items.Select(i => i.Text));
            });
            // The first hand slot lies 20 px right of and below the hand zone's corner; the second
            // card sits 65 px further right, at +85.
            host.Until(g => Lies(first, Place(g, "myHandZone").Rect.X + 20, Place(g, "myHandZone").Rect.Y + 20)
                && Get<WindowsGame1.Label>(g.mInGameScreen, "myDeckNumber").Text == "29");
            host.Do(g =>
            {
                second = Zone(g, "cardDeckImage").Last();
                // A double click on the deck draws the next top card just as the menu item does.
                g.mInGameScreen.OnDoubleClick(At(Place(g, "myDeck")), default(MouseState));
                Assert.Equal(new[] { first, second }, Zone(g, "cardHandImage"));
            });
            host.Until(g => Lies(second, Place(g, "myHandZone").Rect.X + 85, Place(g, "myHandZone").Rect.Y + 20));
            host.Do(g =>
            {
                g.mInGameScreen.OnMouseHover(At(second), default(MouseState));
                // The detail text opens with the name, then a space and a newline, then the card
                // number; the detail image is the card's own texture.
                Assert.StartsWith("Name: " + second.Card.CardName + " \nCard No: " + second.Card.CardNo, Get<TextBox>(g.mInGameScreen, "richTextBox1").Text);
                Assert.Same(second.Texture, Get<ImageBox>(g.mInGameScreen, "detailImg").Image);
            });
        }

        [Fact]
        public void F2_InGame_DeckToStockClockWaitingRoom_HandDiscard_WaitingRoomReturns()
        {
            CardForm stock = null, clock = null, concentrated = null, discarded = null, kept = null;
            host.Do(g =>
            {
                // Each move takes the current top card, so the top is read again before every
                // pick. F1 left 28 cards, and three moves bring the deck to 25.
                stock = Zone(g, "cardDeckImage").Last();
                DeckMenu(g, "To Stock");
                clock = Zone(g, "cardDeckImage").Last();
                DeckMenu(g, "To Clock");
                concentrated = Zone(g, "cardDeckImage").Last();
                // Concentrate sends the top card to the waiting room face up.
                DeckMenu(g, "Concentrate");
                Assert.Equal(new[] { stock }, Zone(g, "cardStockImage"));
                Assert.Equal(new[] { clock }, Zone(g, "cardClockImage"));
                Assert.Equal(new[] { concentrated }, Zone(g, "cardWRImage"));
                Assert.Equal(25, Zone(g, "cardDeckImage").Count);
            });
            host.Until(g => Lies(stock, Place(g, "myStockZone").Rect.X, Place(g, "myStockZone").Rect.Y)
                && Lies(clock, Place(g, "myClockZone").Rect.X, Place(g, "myClockZone").Rect.Y)
                && Lies(concentrated, Place(g, "myWaitingRoom").Rect.X, Place(g, "myWaitingRoom").Rect.Y));
            host.Do(g =>
            {
                // A stock card lies turned a quarter and face down, and its menu offers Pay Cost;
                // clock and waiting-room cards stay face up.
                Assert.Equal(CardForm.RotateFlipType.Rotate270FlipNone, stock.RotateFlip);
                Assert.False(stock.FaceUp);
                Assert.Contains("Pay Cost", stock.ContextMenu.Items.Select(i => i.Text));
                Assert.True(clock.FaceUp);
                Assert.True(concentrated.FaceUp);

                discarded = Zone(g, "cardHandImage")[0];
                kept = Zone(g, "cardHandImage")[1];
                CardMenu(g, discarded, "Discard");
                Assert.Equal(new[] { kept }, Zone(g, "cardHandImage"));
                // Once the first hand card is discarded, the kept card is already in the first
                // slot, with no wait.
                Assert.True(Lies(kept, Place(g, "myHandZone").Rect.X + 20, Place(g, "myHandZone").Rect.Y + 20));
                // The waiting room keeps arrival order, with the newest card last.
                Assert.Equal(new[] { concentrated, discarded }, Zone(g, "cardWRImage"));
            });
            host.Until(g => Lies(discarded, Place(g, "myWaitingRoom").Rect.X, Place(g, "myWaitingRoom").Rect.Y));
            host.Do(g =>
            {
                g.mInGameScreen.OnRightMouseClick(At(Place(g, "myWaitingRoom")), default(MouseState));
                // Return Top To Library takes the newest waiting-room card, the discarded one, and
                // makes it the deck's last element; it turns face down in a later frame.
                Ui.Choose(Place(g, "myWaitingRoom").ContextMenu, "Return Top To Library");
                Assert.Equal(new[] { concentrated }, Zone(g, "cardWRImage"));
                Assert.Same(discarded, Zone(g, "cardDeckImage").Last());
            });
            host.Until(g => !discarded.FaceUp);
            host.Do(g =>
            {
                g.mInGameScreen.OnRightMouseClick(At(Place(g, "myWaitingRoom")), default(MouseState));
                Ui.Choose(Place(g, "myWaitingRoom").ContextMenu, "Return All To Library");
                Assert.Empty(Zone(g, "cardWRImage"));
                // Return All moves the one card left, so the deck goes from 26 to 27.
                Assert.Equal(27, Zone(g, "cardDeckImage").Count);
                Assert.Contains(concentrated, Zone(g, "cardDeckImage"));
            });
            host.Until(g => !concentrated.FaceUp);
        }

        [Fact]
        public void F3_InGame_HandToStageHighlightsTheSlots_ClickPlays_RightClickCancels_StageRest()
        {
            // F2 leaves exactly one card in hand; Single fails if that is not so.
            CardForm character = host.Do(g => Zone(g, "cardHandImage").Single());
            Func<Game1, IEnumerable<Texture2D>> slots = g => Get<List<Image>>(g.mInGameScreen, "stageList").Select(i => i.Texture);
            host.Do(g =>
            {
                CardMenu(g, character, "To Stage");
                // To Stage only arms the move: every stage slot shows the highlight texture, and
                // the card stays in hand until a slot is clicked.
                Assert.All(slots(g), t => Assert.Same(Get<Texture2D>(g.mInGameScreen, "cardZoneHighlightTexture"), t));
                Assert.Contains(character, Zone(g, "cardHandImage"));
                g.mInGameScreen.OnClick(At(Place(g, "myChar1")), default(MouseState));
                Assert.DoesNotContain(character, Zone(g, "cardHandImage"));
                Assert.Same(character, Place(g, "myChar1").Value);
                // After the play, every slot goes back to the plain zone texture and the log ends
                // with the play line.
                Assert.All(slots(g), t => Assert.Same(Get<Texture2D>(g.mInGameScreen, "cardZoneTexture"), t));
                Assert.EndsWith("Play Character\n", Get<TextBox>(g.mInGameScreen, "txtLog").Text);
            });
            // A standing card sits 13 px right of the slot's corner. Once rested, it is turned and
            // lies 13 px below the corner instead.
            host.Until(g => Lies(character, Place(g, "myChar1").Rect.X + 13, Place(g, "myChar1").Rect.Y)
                && character.ContextMenu.Items.Any(i => i.Text == "Rest"));
            host.Do(g =>
            {
                // The power box for slot 1 shows the power of the card played there.
                Assert.Equal(character.Card.CardPower, Get<SpinBox>(g.mInGameScreen, "powerDisplay1").Value);
                CardMenu(g, character, "Rest");
                Assert.Equal(CardForm.RotateFlipType.Rotate270FlipNone, character.RotateFlip);
                Assert.True(Lies(character, Place(g, "myChar1").Rect.X, Place(g, "myChar1").Rect.Y + 13));
                CardMenu(g, character, "To Hand");
                Assert.Null(Place(g, "myChar1").Value);
                Assert.Contains(character, Zone(g, "cardHandImage"));
            });
            host.Until(g => Lies(character, Place(g, "myHandZone").Rect.X + 20, Place(g, "myHandZone").Rect.Y + 20));
            host.Do(g =>
            {
                CardMenu(g, character, "To Stage");
                // A right click at (5,5), with the right button pressed, cancels the armed move:
                // the highlights go, and a later click on the slot plays nothing.
                g.mInGameScreen.OnRightMouseClick(new MouseState(5, 5, 0, ButtonState.Released, ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released), default(MouseState));
                Assert.All(slots(g), t => Assert.Same(Get<Texture2D>(g.mInGameScreen, "cardZoneTexture"), t));
                g.mInGameScreen.OnClick(At(Place(g, "myChar1")), default(MouseState));
                Assert.Null(Place(g, "myChar1").Value);
                Assert.Contains(character, Zone(g, "cardHandImage"));
            });
        }

        [Fact]
        public void F4_InGame_KeysMinusPlusSetTheMusicVolume_PPlaysTheNextSong_EnterSendsChat()
        {
            host.Do(g =>
            {
                float volume = MediaPlayer.Volume;
                g.mInGameScreen.OnKeysDown(new[] { Keys.Subtract });
                g.mInGameScreen.OnKeysDown(new[] { Keys.Subtract });
                // Each minus lowers the volume by 0.1 and each plus raises it by 0.1, compared to
                // 3 decimals; from 1.0, two minuses give 0.8 and a plus gives 0.9.
                Assert.Equal(volume - 0.2f, MediaPlayer.Volume, 3);
                g.mInGameScreen.OnKeysDown(new[] { Keys.Add });
                Assert.Equal(volume - 0.1f, MediaPlayer.Volume, 3);
                int songsStarted = 0;
                // Counts song changes during the P press only; the handler is removed right after,
                // so later changes are not counted.
                System.EventHandler<System.EventArgs> started = (sender, e) => songsStarted++;
                MediaPlayer.ActiveSongChanged += started;
                g.mInGameScreen.OnKeysDown(new[] { Keys.P });
                MediaPlayer.ActiveSongChanged -= started;
                Assert.Equal(1, songsStarted);

                TextBox chat = Get<TextBox>(g.mInGameScreen, "chatEnter");
                chat.Text = "hello";
                Ui.Key(chat, Keys.Enter);
                // Enter appends the line to the chat log with the '[Name]' prefix and empties the
                // entry box.
                Assert.EndsWith("[Name]: hello\n", Get<TextBox>(g.mInGameScreen, "txtChatLog").Text);
                Assert.Equal("", chat.Text);
            });
            // Waits until the background music is the active song and playing again.
            host.Until(g => MediaPlayer.State == MediaState.Playing && MediaPlayer.Queue.ActiveSong == g.Background_Music);
        }

        /// <summary>
        /// Binds the SDL2 native library by its Linux file name so an event can be pushed into the
        /// window's queue.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_PushEvent(byte[] sdlEvent);

        [Fact]
        public void Z1_ClosingTheWindow_EndsTheScreenAndClosesTheServerConnection()
        {
            // A watcher peer, given the same value 2 that the user's room holds, must first see
            // host.Alice listed.
            using (var watcher = new Peer(GameHost.Tag + "w", 2))
            {
                Assert.True(watcher.Lists(host.Alice));
                // A 56-byte SDL event buffer whose first four bytes hold the event type; the other
                // bytes stay zero.
                byte[] quit = new byte[56];
                BitConverter.GetBytes(0x100).CopyTo(quit, 0);
                // Pushed from inside host.Do; SDL_PushEvent returns 1 when the event was queued.
                host.Do(g => Assert.Equal(1, SDL_PushEvent(quit)));
                // Waits up to 15 s for the game to end. Then the in-game screen must have cleared
                // its receiver flag and its server field, and the watcher must no longer see the
                // user.
                host.Join(15000);
                Assert.True(host.Ended);
                Assert.False(Get<bool>(host.Game.mInGameScreen, "receiverRun"));
                Assert.Null(host.Game.mInGameScreen.server);
                Assert.False(watcher.Lists(host.Alice, false));
            }
        }
    }
}
