using System.Windows.Forms;
using Xunit;

namespace ResidentEvilWindowsMobile.Tests {
	/// <summary>The track checkMediaState picks (curMedia: 0 streets, 1 dogs, 2 intro, 3 boss, -1 none).</summary>
	public class MusicTests {
		static int Media(Game g) => g.Int("curMedia");

		[Fact]
		public void TheTrackFollowsTitleGameAndRunMode() {
			using (var g = new Game()) {
				g.Tick();
				Assert.Equal(0, Media(g));
				g.NewGame();
				Assert.Equal(2, Media(g));
				g.Call("queueEvent", 3); // level 0's "run mode on"
				g.Press(Keys.Enter);
				Assert.True(g.Get<bool>("runMode"));
				Assert.Equal(1, Media(g));
			}
		}

		[Fact]
		public void ABossAttackStartsTheBossTrack() {
			using (var g = new Game().NewGame()) {
				g.InLevel(3, 8, 3, 5);
				Unit boss = g.Spawn(9, 7, 3);
				g.Tick();
				Assert.Equal(2, Media(g));
				Assert.True(g.TickUntil(() => boss.anim == 5, 80));
				g.Tick();
				Assert.Equal(3, Media(g));
			}
		}

		[Fact]
		public void SoundOffStopsTheTrackUntilItIsOnAgain() {
			using (var g = new Game()) {
				g.Press(Keys.Enter, Keys.Down, Keys.Down, Keys.Enter);
				Assert.NotEqual(-1, Media(g));
				g.Press(Keys.Enter);
				Assert.Equal(-1, Media(g));
				g.Tick(10);
				Assert.Equal(-1, Media(g));
				g.Press(Keys.Enter);
				Assert.NotEqual(-1, Media(g));
			}
		}
	}
}
