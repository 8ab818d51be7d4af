/*
 * Drives the deck editor through the shared game host: each test runs its steps on the game thread
 * with host.Do, reaches the editor through Editor, and reads the screen's named members through
 * Get to check the search results, the deck and side panels and the pager. Search presses Reset
 * before setting fields and pressing Search, so every query starts from empty filters; Add builds
 * on Search and puts the first hit into the deck by double-click or into the side by a drop. The
 * tests share one editor, so tests that need a known deck press Clear first, and tests that save a
 * deck name the file with GameHost.Tag and delete it in finally.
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
        /// <summary>The deck editor, opened with OFFLINE from the login panel when another screen shows.</summary>
        DeckEditScreen Editor(Game1 g)
        {
            // The editor is reused when it is already showing, so its deck, side and search state
            // carry over from an earlier test; the Same assertion then stops the test if the click
            // did not open it.
            if (g.mCurrentScreen != g.mDeckEditScreen)
                Ui.Click(Ui.Find<Button>(g.Manager, "OFFLINE"));
            Assert.Same(g.mDeckEditScreen, g.mCurrentScreen);
            return g.mDeckEditScreen;
        }

        /// <summary>
        /// The index is a position in the result grid of the current page; D2 shows twelve slots a
        /// page, so slot 11 is the twelfth result.
        /// </summary>
        static PictureBox Slot(DeckEditScreen d, int i) { return Get<List<PictureBox>>(d, "cardSearchImgList")[i]; }
        static Panel DeckPanel(DeckEditScreen d) { return Get<Panel>(d, "deckPanel"); }
        static Panel SidePanel(DeckEditScreen d) { return Get<Panel>(d, "sidePanel"); }
        /// <summary>
        /// Cast assumes every child of the panel's client area is a PictureBox and throws
        /// otherwise; Nos keeps child order, so two copies read "XX-001 XX-001".
        /// </summary>
        static PictureBox[] Pictures(Panel p) { return p.ClientArea.Controls.Cast<PictureBox>().ToArray(); }
        static string Nos(Panel p) { return string.Join(" ", Pictures(p).Select(b => ((Card)b.Tag).CardNo)); }

        /// <summary>Resets the search, sets fields, searches; gives the card numbers found.</summary>
        static string Search(DeckEditScreen d, Action<DeckEditScreen> set)
        {
            // Without Reset, a field set by an earlier search would still narrow this one.
            Ui.Click(Ui.Find<Button>(d.Manager, "Reset"));
            set(d);
            Ui.Click(Ui.Find<Button>(d.Manager, "Search"));
            // searchResult holds every match, not only the page shown: after a reset it counts 16
            // while a page shows 12.
            return string.Join(" ", Get<List<Card>>(d, "searchResult").Select(c => c.CardNo));
        }

        static void Add(DeckEditScreen d, string cardNo, bool side = false)
        {
            // The card-number filter matches parts of numbers ("x-01" finds XX-010 to XX-016), so
            // slot 0 is the wanted card only when the full number is given.
            Search(d, x => Get<TextBox>(x, "txtCardNo").Text = cardNo);
            if (side)
                Ui.Drop(Slot(d, 0), SidePanel(d));
            else
                Ui.DoubleClick(Slot(d, 0));
        }

        [Fact]
        public void D1_DeckEditor_Offline_SearchHoverAddDragSaveBack()
        {
            // Tag puts the process id in the name, so test runs in separate processes save
            // different files.
            string name = GameHost.Tag + "d1", file = "Deck/" + name + ".dek";
            try
            {
                host.Do(g =>
                {
                    DeckEditScreen d = Editor(g);
                    // Matching ignores case: "aya" finds the card whose name has "Aya".
                    Assert.Equal("XX-001", Search(d, x => Get<TextBox>(x, "txtName").Text = "aya"));
                    Ui.Over(Slot(d, 0));
                    Assert.StartsWith("Name: Lantern Keeper Aya", Get<TextBox>(d, "richTextBox1").Text);
                    // After hovering, the detail image shows the card's picture, not the card
                    // back.
                    Assert.NotSame(Get<ImageBox>(d, "detailImg").Image, Get<Microsoft.Xna.Framework.Graphics.Texture2D>(d, "cardBackTexture"));
                    // A double-click and a right-press on a search slot each add a copy to the
                    // deck, giving two XX-001, while the drop on the side panel adds one there.
                    Ui.DoubleClick(Slot(d, 0));
                    Ui.RightPress(Slot(d, 0));
                    Ui.Drop(Slot(d, 0), SidePanel(d));
                    Assert.Equal("XX-001 XX-001", Nos(DeckPanel(d)));
                    Assert.Equal("XX-001", Nos(SidePanel(d)));
                    Get<ComboBox>(d, "cbbDeckName").Text = name;
                    // The file is written under Deck/ relative to the repo root that GameHost made
                    // the working directory, and the name joins the combo's items.
                    Ui.Click(Ui.Find<Button>(d.Manager, "Save"));
                    Assert.True(File.Exists(file));
                    Assert.Contains(name, Get<ComboBox>(d, "cbbDeckName").Items);
                    Ui.Click(Ui.Find<Button>(d.Manager, "Back"));
                    Assert.Same(g.mLoginScreen, g.mCurrentScreen);
                    Assert.True(Get<Panel>(g.mLoginScreen, "loginPanel").Visible);
                });
            }
            finally
            {
                // Runs even when an assertion fails, so no deck file is left behind.
                File.Delete(file);
            }
        }

        [Fact]
        public void D2_DeckEditor_EachSearchFieldFilters_ResetShowsAll_PagesOfTwelve()
        {
            // text fills a TextBox; pick sets a ComboBox's ItemIndex, so the numbers below are
            // positions in each combo's item list, not values to match.
            Func<string, string, Action<DeckEditScreen>> text = (box, value) => d => Get<TextBox>(d, box).Text = value;
            Func<string, int, Action<DeckEditScreen>> pick = (box, index) => d => Get<ComboBox>(d, box).ItemIndex = index;
            // Each pair is a setter and the card numbers it must find, in result order; "TIDE" and
            // "sky" show case is ignored here too.
            var searches = new List<Tuple<Action<DeckEditScreen>, string>>
            {
                Tuple.Create(text("txtName", "TIDE"), "XX-011 XX-012"),
                Tuple.Create(text("txtCardNo", "x-01"), "XX-010 XX-011 XX-012 XX-013 XX-014 XX-015 XX-016"),
                Tuple.Create(text("txtKeyword", "attacks"), "XX-003 XX-011 XX-014"),
                Tuple.Create(text("txtPower", "8000"), "XX-011"),
                Tuple.Create(text("txtTrait1", "sky"), "XX-013 XX-014"),
                Tuple.Create(text("txtTrait2", "Beast"), "XX-005 XX-006 XX-013"),
                Tuple.Create(pick("txtSoul", 3), "XX-003 XX-007 XX-014"),
                Tuple.Create(pick("txtType", 3), "XX-004 XX-012 XX-016"),
                Tuple.Create(pick("txtColor", 3), "XX-009 XX-010 XX-011 XX-012"),
                Tuple.Create(pick("txtLevel", 4), "XX-003 XX-007"),
                Tuple.Create(pick("txtCost", 3), "XX-003 XX-007 XX-014 XX-015"),
                Tuple.Create(pick("txtTrigger", 2), "XX-011 XX-012"),
            };
            host.Do(g =>
            {
                DeckEditScreen d = Editor(g);
                foreach (var search in searches)
                    Assert.Equal(search.Item2, Search(d, search.Item1));
                // A power that is not a number leaves that filter off, so all 16 cards come back
                // instead of none.
                Assert.Equal(16, Search(d, text("txtPower", "eight")).Split(' ').Length);

                Ui.Click(Ui.Find<Button>(d.Manager, "Reset"));
                Assert.Equal("", Get<TextBox>(d, "txtName").Text);
                // Reset puts a single space in the combos, not an empty string.
                Assert.Equal(" ", Get<ComboBox>(d, "txtType").Text);
                Assert.Equal(16, Get<List<Card>>(d, "searchResult").Count);
                Func<string> page = () => Get<Label>(d, "pageCurrent").Text + "/" + Get<Label>(d, "pageMax").Text;
                // 16 results at twelve a page give 2 pages: page 2 holds 4 cards in slots 0 to 3,
                // so slot 4 stays empty.
                Assert.Equal("1/2", page());
                Assert.Equal("XX-012", ((Card)Slot(d, 11).Tag).CardNo);
                Ui.Click(Ui.Find<Button>(d.Manager, "Next"));
                Assert.Equal("2/2", page());
                Assert.Equal("XX-016", ((Card)Slot(d, 3).Tag).CardNo);
                // An empty slot has no Card and no drag, and the double-click and right-press on
                // it leave the deck count unchanged.
                Assert.Null(Slot(d, 4).Tag);
                Assert.False(Slot(d, 4).AllowDragDrop);
                int decked = Pictures(DeckPanel(d)).Length;
                Ui.DoubleClick(Slot(d, 4));
                Ui.RightPress(Slot(d, 4));
                Assert.Equal(decked, Pictures(DeckPanel(d)).Length);
                // Next on the last page and Previous on the first page keep the page; First and
                // Last jump to the ends.
                Ui.Click(Ui.Find<Button>(d.Manager, "Next"));
                Assert.Equal("2/2", page());
                Ui.Click(Ui.Find<Button>(d.Manager, "Previous"));
                Assert.Equal("1/2", page());
                Ui.Click(Ui.Find<Button>(d.Manager, "Previous"));
                Assert.Equal("1/2", page());
                Ui.Click(Ui.Find<Button>(d.Manager, "Last"));
                Assert.Equal("2/2", page());
                Ui.Click(Ui.Find<Button>(d.Manager, "First"));
                Assert.Equal("1/2", page());
                Assert.Equal("XX-001", ((Card)Slot(d, 0).Tag).CardNo);
            });
        }

        [Fact]
        public void D3_DeckEditor_DeckHoldsFifty_SideTen_RemovingRelaysTheRest()
        {
            host.Do(g =>
            {
                DeckEditScreen d = Editor(g);
                Ui.Click(Ui.Find<Button>(d.Manager, "Clear"));
                Assert.Empty(Pictures(DeckPanel(d)));
                Assert.Empty(Pictures(SidePanel(d)));
                // An empty setter lists all 16 cards on page 1.
                Search(d, x => { });
                // 51 double-clicks cycle over the 12 slots of page 1; the deck holds 50, so the
                // last is refused.
                for (int i = 0; i < 51; i++)
                    Ui.DoubleClick(Slot(d, i % 12));
                // Eleven drops onto the side leave ten, its limit.
                for (int i = 0; i < 11; i++)
                    Ui.Drop(Slot(d, i), SidePanel(d));
                PictureBox[] deck = Pictures(DeckPanel(d));
                Assert.Equal(50, deck.Length);
                Assert.Equal(10, Pictures(SidePanel(d)).Length);
                var places = deck.Select(p => Tuple.Create(p.Left, p.Top)).ToList();
                // Each of the 50 pictures has its own position, so none overlap.
                Assert.Equal(50, places.Distinct().Count());

                // Removing the first picture keeps the rest in order, moves each into the place
                // before it (the first 49 places) and renumbers CardIndex 0 to 48.
                Ui.RightPress(deck[0]);
                PictureBox[] rest = Pictures(DeckPanel(d));
                Assert.Equal(deck.Skip(1), rest);
                Assert.Equal(places.Take(49), rest.Select(p => Tuple.Create(p.Left, p.Top)));
                Assert.Equal(Enumerable.Range(0, 49), rest.Select(p => p.CardIndex));

                PictureBox side = Pictures(SidePanel(d))[0];
                // Dropping a side card onto the search panel takes it out of the side: 10 become
                // 9.
                Ui.Drop(side, Get<Panel>(d, "cardSearchPanel"));
                Assert.Equal(9, Pictures(SidePanel(d)).Length);
                // Dropping a deck picture on the side moves it: the deck goes from 49 to 48, the
                // side from 9 to 10, and the same Card is added at the end.
                Ui.Drop(rest[0], SidePanel(d));
                Assert.Equal(48, Pictures(DeckPanel(d)).Length);
                Assert.Equal(10, Pictures(SidePanel(d)).Length);
                Assert.Same(rest[0].Tag, Pictures(SidePanel(d))[9].Tag);
                // A right-press on a side card removes it too.
                Ui.RightPress(Pictures(SidePanel(d))[0]);
                Assert.Equal(9, Pictures(SidePanel(d)).Length);
            });
        }

        [Fact]
        public void D4_DeckEditor_SortByCostAndByPower()
        {
            host.Do(g =>
            {
                DeckEditScreen d = Editor(g);
                Ui.Click(Ui.Find<Button>(d.Manager, "Clear"));
                foreach (string no in new[] { "XX-011", "XX-002", "XX-014", "XX-013" })
                    Add(d, no);
                Add(d, "XX-014", true);
                Add(d, "XX-002", true);
                // Positions 2 and 3 of sortMode are the orders the test name calls cost and power;
                // Sort reorders the side panel as well as the deck.
                Get<ComboBox>(d, "sortMode").ItemIndex = 2;
                Ui.Click(Ui.Find<Button>(d.Manager, "Sort"));
                Assert.Equal("XX-002 XX-013 XX-011 XX-014", Nos(DeckPanel(d)));
                Assert.Equal("XX-002 XX-014", Nos(SidePanel(d)));
                Get<ComboBox>(d, "sortMode").ItemIndex = 3;
                Ui.Click(Ui.Find<Button>(d.Manager, "Sort"));
                Assert.Equal("XX-013 XX-002 XX-011 XX-014", Nos(DeckPanel(d)));
            });
        }

        [Fact]
        public void D5_DeckEditor_SaveThenChooseLoads_DeleteRemoves_EmptyNameRefused()
        {
            string name = GameHost.Tag + "d5", file = "Deck/" + name + ".dek";
            try
            {
                host.Do(g =>
                {
                    DeckEditScreen d = Editor(g);
                    ComboBox names = Get<ComboBox>(d, "cbbDeckName");
                    Ui.Click(Ui.Find<Button>(d.Manager, "Clear"));
                    // ItemIndex -1 clears the selection, so the deck name is empty and Save shows
                    // the refusal dialog; OK closes it.
                    names.ItemIndex = -1;
                    Ui.Click(Ui.Find<Button>(d.Manager, "Save"));
                    Window refused = Ui.Dialog(d.Manager, "Saving Faile...!");
                    Assert.Equal("Deck name cannot be empty!", ((Dialog)refused).Description.Text);
                    Ui.Click(Ui.Button(refused, "OK"));
                    Assert.Null(Ui.Dialog(d.Manager, "Saving Faile...!"));

                    foreach (string no in new[] { "XX-004", "XX-001", "XX-009" })
                        Add(d, no);
                    Add(d, "XX-016", true);
                    names.Text = name;
                    Ui.Click(Ui.Find<Button>(d.Manager, "Save"));
                    Ui.Click(Ui.Find<Button>(d.Manager, "Clear"));
                    Assert.Empty(Pictures(DeckPanel(d)));
                    // Choosing the name in the combo loads the saved deck and side without any
                    // other button.
                    names.ItemIndex = names.Items.IndexOf(name);
                    Assert.Equal("XX-004 XX-001 XX-009", Nos(DeckPanel(d)));
                    Assert.Equal("XX-016", Nos(SidePanel(d)));

                    // Delete removes the file and the combo entry and empties both panels.
                    Ui.Click(Ui.Find<Button>(d.Manager, "Delete"));
                    Assert.False(File.Exists(file));
                    Assert.DoesNotContain(name, names.Items);
                    Assert.Empty(Pictures(DeckPanel(d)));
                    Assert.Empty(Pictures(SidePanel(d)));
                    // Leaves the editor, so the next test's Editor call opens it again with
                    // OFFLINE.
                    Ui.Click(Ui.Find<Button>(d.Manager, "Back"));
                });
            }
            finally
            {
                // Also cleans up when the test fails before Delete runs.
                File.Delete(file);
            }
        }
    }
}
