/*
 * Declares P/Invoke entry points into opengl32.dll that push the current OpenGL matrix and
 * multiply it by a rotation, scale or translation.
 */
using System.Runtime.InteropServices;

namespace jp.sytelio.free.tugame
{
	// opengl32.dll の行列操作関数
	internal static class Gl
	{
		[DllImport("opengl32.dll")]
		public static extern void glPushMatrix();

		[DllImport("opengl32.dll")]
		public static extern void glRotatef(float angle, float x, float y, float z);

		[DllImport("opengl32.dll")]
		public static extern void glScalef(float x, float y, float z);

		[DllImport("opengl32.dll")]
		public static extern void glTranslatef(float x, float y, float z);
	}
}
