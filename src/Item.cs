/*
 * Plain data holder with public fields and no methods; the name and heading are kept as character
 * arrays, not strings.
 */
using System;
using System.Windows.Forms;
using System.Net.Mail;

namespace ResidentEvilWindowsMobile
{
	///////////////////////////////////////////////////////////////////////
	//
	// Item
	//
	///////////////////////////////////////////////////////////////////////
	public class Item
	{
		public bool acquired;
		public SByte type;
		public char[] name;
		public char[] heading;
		public SByte imageIndex;
		public Int16 scriptIndex;
		/// <summary>
		/// This count is stored apart from the length of the events array.
		/// </summary>
		public SByte numEvents;
		public ObjectEvent[] events;
	
	}
}
