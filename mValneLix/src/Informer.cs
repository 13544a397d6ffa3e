/*
 * Wraps MessageBox.Show in three static helpers that each show an OK-only dialog captioned
 * "mValneLix", differing only in the icon: error, warning or information.
 */
using System.Windows.Forms;
using mValneLix.Core;

namespace mValneLix
{
	public static class Informer
	{
		public static void ShowError(string msg)
		{
			MessageBox.Show(msg, "mValneLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
				
		public static void ShowWarning(string msg)
		{
			MessageBox.Show(msg, "mValneLix", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
				
		public static void ShowInformation(string msg)
		{
			MessageBox.Show(msg, "mValneLix", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
