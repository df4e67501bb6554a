/*
 * Sets up fixed-function OpenGL state through Module1 and draws scene objects with it. The colour
 * constructor turns on depth testing, back-face culling and light 0, then clears the colour, depth
 * and stencil buffers. Each view setter replaces the projection matrix and leaves MODELVIEW
 * current and reset to identity. renderObject3D walks groups recursively and hands each primitive
 * to renderObject3D_Primitive. That method relies on Graphics3Dlib to push the transform and bind
 * any texture, and undoes that state itself after drawing. The static m_iSX and m_iSY keep the
 * size passed to the last view setter.
 */
using dratanix;
using nstu;
public class  Graphics3D {
	public int m_bLightAMBIENT;
	public float m_fLightAMBIENT;
	public int m_iLightAMBIENT;
	public int m_bLightDIRECTIONAL;
	public readonly Vector3D m_vLightDIRECTIONAL = new Vector3D ();
	
	public float m_fLightDIRECTIONAL;
	public static int m_iSY;
	public static int m_iSX;
	public Graphics3D (float red, float green, float blue) {
		Module1.glEnable (Module1.GL_DEPTH_TEST);
		Module1.glEnable (Module1.GL_CULL_FACE);
		Module1.glCullFace (Module1.GL_BACK);
		Module1.glClearColor (red, green, blue, 0.0f);
		Module1.glClearDepth (1.0f);
		Module1.glClearStencil (0);
		Module1.glEnable (Module1.GL_LIGHT0);
		Module1.glClear (Module1.GL_COLOR_BUFFER_BIT | Module1.GL_DEPTH_BUFFER_BIT | Module1.GL_STENCIL_BUFFER_BIT);
		Module1.glLoadIdentity ();
	}
	public Graphics3D () {
		Graphics3D graphics3D = new Graphics3D (0.8f, 0.9f, 1.0f);
	}
	public void flushBuffer () {
		m_bLightAMBIENT = 0;
		m_bLightDIRECTIONAL = 0;
	}
	
	/// <summary>
	/// Each of the three ints from v[i] is divided by 4096, so 4096 becomes 1.0 and -2048 becomes
	/// -0.5.
	/// </summary>
	public static void m_glNormal3iv (int[] v, int i) {
		Module1.glNormal3f ((float)(v [i] / 4096.0d), (float)(v [i + 1] / 4096.0d), (float)(v [i + 2] / 4096.0d));
	}
	
	
	public static void m_glNormal3fv (float[] v, int i)
	{
		Module1.glNormal3f (v [i], v [i + 1], v [i + 2]);
	}

	public void renderObject3D(DrawableObject3D obj, Transform transform) {
		int i;

		if (obj == null) return;
        
		TUOGL.s_iMaterial = -1;
		Group g = null;

		// Type 6 draws one primitive and type 7 recurses into every child with the same transform;
		// any other type draws nothing.
		switch (obj.m_iType) {
		case 6:
			renderObject3D_Primitive((PrimitiveEx)obj, transform);
			break;
		case 7:
			g = (Group)obj;
			for (i=0; i < g.getNumElements(); i++) {
				renderObject3D(g.getElement(i), transform);
			}
			break;
		}
	}

	public void renderObject3D_Primitive(PrimitiveEx pr, Transform transform) {
		Graphics3Dlib.reflectTransform(transform);
		Graphics3Dlib.reflectTexture(pr);

        // Lighting is on only for primitives with normals; with several colours no material is set
        // here, and drawArrays sends a colour array instead.
        if (pr.m_normal != null){
			TUOGL.setLighting(1);
			if(pr.m_color == null){
                TUOGL.m_glMaterialfv(0xffffff, 1.0f);
			}else{
				if(pr.m_color.Length==1){
                    TUOGL.m_glMaterialfv(pr.m_color[0], 1.0f);
				}
			}
		}else{
			Graphics3Dlib.m_glColor3f(0xffffff);
		}

		Graphics3Dlib.drawArrays(pr);

        if (pr.m_normal != null)
            TUOGL.setLighting(0);

        if (pr.m_texture != null) {
			Module1.glDisable(Module1.GL_TEXTURE_2D);
			Module1.glBindTexture(Module1.GL_TEXTURE_2D, 0);
			Module1.glDisable(Module1.GL_ALPHA_TEST);
		}

        // Pops only when reflectTransform pushed, which it does just for a non-null transform,
        // keeping the matrix stack balanced.
        if (transform != null) 
			Module1.glPopMatrix();
	}
	
	
	public void setParallelView (int width, int height) {
		m_iSY = height;
		m_iSX = width;
		Module1.glMatrixMode (Module1.GL_PROJECTION);
		Module1.glLoadIdentity ();
		// Integer halves: a width of 241 gives the range -120..120.
		Module1.glOrtho (-width / 2, width / 2, -height / 2, height / 2, 0.0d, 32767.0d);
		Module1.glMatrixMode (Module1.GL_MODELVIEW);
		Module1.glLoadIdentity ();
		return;
	}
	
	public void setPerspectiveView (float zNear, float zFar, 
                                    int width, int height, float angle) {
		m_iSY = height;
		m_iSX = width;
		Module1.glMatrixMode (Module1.GL_PROJECTION);
		Module1.glLoadIdentity ();
		int m;
		if (width > height) {
			m = width;
		} else {
			m = height;
		}
		// Example: zNear 1, width 240, height 320 and angle 30 give m 320 and a factor of
		// 30/320/64 ≈ 0.001465, so the frustum spans ±0.352 by ±0.469 at the near plane.
		angle = (float)((double)angle * zNear / m / 64.0);
		Module1.glFrustum (-width * (double)angle, width * (double)angle, -height * (double)angle, height * (double)angle, zNear, zFar);
		Module1.glMatrixMode (Module1.GL_MODELVIEW);
		Module1.glLoadIdentity ();
		return;
	}
	
	public void setPerspectiveView (float zNear, float zFar, int width, int height) {
		setPerspectiveView (zNear, zFar, width, height, 30.0f);
	}
	
	public void setTransform (Transform t) {}
}
