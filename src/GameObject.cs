using System;
using System.Windows.Forms;
using System.Net.Mail;

namespace ResidentEvilWindowsMobile
{
	///////////////////////////////////////////////////////////////////////
	//
	// GameObject
	//
	///////////////////////////////////////////////////////////////////////
	public class GameObject
	{
		public SByte type; // eg. lightbulb, desk, etc
		public SByte tileX; // X placement on tile grid
		public SByte tileY; // Y placement on tile grid
		public bool door;
		public bool visible;
		public bool flipped;
		/// <summary>
		/// The doodad count below is kept apart from this array, so the two must be changed
		/// together.
		/// </summary>
		public Doodad[] doodads;
		public SByte numDoodads;
		/// <summary>
		/// These are plain ints, unlike the SByte tile coordinates above, so they are not held to
		/// the -128..127 range.
		/// </summary>
		public int posX;
		public int posY;
	}
}
