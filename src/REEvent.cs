/*
 * Plain data holder with a type code, two flags and two 16-bit parameters, and no behaviour of its
 * own.
 */
using System;
using System.Windows.Forms;
using System.Net.Mail;

namespace ResidentEvilWindowsMobile
{
	///////////////////////////////////////////////////////////////////////
	//
	// REEvent
	//
	///////////////////////////////////////////////////////////////////////
	public class REEvent
	{
		public SByte type;
		public bool repeat;
		public bool used;
		public Int16 param1;
		public Int16 param2;

	}
}
