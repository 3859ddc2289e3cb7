/*
 * Turns each frame's key presses into changes of the shared game state, and draws the inventory
 * screen and the world. checkGameState dispatches on curLoop and then on gameState, moving between
 * numbered states such as the inventory list (130), a scrolling dialogue (131), character entry
 * (137), free movement and fighting, aiming (901), and an aim gauge (646, then 647). gameLoop
 * reads the same gameState to choose between inventoryLoop, a world simulation step, and
 * checkSkipFrame, which can redraw only the overlay or the dialogue. curScroll, maxScroll,
 * itemSelection, targetX, targetY, targetIndex and lastAnimTime are shared by these states and
 * mean different things in each, so a state change usually resets them.
 */
using System.Windows.Forms;

namespace ResidentEvilWindowsMobile {
	public partial class ResidentEvilWM : Form {
		/// <summary>
		/// Returns true only when checkPauseState reports true, or when the call starts a new game,
		/// loads data, exits the app, or leaves the title for the menu; every other path returns
		/// false, and nothing is handled while paused.
		/// </summary>
		private bool checkGameState() {
			// Five keys count as select and key 20 as back for every state below.
			bool selectPressed = isKeyPressed(13) || isKeyPressed(18) || isKeyPressed(AVK_SOFT2) || isKeyPressed(2) || isKeyPressed(4);
			bool backPressed = isKeyPressed(20);
			if (checkPauseState()) {
				return true;
			}

			if (paused) {
				return false;
			}

			int dx = 0;
			int dy = 0;
			switch (curLoop) {
			case RE_LOOP_INTRO:
				// Animations 3 and 4 lock out all in-game input, including the inventory and
				// dialogue states.
				if (player.unit.anim == 3 || player.unit.anim == 4) {
					return false;
				}

				switch (gameState) {
				case 130:
					if (selectPressed) {
						// Item type 4 opens the item's script as a dialogue. Any other row becomes
						// the held item, equips the weapon whose weaponIndex entry matches it, if
						// there is one, and leaves the list through refreshZone.
						if (player.items[inventoryMap[itemSelection][0]].type == 4) {
							startDialogue(1, 0, itemScript, player.items[inventoryMap[itemSelection][0]].scriptIndex);
						} else {
							player.curItem = inventoryMap[itemSelection][0];
							for (int k = 0; k < TOTAL_AMMO_TYPES; k++) {
								if (player.curItem == weaponIndex[k]) {
									changeWeapon(k);
								}
							}

							refreshZone();
						}
					}

					if (backPressed || isKeyPressed(1)) {
						refreshZone();
					}

					if (isKeyPressed(5)) {
						itemSelection = 0;
						curScroll = 0;
					}

					if (isKeyPressed(3)) {
						// Steps back one row at a time, wrapping from row 0 to the last row, until
						// it lands on an acquired item; unacquired rows are skipped entirely.
						do {
							itemSelection--;
							if (itemSelection < 0) {
								itemSelection = player.numItems - 1;
							}
						} while (!player.items[inventoryMap[itemSelection][0]].acquired);

						int inventoryIndex = getInventoryIndex(inventoryMap[itemSelection][0]);
						// Keeps the selection on screen, with maxScroll holding the visible row
						// count: curScroll is pulled down to the item, or up so the item is the
						// last visible row. Example: maxScroll 5, curScroll 0 and an item at
						// inventory index 7 give min 0, then max(0, 3) = 3, so indexes 3 to 7 are
						// shown.
						curScroll = min(curScroll, inventoryIndex);
						curScroll = max(curScroll, inventoryIndex - maxScroll + 1);
					}

					if (isKeyPressed(6)) {
						do {
							itemSelection++;
							if (itemSelection >= player.numItems) {
								itemSelection = 0;
							}
						} while (!player.items[inventoryMap[itemSelection][0]].acquired);

						int inventoryIndex = getInventoryIndex(inventoryMap[itemSelection][0]);
						curScroll = min(curScroll, inventoryIndex);
						curScroll = max(curScroll, inventoryIndex - maxScroll + 1);
					}

					if (isKeyPressed(8)) {
						// Page up moves back over maxScroll acquired items. Running past row 0 on
						// the first step wraps to the last acquired item by pushing skipped above
						// maxScroll. Running past it later returns to row 0 with skipped equal to
						// maxScroll, which turns the inner loop forward so it stops on the first
						// acquired item. Example: maxScroll 4, all acquired, selection 2: rows 1
						// and 0 are taken, the third step hits -1, goes back to 0, and the outer
						// loop ends there.
						int skipped = 0;
						while (skipped < maxScroll) {
							do {
								if (skipped != maxScroll) {
									itemSelection--;
								} else {
									itemSelection++;
								}

								if (itemSelection < 0) {
									if (skipped == 0) {
										itemSelection = player.numItems - 1;
										skipped = maxScroll + 1;
									} else {
										itemSelection++;
										skipped = maxScroll;
									}
								}
							} while (!player.items[inventoryMap[itemSelection][0]].acquired);

							skipped++;
						}

						int inventoryIndex = getInventoryIndex(inventoryMap[itemSelection][0]);
						curScroll = min(curScroll, inventoryIndex);
						curScroll = max(curScroll, inventoryIndex - maxScroll + 1);
					}

					if (isKeyPressed(10)) {
						// Page down mirrors page up: running off the end on the first step wraps
						// to row 0, and running off it later steps back to the last acquired item.
						int skipped = 0;
						while (skipped < maxScroll) {
							do {
								if (skipped != maxScroll) {
									itemSelection++;
								} else {
									itemSelection--;
								}

								if (itemSelection >= player.numItems) {
									if (skipped == 0) {
										itemSelection = 0;
										skipped = maxScroll + 1;
									} else {
										itemSelection--;
										skipped = maxScroll;
									}
								}
							} while (!player.items[inventoryMap[itemSelection][0]].acquired);

							skipped++;
						}

						int inventoryIndex = getInventoryIndex(inventoryMap[itemSelection][0]);
						curScroll = min(curScroll, inventoryIndex);
						curScroll = max(curScroll, inventoryIndex - maxScroll + 1);
					}
					break;
				case 131:
					// The dialogue scrolls in steps of 4. Its bottom is maxScroll minus
					// dialogueHeight, held at 0 when the text fits. Example: maxScroll 100 and
					// dialogueHeight 40 give a bottom of 60.
					if (isKeyPressed(3)) {
						curScroll = max(curScroll - 4, 0);
					} else if (isKeyPressed(6)) {
						curScroll = min(curScroll + 4, max(maxScroll - dialogueHeight, 0));
					} else if (selectPressed) {
						// The first select jumps to the bottom, and only a select at the bottom
						// closes. Dialogue type 1 returns to the inventory at the item's row, and
						// maxScroll 0 makes inventoryLoop recount its visible rows; other types
						// leave through refreshZone.
						if (curScroll < max(maxScroll - dialogueHeight, 0)) {
							curScroll = max(maxScroll - dialogueHeight, 0);
						} else if (curDialogue.type == 1) {
							gameState = 130;
							curScroll = getInventoryIndex(inventoryMap[itemSelection][0]);
							maxScroll = 0;
						} else {
							refreshZone();
						}
					} else if (isKeyPressed(8)) {
						// Page keys move by dialogueHeight less 10, so 10 units of the previous
						// view stay visible.
						curScroll = max(curScroll - dialogueHeight + 10, 0);
					} else if (isKeyPressed(10)) {
						curScroll = min(curScroll + dialogueHeight - 10, max(maxScroll - dialogueHeight, 0));
					}
					break;
				case 137:
					if (isKeyPressed(3)) {
						// Each character of textBuffer cycles through A to Z and 0 to 9 as one
						// ring: key 6 goes from Z to 0 and from 9 to A, and key 3 goes the other
						// way. A character outside both ranges is simply incremented or
						// decremented.
						if (textBuffer[itemSelection] == 'A') {
							textBuffer[itemSelection] = '9';
						} else if (textBuffer[itemSelection] == '0') {
							textBuffer[itemSelection] = 'Z';
						} else {
							textBuffer[itemSelection]--;
						}
					} else if (isKeyPressed(6)) {
						if (textBuffer[itemSelection] == 'Z') {
							textBuffer[itemSelection] = '0';
						} else if (textBuffer[itemSelection] == '9') {
							textBuffer[itemSelection] = 'A';
						} else {
							textBuffer[itemSelection]++;
						}
					} else if (isKeyPressed(5)) {
						// Keys 5 and 7 move the edit cursor, clamped to 0 and inputLength - 1.
						// Select ends entry and returns to GAMESTATE_SEARCH.
						itemSelection = max(itemSelection - 1, 0);
					} else if (isKeyPressed(7)) {
						itemSelection = min(itemSelection + 1, inputLength - 1);
					} else if (selectPressed) {
						gameState = GAMESTATE_SEARCH;
					}
					break;
				default:
					switch (gameState) {
					case GAMESTATE_SEARCH:
						// While specialEventStatus is 0 or 1, all movement input is ignored.
						if (specialEventStatus == 0 || specialEventStatus == 1) {
							return false;
						}

						if (isKeyPressed(5)) {
							// When modifyPlayer returns false, the turn is only requested through
							// a flag. Otherwise the facing changes at once by 2, half of the
							// turn-around that key 6 makes, and the animation resets to 0.
							if (!modifyPlayer()) {
								player.turnLeft = true;
							} else {
								setDir(player.unit, player.unit.dir + 2);
								setAnim(player.unit, 0);
							}
						} else if (isKeyPressed(7)) {
							if (!modifyPlayer()) {
								player.turnRight = true;
							} else {
								setDir(player.unit, player.unit.dir - 2);
								setAnim(player.unit, 0);
							}
						} else if (isKeyPressed(3)) {
							// Forward starts walking animation 1 unless the unit is already in 1,
							// 12 or 13; holding the key after that only refreshes lastMoveTime.
							if (player.unit.anim != 1 && player.unit.anim != 12 && player.unit.anim != 13) {
								setAnim(player.unit, 1);
							} else {
								player.unit.lastMoveTime = curTime;
							}
						} else if (isKeyPressed(6)) {
							if (!modifyPlayer()) {
								player.turnAround = true;
							} else {
								setDir(player.unit, player.unit.dir + 4);
								setAnim(player.unit, 0);
							}
						} else if (selectPressed) {
							searchAdjacentObject();
							setAnim(player.unit, 0);
						} else if (isKeyPressed(1)) {
							// Key 1 opens the inventory, except in runMode, which shows dialogue
							// 9623 instead. itemSelection is read from column 1 of inventoryMap
							// indexed by the held item, the reverse of column 0, which is indexed
							// by row. maxScroll 0 makes inventoryLoop recount its rows.
							if (!runMode) {
								gameState = 130;
								itemSelection = inventoryMap[player.curItem][1];
								curScroll = getInventoryIndex(player.curItem);
								maxScroll = 0;
								lastAdjustTime = curTime;
							} else {
								startDialogue(0, 0, 9623, 0);
							}
						}
						break;
					case GAMESTATE_FIGHT:
						if (specialEventStatus == 0 || specialEventStatus == 1) {
							return false;
						}

						if (isKeyPressed(5)) {
							if (!modifyPlayer()) {
								player.turnLeft = true;
							} else {
								setDir(player.unit, player.unit.dir + 2);
								setAnim(player.unit, 0);
							}
						} else if (isKeyPressed(7)) {
							if (!modifyPlayer()) {
								player.turnRight = true;
							} else {
								setDir(player.unit, player.unit.dir - 2);
								setAnim(player.unit, 0);
							}
						} else if (isKeyPressed(3)) {
							if (player.unit.anim != 1 && player.unit.anim != 12 && player.unit.anim != 13) {
								setAnim(player.unit, 1);
							} else {
								player.unit.lastMoveTime = curTime;
							}
						} else if (isKeyPressed(6)) {
							if (!modifyPlayer()) {
								player.turnAround = true;
							} else {
								setDir(player.unit, player.unit.dir + 4);
								setAnim(player.unit, 0);
							}
						} else if (selectPressed) {
							// Select is refused with dialogue 9563 while an in-use npcSpider of
							// type 7 is present and the weapon is not 4, 5 or 6. Holding item 32
							// uses a med kit in place of an attack.
							if (npcSpider != null && npcSpider.inUse && npcSpider.type == 7 && player.curWeapon != 5 && player.curWeapon != 4 && player.curWeapon != 6) {
								startDialogue(0, 0, 9563, 0);
							} else if (player.curItem == 32) {
								consumeMedKit();
							} else {
								switch (player.curWeapon) {
								case 0:
									// Weapon 0 strikes the tile next to the player for the
									// straight facings 1 (+x), 7 (+y), 5 (-x) and 3 (-y); diagonal
									// facings test the player's own tile. A unit there opens the
									// aim gauge: state 646 with curScroll 0, an end of 65536, and
									// lastAnimTime 0 marking the gauge as running.
									targetX = player.unit.tileX;
									targetY = player.unit.tileY;
									if (player.unit.dir == 1) {
										targetX++;
									} else if (player.unit.dir == 7) {
										targetY++;
									} else if (player.unit.dir == 5) {
										targetX--;
									} else if (player.unit.dir == 3) {
										targetY--;
									}

									targetIndex = getUnitAtTile(targetX, targetY);
									if (targetIndex > 0) {
										gameState = 646;
										lastAnimTime = 0L;
										curScroll = 0;
										maxScroll = 65536;
									} else {
										setAnim(player.unit, 7);
									}
									break;
								// Weapon 5 aims by one of 16 sectors; facing 1, 7, 5, 3 maps to
								// sectors 0, 4, 8, 12, and a diagonal facing to the sector between.
								case 5:
									if (player.ammo[player.curWeapon] > 0) {
										if (player.unit.dir == 1) {
											targetIndex = 0;
										} else if (player.unit.dir == 7) {
											targetIndex = 4;
										} else if (player.unit.dir == 5) {
											targetIndex = 8;
										} else if (player.unit.dir == 3) {
											targetIndex = 12;
										} else {
											// Example: facing 0 gives (18 - 0) % 16 = 2, between
											// sectors 0 and 4; facing 6 gives 6, between sectors 4
											// and 8.
											targetIndex = (18 - 2 * player.unit.dir) % 16;
										}

										gameState = 901;
										lastAnimTime = curTime;
									}
									break;
								default:
									// Other weapons need ammo, and without it select does nothing.
									// The cursor starts one tile from the player in the facing
									// direction, but only if that tile is on the map and in
									// curZone; otherwise it starts on the player. Facings 4, 0, 2
									// and 6 are the diagonals -x-y, +x+y, +x-y and -x+y.
									if (player.ammo[player.curWeapon] > 0) {
										targetX = player.unit.tileX;
										targetY = player.unit.tileY;
										if (player.unit.dir == 5 && targetX - 1 >= 0 && zoneData[targetX - 1][targetY] == curZone) {
											targetX--;
										}

										if (player.unit.dir == 1 && targetX + 1 < mapWidth && zoneData[targetX + 1][targetY] == curZone) {
											targetX++;
										}

										if (player.unit.dir == 3 && targetY - 1 >= 0 && zoneData[targetX][targetY - 1] == curZone) {
											targetY--;
										}

										if (player.unit.dir == 7 && targetY + 1 < mapHeight && zoneData[targetX][targetY + 1] == curZone) {
											targetY++;
										}

										if (player.unit.dir == 4 && targetX - 1 >= 0 && targetY - 1 >= 0 && zoneData[targetX - 1][targetY - 1] == curZone) {
											targetX--;
											targetY--;
										}

										if (player.unit.dir == 0 && targetX + 1 < mapWidth && targetY + 1 < mapHeight && zoneData[targetX + 1][targetY + 1] == curZone) {
											targetX++;
											targetY++;
										}

										if (player.unit.dir == 2 && targetX + 1 < mapWidth && targetY - 1 >= 0 && zoneData[targetX + 1][targetY - 1] == curZone) {
											targetX++;
											targetY--;
										}

										if (player.unit.dir == 6 && targetX - 1 >= 0 && targetY + 1 < mapHeight && zoneData[targetX - 1][targetY + 1] == curZone) {
											targetX--;
											targetY++;
										}

										gameState = 901;
										lastAnimTime = curTime;
									}
									break;
								}
							}
						} else if (isKeyPressed(1)) {
							// Unlike the search state, this state opens the inventory regardless
							// of runMode.
							gameState = 130;
							itemSelection = inventoryMap[player.curItem][1];
							curScroll = getInventoryIndex(player.curItem);
							maxScroll = 0;
							lastAdjustTime = curTime;
						}
						break;
					case 901:
						// Aiming handles weapons 1 to 5 only. Any other weapon leaves dx and dy at
						// 0, which faces the player in direction 0 below.
						switch (player.curWeapon) {
						case 1:
						case 2:
						case 3:
							// The cursor moves one tile per press and never leaves the map or
							// curZone.
							if (isKeyPressed(5)) {
								if (targetX - 1 >= 0 && zoneData[targetX - 1][targetY] == curZone) {
									targetX--;
								}
							} else if (isKeyPressed(7)) {
								if (targetX + 1 < mapWidth && zoneData[targetX + 1][targetY] == curZone) {
									targetX++;
								}
							} else if (isKeyPressed(3)) {
								if (targetY - 1 >= 0 && zoneData[targetX][targetY - 1] == curZone) {
									targetY--;
								}
							} else if (isKeyPressed(6)) {
								if (targetY + 1 < mapHeight && zoneData[targetX][targetY + 1] == curZone) {
									targetY++;
								}
							} else if (selectPressed) {
								// A unit under the cursor opens the aim gauge, and the round is
								// spent when the gauge resolves. An empty tile is a miss that
								// spends one round at once and shows impact feedback there, plus a
								// muzzle effect chosen by the facing: 13 + dir for weapon 3, 5 +
								// dir otherwise.
								targetIndex = getUnitAtTile(targetX, targetY);
								if (targetIndex > 0) {
									gameState = 646;
									lastAnimTime = 0L;
									curScroll = 0;
									maxScroll = 65536;
								} else {
									initFeedbackOnTile(1, targetX, targetY, 18, 9);
									if (player.curWeapon == 3) {
										initFeedbackOnTile(13 + player.unit.dir, player.unit.tileX, player.unit.tileY, 0, 0);
									} else {
										initFeedbackOnTile(5 + player.unit.dir, player.unit.tileX, player.unit.tileY, 0, 0);
									}

									setAnim(player.unit, 5);
									player.ammo[player.curWeapon]--;
									gameState = GAMESTATE_FIGHT;
								}
							}

							// dx and dy point from the player to the cursor and choose the facing
							// below.
							dx = targetX - player.unit.tileX;
							dy = targetY - player.unit.tileY;
							break;
						case 5:
							if (isKeyPressed(5)) {
								// Keys 5 and 7 rotate the flame by one sector; keys 3 and 6 both
								// flip it by 8 sectors, half the ring. Adding 16 before the modulo
								// keeps the result non-negative, so sector 0 turned left becomes
								// 15.
								targetIndex = (targetIndex + 16 - 1) % 16;
							} else if (isKeyPressed(7)) {
								targetIndex = (targetIndex + 16 + 1) % 16;
							} else if (isKeyPressed(3)) {
								targetIndex = (targetIndex + 8) % 16;
							} else if (isKeyPressed(6)) {
								targetIndex = (targetIndex + 8) % 16;
							} else if (selectPressed) {
								gameState = GAMESTATE_FIGHT;
								return false;
							}

							// A burst fires only when more than 50 ms have passed since the last
							// one. Ammo drops by one for every 10 bursts, so one unit lasts at
							// least 500 ms of firing. Reaching zero ends the attack.
							if (curTime - lastAnimTime > 50) {
								if (player.ammo[player.curWeapon] <= 0) {
									gameState = GAMESTATE_FIGHT;
									return false;
								}

								initProjectile(5);
								lastAnimTime = curTime;
								flameCount++;
								if (flameCount >= 10) {
									player.ammo[player.curWeapon]--;
									flameCount = 0;
								}

								// Each burst deals 1 damage to a unit on each of the three tiles
								// offset by flameCoords for the sector. A zero offset, which is
								// the player's own tile, is skipped.
								for (int j = 0; j < 3; j++) {
									if (flameCoords[targetIndex][j][0] != 0 || flameCoords[targetIndex][j][1] != 0) {
										int unitAtTile = getUnitAtTile(player.unit.tileX + flameCoords[targetIndex][j][0], player.unit.tileY + flameCoords[targetIndex][j][1]);
										if (unitAtTile > 0) {
											adjustHealth(unitList[unitAtTile], -1);
										}
									}
								}
							}

							// The third offset of the sector sets the facing.
							dx = flameCoords[targetIndex][2][0];
							dy = flameCoords[targetIndex][2][1];
							break;
						case 4:
							if (isKeyPressed(5)) {
								if (targetX - 1 >= 0 && zoneData[targetX - 1][targetY] == curZone) {
									targetX--;
								}
							} else if (isKeyPressed(7)) {
								if (targetX + 1 < mapWidth && zoneData[targetX + 1][targetY] == curZone) {
									targetX++;
								}
							} else if (isKeyPressed(3)) {
								if (targetY - 1 >= 0 && zoneData[targetX][targetY - 1] == curZone) {
									targetY--;
								}
							} else if (isKeyPressed(6)) {
								if (targetY + 1 < mapHeight && zoneData[targetX][targetY + 1] == curZone) {
									targetY++;
								}
							} else if (selectPressed) {
								// Weapon 4 fires its projectile straight away, with no aim gauge.
								initProjectile(4);
								player.ammo[player.curWeapon]--;
								initFeedbackOnTile(13 + player.unit.dir, player.unit.tileX, player.unit.tileY, 0, 0);
								setAnim(player.unit, 5);
								gameState = GAMESTATE_FIGHT;
							}

							dx = targetX - player.unit.tileX;
							dy = targetY - player.unit.tileY;
							break;
						}

						// The facing comes from dx and dy. If |dy| is at most half of |dx|, the
						// facing is horizontal (1 or 5); if |dy| is up to twice |dx|, it is
						// diagonal; steeper vectors are vertical (7 or 3); a zero vector gives 0.
						// Example: dx 3, dy 1 gives 1; dx 2, dy 3 gives the diagonal 0; dx 1, dy 3
						// gives 7.
						if (dx == 0 && dy == 0) {
							setDir(player.unit, 0);
						} else if (abs(dy) * 2 <= abs(dx)) {
							if (dx > 0) {
								setDir(player.unit, 1);
							} else {
								setDir(player.unit, 5);
							}
						} else if (abs(dy) <= abs(dx) * 2) {
							if (dx > 0 && dy > 0) {
								setDir(player.unit, 0);
							} else if (dx > 0) {
								setDir(player.unit, 2);
							} else if (dy > 0) {
								setDir(player.unit, 6);
							} else {
								setDir(player.unit, 4);
							}
						} else if (dy > 0) {
							setDir(player.unit, 7);
						} else {
							setDir(player.unit, 3);
						}
						break;
					case 646:
						// For weapons 0 to 3, select freezes the gauge by moving to 647 with a
						// non-zero lastAnimTime, which also stops the advance below in this same
						// call.
						if (selectPressed) {
							switch (player.curWeapon) {
							case 0:
							case 1:
							case 2:
							case 3:
								lastAnimTime = curTime;
								gameState = 647;
								break;
							}
						}

						// A gauge that reaches its end is clamped there and resolves on its own.
						// Otherwise it grows by getAdjustedSpeed(4096, 1) per call, but only while
						// lastAnimTime is still 0; a step of exactly 4096 would fill 65536 in 16
						// calls.
						if (curScroll >= maxScroll) {
							lastAnimTime = curTime;
							gameState = 647;
							curScroll = maxScroll;
						} else if (lastAnimTime == 0L) {
							curScroll += getAdjustedSpeed(4096, 1);
						}
						break;
					case 647:
						// After a 600 ms hold, weapon 0 goes to animation 7 and state 904; other
						// weapons score the shot once.
						if (curTime - lastAnimTime > 600) {
							switch (player.curWeapon) {
							case 0:
								setAnim(player.unit, 7);
								gameState = 904;
								break;
							default:
								// The gauge position picks one of unitInfo[type][1] segments, and
								// unitAimBars maps that segment to 2 for a full hit, 0 for a miss,
								// and any other value for a graze. A gauge at or past its end
								// always misses. Example: 4 segments and curScroll 16384 out of
								// 65536 select segment 1.
								if (curScroll < 0 || curScroll >= maxScroll) {
									dx = 0;
								} else {
									dx = curScroll * unitInfo[unitList[targetIndex].type][1] / maxScroll;
									dx = unitAimBars[unitList[targetIndex].type][dx];
								}

								// A full hit deals 10, 30 or 20 for weapons 1, 2 and 3; a graze
								// deals 3, 9 or 6, plus a further 1.
								if (dx == 2) {
									if (player.curWeapon == 1) {
										adjustHealth(unitList[targetIndex], -10);
									} else if (player.curWeapon == 2) {
										adjustHealth(unitList[targetIndex], -30);
									} else if (player.curWeapon == 3) {
										adjustHealth(unitList[targetIndex], -20);
									}

									// dy falls from 18 by 9 per segment reached and places the hit
									// feedback: the same 4 segments and 16384 give 18 - 9 = 9.
									dy = 18 - curScroll * unitInfo[unitList[targetIndex].type][1] * 9 / maxScroll;
									initFeedbackOnTile(0, unitList[targetIndex].tileX, unitList[targetIndex].tileY, 18, dy);
								} else if (dx == 0) {
									initFeedbackOnTile(1, targetX, targetY, 18, 9);
								} else {
									if (player.curWeapon == 1) {
										adjustHealth(unitList[targetIndex], -3);
									} else if (player.curWeapon == 2) {
										adjustHealth(unitList[targetIndex], -9);
									} else if (player.curWeapon == 3) {
										adjustHealth(unitList[targetIndex], -6);
									}

									adjustHealth(unitList[targetIndex], -1);
									dy = 18 - curScroll * unitInfo[unitList[targetIndex].type][1] * 9 / maxScroll;
									initFeedbackOnTile(0, unitList[targetIndex].tileX, unitList[targetIndex].tileY, 18, dy);
								}

								if (player.curWeapon == 3) {
									initFeedbackOnTile(13 + player.unit.dir, player.unit.tileX, player.unit.tileY, 0, 0);
								} else {
									initFeedbackOnTile(5 + player.unit.dir, player.unit.tileX, player.unit.tileY, 0, 0);
								}

								setAnim(player.unit, 5);
								// Every resolved shot, hit or miss, spends one round and returns
								// to GAMESTATE_FIGHT.
								player.ammo[player.curWeapon]--;
								gameState = GAMESTATE_FIGHT;
								break;
							}
						}
						break;
					}
					break;
				}

				break;
			case RE_LOOP_MENU: {
				if (isKeyPressed(6)) {
					// A one-option menu is a scrolling text page: keys 3 and 6 scroll by 4, and
					// keys 8 and 10 by menuHeight less 10. Menus with more options move the
					// selection, wrapping at both ends, and shift menuTop so the selection stays
					// in the window of menuHeight rows.
					if (menus[curMenu].numOptions == 1) {
						curScroll = min(curScroll + 4, maxScroll - menus[curMenu].menuHeight);
					} else {
						menus[curMenu].menuSelection++;
						if (menus[curMenu].menuSelection >= menus[curMenu].numOptions) {
							menus[curMenu].menuSelection = 0;
							menus[curMenu].menuTop = 0;
						} else if (menus[curMenu].menuSelection >= menus[curMenu].menuTop + menus[curMenu].menuHeight) {
							menus[curMenu].menuTop++;
						}
					}
				} else if (isKeyPressed(3)) {
					if (menus[curMenu].numOptions == 1) {
						curScroll = max(curScroll - 4, 0);
					} else {
						menus[curMenu].menuSelection--;
						if (menus[curMenu].menuSelection < 0) {
							// Wrapping upward puts the last option at the bottom of the window.
							// Example: 7 options and a height of 5 give menuTop 2.
							menus[curMenu].menuSelection = (sbyte)(menus[curMenu].numOptions - 1);
							menus[curMenu].menuTop = (sbyte)max(menus[curMenu].numOptions - menus[curMenu].menuHeight, 0);
						} else if (menus[curMenu].menuSelection < menus[curMenu].menuTop) {
							menus[curMenu].menuTop--;
						}
					}
				} else if (isKeyPressed(8)) {
					if (menus[curMenu].numOptions == 1) {
						curScroll = max(curScroll - menus[curMenu].menuHeight + 10, 0);
					}
				} else if (isKeyPressed(10) && menus[curMenu].numOptions == 1) {
					curScroll = min(curScroll + menus[curMenu].menuHeight - 10, maxScroll - menus[curMenu].menuHeight);
				}

				itemSelection = menus[curMenu].menuSelection;
				// Options with values cycle curValue forward with key 7 or select and backward
				// with key 5, wrapping at both ends; each change is saved at once.
				if (menus[curMenu].numOptions > 0 && menus[curMenu].options[itemSelection].numValues != 0) {
					if (isKeyPressed(7) || selectPressed) {
						menus[curMenu].options[itemSelection].curValue++;
						if (menus[curMenu].options[itemSelection].curValue >= menus[curMenu].options[itemSelection].numValues) {
							menus[curMenu].options[itemSelection].curValue = 0;
						}

						saveResidentEvilOptions();
					} else if (isKeyPressed(5)) {
						menus[curMenu].options[itemSelection].curValue--;
						if (menus[curMenu].options[itemSelection].curValue < 0) {
							menus[curMenu].options[itemSelection].curValue = (sbyte)(menus[curMenu].options[itemSelection].numValues - 1);
						}

						saveResidentEvilOptions();
					}
				}

				// Back follows the last option's nextMenu, which acts as the parent menu. The
				// value 12 means no destination, both here and in the select check below.
				if (backPressed && menus[curMenu].options[menus[curMenu].numOptions - 1].nextMenu != 12) {
					curMenu = menus[curMenu].options[menus[curMenu].numOptions - 1].nextMenu;
					curScroll = 0;
					return false;
				}

				// On select, a one-option menu always follows its only option.
				if (selectPressed) {
					if (menus[curMenu].numOptions == 1) {
						curMenu = menus[curMenu].options[0].nextMenu;
						return false;
					}

					if (menus[curMenu].options[itemSelection].nextMenu != 12) {
						curMenu = menus[curMenu].options[itemSelection].nextMenu;
						curScroll = 0;
						return false;
					}
				}

				// Main menu actions run only when the chosen option had no nextMenu: entry 0
				// starts a new game, entry 1 loads saved data or shows pause prompt 8 when none
				// exists, and entry 5 exits. Back exits here only when the last option's nextMenu
				// is 12.
				switch (curMenu) {
				case 0:
					if (selectPressed) {
						switch (menus[curMenu].menuSelection) {
						case 0:
							startNewGame();
							return true;
						case 1:
							if (isGameDataEmpty()) {
								pauseGame();
								pausePrompt = 8;
							} else {
								loadResidentEvilData();
							}
							return true;
						case 5:
							exitApp(true);
							return true;
						}
					}

					if (backPressed) {
						exitApp(true);
						return true;
					}
					break;
				}

				break;
			}
			case RE_LOOP_TITLE:
				if (backPressed) {
					exitApp(true);
					return true;
				}

				// The title gives way to the menu on select, or after 5000 ms measured from
				// lastAnimTime.
				if (selectPressed || curTime - lastAnimTime > 5000) {
					initLoop(RE_LOOP_MENU, GAMESTATE_MENU);
					return true;
				}
				break;
			}

			return false;
		}

		/// <summary>
		/// Draws the inventory screen: a header bar with the title, a list of acquired items, a
		/// scrollbar, and a footer four text lines tall that shows the selected item's heading. A
		/// maxScroll of 0, as set by the states that open this screen, triggers a count of the rows
		/// that fit, and curScroll is then clamped to the range 0 to numHeldItems - maxScroll.
		/// Example: a list height of 200 with 16-pixel boxes gives rows of 24 and 8 visible rows.
		/// </summary>
		private void inventoryLoop() {
			int y = 20;
			setColor(83, 71, 65);
			fillRect(0, 0, screenWidth, y);
			setColor(115, 99, 87);
			drawLine(0, y, screenWidth, y);
			y++;
			setColor(153, 134, 117);
			drawLine(0, y, screenWidth, y);
			drawImage(4, 0, 0, 40, 20, 0, 0, 0);
			drawImage(4, screenWidth - 40, 0, 40, 20, 40, 0, 0);
			y++;
			setColor(255, 255, 82);
			drawString("Inventory", screenWidth2, 4, mainFont, 36);
			setColor(0, 0, 0);
			fillRect(0, y, screenWidth, screenHeight - y);
			int footerHeight = (mainFontH + 4) * 4;
			int footerTop = screenHeight - footerHeight;
			int listTop = y + 4;
			int listHeight = footerTop - listTop - 4;
			y = listTop;
			int boxHeight;
			if (screenSize == 0) {
				boxHeight = 16;
			} else {
				boxHeight = 14;
			}

			int rowHeight = boxHeight + 4 + 4;
			if (maxScroll == 0) {
				maxScroll = listHeight / rowHeight;
				curScroll = max(0, min(curScroll, player.numHeldItems - maxScroll));
			}

			// Drawing starts from the row that getItemIndex gives for curScroll and stops at the
			// first row that would overflow the list; unacquired rows take no space.
			int itemIndex = getItemIndex(curScroll);
			while (itemIndex < player.numItems) {
				int index = inventoryMap[itemIndex][0];
				if (y + rowHeight > listTop + listHeight) {
					break;
				}

				if (player.items[index].acquired) {
					y += 2;
					int boxStyle;
					// Box style 5 marks the selected held item, 3 the selection, 4 the held item,
					// and 2 the rest.
					if (itemIndex == itemSelection && index == player.curItem) {
						boxStyle = 5;
					} else if (itemIndex == itemSelection) {
						boxStyle = 3;
					} else if (index == player.curItem) {
						boxStyle = 4;
					} else {
						boxStyle = 2;
					}

					if (itemIndex == itemSelection) {
						setColor(6, 78, 83);
						drawRect(3, y - 4, screenWidth - 20, boxHeight + 8);
						setColor(5, 55, 58);
						fillRect(4, y - 3, screenWidth - 22, boxHeight + 6);
					}

					// Screen size 0 narrows the name box to leave room for an item icon on the
					// right.
					if (screenSize == 0) {
						drawRoundedBox(8, y, screenWidth - 52, boxHeight, boxStyle);
						setColor(255, 255, 255);
						drawString(new string(player.items[index].name), screenWidth2 - 18, y + boxHeight / 2 - mainFontH / 2, mainFont, 36);
						drawRoundedBox(screenWidth - 38, y, 16, boxHeight, boxStyle);
						drawItem((sbyte)index, screenWidth - 37, y + 1);
					} else {
						drawRoundedBox(8, y, screenWidth - 30, boxHeight, boxStyle);
						setColor(255, 255, 255);
						drawString(new string(player.items[index].name), screenWidth2 - 7, y + boxHeight / 2 - mainFontH / 2, mainFont, 36);
					}

					// Together with the 2 added above, each drawn row advances y by exactly
					// rowHeight.
					y += rowHeight - 2;
				}

				itemIndex++;
			}

			// boxHeight is reused as the height the rows actually filled. The scrollbar thumb, 16
			// high, travels over that height less 16 according to the selection's inventory index.
			// More than one held item is required, which also keeps the divisor above zero.
			// Example: a height of 160, 5 held items and index 2 give an offset of 2 * 144 / 4 =
			// 72.
			boxHeight = y - listTop - 4;
			y = listTop;
			if (player.numHeldItems > 1) {
				setColor(36, 128, 148);
				fillRect(screenWidth - 10, y, 2, boxHeight);
				drawImage(2, screenWidth - 9 - 3, y + getInventoryIndex(inventoryMap[itemSelection][0]) * (boxHeight - 16) / (player.numHeldItems - 1), 6, 16, 41, 0, 0);
			}

			y = footerTop - 4;
			setColor(36, 128, 148);
			drawLine(6, y, screenWidth - 6, y);
			y = footerTop;
			setColor(255, 255, 255);
			drawText(new string(player.items[inventoryMap[itemSelection][0]].heading), 0, 6, y, 6, y, screenWidth - 6, screenHeight, mainFont, 20);
		}

		/// <summary>
		/// Returns true when it has drawn a partial frame that replaces gameLoop's full redraw: the
		/// overlay during the aim gauge states, or only the dialogue for dialogue type 3 and for
		/// character entry. Setting ignoreSkipFrame forces one full redraw, and the flag is cleared
		/// as it is used.
		/// </summary>
		private bool checkSkipFrame() {
			if (ignoreSkipFrame) {
				ignoreSkipFrame = false;
				return false;
			}

			if (gameState == 646 || gameState == 647) {
				drawOverlay();
				return true;
			}

			if (gameState == 131 && curDialogue.type == 3) {
				drawDialogue();
				return true;
			}

			if (gameState == 137) {
				drawDialogue();
				return true;
			}

			return false;
		}

		private void gameLoop() {
			// The inventory screen draws alone, with no simulation or world drawing.
			if (gameState == 130) {
				inventoryLoop();
				return;
			}

			// Bit 0x100 of gameState lets the world simulate. Aiming state 901 (0x385) has the
			// bit, so the world keeps moving while the cursor is placed; gauge states 646 (0x286)
			// and 647 do not, so the world holds still while the gauge runs.
			if ((gameState & 0x100) != 0) {
				updateAnims();
				moveUnits();
				updateUnits();
				executeEvent();
				flushAnims();
			}

			setCameraFocusOn(focusUnit, false);
			// The full redraw clears the screen and draws the tiles, then clips the unit layers to
			// the frame rectangle, and finally resets the clip so the UI and dialogue can cover
			// the whole screen.
			if (!checkSkipFrame()) {
				setColor(0, 0, 0);
				fillRect(0, 0, screenWidth, screenHeight);
				drawTiles();
				setClip(frameX, frameY, frameW, frameH);
				drawUnderlay();
				drawForeground();
				drawOverlay();
				setClip(0, 0, screenWidth, screenHeight);
				drawUI();
				drawDialogue();
			}
		}
	}
}
