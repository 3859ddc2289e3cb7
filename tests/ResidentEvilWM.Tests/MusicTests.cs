/*
 * Checks which music track the game picks in each mode, and that turning sound off in the options
 * closes the playing track. Handle and IsOpen reach the private sound handle and the private
 * SndPlayAsync through reflection. A zero result from SndPlayAsync counts as the handle still
 * being accepted.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ResidentEvilWindowsMobile.Tests {
	/// <summary>The track checkMediaState picks (curMedia: 0 streets, 1 dogs, 2 intro, 3 boss, -1 none).</summary>
	public class MusicTests {
		static int Media(Game g) => g.Int("curMedia");
		/// <summary>The sound handle of the track last played, and whether the sound API still takes it.</summary>
		static IntPtr Handle(Game g) => (IntPtr)typeof(Sound).GetField("hSound", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g.Get<Sound>("sound"));
		static bool IsOpen(IntPtr handle) => (uint)typeof(Sound).GetMethod("SndPlayAsync", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { handle, 0u }) == 0;

		[Fact]
		public void TheTrackFollowsTitleGameAndRunMode() {
			using (var g = new Game()) {
				g.Tick();
				Assert.Equal(0, Media(g));
				g.NewGame();
				Assert.Equal(2, Media(g));
				// Queueing event 3 and pressing Enter to go on turns run mode on, which moves the
				// track from 2 to 1.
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
				// The track changes one tick after the attack frame, not on that frame.
				g.Tick();
				Assert.Equal(3, Media(g));
			}
		}

		[Fact]
		public void SoundOffStopsTheTrackUntilItIsOnAgain() {
			using (var g = new Game()) {
				foreach (string wav in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.wav")) {
					// The WAV files are copied into the game's directory so that a track really
					// loads and has a handle.
					File.Copy(wav, Path.Combine(g.Dir, Path.GetFileName(wav)));
				}
				g.Press(Keys.Enter, Keys.Down, Keys.Down, Keys.Enter);
				Assert.NotEqual(-1, Media(g));
				IntPtr track = Handle(g);
				Assert.True(IsOpen(track)); // still open while it plays
				// Enter on options entry 0 turns sound off, sets curMedia to -1 and closes the
				// handle taken above.
				g.Press(Keys.Enter);
				Assert.Equal(-1, Media(g));
				Assert.False(IsOpen(track));
				g.Tick(10);
				// Ten ticks later the track is still off, so nothing restarts it on its own.
				Assert.Equal(-1, Media(g));
				g.Press(Keys.Enter);
				Assert.NotEqual(-1, Media(g));
			}
		}
	}
}
