/*
 * Plain data holder for the player with no methods. The unit and the ammo array are created on
 * construction, while items stays null until it is assigned.
 */
using System;
using System.Windows.Forms;
using System.Net.Mail;

namespace ResidentEvilWindowsMobile
{
	///////////////////////////////////////////////////////////////////////
	//
	// Player
	//
	///////////////////////////////////////////////////////////////////////
	public class Player
	{

		/// <summary>
		/// Sets the length of the ammo array to seven.
		/// </summary>
		private const int NUM_WEAPONS = 7;

		public Unit unit = new Unit();
		public SByte numItems;
		public Item[] items;
		public SByte curItem;
		public SByte numHeldItems;

		public SByte[] ammo = new SByte[NUM_WEAPONS];

		public SByte curWeapon;
		public bool turnLeft;
		public bool turnRight;
		public bool turnAround;

	}
}
