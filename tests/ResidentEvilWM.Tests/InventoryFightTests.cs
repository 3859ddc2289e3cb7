using System.Windows.Forms;
using Xunit;

namespace ResidentEvilWindowsMobile.Tests {
	/// <summary>Inventory (state 130) and fight (900, aiming 901, aim bar 646/647).</summary>
	public class InventoryFightTests {
		static int Selected(Game g) => g.Get<sbyte[][]>("inventoryMap")[g.Int("itemSelection")][0];

		/// <summary>Player on 2,3 of level 0's first room, a passive enemy (type 3, health 30) at x, y.</summary>
		static Game Fight(int weapon, int ammo, int x = 3, int y = 3) {
			var g = new Game().InLevel(0, 2, 3, 1);
			g.Give(weapon);
			g.P.curItem = (sbyte)weapon;
			g.P.curWeapon = (sbyte)weapon;
			g.P.ammo[weapon] = (sbyte)ammo;
			g.Spawn(3, x, y);
			Assert.Equal(ResidentEvilWM.GAMESTATE_FIGHT, g.State);
			return g;
		}

		/// <summary>Select opens the aim bar; select again stops it in the middle; the shot lands.</summary>
		static void AimBar(Game g) {
			g.Press(Keys.Enter);
			Assert.Equal(646, g.State);
			Assert.True(g.TickUntil(() => g.Int("curScroll") >= 27000, 20));
			g.Press(Keys.Enter);
			Assert.Equal(647, g.State);
		}

		[Fact]
		public void SelectOnTheHandgunEquipsIt() {
			using (var g = new Game().InLevel(0, 7, 3, 1)) {
				g.Give(1);
				g.Press(Keys.Space);
				Assert.Equal(130, g.State);
				Assert.Equal(0, Selected(g));
				g.Press(Keys.Down, Keys.Enter);
				Assert.Equal(1, g.P.curWeapon);
				Assert.Equal(1, g.P.curItem);
				Assert.Equal(ResidentEvilWM.GAMESTATE_SEARCH, g.State);
			}
		}

		[Fact]
		public void BrowsingSkipsItemsNotHeldAndWrapsBothWays() {
			using (var g = new Game().InLevel(0, 7, 3, 1)) {
				g.Give(1, 11, 32);
				g.Press(Keys.Space);
				var seen = new int[6];
				foreach (int i in new[] { 0, 1, 2, 3 }) {
					g.Press(Keys.Down);
					seen[i] = Selected(g);
				}
				g.Press(Keys.Up);
				seen[4] = Selected(g);
				g.Press(Keys.Up);
				seen[5] = Selected(g);
				Assert.Equal(new[] { 1, 11, 32, 0, 32, 11 }, seen);
			}
		}

		[Fact]
		public void PagingMovesAPageOfHeldItemsAndWrapsOnlyAtTheEnds() {
			using (var g = new Game().InLevel(0, 7, 3, 1)) {
				int[] held = { 0, 1, 2, 3, 4, 5, 6, 11, 32 };
				g.Give(held);
				g.Press(Keys.Space);
				int page = g.Int("maxScroll");
				Assert.InRange(page, 2, held.Length - 2);
				g.Press(Keys.M);
				Assert.Equal(held[page], Selected(g));
				Assert.Equal(1, g.Int("curScroll"));
				g.Press(Keys.M);
				Assert.Equal(32, Selected(g));
				g.Press(Keys.M);
				Assert.Equal(0, Selected(g));
				g.Press(Keys.B);
				Assert.Equal(32, Selected(g));
				g.Press(Keys.B);
				Assert.Equal(held[held.Length - 1 - page], Selected(g));
				g.Press(Keys.B);
				Assert.Equal(0, Selected(g));
			}
		}

		[Fact]
		public void ADocumentOpensFromTheInventoryAndReturnsToIt() {
			using (var g = new Game().InLevel(0, 7, 3, 1)) {
				g.Give(11);
				g.Press(Keys.Space, Keys.Down, Keys.Enter);
				Assert.Equal(131, g.State);
				Assert.Equal(g.TextOf(9001), g.Text);
				Assert.True(g.TickUntil(() => { g.Press(Keys.Enter); return g.State != 131; }, 3));
				Assert.Equal(130, g.State);
				Assert.Equal(11, Selected(g));
			}
		}

		[Fact]
		public void TheMedKitHealsOnceInAFightAndLeavesTheList() {
			using (var g = Fight(0, 0, 4, 5)) {
				g.Give(32);
				g.Hero.curHealth = 30;
				g.Press(Keys.Space, Keys.Up, Keys.Enter);
				Assert.Equal(32, g.P.curItem);
				Assert.Equal(ResidentEvilWM.GAMESTATE_FIGHT, g.State);
				g.Press(Keys.Enter);
				Assert.Equal(90, g.Hero.curHealth);
				Assert.False(g.P.items[32].acquired);
				Assert.Equal(1, g.P.numHeldItems);
				Assert.Equal(0, g.P.curItem);
				g.Hero.curHealth = 30;
				g.Press(Keys.Enter);
				g.Tick(20);
				Assert.Equal(30, g.Hero.curHealth);
			}
		}

		[Fact]
		public void AnAimedHandgunHitLowersTheTargetsHealthAndSpendsOneBullet() {
			using (var g = Fight(1, 15)) {
				Unit target = g.Unit(1);
				g.Press(Keys.Enter);
				Assert.Equal(901, g.State);
				Assert.Equal(new[] { 3, 3 }, new[] { g.Int("targetX"), g.Int("targetY") });
				AimBar(g);
				Assert.True(g.TickUntil(() => g.State == ResidentEvilWM.GAMESTATE_FIGHT, 20));
				Assert.Equal(20, target.curHealth);
				Assert.Equal(14, g.P.ammo[1]);
			}
		}

		[Fact]
		public void AKnifeHitLowersTheTargetsHealth() {
			using (var g = Fight(0, 0)) {
				Unit target = g.Unit(1);
				AimBar(g);
				g.Tick(40);
				Assert.Equal(15, target.curHealth);
			}
		}

		[Fact]
		public void AGrenadeBlastHurtsAUnitNextToTheTargetTile() {
			using (var g = Fight(4, 6, 3, 4)) {
				Unit near = g.Unit(1);
				Unit far = g.Spawn(3, 5, 5);
				g.Hero.dir = 7;
				g.Press(Keys.Enter);
				Assert.Equal(new[] { 2, 4 }, new[] { g.Int("targetX"), g.Int("targetY") });
				g.Press(Keys.Enter);
				Assert.Equal(5, g.P.ammo[4]);
				Assert.True(g.TickUntil(() => near.curHealth < 30, 20));
				Assert.Equal(0, near.curHealth);
				Assert.Equal(30, far.curHealth);
			}
		}

		[Fact]
		public void AnEnemyStrikeLowersThePlayersHealth() {
			using (var g = new Game().InLevel(0, 2, 3, 1)) {
				Unit dog = g.Spawn(2, 3, 3);
				Assert.True(g.TickUntil(() => g.Hero.curHealth < 100, 150));
				Assert.Equal(5, dog.anim);
			}
		}

		[Fact]
		public void KillingTheLastEnemyOfTheZoneEndsTheFight() {
			using (var g = Fight(1, 15)) {
				g.Unit(1).curHealth = 5;
				g.Press(Keys.Enter);
				AimBar(g);
				Assert.True(g.TickUntil(() => g.State == ResidentEvilWM.GAMESTATE_SEARCH, 60));
				Assert.Equal(0, g.Unit(1).curHealth);
			}
		}

		[Fact]
		public void ACorneredEnemyWithNoStepStaysPut() {
			using (var g = new Game().InLevel(0, 4, 4, 1)) {
				g.Spawn(3, 2, 1);
				g.Spawn(3, 1, 2);
				Unit dog = g.Spawn(2, 1, 1);
				g.Tick(60);
				AStarNode next = g.Get<AStarNode>("aStarNextNode");
				Assert.Equal(new[] { 1, 1 }, new int[] { next.x, next.y });
				Assert.Equal(new[] { 1, 1 }, new int[] { dog.tileX, dog.tileY });
			}
		}
		[Fact]
		public void InRunModeTheInventoryStaysShut() {
			using (var g = new Game().InLevel(0, 7, 3, 1)) {
				g.Set("runMode", true);
				g.Press(Keys.Space);
				Assert.Equal(131, g.State);
				Assert.Equal(g.TextOf(9623), g.Text);
			}
		}

		[Fact]
		public void AShotAtAnEmptyTileMissesButSpendsABullet() {
			using (var g = Fight(1, 15)) {
				g.Press(Keys.Enter, Keys.Up);
				Assert.Equal(new[] { 3, 2 }, new[] { g.Int("targetX"), g.Int("targetY") });
				g.Press(Keys.Enter);
				Assert.Equal(ResidentEvilWM.GAMESTATE_FIGHT, g.State);
				Assert.Equal(14, g.P.ammo[1]);
				Assert.Equal(30, g.Unit(1).curHealth);
			}
		}

		[Fact]
		public void TheFlamerBurnsItsSectorUntilTheFuelRunsOut() {
			using (var g = Fight(5, 1, 4, 3)) {
				g.Press(Keys.Enter);
				Assert.Equal(901, g.State);
				Assert.True(g.TickUntil(() => g.State == ResidentEvilWM.GAMESTATE_FIGHT, 60));
				Assert.Equal(0, g.P.ammo[5]);
				Assert.Equal(20, g.Unit(1).curHealth);
			}
		}

		[Fact]
		public void FromADiagonalFacingTheFlamerBurnsTheSectorBetween() {
			using (var g = Fight(5, 1, 3, 4)) {
				g.Set("targetIndex", 20);
				g.Hero.dir = 0;
				g.Press(Keys.Enter);
				Assert.Equal(901, g.State);
				Assert.Equal(2, g.Int("targetIndex"));
				Assert.True(g.TickUntil(() => g.State == ResidentEvilWM.GAMESTATE_FIGHT, 60));
				Assert.True(g.Unit(1).curHealth < 30);
			}
		}

		[Fact]
		public void OnlyFireOrGrenadesMayAimWhileTheSpiderLives() {
			using (var g = Fight(1, 15)) {
				g.Spawn(7, 4, 5);
				g.Press(Keys.Enter);
				Assert.Equal(131, g.State);
				Assert.Equal(g.TextOf(9563), g.Text);
				g.Press(Keys.Enter);
				g.Give(4);
				g.P.curWeapon = 4;
				g.P.ammo[4] = 1;
				g.Press(Keys.Enter);
				Assert.Equal(901, g.State);
			}
		}

		[Fact]
		public void AType13BesideThePlayerStepsOntoHisTileAndStrikes() {
			using (var g = new Game().InLevel(0, 2, 3, 1)) {
				Unit crawler = g.Spawn(13, 3, 3);
				Assert.True(g.TickUntil(() => g.Hero.curHealth < 100, 150));
				Assert.Equal(new[] { 2, 3 }, new int[] { crawler.tileX, crawler.tileY });
				Assert.Equal(92, g.Hero.curHealth);
			}
		}

		[Fact]
		public void ThePlayersDeathEndsInTheMenu() {
			using (var g = new Game().InLevel(0, 2, 3, 1)) {
				g.Spawn(2, 3, 3);
				g.Hero.curHealth = 5;
				Assert.True(g.TickUntil(() => g.Loop == 1, 300));
				Assert.Equal(ResidentEvilWM.GAMESTATE_MENU, g.State);
			}
		}
	}
}
