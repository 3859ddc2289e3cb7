/*
 * Plain data holder that pairs an ObjectEvent array with a count stored apart from it; the array
 * starts as null.
 */
using System;
using System.Windows.Forms;
using System.Net.Mail;

namespace ResidentEvilWindowsMobile
{
	///////////////////////////////////////////////////////////////////////
	//
	// Zone
	//
	///////////////////////////////////////////////////////////////////////
	public class Zone
	{
		public SByte numEvents;
		public ObjectEvent[] events;

	}
}
