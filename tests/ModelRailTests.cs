using Xunit;
using jp.sytelio.free.stk;
using TUJLib = nstu.TUJLib;

/// <summary>
/// Track, blocks, signals, junctions and stations of the model (Heisoku, Rail, Antenna, Signal,
/// Bunki, Station, StBuild, Form, FoBuild) on a fresh 32 x 32 map of 100-unit tiles; rails run at
/// height 80.
/// </summary>
[Collection("model")]
public class ModelRailTests
{
	const int Z = 80;

	/// <summary>
	/// Every model table is static, so each test rebuilds the world here first; the xUnit
	/// collection keeps these tests from running in parallel over that shared state.
	/// </summary>
	static void newWorld()
	{
		Sub.create(new sbyte[32], new short[16], new int[32], new long[20]);
		Sub.s_sbDiaUnit = 10;
		// 32 tiles of 100 units make the map 3200 units across, so a coordinate of 4000 is off it.
		Sub.init(32, 32, 100, 1);
		Map.init(32, 32, 100, 100);
		// Reset each time because a test lowers m_max to fill the station table.
		Station.m_max = 100;
		Station.resize(0); StBuild.resize(0); FoBuild.resize(0); Form.resize(0); Antenna.resize(0);
		Rail.resize(0); Heisoku.resize(0); Signal.resize(0); Bunki.init(4096);
		Rail.init_ary();
		Station.renewMesh();
	}

	/// <summary>
	/// Lays a rail at height Z and rechecks both ends for markers, signals and blocks. It returns
	/// the rail that holds the piece, which is an existing one when the piece extends it.
	/// </summary>
	static int lay(int spd, int fy, int fx, int ty, int tx)
	{
		int ri = Heisoku.addRail(0, spd, Z, fy, fx, Z, ty, tx);
		Heisoku.checkSignalAntennaHeisoku(Z, fy, fx);
		Heisoku.checkSignalAntennaHeisoku(Z, ty, tx);
		return ri;
	}

	[Fact]
	public void LayingRailExtendsSplitsAndMerges()
	{
		newWorld();
		int r = lay(2, 500, 500, 500, 1500);
		Assert.Equal(1, Rail.count());
		Assert.Equal(1, Heisoku.count());
		Assert.Equal(0, Antenna.getType(Z, 500, 500));
		Assert.Equal(0, Antenna.getType(Z, 500, 1500));

		// A straight continuation from either end lengthens the same rail, and the end marker moves.
		Assert.Equal(r, lay(2, 500, 1500, 500, 2500));
		Assert.Equal(r, lay(2, 500, 500, 500, 100));
		Assert.Equal(1, Rail.count());
		// 1000 + 1000 + 400 from the three pieces, so one map unit counts as one centimetre.
		Assert.Equal(2400, Rail.length_cm(r));
		// The old end at 1500 now lies mid-rail and no longer carries a marker.
		Assert.Equal(-1, Antenna.searchIndex(Z, 500, 1500));
		Assert.Equal(0, Antenna.getType(Z, 500, 2500));

		// A bend is a new rail in the same block.
		int r2 = lay(2, 500, 2500, 1500, 3000);
		Assert.NotEqual(r, r2);
		Assert.Equal(Rail.m_iHS[r], Rail.m_iHS[r2]);

		Rail.division(Z, 500, 1000);
		Assert.Equal(3, Rail.count());
		Assert.Equal(2, Rail.getAll_StartEnd(Z, 500, 1000).Length);
		Assert.True(Rail.merge(Z, 500, 1000) >= 0);
		Assert.Equal(2, Rail.count());
		// getAll_StartEnd gives null, not an empty array, where no rail ends; getAll_RZYX gives an
		// empty one.
		Assert.Null(Rail.getAll_StartEnd(Z, 500, 1000));

		// A rail laid on to a meeting of two others, at a sharp angle to both, connects to neither.
		lay(2, 2000, 1500, 2500, 1500);
		lay(2, 2000, 1500, 2500, 2000);
		int a = lay(2, 1600, 2400, 2000, 1500);
		Assert.Equal(-1, Rail.getConnect(a, 0, 0));
	}

	[Fact]
	public void RemovingRailTakesItsEndMarkerAway()
	{
		newWorld();
		int r = lay(2, 500, 500, 500, 1500);
		int r2 = lay(2, 500, 1500, 1500, 2000);
		Assert.Equal(-1, Antenna.searchIndex(Z, 500, 1500));
		Assert.Equal(0, Antenna.getType(Z, 1500, 2000));
		Heisoku.removeRail(r2);
		Assert.Equal(0, Rail.isValid(r2));
		Assert.Equal(1, Rail.isValid(r));
		Assert.Equal(1, Rail.count());
		Assert.Equal(-1, Antenna.searchIndex(Z, 1500, 2000));
		Assert.Empty(Rail.getAll_RZYX(Z, 1500, 2000));
	}

	[Fact]
	public void SpeedChangeSplitsTheBlockWithSignals()
	{
		newWorld();
		int r = lay(2, 500, 500, 500, 1500);
		int r2 = lay(2, 500, 1500, 1500, 2000);
		Rail.setSpd(r2, 4);
		Heisoku.checkSignalAntennaHeisoku(Z, 500, 1500);
		Assert.Equal(3, Antenna.getType(Z, 500, 1500));
		Assert.NotEqual(Rail.m_iHS[r], Rail.m_iHS[r2]);
		Assert.Equal(2, Heisoku.count());
		Assert.True(Rail.getSignal(r) >= 0);
		// Bit 30 of a rail reference selects the rail's other end. This is the signal at the start
		// of r2, facing back into r's block; 0x3FFFFFFF strips such flags to the index.
		Assert.True(Rail.getSignal(r2 ^ 0x40000000) >= 0);
	}

	[Fact]
	public void SignalsFollowTheTrainInANeighbouringBlock()
	{
		newWorld();
		int r = lay(10, 500, 500, 500, 1500);
		int r2 = lay(10, 500, 1500, 1500, 2000);
		Heisoku.addSignalAntennaHeisoku(Z, 500, 1500, 3);
		int h = Rail.m_iHS[r], h2 = Rail.m_iHS[r2];
		Assert.NotEqual(h, h2);
		int into2 = Rail.getSignal(r);				// at the end of r, facing block h2
		int inside2 = Rail.getSignal(r2 ^ 0x40000000);
		Assert.Equal(5, Signal.m_st[into2]);

		// The occupant is written directly, so the block's signals are renewed by hand; delTrain
		// below renews them itself.
		Heisoku.m_ti[h2] = 0;
		Heisoku.renewSignal(h2);
		Assert.Equal(0, Signal.m_st[inside2]);
		Assert.Equal(1, Signal.m_st[into2]);

		Heisoku.delTrain(0);
		Assert.Equal(-1, Heisoku.m_ti[h2]);
		Assert.Equal(5, Signal.m_st[inside2]);
		Assert.Equal(5, Signal.m_st[into2]);
	}

	[Fact]
	public void JunctionSettingFollowsTheTimetableSlot()
	{
		newWorld();
		int r = lay(2, 500, 500, 500, 2500);
		Rail.division(Z, 500, 1500);						// the branch point
		int a = Rail.getAll_StartEnd(Z, 500, 1500)[1] & 0x3FFFFFFF;
		int b = lay(2, 500, 1500, 1500, 2500);
		Assert.NotEqual(r, a);
		int j = Bunki.add(Z, 500, 1500, 45f);
		Assert.Equal(j, Bunki.searchIndex(Z, 500, 1500));
		// There is one row of getDiaCount() slots per junction. Slot k starts at frame
		// Sub.getFrame_di(k), which is what s_la[0] is set to below.
		Bunki.m_sbaDia[j * Sub.getDiaCount() + 0] = 0;		// 00:00-00:10 straight
		Bunki.m_sbaDia[j * Sub.getDiaCount() + 1] = 1;		// 00:10-00:20 diverging
		Sub.s_la[0] = 0;
		int straight = Bunki.getRailConnect(r);
		Sub.s_la[0] = Sub.getFrame_di(1);
		int diverging = Bunki.getRailConnect(r);
		// The test fixes only that the two settings differ, not which of a and b each one picks.
		Assert.NotEqual(straight & 0x3FFFFFFF, diverging & 0x3FFFFFFF);
		Assert.Contains(straight & 0x3FFFFFFF, new[] { a, b });
		Assert.Contains(diverging & 0x3FFFFFFF, new[] { a, b });
	}

	[Fact]
	public void StationBuildingAndPlatformAreBuiltAndRemoved()
	{
		newWorld();
		int r = lay(2, 500, 500, 500, 2500);
		int st = Station.addStBuild(0, 6, 10, -1, 100);
		Assert.Equal(1, Station.isValid(st));
		Assert.Equal(1, StBuild.count());

		int fb = Heisoku.addFoBuild(0, Z, 500, 1000, Z, 500, 2000, st, -1, 100);
		Assert.True(fb >= 0);
		int fo = FoBuild.m_fo[fb];
		Assert.Equal(st, Form.getSt(fo));
		Assert.Equal(1000, Form.getLength(fo));
		// Both platform ends cut the rail, into 500-1000, 1000-2000 and 2000-2500.
		Assert.Equal(3, Rail.count());						// the rail was cut at the platform ends
		Assert.Equal(st, Station.searchStIndex(Z, 500, 1500));

		// A piece laid on against its end lengthens the same platform; its ends are the outer ones.
		int fb2 = Heisoku.addFoBuild(0, Z, 500, 2000, Z, 500, 2400, -1, -1, 100);
		Assert.Equal(fo, FoBuild.m_fo[fb2]);
		// 1000 + 400.
		Assert.Equal(1400, Form.getLength(fo));
		Assert.Equal(new[] { Z, 500, 1000, Z, 500, 2400 }, Form.getRZYX(fo));
		// The return is the platform's length before the piece goes: 1400 here, 1000 below for the
		// remaining piece, 0 where there is none.
		Assert.Equal(1400, Heisoku.removeFoBuild(Z, 500, 2000, Z, 500, 2400));

		Assert.Equal(1000, Heisoku.removeFoBuild(Z, 500, 1000, Z, 500, 2000));
		Assert.Equal(0, Form.count());
		Assert.Equal(1, Rail.count());						// and joined again
		Assert.Equal(1, Station.isValid(st));				// the building still stands

		Station.removeStBuild(6, 10);
		Assert.Equal(0, StBuild.count());
		Assert.Equal(0, Station.isValid(st));
	}

	[Fact]
	public void RemovingAWholePlatformByRailIsReported()
	{
		newWorld();
		int r = lay(2, 500, 500, 500, 1500);
		Assert.True(Heisoku.addFoBuild(0, Z, 500, 500, Z, 500, 1500, -1, -1, 100) >= 0);
		Assert.Equal(1, Heisoku.removeFoBuild_rail(r));
		Assert.Equal(0, Form.count());
		Assert.Equal(0, Heisoku.removeFoBuild_rail(r));
	}

	[Fact]
	public void StationsAreNamedAfterTheirRegion()
	{
		newWorld();
		// Tile 6,10 of a 32 x 32 map is region row 15 - 3, column 5.
		string place = Station.m_sPlaceName[(15 - 3) * 16 + 5];
		int s1 = Station.addStBuild(0, 6, 10, -1, 100);
		// A second station in the same region gets a prefixed name, and one made through
		// Station.add with 1 first gets a suffixed one.
		int s2 = Station.addStBuild(0, 7, 10, -1, 100);
		int s3 = Station.add(1, 6, 11);
		Assert.Equal(TUJLib.getBytes(place), Station.getName(s1).getBytes());
		Assert.Equal(TUJLib.getBytes("西" + place), Station.getName(s2).getBytes());
		Assert.Equal(TUJLib.getBytes(place + "操車場"), Station.getName(s3).getBytes());
		Assert.Equal(s2, Station.searchIndex_Name(new nsj.String("西" + place)));
	}

	[Fact]
	public void CompressionRoundTrips()
	{
		sbyte[] sb = new sbyte[300];
		for (int i = 0; i < sb.Length; i++) sb[i] = (sbyte)(i < 200 ? 5 : i % 3 - 1);
		sbyte[] sbc = TUJLib.compressSB(sb);
		Assert.True(sbc.Length < sb.Length);
		Assert.Equal(sb, TUJLib.decompressSB(sbc));

		short[] sw = new short[70000];
		// (short)(-i) wraps past -32768: i = 40000 stores 25536.
		for (int i = 0; i < sw.Length; i++) sw[i] = (short)(i < 40000 ? 80 : -i);
		Assert.Equal(sw, TUJLib.decompressSW(TUJLib.compressSW(sw)));
		Assert.Empty(TUJLib.decompressSW(TUJLib.compressSW(new short[0])));

		newWorld();
		Map.setTyp(3, 4, 27);
		Map.setSLv(5, 6, (short)-7);
		Map.compress();
		Map.decompress();
		Assert.Equal(27, Map.getTyp(3, 4));
		Assert.Equal(-7, Map.getSLv(5, 6));
		// Heights are held at 33 x 33 points, one more than the tiles each way.
		Assert.Equal(33 * 33, Map.m_aSLv.Length);
	}

	[Fact]
	public void ErrorPathsLeaveTheModelUnchanged()
	{
		newWorld();
		int r = lay(2, 500, 500, 500, 1500);
		// outside the map
		Assert.Equal(-1, Heisoku.addRail(0, 2, Z, 500, 1500, Z, 500, 4000));
		Assert.Equal(1, Rail.count());
		// a platform on a rail that has one already
		Assert.True(Heisoku.addFoBuild(0, Z, 500, 500, Z, 500, 1500, -1, -1, 100) >= 0);
		Assert.Equal(-1, Heisoku.addFoBuild(0, Z, 500, 500, Z, 500, 1500, -1, -1, 100));
		Assert.Single(FoBuild.getAll_Form(0));
		// removing what is not there
		Assert.Equal(0, Heisoku.removeFoBuild(Z, 900, 500, Z, 900, 1500));
		Assert.Equal(-1, Station.removeStBuild(20, 20));
		Assert.Equal(0, Station.remove(99));
		Assert.Equal(-1, Heisoku.addSignalAntennaHeisoku(Z, 2000, 2000, 3));
		Assert.Equal(0, Antenna.setType(-1, 3));
		Assert.Equal(0, Signal.remove(-1));
		Assert.Equal(1, Form.count());
		// a station table that is full
		Station.m_max = Station.size();
		Assert.Equal(-1, Station.addStBuild(0, 20, 20, -1, 100));
		Assert.Equal(0, StBuild.count());
	}
}
