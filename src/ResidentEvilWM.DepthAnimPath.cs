using System;
using System.Drawing;
using System.Windows.Forms;

namespace ResidentEvilWindowsMobile
{
	public partial class ResidentEvilWM : Form
	{
		/// <summary>
		/// Draws scene elements sorted by depth. Dying units (anim 4) that are not alwaysOnTop are
		/// drawn first, under everything. Objects, units, projectiles and feedbacks are then
		/// insertion-sorted into zOrder/zType (0 object, 1 unit, 2 projectile, 3 feedback), drawn
		/// in that order, and finally doors in a neighbouring zone are drawn on top.
		/// </summary>
		private void drawForeground()
		{
			int num;
			int i;
			int j;
			int k;
			int num2;
			Rectangle rectangle = new Rectangle((int)this.graphics.Clip.GetBounds(this.graphics).X, (int)this.graphics.Clip.GetBounds(this.graphics).Y, (int)this.graphics.Clip.GetBounds(this.graphics).Width, (int)this.graphics.Clip.GetBounds(this.graphics).Height);
			this.zSize = 0;
			for (i = 0; i < 32; i++)
			{
				if (this.unitList[i].inUse && this.unitList[i].anim == 4 && !this.unitList[i].alwaysOnTop && this.curZone == (int)this.zoneData[(int)this.unitList[i].tileX][(int)this.unitList[i].tileY])
				{
					j = this.getMapXFromTile(this.unitList[i].tileX, this.unitList[i].tileY) - this.cameraX;
					k = this.getMapYFromTile(this.unitList[i].tileX, this.unitList[i].tileY) - this.cameraY;
					this.drawUnit(this.unitList[i], j, k);
				}
			}
			i = 0;
			while (i < this.numObjects)
			{
				if (this.objectList[(int)i].visible && this.curZone == (int)this.zoneData[(int)this.objectList[(int)i].tileX][(int)this.objectList[(int)i].tileY])
				{
					// Objects with objectCoords[6] == 1 are skipped in this pass, and only those
					// whose sprite box meets the clip rectangle are sorted.
					if (this.objectCoords[(int)this.objectList[(int)i].type][6] != 1)
					{
						j = this.objectList[(int)i].posX - this.cameraX + (int)this.objectCoords[(int)this.objectList[(int)i].type][2];
						k = this.objectList[(int)i].posY - this.cameraY + (int)this.objectCoords[(int)this.objectList[(int)i].type][3];
						Rectangle rectangle2 = new Rectangle(j, k, (int)this.objectCoords[(int)this.objectList[(int)i].type][0], (int)this.objectCoords[(int)this.objectList[(int)i].type][1]);
						if (rectangle.IntersectsWith(rectangle2))
						{
							// The depth key is the object's far corner: tile plus its footprint,
							// with [5] added on X and [4] on Y.
							j = (int)(this.objectList[(int)i].tileX + this.objectCoords[(int)this.objectList[(int)i].type][5]);
							k = (int)(this.objectList[(int)i].tileY + this.objectCoords[(int)this.objectList[(int)i].type][4]);
							num = -1;
							num2 = 0;
							// An element is inserted right after the last element it lies in front
							// of (per pointIntersect). num resets to -1 on each such hit, so only
							// a run of "behind" entries at the tail decides where it goes. If
							// there is no such run, it is appended.
							while (num2 < this.zSize)
							{
								if (this.pointIntersect((int)this.objectList[(int)this.zOrder[num2]].tileX, (int)this.objectList[(int)this.zOrder[num2]].tileY, 0, 0, j, k))
								{
									num = -1;
								}
								else if (num == -1)
								{
									num = num2;
								}
								num2++;
							}
							if (num == -1)
							{
								this.zOrder[(int)this.zSize] = (short)i;
								this.zType[(int)this.zSize] = 0;
							}
							else
							{
								// Shifting right by one needs zOrder and zType to hold at least
								// the total number of elements that can be sorted.
								int l = (int)this.zSize;
								while (l > num)
								{
									this.zOrder[l] = this.zOrder[l - 1];
									this.zType[l] = this.zType[l - 1];
									l--;
								}
								this.zOrder[num] = (short)i;
								this.zType[num] = 0;
							}
							this.zSize += 1;
						}
					}
				}
				i++;
			}
			i = 0;
			while (i < 32)
			{
				if (this.unitList[i].inUse && this.curZone == (int)this.zoneData[(int)this.unitList[i].tileX][(int)this.unitList[i].tileY])
				{
					if (this.unitList[i].anim != 4 || this.unitList[i].alwaysOnTop)
					{
						// Units use tile+1 as their depth key, like an object with a 1x1
						// footprint.
						j = (int)(this.unitList[i].tileX + 1);
						k = (int)(this.unitList[i].tileY + 1);
						num = -1;
						num2 = 0;
						while (num2 < this.zSize)
						{
							sbyte b = this.zType[num2];
							if (b == 0)
							{
								if (this.pointIntersect((int)this.objectList[(int)this.zOrder[num2]].tileX, (int)this.objectList[(int)this.zOrder[num2]].tileY, 0, 0, j, k))
								{
									num = -1;
								}
								else if (num == -1)
								{
									num = num2;
								}
							}
							else if (b == 1)
							{
								if (this.pointIntersect((int)this.unitList[(int)this.zOrder[num2]].tileX, (int)this.unitList[(int)this.zOrder[num2]].tileY, 0, 0, j, k))
								{
									num = -1;
								}
								else if (num == -1)
								{
									num = num2;
								}
							}
							num2++;
						}
						if (num == -1)
						{
							this.zOrder[(int)this.zSize] = (short)i;
							this.zType[(int)this.zSize] = 1;
						}
						else
						{
							int l = (int)this.zSize;
							while (l > num)
							{
								this.zOrder[l] = this.zOrder[l - 1];
								this.zType[l] = this.zType[l - 1];
								l--;
							}
							this.zOrder[num] = (short)i;
							this.zType[num] = 1;
						}
						this.zSize += 1;
					}
				}
				i++;
			}
			i = 0;
			while (i < 10)
			{
				if (this.projectiles[i].inUse)
				{
					j = (int)this.projectiles[i].feedback.tileX;
					k = (int)this.projectiles[i].feedback.tileY;
					num = -1;
					num2 = 0;
					while (num2 < this.zSize)
					{
						sbyte b2 = this.zType[num2];
						if (b2 == 0)
						{
							// Projectiles and feedbacks compare against tiles directly, with no
							// pointIntersect, and against each other by screen y.
							if (j >= (int)this.objectList[(int)this.zOrder[num2]].tileX && k >= (int)this.objectList[(int)this.zOrder[num2]].tileY)
							{
								num = -1;
							}
							else if (num == -1)
							{
								num = num2;
							}
						}
						else if (b2 == 1)
						{
							if (j >= (int)this.unitList[(int)this.zOrder[num2]].tileX && k >= (int)this.unitList[(int)this.zOrder[num2]].tileY)
							{
								num = -1;
							}
							else if (num == -1)
							{
								num = num2;
							}
						}
						else if (b2 == 2)
						{
							if ((int)this.projectiles[i].feedback.y >= (int)this.projectiles[(int)this.zOrder[num2]].feedback.y)
							{
								num = -1;
							}
							else if (num == -1)
							{
								num = num2;
							}
						}
						num2++;
					}
					if (num == -1)
					{
						this.zOrder[(int)this.zSize] = (short)i;
						this.zType[(int)this.zSize] = 2;
					}
					else
					{
						int l = (int)this.zSize;
						while (l > num)
						{
							this.zOrder[l] = this.zOrder[l - 1];
							this.zType[l] = this.zType[l - 1];
							l--;
						}
						this.zOrder[num] = (short)i;
						this.zType[num] = 2;
					}
					this.zSize += 1;
				}
				i++;
			}
			i = 0;
			while (i < 5)
			{
				if (this.feedbacks[i].inUse)
				{
					j = (int)this.feedbacks[i].tileX;
					k = (int)this.feedbacks[i].tileY;
					num = -1;
					num2 = 0;
					while (num2 < this.zSize)
					{
						sbyte type = this.zType[num2];
						if (type == 0)
						{
							if (j >= (int)this.objectList[(int)this.zOrder[num2]].tileX && k >= (int)this.objectList[(int)this.zOrder[num2]].tileY)
							{
								num = -1;
							}
							else if (num == -1)
							{
								num = num2;
							}
						}
						else if (type == 1)
						{
							if (j >= (int)this.unitList[(int)this.zOrder[num2]].tileX && k >= (int)this.unitList[(int)this.zOrder[num2]].tileY)
							{
								num = -1;
							}
							else if (num == -1)
							{
								num = num2;
							}
						}
						else if (type == 2)
						{
							if ((int)this.feedbacks[i].y >= (int)this.projectiles[(int)this.zOrder[num2]].feedback.y)
							{
								num = -1;
							}
							else if (num == -1)
							{
								num = num2;
							}
						}
						else if (type == 3)
						{
							if ((int)this.feedbacks[i].y >= (int)this.feedbacks[(int)this.zOrder[num2]].y)
							{
								num = -1;
							}
							else if (num == -1)
							{
								num = num2;
							}
						}
						num2++;
					}
					if (num == -1)
					{
						this.zOrder[(int)this.zSize] = (short)i;
						this.zType[(int)this.zSize] = 3;
					}
					else
					{
						int l = (int)this.zSize;
						while (l > num)
						{
							this.zOrder[l] = this.zOrder[l - 1];
							this.zType[l] = this.zType[l - 1];
							l--;
						}
						this.zOrder[num] = (short)i;
						this.zType[num] = 3;
					}
					this.zSize += 1;
				}
				i++;
			}
			i = 0;
			while (i < this.zSize)
			{
				sbyte b3 = this.zType[i];
				if (b3 == 0)
				{
					this.drawObject(this.zOrder[i], this.objectList[(int)this.zOrder[i]].posX - this.cameraX, this.objectList[(int)this.zOrder[i]].posY - this.cameraY);
				}
				else if (b3 == 1)
				{
					j = this.getMapXFromTile(this.unitList[(int)this.zOrder[i]].tileX, this.unitList[(int)this.zOrder[i]].tileY) - this.cameraX;
					k = this.getMapYFromTile(this.unitList[(int)this.zOrder[i]].tileX, this.unitList[(int)this.zOrder[i]].tileY) - this.cameraY;
					this.drawUnit(this.unitList[(int)this.zOrder[i]], j, k);
				}
				else if (b3 == 2)
				{
					this.drawProjectile(this.zOrder[i]);
				}
				else if (b3 == 3)
				{
					this.drawFeedback(this.zOrder[i]);
				}
				i++;
			}
			// A door that belongs to another zone is still drawn when the tile before it, on the
			// side given by flipped, is in the current zone, so doorways on the room edge stay
			// visible.
			for (i = 0; i < (int)this.numObjects; i++)
			{
				if (this.objectList[i].door && this.objectList[i].visible && this.curZone != (int)this.zoneData[(int)this.objectList[i].tileX][(int)this.objectList[i].tileY])
				{
					bool adjacent;
					if (!this.objectList[i].flipped)
					{
						adjacent = this.objectList[i].tileX != 0 && this.curZone == (int)this.zoneData[(int)(this.objectList[i].tileX - 1)][(int)this.objectList[i].tileY];
					}
					else
					{
						adjacent = this.objectList[i].tileY != 0 && this.curZone == (int)this.zoneData[(int)this.objectList[i].tileX][(int)(this.objectList[i].tileY - 1)];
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
		/// Scales a per-frame speed by deltaTime / 64 and clamps the result to [1, 65536/numFrames
		/// + 1]. The lower bound keeps animations advancing. The upper bound keeps a slow frame
		/// from skipping more than about one frame. Example: speed 512, deltaTime 32 gives 256.
		/// With numFrames 8 the upper bound is 8193.
		/// </summary>
		private int getAdjustedSpeed(int speed, int numFrames)
		{
			int num = speed * this.deltaTime >> 6;
			num = this.clamp(num, 1, 65536 / numFrames + 1);
			return num;
		}

		/// <summary>
		/// Advances the 16-bit fixed-point animation phase uAnim and, once it reaches 65534,
		/// applies the end-of-cycle transition. Units that were just set by setAnim (ignoreUpdate)
		/// skip one tick, so frame 0 gets shown.
		/// </summary>
		private void updateAnims()
		{
			if (this.paused)
			{
				return;
			}
			Unit unit;
			for (int i = 0; i < 32; i++)
			{
				if (this.unitList[i].inUse && !this.unitList[i].ignoreUpdate)
				{
					if (this.curZone == (int)this.zoneData[(int)this.unitList[i].tileX][(int)this.unitList[i].tileY] || this.isUnitSpecial(this.unitList[i]))
					{
						unit = this.unitList[i];
						unit.newAnimCycle = false;
						// Anims with a speed of 0 never advance and never finish a cycle.
						if (this.anims[(int)unit.type][(int)unit.anim][1] != 0)
						{
							unit.uAnim += this.getAdjustedSpeed((int)this.anims[(int)unit.type][(int)unit.anim][1] * 256, (int)this.anims[(int)unit.type][(int)unit.anim][0]);
							if (unit.uAnim >= 65534)
							{
								unit.uAnim = 0;
								unit.newAnimCycle = true;
								// For movement anims, where [2] equals the frame count, the tile
								// step is committed only at the end of the cycle. Example: dir 1
								// adds 1 to tileX.
								if ((int)this.anims[(int)unit.type][(int)unit.anim][2] == (int)this.anims[(int)unit.type][(int)unit.anim][0])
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
								if (this.isUnitDoneMoving(unit))
								{
									unit.moveX = -1;
									unit.moveY = -1;
								}
								switch (unit.type)
								{
								case 0:
									switch (unit.anim)
									{
									case 4:
										// The player dying ends in initLoop, and the return skips
										// the rest of the updates for this tick.
										this.initLoop(1, ResidentEvilWM.GAMESTATE_MENU);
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
										// An idle anim other than these falls back to 0 only if no
										// movement was recorded this tick.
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
										if ((int)this.eventStatus == 2 || !this.isUnitDoneMoving(unit))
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
							if (this.anims[(int)unit.type][(int)unit.anim][2] != 0)
							{
								unit.lastMoveTime = this.curTime;
							}
							unit.lastFrame = unit.frame;
							// frame = uAnim * frames / 65536. Example: uAnim 32768 with 8 frames
							// gives frame 4.
							unit.frame = (sbyte)((int)unit.uAnim * (int)this.anims[(int)unit.type][(int)unit.anim][0] >> 16);
						}
					}
				}
			}
			for (int i = 0; i < 5; i++)
			{
				if (this.feedbacks[i].inUse && !this.feedbacks[i].ignoreUpdate)
				{
					this.feedbacks[i].uAnim += this.getAdjustedSpeed((int)ResidentEvilWM.feedbackAnims[(int)this.feedbacks[i].type][1] * 256, (int)ResidentEvilWM.feedbackAnims[(int)this.feedbacks[i].type][0]);
					this.feedbacks[i].frame = (sbyte)((int)this.feedbacks[i].uAnim * (int)ResidentEvilWM.feedbackAnims[(int)this.feedbacks[i].type][0] >> 16);
					// Feedbacks are single-shot and freed at the end of their cycle. Projectile
					// sprites loop instead.
					if (this.feedbacks[i].uAnim >= 65534)
					{
						this.feedbacks[i].inUse = false;
					}
				}
			}
			for (int i = 0; i < 10; i++)
			{
				if (this.projectiles[i].inUse && !this.projectiles[i].feedback.ignoreUpdate)
				{
					this.projectiles[i].feedback.uAnim += this.getAdjustedSpeed((int)ResidentEvilWM.feedbackAnims[(int)this.projectiles[i].feedback.type][1] * 256, (int)ResidentEvilWM.feedbackAnims[(int)this.projectiles[i].feedback.type][0]);
					this.projectiles[i].feedback.frame = (sbyte)((int)this.projectiles[i].feedback.uAnim * (int)ResidentEvilWM.feedbackAnims[(int)this.projectiles[i].feedback.type][0] >> 16);
					if (this.projectiles[i].feedback.uAnim >= 65534)
					{
						this.projectiles[i].feedback.uAnim = 0;
						this.projectiles[i].feedback.frame = 0;
					}
				}
			}
		}

		/// <summary>
		/// Clears the one-tick skip set by setAnim. This is only for live entries, and is skipped
		/// while paused, like updateAnims.
		/// </summary>
		private void flushAnims()
		{
			if (this.paused)
			{
				return;
			}
			for (int i = 0; i < 32; i++)
			{
				if (this.unitList[i].inUse)
				{
					this.unitList[i].ignoreUpdate = false;
				}
			}
			for (int i = 0; i < 5; i++)
			{
				if (this.feedbacks[i].inUse)
				{
					this.feedbacks[i].ignoreUpdate = false;
				}
			}
			for (int i = 0; i < 10; i++)
			{
				if (this.projectiles[i].inUse)
				{
					this.projectiles[i].feedback.ignoreUpdate = false;
				}
			}
		}

		/// <summary>
		/// Switches a unit to an anim and restarts it at phase 0. Anim 5 is refused for every unit
		/// once the player's health is 0. Anims with no frames fall back to 1 (walk).
		/// </summary>
		private void setAnim(Unit curUnit, int anim)
		{
			if (this.player.unit.curHealth <= 0 && anim == 5)
			{
				return;
			}
			if (this.anims[(int)curUnit.type][anim][0] == 0)
			{
				anim = 1;
			}
			// In battle or run mode, idle and walk map to their combat variants when the type has
			// them. A repeated 12 becomes 13. The player's idle and attack anims then vary with
			// curWeapon.
			if ((this.gameState & ResidentEvilWM.GAMESTATE_BATTLE) != 0 || this.runMode)
			{
				if (anim == 0 && this.anims[(int)curUnit.type][8][0] != 0)
				{
					anim = 8;
				}
				if (anim == 1 && this.anims[(int)curUnit.type][12][0] != 0)
				{
					anim = 12;
				}
				if (anim == 12 && curUnit.anim == 12)
				{
					anim = 13;
				}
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
			// ignoreUpdate stops updateAnims from advancing this anim until flushAnims runs.
			curUnit.ignoreUpdate = true;
			curUnit.lastMoveTime = this.curTime;
			if (anim == 5 || anim == 6 || anim == 7)
			{
				curUnit.lastAttackTime = this.curTime;
			}
			// Moving anims need an odd direction (1, 3, 5, 7), so an even dir is turned to the
			// next one.
			if (this.anims[(int)curUnit.type][(int)curUnit.anim][2] != 0 && curUnit.dir % 2 == 0)
			{
				this.setDir(curUnit, curUnit.dir + 1);
			}
		}

		/// <summary>
		/// Rebuilds the walkability grid. In each cell, bit 1 means a wall on the top side and bit
		/// 2 a wall on the left side, as adjacentTileReachable reads them. The 0xF0 nibble marks
		/// the tile as occupied. Bits 4 and 8 are tested elsewhere but never set here.
		/// </summary>
		private void aStarSetup()
		{
			int i;
			int j;
			int num;
			int num2;
			for (i = 0; i < this.mapWidth; i++)
			{
				for (j = 0; j < this.mapHeight; j++)
				{
					this.aStarData[i][j] = 0;
					if (this.leftWallData[i][j] != -1)
					{
						this.aStarData[i][j] = (sbyte)((int)this.aStarData[i][j] | 2);
					}
					if (this.rightWallData[i][j] != -1)
					{
						this.aStarData[i][j] = (sbyte)((int)this.aStarData[i][j] | 1);
					}
				}
			}
			// Index 0 is skipped, so unit 0 never blocks paths.
			i = 1;
			while (i < 32)
			{
				if (this.unitList[i].inUse)
				{
					// Type 11 occupies its tile and the tile to the right, whatever its anim.
					if (this.unitList[i].type == 11)
					{
						this.aStarData[(int)this.unitList[i].tileX][(int)this.unitList[i].tileY] = (sbyte)((int)this.aStarData[(int)this.unitList[i].tileX][(int)this.unitList[i].tileY] | 240);
						this.aStarData[(int)(this.unitList[i].tileX + 1)][(int)this.unitList[i].tileY] = (sbyte)((int)this.aStarData[(int)(this.unitList[i].tileX + 1)][(int)this.unitList[i].tileY] | 240);
					}
					// Units in anim 3 or 4 add no blocking for their body. Other types not listed
					// here never block.
					if (this.unitList[i].anim != 3 && this.unitList[i].anim != 4)
					{
						if (this.unitList[i].type == 3 || this.unitList[i].type == 4 || this.unitList[i].type == 5)
						{
							this.aStarData[(int)this.unitList[i].tileX][(int)this.unitList[i].tileY] = (sbyte)((int)this.aStarData[(int)this.unitList[i].tileX][(int)this.unitList[i].tileY] | 240);
						}
						else if (this.unitList[i].type == 6)
						{
							this.aStarData[(int)(this.unitList[i].tileX - 1)][(int)(this.unitList[i].tileY - 1)] = (sbyte)((int)this.aStarData[(int)(this.unitList[i].tileX - 1)][(int)(this.unitList[i].tileY - 1)] | 240);
							this.aStarData[(int)this.unitList[i].tileX][(int)(this.unitList[i].tileY - 1)] = (sbyte)((int)this.aStarData[(int)this.unitList[i].tileX][(int)(this.unitList[i].tileY - 1)] | 240);
							this.aStarData[(int)(this.unitList[i].tileX + 1)][(int)(this.unitList[i].tileY - 1)] = (sbyte)((int)this.aStarData[(int)(this.unitList[i].tileX + 1)][(int)(this.unitList[i].tileY - 1)] | 240);
							this.aStarData[(int)(this.unitList[i].tileX - 1)][(int)this.unitList[i].tileY] = (sbyte)((int)this.aStarData[(int)(this.unitList[i].tileX - 1)][(int)this.unitList[i].tileY] | 240);
							this.aStarData[(int)this.unitList[i].tileX][(int)this.unitList[i].tileY] = (sbyte)((int)this.aStarData[(int)this.unitList[i].tileX][(int)this.unitList[i].tileY] | 240);
							this.aStarData[(int)(this.unitList[i].tileX + 1)][(int)this.unitList[i].tileY] = (sbyte)((int)this.aStarData[(int)(this.unitList[i].tileX + 1)][(int)this.unitList[i].tileY] | 240);
							this.aStarData[(int)(this.unitList[i].tileX - 1)][(int)(this.unitList[i].tileY + 1)] = (sbyte)((int)this.aStarData[(int)(this.unitList[i].tileX - 1)][(int)(this.unitList[i].tileY + 1)] | 240);
							this.aStarData[(int)this.unitList[i].tileX][(int)(this.unitList[i].tileY + 1)] = (sbyte)((int)this.aStarData[(int)this.unitList[i].tileX][(int)(this.unitList[i].tileY + 1)] | 240);
							this.aStarData[(int)(this.unitList[i].tileX + 1)][(int)(this.unitList[i].tileY + 1)] = (sbyte)((int)this.aStarData[(int)(this.unitList[i].tileX + 1)][(int)(this.unitList[i].tileY + 1)] | 240);
						}
						else if (this.unitList[i].type == 1 && this.unitList[i].anim == 7)
						{
							this.aStarData[(int)(this.unitList[i].tileX + 1)][(int)this.unitList[i].tileY] = (sbyte)((int)this.aStarData[(int)(this.unitList[i].tileX + 1)][(int)this.unitList[i].tileY] | 240);
							this.aStarData[(int)(this.unitList[i].tileX + 2)][(int)this.unitList[i].tileY] = (sbyte)((int)this.aStarData[(int)(this.unitList[i].tileX + 2)][(int)this.unitList[i].tileY] | 240);
						}
					}
				}
				i++;
			}
			i = 0;
			while (i < this.numObjects)
			{
				if (this.objectList[(int)i].visible)
				{
					j = (int)this.objectList[(int)i].type;
					if (this.objectCoords[j][7] != 0)
					{
						// Objects with objectCoords[6] set act as doors or walls and set a wall
						// edge bit instead of occupancy. Their width comes from [5], and the
						// flipped flag selects the edge axis. Tile 0 is skipped because there is
						// no neighbour on that side.
						if (this.objectCoords[j][6] != 0)
						{
							if (!this.objectList[(int)i].flipped)
							{
								if ((int)this.objectList[(int)i].tileX != 0)
								{
									num2 = 0;
									while (num2 < (int)this.objectCoords[j][5])
									{
										this.aStarData[(int)this.objectList[(int)i].tileX][(int)(this.objectList[(int)i].tileY + num2)] = (sbyte)((int)this.aStarData[(int)this.objectList[(int)i].tileX][(int)(this.objectList[(int)i].tileY + num2)] | 2);
										num2++;
									}
								}
							}
							else if ((int)this.objectList[(int)i].tileY != 0)
							{
								num2 = 0;
								while (num2 < (int)this.objectCoords[j][5])
								{
									this.aStarData[(int)(this.objectList[(int)i].tileX + num2)][(int)this.objectList[(int)i].tileY] = (sbyte)((int)this.aStarData[(int)(this.objectList[(int)i].tileX + num2)][(int)this.objectList[(int)i].tileY] | 1);
									num2++;
								}
							}
						}
						else if (!this.objectList[(int)i].flipped)
						{
							num2 = 0;
							while (num2 < (int)this.objectCoords[j][4])
							{
								num = 0;
								while (num < (int)this.objectCoords[j][5])
								{
									this.aStarData[(int)(this.objectList[(int)i].tileX + num2)][(int)(this.objectList[(int)i].tileY + num)] = (sbyte)((int)this.aStarData[(int)(this.objectList[(int)i].tileX + num2)][(int)(this.objectList[(int)i].tileY + num)] | 240);
									num++;
								}
								num2++;
							}
						}
						else
						{
							num2 = 0;
							while (num2 < (int)this.objectCoords[j][5])
							{
								num = 0;
								while (num < (int)this.objectCoords[j][4])
								{
									this.aStarData[(int)(this.objectList[(int)i].tileX + num2)][(int)(this.objectList[(int)i].tileY + num)] = (sbyte)((int)this.aStarData[(int)(this.objectList[(int)i].tileX + num2)][(int)(this.objectList[(int)i].tileY + num)] | 240);
									num++;
								}
								num2++;
							}
						}
					}
				}
				i++;
			}
			// Level-specific blockers keyed on curLevel and specialEventStatus, with fixed tile
			// coordinates.
			if (this.curLevel == 0 && this.specialEventStatus == 3)
			{
				this.aStarData[15][28] = (sbyte)((int)this.aStarData[15][28] | 240);
				this.aStarData[15][29] = (sbyte)((int)this.aStarData[15][29] | 240);
			}
			if (this.curLevel == 2)
			{
				i = 0;
				while (i < 3)
				{
					for (j = 0; j < (int)this.mapHeight; j++)
					{
						this.aStarData[i][j] = (sbyte)((int)this.aStarData[i][j] | 240);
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
						this.aStarData[i][j] = (sbyte)((int)this.aStarData[i][j] | 240);
					}
					i++;
				}
				if (this.specialEventStatus == 3)
				{
					this.aStarData[44][43] = (sbyte)((int)this.aStarData[44][43] | 240);
				}
			}
			// In search state the player's own tile is marked occupied.
			if (this.gameState == ResidentEvilWM.GAMESTATE_SEARCH)
			{
				this.aStarData[(int)this.player.unit.tileX][(int)this.player.unit.tileY] = (sbyte)((int)this.aStarData[(int)this.player.unit.tileX][(int)this.player.unit.tileY] | 240);
			}
		}

		/// <summary>
		/// Unlinks toDelete from the singly linked list and returns the new head. If the node is
		/// not in the list, the list is left unchanged.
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
		/// Pushes onto the front in O(1). Insertion order matters to the tie-breaking in doAStar.
		/// </summary>
		private AStarNode aStarAddNode(AStarNode headNode, AStarNode toAdd)
		{
			toAdd.next = headNode;
			return toAdd;
		}

		/// <summary>
		/// Returns whether a unit can step from (x,y) one tile in dir (1 right, 3 up, 5 left, 7
		/// down). A step is blocked by the map edge, by an occupied target tile, by a wall bit on
		/// the shared edge (held by either tile), or, when zoneBounds is set, by a change of zone.
		/// </summary>
		private bool adjacentTileReachable(int x, int y, int dir, bool zoneBounds)
		{
			switch (dir)
			{
			case 1:
				if (x == (int)(this.mapWidth - 1))
				{
					return false;
				}
				if (((int)this.aStarData[x + 1][y] & 240) != 0)
				{
					return false;
				}
				if (((int)this.aStarData[x][y] & 8) != 0)
				{
					return false;
				}
				if (((int)this.aStarData[x + 1][y] & 2) != 0)
				{
					return false;
				}
				if (zoneBounds && (int)this.curZone != (int)this.zoneData[x + 1][y])
				{
					return false;
				}
				break;
			case 3:
				if (y == 0)
				{
					return false;
				}
				if (((int)this.aStarData[x][y - 1] & 240) != 0)
				{
					return false;
				}
				if (((int)this.aStarData[x][y] & 1) != 0)
				{
					return false;
				}
				if (((int)this.aStarData[x][y - 1] & 4) != 0)
				{
					return false;
				}
				if (zoneBounds && (int)this.curZone != (int)this.zoneData[x][y - 1])
				{
					return false;
				}
				break;
			case 5:
				if (x == 0)
				{
					return false;
				}
				if (((int)this.aStarData[x - 1][y] & 240) != 0)
				{
					return false;
				}
				if (((int)this.aStarData[x][y] & 2) != 0)
				{
					return false;
				}
				if (((int)this.aStarData[x - 1][y] & 8) != 0)
				{
					return false;
				}
				if (zoneBounds && (int)this.curZone != (int)this.zoneData[x - 1][y])
				{
					return false;
				}
				break;
			case 7:
				if (y == (int)(this.mapHeight - 1))
				{
					return false;
				}
				if (((int)this.aStarData[x][y + 1] & 240) != 0)
				{
					return false;
				}
				if (((int)this.aStarData[x][y] & 4) != 0)
				{
					return false;
				}
				if (((int)this.aStarData[x][y + 1] & 1) != 0)
				{
					return false;
				}
				if (zoneBounds && (int)this.curZone != (int)this.zoneData[x][y + 1])
				{
					return false;
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// Grid A* from (sx,sy) to (ex,ey). On return aStarNextNode is the first step after the
		/// start, or the start node itself when start equals end. Nodes come from a pool of 150, so
		/// a search that runs out of nodes stops and paths toward the node with the smallest h
		/// found so far.
		/// </summary>
		private void doAStar(sbyte sx, sbyte sy, sbyte ex, sbyte ey)
		{
			AStarNode aStarNode = null;
			AStarNode aStarNode2 = null;
			AStarNode aStarNode5;
			AStarNode aStarNode6;
			int i = 0;
			AStarNode aStarNode3 = this.aStarNodes[i++];
			aStarNode3.x = sx;
			aStarNode3.y = sy;
			aStarNode3.g = 0;
			aStarNode3.h = (sbyte)(Math.Abs((int)(aStarNode3.x - ex)) + Math.Abs((int)(aStarNode3.y - ey)));
			aStarNode3.next = null;
			aStarNode3.parent = null;
			AStarNode aStarNode4 = aStarNode3;
			if (sx == ex && sy == ey)
			{
				this.aStarNextNode = aStarNode3;
				return;
			}
			sbyte b = this.aStarData[(int)sx][(int)sy];
			sbyte b2 = this.aStarData[(int)ex][(int)ey];
			// The start and end tiles lose their occupant bits (the high nibble) for the search,
			// so the unit standing there or the target's own occupant never blocks the path. Both
			// values are put back before returning.
			this.aStarData[(int)sx][(int)sy] &= 15;
			this.aStarData[(int)ex][(int)ey] &= 15;
			aStarNode = this.aStarAddNode(aStarNode, aStarNode3);
			for (;;)
			{
				// The open list is unsorted, so each step scans the whole list for the lowest g+h.
				// A tie keeps the earlier node, which is the one added most recently.
				aStarNode5 = aStarNode;
				aStarNode6 = aStarNode5;
				if (aStarNode5 == null)
				{
					break;
				}
				while (aStarNode5.next != null)
				{
					aStarNode5 = aStarNode5.next;
					if (aStarNode5.g + aStarNode5.h < aStarNode6.g + aStarNode6.h)
					{
						aStarNode6 = aStarNode5;
					}
				}
				// aStarNode4 tracks the node nearest the goal by h. An unreachable goal still
				// yields a path toward the closest tile reached.
				if (aStarNode6.h < aStarNode4.h)
				{
					aStarNode4 = aStarNode6;
				}
				if (aStarNode4.h == 0)
				{
					break;
				}
				// neighbors[] is ordered to match aStarCoords: up (dir 3), left (5), down (7),
				// right (1), and the searches here ignore zone bounds.
				this.neighbors[0] = this.adjacentTileReachable((int)aStarNode6.x, (int)aStarNode6.y, 3, false);
				this.neighbors[1] = this.adjacentTileReachable((int)aStarNode6.x, (int)aStarNode6.y, 5, false);
				this.neighbors[2] = this.adjacentTileReachable((int)aStarNode6.x, (int)aStarNode6.y, 7, false);
				this.neighbors[3] = this.adjacentTileReachable((int)aStarNode6.x, (int)aStarNode6.y, 1, false);
				// A neighbour already present on the open or closed list is skipped, and its g is
				// never lowered. Paths are therefore not guaranteed shortest.
				aStarNode5 = aStarNode;
				while (aStarNode5 != null)
				{
					for (int j = 0; j < 4; j++)
					{
						if (aStarNode5.x == aStarNode6.x + ResidentEvilWM.aStarCoords[j][0] && aStarNode5.y == aStarNode6.y + ResidentEvilWM.aStarCoords[j][1])
						{
							this.neighbors[j] = false;
						}
					}
					aStarNode5 = aStarNode5.next;
				}
				aStarNode5 = aStarNode2;
				while (aStarNode5 != null)
				{
					for (int k = 0; k < 4; k++)
					{
						if (aStarNode5.x == aStarNode6.x + ResidentEvilWM.aStarCoords[k][0] && aStarNode5.y == aStarNode6.y + ResidentEvilWM.aStarCoords[k][1])
						{
							this.neighbors[k] = false;
						}
					}
					aStarNode5 = aStarNode5.next;
				}
				// A random starting direction varies the order in which equal-cost tiles are
				// queued, so units do not always bend the same way.
				int num = this.getRandom() % 4;
				for (int k = 0; k < 4; k++)
				{
					if (this.neighbors[num])
					{
						// Node pool exhausted. Both this inner break and the outer one below stop
						// the search early.
						if (i == 150)
						{
							break;
						}
						aStarNode3 = this.aStarNodes[i++];
						aStarNode3.x = (sbyte)(aStarNode6.x + ResidentEvilWM.aStarCoords[num][0]);
						aStarNode3.y = (sbyte)(aStarNode6.y + ResidentEvilWM.aStarCoords[num][1]);
						aStarNode3.g = (sbyte)(aStarNode6.g + 1);
						aStarNode3.h = (sbyte)(Math.Abs((int)(aStarNode3.x - ex)) + Math.Abs((int)(aStarNode3.y - ey)));
						aStarNode3.next = null;
						aStarNode3.parent = aStarNode6;
						aStarNode = this.aStarAddNode(aStarNode, aStarNode3);
					}
					num = (num + 1) % 4;
				}
				aStarNode = this.aStarRemoveNode(aStarNode, aStarNode6);
				aStarNode2 = this.aStarAddNode(aStarNode2, aStarNode6);
				if (i == 150)
				{
					break;
				}
			}
			// The parent chain is reversed into a forward list through next, so the head is the
			// start and head.next is the first move. This overwrites next, so the open and closed
			// lists are no longer valid afterwards.
			aStarNode5 = null;
			while (aStarNode4 != null)
			{
				aStarNode4.next = aStarNode5;
				aStarNode5 = aStarNode4;
				aStarNode4 = aStarNode4.parent;
			}
			this.aStarData[(int)sx][(int)sy] = b;
			this.aStarData[(int)ex][(int)ey] = b2;
			// When the best node is the start (no reachable neighbour), the start node itself is
			// returned, so callers always get a node.
			this.aStarNextNode = (aStarNode5.next != null) ? aStarNode5.next : aStarNode5;
		}

		/// <summary>
		/// Faces the unit toward (x,y) along the dominant axis. Ties go to the X axis.
		/// </summary>
		private void setUnitDirOn(Unit curUnit, int x, int y)
		{
			int num = (int)curUnit.tileX - x;
			int num2 = (int)curUnit.tileY - y;
			if (Math.Abs(num2) > Math.Abs(num))
			{
				if (num2 > 0)
				{
					this.setDir(curUnit, 3);
					return;
				}
				this.setDir(curUnit, 7);
				return;
			}
			else
			{
				if (num > 0)
				{
					this.setDir(curUnit, 5);
					return;
				}
				this.setDir(curUnit, 1);
				return;
			}
		}

		/// <summary>
		/// Starts a path to (x,y) unless the unit is already there or already has a move target
		/// (moveX/moveY &gt;= 0; -1 means none). Only the first step's facing is set here.
		/// </summary>
		private void moveUnitTo(Unit curUnit, int x, int y)
		{
			if ((int)curUnit.tileX == x && (int)curUnit.tileY == y)
			{
				return;
			}
			if ((int)curUnit.moveX >= 0 && (int)curUnit.moveY >= 0)
			{
				return;
			}
			curUnit.moveX = (sbyte)x;
			curUnit.moveY = (sbyte)y;
			this.doAStar(curUnit.tileX, curUnit.tileY, curUnit.moveX, curUnit.moveY);
			this.setUnitDirOn(curUnit, (int)this.aStarNextNode.x, (int)this.aStarNextNode.y);
			this.setAnim(curUnit, 1);
		}
	}
}
