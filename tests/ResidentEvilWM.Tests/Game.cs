using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// One form at a time: the game is single-threaded and its records share file names.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ResidentEvilWindowsMobile.Tests {
	/// <summary>
	/// Drives the form as Program.Main and its 50 ms timer do: run(), then gameTimer_Tick with each
	/// tick lasting 50 ms of game time; keys go through OnKeyDown/OnKeyUp.
	/// </summary>
	sealed class Game : IDisposable {
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		public readonly ResidentEvilWM Form = new ResidentEvilWM();
		public readonly string Dir;
		readonly bool ownDir;

		/// <param name="dir">Record folder; null makes a fresh temp folder. useBaseDir keeps the
		/// program folder (where the constructor reads the options record).</param>
		public Game(string dir = null, bool useBaseDir = false) {
			if (!useBaseDir) {
				ownDir = dir == null;
				Dir = dir ?? Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rewm-" + Guid.NewGuid().ToString("N"))).FullName;
				Set("applicationDirectory", Dir + Path.DirectorySeparatorChar);
			}
			Form.run();
		}

		public object Get(string name) => Field(name).GetValue(Form);
		public T Get<T>(string name) => (T)Get(name);
		public int Int(string name) => Convert.ToInt32(Get(name));
		public void Set(string name, object value) => Field(name).SetValue(Form, value);
		public object Call(string name, params object[] args) {
			try {
				return typeof(ResidentEvilWM).GetMethod(name, All).Invoke(Form, args);
			} catch (TargetInvocationException e) {
				throw e.InnerException;
			}
		}
		FieldInfo Field(string name) => typeof(ResidentEvilWM).GetField(name, All) ?? throw new MissingFieldException(name);

		public Player P => Get<Player>("player");
		public Unit Hero => P.unit;
		public Unit Unit(int i) => Get<Unit[]>("unitList")[i];
		public GameObject Obj(int i) => Get<GameObject[]>("objectList")[i];
		public int State => Int("gameState");
		public int Loop => Int("curLoop");
		public string Text => new string(Get<Dialog>("curDialogue").text);
		public string TextOf(int id) => new string((char[])Call("getText", id));

		/// <summary>One timer tick of exactly 50 ms game time.</summary>
		public void Tick(int n = 1) {
			for (int i = 0; i < n; i++) {
				Set("lastTickTime", (long)Environment.TickCount - 50);
				Call("gameTimer_Tick", null, EventArgs.Empty);
			}
		}
		/// <summary>Key down, then the tick that reads it.</summary>
		public void Press(params Keys[] keys) {
			foreach (Keys k in keys) {
				Call("OnKeyDown", new KeyEventArgs(k));
				Tick();
			}
		}
		public void Release(Keys k) => Call("OnKeyUp", new KeyEventArgs(k));
		/// <summary>Ticks until the condition holds; false if it did not within max ticks.</summary>
		public bool TickUntil(Func<bool> done, int max = 300) {
			for (int i = 0; i < max; i++) {
				if (done()) {
					return true;
				}
				Tick();
			}
			return done();
		}
		/// <summary>Closes dialogue boxes with select as a player would; returns their texts.</summary>
		public string CloseTexts(int max = 10) {
			string seen = "";
			for (int i = 0; i < max && TickUntil(() => State == 131, 5); i++) {
				string text = Text;
				seen += text + "|";
				for (int k = 0; k < 5 && State == 131 && Text == text; k++) {
					Press(Keys.Enter);
				}
			}
			return seen;
		}

		/// <summary>Title, main menu, new game: the first frame of level 0 has run.</summary>
		public Game NewGame() {
			Press(Keys.Enter, Keys.Enter);
			return this;
		}
		/// <summary>A level built as if restored (no units, no opening script), the player placed.</summary>
		public Game InLevel(int level, int x, int y, int dir) {
			if (Loop != 2) {
				NewGame();
			}
			Call("loadLevel", level, 0, true);
			Place(x, y, dir);
			return this;
		}
		public void Place(int x, int y, int dir) {
			Hero.tileX = (sbyte)x;
			Hero.tileY = (sbyte)y;
			Hero.dir = (sbyte)dir;
			Call("refreshZone");
		}
		public Unit Spawn(int type, int x, int y, int dir = 5) {
			Unit u = (Unit)Call("initUnit", type, x, y, dir);
			Call("refreshZone");
			return u;
		}
		public void Give(params int[] items) {
			foreach (int i in items) {
				if (!P.items[i].acquired) {
					P.items[i].acquired = true;
					P.numHeldItems++;
				}
			}
		}

		public void Dispose() {
			Form.Dispose();
			if (ownDir) {
				try { Directory.Delete(Dir, true); } catch (IOException) { }
			}
		}
	}
}
