using System.IO;
using Xunit;
using jp.sytelio.free.stk;

/// <summary>
/// The model keeps its tables in static fields, so its tests run one at a time and apart from the
/// tests that run in parallel.
/// </summary>
[CollectionDefinition("model", DisableParallelization = true)]
public class ModelCollection
{
}

/// <summary>
/// Trains of the game model (004): bought from a spec the test writes, placed on laid rail and
/// run over rail ends, a junction, a platform and occupied blocks, with the timetable recorded on
/// the test run and replayed.
/// </summary>
[Collection("model")]
public class ModelTrainTests
{
	/// <summary>
	/// An empty 64 x 64 map of 100-unit cells, in the order the game's canvas sets it up.
	/// </summary>
	internal static void initWorld()
	{
		Sub.create(new sbyte[28], new short[10], new int[24], new long[20]);
		Sub.init(64, 64, 100, 1);
		RoadCross.init();
		Block.init(Sub.m_iBY * Sub.m_iBX);
		Map.init(64, 64, 100, 100);
		Crossing.init(0);
		Station.resize(0);
		StBuild.resize(0);
		FoBuild.resize(0);
		Form.resize(0);
		Station.renewMesh();
		Station.m_max = 50;
		Train.m_diamax = 64;
		Train.m_max = 30;
		Traveler.m_max = 7000;
		Route.m_max = 7000;
		Transfer.m_max = 7000;
		Destination.m_max = 7000;
		Car.m_max = 64;
		Traveler.m_timesc = 3840;
		Car.m_timesc = 3840;
		Train.m_timesc = 3840;
		Train_rs.resize(0);
		Train.init();
		Train.init_ary();
		Antenna.resize(0);
		Rail.resize(0);
		Heisoku.resize(0);
		Signal.resize(0);
		Bunki.init(4096);
		Route.resize(0);
		Transfer.resize(0);
		Destination.resize(0);
		Traveler.resize(0);
		Car.resize(0);
	}

	/// <summary>
	/// Writes a spec folder into the resource folder, as the train plugins ship.
	/// </summary>
	internal static string writeSpec(string name, string line)
	{
		string dir = nsj.Connector.s_sResDir + name;
		Directory.CreateDirectory(dir);
		File.WriteAllText(dir + "/spec.txt", line + "\r\n");
		return name;
	}

	/// <summary>
	/// Lays rail as the canvas does; a collinear rail of the same speed lengthens the old one.
	/// </summary>
	internal static int layRail(int spd, int fy, int fx, int ty, int tx)
	{
		int ri = Heisoku.addRail(0, spd, 0, fy, fx, 0, ty, tx);
		Heisoku.checkSignalAntennaHeisoku(0, fy, fx);
		Heisoku.checkSignalAntennaHeisoku(0, ty, tx);
		return ri;
	}

	/// <summary>
	/// A train of rc cars of a fresh spec whose cars are 100 units long.
	/// </summary>
	internal static int buyTrain(int rc)
	{
		TrainSpec.resize(0);
		TrainSpec.load(new string[] { writeSpec("T_test", "Test\t12\t20\t30\t1\t100\t336699") });
		return Train.add(0, 0, rc, 0);
	}

	[Fact]
	public void trainRunsOverRailEndOntoNextRail()
	{
		initWorld();
		layRail(2, 1000, 1000, 1000, 1500);
		int r1 = layRail(1, 1000, 1500, 1000, 2500);
		int ti = buyTrain(2);
		Assert.Equal(0, ti);
		Assert.Equal(1, Train.setRail(ti, 1000, 1400, 0, 500));
		Assert.Equal(1400, Train.getRX(ti, 0));
		Assert.Equal(1200, Train.getRX(ti, 3));
		Train.m_NP[ti] = 500 * 103680;
		Assert.Equal(0, Train.advance(ti, 300 * 103680));
		Assert.Equal(r1, Train.getRI(ti, 0) & 0x3FFFFFFF);
		Assert.Equal(1700, Train.getRX(ti, 0));
		Assert.Equal(1500, Train.getRX(ti, 3));
	}

	[Fact]
	public void trainTakesTheTrackItsJunctionIsSetTo()
	{
		initWorld();
		int a = layRail(2, 1000, 1000, 1000, 1500);
		int b = layRail(1, 1000, 1500, 1000, 2500);
		int c = layRail(1, 1000, 1500, 1500, 2000);
		int bi = Bunki.add(0, 1000, 1500, 0.0f);
		int ti = buyTrain(1);
		int slot = bi * Sub.getDiaCount() + Sub.getDiaIndex();
		foreach (int d in new int[] { 0, 1 })
		{
			Bunki.m_sbaDia[slot] = (sbyte)d;
			Train.setNonPlacement(ti);
			Assert.Equal(1, Train.setRail(ti, 1000, 1400, 0, 500));
			Train.m_NP[ti] = 1000 * 103680;
			Train.advance(ti, 150 * 103680);
			Assert.Equal((d == 0) ? b : c, Train.getRI(ti, 0) & 0x3FFFFFFF);
			Assert.Equal(a, Train.getRI(ti, 1) & 0x3FFFFFFF);
		}
	}

	[Fact]
	public void trainStopsInTheMiddleOfThePlatformAhead()
	{
		initWorld();
		layRail(2, 1000, 1000, 1000, 3000);
		int fb = Heisoku.addFoBuild(0, 0, 1000, 2000, 0, 1000, 2600, -1, -1, 0);
		Assert.True(fb >= 0);
		int fo = FoBuild.m_fo[fb];
		int ti = buyTrain(2);
		Assert.Equal(1, Train.setRail(ti, 1000, 1200, 0, Rail.getVectorX(Rail.getAll_RYX(1000, 1200)[0])));
		int n = 0;
		while (Train.advance(ti, 50 * 103680) == 0 && n < 100)
		{
			n++;
		}
		Assert.Equal(0, Train.m_NP[ti]);
		Assert.Equal(fo, Train.m_NF[ti]);
		// 200 units of train centred on the 600-unit platform from 2000 to 2600.
		Assert.Equal(2400, Train.getRX(ti, 0));
		Assert.Equal(2200, Train.getRX(ti, 3));
	}

	[Fact]
	public void trainWaitsAtTheSignalOfAnOccupiedBlock()
	{
		initWorld();
		int a = layRail(2, 1000, 1000, 1000, 2000);
		int b = layRail(1, 1000, 2000, 1000, 3000);
		Assert.NotEqual(Rail.getHS(a), Rail.getHS(b));
		int t1 = buyTrain(1);
		int t2 = Train.add(1, 0, 1, 0);
		Train.setRail(t1, 1000, 1900, 0, 1000);
		Train.setRail(t2, 1000, 2800, 0, 1000);
		Train.renewHeisoku();
		Assert.Equal(t2, Heisoku.m_ti[Rail.getHS(b)]);
		Assert.Equal(0, Signal.m_st[Rail.getSignal(b)]);
		Train.m_NP[t1] = 500 * 103680;
		Assert.Equal(1, Train.advance(t1, 300 * 103680));
		Assert.Equal(a, Train.getRI(t1, 0) & 0x3FFFFFFF);
		Assert.True(Train.m_SP[t1] < 0);
		// Once the train ahead has gone, the block is free and the signal clears.
		Train.setNonPlacement(t2);
		Assert.Equal(-1, Heisoku.m_ti[Rail.getHS(b)]);
		Assert.Equal(5, Signal.m_st[Rail.getSignal(b)]);
		Train.m_NP[t1] = 500 * 103680;
		Assert.Equal(0, Train.advance(t1, 300 * 103680));
		Assert.Equal(b, Train.getRI(t1, 0) & 0x3FFFFFFF);
		Assert.Equal(t1, Heisoku.m_ti[Rail.getHS(b)]);
		Assert.Equal(-1, Heisoku.m_ti[Rail.getHS(a)]);
	}

	[Fact]
	public void testRunRecordsTheTimetableThenReplaysIt()
	{
		initWorld();
		int ti = buyTrain(1);
		int day = 5184000;
		Assert.Equal(1, Train.isTestRun(ti));
		Train.leave(ti, 100);
		Train.arrive(ti, 200, 1);
		Train.leave(ti, 300);
		Train.arrive(ti, 400, 0);
		Train.leave(ti, 500);
		Train.arrive(ti, 600, 1);
		// Leaving form 1 at the same time of day as before closes the loop.
		Train.leave(ti, 300 + day);
		Assert.Equal(0, Train.isTestRun(ti));
		Assert.Equal(2, Train.getDiaSize(ti));
		Train.arrive(ti, 400 + day, 0);
		Train.leave(ti, 500 + day);
		Train.arrive(ti, 600 + day, 1);
		Assert.Equal(0, Train.getDiaIdx(ti));
		Assert.Equal(0, Train.isTestRun(ti));
		// An arrival off the timetable drops it and starts recording again.
		Train.arrive(ti, 700 + 2 * day, 0);
		Assert.Equal(1, Train.isTestRun(ti));
		Assert.Equal(0, Train.getDiaFo(ti, 0));
	}

	[Fact]
	public void soldTrainLeavesItsSlotForTheNextPurchase()
	{
		initWorld();
		int ti = buyTrain(3);
		Assert.Equal(3L * TrainSpec.getPrice(0), Train.getValue(ti, 0));
		Train.sell(ti);
		Assert.Equal(1, Train.isNonPurchase(ti));
		Assert.Equal(0, Train.count());
		Assert.Equal(ti, Train.add(5, 0, 1, 0));
	}

	[Fact]
	public void missingSpecFolderIsSkipped()
	{
		TrainSpec.resize(0);
		TrainSpec.load(new string[] { "T_missing", writeSpec("T_test", "Test\t12\t20\t30\t1\t100\t336699") });
		Assert.Equal(1, TrainSpec.size());
		Assert.Equal("Test", TrainSpec.getName(0));
		Assert.Equal("resource:///T_test", TrainSpec.s_o[0].m_dir);
	}

	[Fact]
	public void trainLongerThanItsTrackCannotBePlaced()
	{
		initWorld();
		layRail(2, 1000, 1000, 1000, 1300);
		int ti = buyTrain(4);
		Train.setRail(ti, 1000, 1250, 0, 300);
		Assert.Equal(0, Train.renewRZYX(ti));
		Assert.Equal(ti, Train.renewRZYX());
		Train.m_max = 1;
		Assert.Equal(-1, Train.add(1, 0, 1, 0));
	}

	[Fact]
	public void trainStopsAtTheTrackEndAndTurnsBack()
	{
		initWorld();
		int a = layRail(2, 1000, 1000, 1000, 1500);
		int ti = buyTrain(2);
		Train.setRail(ti, 1000, 1400, 0, 500);
		Train.m_NP[ti] = 500 * 103680;
		Assert.Equal(1, Train.advance(ti, 300 * 103680));
		Assert.Equal(a, Train.getRI(ti, 0) & 0x3FFFFFFF);
		Assert.Equal(1300, Train.getRX(ti, 3));
		Assert.Equal(1, Train.reverse(ti, (byte)0));
		Assert.Equal(1300, Train.getRX(ti, 0));
		Train.m_NP[ti] = 500 * 103680;
		Assert.Equal(0, Train.advance(ti, 100 * 103680));
		Assert.Equal(1200, Train.getRX(ti, 0));
		Assert.Equal(1400, Train.getRX(ti, 3));
	}
}
