/*
 * Depth-sorts and draws the scene's objects, units, projectiles and feedback effects, advances
 * their animation timers and drives unit animation state changes, and finds tile paths.
 * drawForeground builds one mixed draw list in the parallel arrays zOrder (index) and zType (0
 * object, 1 unit, 2 projectile, 3 feedback) by insertion, then draws it in order. Animations keep
 * a 16-bit phase in uAnim that updateAnims advances by getAdjustedSpeed. setAnim resets the phase
 * and sets ignoreUpdate, which makes updateAnims skip the unit until flushAnims clears it.
 * aStarSetup fills the per-tile aStarData grid that adjacentTileReachable reads, and doAStar
 * searches that grid; moveUnitTo combines them to start a unit walking.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ResidentEvilWindowsMobile
{
	public partial class ResidentEvilWM : Form
	{
		/// <summary>
		/// Rebuilds the depth list from scratch on every call. Units in anim 4 (unless alwaysOnTop)
		/// are drawn first and never enter the list. Objects, then units, then projectiles, then
		/// feedbacks are each inserted against everything already in it. Door objects in a
		/// neighbouring zone are drawn last, over everything.
		/// </summary>
		private void drawForeground()
		{
			int insertAt;
			int i;
			int j;
			int k;
			int z;
			// Integer copy of the current clip bounds, used only to cull objects that would not
			// show.
			Rectangle clip = new Rectangle((int)this.graphics.Clip.GetBounds(this.graphics).X, (int)this.graphics.Clip.GetBounds(this.graphics).Y, (int)this.graphics.Clip.GetBounds(this.graphics).Width, (int)this.graphics.Clip.GetBounds(this.graphics).Height);
			this.zSize = 0;
			// These units are drawn before every sorted entry, so anything in the depth list can
			// cover them.
			for (i = 0; i < TOTAL_UNITS; i++)
			{
				if (this.unitList[i].inUse && this.unitList[i].anim == 4 && !this.unitList[i].alwaysOnTop && this.curZone == this.zoneData[this.unitList[i].tileX][this.unitList[i].tileY])
				{
					j = this.getMapXFromTile(this.unitList[i].tileX, this.unitList[i].tileY) - this.cameraX;
					k = this.getMapYFromTile(this.unitList[i].tileX, this.unitList[i].tileY) - this.cameraY;
					this.drawUnit(this.unitList[i], j, k);
				}
			}
			i = 0;
			while (i < this.numObjects)
			{
				if (this.objectList[i].visible && this.curZone == this.zoneData[this.objectList[i].tileX][this.objectList[i].tileY])
				{
					// Objects whose objectCoords entry 6 equals 1 are left out of the sorted pass.
					if (this.objectCoords[this.objectList[i].type][6] != 1)
					{
						// Screen rectangle for culling: position minus camera plus offsets from
						// entries 2 and 3, with size from entries 0 and 1.
						j = this.objectList[i].posX - this.cameraX + this.objectCoords[this.objectList[i].type][2];
						k = this.objectList[i].posY - this.cameraY + this.objectCoords[this.objectList[i].type][3];
						Rectangle bounds = new Rectangle(j, k, this.objectCoords[this.objectList[i].type][0], this.objectCoords[this.objectList[i].type][1]);
						if (clip.IntersectsWith(bounds))
						{
							// Sort key tile: entry 5 is added to tileX and entry 4 to tileY,
							// crossed relative to the rectangle offsets above.
							j = this.objectList[i].tileX + this.objectCoords[this.objectList[i].type][5];
							k = this.objectList[i].tileY + this.objectCoords[this.objectList[i].type][4];
							insertAt = -1;
							z = 0;
							// An element is inserted right after the last element it lies in front
							// of (per pointIntersect). insertAt resets to -1 on each such hit, so only
							// a run of "behind" entries at the tail decides where it goes. If
							// there is no such run, it is appended.
							while (z < this.zSize)
							{
								if (this.pointIntersect(this.objectList[this.zOrder[z]].tileX, this.objectList[this.zOrder[z]].tileY, 0, 0, j, k))
								{
									insertAt = -1;
								}
								else if (insertAt == -1)
								{
									insertAt = z;
								}
								z++;
							}
							if (insertAt == -1)
							{
								// No trailing run of "behind" entries was found, so the object
								// goes at the end and is drawn after everything so far.
								this.zOrder[this.zSize] = (short)i;
								this.zType[this.zSize] = 0;
							}
							else
							{
								// Shifts entries insertAt..zSize-1 up by one in both arrays,
								// keeping zOrder and zType paired, to open a slot at insertAt.
								int l = this.zSize;
								while (l > insertAt)
								{
									this.zOrder[l] = this.zOrder[l - 1];
									this.zType[l] = this.zType[l - 1];
									l--;
								}
								this.zOrder[insertAt] = (short)i;
								this.zType[insertAt] = 0;
							}
							this.zSize += 1;
						}
					}
				}
				i++;
			}
			i = 0;
			while (i < TOTAL_UNITS)
			{
				if (this.unitList[i].inUse && this.curZone == this.zoneData[this.unitList[i].tileX][this.unitList[i].tileY])
				{
					if (this.unitList[i].anim != 4 || this.unitList[i].alwaysOnTop)
					{
						// Units use the tile one step further along both axes as their sort key.
						j = this.unitList[i].tileX + 1;
						k = this.unitList[i].tileY + 1;
						insertAt = -1;
						z = 0;
						while (z < this.zSize)
						{
							// Only objects and units are in the list at this point, so only types
							// 0 and 1 need a test.
							sbyte type = this.zType[z];
							if (type == 0)
							{
								if (this.pointIntersect(this.objectList[this.zOrder[z]].tileX, this.objectList[this.zOrder[z]].tileY, 0, 0, j, k))
								{
									insertAt = -1;
								}
								else if (insertAt == -1)
								{
									insertAt = z;
								}
							}
							else if (type == 1)
							{
								if (this.pointIntersect(this.unitList[this.zOrder[z]].tileX, this.unitList[this.zOrder[z]].tileY, 0, 0, j, k))
								{
									insertAt = -1;
								}
								else if (insertAt == -1)
								{
									insertAt = z;
								}
							}
							z++;
						}
						if (insertAt == -1)
						{
							this.zOrder[this.zSize] = (short)i;
							this.zType[this.zSize] = 1;
						}
						else
						{
							int l = this.zSize;
							while (l > insertAt)
							{
								this.zOrder[l] = this.zOrder[l - 1];
								this.zType[l] = this.zType[l - 1];
								l--;
							}
							this.zOrder[insertAt] = (short)i;
							this.zType[insertAt] = 1;
						}
						this.zSize += 1;
					}
				}
				i++;
			}
			i = 0;
			while (i < TOTAL_PROJECTILES)
			{
				if (this.projectiles[i].inUse)
				{
					// A projectile sorts by the tile of its embedded feedback.
					j = this.projectiles[i].feedback.tileX;
					k = this.projectiles[i].feedback.tileY;
					insertAt = -1;
					z = 0;
					while (z < this.zSize)
					{
						sbyte type = this.zType[z];
						if (type == 0)
						{
							// Against objects and units the test is a plain comparison rather than
							// pointIntersect: the projectile counts as in front when its tile is
							// at or past the entry's tile on both axes.
							if (j >= this.objectList[this.zOrder[z]].tileX && k >= this.objectList[this.zOrder[z]].tileY)
							{
								insertAt = -1;
							}
							else if (insertAt == -1)
							{
								insertAt = z;
							}
						}
						else if (type == 1)
						{
							if (j >= this.unitList[this.zOrder[z]].tileX && k >= this.unitList[this.zOrder[z]].tileY)
							{
								insertAt = -1;
							}
							else if (insertAt == -1)
							{
								insertAt = z;
							}
						}
						else if (type == 2)
						{
							// Projectiles are ordered among themselves by feedback.y, so a
							// projectile with a larger y lands later and draws on top.
							if (this.projectiles[i].feedback.y >= this.projectiles[this.zOrder[z]].feedback.y)
							{
								insertAt = -1;
							}
							else if (insertAt == -1)
							{
								insertAt = z;
							}
						}
						z++;
					}
					if (insertAt == -1)
					{
						this.zOrder[this.zSize] = (short)i;
						this.zType[this.zSize] = 2;
					}
					else
					{
						int l = this.zSize;
						while (l > insertAt)
						{
							this.zOrder[l] = this.zOrder[l - 1];
							this.zType[l] = this.zType[l - 1];
							l--;
						}
						this.zOrder[insertAt] = (short)i;
						this.zType[insertAt] = 2;
					}
					this.zSize += 1;
				}
				i++;
			}
			i = 0;
			while (i < TOTAL_FEEDBACKS)
			{
				if (this.feedbacks[i].inUse)
				{
					// Feedbacks use the same rules as projectiles, with their own y compared
					// against both projectiles and other feedbacks.
					j = this.feedbacks[i].tileX;
					k = this.feedbacks[i].tileY;
					insertAt = -1;
					z = 0;
					while (z < this.zSize)
					{
						sbyte type = this.zType[z];
						if (type == 0)
						{
							if (j >= this.objectList[this.zOrder[z]].tileX && k >= this.objectList[this.zOrder[z]].tileY)
							{
								insertAt = -1;
							}
							else if (insertAt == -1)
							{
								insertAt = z;
							}
						}
						else if (type == 1)
						{
							if (j >= this.unitList[this.zOrder[z]].tileX && k >= this.unitList[this.zOrder[z]].tileY)
							{
								insertAt = -1;
							}
							else if (insertAt == -1)
							{
								insertAt = z;
							}
						}
						else if (type == 2)
						{
							if (this.feedbacks[i].y >= this.projectiles[this.zOrder[z]].feedback.y)
							{
								insertAt = -1;
							}
							else if (insertAt == -1)
							{
								insertAt = z;
							}
						}
						else if (type == 3)
						{
							if (this.feedbacks[i].y >= this.feedbacks[this.zOrder[z]].y)
							{
								insertAt = -1;
							}
							else if (insertAt == -1)
							{
								insertAt = z;
							}
						}
						z++;
					}
					if (insertAt == -1)
					{
						this.zOrder[this.zSize] = (short)i;
						this.zType[this.zSize] = 3;
					}
					else
					{
						int l = this.zSize;
						while (l > insertAt)
						{
							this.zOrder[l] = this.zOrder[l - 1];
							this.zType[l] = this.zType[l - 1];
							l--;
						}
						this.zOrder[insertAt] = (short)i;
						this.zType[insertAt] = 3;
					}
					this.zSize += 1;
				}
				i++;
			}
			i = 0;
			// Draws the merged list front to back in its final order, dispatching on zType.
			while (i < this.zSize)
			{
				sbyte type = this.zType[i];
				if (type == 0)
				{
					// Objects draw at posX/posY minus the camera; the offsets from entries 2 and 3
					// were used only for culling.
					this.drawObject(this.zOrder[i], this.objectList[this.zOrder[i]].posX - this.cameraX, this.objectList[this.zOrder[i]].posY - this.cameraY);
				}
				else if (type == 1)
				{
					j = this.getMapXFromTile(this.unitList[this.zOrder[i]].tileX, this.unitList[this.zOrder[i]].tileY) - this.cameraX;
					k = this.getMapYFromTile(this.unitList[this.zOrder[i]].tileX, this.unitList[this.zOrder[i]].tileY) - this.cameraY;
					this.drawUnit(this.unitList[this.zOrder[i]], j, k);
				}
				else if (type == 2)
				{
					this.drawProjectile(this.zOrder[i]);
				}
				else if (type == 3)
				{
					this.drawFeedback(this.zOrder[i]);
				}
				i++;
			}
			// A door whose own tile lies in another zone is still drawn when the tile before it
			// (x-1 if unflipped, y-1 if flipped) is in the current zone. The zero check keeps that
			// index from going below 0.
			for (i = 0; i < this.numObjects; i++)
			{
				if (this.objectList[i].door && this.objectList[i].visible && this.curZone != this.zoneData[this.objectList[i].tileX][this.objectList[i].tileY])
				{
					bool adjacent;
					if (!this.objectList[i].flipped)
					{
						adjacent = this.objectList[i].tileX != 0 && this.curZone == this.zoneData[this.objectList[i].tileX - 1][this.objectList[i].tileY];
					}
					else
					{
						adjacent = this.objectList[i].tileY != 0 && this.curZone == this.zoneData[this.objectList[i].tileX][this.objectList[i].tileY - 1];
					}
					if (adjacent)
					{
						j = this.getMapXFromTile(this.objectList[i].tileX, this.objectList[i].tileY);
						k = this.getMapYFromTile(this.objectList[i].tileX, this.objectList[i].tileY);
						this.drawObject(i, j - this.cameraX, k - this.cameraY);
					}
				}
			}
		}

		/// <summary>
		/// Scales a per-tick speed by deltaTime (&gt;&gt; 6, so deltaTime 64 means 1x). The result
		/// is clamped to at least 1, so an animation always advances, and to at most
		/// 65536/numFrames + 1, so one call steps at most about one frame. Example: speed 1024,
		/// deltaTime 64, numFrames 8 gives 1024, within [1, 8193]. numFrames must be nonzero.
		/// </summary>
		private int getAdjustedSpeed(int speed, int numFrames)
		{
			return this.clamp(speed * this.deltaTime >> 6, 1, 65536 / numFrames + 1);
		}

		/// <summary>
		/// Per unit, anims[type][anim] holds the frame count at [0], the rate at [1] and at [2] a
		/// value that, when equal to [0], makes the unit step one tile per cycle. uAnim runs from 0
		/// up to 65534 over one cycle and maps to frame = uAnim * frameCount &gt;&gt; 16. For
		/// example, uAnim 32768 with 8 frames gives frame 4.
		/// </summary>
		private void updateAnims()
		{
			if (this.paused)
			{
				return;
			}
			Unit unit;
			for (int i = 0; i < TOTAL_UNITS; i++)
			{
				if (this.unitList[i].inUse && !this.unitList[i].ignoreUpdate)
				{
					// Units outside the current zone animate only if isUnitSpecial says so.
					if (this.curZone == this.zoneData[this.unitList[i].tileX][this.unitList[i].tileY] || this.isUnitSpecial(this.unitList[i]))
					{
						unit = this.unitList[i];
						unit.newAnimCycle = false;
						// A rate of 0 freezes the animation; frame and lastFrame are not touched.
						if (this.anims[unit.type][unit.anim][1] != 0)
						{
							unit.uAnim += this.getAdjustedSpeed(this.anims[unit.type][unit.anim][1] * 256, this.anims[unit.type][unit.anim][0]);
							if (unit.uAnim >= 65534)
							{
								unit.uAnim = 0;
								unit.newAnimCycle = true;
								// The tile moves only at the cycle boundary, so the walk cycle's
								// frames cover the motion between tiles. dir 1/5 change x and 7/3
								// change y.
								if (this.anims[unit.type][unit.anim][2] == this.anims[unit.type][unit.anim][0])
								{
									if (unit.dir == 1)
									{
										unit.tileX += 1;
									}
									if (unit.dir == 7)
									{
										unit.tileY += 1;
									}
									if (unit.dir == 5)
									{
										unit.tileX -= 1;
									}
									if (unit.dir == 3)
									{
										unit.tileY -= 1;
									}
								}
								// Clearing moveX/moveY to -1 is what lets moveUnitTo accept a new
								// target.
								if (this.isUnitDoneMoving(unit))
								{
									unit.moveX = -1;
									unit.moveY = -1;
								}
								// End-of-cycle transitions keyed by unit type and the anim that
								// just finished. Cases with no matching branch keep the current
								// anim, so it loops.
								switch (unit.type)
								{
								case 0:
									switch (unit.anim)
									{
									case 4:
										// Finishing anim 4 on a type 0 unit switches to the menu
										// loop and returns at once, so the remaining units,
										// feedbacks and projectiles are not updated this call.
										this.initLoop(RE_LOOP_MENU, ResidentEvilWM.GAMESTATE_MENU);
										return;
									case 3:
										if ((this.gameState & ResidentEvilWM.GAMESTATE_BATTLE) != 0)
										{
											this.gameState = ResidentEvilWM.GAMESTATE_FIGHT;
										}
										this.setAnim(unit, 4);
										break;
									case 1:
									case 12:
									case 13:
										if (this.isUnitDoneMoving(unit))
										{
											this.setAnim(unit, 0);
										}
										else
										{
											this.setAnim(unit, 1);
										}
										break;
									case 5:
									case 6:
									case 7:
										this.setAnim(unit, 0);
										this.refreshZone();
										break;
									default:
										// Falls back to anim 0 only if nothing set lastMoveTime to
										// this frame's curTime.
										if (unit.lastMoveTime != this.curTime)
										{
											this.setAnim(unit, 0);
										}
										break;
									}
									break;
								case 2:
								case 13:
									switch (unit.anim)
									{
									case 3:
									case 4:
										this.setAnim(unit, 4);
										this.refreshZone();
										break;
									case 5:
										this.setAnim(unit, 1);
										this.refreshZone();
										break;
									case 1:
										// While eventStatus is 2 the walk keeps looping even after
										// the move target is reached.
										if (this.eventStatus == 2 || !this.isUnitDoneMoving(unit))
										{
											this.setAnim(unit, 1);
										}
										else
										{
											this.setAnim(unit, 0);
										}
										break;
									default:
										this.setAnim(unit, 1);
										break;
									}
									break;
								case 12:
								case 14:
									switch (unit.anim)
									{
									case 3:
									case 4:
										this.setAnim(unit, 4);
										this.refreshZone();
										break;
									case 12:
									case 13:
										this.setAnim(unit, 12);
										break;
									case 5:
										this.setAnim(unit, 12);
										this.refreshZone();
										break;
									default:
										this.setAnim(unit, 12);
										break;
									}
									break;
								case 1:
									switch (unit.anim)
									{
									case 3:
									case 4:
										this.setAnim(unit, 4);
										this.refreshZone();
										break;
									case 5:
										this.setAnim(unit, 1);
										this.refreshZone();
										break;
									case 6:
									case 7:
										this.setAnim(unit, 7);
										break;
									default:
										this.setAnim(unit, 1);
										break;
									}
									break;
								case 3:
								case 4:
								case 11:
									switch (unit.anim)
									{
									case 3:
									case 4:
										this.setAnim(unit, 4);
										break;
									case 1:
										if (this.isUnitDoneMoving(unit))
										{
											this.setAnim(unit, 0);
										}
										else
										{
											this.setAnim(unit, 1);
										}
										break;
									case 5:
										this.setAnim(unit, 9);
										break;
									}
									break;
								case 5:
								case 6:
									switch (unit.anim)
									{
									case 3:
									case 4:
										this.setAnim(unit, 4);
										break;
									case 5:
									case 6:
										this.setAnim(unit, 6);
										break;
									}
									break;
								case 7:
									switch (unit.anim)
									{
									case 3:
									case 4:
										this.setAnim(unit, 4);
										this.refreshZone();
										break;
									case 5:
									case 7:
										this.setAnim(unit, 0);
										break;
									case 6:
										this.setAnim(unit, 7);
										break;
									}
									break;
								case 8:
									switch (unit.anim)
									{
									case 3:
									case 4:
										this.setAnim(unit, 4);
										break;
									case 2:
										this.setAnim(unit, 0);
										break;
									}
									break;
								case 9:
									switch (unit.anim)
									{
									case 3:
									case 4:
										this.setAnim(unit, 4);
										break;
									case 5:
										this.setAnim(unit, 0);
										break;
									case 1:
									case 2:
										this.setAnim(unit, 2);
										break;
									}
									break;
								case 10:
									switch (unit.anim)
									{
									case 3:
									case 4:
										this.setAnim(unit, 4);
										this.refreshZone();
										break;
									case 12:
									case 13:
										this.setAnim(unit, 12);
										break;
									case 5:
									case 6:
										this.setAnim(unit, 0);
										this.refreshZone();
										break;
									}
									break;
								}
							}
							// Anims with a nonzero step value stamp lastMoveTime every update,
							// which keeps the default case above from dropping to anim 0.
							if (this.anims[unit.type][unit.anim][2] != 0)
							{
								unit.lastMoveTime = this.curTime;
							}
							unit.lastFrame = unit.frame;
							// Runs after any setAnim above, so a freshly switched unit gets frame
							// 0 from its reset uAnim.
							unit.frame = (sbyte)(unit.uAnim * this.anims[unit.type][unit.anim][0] >> 16);
						}
					}
				}
			}
			// Feedbacks play once and free their slot when the cycle ends.
			for (int i = 0; i < TOTAL_FEEDBACKS; i++)
			{
				if (this.feedbacks[i].inUse && !this.feedbacks[i].ignoreUpdate)
				{
					this.feedbacks[i].uAnim += this.getAdjustedSpeed(ResidentEvilWM.feedbackAnims[this.feedbacks[i].type][1] * 256, ResidentEvilWM.feedbackAnims[this.feedbacks[i].type][0]);
					this.feedbacks[i].frame = (sbyte)(this.feedbacks[i].uAnim * ResidentEvilWM.feedbackAnims[this.feedbacks[i].type][0] >> 16);
					if (this.feedbacks[i].uAnim >= 65534)
					{
						this.feedbacks[i].inUse = false;
					}
				}
			}
			// Projectile animations loop instead: phase and frame wrap to 0 and the projectile
			// stays in use.
			for (int i = 0; i < TOTAL_PROJECTILES; i++)
			{
				if (this.projectiles[i].inUse && !this.projectiles[i].feedback.ignoreUpdate)
				{
					this.projectiles[i].feedback.uAnim += this.getAdjustedSpeed(ResidentEvilWM.feedbackAnims[this.projectiles[i].feedback.type][1] * 256, ResidentEvilWM.feedbackAnims[this.projectiles[i].feedback.type][0]);
					this.projectiles[i].feedback.frame = (sbyte)(this.projectiles[i].feedback.uAnim * ResidentEvilWM.feedbackAnims[this.projectiles[i].feedback.type][0] >> 16);
					if (this.projectiles[i].feedback.uAnim >= 65534)
					{
						this.projectiles[i].feedback.uAnim = 0;
						this.projectiles[i].feedback.frame = 0;
					}
				}
			}
		}

		/// <summary>
		/// Releases the hold that setAnim places with ignoreUpdate, so those animations advance on
		/// the next updateAnims. It does nothing while paused, matching updateAnims.
		/// </summary>
		private void flushAnims()
		{
			if (this.paused)
			{
				return;
			}
			for (int i = 0; i < TOTAL_UNITS; i++)
			{
				if (this.unitList[i].inUse)
				{
					this.unitList[i].ignoreUpdate = false;
				}
			}
			for (int i = 0; i < TOTAL_FEEDBACKS; i++)
			{
				if (this.feedbacks[i].inUse)
				{
					this.feedbacks[i].ignoreUpdate = false;
				}
			}
			for (int i = 0; i < TOTAL_PROJECTILES; i++)
			{
				if (this.projectiles[i].inUse)
				{
					this.projectiles[i].feedback.ignoreUpdate = false;
				}
			}
		}

		private void setAnim(Unit curUnit, int anim)
		{
			// While the player's health is at or below zero, any request for anim 5 is dropped for
			// every unit, not only the player.
			if (this.player.unit.curHealth <= 0 && anim == 5)
			{
				return;
			}
			// An anim with zero frames for this unit type falls back to anim 1.
			if (this.anims[curUnit.type][anim][0] == 0)
			{
				anim = 1;
			}
			// In battle or run mode, anim 0 becomes 8 and anim 1 becomes 12 where the type defines
			// them. Asking for 12 while already in 12 yields 13, so requesting 1 from anim 12
			// gives 13. Asking for 12 from 13 yields 12 again, so the two alternate.
			if ((this.gameState & ResidentEvilWM.GAMESTATE_BATTLE) != 0 || this.runMode)
			{
				if (anim == 0 && this.anims[curUnit.type][8][0] != 0)
				{
					anim = 8;
				}
				if (anim == 1 && this.anims[curUnit.type][12][0] != 0)
				{
					anim = 12;
				}
				if (anim == 12 && curUnit.anim == 12)
				{
					anim = 13;
				}
				// Weapon-specific variants for a type 0 unit whose extraUnit is set: anim 8 maps
				// to 9, 10 or 11 by curWeapon, and anim 5 maps to 6 for weapons 3 to 5.
				if (curUnit.type == 0 && curUnit.extraUnit != ResidentEvilWM.LOOP_NONE)
				{
					if (anim == 8 && (this.player.curWeapon == 1 || this.player.curWeapon == 2))
					{
						anim = 9;
					}
					if (anim == 8 && (this.player.curWeapon == 3 || this.player.curWeapon == 4 || this.player.curWeapon == 5))
					{
						anim = 10;
					}
					if (anim == 8 && this.player.curWeapon == 0)
					{
						anim = 11;
					}
					if (anim == 5 && (this.player.curWeapon == 3 || this.player.curWeapon == 4 || this.player.curWeapon == 5))
					{
						anim = 6;
					}
				}
			}
			curUnit.anim = (sbyte)anim;
			curUnit.uAnim = 0;
			curUnit.frame = 0;
			curUnit.newAnimCycle = true;
			// Holds the unit at frame 0 so updateAnims skips it until flushAnims clears the flag.
			curUnit.ignoreUpdate = true;
			curUnit.lastMoveTime = this.curTime;
			if (anim == 5 || anim == 6 || anim == 7)
			{
				curUnit.lastAttackTime = this.curTime;
			}
			// Stepping anims need one of the odd directions 1, 3, 5 or 7, which are the only ones
			// updateAnims moves along, so an even dir is bumped to the next odd one.
			if (this.anims[curUnit.type][curUnit.anim][2] != 0 && curUnit.dir % 2 == 0)
			{
				this.setDir(curUnit, curUnit.dir + 1);
			}
		}

		/// <summary>
		/// Per tile, bit 2 marks a left wall and bit 1 a right wall. Any of the high bits (240)
		/// mark the tile as occupied, which adjacentTileReachable treats as impassable. The grid is
		/// cleared first, then walls, units, objects, level-specific areas and, in search state,
		/// the player's tile are added.
		/// </summary>
		private void aStarSetup()
		{
			int i;
			int j;
			int dy;
			int dx;
			for (i = 0; i < this.mapWidth; i++)
			{
				for (j = 0; j < this.mapHeight; j++)
				{
					this.aStarData[i][j] = 0;
					if (this.leftWallData[i][j] != -1)
					{
						this.aStarData[i][j] = (sbyte)(this.aStarData[i][j] | 2);
					}
					if (this.rightWallData[i][j] != -1)
					{
						this.aStarData[i][j] = (sbyte)(this.aStarData[i][j] | 1);
					}
				}
			}
			// Starts at index 1, so unit 0 never blocks. Units in anim 3 or 4 do not block either.
			i = 1;
			while (i < TOTAL_UNITS)
			{
				if (this.unitList[i].inUse)
				{
					if (this.unitList[i].type == 11)
					{
						this.aStarData[this.unitList[i].tileX][this.unitList[i].tileY] = (sbyte)(this.aStarData[this.unitList[i].tileX][this.unitList[i].tileY] | 240);
						this.aStarData[this.unitList[i].tileX + 1][this.unitList[i].tileY] = (sbyte)(this.aStarData[this.unitList[i].tileX + 1][this.unitList[i].tileY] | 240);
					}
					if (this.unitList[i].anim != 3 && this.unitList[i].anim != 4)
					{
						if (this.unitList[i].type == 3 || this.unitList[i].type == 4 || this.unitList[i].type == 5)
						{
							this.aStarData[this.unitList[i].tileX][this.unitList[i].tileY] = (sbyte)(this.aStarData[this.unitList[i].tileX][this.unitList[i].tileY] | 240);
						}
						else if (this.unitList[i].type == 6)
						{
							// Type 6 occupies the 3x3 block centred on its tile.
							this.aStarData[this.unitList[i].tileX - 1][this.unitList[i].tileY - 1] = (sbyte)(this.aStarData[this.unitList[i].tileX - 1][this.unitList[i].tileY - 1] | 240);
							this.aStarData[this.unitList[i].tileX][this.unitList[i].tileY - 1] = (sbyte)(this.aStarData[this.unitList[i].tileX][this.unitList[i].tileY - 1] | 240);
							this.aStarData[this.unitList[i].tileX + 1][this.unitList[i].tileY - 1] = (sbyte)(this.aStarData[this.unitList[i].tileX + 1][this.unitList[i].tileY - 1] | 240);
							this.aStarData[this.unitList[i].tileX - 1][this.unitList[i].tileY] = (sbyte)(this.aStarData[this.unitList[i].tileX - 1][this.unitList[i].tileY] | 240);
							this.aStarData[this.unitList[i].tileX][this.unitList[i].tileY] = (sbyte)(this.aStarData[this.unitList[i].tileX][this.unitList[i].tileY] | 240);
							this.aStarData[this.unitList[i].tileX + 1][this.unitList[i].tileY] = (sbyte)(this.aStarData[this.unitList[i].tileX + 1][this.unitList[i].tileY] | 240);
							this.aStarData[this.unitList[i].tileX - 1][this.unitList[i].tileY + 1] = (sbyte)(this.aStarData[this.unitList[i].tileX - 1][this.unitList[i].tileY + 1] | 240);
							this.aStarData[this.unitList[i].tileX][this.unitList[i].tileY + 1] = (sbyte)(this.aStarData[this.unitList[i].tileX][this.unitList[i].tileY + 1] | 240);
							this.aStarData[this.unitList[i].tileX + 1][this.unitList[i].tileY + 1] = (sbyte)(this.aStarData[this.unitList[i].tileX + 1][this.unitList[i].tileY + 1] | 240);
						}
						else if (this.unitList[i].type == 1 && this.unitList[i].anim == 7)
						{
							this.aStarData[this.unitList[i].tileX + 1][this.unitList[i].tileY] = (sbyte)(this.aStarData[this.unitList[i].tileX + 1][this.unitList[i].tileY] | 240);
							this.aStarData[this.unitList[i].tileX + 2][this.unitList[i].tileY] = (sbyte)(this.aStarData[this.unitList[i].tileX + 2][this.unitList[i].tileY] | 240);
						}
					}
				}
				i++;
			}
			i = 0;
			while (i < this.numObjects)
			{
				if (this.objectList[i].visible)
				{
					j = this.objectList[i].type;
					if (this.objectCoords[j][7] != 0)
					{
						// Objects with a nonzero entry 6 add a wall bit along one edge for entry 5
						// tiles. Unflipped objects set bit 2 down the y axis, and flipped ones set
						// bit 1 along x. Other blocking objects fill an entry 4 by entry 5
						// footprint, with the axes swapped when flipped.
						if (this.objectCoords[j][6] != 0)
						{
							if (!this.objectList[i].flipped)
							{
								if (this.objectList[i].tileX != 0)
								{
									dy = 0;
									while (dy < this.objectCoords[j][5])
									{
										this.aStarData[this.objectList[i].tileX][this.objectList[i].tileY + dy] = (sbyte)(this.aStarData[this.objectList[i].tileX][this.objectList[i].tileY + dy] | 2);
										dy++;
									}
								}
							}
							else if (this.objectList[i].tileY != 0)
							{
								dx = 0;
								while (dx < this.objectCoords[j][5])
								{
									this.aStarData[this.objectList[i].tileX + dx][this.objectList[i].tileY] = (sbyte)(this.aStarData[this.objectList[i].tileX + dx][this.objectList[i].tileY] | 1);
									dx++;
								}
							}
						}
						else if (!this.objectList[i].flipped)
						{
							dx = 0;
							while (dx < this.objectCoords[j][4])
							{
								dy = 0;
								while (dy < this.objectCoords[j][5])
								{
									this.aStarData[this.objectList[i].tileX + dx][this.objectList[i].tileY + dy] = (sbyte)(this.aStarData[this.objectList[i].tileX + dx][this.objectList[i].tileY + dy] | 240);
									dy++;
								}
								dx++;
							}
						}
						else
						{
							dx = 0;
							while (dx < this.objectCoords[j][5])
							{
								dy = 0;
								while (dy < this.objectCoords[j][4])
								{
									this.aStarData[this.objectList[i].tileX + dx][this.objectList[i].tileY + dy] = (sbyte)(this.aStarData[this.objectList[i].tileX + dx][this.objectList[i].tileY + dy] | 240);
									dy++;
								}
								dx++;
							}
						}
					}
				}
				i++;
			}
			// Level-specific areas marked occupied for pathing regardless of map data.
			if (this.curLevel == 0 && this.specialEventStatus == 3)
			{
				this.aStarData[15][28] = (sbyte)(this.aStarData[15][28] | 240);
				this.aStarData[15][29] = (sbyte)(this.aStarData[15][29] | 240);
			}
			if (this.curLevel == 2)
			{
				i = 0;
				while (i < 3)
				{
					for (j = 0; j < this.mapHeight; j++)
					{
						this.aStarData[i][j] = (sbyte)(this.aStarData[i][j] | 240);
					}
					i++;
				}
			}
			if (this.curLevel == 3)
			{
				i = 34;
				while (i < 47)
				{
					for (j = 14; j < 26; j++)
					{
						this.aStarData[i][j] = (sbyte)(this.aStarData[i][j] | 240);
					}
					i++;
				}
				if (this.specialEventStatus == 3)
				{
					this.aStarData[44][43] = (sbyte)(this.aStarData[44][43] | 240);
				}
			}
			if (this.gameState == ResidentEvilWM.GAMESTATE_SEARCH)
			{
				this.aStarData[this.player.unit.tileX][this.player.unit.tileY] = (sbyte)(this.aStarData[this.player.unit.tileX][this.player.unit.tileY] | 240);
			}
		}

		/// <summary>
		/// Unlinks toDelete from the singly linked list and returns the possibly new head. If
		/// toDelete is not in the list, the list is returned unchanged.
		/// </summary>
		private AStarNode aStarRemoveNode(AStarNode headNode, AStarNode toDelete)
		{
			if (headNode == toDelete)
			{
				AStarNode result = toDelete.next;
				toDelete.next = null;
				return result;
			}
			AStarNode node = headNode;
			while (node.next != null)
			{
				if (node.next == toDelete)
				{
					if (toDelete.next == null)
					{
						node.next = null;
					}
					else
					{
						node.next = toDelete.next;
						toDelete.next = null;
					}
					break;
				}
				node = node.next;
			}
			return headNode;
		}

		/// <summary>
		/// Pushes onto the front in constant time, so the newest node becomes the head.
		/// </summary>
		private AStarNode aStarAddNode(AStarNode headNode, AStarNode toAdd)
		{
			toAdd.next = headNode;
			return toAdd;
		}

		/// <summary>
		/// dir 1 is +x, 3 is -y, 5 is -x and 7 is +y, matching the tile steps in updateAnims. A
		/// move fails at the map edge, into an occupied tile, or across a wall bit. Bit 2 blocks
		/// the -x side of a tile and bit 8 its +x side; bit 1 blocks the -y side and bit 4 the +y
		/// side. With zoneBounds set, it also fails when the target tile lies in another zone. Any
		/// other dir returns true.
		/// </summary>
		private bool adjacentTileReachable(int x, int y, int dir, bool zoneBounds)
		{
			switch (dir)
			{
			case 1:
				if (x == this.mapWidth - 1)
				{
					return false;
				}
				if ((this.aStarData[x + 1][y] & 240) != 0)
				{
					return false;
				}
				if ((this.aStarData[x][y] & 8) != 0)
				{
					return false;
				}
				if ((this.aStarData[x + 1][y] & 2) != 0)
				{
					return false;
				}
				if (zoneBounds && this.curZone != this.zoneData[x + 1][y])
				{
					return false;
				}
				break;
			case 3:
				if (y == 0)
				{
					return false;
				}
				if ((this.aStarData[x][y - 1] & 240) != 0)
				{
					return false;
				}
				if ((this.aStarData[x][y] & 1) != 0)
				{
					return false;
				}
				if ((this.aStarData[x][y - 1] & 4) != 0)
				{
					return false;
				}
				if (zoneBounds && this.curZone != this.zoneData[x][y - 1])
				{
					return false;
				}
				break;
			case 5:
				if (x == 0)
				{
					return false;
				}
				if ((this.aStarData[x - 1][y] & 240) != 0)
				{
					return false;
				}
				if ((this.aStarData[x][y] & 2) != 0)
				{
					return false;
				}
				if ((this.aStarData[x - 1][y] & 8) != 0)
				{
					return false;
				}
				if (zoneBounds && this.curZone != this.zoneData[x - 1][y])
				{
					return false;
				}
				break;
			case 7:
				if (y == this.mapHeight - 1)
				{
					return false;
				}
				if ((this.aStarData[x][y + 1] & 240) != 0)
				{
					return false;
				}
				if ((this.aStarData[x][y] & 4) != 0)
				{
					return false;
				}
				if ((this.aStarData[x][y + 1] & 1) != 0)
				{
					return false;
				}
				if (zoneBounds && this.curZone != this.zoneData[x][y + 1])
				{
					return false;
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// Best-first search on the tile grid using pooled nodes from aStarNodes, with Manhattan
		/// distance as h. It stores in aStarNextNode the first step from (sx, sy) toward (ex, ey),
		/// or toward the nearest tile reached.
		/// </summary>
		private void doAStar(sbyte sx, sbyte sy, sbyte ex, sbyte ey)
		{
			AStarNode openList = null;
			AStarNode closedList = null;
			AStarNode scan;
			AStarNode current;
			int i = 0;
			AStarNode node = this.aStarNodes[i++];
			node.x = sx;
			node.y = sy;
			node.g = 0;
			node.h = (sbyte)(Math.Abs(node.x - ex) + Math.Abs(node.y - ey));
			node.next = null;
			node.parent = null;
			AStarNode best = node;
			if (sx == ex && sy == ey)
			{
				this.aStarNextNode = node;
				return;
			}
			sbyte startCell = this.aStarData[sx][sy];
			sbyte endCell = this.aStarData[ex][ey];
			// Masks out the occupied bits on the start and goal tiles so the moving unit itself,
			// or a blocker at the goal, does not stop the search. Both are restored after the
			// search.
			this.aStarData[sx][sy] &= 15;
			this.aStarData[ex][ey] &= 15;
			openList = this.aStarAddNode(openList, node);
			for (;;)
			{
				// Linear scan for the lowest g + h; on ties the earlier node in the list wins,
				// which is the most recently added one.
				scan = openList;
				current = scan;
				if (scan == null)
				{
					break;
				}
				while (scan.next != null)
				{
					scan = scan.next;
					if (scan.g + scan.h < current.g + current.h)
					{
						current = scan;
					}
				}
				// best tracks the node nearest the goal by h. An unreachable goal still
				// yields a path toward the closest tile reached.
				if (current.h < best.h)
				{
					best = current;
				}
				if (best.h == 0)
				{
					break;
				}
				// neighbors[j] must correspond to aStarCoords[j]; the order here is dir 3, 5, 7,
				// 1.
				this.neighbors[0] = this.adjacentTileReachable(current.x, current.y, 3, false);
				this.neighbors[1] = this.adjacentTileReachable(current.x, current.y, 5, false);
				this.neighbors[2] = this.adjacentTileReachable(current.x, current.y, 7, false);
				this.neighbors[3] = this.adjacentTileReachable(current.x, current.y, 1, false);
				scan = openList;
				while (scan != null)
				{
					// A tile already in the open or closed list is never added again, so the g it
					// was first given stands.
					for (int j = 0; j < 4; j++)
					{
						if (scan.x == current.x + ResidentEvilWM.aStarCoords[j][0] && scan.y == current.y + ResidentEvilWM.aStarCoords[j][1])
						{
							this.neighbors[j] = false;
						}
					}
					scan = scan.next;
				}
				scan = closedList;
				while (scan != null)
				{
					for (int k = 0; k < 4; k++)
					{
						if (scan.x == current.x + ResidentEvilWM.aStarCoords[k][0] && scan.y == current.y + ResidentEvilWM.aStarCoords[k][1])
						{
							this.neighbors[k] = false;
						}
					}
					scan = scan.next;
				}
				// A random starting direction varies which equally good neighbour is pushed last
				// and so preferred.
				int dir = this.getRandom() % 4;
				for (int k = 0; k < 4; k++)
				{
					if (this.neighbors[dir])
					{
						// The pool holds 150 nodes; once it is used up the search stops and
						// settles for the best node so far.
						if (i == 150)
						{
							break;
						}
						node = this.aStarNodes[i++];
						node.x = (sbyte)(current.x + ResidentEvilWM.aStarCoords[dir][0]);
						node.y = (sbyte)(current.y + ResidentEvilWM.aStarCoords[dir][1]);
						node.g = (sbyte)(current.g + 1);
						node.h = (sbyte)(Math.Abs(node.x - ex) + Math.Abs(node.y - ey));
						node.next = null;
						node.parent = current;
						openList = this.aStarAddNode(openList, node);
					}
					dir = (dir + 1) % 4;
				}
				openList = this.aStarRemoveNode(openList, current);
				closedList = this.aStarAddNode(closedList, current);
				if (i == 150)
				{
					break;
				}
			}
			scan = null;
			// Reverses the parent chain into a list linked by next, running from the start node to
			// best.
			while (best != null)
			{
				best.next = scan;
				scan = best;
				best = best.parent;
			}
			this.aStarData[sx][sy] = startCell;
			this.aStarData[ex][ey] = endCell;
			// When the best node is the start (no reachable neighbour), the start node itself is
			// returned, so callers always get a node.
			this.aStarNextNode = (scan.next != null) ? scan.next : scan;
		}

		/// <summary>
		/// Faces the unit along the axis with the larger distance to (x, y); ties pick the x axis.
		/// Example: from (5, 5) to (7, 6), dx = -2 and dy = -1, so dir 1 (+x).
		/// </summary>
		private void setUnitDirOn(Unit curUnit, int x, int y)
		{
			int dx = curUnit.tileX - x;
			int dy = curUnit.tileY - y;
			if (Math.Abs(dy) > Math.Abs(dx))
			{
				if (dy > 0)
				{
					this.setDir(curUnit, 3);
					return;
				}
				this.setDir(curUnit, 7);
				return;
			}
			else
			{
				if (dx > 0)
				{
					this.setDir(curUnit, 5);
					return;
				}
				this.setDir(curUnit, 1);
				return;
			}
		}

		/// <summary>
		/// Does nothing if the unit is already at (x, y) or still has a target (moveX/moveY &gt;= 0
		/// until updateAnims clears them). Otherwise it records the target, runs doAStar for the
		/// first step, faces that step and starts the walk anim.
		/// </summary>
		private void moveUnitTo(Unit curUnit, int x, int y)
		{
			if (curUnit.tileX == x && curUnit.tileY == y)
			{
				return;
			}
			if (curUnit.moveX >= 0 && curUnit.moveY >= 0)
			{
				return;
			}
			curUnit.moveX = (sbyte)x;
			curUnit.moveY = (sbyte)y;
			this.doAStar(curUnit.tileX, curUnit.tileY, curUnit.moveX, curUnit.moveY);
			this.setUnitDirOn(curUnit, this.aStarNextNode.x, this.aStarNextNode.y);
			this.setAnim(curUnit, 1);
		}
	}
}
