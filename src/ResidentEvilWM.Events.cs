/*
 * Loads the text and item tables, then turns object searches, the held item and the opening script
 * into events, and draws the dialogue, aiming and shot effects. searchAdjacentObject and runEvent
 * fill a fixed queue through queueEvent, and each executeEvent call first checks a finished code
 * entry, then runs one script step and at most one queued event. Code entry state lives in
 * codeText, inputLength and codeEvent. curScroll and maxScroll are shared: they scroll dialogue
 * text and also hold the knife aim bar's sweep position. targetX, targetY and targetIndex carry
 * the aim from the cursor drawing to knifeHit and initProjectile.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ResidentEvilWindowsMobile {
	public partial class ResidentEvilWM : Form {
		// Event types (REEvent.type).
		private const int EVENT_TEXT = 0;
		private const int EVENT_GIVE_ITEM = 1;
		private const int EVENT_ENABLE_OBJECT = 2;
		private const int EVENT_DISABLE_OBJECT = 3;
		private const int EVENT_ENABLE_DOODAD = 4;
		private const int EVENT_DISABLE_DOODAD = 5;
		private const int EVENT_CHANGE_LEVEL = 6;
		private const int EVENT_SAVE_GAME = 7;
		private const int EVENT_CODE_ENTRY = 8;
		private const int EVENT_RUN_MODE = 9;
		private const int EVENT_SCRIPT = 10;
		private const int EVENT_MOVE_UNIT = 11;
		private const int EVENT_HUNT = 12;

		/// <summary>
		/// Text by numeric id, filled by loadTexts; ids with no entry read back as an empty array
		/// through getText.
		/// </summary>
		private Dictionary<int, string> texts = new Dictionary<int, string>();
		/// <summary>
		/// Item index for each ammo slot k; runEvent adds ammo to slot k when the given item equals
		/// weaponIndex[k], and consumeMedKit uses it to reselect the weapon's item.
		/// </summary>
		private sbyte[] weaponIndex = { 0, 1, 2, 3, 4, 5, 6 };
		/// <summary>
		/// Per list position: [0] is the item shown at that position and [1] is the position limit
		/// getInventoryIndex counts up to; loadItems sets both to the position itself.
		/// </summary>
		private sbyte[][] inventoryMap = new sbyte[TOTAL_ITEMS][];
		private int itemScript = 9000;
		/// <summary>
		/// Length of the code being entered, which always equals the length of the answer text.
		/// </summary>
		private int inputLength;
		private int codeText;
		/// <summary>
		/// Event to queue when the entered code matches text codeText; -1 when no entry is waiting
		/// to be checked.
		/// </summary>
		private int codeEvent = -1;
		/// <summary>
		/// Inner text height of the dialogue box, set on every drawDialogue call.
		/// </summary>
		private int dialogueHeight;
		/// <summary>
		/// Number of filled slots at the front of eventQueue, from 0 to TOTAL_EVENT_QUEUE.
		/// </summary>
		private int numQueued;
		private int flameCount;
		/// <summary>
		/// Target tile used for grenades and for a knife miss; targetIndex is a unitList index for
		/// the knife and aim bar, and a flameCoords sector for the flamethrower.
		/// </summary>
		private int targetX;
		private int targetY;
		private int targetIndex;

		private void loadTexts() {
			// Each line is "id text" split at the first space, so the text may hold spaces; a
			// repeated id keeps the last line, and a non-numeric id makes int.Parse throw.
			foreach (string line in readData("text")) {
				int space = line.IndexOf(' ');
				// Skips lines with no space (-1) and lines starting with a space (0), which have
				// no id.
				if (space > 0) {
					texts[int.Parse(line.Substring(0, space))] = line.Substring(space + 1);
				}
			}
		}

		private char[] getText(int id) {
			string text;
			// Returns a new array each call, so callers may overwrite it; a missing id gives an
			// empty array.
			return texts.TryGetValue(id, out text) ? text.ToCharArray() : new char[0];
		}

		/// <summary>
		/// Reads the item table: one line an item, "type image script NAME|HEADING".
		/// </summary>
		private void loadItems() {
			// Needs at least TOTAL_ITEMS lines; for example "1 3 9001 KNIFE|A short blade" gives
			// type 1, image 3, script 9001, name "KNIFE" and heading "A short blade".
			string[] lines = readData("items");
			player.items = new Item[TOTAL_ITEMS];
			player.numItems = TOTAL_ITEMS;
			for (int i = 0; i < TOTAL_ITEMS; i++) {
				// The split stops at four parts so the last field keeps its spaces; a line without
				// "|" fails on text[1].
				string[] w = lines[i].Split(new char[] { ' ' }, 4);
				string[] text = w[3].Split('|');
				Item item = new Item();
				item.type = sbyte.Parse(w[0]);
				item.imageIndex = sbyte.Parse(w[1]);
				item.scriptIndex = short.Parse(w[2]);
				item.name = text[0].ToCharArray();
				item.heading = text[1].ToCharArray();
				item.events = new ObjectEvent[4];
				player.items[i] = item;
				inventoryMap[i] = new sbyte[] { (sbyte)i, (sbyte)i };
			}
		}

		/// <summary>
		/// Queues the current zone's events for the object in front of the player, then the held
		/// item's events for it.
		/// </summary>
		private void searchAdjacentObject() {
			// The searched tile is one step from the player in the facing direction; a negative
			// result means nothing is there.
			int obj = getObjectAtTile(player.unit.tileX + dirX(player.unit.dir), player.unit.tileY + dirY(player.unit.dir), player.unit.dir);
			if (obj < 0) {
				return;
			}
			Zone zone = zones[curZone];
			// Zone events are queued before the held item's events, and because the queue is
			// first-in first-out they also run in that order.
			for (int i = 0; i < zone.numEvents; i++) {
				if (zone.events[i].reObject == obj) {
					queueEvent(zone.events[i].reEvent);
				}
			}
			Item held = player.items[player.curItem];
			for (int i = 0; i < held.numEvents; i++) {
				if (held.events[i].reObject == obj) {
					queueEvent(held.events[i].reEvent);
				}
			}
		}

		private void queueEvent(int index) {
			REEvent ev = events[index];
			// An event that is neither repeatable nor unused is dropped, as is any event arriving
			// at a full queue; a dropped event is not marked used.
			if ((ev.used && !ev.repeat) || numQueued == TOTAL_EVENT_QUEUE) {
				return;
			}
			// The event is marked used when queued, not when run, so a second search before it
			// runs cannot queue it again.
			ev.used = true;
			// The queue holds copies of type and parameters only, so running it never touches the
			// events table entry.
			copyEvent(eventQueue[numQueued], ev);
			numQueued++;
		}

		private void copyEvent(REEvent to, REEvent from) {
			to.type = from.type;
			to.param1 = from.param1;
			to.param2 = from.param2;
		}

		/// <summary>
		/// Checks a finished code entry, runs one step of the opening script and one queued event.
		/// </summary>
		private void executeEvent() {
			// While paused, neither the script nor the queue advances.
			if (paused) {
				return;
			}
			// The code typed into textBuffer is compared once; codeEvent is reset whether or not
			// it matches, so a wrong code simply ends the entry.
			if (codeEvent >= 0) {
				if (new string(textBuffer, 0, inputLength) == new string(getText(codeText))) {
					queueEvent(codeEvent);
				}
				codeEvent = -1;
			}
			// Status 0 runs the script entry at specialEventIndex, an index into events; once the
			// index passes scriptLength the script ends with advanceSpecialEvent(true) and the
			// zone is refreshed.
			if (specialEventStatus == 0) {
				if (specialEventIndex >= scriptLength) {
					advanceSpecialEvent(true);
					refreshZone();
				} else {
					runEvent(events[script[specialEventIndex]]);
					// If the event changed the status (EVENT_SCRIPT parameter 0 sets 3),
					// advanceSpecialEvent is not called and the script waits.
					if (specialEventStatus == 0) {
						advanceSpecialEvent(false);
					}
				}
			} else if (specialEventStatus == 1 && (scriptUnit == null || isUnitDoneMoving(scriptUnit))) {
				scriptUnit = null;
				advanceSpecialEvent(false);
			}
			// The front event is copied to scratchEvent before the shift overwrites slot 0; for a
			// queue A, B, C this leaves B, C and runs A, so anything A queues goes behind C.
			if (numQueued > 0) {
				copyEvent(scratchEvent, eventQueue[0]);
				numQueued--;
				for (int i = 0; i < numQueued; i++) {
					copyEvent(eventQueue[i], eventQueue[i + 1]);
				}
				runEvent(scratchEvent);
			}
		}

		private void runEvent(REEvent ev) {
			// param1 and param2 mean something different per type, as each case below reads them.
			switch (ev.type) {
			case EVENT_TEXT:
				// param2 is the dialogue type and param1 the text id.
				startDialogue(ev.param2, 0, ev.param1, 0);
				break;
			case EVENT_GIVE_ITEM:
				// numHeldItems only grows the first time an item is given; a repeat gift adds ammo
				// but no new item.
				if (!player.items[ev.param1].acquired) {
					player.items[ev.param1].acquired = true;
					player.numHeldItems++;
				}
				for (int k = 0; k < TOTAL_AMMO_TYPES; k++) {
					if (weaponIndex[k] == ev.param1) {
						// Ammo saturates at 127, the sbyte limit: 120 plus 15 stores 127.
						player.ammo[k] = (sbyte)min(player.ammo[k] + ev.param2, 127);
					}
				}
				break;
			case EVENT_ENABLE_OBJECT:
				enableObject(ev.param1);
				break;
			case EVENT_DISABLE_OBJECT:
				disableObject(ev.param1);
				break;
			case EVENT_ENABLE_DOODAD:
				enableDoodad(ev.param1, ev.param2);
				break;
			case EVENT_DISABLE_DOODAD:
				disableDoodad(ev.param1, ev.param2);
				break;
			case EVENT_CHANGE_LEVEL:
				// The current level is saved and marked visited before the target's flag is read,
				// so moving to the same level counts as visited and reloads its saved data.
				saveResidentEvilLevelData(true);
				autoLoadLevel[curLevel] = true;
				bool visited = autoLoadLevel[ev.param1];
				// param1 is the target level and param2 is passed to loadLevel as the second
				// argument.
				loadLevel(ev.param1, ev.param2, visited);
				if (visited) {
					loadResidentEvilLevelData(true);
					refreshZone();
				}
				break;
			case EVENT_SAVE_GAME:
				saveResidentEvilData();
				break;
			case EVENT_CODE_ENTRY:
				codeText = ev.param1;
				// param1 is the answer text id; the entry starts as one 'A' per answer character,
				// so textBuffer must hold at least that many characters.
				inputLength = getText(codeText).Length;
				for (int i = 0; i < inputLength; i++) {
					textBuffer[i] = 'A';
				}
				curDialogue.type = 0;
				curDialogue.text = getText(9625);
				itemSelection = 0;
				// State 137 makes drawDialogue show the code boxes under the prompt text 9625;
				// param2 becomes the event queued on a match.
				gameState = 137;
				ignoreSkipFrame = true;
				codeEvent = ev.param2;
				break;
			case EVENT_RUN_MODE:
				runMode = ev.param1 != 0;
				clearMedia();
				break;
			case EVENT_SCRIPT:
				// Script control: 0 holds the script at status 3, 1 releases it only while held,
				// and 2 calls the same advanceSpecialEvent(true) used when the script runs out.
				if (ev.param1 == 0) {
					specialEventStatus = 3;
				} else if (ev.param1 == 1 && specialEventStatus == 3) {
					advanceSpecialEvent(false);
				} else if (ev.param1 == 2) {
					advanceSpecialEvent(true);
				}
				break;
			case EVENT_MOVE_UNIT:
				scriptUnit = unitList[ev.param1];
				// param2 packs the destination tile, X in the high bits and Y in the low byte:
				// 0x0A05 moves the unit to 10, 5.
				moveUnitTo(scriptUnit, ev.param2 >> 8, ev.param2 & 0xFF);
				break;
			case EVENT_HUNT:
				// param1 is truncated to sbyte.
				eventStatus = (sbyte)ev.param1;
				break;
			}
		}

		/// <summary>
		/// Opens text textId + start: type 0 a box over the world, 1 an item document that returns
		/// to the inventory, 3 a full page.
		/// </summary>
		private void startDialogue(int type, int index, int textId, int start) {
			curDialogue.type = (sbyte)type;
			curDialogue.index = (sbyte)index;
			curDialogue.start = (short)start;
			// The text shown is textId + start; start is also kept in curDialogue for later use.
			curDialogue.text = getText(textId + start);
			gameState = 131;
			// Scrolling restarts at the top; maxScroll is recomputed on every drawDialogue call.
			curScroll = 0;
			maxScroll = 0;
			ignoreSkipFrame = true;
		}

		private void drawDialogue() {
			// Draws only in dialogue state 131 or code entry state 137.
			if (gameState != 131 && gameState != 137) {
				return;
			}
			int x = 4;
			int w = screenWidth - 8;
			// Type 0 is a four-line box at the bottom of the frame: with mainFontH 7 it is 8 * 4 +
			// 12 = 44 pixels high; other types fill the screen less a 4-pixel margin.
			int h = (curDialogue.type == 0) ? (mainFontH + 1) * 4 + 12 : screenHeight - 8;
			int y = (curDialogue.type == 0) ? frameY + frameH - h - 4 : 4;
			drawRoundedBox(x, y, w, h, 2);
			dialogueHeight = h - 12;
			setColor(255, 255, 255);
			// The first pass draws nothing and its result becomes maxScroll; the second draws the
			// text raised by curScroll and clipped to the box interior.
			maxScroll = drawText(curDialogue.text, 0, x + 6, 0, x + 6, 0, x + w - 6, 10000, mainFont, RE_DRAWTEXT_BIGFONT | RE_DRAWTEXT_NOTDRAW);
			drawText(curDialogue.text, 0, x + 6, y + 6 - curScroll, x + 6, y + 6, x + w - 6, y + 6 + dialogueHeight, mainFont, RE_DRAWTEXT_BIGFONT);
			if (gameState == 137) {
				y += mainFontH + 12;
				// Boxes are 12 pixels apart and start inputLength * 6 left of centre: 4 characters
				// on a 240-wide screen start at 96 and end by 143, centred on 120.
				x = screenWidth2 - inputLength * 6;
				for (int i = 0; i < inputLength; i++) {
					// itemSelection marks the character being edited with the selected style 3.
					drawRoundedBox(x + i * 12, y, 11, mainFontH + 6, i == itemSelection ? 3 : 2);
					setColor(255, 255, 82);
					drawString(textBuffer[i].ToString(), x + i * 12 + 6, y + 3, mainFont, 36);
				}
			}
		}

		/// <summary>
		/// Row of the item among the held items, counted in list order.
		/// </summary>
		private int getInventoryIndex(int item) {
			int row = 0;
			// Counts held items at list positions before this item's position; with identity maps
			// and items 0, 2 and 5 held, item 5 is on row 2.
			for (int i = 0; i < inventoryMap[item][1]; i++) {
				if (player.items[inventoryMap[i][0]].acquired) {
					row++;
				}
			}
			return row;
		}

		/// <summary>
		/// List position of the held item on the given row; numItems when there is none.
		/// </summary>
		private int getItemIndex(int row) {
			for (int i = 0; i < player.numItems; i++) {
				// row is only decremented at held items, so the function returns at the row-th
				// held item: row 1 of items 0, 2 and 5 gives 2.
				if (player.items[inventoryMap[i][0]].acquired && row-- == 0) {
					return i;
				}
			}
			return player.numItems;
		}

		private void drawItem(sbyte index, int x, int y) {
			// Items use 14 by 14 images counted from IMG_ITEMS.
			drawImage(IMG_ITEMS + player.items[index].imageIndex, x, y, 14, 14, 0, 0, 0);
		}

		private void changeWeapon(int k) {
			player.curWeapon = (sbyte)k;
			// The player's animation is reset to 0 so the new weapon shows at once.
			setAnim(player.unit, 0);
		}

		private void consumeMedKit() {
			// Heals 60, removes item 32 from the held items and reselects the current weapon's
			// item.
			adjustHealth(player.unit, 60);
			player.items[32].acquired = false;
			player.numHeldItems--;
			player.curItem = weaponIndex[player.curWeapon];
		}

		private void initFeedbackOnTile(int type, int tileX, int tileY, int xOffset, int height) {
			// Uses the first free slot of TOTAL_FEEDBACKS; when all are in use the effect is not
			// shown.
			for (int i = 0; i < TOTAL_FEEDBACKS; i++) {
				Feedback feedback = feedbacks[i];
				if (!feedback.inUse) {
					feedback.inUse = true;
					feedback.type = (sbyte)type;
					feedback.tileX = (sbyte)tileX;
					feedback.tileY = (sbyte)tileY;
					// An xOffset of 0 stands for the tile's centre, TILE_WIDTH / 2; any other
					// value is taken from the tile's left map position.
					feedback.x = (short)(getMapXFromTile(tileX, tileY) + (xOffset == 0 ? TILE_WIDTH / 2 : xOffset));
					feedback.y = (short)(getMapYFromTile(tileX, tileY) + TILE_HEIGHT / 2);
					feedback.z = (short)height;
					feedback.frame = 0;
					feedback.uAnim = 0;
					feedback.ignoreUpdate = true;
					return;
				}
			}
		}

		/// <summary>
		/// Fires a shot from the player: 4 a grenade to the target tile, 5 a flame burst into sector
		/// targetIndex. Start and end are tiles; dist is the flight time in ms.
		/// </summary>
		private void initProjectile(int type) {
			// Uses the first free projectile slot; when all are in use the shot is not fired.
			for (int i = 0; i < TOTAL_PROJECTILES; i++) {
				Projectile p = projectiles[i];
				if (!p.inUse) {
					p.inUse = true;
					p.type = (sbyte)type;
					p.fireTime = curTime;
					p.sx = player.unit.tileX;
					p.sy = player.unit.tileY;
					if (type == 4) {
						p.ex = (short)targetX;
						p.ey = (short)targetY;
					} else {
						// A flame ends at the third tile of its sector, the same tile drawUnderlay
						// marks last.
						p.ex = (short)(p.sx + flameCoords[targetIndex][2][0]);
						p.ey = (short)(p.sy + flameCoords[targetIndex][2][1]);
					}
					// 150 ms per tile of grid distance plus 150: from 3, 4 to 6, 2 the flight
					// takes 150 * (3 + 2) + 150 = 900 ms.
					p.dist = (short)(150 * (abs(p.ex - p.sx) + abs(p.ey - p.sy)) + 150);
					p.feedback.type = (sbyte)type;
					p.feedback.uAnim = 0;
					p.feedback.frame = 0;
					p.feedback.ignoreUpdate = true;
					// Places the projectile at its start before it is first drawn.
					updateProjectiles();
					return;
				}
			}
		}

		private void updateProjectiles() {
			for (int i = 0; i < TOTAL_PROJECTILES; i++) {
				Projectile p = projectiles[i];
				if (!p.inUse) {
					continue;
				}
				int t = (int)(curTime - p.fireTime);
				// On landing the slot is freed; only a grenade does damage, 40 to every live unit
				// within one tile either way, starting at 1 so unit 0, the player, is never hit.
				if (t >= p.dist) {
					p.inUse = false;
					if (p.type == 4) {
						initFeedbackOnTile(0, p.ex, p.ey, 16, 4);
						for (int j = 1; j < TOTAL_UNITS; j++) {
							if (unitList[j].inUse && abs(unitList[j].tileX - p.ex) <= 1 && abs(unitList[j].tileY - p.ey) <= 1) {
								adjustHealth(unitList[j], -40);
							}
						}
					}
					continue;
				}
				Feedback f = p.feedback;
				int x0 = getMapXFromTile(p.sx, p.sy);
				int y0 = getMapYFromTile(p.sx, p.sy);
				// Multiplying before dividing keeps the whole-number interpolation exact enough
				// for short flights.
				f.x = (short)(x0 + (getMapXFromTile(p.ex, p.ey) - x0) * t / p.dist + TILE_WIDTH / 2);
				f.y = (short)(y0 + (getMapYFromTile(p.ex, p.ey) - y0) * t / p.dist + TILE_HEIGHT / 2);
				// A grenade arcs: 10 + 96 * t * (d - t) / d² peaks at t = d / 2 with height 34;
				// for d = 900 and t = 450 this is 10 + 24 = 34. Flames stay at height 10.
				f.z = (short)(p.type == 4 ? 10 + 96 * t * (p.dist - t) / (p.dist * p.dist) : 10);
				// The tile position follows the same fraction of the flight as the drawn position.
				f.tileX = (sbyte)(p.sx + (p.ex - p.sx) * t / p.dist);
				f.tileY = (sbyte)(p.sy + (p.ey - p.sy) * t / p.dist);
			}
		}

		/// <summary>
		/// The knife lands: the aim bar position decides a miss, a weak or a full hit on the target.
		/// </summary>
		private void knifeHit() {
			Unit target = unitList[targetIndex];
			// The sweep picks a bar cell: length 10, maxScroll 200 and curScroll 130 give cell 6;
			// a sweep at or past the end, including when maxScroll is 0, is a miss.
			int hit = (curScroll >= maxScroll) ? 0 : unitAimBars[target.type][curScroll * unitInfo[target.type][1] / maxScroll];
			if (hit == 0) {
				initFeedbackOnTile(1, targetX, targetY, 18, 9);
			} else {
				// A value of 2 takes 15 health and any other nonzero value takes 5.
				adjustHealth(target, hit == 2 ? -15 : -5);
				initFeedbackOnTile(0, target.tileX, target.tileY, 18, 12);
			}
			gameState = GAMESTATE_FIGHT;
		}

		private void drawFeedback(int index) {
			Feedback f = feedbacks[index];
			// Effects grow 2 pixels per frame from 4, and types 13 and up start 4 pixels larger.
			int size = 4 + f.frame * 2 + (f.type >= 13 ? 4 : 0);
			int image = (f.type == 0) ? IMG_BLOOD : ((f.type == 1) ? IMG_SPRAY_NODE : IMG_FLASH);
			// Drawn centred on the map point and raised by z.
			drawImage(image, f.x - cameraX - size / 2, f.y - f.z - cameraY - size / 2, size, size, 0, 0, 0);
		}

		private void drawProjectile(int index) {
			Feedback f = projectiles[index].feedback;
			// A grenade is a fixed 5-pixel image; flames grow 2 pixels per frame from 8.
			int size = (f.type == 4) ? 5 : 8 + f.frame * 2;
			drawImage((f.type == 4) ? IMG_GIB : IMG_SPRAY, f.x - cameraX - size / 2, f.y - f.z - cameraY - size / 2, size, size, 0, 0, 0);
		}

		private void drawTileMark(int tileX, int tileY) {
			int x = getMapXFromTile(tileX, tileY) - cameraX;
			int y = getMapYFromTile(tileX, tileY) - cameraY;
			// Outlines the tile's diamond through the midpoints of its TILE_WIDTH by TILE_HEIGHT
			// box.
			drawLine(x + TILE_WIDTH / 2, y, x + TILE_WIDTH, y + TILE_HEIGHT / 2);
			drawLine(x + TILE_WIDTH, y + TILE_HEIGHT / 2, x + TILE_WIDTH / 2, y + TILE_HEIGHT);
			drawLine(x + TILE_WIDTH / 2, y + TILE_HEIGHT, x, y + TILE_HEIGHT / 2);
			drawLine(x, y + TILE_HEIGHT / 2, x + TILE_WIDTH / 2, y);
		}

		/// <summary>
		/// The target cursor while aiming: the target tile, or the tiles of the flame's sector.
		/// </summary>
		private void drawUnderlay() {
			if (gameState != 901) {
				return;
			}
			setColor(255, 40, 40);
			// Weapon 5 marks the three tiles of the selected flame sector around the player; every
			// other weapon marks the single target tile.
			if (player.curWeapon == 5) {
				for (int j = 0; j < 3; j++) {
					drawTileMark(player.unit.tileX + flameCoords[targetIndex][j][0], player.unit.tileY + flameCoords[targetIndex][j][1]);
				}
			} else {
				drawTileMark(targetX, targetY);
			}
		}

		/// <summary>
		/// The aim bar of states 646 and 647: the target's cells (grey miss, yellow weak, red full)
		/// and the sweep position.
		/// </summary>
		private void drawOverlay() {
			if (gameState != 646 && gameState != 647) {
				return;
			}
			sbyte type = unitList[targetIndex].type;
			int length = unitInfo[type][1];
			// A 240-wide frame and length 10 give cells of 22 pixels, a 220-pixel bar and a left
			// edge at 10.
			int cell = (frameW - 20) / length;
			int x = (frameW - cell * length) / 2;
			int y = frameY + 8;
			int[] colors = { 0x606060, 0xe0c020, 0xe02020 };
			// Skipped frames redraw only the bar, so its background is cleared first.
			setColor(0, 0, 0);
			fillRect(x - 3, y - 4, cell * length + 6, 16);
			for (int i = 0; i < length; i++) {
				// Bar values 0, 1 and 2 index the colour table.
				setColorInt(colors[unitAimBars[type][i]]);
				fillRect(x + i * cell, y, cell - 1, 8);
			}
			setColor(255, 255, 255);
			// The sweep mark uses the same curScroll / maxScroll fraction as knifeHit, and long
			// arithmetic keeps the product from overflowing.
			int pos = x + (int)((long)min(curScroll, maxScroll) * cell * length / maxScroll);
			fillRect(pos - 1, y - 3, 2, 14);
		}
	}
}
