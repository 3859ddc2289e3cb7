/*
 * Runs per-frame unit behaviour, tile hit-testing, health changes, visibility toggles and a small
 * event state machine for the game form. moveUnits does nothing while paused; otherwise it
 * prepares A* once and visits each active unit that is in the current zone or passes
 * isUnitSpecial. For each unit it runs type-specific timers, chooses a target tile in moveX/moveY,
 * and turns the unit toward the next A* node. The tile lookups return the first matching index, or
 * -1 when nothing matches.
 */
namespace ResidentEvilWindowsMobile {
	using System;
	using System.Windows.Forms;

	public partial class ResidentEvilWM : Form {
		private void moveUnits() {
			if (paused) {
				return;
			}
			Unit unit;
			// Done once before the loop so that every doAStar call below works from the same
			// prepared state.
			aStarSetup();
			for (int i = 0; i < TOTAL_UNITS; i++) {
				// Units in anim 3 or 4 are skipped. adjustHealth sets anim 3 at zero health, so a
				// dead unit never moves.
				if (unitList[i].inUse && unitList[i].anim != 3 && unitList[i].anim != 4 && (curZone == zoneData[unitList[i].tileX][unitList[i].tileY] || isUnitSpecial(unitList[i]))) {
					unit = unitList[i];
					switch (unit.type) {
					// Type 7 never reaches the movement step. After 3000 ms without an attack it
					// picks anim 5 when health is above 50 or when getRandom() % 3 is 0; otherwise
					// it picks anim 6.
					case 7:
						if (curTime - unit.lastAttackTime <= 3000L) {
							continue;
						}
						if (unit.curHealth > 50 || getRandom() % 3 == 0) {
							setAnim(unit, 5);
						} else {
							setAnim(unit, 6);
						}
						continue;
					case 9:
						// Type 9 acts only after 3000 ms, and only when pointIntersect places the
						// player tile inside the area built from the unit tile with sizes 3 and 1.
						if (curTime - unit.lastAttackTime <= 3000L || !pointIntersect(player.unit.tileX, player.unit.tileY, unit.tileX, unit.tileY, 3, 1)) {
							continue;
						}
						setAnim(unit, 5);
						queueMedia(MEDIA_BOSS1);
						continue;
					case 10:
						// Type 10 acts only when specialEventStatus is 2 or 3 and it is not
						// already in anim 5. The tile test is true when the player is on its tile
						// or orthogonally adjacent to it.
						if (specialEventStatus != 0 && specialEventStatus != 1 && unit.anim != 5) {
							if ((Math.Abs(unit.tileX - player.unit.tileX) <= 1 && unit.tileY == player.unit.tileY) || (Math.Abs(unit.tileY - player.unit.tileY) <= 1 && unit.tileX == player.unit.tileX)) {
								setAnim(unit, 0);
								unit.lastAttackTime = curTime;
							} else if (unit.anim == 12 || unit.anim == 13) {
								// A negative move coordinate means the unit has no target. During
								// charge anims 12 or 13, that sends the unit back to anim 0.
								if (unit.moveX < 0 || unit.moveY < 0) {
									setAnim(unit, 0);
									unit.lastAttackTime = curTime;
								}
							}
							if (unit.anim == 0) {
								setUnitDirOn(unit, player.unit.tileX, player.unit.tileY);
								if ((Math.Abs(unit.tileX - player.unit.tileX) <= 1 && unit.tileY == player.unit.tileY) || (Math.Abs(unit.tileY - player.unit.tileY) <= 1 && unit.tileX == player.unit.tileX)) {
									unit.moveX = -1;
									unit.moveY = -1;
									setAnim(unit, 5);
								} else if (curTime - unit.lastAttackTime > 2500L) {
									unit.moveX = player.unit.tileX;
									unit.moveY = player.unit.tileY;
									setAnim(unit, 12);
								}
							}
						}
						break;
					}
					// Path choice happens only at the start of a new animation cycle.
					if (unit.newAnimCycle) {
						bool chasePlayer = false;
						switch (unit.type) {
						case 0:
						case 3:
						case 4:
						case 10:
						case 11:
							// A negative target means the unit stays idle, and continue skips the
							// A* step.
							if (unit.moveX < 0 || unit.moveY < 0) {
								continue;
							}
							break;
						case 1:
						case 5:
						case 6:
						case 7:
						case 8:
							if (unit.anim == 6 || unit.anim == 7) {
								continue;
							}
							// While eventStatus is 2, these types chase the player no matter what
							// their own target is.
							if (eventStatus == 2) {
								chasePlayer = true;
								break;
							}
							if (unit.moveX < 0 || unit.moveY < 0) {
								continue;
							}
							break;
						case 2:
						case 12:
						case 14:
							chasePlayer = true;
							break;
						case 13:
							// Standing on the player's tile costs the player 8 health, and the
							// unit does not move.
							if (unit.tileX == player.unit.tileX && unit.tileY == player.unit.tileY) {
								setAnim(unit, 8);
								initFeedbackOnTile(0, player.unit.tileX, player.unit.tileY, 18, -16);
								adjustHealth(player.unit, -8);
								continue;
							}
							unit.moveX = player.unit.tileX;
							unit.moveY = player.unit.tileY;
							break;
						}
						if (chasePlayer) {
							if ((Math.Abs(unit.tileX - player.unit.tileX) <= 1 && unit.tileY == player.unit.tileY) || (Math.Abs(unit.tileY - player.unit.tileY) <= 1 && unit.tileX == player.unit.tileX)) {
								// The unit attacks only after 2000 ms since its last attack and
								// only while the player has health left.
								if (curTime - unit.lastAttackTime > 2000L && player.unit.curHealth > 0) {
									setUnitDirOn(unit, player.unit.tileX, player.unit.tileY);
									setAnim(unit, 5);
									continue;
								}
								// During cooldown the unit sidesteps instead of attacking. In this
								// code, direction 3 means y-1, 7 means y+1, 5 means x-1 and 1
								// means x+1.
								unit.moveX = unit.tileX;
								unit.moveY = unit.tileY;
								bool reachableDir3 = adjacentTileReachable(unit.tileX, unit.tileY, 3, true);
								bool reachableDir7 = adjacentTileReachable(unit.tileX, unit.tileY, 7, true);
								bool reachableDir5 = adjacentTileReachable(unit.tileX, unit.tileY, 5, true);
								bool reachableDir1 = adjacentTileReachable(unit.tileX, unit.tileY, 1, true);
								// Example: the unit is at (4,5) and the player at (4,6). The unit
								// first tries to step sideways on X. If it can't, and direction 3
								// is reachable, it targets (4,4), which moves it away from the
								// player.
								if (unit.tileX == player.unit.tileX) {
									if (reachableDir5 && reachableDir1) {
										unit.moveX += (sbyte)((getRandom() % 2 == 0) ? 1 : -1);
									} else if (reachableDir5) {
										unit.moveX -= 1;
									} else if (reachableDir1) {
										unit.moveX += 1;
									} else if (reachableDir3 && player.unit.tileY > unit.tileY) {
										unit.moveY -= 1;
									} else if (reachableDir7 && player.unit.tileY < unit.tileY) {
										unit.moveY += 1;
									} else if (reachableDir3) {
										unit.moveY -= 1;
									} else if (reachableDir7) {
										unit.moveY += 1;
									}
								} else if (reachableDir3 && reachableDir7) {
									unit.moveY += (sbyte)((getRandom() % 2 == 0) ? 1 : -1);
								} else if (reachableDir3) {
									unit.moveY -= 1;
								} else if (reachableDir7) {
									unit.moveY += 1;
								} else if (reachableDir5 && player.unit.tileX > unit.tileX) {
									unit.moveX -= 1;
								} else if (reachableDir1 && player.unit.tileX < unit.tileX) {
									unit.moveX += 1;
								} else if (reachableDir5) {
									unit.moveX -= 1;
								} else if (reachableDir1) {
									unit.moveX += 1;
								}
							} else {
								unit.moveX = player.unit.tileX;
								unit.moveY = player.unit.tileY;
							}
						}
						// doAStar fills aStarNextNode, and the unit only faces that node here.
						doAStar(unit.tileX, unit.tileY, unit.moveX, unit.moveY);
						setUnitDirOn(unit, aStarNextNode.x, aStarNextNode.y);
					}
				}
			}
		}

		/// <summary>
		/// Skips dying units and types whose unitInfo column 0 is 0. A type 7 unit also matches
		/// tiles in the area pointIntersect builds from its tile offset by (-1,-1) with sizes 1 and
		/// 3.
		/// </summary>
		private int getUnitAtTile(int tileX, int tileY) {
			for (int i = 0; i < TOTAL_UNITS; i++) {
				if (unitList[i].inUse && unitList[i].anim != 3 && unitList[i].anim != 4 && unitInfo[unitList[i].type][0] != 0) {
					if (unitList[i].tileX == tileX && unitList[i].tileY == tileY) {
						return i;
					}
					if (unitList[i].type == 7 && pointIntersect(tileX, tileY, unitList[i].tileX - 1, unitList[i].tileY - 1, 1, 3)) {
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// If the type's column 6 is 0, the object matches on its footprint, with columns 4 and 5
		/// swapped when flipped. Otherwise a match needs a dir of 1, 7, 3 or 5 together with a set
		/// flipped state; dirs 3 and 5 test the tile one step further along.
		/// </summary>
		private int getObjectAtTile(int tileX, int tileY, int dir) {
			for (int i = 0; i < numObjects; i++) {
				if (objectList[i].visible) {
					int type = objectList[i].type;
					if (objectCoords[type][6] == 0) {
						if (objectList[i].flipped) {
							if (pointIntersect(tileX, tileY, objectList[i].tileX, objectList[i].tileY, objectCoords[type][5], objectCoords[type][4])) {
								return i;
							}
						} else if (pointIntersect(tileX, tileY, objectList[i].tileX, objectList[i].tileY, objectCoords[type][4], objectCoords[type][5])) {
							return i;
						}
					} else if (dir == 1) {
						if (!objectList[i].flipped && pointIntersect(tileX, tileY, objectList[i].tileX, objectList[i].tileY, objectCoords[type][4], objectCoords[type][5])) {
							return i;
						}
					} else if (dir == 7) {
						if (objectList[i].flipped && pointIntersect(tileX, tileY, objectList[i].tileX, objectList[i].tileY, objectCoords[type][5], objectCoords[type][4])) {
							return i;
						}
					} else if (dir == 3) {
						if (objectList[i].flipped && pointIntersect(tileX, tileY + 1, objectList[i].tileX, objectList[i].tileY, objectCoords[type][5], objectCoords[type][4])) {
							return i;
						}
					} else if (dir == 5 && !objectList[i].flipped && pointIntersect(tileX + 1, tileY, objectList[i].tileX, objectList[i].tileY, objectCoords[type][4], objectCoords[type][5])) {
						return i;
					}
				}
			}
			return -1;
		}

		private void adjustHealth(Unit curUnit, int amount) {
			if (curUnit.anim == 3 || curUnit.anim == 4) {				
				return;
			}
			// Amounts of 128 or more are read as negative signed bytes, so 248 becomes -8.
			if (amount >= 128) {
				amount -= 256;
			}
			curUnit.curHealth += (sbyte)amount;
			// Health is clamped to the range 0 to maxHealth.
			if (curUnit.curHealth < 0) {
				curUnit.curHealth = 0;
			} else if (curUnit.curHealth > curUnit.maxHealth) {
				curUnit.curHealth = curUnit.maxHealth;
			}
			if (curUnit.curHealth <= 0) {
				setAnim(curUnit, 3);
			}
			// Damage to a type 7 unit is mirrored on npcNest: anim 3 when the unit dies, otherwise
			// anim 2.
			if (curUnit.type == 7) {
				if (npcNest == null) {
					return;
				}
				if (curUnit.curHealth <= 0) {
					setAnim(npcNest, 3);
				} else if (npcNest.anim != 2) {
					setAnim(npcNest, 2);
				}
			}
			if (curUnit.type == 10) {
				curUnit.lastAttackTime = curTime - 1750L;
			}
		}

		private void enableObject(int obj) {
			// Out-of-range indices are ignored.
			if (obj < 0 || obj >= numObjects) {
				return;
			}
			objectList[obj].visible = true;
			if (objectCoords[objectList[obj].type][6] == 1) {
				refreshBackBuffer = true;
			}
		}

		private void disableObject(int obj) {
			if (obj < 0 || obj >= numObjects) {
				return;
			}
			objectList[obj].visible = false;
			if (objectCoords[objectList[obj].type][6] == 1) {
				refreshBackBuffer = true;
			}
		}

		private void enableDoodad(int obj, int doodad) {
			if (obj < 0 || obj >= numObjects) {
				return;
			}
			if (doodad < 0 || doodad >= objectList[obj].numDoodads) {
				return;
			}
			objectList[obj].doodads[doodad].visible = true;
			if (objectCoords[objectList[obj].type][6] == 1) {
				refreshBackBuffer = true;
			}
		}

		private void disableDoodad(int obj, int doodad) {
			if (obj < 0 || obj >= numObjects) {
				return;
			}
			if (doodad < 0 || doodad >= objectList[obj].numDoodads) {
				return;
			}
			objectList[obj].doodads[doodad].visible = false;
			if (objectCoords[objectList[obj].type][6] == 1) {
				refreshBackBuffer = true;
			}
		}

		private void advanceSpecialEvent(bool stopEvents) {
			// Status 2 is final. stopEvents forces it and resets the index. Otherwise 0 or 3 goes
			// to 1, and 1 goes back to 0 with the index advanced by one. Example: 0 becomes 1,
			// then 0 again with index+1.
			if (specialEventStatus == 2) {
				return;
			}
			if (stopEvents) {
				specialEventStatus = 2;
				specialEventIndex = 0;
				if (!runMode) {
					queueMedia(MEDIA_INTRO);
				}
				return;
			}
			if (specialEventStatus == 0 || specialEventStatus == 3) {
				specialEventStatus = 1;
				return;
			}
			specialEventStatus = 0;
			specialEventIndex++;
		}
	}
}
