using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace nstu
{
	/// <summary>
	/// The state the host window shares with the libraries: its size, window and DC handles, the
	/// repaint request, and the mouse (the host sets m_iMouseX/Y and the buttons: 1 on down, -1 on
	/// up). The host sets s_hWnd when the window is made.
	/// </summary>
	public class TUBase : nsj.Object
	{
		public static int s_iWidth;
		public static int s_iHeight;
		public static byte s_bRepaint;
		public static unsafe void* s_hWnd;
		public static unsafe void* s_hDC;

		public static int m_iMouseX;
		public static int m_iMouseY;
		public static int m_iMouseL;
		public static int m_iMouseR;
		public static int m_iMouseM;

		public static int s_getWidth()
		{
			int w = s_iWidth;
			return w;
		}

		public static int s_getHeight()
		{
			int h = s_iHeight;
			return h;
		}

		public static void _wm_size(int height, int width)
		{
			s_iHeight = height;
			s_iWidth = width;
		}

		public static unsafe void* getHWND()
		{
			void* h = s_hWnd;
			return h;
		}

		public static unsafe void setHDC(void* hDC)
		{
			s_hDC = hDC;
		}

		public static unsafe void* createCompatibleDC()
		{
			void* h = global::Module1.CreateCompatibleDC(s_hDC);
			return h;
		}

		/// <summary>
		/// Flags the repaint and invalidates the window, so the host paints it again.
		/// </summary>
		public static unsafe void s_repaint(int n)
		{
			s_bRepaint = 1;
			global::Module1.InvalidateRect((global::HWND__*)s_hWnd, null, 0);
		}

		/// <summary>
		/// Opens url in the desktop's browser.
		/// </summary>
		public static void launch(string url)
		{
			System.Diagnostics.Process.Start(url);
		}

		/// <summary>
		/// Text input (the IME): an edit box across the top of the window, holding text. Enter
		/// removes it and hands its text, as an ANSI string, to ac. Returns the edit box's handle.
		/// </summary>
		public static unsafe void* imeOn(sbyte* text, global::HFONT__* hf, lib.IMECallback ac)
		{
			Control c = Control.FromHandle((IntPtr)s_hWnd);
			if (c == null)
			{
				return null;
			}
			TextBox tb = new TextBox();
			tb.Text = text == null ? "" : Marshal.PtrToStringAnsi((IntPtr)text);
			tb.Width = c.ClientSize.Width;
			tb.KeyDown += delegate(object o, KeyEventArgs e)
			{
				if (e.KeyCode != Keys.Enter)
				{
					return;
				}
				IntPtr p = Marshal.StringToHGlobalAnsi(tb.Text);
				c.Controls.Remove(tb);
				tb.Dispose();
				c.Focus();
				if (ac != null)
				{
					ac((sbyte*)p);
				}
				Marshal.FreeHGlobal(p);
			};
			c.Controls.Add(tb);
			tb.Focus();
			return (void*)tb.Handle;
		}
	}
}
