/*
 * Hides and re-shows the window titled Unity Secondary Display through user32 calls. Hide finds
 * the window by title and keeps its handle in a static field. Show acts only when that handle is
 * nonzero and then clears it, so Show does nothing unless a Hide came first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Dorvorio.Pres.Temp.MultiScreen
{
	using UnityEngine;

	public class SetWindowState : MonoBehaviour
	{
		private static int hWnd;

		public enum ShowStates
		{
			Hide = 0,
			Normal = 1,
			Minimized = 2,
			Maximized = 3,
			ShowNoActivateRecentPosition = 4,
			Show = 5,
			MinimizeActivateNext = 6,
			MinimizeNoActivate = 7,
			ShowNoActivate = 8,
			Restore = 9,
			ShowDefault = 10,
			ForceMinimize = 11
		}

		private const int SW_HIDE = 0;
		/// <summary>
		/// This is the command Show passes to ShowWindowAsync; 3 is the value that ShowStates calls
		/// Maximized.
		/// </summary>
		private const int SW_SHOW = 3;

		[DllImport("User32")]
		private static extern int ShowWindowAsync(int hwnd, int nCmdShow);
		
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		public static void Hide()
		{
			hWnd = FindWindow(null, "Unity Secondary Display").ToInt32();
			ShowWindowAsync(hWnd, SW_HIDE);
		}

		public static void Show()
		{
			if (hWnd != 0)
			{
				ShowWindowAsync(hWnd, SW_SHOW);
				hWnd = 0;
			}
		}

		/// <summary>
		/// Walks the children of hParent by passing the previous handle as hwndChildAfter. It stops
		/// at the first zero handle or after maxCount results, and a maxCount of 0 returns an empty
		/// list.
		/// </summary>
		static List<IntPtr> GetAllChildrenWindowHandles(IntPtr hParent, int maxCount)
		{
			List<IntPtr> result = new List<IntPtr>();

			int ct = 0;
			IntPtr prevChildHandle = IntPtr.Zero;
			IntPtr currChildHandle = IntPtr.Zero;
			for (ct = 0; ct < maxCount; ct++)
			{
				currChildHandle = FindWindowEx(hParent, prevChildHandle, null, null);
				if (currChildHandle == IntPtr.Zero) break;
				result.Add(currChildHandle);
				prevChildHandle = currChildHandle;
			}
			return result;
		}
	}
}
