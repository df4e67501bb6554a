// Stand-in for the Windows API: the GL_* constants of the OpenGL header that part 003 names with the
// OpenGL. prefix, with their real values. They are int constants, so they pass to both the uint (GLenum)
// and the int parameters of Module1's gl* functions and assign to float.
public static class OpenGL
{
    public const int GL_QUADS = 0x0007;
    public const int GL_TRIANGLE_STRIP = 0x0005;
    public const int GL_FRONT_AND_BACK = 0x0408;
    public const int GL_LIGHTING = 0x0B50;
    public const int GL_COLOR_MATERIAL = 0x0B57;
    public const int GL_FOG = 0x0B60;
    public const int GL_FOG_START = 0x0B63;
    public const int GL_FOG_END = 0x0B64;
    public const int GL_FOG_MODE = 0x0B65;
    public const int GL_FOG_COLOR = 0x0B66;
    public const int GL_FOG_HINT = 0x0C54;
    public const int GL_TEXTURE_2D = 0x0DE1;
    public const int GL_NICEST = 0x1102;
    public const int GL_AMBIENT = 0x1200;
    public const int GL_DIFFUSE = 0x1201;
    public const int GL_POSITION = 0x1203;
    public const int GL_INT = 0x1404;
    public const int GL_FLOAT = 0x1406;
    public const int GL_AMBIENT_AND_DIFFUSE = 0x1602;
    public const int GL_MODELVIEW = 0x1700;
    public const int GL_PROJECTION = 0x1701;
    public const int GL_LINEAR = 0x2601;
    public const int GL_TEXTURE_MAG_FILTER = 0x2800;
    public const int GL_TEXTURE_MIN_FILTER = 0x2801;
    public const int GL_VERTEX_ARRAY = 0x8074;
    public const int GL_TEXTURE_COORD_ARRAY = 0x8078;
}
