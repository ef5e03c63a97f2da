/*
 * Static key-in entry points for the info dialogs and the model tools; each one receives the
 * key-in text. Open and toggle first return the host to its default command and then build the
 * info dialog, passing true for toggle and false for open and init.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Bentley.Ustn;
using Bentley.MicroStation;
using Bentley.MicroStation.WinForms;
using BA = Bentley.MicroStation.Admin;

namespace Bentley.APModeling.Info
{
	public sealed partial class Keyins
	{
		private static void mdlState_startDefaultCommand() { Module1.mdlState_startDefaultCommand(); }

		private Keyins()
		{
		}

		public static void DialogOpen(string keyin)
		{
			mdlState_startDefaultCommand();
			InfoDialog.Instance.BuildAndShowDlg(false);
		}
		public static void DialogClose(string keyin)
		{
			// HasInstance is checked first, so closing does not build a dialog that was never
			// opened.
			if (InfoDialog.HasInstance && null != InfoDialog.Instance.Adapter)
				InfoDialog.Instance.Adapter.Close();
		}
		public static void DialogToggle(string keyin)
		{
			mdlState_startDefaultCommand();
			InfoDialog.Instance.BuildAndShowDlg(true);
		}
		public static void DialogInit(string keyin)
		{
			InfoDialog.Instance.BuildAndShowDlg(false);
		}
		public static void SettingOpen(string keyin)
		{
			SettingDlg.BuildAndShowDlg(true);
		}
		public static void NonGraphicOpen(string keyin)
		{
			NonGraphicsDlg.BuildAndShowDlg(true);
		}

        public unsafe static void ApmLock(string keyin)
        {
            // The lock tool is allocated natively, constructed with true, and handed to the host
            // to install; unlock passes false.
            Module1.MstnTool_Install((MstnTool*)Module1.LockApmToolConstruct((LockApmTool*)Module1.@new(264u), true));
        }
        public unsafe static void ApmUnlock(string keyin)
        {
            Module1.MstnTool_Install((MstnTool*)Module1.LockApmToolConstruct((LockApmTool*)Module1.@new(264u), false));
        }
        public unsafe static void ApmClear(string keyin)
        {
            Module1.ClearApmToolStart(null);
        }
        public unsafe static void ApmFixMoniker(string keyin)
        {
            Module1.FixMonikerToolStart(null);
        }
		
		// include all keyins here
		public static void Refresh(string keyin)
		{
			keyin.ToLower();
			APModelingInfoHandler.Refresh(keyin);
		}
	}
}
