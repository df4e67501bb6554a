using Xunit;

/// <summary>
/// The views of the map in a started game: the five view modes of m_sba[5] that F6 cycles through
/// (route map, tile map, the two quarter views, full 3D) are painted by paint -> execPaint_main
/// -> putMap / putMap3D, the 3D city is built block by block by the ticks (m_iPut3DCreate), and the
/// camera keys change what they own: zoom, rotation, tilt and the view position.
/// </summary>
[Collection("stk")]
public class ViewTests
{
	const int UP = 328, RIGHT = 333, ESC = 1, ENTER = 28;
	const int F4 = 62, F5 = 63, F6 = 64, F8 = 66, F9 = 67, F10 = 68, F11 = 87;

	/// <summary>
	/// A new game on a flat map in play (GameHelper.play), drawn into the tests' GL window, with
	/// the building meshes of res/ (Put3D.init).
	/// </summary>
	static unsafe MainCanvas started()
	{
		DratanixGL.get();
		return GameHelper.play();
	}

	/// <summary>Holds a key for one frame of play and lets it go for a long one.</summary>
	static void fkey(MainCanvas mc, int scan)
	{
		Activity.m_sbaKey[scan] = 1;
		mc.wm_timer_main(16, 0);
		Activity.m_sbaKey[scan] = 0;
		mc.wm_timer_main(300, 0);
	}

	static void paint(MainCanvas mc)
	{
		mc.prePaint();
		mc.paint(Activity.s_gl);
		Assert.Equal(0, mc.m_bPaint);
	}

	[Fact]
	public void F6CyclesTheFiveViewsAndEachPaints()
	{
		MainCanvas mc = started();
		// a new game opens in the quarter view
		Assert.Equal(2, mc.m_sba[5]);
		int[] next = { 3, 4, 0, 1, 2 };
		for (int i = 0; i < 5; i++)
		{
			paint(mc);
			if (mc.m_sba[5] >= 2)
			{
				// the city blocks around the view are still to be built
				Assert.True(mc.m_iPut3DCreate > 0);
			}
			fkey(mc, F6);
			Assert.Equal(next[i], mc.m_sba[5]);
		}
		// the quarter view draws without normals, the lit views with them
		Assert.Equal(0, mc.m_bBuNorNow);
		fkey(mc, F6);
		Assert.Equal(1, mc.m_bBuNorNow);
		Assert.Equal(1, Put3D.s_bNormal);
	}

	[Fact]
	public void TicksBuildTheCityBlocksThe3DViewAsksFor()
	{
		MainCanvas mc = started();
		paint(mc);
		Assert.True(mc.m_iPut3DCreate > 0);
		for (int i = 0; i < 200 && mc.m_iPut3DCreate > 0; i++)
		{
			mc.wm_timer();
			paint(mc);
		}
		Assert.Equal(0, mc.m_iPut3DCreate);
		// the quarter view builds its blocks without normals, and they still hold the ground
		Assert.Equal(0, Put3D.s_bNormal);
		Assert.True(Put3D.getObj(0, 0, 1).m_3dg.getGroup().getNumElements() > 0);
	}

	[Fact]
	public void FunctionKeysZoomRotateAndTilt()
	{
		MainCanvas mc = started();
		int zoom = mc.m_swa[2];
		fkey(mc, F4);
		Assert.Equal(zoom - 1, mc.m_swa[2]);
		fkey(mc, F5);
		fkey(mc, F5);
		Assert.Equal(zoom + 1, mc.m_swa[2]);
		// the wheel zooms in by an eighth of the zoom and one
		mc.wm_MouseWheel(1);
		mc.wm_timer_main(16, 0);
		Assert.Equal(zoom + 1 - ((zoom + 1) / 8 + 1), mc.m_swa[2]);
		// the quarter view turns in steps of 45 half degrees, snapped to them
		int r = mc.m_swa[3];
		fkey(mc, F8);
		Assert.Equal((r + 45) % 720 / 45 * 45, mc.m_swa[3]);
		fkey(mc, F9);
		fkey(mc, F9);
		Assert.Equal(((r + 45) % 720 / 45 * 45 - 90 + 720) % 720 / 45 * 45, mc.m_swa[3]);
		// F10 raises the eye, F11 lowers it while it is above 100, so never to 0
		Assert.Equal(8050, mc.m_iVA);
		fkey(mc, F10);
		Assert.True(mc.m_iVA > 8050);
		for (int i = 0; i < 100; i++) fkey(mc, F11);
		Assert.True(mc.m_iVA > 0 && mc.m_iVA <= 100);
		// the 3D view turns in steps of 6 (3 degrees)
		fkey(mc, F6);
		fkey(mc, F6);
		Assert.Equal(4, mc.m_sba[5]);
		r = mc.m_swa[3];
		fkey(mc, F8);
		Assert.Equal((r + 6) % 720, mc.m_swa[3]);
		paint(mc);
	}

	[Fact]
	public void CursorKeysMoveTheViewInTheMapAndIn3D()
	{
		MainCanvas mc = started();
		// tile map: the cursor moves a cell, the view follows it past the edge
		for (int i = 0; i < 4; i++) fkey(mc, F6);
		Assert.Equal(1, mc.m_sba[5]);
		short y = mc.m_swa[4];
		fkey(mc, UP);
		Assert.Equal(y + 1, mc.m_swa[4]);
		// quarter view: a key moves the view centre one cell along the way the eye looks
		fkey(mc, F6);
		long ly = mc.m_la[15], lx = mc.m_la[16];
		fkey(mc, RIGHT);
		Assert.True(mc.m_la[15] != ly || mc.m_la[16] != lx);
		Assert.Equal(mc.m_la[15] / 1000, mc.m_sdwa[15]);
		paint(mc);
	}

	[Fact]
	public void TheTileMapWithTheGridIsDrawnWholeUpToTheFunctionBar()
	{
		MainCanvas mc = started();
		for (int i = 0; i < 4; i++) fkey(mc, F6);
		// the grid on (機能 → グリッド → グリッド あり), F5 out to blocks of 7 to 10 pixels and the view
		// moved onto the map by the overview's keys: every cell on the screen is a rectangle of its own
		mc.m_sba[11] = 1;
		while (mc.m_iBlockSize > 10) fkey(mc, F5);
		Assert.True(mc.m_iBlockSize > 6);
		fkey(mc, ESC);
		fkey(mc, UP);
		fkey(mc, RIGHT);
		fkey(mc, ENTER);
		paint(mc);
		// the function bar's buttons, filled last of the thousands of rectangles of the frame (their
		// labels may cross the row)
		int y = (mc.getFuncY() + 4) * DratanixGL.H / mc.getHeight(), bar = 0;
		for (int x = 0; x < DratanixGL.W; x++)
			if (DratanixGL.pixel(x, y) == 0x202020) bar++;
		Assert.True(bar > DratanixGL.W / 4);
	}

	[Fact]
	public unsafe void TheSketchBitmapIsDrawnUnderTheTileMap()
	{
		MainCanvas mc = started();
		// the window's DC, as the host hands it to the GDI Graphics
		Activity.s_g.setHDC(DratanixGL.get());
		for (int i = 0; i < 4; i++) fkey(mc, F6);
		Assert.Equal(1, mc.m_sba[5]);
		// 機能 → その他 → 下絵 → BMP with a red picture chosen: the part of the map on the screen shows it
		string f = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sketch.bmp");
		using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(512, 512))
		{
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b)) g.Clear(System.Drawing.Color.Red);
			b.Save(f, System.Drawing.Imaging.ImageFormat.Bmp);
		}
		mc.m_sFile.op_Assign(new nsj.String(f));
		mc.execCFuncYes(mc.m_iWndCFCSketch, 2);
		paint(mc);
		int red = 0;
		for (int y = 0; y < DratanixGL.H; y += 4)
			for (int x = 0; x < DratanixGL.W; x += 4)
				if (DratanixGL.pixel(x, y) == 0xFF0000) red++;
		Assert.True(red > DratanixGL.W * DratanixGL.H / 16 / 8);
	}

	[Fact]
	public void EscOnTheMapOpensTheOverviewItsKeysPageTheViewAndEnterClosesIt()
	{
		MainCanvas mc = started();
		for (int i = 0; i < 4; i++) fkey(mc, F6);
		Assert.Equal(1, mc.m_sba[5]);
		fkey(mc, ESC);
		Assert.Equal(1, mc.m_bPutMap);
		// no menu opens beside it, and it paints (putMapS)
		Assert.Equal(0, mc.m_bCmd);
		paint(mc);
		// a cursor key moves the view by half a screen and one cell, and the flat map's view
		// centre (m_sdwa[15]) with it
		short y = mc.m_swa[4];
		fkey(mc, UP);
		Assert.Equal(y + mc.getPutSizeY() / 2 + 1, mc.m_swa[4]);
		Assert.Equal(mc.m_swa[4] * mc.m_swa[6], mc.m_sdwa[15]);
		fkey(mc, ENTER);
		Assert.Equal(0, mc.m_bPutMap);
		Assert.Equal(0, mc.m_bCmd);
		// the same press does not open it again, and the map is painted once more
		mc.wm_timer_main(16, 0);
		Assert.Equal(0, mc.m_bPutMap);
		paint(mc);
	}

	[Fact]
	public void ADragOfTheLeftButtonScrollsTheFlatMapAndIsNoClick()
	{
		MainCanvas mc = started();
		for (int i = 0; i < 4; i++) fkey(mc, F6);
		int sy = mc.m_sdwa[15], sx = mc.m_sdwa[16];
		nstu.TUBase.m_iMouseY = 200;
		nstu.TUBase.m_iMouseX = 300;
		stk5k8a.s_o.wm_LButtonDown();
		mc.wm_timer_main(16, 0);
		// 40 px down and 60 px to the right: the map follows the pointer
		nstu.TUBase.m_iMouseY = 240;
		nstu.TUBase.m_iMouseX = 360;
		stk5k8a.s_o.wm_MouseMove();
		mc.wm_timer_main(16, 0);
		Assert.Equal(sy + 40 * mc.m_swa[6] / mc.m_iBlockSize, mc.m_sdwa[15]);
		Assert.Equal(sx - 60 * mc.m_swa[6] / mc.m_iBlockSize, mc.m_sdwa[16]);
		// let go away from the press: not a click, so neither a menu nor the choice window opens
		stk5k8a.s_o.wm_LButtonUp();
		mc.wm_timer_main(16, 0);
		Assert.Equal(0, mc.m_bCmd);
		Assert.Equal(0, mc.m_bWndChoice);
		Assert.Equal(sy + 40 * mc.m_swa[6] / mc.m_iBlockSize, mc.m_sdwa[15]);
		paint(mc);
	}

	[Fact]
	public void TrainViewLooksFromTheTrainAndTheKeysMoveTheEye()
	{
		MainCanvas mc = started();
		// a train of two 2000-long cars with its head at 8000 on a rail from 1000 to 9000
		ModelTrainTests.layRail(2, 1000, 1000, 1000, 9000);
		GameHelper.loadSpec(mc);
		int ti = Train.add(0, 0, 2, 0);
		Assert.Equal(1, Train.setRail(ti, 1000, 8000, 0, 8000));
		mc.m_iTrainIdx = ti;
		mc.startTrainView(1);
		Assert.Equal(4, mc.m_sba[5]);
		paint(mc);
		// putMap follows the train before the 3D view is drawn
		Assert.Equal(1, Train.isArrange(ti));
		Assert.Equal(Train.getRCX(ti, 0), mc.m_sdwa[16]);
		// up and down raise and lower the eye, left and right move it aside, F8/F9 turn it
		fkey(mc, UP);
		Assert.Equal(25, mc.m_iVV);
		fkey(mc, RIGHT);
		Assert.Equal(1, mc.m_iVH);
		fkey(mc, F8);
		Assert.Equal(1, mc.m_iVR);
		paint(mc);
		// F6 leaves the follow view for the route map, keeping the train locked
		fkey(mc, F6);
		Assert.Equal(0, mc.m_sba[5]);
		Assert.Equal(1, mc.m_bTrainLock);
		paint(mc);
	}

	[Fact]
	public void APlatformIsDrawnBesideItsRail()
	{
		MainCanvas mc = started();
		int z = Map.getZ(10, 10);
		int ri = Heisoku.addRail(0, 2, z, 1000, 1000, z, 1000, 3000);
		Assert.Equal(0, FoBuild.add(0, 0, ri, z, 1000, 1500, z, 1000, 2500, 0));
		paint(mc);
		// the quarter view centred on the platform's middle, a third of a mesh beside the rail
		mc.m_la[15] = (1000 + 100 / 3) * 1000L;
		mc.m_la[16] = 2000 * 1000L;
		mc.m_lMCZ = (z + 5) * 1000L;
		mc.putMap3D();
		Assert.Equal(0xFFFFFF, DratanixGL.pixel(DratanixGL.W / 2, DratanixGL.H / 2));
		// and nothing there without it
		FoBuild.remove(0);
		mc.putMap3D();
		Assert.NotEqual(0xFFFFFF, DratanixGL.pixel(DratanixGL.W / 2, DratanixGL.H / 2));
	}
}
