// Stand-in for the Windows API: the opengl32.dll entry points that only part 003 calls and Module1.GL.cs
// does not declare. Win32.dll.config maps opengl32.dll to Mesa's libGL.so.1.
using System.Runtime.InteropServices;

public static unsafe partial class Module1
{
    [DllImport("opengl32.dll")] public static extern void glGetDoublev(uint pname, double* data);
}
