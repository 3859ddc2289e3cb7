/*
 * Drives the title screen and the menus through a Game harness by pressing keys and ticking the
 * loop, then reads private fields such as curMenu, curScroll and the REMenu array to check the
 * result. The tests take Loop 3 as the title and Loop 1 as the menus. They take menu indexes 0, 1
 * and 2 as the main, options and help pages. Each test opens its own Game in a using block, so it
 * is disposed at the end.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ResidentEvilWindowsMobile.Tests {
	public class MenuTests {
		/// <summary>
		/// Reads one page of the private menus array by index, so the same array backs every page
		/// these tests check.
		/// </summary>
		static REMenu Menu(Game g, int i) => g.Get<REMenu[]>("menus")[i];

		[Fact]
		public void SelectOnTheTitleShowsTheMainMenu() {
			using (var g = new Game()) {
				g.Tick();
				Assert.Equal(3, g.Loop);
				g.Press(Keys.Enter);
				Assert.Equal(1, g.Loop);
				Assert.Equal(0, g.Int("curMenu"));
			}
		}

		[Fact]
		public void TheTitleGivesWayToTheMenuAfterFiveSeconds() {
			using (var g = new Game()) {
				g.Tick(98);
				Assert.Equal(3, g.Loop);
				// The title is still up after 98 ticks and at most 4 more may pass, so the switch
				// must come between tick 99 and tick 102.
				Assert.True(g.TickUntil(() => g.Loop == 1, 4));
			}
		}

		[Fact]
		public void UpAndDownMoveTheSelectionAndWrapBothWays() {
			using (var g = new Game()) {
				g.Press(Keys.Enter, Keys.Down);
				Assert.Equal(1, Menu(g, 0).menuSelection);
				g.Press(Keys.Up, Keys.Up);
				// Two Ups from 1 pass through 0 and wrap to 5, so the main menu has selections 0
				// to 5. The next Down wraps 5 back to 0.
				Assert.Equal(5, Menu(g, 0).menuSelection);
				g.Press(Keys.Down);
				Assert.Equal(0, Menu(g, 0).menuSelection);
			}
		}

		[Fact]
		public void OptionsCycleWithLeftRightSelectAndOutliveARestart() {
			string record = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "reoptions.dat");
			// Deleting the record first stops a file left by an earlier run from setting the
			// starting values.
			File.Delete(record);
			try {
				using (var g = new Game(useBaseDir: true)) {
					g.Press(Keys.Enter, Keys.Down, Keys.Down, Keys.Enter);
					Assert.Equal(1, g.Int("curMenu"));
					MenuOption[] o = Menu(g, 1).options;
					Assert.Equal(0, o[0].curValue);
					g.Press(Keys.Enter);
					Assert.Equal(1, o[0].curValue);
					g.Press(Keys.Right);
					// Option 0 wraps from 1 to 0 either way, so it holds two values. Option 1
					// wraps from 3 to 0 and from 0 back to 3.
					Assert.Equal(0, o[0].curValue);
					g.Press(Keys.Left);
					Assert.Equal(1, o[0].curValue);
					g.Press(Keys.Down);
					Assert.Equal(3, o[1].curValue);
					g.Press(Keys.Right);
					Assert.Equal(0, o[1].curValue);
					g.Press(Keys.Left, Keys.Left);
					Assert.Equal(2, o[1].curValue);
				}
				// A second Game on the same base directory must read the values 1 and 2 back from
				// the record.
				using (var g = new Game(useBaseDir: true)) {
					MenuOption[] o = Menu(g, 1).options;
					Assert.Equal(1, o[0].curValue);
					Assert.Equal(2, o[1].curValue);
				}
			} finally {
				File.Delete(record);
			}
		}

		[Fact]
		public void TheHelpPageScrollsDownWithinItsText() {
			using (var g = new Game()) {
				g.Press(Keys.Enter, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
				Assert.Equal(2, g.Int("curMenu"));
				g.Press(Keys.Down);
				Assert.Equal(4, g.Int("curScroll"));
				int bottom = g.Int("maxScroll") - Menu(g, 2).menuHeight;
				Assert.True(bottom > 4, "the help text is taller than its page");
				// Each Down moves the page by 4, and the 200-press cap ends the loop even if
				// curScroll never reaches the bottom.
				for (int i = 0; i < 200 && g.Int("curScroll") < bottom; i++) {
					g.Press(Keys.Down);
				}
				Assert.Equal(bottom, g.Int("curScroll"));
				// A press at the bottom leaves curScroll where it is.
				g.Press(Keys.Down);
				Assert.Equal(bottom, g.Int("curScroll"));
			}
		}

		[Theory]
		[InlineData(new[] { Keys.F2 })]                          // back on the title
		[InlineData(new[] { Keys.Enter, Keys.Up, Keys.Enter })]  // main menu option 5, EXIT
		[InlineData(new[] { Keys.Enter, Keys.F2 })]              // back on the main menu
		public void BackOnTitleOrMenuAndExitEndTheGame(Keys[] keys) {
			using (var g = new Game()) {
				g.Press(keys);
				Assert.False(g.Get<bool>("running"));
				// Ending only clears running, and the form is disposed on the next tick.
				Assert.False(g.Form.IsDisposed);
				g.Tick();
				Assert.True(g.Form.IsDisposed);
			}
		}
	}
}
