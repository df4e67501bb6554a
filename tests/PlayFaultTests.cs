using System;
using Xunit;
using jp.sytelio.free.stk;
using static GameHelper;
using J_String = nsj.String;

/// <summary>
/// Faults seen in play: a train's run (and so its recorded timetable) the same through frames of
/// uneven length, as the host's timer gives them, and a station's Japanese name shown as it was set.
/// </summary>
[Collection("stk")]
public class PlayFaultTests
{
	const int Y = 14850;

	static string text(int wnd, int i)
	{
		return new string(TUW_Text.m_ca[TUWnd.getText(wnd, i)]);
	}

	/// <summary>
	/// Rail pieces (speed class, from x, to x) along row Y, platform A near its west end and B
	/// near its east end, and a two-car train of the shipped spec placed on A heading for B, to
	/// leave at A's next slot.
	/// </summary>
	static int line(MainCanvas mc, int[] rails, out int foA, out int foB)
	{
		for (int j = 0; j < rails.Length; j += 3)
		{
			mc.addRail(0, rails[j], Y, rails[j + 1], Y, rails[j + 2]);
		}
		int fa = mc.constructFoBuild(0, Y, 11050, Y, 16050);
		int fb = mc.constructFoBuild(0, Y, 44050, Y, 49050);
		foA = FoBuild.m_fo[fa];
		foB = FoBuild.m_fo[fb];
		loadSpec(mc);
		Form.m_DD[foA * Sub.getDiaCount() + Sub.getDiaIndex() + 1] = 35;
		Assert.Equal(1, mc.buyTrain_main(0, 2, 0));
		int ti = Train.toIndex(0);
		int ri = Rail.getAll_RYX(Y, 13550)[0];
		Train.haichi(ti, Rail.getZ(ri, Y, 13550), Y, 13550, Rail.getVectorY(ri), Rail.getVectorX(ri));
		return ti;
	}

	[Fact]
	public void ATrainThroughASlowerSectionArrivesAtTheSameTickHoweverTheFramesFall()
	{
		int[] at = new int[2];
		for (int k = 0; k < 2; k++)
		{
			MainCanvas mc = play();
			int foA, foB;
			// the middle of the line is slower: the train slows down there and speeds up after it
			int ti = line(mc, new int[] { 9, 10050, 25050, 1, 25050, 35050, 9, 35050, 50050 }, out foA, out foB);
			Random r = new Random(1);
			for (int i = 0; i < 1000000 && Train.m_DiaIdx[ti] < 1; i++)
			{
				mc.callNextFrame(k == 0 ? 1 : 1 + r.Next(3));
			}
			Assert.Equal(foB, Train.getDiaFo(ti, 1));
			at[k] = Train.getDiaAr(ti, 1);
		}
		Assert.Equal(at[0], at[1]);
	}

	[Fact]
	public void AStationNamedInJapaneseShowsThatNameInItsInfoWindowAndOnTheMap()
	{
		MainCanvas mc = play();
		Assert.True(mc.constructStation(0, 120, 220, 0) >= 0);
		int si = Station.searchStIndex_myx(120, 220)[0];
		// the name given when it was built is the place name of its part of the map
		Assert.Equal(Station.m_sPlaceName[(15 - 120 * 16 / MapBase.m_my) * 16 + 220 * 16 / MapBase.m_mx], Station.getName(si)._toString());
		Station.setName(si, new J_String("新宿西口"));
		Assert.Equal("新宿西口", Station.getName(si)._toString());
		Assert.Equal("新宿西口", new string(Station.getNameCA(si)));
		Assert.Equal(si, Station.searchIndex_Name(new J_String("新宿西口")));
		mc.putStationState(mc.m_iWndStationName, si);
		Assert.Equal("新宿西口", text(mc.m_iWndStationName, 0));
	}
}
