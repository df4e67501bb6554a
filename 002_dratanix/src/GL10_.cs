/*
 * Plain int constants listed in ascending value; Graphics casts such ints to uint before passing
 * them to the GL calls, as its glLightfv does.
 */
namespace dratanix
{
	/// <summary>
	/// The OpenGL ES 1.0 (GL10) constants Graphics uses; the values are OpenGL's.
	/// </summary>
	public class GL10_
	{
		public const int GL_LEQUAL = 0x0203;
		public const int GL_EXP = 0x0800;
		public const int GL_COLOR_MATERIAL = 0x0B57;
		public const int GL_FOG = 0x0B60;
		public const int GL_FOG_DENSITY = 0x0B62;
		public const int GL_FOG_START = 0x0B63;
		public const int GL_FOG_END = 0x0B64;
		public const int GL_FOG_MODE = 0x0B65;
		public const int GL_FOG_COLOR = 0x0B66;
		public const int GL_DEPTH_TEST = 0x0B71;
		public const int GL_FOG_HINT = 0x0C54;
		public const int GL_NICEST = 0x1102;
		public const int GL_MODELVIEW = 0x1700;
		public const int GL_PROJECTION = 0x1701;
		/// <summary>
		/// GL_LINEAR, like GL_EXP, is a GL_FOG_MODE value; GL_NICEST is a GL_FOG_HINT value.
		/// </summary>
		public const int GL_LINEAR = 0x2601;
		public const int GL_LIGHT0 = 0x4000;
	}
}
