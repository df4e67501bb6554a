/*
 * Holds the main canvas state as a partial class: window handles, command flags, cursor and 3D
 * primitives, textures and work arrays, plus general numeric and string helpers. The constructor
 * resizes the simulation tables (rails, stations, trains, buildings, travelers and others) to
 * empty and allocates the work arrays m_sba, m_swa, m_sdwa and m_la that Sub.create receives.
 * setMapSize and setMeshSize store map dimensions and mesh size in m_swa by index and re-run the
 * inits that depend on them. The other methods format numbers into strings and char arrays,
 * convert between byte strings and bits, approximate powers of two in fixed point and produce a
 * deterministic pseudo-random sequence.
 */
using System;
using System.Runtime.InteropServices;
using jp.sytelio.free.tugame;
using nstu;
using nsj;
using dratanix;
using jp.sytelio.free.stk;
using J_String = nsj.String;
using DJFont = dratanix.Font;
using Calendar = NSJ_UTIL.Calendar;

unsafe partial class MainCanvas : CanvasEx
{
	public static MainCanvas s_o;
	public stk5k8a m_app;
	public Graphics g_g;
	public Calendar g_calendar;
	public char[] g_wca5;
	public char[] g_wca8;
	public char[] g_wca9;
	public char[] g_wca10;
	public char[] g_wca15;
	public char[] g_putTrainRS;
	public char[] g_putCursorM;
	public char[] g_putMap;
	public int m_iState;
	public int m_iWndBG;
	public int m_iWndTitleBG;
	public int m_iWndTitleMenu;
	public int m_iWndTitleHajime;
	public int m_iWndTitleChoDiaUnit;
	public int m_iWndTitleChoMeshSize;
	public int m_iWndTitleChoMapSize;
	public int m_iWndTitleChoTaxPro;
	public int m_iWndTitleChoTaxCor;
	public int m_iWndTitleChoKuriKes;
	public int m_iWndTitleChoTimeScale;
	public int m_iWndTitleSonotaA;
	public int m_iWndTitleSonotaB;
	public int m_iWndTitleLogin;
	public int m_iWndCmd;
	public int m_iWndCRail;
	public int m_iWndCRSecchi;
	public int m_iWndCRKouka;
	public int m_iWndCRKFusetsu;
	public int m_iWndCTrain;
	public int m_iWndCStation;
	public int m_iWndCSignal;
	public int m_iWndCProp;
	public int m_iWndCPBuild;
	public int m_iWndCRoad;
	public int m_iWndCFunc;
	public int m_iWndCInfo;
	public int m_iWndCFCLoad;
	public int m_iWndCFCSave;
	public int m_iWndCFCPut;
	public int m_iWndCFCBalance;
	public int m_iWndCFCScreen;
	public int m_iWndCFCFont;
	public int m_iWndCFCGrid;
	public int m_iWndCFCCursor;
	public int m_iWndCFCEtc;
	public int m_iWndCFCGround;
	public int m_iWndCFCInit;
	public int m_iWndCFCRRate;
	public int m_iWndCFCSketch;
	public int m_iWndCFCBMP;
	public int m_iWndCFCB8;
	public int m_iWndCFCB16;
	public int m_iWndCFCCSV;
	public int m_iWndCFCDXF;
	public int m_iWndCFCMapSize;
	public int m_iWndCFCMapExt;
	public int m_iWndCFCXML;
	public int m_iWndAssets;
	public int m_iWndIncome;
	public int m_iWndAccount;
	public int m_iWndSystem;
	public int m_iWndRailTyp;
	public int m_iWndDate;
	public int m_iWndFund;
	public int m_iWndTime;
	public int m_iWndMsg;
	public int m_iWndCoordinateM;
	public int m_iWndCoordinateR;
	public int m_iWndCoordinateH;
	public int m_iWndPointCmd;
	public int m_iWndBunkiDia;
	public int m_iWndFormCmd;
	public int m_iWndFormDia;
	public int m_iWndFormState;
	public int m_iWndFormAssets;
	public int m_iWndForm_p;
	public int m_iWndDiaLines;
	public int m_iWndStationName;
	public int m_iWndStationInfoA;
	public int m_iWndStationInfoB;
	public int m_iWndStationNameS;
	public int m_iWndStationCmd;
	public int m_iWndStationWait;
	public int m_iWndStationState;
	public int m_iWndStation_p;
	public int m_iWndTrainCmd;
	public int m_iWndTrainPrm;
	public int m_iWndTrainNameA;
	public int m_iWndTravelerCmd;
	public int m_iWndTravelerPrm;
	public int m_iWndCarCmd;
	public int m_iWndCarPrm;
	public int m_iWndTrainState;
	public int m_iWndTrainStateB;
	public int m_iWndTrainStateC;
	public int m_iWndTrainPassenger;
	public int m_iWndDriveStateA;
	public int m_iWndDiaM;
	public int m_iWndDiaTime;
	public int m_iWndCost;
	public int m_iWndRank;
	public int m_iWndYesNo;
	public int m_iWndBuyTrainPrm;
	public int m_iWndBuyTrOld;
	public int m_iWndEntryCmd;
	public int m_iWndChoice;
	public int m_iMsgWait;
	public int m_iAccountWait;
	public byte m_bRepaint;
	public int m_bPaint;
	public int m_bNextFrame;
	public int m_bWaitNF;
	public int m_bSend;
	public int m_bLogin;
	public static int m_b2IME;
	public J_String m_sNickName;
	public int m_iFileSize;
	public int m_iWaitPassenger;
	/// <summary>
	/// Reset to 0 by setMapSize whenever the map is resized.
	/// </summary>
	public int m_iIdx;
	public int m_iRailSpd;
	public int m_iArrowY;
	public int m_iArrowX;
	// -1: no train's heading is being chosen, so the rail commands draw no arrow (putCTrain).
	public int m_iArrowR = -1;
	public int m_bCmd;
	public int m_bCCost;
	public int m_bCRail;
	public int m_bCRSecchi;
	public int m_bCRKouka;
	public byte m_bCRMorido;
	public byte m_bCRTunnel;
	public int m_bCRKFusetsu;
	public int m_bCStation;
	public int m_bCTrain;
	public int m_bCSignal;
	public int m_bCPorp;
	public int m_bCRoad;
	public int m_bCFunc;
	public int m_bCInfo;
	public int m_bCPBuild;
	public int m_bCFCLoad;
	public int m_bCFCSave;
	public int m_bCFCPut;
	public int m_bCFCBalance;
	public int m_bCFCScreen;
	public int m_bCFCFont;
	public int m_bCFCGrid;
	public int m_bCFCCursor;
	public int m_bCFCEtc;
	public byte m_bCFCGround;
	public byte m_bCFCInit;
	public byte m_bCFCRRate;
	public byte m_bCFCSketch;
	public byte m_bCFCBMP;
	public byte m_bCFCCSV;
	public byte m_bCFCDXF;
	public byte m_bCFCMapSize;
	public byte m_bCFCMapExt;
	public byte m_bCFCXML;
	public byte m_bCFCB8;
	public byte m_bCFCB16;
	public int m_bCStatus;
	public int m_bCSystem;
	public byte m_bCTravList;
	public int m_bAccount;
	public int m_bRailTyp;
	public byte m_bWndChoice;
	public int m_iCmdNow;
	public int m_iCmdPrm;
	public int m_iCmdPr2;
	public int m_bCursorM;
	public int m_bCursorR;
	public int m_iYesNoY;
	public int m_iSubCmdPos;
	public long m_sqwCost;
	public int m_iFZ;
	public int m_iFY;
	public int m_iFX;
	public int m_iFCY;
	public int m_iFCX;
	public int m_iNZ;
	public int m_iNY;
	public int m_iNX;
	public nsj.DoubleBuffer m_dbC;
	public nsj.DoubleBuffer m_dbL1;
	public nsj.DoubleBuffer m_dbL2;
	public int m_iVV;
	public int m_iVH;
	public int m_iVR;
	public int m_iVA;
	public int m_iFT;
	public int m_iDia;
	public int m_bBunkiDia;
	public int m_bBunkiCmd;
	public int m_bFormDia;
	public int m_bFormCmd;
	public int m_bStation;
	public byte m_bStaWait;
	public int m_bTrainCmd;
	public int m_bTravelerCmd;
	public int m_bCarCmd;
	public long m_lAssetsT;
	public long m_lAssetsS;
	public long m_lAssetsL;
	public long m_lAssetsE;
	public int m_iStaWait;
	public int m_bBuyTrain;
	public int m_bBuyTrainPrm;
	public int m_bYesNo;
	public int m_iDiaPos;
	public int m_iDiaPF;
	public int m_iDiaPS;
	public int m_bDiaC;
	public int m_iDiaCmd;
	/// <summary>
	/// Train that moveRail follows; for any other train index moveRail only moves the train and
	/// returns.
	/// </summary>
	public int m_iTrainIdx;
	public int m_bTrainLock;
	public int m_bTravelerLock;
	public int m_bCarLock;
	public int m_iTrainView;
	public int m_bTravelerView;
	public Car m_carView;
	public int m_bDrive;
	public int m_b3DView;
	public int m_iDriveAN;
	public int m_iDriveHandle;
	public int m_iDriveSpeed;
	public int m_iDriveMaxSpeed;
	public int m_iDriveBreak;
	public int m_bTrain;
	public int m_iFrame;
	public int m_iBeforeSecond;
	public int m_iBeforeMinute;
	public int m_iBeforeHour;
	public int m_iBeforeDay;
	public int m_iBeforeMonth;
	public int m_iBeforeYear;
	public int m_iBuyTrain;
	public int m_iBuyTrainCom;
	public int m_iBuyTrainClr;
	public int m_iBuyTrainP;
	public long m_lSaveDT;
	public int m_iScanKeyCount;
	public byte m_bPutMap;
	public byte m_bPutRail3D;
	public byte m_bPutDateTime;
	public int m_iPutRailFZ;
	public int m_iPutRailFY;
	public int m_iPutRailFX;
	public int m_iPutRailTZ;
	public int m_iPutRailTY;
	public int m_iPutRailTX;
	public int m_iPutRailCol;
	public int m_bPutSketch;
	public byte m_bPutSBMP;
	public byte m_bPutSXMLR;
	public byte m_bPutSXMLW;
	/// <summary>
	/// Cleared by moveRail when the followed train stands on a mesh whose map type is 7.
	/// </summary>
	public byte m_bPutTrainStC;
	public int m_iPutTrainStC;
	public int m_iSumHouseLv;
	public int m_iSumOfficeLv;
	public int m_iTakeTrainNum;
	public int[] m_iaTakeTrain;
	public long m_lSCY;
	public long m_lSCX;
	public long m_lMCZ;
	public byte m_bWM_TIMER;
	public uint m_dwPaintTime;
	public int m_iCapitalState;
	public byte m_bAnyKey;
	public byte m_bRailGrid;
	public byte m_bNoPutMap;
	public int m_iPutChar;
	public byte m_bRenewPutArea;
	public int m_iPFY;
	public int m_iPFX;
	public int m_iPTY;
	public int m_iPTX;
	public byte m_bLoad;
	public int m_iTLStart;
	public int m_iTLPos;
	public int m_iBTStart;
	public int m_iBTPos;
	public int[] m_iaRailList;
	public int[] m_iaMeshList;
	public int[] m_iaTrainPassenger;
	public int[] m_iaChoiceWnd;
	public int[] m_iaUseMesh;
	public int[] m_iaStaWait;
	public sbyte[] m_sbaMapWork;
	public int m_iUseMeshFY;
	public int m_iUseMeshFX;
	public int m_iUseMeshTY;
	public int m_iUseMeshTX;
	public TUBtn[] m_btn;
	public sbyte[] m_sbaDiaForm;
	public sbyte[] m_sbaDiaBunki;
	public TUVector m_vWnd;
	public Primitive m_prCursorRA;
	public Primitive m_prCursorRB;
	public Primitive m_prCursorRW;
	public Group m_grCursorR;
	public Primitive m_prCursorMA;
	public Primitive m_prCursorMB;
	public Primitive m_prCursorMW;
	public Group m_grCursorM;
	public Primitive m_prCursorMouse;
	public Primitive m_prArrow;
	public Primitive m_prSelectRegion;
	public Primitive m_prGrid;
	/// <summary>
	/// Rebuilt by setMeshSize as one quad eight meshes wide on each side, with every third
	/// coordinate at -20.
	/// </summary>
	public TU3D m_t3dSea;
	public PrimitiveEx m_prPlatform;
	public Primitive m_prPfPillar;
	public Primitive m_prYard;
	public Primitive m_prYdPillar;
	public TU3D s_3dRailPl;
	public TU3D s_3dRailPi;
	public Primitive m_prPier;
	public Primitive m_prRailH;
	public Primitive m_prRailT;
	public Primitive m_prAntenna;
	public PrimitiveEx[] m_praSignalW;
	public Primitive[] m_praSignalG;
	public Primitive[] m_praSignalY;
	public Primitive[] m_praSignalR;
	public Primitive m_prSky;
	/// <summary>
	/// setMeshSize reads 49 × 49 entries from this array and from m_praGroundN and rewrites an 8 ×
	/// 8 grid of quads in each, so both must already hold 2401 primitives whose vertex arrays have
	/// at least 768 ints.
	/// </summary>
	public Primitive[] m_praGroundN;
	public Primitive[] m_praGroundP;
	public int[] m_iaGroundID;
	public Group[] m_graDraw;
	public int[] m_iaDraw;
	public float m_fFogStart;
	public float m_fFogEnd;
	public int m_iFogRGB;
	public uint[] m_uiDrawDL;
	public uint[] m_uiaGroundP_DL;
	public byte[] m_baGroundP_DL;
	public Primitive m_prPoleH;
	public Primitive m_prPoleL;
	public TU3D m_t3dHuman;
	public Primitive m_prCar;
	public Group m_grRailH;
	public Group m_grRailT;
	/// <summary>
	/// Two slots: readTexture puts the composed building bitmap in slot 0 and the platform bitmap
	/// in slot 1.
	/// </summary>
	public TUTexture[] m_texMain;
	public TUTexture[] m_texTrain;
	public int[] m_iaTrainClr;
	public byte m_bBuNorNow;
	public Model[] m_modelPlugin;
	public int[] m_iMPHL;
	public int[] m_iMPOL;
	public int m_iMPCnt;
	public Object3D[] m_texPlugin;
	public int m_iMouseLY;
	public int m_iMouseLX;
	public int m_iMouseLRCY;
	public int m_iMouseLRCX;
	public long m_lMouseLMY;
	public long m_lMouseLMX;
	public long m_lMouseLMCY;
	public long m_lMouseLMCX;
	public int m_iMouseM;
	public int m_iMouseWheel;
	public byte m_bMouseMove;
	public int m_bMouseClick;
	public int m_bCursorMap;
	public int m_i3DView;
	public short[] m_swa3DView;
	public HBITMAP__* m_hBMP;
	public int m_iBMPWidth;
	public int m_iBMPHeight;
	public int[] m_iaSketchR;
	public int[] m_iaSketchW;
	public int m_iBlockSize;
	public int m_iDiaSizeY;
	public int m_iDiaSizeX;
	public int m_iPut3DCreate;
	/// <summary>
	/// Work byte array handed to Sub.create; the constructor sets index 5 to 2, and setMapSize
	/// passes index 17 to Sub.init.
	/// </summary>
	public sbyte[] m_sba;
	/// <summary>
	/// Indices used here: 0 and 1 hold map size y and x, 6 the mesh size, and 7 a value setMeshSize
	/// bounds by the mesh size; the short casts truncate larger ints.
	/// </summary>
	public short[] m_swa;
	public int[] m_sdwa;
	public long[] m_la;
	public int[] BuyTrainClr;
	/// <summary>
	/// LoginID and LoginPass are 15-byte buffers that toString reads up to their first zero byte
	/// when getPostHed builds a request header.
	/// </summary>
	public sbyte[] LoginID;
	public sbyte[] LoginPass;
	public sbyte[] Plugin;
	public sbyte m_sbVer;

    /// <summary>
    /// Resizes the simulation tables to empty, sets capacity limits and allocates work buffers and
    /// 3D resources; setMapSize later calls Map.init again with the stored map and mesh sizes.
    /// </summary>
    public MainCanvas(stk5k8a app)
    {

        #region _System.Console.WriteLine_

        System.Console.WriteLine("MainCanvas ST");

        #endregion

        #region _（新規にインスタンスを生成するか配列の範囲の確保）_

        m_app = app;
        TUWnd2.init();
        m_sba = new sbyte[28];
        m_swa = new short[10];
        m_sdwa = new int[24];
        m_la = new long[20];
        // Sub.create receives the four arrays just allocated; setMapSize and setMeshSize read
        // m_swa and m_sba by fixed index, so the sizes 28 and 10 must cover those indices.
        Sub.create(m_sba, m_swa, m_sdwa, m_la);
        setDiaUnit(10);
        Map.init(0, 0, 100, 100);
        Crossing.init(0);
        Building.init();
        Station.resize(0);
        StBuild.resize(0);
        FoBuild.resize(0);
        Form.resize(0);
        Train_rs.resize(0);
        Train.init();
        Antenna.resize(0);
        Rail.resize(0);
        Property.resize(0);
        Building.resize(0);
        Heisoku.resize(0);
        Signal.resize(0);
        RoadExtend.resize(0);
        // The branch table starts with 4096, while most other tables here are resized to zero.
        Bunki.init(4096);
        Block.init(0);
        Route.resize(0);
        Transfer.resize(0);
        Destination.resize(0);
        Traveler.resize(0);
        Car.resize(0);
        BuyTrainClr = new int[47];
        LoginID = new sbyte[15];
        LoginPass = new sbyte[15];
        Plugin = new sbyte[128];
        m_dbC = nsj.DoubleBuffer.allocate(3);
        m_dbL1 = nsj.DoubleBuffer.allocate(3);
        m_dbL2 = nsj.DoubleBuffer.allocate(3);
        Train.m_max = 30;
        Train.m_diamax = 2048;
        Station.m_max = 50;
        TUBtnMgr.init(12);
        setBtnStrDef();
        m_vWnd = new TUVector();
        m_texMain = new TUTexture[2];
        m_texTrain = new TUTexture[0];
        m_iaTrainClr = new int[0];
        // An IOException from Put3D.init is swallowed, so construction still completes when it
        // fails.
        try
        {
            Put3D.init(800, 0, 1);
        }
        catch (nsj.IOException) { }
        m_texPlugin = new Object3D[1024];
        m_sba[5] = 2;
        // Starting value for m_swa[7]; setMeshSize lowers it to the mesh size when the mesh size
        // is smaller.
        m_swa[7] = 50;
        g_wca5 = new char[5];
        g_wca8 = new char[8];
        g_wca9 = new char[9];
        g_wca10 = new char[10];
        g_wca15 = new char[15];

        #endregion
    }

	/// <summary>
	/// Builds the list of train spec IDs from two plugin checks, 64 and 65; with neither present,
	/// TrainSpec.load receives an empty array.
	/// </summary>
	public void loadTrainSpec()
	{
		string[] tainRS = new string[0];
		if (isPlugin(64) != 0)
		{
			tainRS = TUJLib.arrayadd(tainRS, "T0000000");
		}
		if (isPlugin(65) != 0)
		{
			tainRS = TUJLib.arrayadd(tainRS, "T0000001");
		}
		TrainSpec.load(tainRS);
	}

	/// <summary>
	/// Composes building textures into one 256 × 256 8-bit bitmap at fixed pixel offsets, turns its
	/// bytes into texture 0 and loads the platform bitmap as texture 1. Returns 1 on success and 0
	/// on an IOException; if only the platform load fails, texture 0 has already been replaced.
	/// </summary>
	public byte readTexture()
	{
		TUBMP temp_bmp = null;
		try
		{
			temp_bmp = new TUBMP(256, 256, 8);
            temp_bmp.addPalette(0);
			temp_bmp.set(0, 0, "building/house1/texture.bmp");
			temp_bmp.set(64, 0, "building/house2/texture.bmp");
			temp_bmp.set(128, 0, "building/house3/texture.bmp");
			temp_bmp.set(192, 0, "building/house4a/texture.bmp");
			temp_bmp.set(96, 128, "building/house7/texture.bmp");
			temp_bmp.set(0, 64, "building/office1/texture.bmp");
			temp_bmp.set(64, 64, "building/office2/texture.bmp");
			temp_bmp.set(128, 64, "building/office3/texture.bmp");
			temp_bmp.set(192, 22, "building/office4a/texture.bmp");
			temp_bmp.set(192, 35, "building/office6a/texture.bmp");
			temp_bmp.set(192, 48, "building/office8a/texture.bmp");
			temp_bmp.set(192, 61, "building/office10a/texture.bmp");
			temp_bmp.set(96, 160, "building/office12/texture.bmp");
			temp_bmp.set(0, 128, "building/tanbo/texture.bmp");
			temp_bmp.set(64, 128, "building/etc.bmp");
			temp_bmp.set(80, 128, "building/rail.bmp");
			temp_bmp.set(128, 128, "building/woods/texture.bmp");
			temp_bmp.set(0, 192, "building/road/texture.bmp");
		
            // The composed bitmap reaches TUTexture as a stream over its byte buffer, not as a
            // file path.
            m_texMain[0] = new TUTexture(new ByteArrayInputStream(temp_bmp.m_bb._array()));
			m_texMain[1] = new TUTexture("resource:///platform.bmp");
		}
		catch (IOException)
		{
			return 0;
		}
		return 1;
	}

    /// <summary>
    /// Fills a through TUFile.getPostHed, with the login ID and password cut off at their first
    /// zero byte.
    /// </summary>
    public void getPostHed(ref J_String a, sbyte* apl, sbyte* cmd, J_String prm)
    {
        TUFile.getPostHed(ref a, this.toString(this.LoginID), this.toString(this.LoginPass), new J_String(apl), new J_String(cmd), prm);

    }

    /// <summary>地図サイズの設定を行なっている箇所。</summary>
    /// <param name="y">地図サイズY</param>
    /// <param name="x">地図サイズX</param>
	public void setMapSize(int y, int x)
	{
		m_swa[0] = ((short)y);
		m_swa[1] = ((short)x);
		// Sub.init must run first, because Block.init sizes the block table from the Sub.m_iBY and
		// Sub.m_iBX values it produces for the new size, mesh size m_swa[6] and m_sba[17].
		Sub.init(m_swa[0], m_swa[1], m_swa[6], m_sba[17]);
		RoadCross.init();
		Block.init(Sub.m_iBY * Sub.m_iBX);
		// Map.init gets the stored size, the mesh size and the m_swa[7] value that setMeshSize
		// bounds.
		Map.init(m_swa[0], m_swa[1], m_swa[6], m_swa[7]);
		Crossing.init(0);
		m_iIdx = 0;
	}

    /// <param name="s">メッシュサイズ</param>
	public void setMeshSize(int s)
	{
		int[] temp_iaV;
		float[][] temp_3dxyz = null;
        int i, j, k, l, m, n;
        int[] temp_abs = null;
        temp_iaV = null;
        m_swa[6] = ((short)s);
        short n_swa = ( m_swa[7] < m_swa[6] ? m_swa[7] : m_swa[6] );
        m_swa[7] = n_swa;
		setPrimitiveCursor();
        // The sea quad spans eight meshes, the width of one ground primitive; for s = 16 its
        // corners run from 0 to 128.
        n = m_swa[6] * 8;
        temp_3dxyz = new float[1][];

        temp_3dxyz[0] = new float[12];

        temp_3dxyz[0][0] = 0.0f;
        temp_3dxyz[0][1] = 0.0f;
        temp_3dxyz[0][2] = -20.0f;
        temp_3dxyz[0][3] = (float)n;
        temp_3dxyz[0][4] = 0.0f;
        temp_3dxyz[0][5] = -20.0f;
        temp_3dxyz[0][6] = 0.0f;
        temp_3dxyz[0][7] = (float)n;
        temp_3dxyz[0][8] = -20.0f;
        temp_3dxyz[0][9] = (float)n;
        temp_3dxyz[0][10] = (float)n;
        temp_3dxyz[0][11] = -20.0f;
        temp_abs = new int[1];
        temp_abs[0] = 153;
        m_t3dSea = new TU3D(temp_3dxyz, temp_abs, 0);

        // Each ground primitive is an 8 × 8 grid of cells at 12 ints per cell (four vertices of
        // three components). For s = 16 and cell j = 1, k = 2: l = 120, and the corners are
        // (32,16), (48,16), (48,32) and (32,32).
        for (i = 0; i < 49 * 49; i++)
        {
            temp_iaV = m_praGroundP[i].getVertexArray();
            for (j = 0; j < 8; j++)
            {
                for (k = 0; k < 8; k++)
                {
                    l = (j * 8 + k) * 12;
                    m = j * m_swa[6];
                    n = k * m_swa[6];
                    temp_iaV[l] = n;
                    temp_iaV[l + 1] = m;
                    temp_iaV[l + 3] = n + m_swa[6];
                    temp_iaV[l + 4] = m;
                    temp_iaV[l + 6] = n + m_swa[6];
                    temp_iaV[l + 7] = m + m_swa[6];
                    temp_iaV[l + 9] = n;
                    temp_iaV[l + 10] = m + m_swa[6];
                }
            }

            // The N set gets the same layout, so both sets line up cell for cell.
            temp_iaV = m_praGroundN[i].getVertexArray();
            for (j = 0; j < 8; j++)
            {
                for (k = 0; k < 8; k++)
                {
                    l = (j * 8 + k) * 12;
                    m = j * m_swa[6];
                    n = k * m_swa[6];
                    temp_iaV[l] = n;
                    temp_iaV[l + 1] = m;
                    temp_iaV[l + 3] = n + m_swa[6];
                    temp_iaV[l + 4] = m;
                    temp_iaV[l + 6] = n + m_swa[6];
                    temp_iaV[l + 7] = m + m_swa[6];
                    temp_iaV[l + 9] = n;
                    temp_iaV[l + 10] = m + m_swa[6];
                }
            }
        }
	}

    /// <param name="z">地図上の座標</param>
    /// <param name="y">地図上の座標</param>
    /// <param name="x">地図上の座標</param>
    public int addPoint(int z, int y, int x, float d, int s)
    {
        int i = Bunki.addIndex();
        if (i == -1)
            return -1;
        if (s == 0)
            return i;
        Rail.division(z, y, x);
        return Bunki.add(z, y, x, d);
    }

    /// <param name="ti">列車の添え字</param>
    public byte moveRail(int ti, int rb)
    {
        // rb goes to Train.moveRail with bit 30 (1073741824) flipped, while searchForm_rail below
        // gets rb unchanged.
        byte b = Train.moveRail(ti, rb ^ 1073741824);
        if (ti != m_iTrainIdx || Train.m_NF[ti] == -2)
        {
            return b;
        }
        // Dividing the rail coordinates by the mesh size gives the mesh cell; for example y 100
        // with mesh 16 is row 6. The mesh size must be nonzero.
        int i = Train.getRY(ti, 0) / m_swa[6];
        int j = Train.getRX(ti, 0) / m_swa[6];
        int l = getMapTyp(i, j);
        // Type 7 clears m_bPutTrainStC; only types 8 and 9 look up a form for the rail, and every
        // other type returns at once.
        if (l == 7) { m_bPutTrainStC = 0; return b; }
        if (l != 8 && l != 9) return b;
        setTrainStateC(ti, FoBuild.searchForm_rail(rb));
        return b;
    }

    /// <summary>
    /// m_b2IME is static, so the 3 written here is shared by all instances.
    /// </summary>
    public override void processIMEEvent(sbyte* s) { m_sIME.op_Assign(new string(s)); m_b2IME = 3; }

    public DJFont m_fontS;
    public DJFont m_fontM;
    public DJFont m_fontT;

    /// <summary>フォント初期化。</summary>
    /// <returns>1:成功 0:失敗</returns>
    public byte initFont()
    {
        Console.WriteLine("TUStd#initFont ST " + getHeight() + " " + getWidth());
        if (getHeight() == 0 || getWidth() == 0)
            return 0;
        m_fontM = DJFont.getFont(1880097280, 3, 4);
        m_fontS = DJFont.getFont(1880097024, 3, 4);
        m_fontT = DJFont.getFont(1880097792, 3, 4);
        return 1;
    }

    /// <summary>データの格納された列の要素数を数える。</summary>
    /// <param name="a">[in]データ列</param>
    /// <returns>最初にゼロ(0)と等しくなった要素の添え字(配列の終端は含めない)</returns>
    public int m_strlen(sbyte[] a)
    {
        int n = 0;
        while (n < a.Length) {
            if (a[n] == 0) return n; 
            ++n;
        }
        return n;
    }

    /// <summary>
    /// State of RND_get; both fields advance on every call.
    /// </summary>
    public int RND_type;
    public int RND_count;

    /// <summary>擬似乱数。</summary>
    /// <param name="n">0から数えて(n-1)までの値</param>
    /// <returns>擬似乱数</returns>
    public int RND_get(int n)
    {
        if (RND_count < 1 || RND_count > 2047)
        {
            RND_count %= 2047;
            ++RND_type;
        }
        if (RND_type < 0 || RND_type > 4095) 
            RND_type %= 4095;
        ++RND_count;
        int r = (1561650090 - RND_type) / RND_count;
        RND_count += n;
        return r % n;
    }

    /// <summary>絶対値。</summary>
    /// <param name="n">整数</param>
    /// <returns>整数nの絶対値</returns>
    public int abs(int n) { return n > 0 ? n : -n; }

    /// <summary>整数の桁数。</summary>
    /// <param name="n">整数</param>
    /// <returns>正の整数nを10進表示した場合の桁数</returns>
    public int getKeta(long n)
    {
		if (n < 0)
			n = -n;
		if (n < 10L) return 1;
		if (n < 100L) return 2;
		if (n < 1000L) return 3;
		if (n < 10000L) return 4;
		if (n < 100000L) return 5;
		if (n < 1000000L) return 6;
		if (n < 10000000L) return 7;
		if (n < 100000000L) return 8;
		if (n < 1000000000L) return 9;
		if (n < 10000000000L) return 10;
		if (n < 100000000000L) return 11;
		if (n < 1000000000000L) return 12;
		return 13;
    }

    /// <summary>整数の桁数。</summary>
    /// <param name="n">整数</param>
    /// <returns>正の整数nを10進表示した場合の桁数</returns>
    public int getKeta(int n) { return getKeta((long)n); }

    /// <summary>符号。</summary>
    /// <param name="n">整数</param>
    /// <returns>-1, 0, 1 のいずれか</returns>
    public int getSign(int n)
    {
        return n > 0 ? 1 : (n < 0 ? -1 : 0);
    }

    /// <summary>
    /// Counts set bits among the low eight only; 0x1FF gives 8 and 0x100 gives 0.
    /// </summary>
    public int countBitByte(int a)
    {
		int b = 0;
		if ((a & 1) == 1) ++b;
		if ((a & 2) == 2) ++b;
		if ((a & 4) == 4) ++b;
		if ((a & 8) == 8) ++b;
		if ((a & 16) == 16) ++b;
		if ((a & 32) == 32) ++b;
		if ((a & 64) == 64) ++b;
		if ((a & 128) == 128) ++b;
		return b;
    }

    /// <summary>
    /// Hex digit count of |n|: 255 gives 2, 256 gives 3, and every value from 2^28 up gives 8.
    /// </summary>
    public int getKetaHex(long n)
    {
		if (n < 0)
			n = -n;
		if (n < 16L) return 1;
		if (n < 256L) return 2;
		if (n < 4096L) return 3;
		if (n < 65536L) return 4;
		if (n < 1048576L) return 5;
		if (n < 16777216L) return 6;
		if (n < 268435456L) return 7;
		return 8;
    }

    /// <summary>整数を指定桁数の文字列に変換。</summary>
    /// <param name="n">正の整数</param>
    /// <param name="p">桁数</param>
    /// <param name="c">埋める文字列</param>
    /// <returns>nを10進表示したものをcで埋めてpに揃える</returns>
    public string IntToString(int n, int p, string c)
    {
        string s = "";
        if (n < 0)
            --p;
        int i = getKeta(n);
        while (i < p)
        {
            s = s + c;
            ++i;
        }
        return s + n;
    }

    /// <summary>整数を指定桁数の文字列に変換。</summary>
    /// <param name="wca">[out]戻り値を格納する配列</param>
    /// <param name="off">[in]格納先のインデックス</param>
    /// <param name="n">[in]正の整数</param>
    /// <param name="p">[in]桁数</param>
    /// <param name="c">[in]埋める文字列</param>
    /// <returns>整数nの10進数を文字列に変換し、pの値で埋めて文字数を揃える</returns>
    public int IntToJString(char[] wca, int off, int n, int p, [MarshalAs(UnmanagedType.U2)]char c)
    {
        // The digit count is taken from |n|, so p is reduced by one for a negative n to leave a
        // column for the sign. The caller must size wca to hold off plus max(p, digits plus sign)
        // characters.
        int i = getKeta(n);
        if (n < 0)
            --p;
        while (i < p)
        {
            wca[off] = c;
            ++off;
            ++i; 
        }
        if (n < 0)
        {
            n = -n;
            // The minus sign takes the column after the padding. For n = -42 with p = 4 and
            // c = '0', the output is "0-42".
            wca[off] = '-';
            ++off;
        }
        // getKeta already counts |n|, so the count is unchanged; here it sets the highest power of
        // ten to extract.
        i = getKeta(n) - 1;
        while (i >= 0)
        {
            // Digit i is n / 10^i mod 10, so 42 writes 4 and then 2. The returned index is one
            // past the last character, usable as the next offset.
            wca[off] = (char)(n / pow_10(i) % 10L + '0');
            ++off;
            --i;            
        }
        return off;
    }

    /// <summary>
    /// Right-aligns n in p columns with spaces and puts a comma between groups of three digits. The
    /// width is digits plus (digits - 1) / 3 commas, so 1234567 needs 9 columns and p = 12 gives "
    /// 1,234,567". Writing starts at index 0 and nothing past the last digit is touched, so wca
    /// must hold max(p, width plus sign).
    /// </summary>
    public char[] LongToFundJString(char[] wca, long n, int p)
    {
        int num1 = 0;
        int num2 = this.getKeta(n);
        int num3 = num2 + (num2 - 1) / 3;
        if (n < 0L)
            --p;
        while (num3 < p)
        {
            wca[num1] = ' ';
            num1 = num1 + 1;
            ++num3;
        }
        if (n < 0L)
        {
            wca[num1] = '-';
            num1 = num1 + 1;
            n = -n;
        }
        int index = this.getKeta(n) - 1;
        for (; index >= 0; --index)
        {
            wca[num1] = (char)(n / this.pow_10(index) % 10L + 48L);
            num1 = num1 + 1;
            // A comma follows digit index i when i is a nonzero multiple of three; for 1234567
            // that is after the 1 and after the 4.
            if (index != 0 && index % 3 == 0)
            {
                wca[num1] = ',';
                num1 = num1 + 1;
            }
        }

        return wca;
    }

    /// <summary>
    /// Formats through the J_String overload of LongToFundJString, starting from a null reference,
    /// then converts the result.
    /// </summary>
    public string LongToFundString(long n, int p)
    {
        J_String tmp = null;
        this.LongToFundJString(ref tmp, n, p);
        return tmp._toString();
    }

    /// <summary>
    /// 2のn乗。
    /// </summary>
    /// <param name="n">指数</param>
    public int pow_2(int n)
    {
        int w = 1;
        while ((--n) >= 0) w *= 2;
        return w;
    }

    /// <summary>
    /// 10のn乗。
    /// </summary>
    /// <param name="n">指数</param>
    public long pow_10(int n)
    {
        long w = 1L;
        while ((--n) >= 0) w *= 10L;
        return w;
    }

    /// <summary>
    /// Long form of pow_2; results fit up to n = 62.
    /// </summary>
    public long pow_2_SQWORD(int n)
    {
        long w = 1L;
        while ((--n) >= 0) w *= 2L;
        return w;
    }

    /// <summary>
    /// Fixed-point 2^(n/8) with eight fraction bits, 256 × 2^(n/8) for n ≥ 0. The whole part comes
    /// from pow_2_SQWORD(n / 8), and each ratio for remainder k is close to 2^(k/8); for example
    /// 239/169 ≈ 1.4142. For n = 12, b = 512 and 512 × 239 / 169 = 724, against an exact 724.08.
    /// </summary>
    public long pow_2_8(int n)
    {
        long b = pow_2_SQWORD(n / 8) * 256L;
        switch (n % 8)
        {
            case 1: return b * 253L / 232L;
            case 2: return b * 44L / 37L;
            case 3: return b * 83L / 64L;
            case 4: return b * 239L / 169L;
            case 5: return b * 128L / 83L;
            case 6: return b * 37L / 22L;
            case 7: return b * 255L / 139L;
            default: return b;
        }
    }

    /// <summary>
    /// Extends pow_2_8 to sixteenths: an odd n takes pow_2_8(n / 2) times 1.0442737, about
    /// 2^(1/16). For n = 17 that is 512 × 1.0442737, truncated to 534.
    /// </summary>
    public long pow_2_16(int n)
    {
        float num = 1f;
        if (((long)n & 1L) != 0)
            num = 1.0442737f;
        return (long)((double)(float)pow_2_8(n / 2) * (double)num);
    }

    /// <summary>
    /// Bit ib is in byte ib / 8 at position ib % 8; it is cleared and then set to d, so d must be 0
    /// or 1. For ib = 11, mask 8 applies to byte 1.
    /// </summary>
    public void setABit(sbyte[] asb, int ib, int d)
    {
        int i = ib / 8;
        int j = 1 << ib % 8;
        asb[i] &= (sbyte)(255 - j);
        asb[i] |= (sbyte)(j * d);
    }

    /// <summary>
    /// Copies the bytes of s into a from off, at most len of them, and zero-fills the rest of that
    /// span once s runs out; no terminating zero is added when s fills it. i is checked against
    /// a.Length and not i + off, so the caller must keep off plus the copied count inside a.
    /// </summary>
    public void setSByteA(sbyte[] a, int off, int len, J_String s)
    {
        sbyte[] arr = null;
        arr = s.getBytes();
        for (int i = 0; i < a.Length && len > 0; i++, len--)
        {
            if (i < arr.Length)
                a[i + off] = arr[i];
            else
                a[i + off] = 0;
        }
    }

    /// <summary>
    /// With off 0 and len 65535 all of a is written: the string bytes first, then zeros.
    /// </summary>
    public void setSByteA(sbyte[] a, J_String s)
    {
        J_String str = new J_String(s);
        setSByteA(a, 0, 65535, str);
    }

    /// <summary>
    /// Expands n bytes starting at asb[i] into n × 8 entries of 0 or 1, least significant bit first
    /// for each byte.
    /// </summary>
    public sbyte[] toASBFromABit(sbyte[] asb, int i, int n)
    {
        sbyte[] tmpsba = new sbyte[n * 8];
        for (int j = 0; j < n; j++)
            toASBFromBit(tmpsba, j * 8, asb[j + i]);
        return tmpsba;
    }

    public void toASBFromBit(sbyte[] asb, int i, int bt)
    {
        for (int j = 0; j < 8; j++)
            asb[i + j] = (sbyte)toBitFromByte(bt, j);
    }

    /// <summary>
    /// Gives 0 or 1. For i below 8 a negative sbyte value also works, since sign extension only
    /// sets higher bits; -128 with i = 7 gives 1.
    /// </summary>
    public int toBitFromByte(int bt, int i)
    {
        int num = 1 << i;
        return (bt & num) / num;
    }

    /// <summary>
    /// Decodes bytes only up to the first zero, as found by m_strlen.
    /// </summary>
    public J_String toString(sbyte[] a)
    {
        J_String s = new J_String(a, 0, m_strlen(a));
        return s;
    }

    public readonly TUGrph s_tug = new TUGrph();

    public static int openFile(sbyte* fn, sbyte* filter) { return openFile(fn, filter, 260, 0, 0); }

    /// <summary>
    /// Scales angle by zNear / max(width, height) / 64 and sets a symmetric frustum of ±width ×
    /// angle by ±height × angle, which keeps the screen's aspect. For 640 × 480, zNear 1 and angle
    /// 64, the bounds are ±1 by ±0.75.
    /// </summary>
    public static void setPerspectiveView(float zNear, float zFar, int width, int height, float angle)
    {
        int n = width > height ? width : height;
        angle = (float)((double)angle * zNear / n / 64.0);
        TUGraphicsOGL.setPerspectiveView(-width * (double)angle, width * (double)angle,
                                          -height * (double)angle, height * (double)angle, zNear, zFar);
    }

    public readonly J_String m_sCopyData = new J_String();
    public readonly J_String m_sCSV = new J_String(), m_sDXF = new J_String(), m_sXML = new J_String();
}
