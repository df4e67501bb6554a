using Xunit;

/// <summary>
/// The 3D city (Put3D): the building meshes shipped in res/ load with their texture-atlas offsets,
/// and blocks of the map are built from the ground tiles and merged into coarser blocks.
/// </summary>
[Collection("stk")]
public class CityRenderTests
{
    /// <summary>
    /// Activity's static fields (Graphics3D among them) set 3D state on whatever GL context is
    /// current when they are made; they are made here, on the test window, so endGL clears it.
    /// </summary>
    static void madeActivity()
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Activity).TypeHandle);
    }

    static void endGL()
    {
        Module1.glDisable(Module1.GL_DEPTH_TEST);
        Module1.glDisable(Module1.GL_CULL_FACE);
        Module1.glDisable(Module1.GL_LIGHT0);
        Module1.glClear(Module1.GL_COLOR_BUFFER_BIT | Module1.GL_DEPTH_BUFFER_BIT);
        Module1.glMatrixMode(Module1.GL_PROJECTION);
        Module1.glLoadIdentity();
        Module1.glMatrixMode(Module1.GL_MODELVIEW);
        Module1.glLoadIdentity();
    }

    [Fact]
    public void ShippedMeshesLoadAndBlocksMergeIntoCoarserBlocks()
    {
        ModelTrainTests.initWorld();
        Put3D.init(800, 0, 1);
        Put3D.start(null, new int[0], 1, 0, 0);
        // house1 is a box of four walls and a roof; house2's texture sits 64 texels right of it.
        Assert.Equal(5, Put3D.s_3dHouse[0].m_ve.Length);
        Assert.Equal(Put3D.s_3dHouse[0].m_tc[0][0] + 64, Put3D.s_3dHouse[1].m_tc[0][0]);
        // House 6 is house7 twice, and each later one adds one more house7 on top.
        Assert.Equal(10, Put3D.s_3dHouse[6].m_ve.Length);
        Assert.Equal(Put3D.s_3dHouse[6].m_ve.Length + 5, Put3D.s_3dHouse[7].m_ve.Length);
        // An empty 800-unit block of 100-unit cells is 8 x 8 ground tiles, lit per face.
        for (int by = 0; by < 2; by++)
            for (int bx = 0; bx < 2; bx++)
                Put3D.create(by, bx, 1);
        GroupEx g1 = Put3D.getObj(0, 0, 1).m_3dg.getGroup();
        Assert.Equal(1, g1.getNumElements());
        Assert.Equal(64, ((PrimitiveEx)g1.getElement(0)).size());
        // A coarse block is refused until its four finer blocks exist, then holds all their tiles.
        Put3D.create(0, 1, 2);
        Assert.Null(Put3D.getObj(0, 1, 2));
        Put3D.create(0, 0, 2);
        GroupEx g2 = Put3D.getObj(0, 0, 2).m_3dg.getGroup();
        int n = 0;
        for (int i = 0; i < g2.getNumElements(); i++) n += ((PrimitiveEx)g2.getElement(i)).size();
        Assert.Equal(256, n);
    }

    [Fact]
    public unsafe void BuiltBlockRendersItsGroundLitFromAbove()
    {
        ModelTrainTests.initWorld();
        Put3D.init(800, 0, 1);
        Put3D.start(null, new int[0], 1, 0, 0);
        Put3D.create(0, 0, 1);
        DratanixGL.get();
        madeActivity();
        // Black sky; depth test, back faces culled and LIGHT0 on, as the game's 3D view sets them.
        Graphics3D g3 = new Graphics3D(0.0f, 0.0f, 0.0f);
        g3.setParallelView(800, 800);
        // Looking straight down on the block (0..800 square) from above its ground.
        Module1.glTranslatef(-400, -400, -1000);
        Assert.Equal(1, Put3D.render(0, 0, 1));
        Module1.glFlush();
        int c = DratanixGL.pixel(DratanixGL.W / 2, DratanixGL.H / 2);
        int r = c >> 16 & 255, g = c >> 8 & 255, b = c & 255;
        // The ground colour 0x88BB33, lit: green above red above blue.
        Assert.True(g > r && r > b && g > 0x80, c.ToString("x6"));
        endGL();
    }

    [Fact]
    public unsafe void FieldDrawsTheTextureItWasGivenFromAShippedBitmap()
    {
        ModelTrainTests.initWorld();
        Put3D.init(800, 0, 1);
        jp.sytelio.free.tugame.TUTexture tex = new jp.sytelio.free.tugame.TUTexture("resource:///building/tanbo/texture.bmp");
        Assert.Equal(64, tex.getWidth());
        TU3DGroup grp = new TU3DGroup(400, 400, 0, tex);
        grp.addElement(Put3D.s_3dTanbo, 1, 0, 0, 0, 0);
        DratanixGL.get();
        madeActivity();
        Graphics3D g3 = new Graphics3D(0.0f, 0.0f, 0.0f);
        g3.setParallelView(800, 800);
        Module1.glTranslatef(-400, -400, -1000);
        dratanix.Transform tr = new dratanix.Transform();
        tr.translate(grp.m_tx, grp.m_ty, grp.m_tz);
        Put3D.renderObject3D(grp.getGroup(), tr);
        Module1.glFlush();
        // The field's bitmap is one colour; lit from above it shows at full strength.
        Assert.Equal(0x88BB33, DratanixGL.pixel(DratanixGL.W / 2, DratanixGL.H / 2));
        Assert.Equal(0, DratanixGL.pixel(5, 5));
        endGL();
    }
}
