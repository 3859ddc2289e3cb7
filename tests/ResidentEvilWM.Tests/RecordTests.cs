/*
 * Covers saving at a typewriter, loading with Continue, level state kept across level changes, and
 * the Back pause. The save tests pass the first game's directory to a second Game, so the second
 * reads what the first wrote. Continue presses Enter, Down, Enter, which picks main menu entry 1.
 * AssertRestored lists every field that the saved game in the first test should bring back.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace ResidentEvilWindowsMobile.Tests {
	/// <summary>Saved games, level autosaves and the pause prompt.</summary>
	public class RecordTests {
		static void Continue(Game g) => g.Press(Keys.Enter, Keys.Down, Keys.Enter);

		static void AssertRestored(Game g) {
			Assert.Equal(2, g.Loop);
			Assert.Equal(0, g.Int("curLevel"));
			Assert.Equal(new[] { 13, 4, 7 }, new int[] { g.Hero.tileX, g.Hero.tileY, g.Hero.dir });
			Assert.True(g.P.items[1].acquired);
			Assert.Equal(15, g.P.ammo[1]);
			Assert.False(g.Obj(3).doodads[0].visible);
			Unit dead = g.Unit(1);
			// The dead enemy may come back in animation 3 or 4, so either one passes.
			Assert.True(dead.inUse && dead.tileX == 11 && (dead.anim == 3 || dead.anim == 4));
			Assert.Equal(ResidentEvilWM.GAMESTATE_SEARCH, g.State);
		}

		[Fact]
		public void ContinueRestoresTheGameSavedAtATypewriterEvenAfterANewGame() {
			using (var first = new Game().InLevel(0, 12, 2, 3)) {
				first.Press(Keys.Enter);
				first.CloseTexts();
				Unit enemy = first.Spawn(3, 11, 4);
				// Taking 100 health kills the spawned unit, so the save holds a dead enemy.
				first.Call("adjustHealth", enemy, -100);
				Assert.True(first.TickUntil(() => enemy.anim == 4 && first.State == ResidentEvilWM.GAMESTATE_SEARCH, 40));
				first.Place(13, 4, 7);
				first.Press(Keys.Enter);
				Assert.Contains(first.TextOf(1004), first.CloseTexts());

				using (var g = new Game(first.Dir)) {
					Continue(g);
					AssertRestored(g);
					// Two Backs leave the restored game for the menu. Enter then starts a new
					// game, and its fresh values below show that nothing of the save leaked into
					// it.
					g.Press(Keys.F2, Keys.F2);
					Assert.Equal(1, g.Loop);
					g.Press(Keys.Enter);
					Assert.False(g.P.items[1].acquired);
					Assert.Equal(new[] { 2, 2 }, new int[] { g.Hero.tileX, g.Hero.tileY });
					Assert.True(g.Obj(3).doodads[0].visible);
					Assert.Equal(new[] { 4, 30 }, new int[] { g.Unit(1).tileX, g.Unit(1).curHealth });
					// After the new game, Down picks entry 1 again and the save must still
					// restore, so starting a new game leaves the save in place.
					g.Press(Keys.Enter, Keys.F2, Keys.F2, Keys.Down, Keys.Enter);
					AssertRestored(g);
				}
			}
		}

		[Fact]
		public void ContinueWithNoSavedGameSaysSoAndAnyKeyReturnsToTheMenu() {
			using (var g = new Game()) {
				Continue(g);
				Assert.True(g.Get<bool>("paused"));
				// With no save, Continue pauses on prompt 8. Any key clears the prompt, and the
				// next tick ends the pause.
				Assert.Equal(8, g.Int("pausePrompt"));
				g.Press(Keys.Down);
				Assert.Equal(0, g.Int("pausePrompt"));
				g.Tick();
				Assert.False(g.Get<bool>("paused"));
				Assert.Equal(1, g.Loop);
				// Selection stays 1 because the Down that cleared the prompt did not move the
				// menu.
				Assert.Equal(1, g.Get<REMenu[]>("menus")[0].menuSelection);
				g.Press(Keys.Down);
				Assert.Equal(2, g.Get<REMenu[]>("menus")[0].menuSelection);
			}
		}

		[Fact]
		public void AnOpenedDoorIsStillOpenAfterLeavingTheLevelAndComingBack() {
			using (var g = new Game().InLevel(0, 9, 3, 1)) {
				g.Press(Keys.Enter);
				g.Tick(3);
				Assert.False(g.Obj(1).visible);
				g.Place(13, 3, 1);
				g.Press(Keys.Enter);
				Assert.True(g.TickUntil(() => g.Int("curLevel") == 1, 5));
				Assert.Equal(new[] { 1, 2 }, new int[] { g.Hero.tileX, g.Hero.tileY });
				// Down turns the hero round, from dir 1 to 5, before Enter takes the exit back to
				// level 0.
				g.Press(Keys.Down, Keys.Enter);
				Assert.True(g.TickUntil(() => g.Int("curLevel") == 0, 5));
				Assert.Equal(new[] { 13, 3 }, new int[] { g.Hero.tileX, g.Hero.tileY });
				Assert.False(g.Obj(1).visible);
			}
		}

		[Fact]
		public void ContinueForgetsWhatAnotherLevelSawAfterTheSave() {
			using (var first = new Game().InLevel(0, 9, 3, 1)) {
				first.Press(Keys.Enter);            // opens the office door
				first.Tick(3);
				// Presses Enter at an exit and waits up to 5 ticks for curLevel to change.
				Action toLevel = () => {
					int level = first.Int("curLevel");
					first.Press(Keys.Enter);
					Assert.True(first.TickUntil(() => first.Int("curLevel") != level, 5));
				};
				first.Place(13, 3, 1);
				toLevel();
				first.Place(4, 2, 3);
				first.Press(Keys.Enter);            // typewriter in level 1
				Assert.Contains(first.TextOf(1107), first.CloseTexts());
				first.Place(1, 2, 5);
				toLevel();
				first.Place(12, 2, 3);
				first.Press(Keys.Enter);            // takes the handgun from the desk, unsaved
				first.CloseTexts();
				Assert.False(first.Obj(3).doodads[0].visible);
				first.Place(13, 3, 1);
				toLevel();

				using (var g = new Game(first.Dir)) {
					Continue(g);
					Assert.Equal(new[] { 1, 4, 2 }, new int[] { g.Int("curLevel"), g.Hero.tileX, g.Hero.tileY });
					g.Place(1, 2, 5);
					g.Press(Keys.Enter);
					Assert.True(g.TickUntil(() => g.Int("curLevel") == 0, 5));
					Assert.False(g.Obj(1).visible);
					// The door was opened before the save and stays open. The handgun was taken
					// after the save and is back on the desk.
					Assert.True(g.Obj(3).doodads[0].visible);
				}
			}
		}

		[Fact]
		public void BackPausesTheWorldAndSelectResumesIt() {
			using (var g = new Game().InLevel(0, 6, 3, 1)) {
				Unit dog = g.Spawn(2, 9, 5);
				g.Press(Keys.Up);
				g.Tick(3);
				g.Press(Keys.F2);
				Assert.True(g.Get<bool>("paused"));
				int[] before = { g.Hero.uAnim, g.Hero.tileX, dog.uAnim, dog.tileX, dog.tileY };
				g.Tick(30);
				// Thirty ticks while paused change neither the hero's nor the dog's animation
				// frame or tile.
				Assert.Equal(before, new[] { g.Hero.uAnim, g.Hero.tileX, dog.uAnim, dog.tileX, dog.tileY });
				g.Press(Keys.Enter);
				g.Tick();
				Assert.False(g.Get<bool>("paused"));
				g.Tick(2);
				// Two ticks after the pause ends, the hero's animation has moved on from the
				// paused frame.
				Assert.NotEqual(before[0], g.Hero.uAnim);
			}
		}
	}
}
