using System;
using System.Windows.Forms;
using System.Net.Mail;

namespace ResidentEvilWindowsMobile
{
	///////////////////////////////////////////////////////////////////////
	//
	// Doodad
	//
	///////////////////////////////////////////////////////////////////////
	public class Doodad
	{
		public SByte index; // 1-based index in list of doodads in zone, not the array
		/// <summary>
		/// These bounds fit easily in an SByte, but nothing here enforces them.
		/// </summary>
		public SByte x; // 0-7
		public SByte y; // 0-9
		public bool visible;
		public bool flipped;

	}
}
