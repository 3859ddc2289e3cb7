/*
 * Sets up the game window: sizes, constants and tables, the loading of texts, items, menus,
 * options and images, and the timer loop that drives each frame. initAppData must run before run,
 * which starts the title loop. Each timer tick advances game time by a clamped step, latches the
 * last key, lets checkGameState act, then draws the title, a menu or the game into screenBitmap
 * unless paused, and asks for a repaint that Paint copies to the window. Resizing rebuilds the
 * bitmaps. The file also starts a new game and restores a saved one from a fixed byte layout.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace ResidentEvilWindowsMobile {
	public partial class ResidentEvilWM : Form {
		private const int TOTAL_UNITS = 32;
		private const int TOTAL_FEEDBACKS = 5;
		private const int TOTAL_PROJECTILES = 10;
		private const int TOTAL_OBJECTS = 64;
		/// <summary>
		/// One draw-order slot for each possible object, unit, projectile and effect: 64 + 32 + 10
		/// + 5 = 111.
		/// </summary>
		private const int TOTAL_ZORDERS = TOTAL_OBJECTS + TOTAL_UNITS + TOTAL_PROJECTILES + TOTAL_FEEDBACKS;
		private const int TOTAL_LEVELS = 4;
		private const int TOTAL_AMMO_TYPES = 7;
		private const int ASTAR_MAX_NODES = 50;
		private const int TOTAL_EVENT_QUEUE = 16;
		private const int MAX_GEMS = 4;
		private const int TOTAL_POOLBALLS = 9;
		private const int TOTAL_ITEMS = 33;

		/// <summary>
		/// The enum order matches the rows of aStarCoords: up is 0, -1, left -1, 0, down 0, 1 and
		/// right 1, 0.
		/// </summary>
		private enum NeighborTileState { UP, LEFT, DOWN, RIGHT, TOTAL_NEIGHBORS }
		private static readonly sbyte[][] aStarCoords = { new sbyte[] { 0, -1 }, new sbyte[] { -1, 0 }, new sbyte[] { 0, 1 }, new sbyte[] { 1, 0 } };

		/// <summary>
		/// gameTimer_Tick runs gameLoop for RE_LOOP_INTRO, so that loop is the one used for play.
		/// </summary>
		private const int RE_LOOP_MENU = 1;
		private const int RE_LOOP_INTRO = 2;
		private const int RE_LOOP_TITLE = 3;
		private const int RE_LOOP_END = 4;
		public const int LOOP_NONE = -1;

		public const int GAMESTATE_MENU = 129;
		public const int GAMESTATE_SEARCH = 384;
		public const int GAMESTATE_FIGHT = 900;
		public const int GAMESTATE_BATTLE = 0x200;

		private const int AVK_UP = 101;
		private const int AVK_LEFT = 102;
		private const int AVK_RIGHT = 103;
		private const int AVK_SOFT2 = 19;

		/// <summary>
		/// Bit flags for drawText that can be combined: 36, used across these files, is
		/// RE_DRAWTEXT_BIGFONT plus RE_DRAWTEXT_CENTER.
		/// </summary>
		private const int RE_DRAWTEXT_RIGHT = 1;
		private const int RE_DRAWTEXT_FLIP = 2;
		private const int RE_DRAWTEXT_BIGFONT = 4;
		private const int RE_DRAWTEXT_UPSIDEDOWN = 8;
		private const int RE_DRAWTEXT_NOOVER = 16;
		private const int RE_DRAWTEXT_CENTER = 32;
		private const int RE_DRAWTEXT_NOTDRAW = 64;
		private const int TRANS_MIRROR = 1;

		private const int FONT_STD = 0;
		private const int FONT_RAW_FILE = 1;
		/// <summary>
		/// Font tables indexed by font number; only font 0, a 5 by 7 standard font, is defined.
		/// </summary>
		private int[] fontType = { FONT_STD };
		private int[] fontSource = { 0 };
		private int[] fontWidth = { 5 };
		private int[] fontHeight = { 7 };
		private int[] fontSpaceW = { 3 };
		private int mainFont = 0;
		private int mainFontH = 7;

		/// <summary>
		/// Sound file names indexed by the MEDIA_ ids below.
		/// </summary>
		private static readonly string[] MIDIS = { "streets.wav", "dogs.wav", "intro.wav", "boss1.wav" };
		private const sbyte MEDIA_NONE = -1;
		private const sbyte MEDIA_STREETS = 0;
		private const sbyte MEDIA_DOGS = 1;
		private const sbyte MEDIA_INTRO = 2;
		private const sbyte MEDIA_BOSS1 = 3;
		private const int MEDIA_UNKNOWN = 0;
		private const int MEDIA_READY = 2;
		private int mediaState = MEDIA_UNKNOWN;
		private sbyte curMedia = MEDIA_NONE;
		private sbyte nextMedia = MEDIA_NONE;
		private sbyte queuedMedia = MEDIA_NONE;
		private sbyte pausedMedia = MEDIA_NONE;
		private int mediaVolume;
		private bool ignoreMediaStatus;
		private Sound sound;

		private const int FD_MAXSIZE = 512;
		/// <summary>
		/// One buffer shared by every save file read, holding up to FD_MAXSIZE bytes.
		/// </summary>
		private sbyte[] fileData = new sbyte[FD_MAXSIZE];
		private const string FD_FILENAME_GAMEDATA = "regame.dat";
		private const string FD_FILENAME_OPTIONS = "reoptions.dat";
		/// <summary>
		/// Indexed by level number, one name for each of the TOTAL_LEVELS levels.
		/// </summary>
		private static readonly string[] FD_FILENAME_LEVEL = { "relevel0.dat", "relevel1.dat", "relevel2.dat", "relevel3.dat" };
		private static readonly string[] FD_FILENAME_AUTOSAVE = { "reauto0.dat", "reauto1.dat", "reauto2.dat", "reauto3.dat" };
		private string applicationDirectory;

		// Fixed images first (named by IDI_OBJECT), then objects, tiles, items and the effects.
		private const int IMG_TITLE = 0;
		private const int IMG_MENU = 1;
		private const int IMG_UI = 2;
		private const int IMG_HERO = 3;
		private const int IMG_HEADER = 4;
		private const int IMG_ENEMY = 5;
		private const int USE_IMAGE_OBJECTS = 6;
		private const int OBJECTS_IMAGES = 5;
		private const int TILE_IMAGES = 3;
		private const int ITEM_IMAGES = 10;
		private const int WEAPON_FLASH_IMAGES = 1;
		private const int SPRAY_NODE_IMAGES = 1;
		private const int SPRAY_IMAGES = 1;
		private const int GIB_IMAGES = 1;
		private const int BLOOD_SPRAY_IMAGES = 1;
		/// <summary>
		/// With these counts tiles start at image 11, items at 14, the flash at 24, then spray node
		/// 25, spray 26, gib 27 and blood 28, for 29 images in all.
		/// </summary>
		private const int IMG_TILES = USE_IMAGE_OBJECTS + OBJECTS_IMAGES;
		private const int IMG_ITEMS = IMG_TILES + TILE_IMAGES;
		private const int IMG_FLASH = IMG_ITEMS + ITEM_IMAGES;
		private const int IMG_SPRAY_NODE = IMG_FLASH + WEAPON_FLASH_IMAGES;
		private const int IMG_SPRAY = IMG_SPRAY_NODE + SPRAY_NODE_IMAGES;
		private const int IMG_GIB = IMG_SPRAY + SPRAY_IMAGES;
		private const int IMG_BLOOD = IMG_GIB + GIB_IMAGES;
		private const int TOTAL_IMAGES = IMG_BLOOD + BLOOD_SPRAY_IMAGES;
		private static readonly char[][] IDI_OBJECT = {
			"title".ToCharArray(), "menu".ToCharArray(), "ui".ToCharArray(), "hero".ToCharArray(), "header".ToCharArray(), "enemy".ToCharArray(),
			"flash".ToCharArray(), "node".ToCharArray(), "spray".ToCharArray(), "gib".ToCharArray(), "blood".ToCharArray()
		};
		/// <summary>
		/// Isometric tiles are 32 by 16 pixels; UI_HEIGHT is the strip below the play frame.
		/// </summary>
		private const int TILE_WIDTH = 32;
		private const int TILE_HEIGHT = 16;
		private const int WALL_HEIGHT = 40;
		private const int UI_HEIGHT = 20;

		private ImageAttributes imageAttributes = new ImageAttributes();
		private Bitmap screenBitmap;
		private Bitmap backBufferBitmap;
		private Graphics graphics;
		private Graphics backBuffer;
		private bool drawBackBuffer;
		private int backBufferX;
		private int backBufferY;
		private Color color;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Timer gameTimer;
		private bool running;
		private bool paused;
		private int pausePrompt;
		/// <summary>
		/// Game time in ms, advanced only by the clamped tick steps, so it stops while the timer
		/// does not run.
		/// </summary>
		private long curTime;
		private long lastTickTime;
		private int deltaTime;
		private int lastKey;
		/// <summary>
		/// Key gathered between ticks; each tick moves it into lastKey and clears it, so one press
		/// counts for one tick.
		/// </summary>
		private int lastKeyBuffer;
		private int lastKeyRelease;
		private int screenWidth;
		private int screenHeight;
		private int screenWidth2;
		private int screenSize;
		private int frameX;
		private int frameY;
		private int frameW;
		private int frameH;
		private int cameraX;
		private int cameraY;
		private Unit focusUnit;

		private int curLoop;
		private int gameState;
		private REMenu[] menus;
		private const int BASE_MENUS = 0;
		private int curMenu;
		/// <summary>
		/// Shared by dialogue scrolling, the text pages of menus and the knife aim bar.
		/// </summary>
		private int curScroll;
		private int maxScroll;
		private int itemSelection;
		private long lastAnimTime;
		private long lastAdjustTime;

		private void initAppData() {
			applicationDirectory = AppDomain.CurrentDomain.BaseDirectory;
			// A trailing separator lets file names be appended directly.
			if (!applicationDirectory.EndsWith(Path.DirectorySeparatorChar.ToString())) {
				applicationDirectory += Path.DirectorySeparatorChar;
			}
			for (int i = 0; i < TOTAL_UNITS; i++) {
				unitList[i] = new Unit();
				// Every unit starts marked with LOOP_NONE; only unit 0, the player, is set to 0.
				unitList[i].extraUnit = LOOP_NONE;
			}
			player.unit = unitList[0];
			player.unit.extraUnit = 0;
			focusUnit = player.unit;
			for (int i = 0; i < TOTAL_FEEDBACKS; i++) {
				feedbacks[i] = new Feedback();
			}
			for (int i = 0; i < TOTAL_PROJECTILES; i++) {
				projectiles[i] = new Projectile();
			}
			for (int i = 0; i < TOTAL_EVENT_QUEUE; i++) {
				eventQueue[i] = new REEvent();
			}
			for (int i = 0; i < ASTAR_MAX_NODES * 3; i++) {
				aStarNodes[i] = new AStarNode();
			}
			for (int i = 0; i < TOTAL_OBJECTS; i++) {
				objectList[i] = new GameObject();
			}
			// The tables and data must exist before the menus and images that follow.
			initUnitTables();
			loadTexts();
			loadItems();
			// nextMenus holds the menu each option leads to: from menu 0, OPTIONS opens 1, HELP 2
			// and ABOUT 3, and those pages lead back to 0.
			menus = new REMenu[] {
				newMenu(6, new string[] { "NEW GAME", "CONTINUE", "OPTIONS", "HELP", "ABOUT", "EXIT" }, new sbyte[] { 12, 12, BASE_MENUS + 1, 2, 3, 12 }),
				newMenu(3, new string[] { "SOUND", "VOLUME", "BACK" }, new sbyte[] { 12, 12, 0 }),
				newMenu(1, new string[] { "HELP" }, new sbyte[] { 0 }),
				newMenu(1, new string[] { "ABOUT" }, new sbyte[] { 0 })
			};
			menus[BASE_MENUS + 1].options[0].values = new char[][] { "ON".ToCharArray(), "OFF".ToCharArray() };
			menus[BASE_MENUS + 1].options[0].numValues = 2;
			menus[BASE_MENUS + 1].options[1].values = new char[][] { "1".ToCharArray(), "2".ToCharArray(), "3".ToCharArray(), "4".ToCharArray() };
			menus[BASE_MENUS + 1].options[1].numValues = 4;
			// Volume defaults to index 3, the value "4".
			menus[BASE_MENUS + 1].options[1].curValue = 3;
			sbyte[] options = new sbyte[2];
			// Saved options replace the defaults only when the file loads, and are clamped to the
			// value ranges, 0 to 1 and 0 to 3.
			if (loadData(FD_FILENAME_OPTIONS, options, 2)) {
				menus[BASE_MENUS + 1].options[0].curValue = (sbyte)clamp(options[0], 0, 1);
				menus[BASE_MENUS + 1].options[1].curValue = (sbyte)clamp(options[1], 0, 3);
			}
			initImages();
			// Objects, tiles and items are numbered from 0 in their own range; the fixed images and the
			// effects are named by IDI_OBJECT.
			for (int i = 0; i < TOTAL_IMAGES; i++) {
				if (i < USE_IMAGE_OBJECTS) {
					loadRawImage(i, i);
				} else if (i < IMG_TILES) {
					loadRawImage(i, i - USE_IMAGE_OBJECTS);
				} else if (i < IMG_ITEMS) {
					loadRawImage(i, i - IMG_TILES);
				} else if (i < IMG_FLASH) {
					loadRawImage(i, i - IMG_ITEMS);
				} else {
					// Effects reuse the name slots after the fixed images: the flash, image 24,
					// loads with 24 - 24 + 6 = 6, the "flash" entry of IDI_OBJECT.
					loadRawImage(i, i - IMG_FLASH + USE_IMAGE_OBJECTS);
				}
			}
			sound = new Sound();
			mediaState = MEDIA_READY;
			// Called directly so the screen bitmaps exist before the first tick draws.
			ResidentEvilWM_Resize(this, EventArgs.Empty);
		}

		private REMenu newMenu(int height, string[] names, sbyte[] nextMenus) {
			REMenu menu = new REMenu();
			menu.numOptions = (sbyte)names.Length;
			menu.menuHeight = (short)height;
			menu.options = new MenuOption[names.Length];
			for (int i = 0; i < names.Length; i++) {
				menu.options[i] = new MenuOption();
				// Copies into the name array each MenuOption already holds, so a longer name
				// throws; menuLoop trims the unused zero characters.
				names[i].CopyTo(0, menu.options[i].name, 0, names[i].Length);
				menu.options[i].nextMenu = nextMenus[i];
			}
			return menu;
		}

		public void run() {
			running = true;
			// Starting from the current tick count keeps the first step small.
			lastTickTime = Environment.TickCount;
			initLoop(RE_LOOP_TITLE, GAMESTATE_MENU);
		}

		private void initLoop(int loop, int state) {
			curLoop = loop;
			gameState = state;
			itemSelection = 0;
			curScroll = 0;
			maxScroll = 0;
			curMenu = 0;
			// Only menu 0's selection and scroll are reset here.
			menus[0].menuSelection = 0;
			menus[0].menuTop = 0;
			lastAnimTime = curTime;
			ignoreSkipFrame = true;
			clearMedia();
		}

		private void gameTimer_Tick(object sender, EventArgs e) {
			if (!running) {
				// Once running is cleared the tick ends the game: it checks the media a last time,
				// stops the timer and closes the form.
				curLoop = RE_LOOP_END;
				checkMediaState();
				gameTimer.Enabled = false;
				Close();
				return;
			}
			long now = Environment.TickCount;
			// Steps are clamped to 1 to 100 ms, so a 400 ms stall advances game time by only 100.
			deltaTime = clamp((int)(now - lastTickTime), 1, 100);
			lastTickTime = now;
			curTime += deltaTime;
			lastKey = lastKeyBuffer;
			lastKeyBuffer = 0;
			// A pending release that matches this tick's key is consumed here.
			if (lastKey != 0 && lastKey == lastKeyRelease) {
				lastKeyRelease = 0;
			}
			checkGameState();
			// checkGameState may stop the game, in which case nothing more is drawn.
			if (!running) {
				return;
			}
			if (!paused) {
				setClip(0, 0, screenWidth, screenHeight);
				if (curLoop == RE_LOOP_TITLE) {
					titleLoop();
				} else if (curLoop == RE_LOOP_MENU) {
					menuLoop();
				} else if (curLoop == RE_LOOP_INTRO) {
					gameLoop();
				}
			} else if (pausePrompt != 0) {
				drawPausePrompt();
			}
			checkMediaState();
			Invalidate();
		}

		private void ResidentEvilWM_Paint(object sender, PaintEventArgs e) {
			if (screenBitmap != null) {
				e.Graphics.DrawImage(screenBitmap, 0, 0);
			}
		}

		private void ResidentEvilWM_Resize(object sender, EventArgs e) {
			// Zero-sized client areas are ignored so no empty bitmap is created.
			if (ClientSize.Width <= 0 || ClientSize.Height <= 0) {
				return;
			}
			screenWidth = ClientSize.Width;
			screenHeight = ClientSize.Height;
			screenWidth2 = screenWidth / 2;
			// Screens narrower than 176 pixels use size 1.
			screenSize = (screenWidth >= 176) ? 0 : 1;
			frameX = 0;
			frameY = 0;
			frameW = screenWidth;
			frameH = screenHeight - UI_HEIGHT;
			screenBitmap = new Bitmap(screenWidth, screenHeight);
			graphics = Graphics.FromImage(screenBitmap);
			// The back buffer is larger than the screen by 180 by 90 pixels, and refreshBackBuffer
			// forces it to be redrawn.
			backBufferBitmap = new Bitmap(screenWidth + 180, screenHeight + 90);
			backBuffer = Graphics.FromImage(backBufferBitmap);
			refreshBackBuffer = true;
			ignoreSkipFrame = true;
		}

		private void ResidentEvilWM_LostFocus(object sender, EventArgs e) {
			// Only play is paused on focus loss; title and menus keep running.
			if (curLoop == RE_LOOP_INTRO && !paused) {
				pauseGame();
				pausePrompt = 1;
			}
		}

		private void ResidentEvilWM_GotFocus(object sender, EventArgs e) {
			ignoreSkipFrame = true;
			Invalidate();
		}

		private void titleLoop() {
			drawImage(IMG_TITLE, 0, 0, screenWidth, screenHeight, 0, 0, 0);
			setColor(255, 255, 82);
			drawText(getText(9700), 0, screenWidth2, screenHeight / 3, 4, 0, screenWidth - 4, screenHeight, mainFont, RE_DRAWTEXT_BIGFONT | RE_DRAWTEXT_CENTER);
			setColor(255, 255, 255);
			drawString(getText(9701), screenWidth2, screenHeight * 3 / 4, mainFont, RE_DRAWTEXT_BIGFONT | RE_DRAWTEXT_CENTER);
		}

		private void menuLoop() {
			REMenu menu = menus[curMenu];
			drawImage(IMG_MENU, 0, 0, screenWidth, screenHeight, 0, 0, 0);
			drawImage(IMG_HEADER, 0, 0, 80, 20, 0, 0, 0);
			drawImage(IMG_HEADER, screenWidth - 80, 0, 80, 20, 0, 0, 0);
			setColor(255, 255, 82);
			// Menu titles are texts 9710 + menu number.
			drawString(getText(9710 + curMenu), screenWidth2, 6, mainFont, 36);
			int top = 30;
			// Single-option menus are text pages; here menuHeight is reset each frame to pixels,
			// while other menus count it in rows.
			if (menu.numOptions == 1) {
				// A text page: menuHeight is the visible height in pixels, maxScroll the text height.
				menu.menuHeight = (short)(screenHeight - top - 8);
				setColor(255, 255, 255);
				char[] page = getText(9720 + curMenu);
				// maxScroll is never below the visible height.
				maxScroll = max(drawText(page, 0, 8, 0, 8, 0, screenWidth - 8, 1000, mainFont, RE_DRAWTEXT_BIGFONT | RE_DRAWTEXT_NOTDRAW), menu.menuHeight);
				drawText(page, 0, 8, top - curScroll, 8, top, screenWidth - 8, screenHeight - 8, mainFont, RE_DRAWTEXT_BIGFONT);
				return;
			}
			int rowHeight = mainFontH + 12;
			// Shows up to menuHeight rows from menuTop, each mainFontH + 12 pixels apart, 19 with
			// the standard font.
			for (int i = menu.menuTop; i < menu.numOptions && i < menu.menuTop + menu.menuHeight; i++) {
				int y = top + (i - menu.menuTop) * rowHeight;
				drawRoundedBox(16, y, screenWidth - 32, rowHeight - 4, i == menu.menuSelection ? 3 : 2);
				setColor(255, 255, 255);
				MenuOption option = menu.options[i];
				string label = new string(option.name).TrimEnd('\0');
				if (option.numValues != 0) {
					// Options with values show them after the name, as in "SOUND: ON".
					label += ": " + new string(option.values[option.curValue]);
				}
				drawString(label, screenWidth2, y + (rowHeight - 4 - mainFontH) / 2, mainFont, 36);
			}
		}

		private void drawPausePrompt() {
			char[] text = getText(9800 + pausePrompt);
			// The prompt, text 9800 + pausePrompt, is measured first so its box can be centred
			// vertically.
			int h = drawText(text, 0, screenWidth2, 0, 12, 0, screenWidth - 12, 1000, mainFont, 36 | RE_DRAWTEXT_NOTDRAW);
			int y = (screenHeight - h) / 2;
			drawRoundedBox(8, y - 8, screenWidth - 16, h + 16, 2);
			setColor(255, 255, 255);
			drawText(text, 0, screenWidth2, y, 12, y, screenWidth - 12, y + h, mainFont, 36);
		}

		private void drawRoundedBox(int x, int y, int w, int h, int style) {
			// Styles: 2 plain, 3 selected, 4 held, 5 selected and held.
			int[] fill = { 0, 0, 0x3a2f29, 0x05373a, 0x4a3b14, 0x1f5a2a };
			int[] edge = { 0, 0, 0x998675, 0x24a0b8, 0xffff52, 0xffff52 };
			setColorInt(fill[style]);
			fillRect(x + 1, y + 1, w - 2, h - 2);
			setColorInt(edge[style]);
			// The edge lines stop one pixel short of each corner, which leaves the corners open.
			drawLine(x + 1, y, x + w - 2, y);
			drawLine(x + 1, y + h - 1, x + w - 2, y + h - 1);
			drawLine(x, y + 1, x, y + h - 2);
			drawLine(x + w - 1, y + 1, x + w - 1, y + h - 2);
		}

		private void saveResidentEvilOptions() {
			// Stored as two bytes in the order initAppData reads them back.
			saveData(FD_FILENAME_OPTIONS, new sbyte[] { menus[BASE_MENUS + 1].options[0].curValue, menus[BASE_MENUS + 1].options[1].curValue }, 2);
		}

		private void pauseGame() {
			paused = true;
			pauseMedia();
		}

		/// <summary>
		/// Runs the pause prompt. A key that closes a prompt leaves the game paused for the rest of
		/// this tick, so the same key does not also reach the game; the next tick resumes.
		/// </summary>
		private bool checkPauseState() {
			// A prompt closed on an earlier tick is left behind here, one tick after its closing
			// key.
			if (paused && pausePrompt == 0) {
				paused = false;
				ignoreSkipFrame = true;
				return false;
			}
			if (paused) {
				// Prompt 8 closes on any key; other prompts close on keys 13, 18, 2, 4 or
				// AVK_SOFT2, while key 20 leaves paused play for the main menu.
				if (pausePrompt == 8) {
					if (lastKey != 0) {
						pausePrompt = 0;
					}
				} else if (isKeyPressed(20)) {
					paused = false;
					pausePrompt = 0;
					initLoop(RE_LOOP_MENU, GAMESTATE_MENU);
					return true;
				} else if (isKeyPressed(13) || isKeyPressed(18) || isKeyPressed(AVK_SOFT2) || isKeyPressed(2) || isKeyPressed(4)) {
					pausePrompt = 0;
				}
				return false;
			}
			// Key 20 pauses only during play in the search or fight state, opening prompt 1.
			if (curLoop == RE_LOOP_INTRO && (gameState == GAMESTATE_SEARCH || gameState == GAMESTATE_FIGHT) && isKeyPressed(20)) {
				pauseGame();
				pausePrompt = 1;
			}
			return false;
		}

		private bool isGameDataEmpty() {
			return !recordExist(FD_FILENAME_GAMEDATA);
		}

		private void startNewGame() {
			initLoop(RE_LOOP_INTRO, GAMESTATE_SEARCH);
			for (int i = 0; i < TOTAL_LEVELS; i++) {
				autoLoadLevel[i] = false;
			}
			for (int i = 0; i < TOTAL_ITEMS; i++) {
				player.items[i].acquired = false;
			}
			for (int i = 0; i < TOTAL_AMMO_TYPES; i++) {
				player.ammo[i] = 0;
			}
			for (int i = 0; i < MAX_GEMS; i++) {
				chairGems[i] = 0;
			}
			for (int i = 0; i < TOTAL_POOLBALLS; i++) {
				poolBalls[i] = 0;
			}
			nastyWallSolution = false;
			// A new game starts holding only the item of weapon slot 0, selected and counted as
			// the one held item.
			player.items[weaponIndex[0]].acquired = true;
			player.numHeldItems = 1;
			player.curItem = weaponIndex[0];
			player.curWeapon = 0;
			initUnit(0, 0, 0, 1);
			curLevel = 0;
			// Level 0 loads as not visited, so no saved level data is applied.
			loadLevel(0, 0, false);
		}

		private void loadResidentEvilData() {
			// A missing or unreadable save leaves the current loop untouched.
			if (!loadData(FD_FILENAME_GAMEDATA, fileData, FD_MAXSIZE)) {
				return;
			}
			initLoop(RE_LOOP_INTRO, GAMESTATE_SEARCH);
			int data = 0;
			// The layout is level, wall flag, 4 level flags, 4 gems, 9 pool balls, 6 unit bytes,
			// item, held count, weapon, numItems acquired flags and 7 ammo counts: 68 bytes with
			// 33 items.
			curLevel = fileData[data++];
			nastyWallSolution = fileData[data++] != 0;
			for (int i = 0; i < TOTAL_LEVELS; i++) {
				autoLoadLevel[i] = fileData[data++] != 0;
			}
			for (int i = 0; i < MAX_GEMS; i++) {
				chairGems[i] = fileData[data++];
			}
			for (int i = 0; i < TOTAL_POOLBALLS; i++) {
				poolBalls[i] = fileData[data++];
			}
			// The first four unit bytes go to initUnit; the animation and health are kept for
			// after the level loads.
			initUnit(fileData[data], fileData[data + 1], fileData[data + 2], fileData[data + 3]);
			sbyte anim = fileData[data + 4];
			sbyte health = fileData[data + 5];
			data += 6;
			player.curItem = fileData[data++];
			player.numHeldItems = fileData[data++];
			player.curWeapon = fileData[data++];
			for (int i = 0; i < player.numItems; i++) {
				player.items[i].acquired = fileData[data++] != 0;
			}
			for (int i = 0; i < TOTAL_AMMO_TYPES; i++) {
				player.ammo[i] = fileData[data++];
			}
			for (int i = 0; i < TOTAL_LEVELS; i++) {
				// For each visited level other than the current one, copyRecord is called with
				// that level's file and its autosave file.
				if (i != curLevel && autoLoadLevel[i]) {
					copyRecord(FD_FILENAME_LEVEL[i], FD_FILENAME_AUTOSAVE[i], FD_MAXSIZE);
				}
			}
			loadLevel(curLevel, -1, true);
			loadResidentEvilLevelData(false);
			// Health and animation are applied after loadLevel and the level data, which come
			// first.
			player.unit.curHealth = health;
			setAnim(player.unit, anim);
			refreshZone();
		}
	}
}
