/*
 * Maps Java-style math, Win32, GLU and OpenGL calls onto System.Math and Module1. Nearly every
 * wrapper casts its int arguments to the uint the native entry point takes and returns the native
 * result unchanged. GL11 also turns Buffers and float arrays into pointers that stay valid after
 * the call, since OpenGL reads client arrays only later, when glDrawArrays draws.
 */
namespace nsj
{
	public class Math : Object
	{
		public const double PI = global::System.Math.PI;

		/// <summary>
		/// System.Math.Abs throws OverflowException for int.MinValue, because its absolute value
		/// does not fit in an int.
		/// </summary>
		public static int abs(int a)
		{
			int r = global::System.Math.Abs(a);
			return r;
		}

		public static float abs(float a)
		{
			float r = global::System.Math.Abs(a);
			return r;
		}

		/// <summary>
		/// Takes y before x and returns radians from -PI to PI; for example, atan2(1, -1) gives
		/// 3*PI/4.
		/// </summary>
		public static double atan2(double y, double x)
		{
			double r = global::System.Math.Atan2(y, x);
			return r;
		}

		public static double cos(double a)
		{
			double r = global::System.Math.Cos(a);
			return r;
		}

		public static double sin(double a)
		{
			double r = global::System.Math.Sin(a);
			return r;
		}

		/// <summary>
		/// A negative argument gives NaN rather than throwing.
		/// </summary>
		public static double sqrt(double a)
		{
			double r = global::System.Math.Sqrt(a);
			return r;
		}
	}

	public class WindowsMessage : Object
	{
		/// <summary>
		/// These are the Win32 message numbers to pass as msg to lib.SendMessage or PostMessageA.
		/// </summary>
		public const uint WM_DESTROY = 0x0002;
		public const uint WM_TIMER = 0x0113;
	}

	/// <summary>
	/// The Win32 and GLU entry points nsj calls, over Module1.
	/// </summary>
	public class lib : Object
	{
		public static unsafe int SendMessage(void* hWnd, uint msg, uint wParam, int lParam)
		{
			int r = global::Module1.SendMessage((global::HWND__*)hWnd, msg, wParam, lParam);
			return r;
		}

		public static unsafe int PostMessageA(void* hWnd, uint msg, uint wParam, int lParam)
		{
			int r = global::Module1.PostMessageA((global::HWND__*)hWnd, msg, wParam, lParam);
			return r;
		}

		public static uint timeBeginPeriod(uint uPeriod)
		{
			uint r = global::Module1.timeBeginPeriod(uPeriod);
			return r;
		}

		/// <summary>
		/// The int delay and resolution are cast to uint, so a negative value becomes a very large
		/// one; for example, -1 becomes 4294967295.
		/// </summary>
		public static uint timeSetEvent(int uDelay, int uResolution, global::LPTIMECALLBACK lpTimeProc, uint dwUser, uint fuEvent)
		{
			uint r = global::Module1.timeSetEvent((uint)uDelay, (uint)uResolution, lpTimeProc, dwUser, fuEvent);
			return r;
		}

		/// <summary>
		/// uTimerID is the value timeSetEvent returned.
		/// </summary>
		public static uint timeKillEvent(uint uTimerID)
		{
			uint r = global::Module1.timeKillEvent(uTimerID);
			return r;
		}

		public static void gluPerspective(double fovy, double aspect, double zNear, double zFar)
		{
			global::Module1.gluPerspective(fovy, aspect, zNear, zFar);
		}
	}

	/// <summary>
	/// The GL constants, with the values of the OpenGL headers.
	/// </summary>
	public class GL : Object
	{
		/// <summary>
		/// Several of these share a value, such as GL_COLOR_BUFFER_BIT and GL_LIGHT0 at 0x4000.
		/// This causes no clash, because each value is only read by the call that takes that kind
		/// of parameter.
		/// </summary>
		public const int GL_TRIANGLES = 0x0004;
		public const int GL_QUADS = 0x0007;
		public const int GL_DEPTH_BUFFER_BIT = 0x0100;
		public const int GL_COLOR_BUFFER_BIT = 0x4000;
		public const int GL_TEXTURE_2D = 0x0DE1;
		public const int GL_AMBIENT = 0x1200;
		public const int GL_DIFFUSE = 0x1201;
		public const int GL_POSITION = 0x1203;
		public const int GL_UNSIGNED_BYTE = 0x1401;
		public const int GL_SHORT = 0x1402;
		public const int GL_FLOAT = 0x1406;
		public const int GL_COLOR_INDEX = 0x1900;
		public const int GL_LINEAR = 0x2601;
		public const int GL_TEXTURE_MAG_FILTER = 0x2800;
		public const int GL_TEXTURE_MIN_FILTER = 0x2801;
		public const int GL_LIGHT0 = 0x4000;
		public const int GL_VERTEX_ARRAY = 0x8074;
		public const int GL_NORMAL_ARRAY = 0x8075;
		public const int GL_COLOR_ARRAY = 0x8076;
		public const int GL_TEXTURE_COORD_ARRAY = 0x8078;
		public const int GL_BGR_EXT = 0x80E0;
		public const int GL_BGRA_EXT = 0x80E1;
	}

	/// <summary>
	/// The GL object (JSR-239 style) over Module1's OpenGL. Client arrays stay pinned from the
	/// gl*Pointer call that sets them until the next call for the same array, because GL reads
	/// them when it draws; a Buffer pins itself (_getPtr) and is read from its start.
	/// </summary>
	public class GL11 : GL
	{
		/// <summary>
		/// Each handle pins the last float[] given to its own gl*Pointer overload. _pin frees the
		/// old pin only when a different array arrives, so passing the same array again reuses the
		/// existing pin.
		/// </summary>
		private global::System.Runtime.InteropServices.GCHandle m_ghVertex;
		private global::System.Runtime.InteropServices.GCHandle m_ghTexCoord;

		public void glBindTexture(int target, int texture)
		{
			global::Module1.glBindTexture((uint)target, (uint)texture);
		}

		public void glClear(int mask)
		{
			global::Module1.glClear((uint)mask);
		}

		public void glColor4f(float red, float green, float blue, float alpha)
		{
			global::Module1.glColor4f(red, green, blue, alpha);
		}

		public unsafe void glColorPointer(int size, int type, int stride, Buffer pointer)
		{
			global::Module1.glColorPointer(size, (uint)type, stride, pointer._getPtr());
		}

		/// <summary>
		/// The fixed block pins the array only for this call, which is enough because
		/// glDeleteTextures reads the names at once. An empty array, or an offset equal to Length,
		/// throws IndexOutOfRangeException before GL is called.
		/// </summary>
		public unsafe void glDeleteTextures(int n, uint[] textures, int offset)
		{
			fixed (uint* p = &textures[offset])
			{
				global::Module1.glDeleteTextures(n, p);
			}
		}

		public void glDisable(int cap)
		{
			global::Module1.glDisable((uint)cap);
		}

		public void glDisableClientState(int array)
		{
			global::Module1.glDisableClientState((uint)array);
		}

		public void glDrawArrays(int mode, int first, int count)
		{
			// GL reads the arrays last set by the gl*Pointer calls at this point, so their pins
			// must still hold.
			global::Module1.glDrawArrays((uint)mode, first, count);
		}

		public void glEnable(int cap)
		{
			global::Module1.glEnable((uint)cap);
		}

		public void glEnableClientState(int array)
		{
			global::Module1.glEnableClientState((uint)array);
		}

		public void glFogf(int pname, float param)
		{
			global::Module1.glFogf((uint)pname, param);
		}

		/// <summary>
		/// offset counts floats, not bytes; for example, offset 4 skips 16 bytes. The caller keeps
		/// the memory fixed for the call.
		/// </summary>
		public unsafe void glFogfv(int pname, float* @params, int offset)
		{
			global::Module1.glFogfv((uint)pname, @params + offset);
		}

		/// <summary>
		/// Its callers pass enum values (the fog mode), which go to GL unscaled.
		/// </summary>
		public void glFogx(int pname, int param)
		{
			global::Module1.glFogi((uint)pname, param);
		}

		/// <summary>
		/// GL writes n names starting at textures[offset], so the array needs at least offset + n
		/// elements.
		/// </summary>
		public unsafe void glGenTextures(int n, uint[] textures, int offset)
		{
			fixed (uint* p = &textures[offset])
			{
				global::Module1.glGenTextures(n, p);
			}
		}

		public void glHint(int target, int mode)
		{
			global::Module1.glHint((uint)target, (uint)mode);
		}

		public unsafe void glLightfv(int light, int pname, FloatBuffer @params)
		{
			global::Module1.glLightfv((uint)light, (uint)pname, (float*)@params._getPtr());
		}

		public void glLoadIdentity()
		{
			global::Module1.glLoadIdentity();
		}

		public unsafe void glNormalPointer(int type, int stride, Buffer pointer)
		{
			global::Module1.glNormalPointer((uint)type, stride, pointer._getPtr());
		}

		public void glPointSize(float size)
		{
			global::Module1.glPointSize(size);
		}

		/// <summary>
		/// The Buffer overload below leaves m_ghTexCoord alone, so a float[] pinned here stays
		/// pinned until the next float[] call.
		/// </summary>
		public unsafe void glTexCoordPointer(int size, int type, int stride, float[] pointer)
		{
			global::Module1.glTexCoordPointer(size, (uint)type, stride, ByteBuffer._pin(ref m_ghTexCoord, pointer));
		}

		public unsafe void glTexCoordPointer(int size, int type, int stride, Buffer pointer)
		{
			global::Module1.glTexCoordPointer(size, (uint)type, stride, pointer._getPtr());
		}

		public void glTexParameterf(int target, int pname, float param)
		{
			global::Module1.glTexParameterf((uint)target, (uint)pname, param);
		}

		/// <summary>
		/// As with texture coordinates, m_ghVertex keeps the last float[] vertex array pinned, even
		/// after a Buffer overload takes its place.
		/// </summary>
		public unsafe void glVertexPointer(int size, int type, int stride, float[] pointer)
		{
			global::Module1.glVertexPointer(size, (uint)type, stride, ByteBuffer._pin(ref m_ghVertex, pointer));
		}

		public unsafe void glVertexPointer(int size, int type, int stride, Buffer pointer)
		{
			global::Module1.glVertexPointer(size, (uint)type, stride, pointer._getPtr());
		}
	}
}
