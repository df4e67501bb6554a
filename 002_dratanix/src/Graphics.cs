/*
 * Gives a handset-style drawing and event layer over a Win32 window, where the static flag s_bOGL
 * picks between GDI calls on m_hDC and OpenGL calls for each drawing method. A frame is bracketed
 * by lock and unlock. Under GDI, lock builds an off-screen memory DC seeded from the current DC
 * and redirects drawing to it, and unlock blits it back to the window DC m_hDCO. Under OpenGL,
 * lock makes the rendering context current with a 2D projection, and unlock flushes, swaps and
 * releases it. Display and Canvas route paint, key and IME messages from the window to the current
 * frame, all sharing the static Graphics that Canvas creates.
 */
#pragma warning disable 108
namespace dratanix
{
    public partial class Graphics : nsj.Object, Graphics3D, GraphicsOGL {
#line 7 "Graphics.cs"
/// <summary>
/// Target of every GDI draw; lock and unlock switch it between the off-screen DC and the window DC,
/// and setHDC mirrors it into GrphGDI.
/// </summary>
public unsafe void * m_hDC;
/// <summary>
/// m_hDCC holds the bitmap m_hBMP and is created lazily by lock and freed by _deleteDCC; m_hDCO is
/// the window DC that unlock blits to and that OpenGL makes current.
/// </summary>
public unsafe void* m_hDCC, m_hDCO, m_hBMP;
/// <summary>
/// Last instance built by the hDC or default constructor; _getGraphicsOGL hands it out.
/// </summary>
public static Graphics s_o;
public int m_iColor;
/// <summary>
/// Background colour shared by all instances, used by clearRect and _clearRect and set through
/// Frame.setBackground.
/// </summary>
public static int s_iBColor;
public static int BLUE, GREEN, WHITE, YELLOW;
public Font m_font;
public int m_iSY;
public int m_iSX;
/// <summary>
/// Nonzero makes _setOrtho build a centred 3D orthographic projection; zero gives a 2D projection
/// with its origin at a corner.
/// </summary>
public byte m_b3D;
/// <summary>
/// Read both by the constructors, to choose the s_gi implementation, and by each drawing call, so
/// it must be set before the first Graphics is built.
/// </summary>
public static byte s_bOGL;
public int m_bLightAMBIENT;
public int m_bLightDIRECTIONAL;
public Light[] m_aLight;
public Fog m_fog;
/// <summary>
/// Zero means no perspective has been set, and execPerspectiveView then does nothing.
/// </summary>
public float m_fPerspectiveViewAngle;
public float m_fPerspectiveViewFar;
public float m_fPerspectiveViewNear;
/// <summary>
/// Copies the handles as raw pointers and shares the font reference; unlike the other constructors
/// it leaves s_gi and s_o untouched.
/// </summary>
unsafe public Graphics(Graphics obj) {
	setHDC(obj.m_hDC);
	m_hDCC = obj.m_hDCC;
	m_hDCO = obj.m_hDCO;
	m_hBMP = obj.m_hBMP;
	m_iColor = obj.m_iColor;
	m_font = obj.m_font;
}
/// <summary>
/// Font height 16 is the default until setFont is called.
/// </summary>
unsafe public Graphics(void* hDC) {
	setHDC(hDC);
	if (s_bOGL != 0) {
		nstu.GrphBase.s_gi = new nstu.GrphOGL();
	} else {
		nstu.GrphBase.s_gi = new nstu.GrphGDI();
	}
	m_font = new Font(16);
	s_o = this;
}
/// <summary>
/// m_hDC stays null until setHDC, lock or a copy assigns it.
/// </summary>
public Graphics() {
	if (s_bOGL != 0) {
		nstu.GrphBase.s_gi = new nstu.GrphOGL();
	} else {
		nstu.GrphBase.s_gi = new nstu.GrphGDI();
	}
	m_font = new Font(16);
	s_o = this;
}
/// <summary>
/// Always draws through GDI whatever s_bOGL says; GrphGDI keeps one static DC, so it is rebound to
/// this instance's DC first.
/// </summary>
unsafe public void drawChars(char[] data, int x, int y, int off, int len) {
	nstu.GrphGDI.setHDC(m_hDC);
	nstu.GrphGDI.s_drawChars(data, off, len, x, y, m_font.getHeight(), m_iColor);
}
/// <summary>
/// A temporary memory DC selects the image bitmap, the whole image is copied to (x, y), and the
/// temporary DC is deleted.
/// </summary>
unsafe public void drawImage(Image image, int x, int y) {
	void * hDCImage = nstu.lib.CreateCompatibleDC(m_hDC);
	nstu.lib.SelectObject(hDCImage, image.m_hBMP);
	nstu.lib.BitBlt(m_hDC, x, y, image.getWidth(), 
	image.getHeight(), hDCImage, 0, 0, nstu.lib.SRCCOPY);
	nstu.lib.DeleteDC(hDCImage);
}
/// <summary>
/// The OpenGL branch ignores the width d. The GDI branch strokes to the end point and back to the
/// start, then reselects the old pen before deleting the new one, so the DC never holds a deleted
/// pen.
/// </summary>
unsafe public void drawLine(int x1, int y1, int x2, int y2, int d, int rgb) {
	if (s_bOGL != 0) {
		nstu.libOpenGL.drawLine(x1, y1, x2, y2, rgb);
	}
	else{
		void * hPen = nstu.lib.CreatePen(0, d, (uint)rgb);
		void * hOldPen = nstu.lib.SelectObject(m_hDC, hPen);
		nstu.lib.MoveToEx(m_hDC, x1, y1, null);
 		nstu.lib.LineTo(m_hDC, x2, y2);
		nstu.lib.LineTo(m_hDC, x1, y1);
		nstu.lib.SelectObject(m_hDC, hOldPen);
		nstu.lib.DeleteObject(hPen);
	}
}
public virtual void drawLine(int x1, int y1, int x2, int y2, int d) {
	drawLine(x1, y1, x2, y2, d, m_iColor);
}
public virtual void drawLine(int x1, int y1, int x2, int y2) {
	drawLine(x1, y1, x2, y2, 1);
}
public void drawLineOfRGB(int x1, int y1, int x2, int y2, int rgb) {
	drawLine(x1, y1, x2, y2, 1, rgb);
}
public virtual void setFont(Font f) {
	m_font = f;
}
/// <summary>
/// OpenGL clears the whole buffer with the background colour; GDI paints a window-sized rectangle
/// with it instead.
/// </summary>
public void _clearRect() {
	if (s_bOGL != 0) {
		nstu.libOpenGL.clearRect(s_iBColor);
	} else {
		clearRect(0, 0, nstu.TUBase.s_getWidth(), nstu.TUBase.s_getHeight());
	}
}
/// <summary>
/// Discards the off-screen DC so the next GDI lock rebuilds it at the new window size; both
/// arguments are unused.
/// </summary>
public void _wm_size(int y, int x) {
	_deleteDCC();
}
/// <summary>
/// Appends by copying into an array one longer: with 2 lights, a 3-slot array is built and the new
/// light goes to index 2. The transform is ignored.
/// </summary>
public virtual void addLight(Light light, Transform transform) {
	int i,j;
	Light[] aux = null;
	j = 0;
	if (m_aLight == null) {
		m_aLight = new Light[1];
	} else {
		j = m_aLight.Length;
		aux = new Light[j + 1];
		for (i = 0; i< j; i++) {
			aux[i] = m_aLight[i];
		}
		m_aLight = aux;
	}
	m_aLight[j] = light;
}
/// <summary>
/// Also clears both light flags, so each frame starts with none marked.
/// </summary>
public virtual void flushBuffer() {
	nstu.GL.glFlush();
	m_bLightAMBIENT = 0;
	m_bLightDIRECTIONAL = 0;
}
/// <summary>
/// Type 6 is drawn as a Primitive, type 7 is walked recursively with the same transform, and any
/// other type is skipped; s_iMaterial is reset to -1 on every call, recursive ones included.
/// </summary>
public virtual void renderObject3D(DrawableObject3D obj, Transform transform) {
	int i;
	Group g = null;
	if (obj == null) {
		return;
	}
	nstu.TUOGL.s_iMaterial = -1;
	switch(obj.m_iType) {
	case 6:
		_renderObject3D_Primitive((Primitive)obj, transform);
		break;
	case 7:
		g = (Group)obj;
		for (i = 0; i < g.getNumElements(); i++) {
			renderObject3D(g.getElement(i), transform);
		}
		break;
	}
}
public virtual void setFog(Fog fog) {
	m_fog = fog;
}
public virtual void setParallelView(int width, int height) {
	m_iSY = height;
	m_iSX = width;
	m_b3D = 1;
	_setOrtho();
}
public virtual void setPerspectiveView(float zNear, float zFar, float angle) {
	m_fPerspectiveViewNear = zNear;
	m_fPerspectiveViewFar = zFar;
	m_fPerspectiveViewAngle = angle;
	execPerspectiveView();
}
/// <summary>
/// The aspect ratio is fixed at 0.75 whatever the view size, and both matrices are reset, so any
/// earlier model transform is lost.
/// </summary>
public void execPerspectiveView() {
	if (m_fPerspectiveViewAngle == 0) {
		return;
	}
	glMatrixMode(GL10_.GL_PROJECTION);
	glLoadIdentity();
	nsj.lib.gluPerspective(m_fPerspectiveViewAngle, 0.75f,
	m_fPerspectiveViewNear, m_fPerspectiveViewFar);
	glMatrixMode(GL10_.GL_MODELVIEW);
	glLoadIdentity();
}
public virtual void setTransform(Transform t) {
}
public void _execFog() {
	s_setFog(m_fog);
}
/// <summary>
/// Mode 81 gives linear fog between m_near and m_far; any other mode gives exponential fog from
/// m_density. Null turns fog off and skips the colour and hint.
/// </summary>
unsafe public static void s_setFog(Fog fog) {
	if (fog == null) {
		nstu.TUOGL.m_gl.glDisable(GL10_.GL_FOG);
		return;
	}
	if (fog.m_mode == 81) {
		nstu.TUOGL.m_gl.glFogx(GL10_.GL_FOG_MODE, GL10_.GL_LINEAR);
		nstu.TUOGL.m_gl.glFogf(GL10_.GL_FOG_START, fog.m_near);
		nstu.TUOGL.m_gl.glFogf(GL10_.GL_FOG_END, fog.m_far);
	} else {
		nstu.TUOGL.m_gl.glFogx(GL10_.GL_FOG_MODE, GL10_.GL_EXP);
		nstu.TUOGL.m_gl.glFogf(GL10_.GL_FOG_DENSITY, fog.m_density);
	}
	nstu.TUOGL.m_gl.glFogfv(GL10_.GL_FOG_COLOR, fog._getRGB(), 0);
	nstu.TUOGL.m_gl.glHint(GL10_.GL_FOG_HINT, GL10_.GL_NICEST);
	nstu.TUOGL.m_gl.glEnable(GL10_.GL_FOG);
}
/// <summary>
/// Null until a Graphics has been built by the hDC or default constructor.
/// </summary>
public static GraphicsOGL _getGraphicsOGL() {
	GraphicsOGL g = s_o;
	return g;
}
public virtual void beginDrawing() { }
public virtual void endDrawing() { }
/// <summary>
/// These GL wrappers only cast the int enums to uint for the native calls.
/// </summary>
public virtual void glClear(int mask) {
	nstu.GL.glClear((uint)mask);
}
public virtual void glFrustumf(float left, float right, float bottom, 
	float top,	float znear, float zfar) {
	nstu.GL.glFrustum(left, right, bottom, top, znear, zfar);
}
public virtual void glLoadIdentity() {
	nstu.GL.glLoadIdentity();
}
public virtual void glMatrixMode(int mode) {
	nstu.GL.glMatrixMode((uint)mode);
}	
public virtual void glOrthof(float left, float right, float bottom,
	float top, float znear, float zfar) {
	nstu.GL.glOrtho(left, right, bottom, top, znear, zfar);
}
unsafe public virtual void glTexSubImage2D(int target, int level,
	int xoffset, int yoffset, int width, int height,
	int format, int type, DirectBuffer pixels) {
	nstu.GL.glTexSubImage2D((uint)target, level, xoffset, yoffset,
	width, height,
	(uint)format, (uint)type, pixels._getPtr());
}
/// <summary>
/// Turns on colour material and LIGHT0, then applies each light by mode: 128 sets ambient, 129 sets
/// diffuse and position, and other modes are skipped.
/// </summary>
public virtual void _checkLight() {
	Light l = null;
	if (m_aLight == null) {
		return;
	}
	nstu.GL.glColorMaterial(nstu.GL.GL_FRONT_AND_BACK,
	nstu.GL.GL_DIFFUSE);
	nstu.TUOGL.m_gl.glEnable(GL10_.GL_COLOR_MATERIAL);
	nstu.TUOGL.m_gl.glEnable(GL10_.GL_LIGHT0);
	for (int i=0; i< m_aLight.Length; i++) {
		l = m_aLight[i];
		if (l.m_iMode == 128) {
			nstu.TUOGL.setLightAmbient(l._getAmbient());
		}
		if (l.m_iMode == 129) {
			nstu.TUOGL.setLightDirectional(l._getDiffuse(), 
			l._getPosition());
		}
	}
}
/// <summary>
/// When blended, one colour is set from the first colour entry (white if none) with the
/// transparency, and no per-vertex colours are passed. Otherwise the buffer-based arrays with
/// per-vertex colours are used. Always returns TRUE.
/// </summary>
public byte _drawArrays(Primitive pr) {
	byte r;
	if (pr.m_iBlendMode != 0) {
		nstu.TUOGL.setBlend(nstu.TUOGL.TRUE);
		_m_glColor4f(pr.m_color == null ? 0xffffff : pr.m_color[0], pr.m_fTransparency);
		nstu.TUOGL.drawArraysCF(pr._getMode(),
		pr.getVertexArray(),
		pr.getNormalArray_f(),
		pr.getTextureCoordArray(), null);
	} else {
		nstu.TUOGL.drawArraysCF(pr._getMode(),
		pr.getVertexArray_sb(),
		pr.getNormalArray_fb(),
		pr.getTextureCoordArray(),
		pr.getColorArray_bb());
	}
	if (pr.m_iBlendMode != 0) {
		nstu.TUOGL.setBlend(nstu.TUOGL.FALSE);
	}
	r = nstu.TUOGL.TRUE;
	return r;
}
public void _reflectTexture(Primitive pr) {
}
/// <summary>
/// Pushes a matrix that _renderObject3D_Primitive pops only when the transform is non-null, which
/// keeps push and pop paired. Rotations are read four floats at a time as angle, x, y, z, so an
/// 8-float array applies two rotations after the translation and before the scale.
/// </summary>
public void _reflectTransform(Transform tr) {
	if (tr == null) {
		return;
	}
	nstu.GL.glPushMatrix();
	nstu.GL.glTranslatef(tr.m_fTranslateX, tr.m_fTranslateY,
		tr.m_fTranslateZ);
	for(var i = 0; i < tr.m_fRotate.Length; i +=4) {
		nstu.GL.glRotatef(tr.m_fRotate[i], tr.m_fRotate[i+1],
		tr.m_fRotate[i+2], tr.m_fRotate[i+3]);
	}
	nstu.GL.glScalef(tr.m_fScaleX, tr.m_fScaleY,
	tr.m_fScaleZ);
}
/// <summary>
/// Lighting is enabled only for primitives with normals, and a white material stands in when there
/// are no colours. After drawing, texture and alpha-test state is cleared for textured primitives.
/// </summary>
public void _renderObject3D_Primitive(Primitive pr, Transform transform) {
	_reflectTransform(transform);
	_reflectTexture(pr);
	if (pr.m_normal != null) {
		nstu.TUOGL.setLighting(nstu.TUOGL.TRUE);
		if (pr.m_color == null) {
			nstu.TUOGL.m_glMaterialfv(WHITE);
		}
	}
	_drawArrays(pr);
	if (pr.m_normal != null) {
		nstu.TUOGL.setLighting(nstu.TUOGL.FALSE);
	}
	if (pr.m_texture != null) {
		nstu.GL.glDisable(nstu.TUOGL.GL_TEXTURE_2D);
		nstu.GL.glBindTexture(nstu.TUOGL.GL_TEXTURE_2D, 0);
		nstu.GL.glDisable(nstu.TUOGL.GL_ALPHA_TEST);
	}
	if (transform != null) {
		nstu.GL.glPopMatrix();
	}
}
public void _set2DView(int width, int height) {
	m_iSY = height;
	m_iSX = width;
	m_b3D = 0;
	_setOrtho();
}
public void _set2DView() {
	_set2DView(nstu.TUBase.s_getWidth(), nstu.TUBase.s_getHeight());
}
/// <summary>
/// In 3D the volume is centred using integer halves, so m_iSX 240 gives -120..120. In 2D gluOrtho2D
/// puts the origin at the bottom-left, which is why the OpenGL fillRect flips y.
/// </summary>
public void _setOrtho() {
	glMatrixMode(GL10_.GL_PROJECTION);
	glLoadIdentity();
	if (m_b3D != 0) {
		nstu.GL.glOrtho(-(m_iSX)/2, (m_iSX)/2, -(m_iSY)/2, (m_iSY)/2, 0, 32767);
	} else {
		nstu.lib.gluOrtho2D(0.0, m_iSX, 0.0, m_iSY);
	}
	glMatrixMode(GL10_.GL_MODELVIEW);
	glLoadIdentity();
	// Depth testing is enabled in both the 2D and the 3D setup. 2D draws all lie at depth 0, so an
	// equal depth passes and each one covers what was drawn before it.
	nstu.TUOGL.m_gl.glEnable(GL10_.GL_DEPTH_TEST);
	global::Module1.glDepthFunc(GL10_.GL_LEQUAL);
}
/// <summary>
/// Same copy as the copy constructor, applied to an existing instance.
/// </summary>
unsafe public void op_Assign(Graphics obj) {
	setHDC(obj.m_hDC);
	m_hDCC = obj.m_hDCC;
	m_hDCO = obj.m_hDCO;
	m_hBMP = obj.m_hBMP;
	m_iColor = obj.m_iColor;
	m_font = obj.m_font;
}
public void clearRect (int x, int y, int width, int height) {
fillRect(x, y, width, height, s_iBColor);
}
/// <summary>
/// The ANSI copy lives in unmanaged memory and is freed only after the draw returns.
/// </summary>
unsafe public void drawString(string str, int x, int y) {
if (str == null) {
return;
}
sbyte* str1;
System.IntPtr p = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(str);
str1 = (sbyte*)p.ToPointer();
drawString(str1, x, y);
System.Runtime.InteropServices.Marshal.FreeHGlobal(p);
}
public virtual unsafe void drawString (sbyte * str, int x, int y) {
// y is the baseline, as in DoJa; the text is drawn from its top, an ascent above it.
drawStringOfRGB(str, x, y - m_font.getAscent(), m_iColor);
}
unsafe public void drawStringOfRGB(string str, int x, int y, int rgb, Font f) {
drawStringOfRGB(nstu.TULib.toPointerChar(str), x, y, rgb, f);
}
/// <summary>
/// OpenGL text needs the window DC m_hDCO; without it the call falls back to GDI on m_hDC.
/// </summary>
unsafe public void drawStringOfRGB(sbyte* str, int x, int y, int rgb, Font f) {
	if (s_bOGL != 0 && m_hDCO != null) {
		nstu.libOpenGL.drawString(m_hDCO, str, x, y, rgb, f.m_hf, f.getHeight());
	} else {
		nstu.libGDI.drawString(m_hDC, str, x, y, (uint)rgb, f.m_hf);
	}
}
unsafe public void drawStringOfRGB(sbyte* str, int x, int y, int rgb) {
	drawStringOfRGB(str, x, y, rgb, m_font);
}
/// <summary>
/// OpenGL y grows upward, so the top edge y becomes the bottom edge h-y-height: with h 320, y 10
/// and height 20 it is 290. GDI ignores alpha.
/// </summary>
public virtual unsafe void fillRect (int x, int y, int width, int height, int rgb, int alpha) {
	if (s_bOGL != 0) {
		int h = nstu.TUBase.s_getHeight();
		nstu.libOpenGL.fillRect(x, h-y-height, width, height, rgb, alpha);
	} else {
		nstu.libGDI.fillRect(m_hDC, x, y, width, height, (uint)rgb);
	}
}
public virtual unsafe void fillRect (int x, int y, int width, int height, int rgb) {
	if (s_bOGL != 0) {
		int h = nstu.TUBase.s_getHeight();
		nstu.libOpenGL.fillRect(x, h-y-height, width, height, rgb);
	} else {
		nstu.libGDI.fillRect(m_hDC, x, y, width, height, (uint)rgb);
	}
}
public virtual void fillRect (int x, int y, int width, int height) {
fillRect(x, y, width, height, m_iColor);
}
public static int getColorOfName(int name) {
return name;
}
/// <summary>
/// Red goes in the low byte, then green and blue, which is the GDI COLORREF order: r=1, g=2, b=3
/// gives 0x030201. Alpha is shifted into the top byte unmasked.
/// </summary>
public static int getColorOfRGB(int r, int g, int b, int a) {
int rgb = (r & 255) | (g & 255) << 8 | (b & 255) << 16 | a<<24;
return rgb;
}
public static int getColorOfRGB(int r, int g, int b) {
int rgb = (r & 255) | (g & 255) << 8 | (b & 255) << 16;
return rgb;
}
/// <summary>
/// Under GDI the off-screen DC and bitmap are built only once and seeded from the current DC, so
/// drawing continues from the last frame.
/// </summary>
unsafe public virtual void @lock() {
	if (s_bOGL != 0) {
		nstu.lib.wglMakeCurrent(m_hDCO, nstu.libOpenGL.getGLRC());
		_set2DView();
	} else {
		if (m_hDCC == null) {
			m_hDCC = nstu.lib.CreateCompatibleDC(m_hDCO);
			m_hBMP = nstu.lib.CreateCompatibleBitmap(m_hDCO, nstu.TUBase.s_getWidth(),
			nstu.TUBase.s_getHeight());
			nstu.lib.SelectObject(m_hDCC, m_hBMP);

			nstu.lib.BitBlt(m_hDCC, 0, 0, nstu.TUBase.s_getWidth(), nstu.TUBase.s_getHeight(),
			m_hDC, 0, 0, nstu.lib.SRCCOPY);
		}
		setHDC(m_hDCC);
	}
}
/// <summary>
/// The soft-key label is drawn first so it lands in the frame being shown; forced is unused.
/// </summary>
unsafe public virtual void unlock (byte forced) {
	DJBase._drawLabel();
	if (s_bOGL != 0) {
		flushBuffer();
		nstu.lib.SwapBuffers(m_hDCO);
		nstu.lib.wglMakeCurrent(m_hDCO, null);
	} else {
		nstu.lib.BitBlt(m_hDCO, 0, 0, nstu.TUBase.s_iWidth, nstu.TUBase.s_iHeight,
		m_hDC, 0, 0, nstu.lib.SRCCOPY);

		setHDC(m_hDCO);
	}
}
public void setColor(int c) {
	m_iColor = c;
}
/// <summary>
/// GDI only; the OpenGL path has no equivalent here.
/// </summary>
unsafe public virtual void setPixel (int x, int y, int color) {
	nstu.lib.SetPixel(m_hDC, x, y, (uint)color);
}
unsafe public virtual void setPixel (int x, int y) {
	nstu.lib.SetPixel(m_hDC, x, y, (uint)m_iColor);
}
/// <summary>
/// The guard is on m_hDCC alone; m_hBMP keeps its stale value until lock replaces it.
/// </summary>
unsafe public void _deleteDCC() {
	if (m_hDCC == null) {
		return;
	}
	nstu.lib.DeleteDC(m_hDCC);
	nstu.lib.DeleteObject(m_hBMP);
	m_hDCC = null;
}
unsafe public void * _getDC() {
	void * hDC = m_hDCO;
	return hDC;
}
/// <summary>
/// GrphGDI keeps its own static DC, so it is updated together with this instance.
/// </summary>
unsafe public void setHDC(void * hDC) {
	m_hDC = hDC;
	nstu.GrphGDI.setHDC(hDC);
}
/// <summary>
/// These colours use the 0xRRGGBB layout, not the packing of getColorOfRGB.
/// </summary>
static Graphics(){
	YELLOW = 0xffff00;
	WHITE = 0xffffff;
	GREEN = 0xff00;
	BLUE = 0xff;
}
#line default
    }
}

namespace dratanix
{
    public abstract class FrameBase : nsj.Object {
#line 7 "Graphics.cs"
/// <summary>
/// Called by Canvas._wm_paint with the shared Graphics after the window DC has been stored.
/// </summary>
public abstract void paint(Graphics g);
public FrameBase() { }
#line default
    }
}

namespace dratanix
{
    public abstract class Frame : FrameBase {
#line 5 "Canvas.cs"
/// <summary>
/// Soft keys are numbered 0 to 3, matching the key indexes that _pressSoft tests.
/// </summary>
public static int SOFT_KEY_1, SOFT_KEY_2, SOFT_KEY_3, SOFT_KEY_4;
public static int m_iSizeY, m_iSizeX;
public int getWidth() {
	int w = nstu.TUBase.s_getWidth();
	return w;
}
public int getHeight() {
	int h = nstu.TUBase.s_getHeight();
	return h;
}
/// <summary>
/// Sets the background for every Graphics, since the colour is static.
/// </summary>
public void setBackground(int c) {
	Graphics.s_iBColor = c;
}
public void setSoftLabel(int key, string label) {
	DJBase.setSoftLabel(key, label);
}
static Frame() {
	SOFT_KEY_4 = 3;
	SOFT_KEY_3 = 2;
	SOFT_KEY_2 = 1;
	SOFT_KEY_1 = 0;
}
#line default
    }
}

namespace dratanix
{
    public abstract partial class Canvas : Frame, SoftListener {
#line 7 "Canvas.cs"
public static int KEY_0, KEY_1, KEY_2, KEY_3, KEY_4, KEY_5, KEY_6, KEY_7, KEY_8, KEY_9;
public static int KEY_ASTERISK, KEY_POUND, KEY_SOFT3, KEY_SOFT4;
public static int KEY_LEFT, KEY_UP, KEY_RIGHT, KEY_DOWN;
public static int KEY_SELECT, KEY_SOFT1, KEY_SOFT2, MIN_OPTION_KEY;
public static int KEY_CLEAR, MAX_OPTION_KEY, KEY_PRESSED_EVENT, KEY_RELEASED_EVENT;
/// <summary>
/// One Graphics shared by all canvases; getGraphics returns it whatever the instance.
/// </summary>
public static Graphics s_g;
/// <summary>
/// Canvas that last turned the IME on; callbackIME delivers text to it.
/// </summary>
public static Canvas m_this;
public Graphics getGraphics() {
	Graphics g = s_g;
	return g;
}
/// <summary>
/// displayMode and inputMode are ignored; the text goes to the IME with the shared font and the
/// callback that the static constructor registered.
/// </summary>
unsafe public void imeOn(string text, int displayMode, int inputMode) {
	m_procIME = nstu.TUBase.imeOn(nstu.TULib.toPointerChar(text), s_g.m_font.m_hf, nstu.lib.ac);
	m_this = this;
}
public virtual void processEvent(int type, int param) {}
public int getKeypadState() {
	int state = DJBase.getKeypadState();
	return state;
}
public void repaint() {
	nstu.TUBase.s_repaint(0);
}
/// <summary>
/// Soft key 0 raises a press of KEY_SOFT1, key 1 a press of KEY_SOFT2, and other keys are dropped.
/// </summary>
public virtual void _pressSoft(int key) {
	if(key == 0) {
		processEvent(0, KEY_SOFT1);
	} else if(key == 1) {
		processEvent(0, KEY_SOFT2);
	}
}
/// <summary>
/// Stores the window DC on the shared Graphics, paints, then clears the pending-repaint flag.
/// </summary>
unsafe public void _wm_paint(void * hDC) {
	setHDC(hDC);
	paint(s_g);
	nstu.TUBase.s_bRepaint = 0;
}
unsafe public static void setHDC(void * hDC) {
	s_g.m_hDCO = hDC;
}
public virtual void processIMEEvent(int type, string text) {}
/// <summary>
/// Converts the native ANSI text to a string and reports it as a key-pressed IME event; text
/// arriving before any imeOn is dropped.
/// </summary>
unsafe public static void callbackIME(sbyte * s) {
if (m_this != null) {
	m_this.processIMEEvent(KEY_PRESSED_EVENT, new string(s));
}
}
static Canvas(){
	KEY_RELEASED_EVENT = 1;
	KEY_PRESSED_EVENT = 0;
	MAX_OPTION_KEY = 63;
	KEY_CLEAR = 32;
	MIN_OPTION_KEY = 26;
	KEY_SOFT2 = 22;
	KEY_SOFT1 = 21;
	KEY_SELECT = 20;
	KEY_DOWN = 19;
	KEY_RIGHT = 18;
	KEY_UP = 17;
	KEY_LEFT = 16;
	KEY_SOFT4 = 13;
	KEY_SOFT3 = 12;
	KEY_POUND = 11;
	KEY_ASTERISK = 10;
	KEY_9 = 9;
	KEY_8 = 8;
	KEY_7 = 7;
	KEY_6 = 6;
	KEY_5 = 5;
	KEY_4 = 4;
	KEY_3 = 3;
	KEY_2 = 2;
	KEY_1 = 1;
	KEY_0 = 0;
	// The callback is registered before s_g is built; that build reads s_bOGL, which must already
	// be set when Canvas is first used.
	unsafe { nstu.lib.ac = callbackIME; }
	s_g = new Graphics();
}
#line default
    }
}

namespace dratanix
{
    /// <summary>
    /// Its key constants repeat the values of Canvas's, but event dispatch uses the Canvas ones.
    /// </summary>
    public class Display : nsj.Object {
#line 7 "DJBase.cs"
public static int KEY_0, KEY_1, KEY_2, KEY_3, KEY_4, KEY_5, KEY_6, KEY_7, KEY_8, KEY_9;
public static int KEY_ASTERISK, KEY_POUND, KEY_SOFT3, KEY_SOFT4;
public static int KEY_LEFT, KEY_UP, KEY_RIGHT, KEY_DOWN;
public static int KEY_SELECT, KEY_SOFT1, KEY_SOFT2, MIN_OPTION_KEY;
public static int KEY_CLEAR, MAX_OPTION_KEY, KEY_PRESSED_EVENT, KEY_RELEASED_EVENT;
public static Frame _s_frame;
public static int getHeight() {
	int h = nstu.TUBase.s_getHeight();
	return h;
}
public static int getWidth() {
	int w = nstu.TUBase.s_getWidth();
	return w;
}
/// <summary>
/// The frame must be a Canvas, or the cast throws; it becomes the soft-key listener and the target
/// of key and paint messages.
/// </summary>
public static void setCurrent(Frame frame) {
	_s_frame = frame;
	DJBase.setSoftListener((Canvas)_s_frame);
}
/// <summary>
/// A negative key from DJBase means the message has no mapping and is dropped.
/// </summary>
public static void _wm_keydown(int lp) {
	int key = DJBase.wm_keydown(lp);
	if (key >= 0) {
		((Canvas)_s_frame).processEvent(Canvas.KEY_PRESSED_EVENT, key);
	}
}
public static void _wm_keyup(int lp) {
	int key = DJBase.wm_keyup(lp);
	if (key >= 0) {
		((Canvas)_s_frame).processEvent(Canvas.KEY_RELEASED_EVENT, key);
	}
}
/// <summary>
/// TUBase gets the DC first, then the canvas stores it and paints.
/// </summary>
unsafe public static void _wm_paint(void * hDC) {
	nstu.TUBase.setHDC(hDC);
	((Canvas)_s_frame)._wm_paint(hDC);
}
static Display(){
	KEY_RELEASED_EVENT = 1;
	KEY_PRESSED_EVENT = 0;
	MAX_OPTION_KEY = 63;
	KEY_CLEAR = 32;
	MIN_OPTION_KEY = 26;
	KEY_SOFT2 = 22;
	KEY_SOFT1 = 21;
	KEY_SELECT = 20;
	KEY_DOWN = 19;
	KEY_RIGHT = 18;
	KEY_UP = 17;
	KEY_LEFT = 16;
	KEY_SOFT4 = 13;
	KEY_SOFT3 = 12;
	KEY_POUND = 11;
	KEY_ASTERISK = 10;
	KEY_9 = 9;
	KEY_8 = 8;
	KEY_7 = 7;
	KEY_6 = 6;
	KEY_5 = 5;
	KEY_4 = 4;
	KEY_3 = 3;
	KEY_2 = 2;
	KEY_1 = 1;
	KEY_0 = 0;
}
#line default
    }
}

namespace dratanix
{
    public abstract class IApplication : nsj.Object {
#line 7 "DJBase.cs"
public static int LAUNCH_BROWSER = 1;
public static IApplication s_ia;
public abstract void start();
public static IApplication getCurrentApp() {
	IApplication app = s_ia;
	return app;
}
/// <summary>
/// Sends WM_DESTROY to the application window synchronously.
/// </summary>
unsafe public void terminate() {
	nsj.lib.SendMessage(nstu.TUBase.getHWND(), nsj.WindowsMessage.WM_DESTROY, 0, 0);
}
/// <summary>
/// Only args[0] is used; target is ignored.
/// </summary>
public void launch(int target, string[] args) {
	nstu.TUBase.launch(args[0]);
}
unsafe public static void _wm_paint(void * hDC) {
	Display._wm_paint(hDC);
}
public IApplication() { }
#line default
    }
}

namespace dratanix
{
    public partial class Timer {
#line 7 "DJBase.cs"
public TimerListener m_listener;
public byte m_repeat;
public int m_time;
public void setListener(TimerListener listener) {
	m_listener = listener;
}
public void setRepeat(byte b) {
	m_repeat = b;
}
public void setTime(int time) {
	m_time = time;
}
/// <summary>
/// A zero delay posts a single WM_TIMER to the window at once rather than scheduling anything.
/// </summary>
unsafe public void start() {
	if (m_time == 0) {
		nsj.lib.PostMessageA(nstu.TUBase.getHWND(), nsj.WindowsMessage.WM_TIMER,
		0, 0);
	} else {
		// Requests 1 ms timer resolution before setting the event: periodic (TIME_PERIODIC, 1)
		// when m_repeat is set, else one-shot.
		nsj.lib.timeBeginPeriod(1);
		// The static callback finds its timer through s_o, which points to the most recently
		// started timer.
		s_o = this;
		m_uiID = nsj.lib.timeSetEvent(m_time, 0, s_lpTimeProc, 0, m_repeat != 0 ? 1u : 0u);
	}
}
static Timer(){
}
#line default
    }
}

namespace dratanix
{
    public class DJCanvasEx : Canvas {
#line 7 "DJCanvasEx.cs"
static DJCanvasEx s_o;
static Graphics s_g;
public IMEListener m_imel;
/// <summary>
/// Records itself as the static instance, sizes the window layer to the current size, and becomes
/// the current frame only if set is nonzero.
/// </summary>
public DJCanvasEx(byte set) {
	s_o = this;
	nstu.TUBase._wm_size(getHeight(), getWidth());
	if (set != 0) {
		Display.setCurrent(this);
	}
}
/// <summary>
/// Converts 0xRRGGBB to the red-low packing: 0x112233 splits into r 0x11, g 0x22, b 0x33 and gives
/// 0x332211.
/// </summary>
public static int getColorOfRGB(int rgb) {
	int rgb2 = Graphics.getColorOfRGB(rgb >> 16 & 255, 
	rgb >> 8 & 255, rgb & 255);
	return rgb2;
}
public override void paint(Graphics g) {
}
public override void processIMEEvent(int type, string text) {
	if (m_imel != null) {
		m_imel._processIMEEvent(type, text);
	}
}
/// <summary>
/// The shared Graphics is fetched from the static instance once and cached.
/// </summary>
public static Graphics s_getGraphics() {
if (s_g == null) {
	s_g = s_o.getGraphics();
}
Graphics g = s_g;
return g;
}
public int setBackgroundOfRGB(int rgb) {
	int rgb2 = getColorOfRGB(rgb);
	setBackground(rgb2);
	int rgb3 = rgb2;
	return rgb3;
}
public static int s_setBackgroundOfRGB(int rgb) {
	int rgb2 = s_o.setBackgroundOfRGB(rgb);
	return rgb2;
}
/// <summary>
/// Scales each 5-bit channel to 0..255: 31 gives 255 and 16 gives 4080/31 = 131. The alpha byte is
/// dropped when getColorOfRGB keeps only the colour bytes.
/// </summary>
public static int s_setBackgroundOfARGB1555(int a, int r, int g, int b) {
	int rgb2 = s_o.setBackgroundOfRGB(
	a * 255 << 24 
	| r * 255 / 31 << 16
	| g * 255 / 31 << 8
	| b * 255 / 31);
	return rgb2;
}
public void setIMEListener(IMEListener imel) {
	m_imel = imel;
}
public void _imeOn(IMEListener imel, string text) {
	m_imel = imel;
	imeOn(text, 0, 1);
}
/// <summary>
/// A null array passes null text through to imeOn, in display mode 0 and input mode 1.
/// </summary>
public void _imeOn(IMEListener imel, char[] text) {
	m_imel = imel;
	if (text == null) {
		imeOn(null, 0, 1);
	} else {
		imeOn(new string(text), 0, 1);
	}
}
public
interface IMEListener {
/// <summary>
/// Receives text that the IME reports through processIMEEvent.
/// </summary>
void _processIMEEvent(int type, string text);
}
static DJCanvasEx(){
}
#line default
    }
}
