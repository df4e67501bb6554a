// Stand-in for the Windows API: the OpenGL and GLU functions of opengl32.dll and glu32.dll and the GL_*
// constants that the C++ module class Module1 carried. Win32.dll.config maps the two dlls to Mesa's
// libGL.so.1 and libGLU.so.1, so these are the real GL entry points.
using System.Runtime.InteropServices;

public static unsafe partial class Module1
{
    public const int GL_DEPTH_BUFFER_BIT = 0x0100;
    public const int GL_STENCIL_BUFFER_BIT = 0x0400;
    public const int GL_COLOR_BUFFER_BIT = 0x4000;
    public const int GL_GREATER = 0x0204;
    public const int GL_SRC_ALPHA = 0x0302;
    public const int GL_ONE_MINUS_SRC_ALPHA = 0x0303;
    public const int GL_BACK = 0x0405;
    public const int GL_CULL_FACE = 0x0B44;
    public const int GL_LIGHTING = 0x0B50;
    public const int GL_DEPTH_TEST = 0x0B71;
    public const int GL_ALPHA_TEST = 0x0BC0;
    public const int GL_BLEND = 0x0BE2;
    public const int GL_MAP_COLOR = 0x0D10;
    public const int GL_TEXTURE_2D = 0x0DE1;
    public const int GL_AMBIENT = 0x1200;
    public const int GL_DIFFUSE = 0x1201;
    public const int GL_POSITION = 0x1203;
    public const int GL_COMPILE_AND_EXECUTE = 0x1301;
    public const int GL_MODELVIEW = 0x1700;
    public const int GL_PROJECTION = 0x1701;
    public const int GL_LINEAR = 0x2601;
    public const int GL_TEXTURE_MAG_FILTER = 0x2800;
    public const int GL_TEXTURE_MIN_FILTER = 0x2801;
    public const int GL_TEXTURE_WRAP_S = 0x2802;
    public const int GL_TEXTURE_WRAP_T = 0x2803;
    public const int GL_LIGHT0 = 0x4000;
    public const int GL_CLAMP_TO_EDGE = 0x812F;

    [DllImport("opengl32.dll")] public static extern void glAlphaFunc(uint func, float reference);
    /// <summary>
    /// Unlike the real opengl32.dll on Windows, which exports only OpenGL 1.1 entry points, this
    /// class imports glBindBuffer, glGenBuffers and glWindowPos2i directly by name. On Windows
    /// those three are reached only through wglGetProcAddress once a context is current.
    /// </summary>
    [DllImport("opengl32.dll")] public static extern void glBindBuffer(uint target, uint buffer);
    [DllImport("opengl32.dll")] public static extern void glBindTexture(uint target, uint texture);
    [DllImport("opengl32.dll")] public static extern void glBlendFunc(uint sfactor, uint dfactor);
    // The size is a GLsizeiptr (pointer-sized); nint lets an int size convert implicitly.
    [DllImport("opengl32.dll")] public static extern void glBufferData(uint target, nint size, void* data, uint usage);
    [DllImport("opengl32.dll")] public static extern void glCallList(uint list);
    [DllImport("opengl32.dll")] public static extern void glClear(uint mask);
    [DllImport("opengl32.dll")] public static extern void glClearColor(float red, float green, float blue, float alpha);
    [DllImport("opengl32.dll")] public static extern void glClearDepth(double depth);
    [DllImport("opengl32.dll")] public static extern void glClearStencil(int s);
    [DllImport("opengl32.dll")] public static extern void glColor3f(float red, float green, float blue);
    [DllImport("opengl32.dll")] public static extern void glColor4f(float red, float green, float blue, float alpha);
    [DllImport("opengl32.dll")] public static extern void glColorMaterial(uint face, uint mode);
    [DllImport("opengl32.dll")] public static extern void glColorPointer(int size, uint type, int stride, void* pointer);
    [DllImport("opengl32.dll")] public static extern void glCullFace(uint mode);
    [DllImport("opengl32.dll")] public static extern void glDeleteLists(uint list, int range);
    [DllImport("opengl32.dll")] public static extern void glDeleteTextures(int n, uint* textures);
    [DllImport("opengl32.dll")] public static extern void glDepthFunc(uint func);
    [DllImport("opengl32.dll")] public static extern void glDepthMask(byte flag);
    [DllImport("opengl32.dll")] public static extern void glDisable(uint cap);
    [DllImport("opengl32.dll")] public static extern void glDisableClientState(uint array);
    [DllImport("opengl32.dll")] public static extern void glDrawArrays(uint mode, int first, int count);
    [DllImport("opengl32.dll")] public static extern void glDrawElements(uint mode, int count, uint type, void* indices);
    [DllImport("opengl32.dll")] public static extern void glDrawPixels(int width, int height, uint format, uint type, void* pixels);
    [DllImport("opengl32.dll")] public static extern void glEnable(uint cap);
    [DllImport("opengl32.dll")] public static extern void glWindowPos2i(int x, int y);
    [DllImport("opengl32.dll")] public static extern void glEnableClientState(uint array);
    [DllImport("opengl32.dll")] public static extern void glEndList();
    [DllImport("opengl32.dll")] public static extern void glFlush();
    [DllImport("opengl32.dll")] public static extern void glFogf(uint pname, float param);
    [DllImport("opengl32.dll")] public static extern void glFogfv(uint pname, float* parameters);
    [DllImport("opengl32.dll")] public static extern void glFogi(uint pname, int param);
    [DllImport("opengl32.dll")] public static extern void glFrustum(double left, double right, double bottom, double top, double zNear, double zFar);
    [DllImport("opengl32.dll")] public static extern void glGenBuffers(int n, uint* buffers);
    [DllImport("opengl32.dll")] public static extern uint glGenLists(int range);
    [DllImport("opengl32.dll")] public static extern void glGenTextures(int n, uint* textures);
    [DllImport("opengl32.dll")] public static extern void glHint(uint target, uint mode);
    [DllImport("opengl32.dll")] public static extern void glLightfv(uint light, uint pname, float* parameters);
    [DllImport("opengl32.dll")] public static extern void glLineWidth(float width);
    [DllImport("opengl32.dll")] public static extern void glLoadIdentity();
    [DllImport("opengl32.dll")] public static extern void glMaterialfv(uint face, uint pname, float* parameters);
    [DllImport("opengl32.dll")] public static extern void glMatrixMode(uint mode);
    [DllImport("opengl32.dll")] public static extern void glNewList(uint list, uint mode);
    [DllImport("opengl32.dll")] public static extern void glNormal3f(float nx, float ny, float nz);
    [DllImport("opengl32.dll")] public static extern void glNormalPointer(uint type, int stride, void* pointer);
    [DllImport("opengl32.dll")] public static extern void glOrtho(double left, double right, double bottom, double top, double zNear, double zFar);
    [DllImport("opengl32.dll")] public static extern void glPixelTransferi(uint pname, int param);
    [DllImport("opengl32.dll")] public static extern void glPopMatrix();
    [DllImport("opengl32.dll")] public static extern void glPushMatrix();
    [DllImport("opengl32.dll")] public static extern void glRasterPos2f(float x, float y);
    [DllImport("opengl32.dll")] public static extern void glReadPixels(int x, int y, int width, int height, uint format, uint type, void* pixels);
    [DllImport("opengl32.dll")] public static extern void glRotatef(float angle, float x, float y, float z);
    [DllImport("opengl32.dll")] public static extern void glScalef(float x, float y, float z);
    [DllImport("opengl32.dll")] public static extern void glTexCoordPointer(int size, uint type, int stride, void* pointer);
    [DllImport("opengl32.dll")] public static extern void glTexEnvf(uint target, uint pname, float param);
    [DllImport("opengl32.dll")] public static extern void glTexImage2D(uint target, int level, int internalformat, int width, int height, int border, uint format, uint type, void* pixels);
    [DllImport("opengl32.dll")] public static extern void glTexParameterf(uint target, uint pname, float param);
    [DllImport("opengl32.dll")] public static extern void glTexParameteri(uint target, uint pname, int param);
    [DllImport("opengl32.dll")] public static extern void glTexSubImage2D(uint target, int level, int xoffset, int yoffset, int width, int height, uint format, uint type, void* pixels);
    [DllImport("opengl32.dll")] public static extern void glTranslatef(float x, float y, float z);
    [DllImport("opengl32.dll")] public static extern void glVertexPointer(int size, uint type, int stride, void* pointer);
    [DllImport("opengl32.dll")] public static extern void glViewport(int x, int y, int width, int height);

    [DllImport("glu32.dll")] public static extern void gluLookAt(double eyex, double eyey, double eyez, double centerx, double centery, double centerz, double upx, double upy, double upz);
    [DllImport("glu32.dll")] public static extern void gluOrtho2D(double left, double right, double bottom, double top);
    [DllImport("glu32.dll")] public static extern void gluPerspective(double fovy, double aspect, double zNear, double zFar);
}
