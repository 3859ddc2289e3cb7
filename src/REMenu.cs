/*
 * Plain data holder for a menu: an options array, a count stored apart from it, and selection, top
 * and height values, with no methods.
 */
using System;
using System.Windows.Forms;
using System.Net.Mail;

namespace ResidentEvilWindowsMobile
{
	///////////////////////////////////////////////////////////////////////
	//
	// REMenu
	//
	///////////////////////////////////////////////////////////////////////
	public class REMenu
	{
		public MenuOption[] options;
		public SByte numOptions;
		public SByte menuSelection;
		public SByte menuTop;
		public Int16 menuHeight;


	}
}
