/*
 * Sends a Primitive's mode, vertices, float normals, texture coordinates and colors to
 * TUOGL.drawArraysCF in one call.
 */
using System;
using nsj;
using nstu;
namespace dratanix
{
	public class Lib3D : nsj.Object
	{
		public static void drawArrays(Primitive pr)
		{
			TUOGL.drawArraysCF(pr._getMode(), pr.getVertexArray(), pr.getNormalArray_f(), pr.getTextureCoordArray(), pr.getColorArray());
		}
	}
}
