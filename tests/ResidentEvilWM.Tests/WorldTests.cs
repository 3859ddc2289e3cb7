/*
 * Checks level loading, walking tile by tile, turning, zones and the scripted events in the level
 * data, placing the hero with InLevel or Place and then pressing keys and ticking. Directions are
 * numbers: a left turn from 1 gives 3, a right turn from 3 gives 1, Down from 1 gives 5, and
 * walking in dir 3 lowers tileY. Text checks compare against TextOf of a text number.
 * Obj(n).visible going false marks a door opened, and a doodad going invisible marks an item
 * taken.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace ResidentEvilWindowsMobile.Tests {
	/// <summary>Levels, walking and the events of the level data.</summary>
	public class WorldTests {
		[Fact]
		public void NewGameLoadsLevelZeroAndStartsItsOpeningScript() {
			using (var g = new Game().NewGame()) {
				Assert.Equal(2, g.Loop);
				Assert.Equal(0, g.Int("curLevel"));
				Assert.Equal(15, g.Int("mapWidth"));
				Assert.Equal(new[] { 2, 2, 1 }, new int[] { g.Hero.tileX, g.Hero.tileY, g.Hero.dir });
				Assert.Equal(new[] { 3, 4, 4 }, new int[] { g.Unit(1).type, g.Unit(1).tileX, g.Unit(1).tileY });
				// The opening script leaves the game in state 131, showing text 1000.
				Assert.Equal(131, g.State);
				Assert.Equal(g.TextOf(1000), g.Text);
			}
		}

		[Fact]
		public void WalkingMovesTileByTileAndStopsAtAClosedDoor() {
			using (var g = new Game().InLevel(0, 7, 3, 1)) {
				g.Press(Keys.Up);
				var xs = new List<int> { 7 };
				for (int i = 0; i < 80; i++) {
					g.Tick();
					// Only changes of tileX are recorded, so the list holds each tile once however
					// many ticks a step takes.
					if (g.Hero.tileX != xs[xs.Count - 1]) {
						xs.Add(g.Hero.tileX);
					}
				}
				// From 7 the hero reaches 9 and stops before the closed door, ending in animation
				// 0.
				Assert.Equal(new[] { 7, 8, 9 }, xs);
				Assert.Equal(3, g.Hero.tileY);
				Assert.Equal(0, g.Hero.anim);
			}
		}

		[Fact]
		public void StandingTurnsAreImmediateAndAWallStopsTheWalk() {
			using (var g = new Game().InLevel(0, 9, 3, 1)) {
				g.Press(Keys.Left);
				Assert.Equal(3, g.Hero.dir);
				g.Press(Keys.Up);
				g.Tick(60);
				// Walking Up in dir 3 from tileY 3 stops at 1 against the wall.
				Assert.Equal(new[] { 9, 1, 0 }, new int[] { g.Hero.tileX, g.Hero.tileY, g.Hero.anim });
				g.Press(Keys.Right);
				Assert.Equal(1, g.Hero.dir);
				g.Press(Keys.Down);
				Assert.Equal(5, g.Hero.dir);
			}
		}

		[Fact]
		public void ReleasingForwardStopsAtTheEndOfTheStep() {
			using (var g = new Game().InLevel(0, 7, 3, 1)) {
				g.Press(Keys.Up);
				g.Tick(3);
				g.Release(Keys.Up);
				// Three ticks into the step the tile is still 7. The step then finishes at 8 and
				// no new one starts.
				Assert.Equal(7, g.Hero.tileX);
				g.Tick(60);
				Assert.Equal(new[] { 8, 0 }, new int[] { g.Hero.tileX, g.Hero.anim });
			}
		}

		[Fact]
		public void ATurnMidStepIsQueuedAndAppliedWhenTheStepEnds() {
			using (var g = new Game().InLevel(0, 7, 3, 1)) {
				g.Press(Keys.Up);
				g.Tick(3);
				g.Press(Keys.Left);
				Assert.Equal(1, g.Hero.dir);
				// Mid-step the turn only sets turnLeft and leaves dir at 1.
				Assert.True(g.P.turnLeft);
				Assert.True(g.TickUntil(() => g.Hero.tileX == 8, 40));
				Assert.Equal(3, g.Hero.dir);
				Assert.False(g.P.turnLeft);
				g.Tick(40);
				Assert.Equal(new[] { 8, 3, 0 }, new int[] { g.Hero.tileX, g.Hero.tileY, g.Hero.anim });
			}
		}

		[Fact]
		public void SteppingThroughAnOpenDoorwayChangesTheZone() {
			using (var g = new Game().InLevel(0, 5, 3, 1)) {
				g.Spawn(3, 2, 4);
				Assert.Equal(0, g.Int("curZone"));
				// The spawned unit keeps zone 0 in FIGHT, and stepping into zone 1 at tileX 6
				// gives SEARCH.
				Assert.Equal(ResidentEvilWM.GAMESTATE_FIGHT, g.State);
				g.Press(Keys.Up);
				Assert.True(g.TickUntil(() => g.Hero.tileX == 6, 40));
				Assert.Equal(1, g.Int("curZone"));
				Assert.Equal(ResidentEvilWM.GAMESTATE_SEARCH, g.State);
			}
		}

		[Fact]
		public void SearchingTheDeskGivesTheHandgunOnce() {
			using (var g = new Game().InLevel(0, 12, 2, 3)) {
				g.Press(Keys.Enter);
				// CloseTexts returns text 1003 followed by a bar and nothing else.
				Assert.Equal(g.TextOf(1003) + "|", g.CloseTexts());
				Assert.True(g.P.items[1].acquired);
				Assert.Equal(15, g.P.ammo[1]);
				Assert.Equal(2, g.P.numHeldItems);
				Assert.False(g.Obj(3).doodads[0].visible);
				// A second search gives nothing: the state, the ammo and the item count stay the
				// same.
				g.Press(Keys.Enter);
				g.Tick(5);
				Assert.Equal(ResidentEvilWM.GAMESTATE_SEARCH, g.State);
				Assert.Equal(15, g.P.ammo[1]);
				Assert.Equal(2, g.P.numHeldItems);
			}
		}

		[Fact]
		public void TheStorageDoorOpensOnlyWithTheWardKeyInHand() {
			using (var g = new Game().InLevel(1, 7, 5, 7)) {
				g.Give(7);
				g.Press(Keys.Enter);
				// Holding item 7 is not enough, because it must be the current item. The first try
				// shows text 1102 and the door stays closed.
				Assert.Equal(g.TextOf(1102) + "|", g.CloseTexts());
				Assert.True(g.Obj(2).visible);
				g.P.curItem = 7;
				g.Press(Keys.Enter);
				Assert.Contains(g.TextOf(1103), g.CloseTexts());
				Assert.False(g.Obj(2).visible);
			}
		}

		[Fact]
		public void TheCodeLockOpensOnlyForTheRightCode() {
			using (var g = new Game().InLevel(2, 8, 4, 7)) {
				g.Press(Keys.Enter);
				// The first Enter at state 137 is pressed with no letters changed, and the door
				// stays closed.
				Assert.True(g.TickUntil(() => g.State == 137, 5));
				g.Press(Keys.Enter);
				g.Tick(3);
				Assert.True(g.Obj(2).visible);
				g.Press(Keys.Enter);
				Assert.True(g.TickUntil(() => g.State == 137, 5));
				// E = A + 4, X = A - 13 (up wraps A to 9, 0 to Z), I = A + 8, T = A + 19.
				foreach (var (key, n) in new[] { (Keys.Down, 4), (Keys.Right, 1), (Keys.Up, 13), (Keys.Right, 1), (Keys.Down, 8), (Keys.Right, 1), (Keys.Down, 19) }) {
					for (int i = 0; i < n; i++) {
						g.Press(key);
					}
				}
				// The four letters are read straight from the private textBuffer.
				Assert.Equal("EXIT", new string(g.Get<char[]>("textBuffer"), 0, 4));
				g.Press(Keys.Enter);
				g.Tick(3);
				Assert.False(g.Obj(2).visible);
			}
		}

		[Fact]
		public void TheOpeningScriptRunsInOrder() {
			using (var g = new Game().NewGame()) {
				Assert.Equal(g.TextOf(1000), g.Text);
				g.Press(Keys.Enter);
				// The next text waits for the moved unit to reach its tile.
				Assert.True(g.TickUntil(() => g.State == 131, 400));
				// Unit 1 has moved from 4,4 at the start to 2,8.
				Assert.Equal(new[] { 2, 8 }, new int[] { g.Unit(1).tileX, g.Unit(1).tileY });
				Assert.Equal(g.TextOf(1001), g.Text);
				Assert.False(g.Get<bool>("runMode"));
				g.Press(Keys.Enter);
				g.Tick(3);
				Assert.True(g.Get<bool>("runMode"));
				Assert.Equal(3, g.Int("specialEventStatus"));
				// It waits for the office door in the hall to be searched.
				g.Place(9, 3, 1);
				// Standing at the door for 5 ticks does not move the script on; searching it with
				// Enter does.
				g.Tick(5);
				Assert.Equal(3, g.Int("specialEventStatus"));
				g.Press(Keys.Enter);
				Assert.Equal(g.TextOf(1002) + "|", g.CloseTexts());
				Assert.False(g.Get<bool>("runMode"));
				Assert.False(g.Obj(1).visible);
				g.Tick();
				// The status moves from 3 to 2 one tick after the text is closed.
				Assert.Equal(2, g.Int("specialEventStatus"));
			}
		}
	}
}
