using Xunit;

/// <summary>
/// The 3D city (Put3D): the building meshes shipped in res/ load with their texture-atlas offsets,
/// and blocks of the map are built from the ground tiles and merged into coarser blocks.
/// </summary>
[Collection("stk")]
public class CityRenderTests
{
    /// <summary>
    /// Under the test runner the base directory has no trailing '/', so the Connector's
    /// BaseDirectory + "res/" misses the res/ folder the build copies beside the program.
    /// </summary>
    internal static void useShippedRes()
    {
        nsj.Connector.s_sResDir = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "res") + "/";
    }

    [Fact]
    public void ShippedMeshesLoadAndBlocksMergeIntoCoarserBlocks()
    {
        useShippedRes();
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
}
