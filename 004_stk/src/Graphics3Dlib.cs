/*
 * Turns a PrimitiveEx with its Transform, and Light objects, into OpenGL calls. renderObject3D
 * descends through groups to renderObject3D_Primitive. That method pushes the transform and sets
 * texture and lighting state. It then lets drawArrays choose which vertex attributes and colour go
 * to TUOGL.drawArrays, and restores texture, lighting and matrix state afterwards. The view
 * setters and addLight issue their calls through the GraphicsOGL passed in, while the drawing path
 * calls Module1 directly.
 */
using dratanix;
using nstu;
internal partial class Graphics3Dlib
{
	public Graphics3Dlib ()
	{
	}
	
	/// <summary>
	/// Normals are sent only for untextured primitives that have them. With a blend mode set, only
	/// one colour plus pr.m_fTransparency is used, and no texture coordinates or per-vertex colours
	/// are passed. Otherwise a texture takes precedence over colour, and a colour array is sent
	/// only when there is more than one colour. Blending is switched back off afterwards, and the
	/// result is always 1.
	/// </summary>
	public static byte drawArrays (PrimitiveEx pr)
	{
		float[] Normal;
		float[] TexCoord;
		float[] Color;
		
		Normal = null;
		TexCoord = null;
		Color = null;
		
		if (pr.isNormal () != 0) {
			if (pr.isTexture () != 0) {
			} else {
				Normal = pr.getNormalArray_f ();
			}
		}
		
		if (pr.m_iBlendMode != 0) {
			//blend
			TUOGL.setBlend (1);
			
			m_glColor4f (pr.m_color == null ? 0xffffff : pr.m_color [0], pr.m_fTransparency);
		} else {
			if (pr.m_texture != null) {
				TexCoord = pr.getTexCoordArray_f ();
			} else {
				if (pr.m_color == null) {
					m_glColor3f (0xffffff); 
				} else {
					if (pr.m_color.Length == 1) {
						m_glColor3f (pr.m_color [0]); 
					} else {
						Color = pr.getColorArray_f ();
					}
				}
			}
		}
		
		TUOGL.drawArrays (pr._getMode (), pr.getVertexArrayf (), Normal, TexCoord, Color);
		
		if (pr.m_iBlendMode != 0) {
			TUOGL.setBlend (0);
		}
		
		return unchecked((byte)(1));
	}
	
	
	
	/// <summary>
	/// Pushes a matrix only for a non-null transform, so the caller must pop exactly in that case.
	/// Each call post-multiplies, so vertices are scaled first, then rotated (last rotation first),
	/// then translated.
	/// </summary>
	public static void reflectTransform (Transform tr)
	{
		if (tr == null) {
			return;
		}
		
		Module1.glPushMatrix ();
		Module1.glTranslatef (tr.m_fTranslateX, tr.m_fTranslateY, tr.m_fTranslateZ);
		{
			// m_fRotate holds groups of angle, x, y, z; each pass reads four values, so its length
			// is expected to be a multiple of four.
			for (int i = 0; i < tr.m_fRotate.Length; i+=4) {
				Module1.glRotatef (tr.m_fRotate [i], tr.m_fRotate [i + 1], tr.m_fRotate [i + 2], tr.m_fRotate [i + 3]);
			}
		}
		Module1.glScalef (tr.m_fScaleX, tr.m_fScaleY, tr.m_fScaleZ);
	}
	
	/// <summary>
	/// Texels with alpha at or below 0.5 are discarded, and coordinates are clamped to the edge
	/// with linear filtering; renderObject3D_Primitive turns this state off after drawing.
	/// </summary>
	public static void reflectTexture (PrimitiveEx pr)
	{
		if (pr.m_texture == null) {
			TUOGL._glPixelTransferi (0);
		} else {
			pr.getTexCoordArray_f ();
			pr._BindTexture ();
			Module1.glEnable (Module1.GL_ALPHA_TEST);
			Module1.glAlphaFunc (Module1.GL_GREATER, 0.5f);
			Module1.glTexParameteri (Module1.GL_TEXTURE_2D, Module1.GL_TEXTURE_WRAP_S, Module1.GL_CLAMP_TO_EDGE);
			Module1.glTexParameteri (Module1.GL_TEXTURE_2D, Module1.GL_TEXTURE_WRAP_T, Module1.GL_CLAMP_TO_EDGE);
			Module1.glTexParameteri (Module1.GL_TEXTURE_2D, Module1.GL_TEXTURE_MIN_FILTER, Module1.GL_LINEAR);
			Module1.glTexParameteri (Module1.GL_TEXTURE_2D, Module1.GL_TEXTURE_MAG_FILTER, Module1.GL_LINEAR);
			Module1.glEnable (Module1.GL_TEXTURE_2D);
		}
	}
	
	public static void renderObject3D (dratanix.GraphicsOGL go, DrawableObject3D obj, Transform transform)
	{
		int i;
		
		if (obj == null) {
			return;
		}
		
		// Reset for every object, including each group child, since the recursion passes through
		// here.
		TUOGL.s_iMaterial = -1;
		Group g = null;
		switch (obj.m_iType) {
		case 6:
			renderObject3D_Primitive (go, (PrimitiveEx)obj, transform);
			break;
		case 7:
			g = (Group)obj;
			for (i = 0; i < g.getNumElements (); i++) {
				renderObject3D (go, g.getElement (i), transform);
			}
			break;
		}
	}
	
	public static void renderObject3D_Primitive (dratanix.GraphicsOGL go, PrimitiveEx pr, Transform transform)
	{
		reflectTransform (transform);
		reflectTexture (pr);
		
		if (pr.m_normal != null) {
			TUOGL.setLighting (1);
			if (pr.m_color == null) {
				TUOGL.m_glMaterialfv (0xffffff, 1.0f);
			} else {
				if (pr.m_color.Length == 1) {
					if (pr.m_iBlendMode == 0) {
						TUOGL.m_glMaterialfv (pr.m_color [0], 1.0f);
					} else {
						// Material alpha is the transparency divided by 100, so 50 gives 0.5.
						TUOGL.m_glMaterialfv (pr.m_color [0], (float)(pr.m_fTransparency / 100.0d));
					}
				}
			}
		} else {
			m_glColor3f (0xffffff);
		}
		
		drawArrays (pr);
		
		if (pr.m_normal != null) {
			TUOGL.setLighting (0);
		}
		if (pr.m_texture != null) {
			Module1.glDisable (Module1.GL_TEXTURE_2D);
			Module1.glBindTexture (Module1.GL_TEXTURE_2D, 0);
			Module1.glDisable (Module1.GL_ALPHA_TEST);
		}
		if (transform != null) {
			Module1.glPopMatrix ();
		}
	}
	public static void setPerspectiveView (dratanix.GraphicsOGL go, float zNear, float zFar,
	                                      int width, int height, float angle)
	{
		go.glMatrixMode (Module1.GL_PROJECTION);
		go.glLoadIdentity ();
		int m;
		
		if (width > height) {
			m = width;
		} else {
			m = height;
		}
		// Same scaling as Graphics3D.setPerspectiveView: the larger side m sets the factor, and
		// each side times the factor gives the half-extent at zNear.
		angle = (float)((double)angle * zNear / m / 64.0);
		go.glFrustumf ((float)(-width * angle), (float)(width * angle), (float)(-height * angle), (float)(height * angle), zNear, zFar);
		go.glMatrixMode (Module1.GL_MODELVIEW);
		go.glLoadIdentity ();
		return;
	}
	
	public static void setParallelView (dratanix.GraphicsOGL go, int width, int height)
	{
		go.glMatrixMode (Module1.GL_PROJECTION);
		go.glLoadIdentity ();
		// A near value of -100 keeps geometry up to 100 units in front of the eye inside the
		// volume, whereas Graphics3D.setParallelView starts at 0.
		go.glOrthof (-width / 2, width / 2, -height / 2, height / 2, -100, 32767);
		go.glMatrixMode (Module1.GL_MODELVIEW);
		go.glLoadIdentity ();
	}
	
	public static void addLight (dratanix.GraphicsOGL go, Light light, Transform transform)
	{
		float[] gl_LightColor = null;
		float[] gl_LightPosition = null;
		if (light.m_iMode == Light.AMBIENT) {
			gl_LightColor = new float[4];
			// Each channel is scaled by intensity, so m_iRGB 0xFF8000 at 0.5 gives 0.5, about
			// 0.251 and 0. Red is not masked, so m_iRGB is expected to lie within 0..0xFFFFFF.
			gl_LightColor [0] = (float)((double)light.m_fIntensity * (light.m_iRGB >> 16) / 255.0d);
			gl_LightColor [1] = (float)((double)light.m_fIntensity * (light.m_iRGB >> 8 & 0xff) / 255.0d);
			gl_LightColor [2] = (float)((double)light.m_fIntensity * (light.m_iRGB & 0xff) / 255.0d);
			gl_LightColor [3] = 1.0f;
			go.glLightfv (Module1.GL_LIGHT0, Module1.GL_AMBIENT, gl_LightColor);
		}
		if (light.m_iMode == Light.DIRECTIONAL) {
			gl_LightPosition = new float[4];
			// Diffuse gets the intensity in all four components, alpha included.
			gl_LightPosition [0] = light.m_fIntensity;
			gl_LightPosition [1] = light.m_fIntensity;
			gl_LightPosition [2] = light.m_fIntensity;
			gl_LightPosition [3] = light.m_fIntensity;
			go.glLightfv (Module1.GL_LIGHT0, Module1.GL_DIFFUSE, gl_LightPosition);
			
			// With w = 0 OpenGL treats the position as a direction towards the light, so the
			// vector is negated to point back against m_vector3d.
			gl_LightPosition [0] = -light.m_vector3d.m_x;
			gl_LightPosition [1] = -light.m_vector3d.m_y;
			gl_LightPosition [2] = -light.m_vector3d.m_z;
			gl_LightPosition [3] = 0.0f;
			go.glLightfv (Module1.GL_LIGHT0, Module1.GL_POSITION, gl_LightPosition);
		}
	}
}
