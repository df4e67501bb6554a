/*
 * Part of MainCanvas that removes rails, support structures and station buildings while keeping
 * funds, assets and the map in step. It also writes and reads the small login-state record and the
 * main save file. A save is a sequence of records, one per MTP. Each record holds a name, a type
 * byte and then whichever of its sbyte, short, int and long arrays are set. Each array has a
 * byte-length prefix, and short and sbyte arrays are compressed when the type says so. The rest of
 * the file covers the money helpers used by the removal code and the equity figures built on top
 * of them.
 */
using System;
using nstu;
using dratanix;
using jp.sytelio.free.stk;
using J_String = nsj.String;
using DataInputStream = nsj.DataInputStream;
using DataOutputStream = nsj.DataOutputStream;
using InputStream = nsj.InputStream;

partial class MainCanvas : CanvasEx
{
//--readAry-----------------------------------------------------------------------------

	// long配列の読み込み
	public long[] readDISAry(DataInputStream dis,long[] v){
		// The prefix is a byte count, so it is divided by 8 to get the element count (24 gives 3
		// longs). The passed array is reused only when its length matches; otherwise a new one is
		// allocated, so callers must keep the returned array.
		int n=dis.readInt();if(n/8!=v.Length)v=new long[n/8];
		readDIS(dis,v);
		return v;
	}

	/// <summary>
	/// Same scheme with 4 bytes per element: a prefix of 40 gives 10 ints.
	/// </summary>
	public int[] readDISAry(dratanix.FileDataInput fdi,int[] v){
		int n=fdi.readInt();if(n/4!=v.Length)v=new int[n/4];
		readDIS(fdi,v);
		return v;
	}

	public int[] readDISAry(DataInputStream dis,int[] v){
		int n=dis.readInt();if(n/4!=v.Length)v=new int[n/4];
		readDIS(dis,v);
		return v;
	}

	/// <summary>
	/// The prefix counts the stored (possibly compressed) shorts, 2 bytes each. When typ is
	/// SW_INC_A the data read is passed through decompressSW, matching writeDOSAry, which
	/// compresses before writing.
	/// </summary>
	public short[] readDISAry(dratanix.FileDataInput fdi,short[] v,int typ){
		int n=fdi.readInt();if(n/2!=v.Length)v=new short[n/2];
		readDIS(fdi,v);
		return typ==TUDef.SW_INC_A?TUJLib.decompressSW(v):v;
	}

	public short[] readDISAry(DataInputStream dis,short[] v,int typ){
		int n=dis.readInt();if(n/2!=v.Length)v=new short[n/2];
		readDIS(dis,v);
		return typ==TUDef.SW_INC_A?TUJLib.decompressSW(v):v;
	}

	/// <summary>
	/// For sbyte arrays the prefix is already the element count. SB_INC_A selects decompressSB,
	/// mirroring the compressSB call on the write side.
	/// </summary>
	public sbyte[] readDISAry(dratanix.FileDataInput fdi,sbyte[] v,int typ){
		int n=fdi.readInt();if(n!=v.Length)v=new sbyte[n];
		readDIS(fdi,v);
		return typ==TUDef.SB_INC_A?TUJLib.decompressSB(v):v;
	}
	public sbyte[] readDISAry(DataInputStream dis,sbyte[] v,int typ){
		int n=dis.readInt();if(n!=v.Length)v=new sbyte[n];
		readDIS(dis,v);
		return typ==TUDef.SB_INC_A?TUJLib.decompressSB(v):v;
	}

//--changeRail--------------------------------------------------------------------------
	// 選択されているレールの速度を変更するメソッド
	public void changeRail()
	{
		if(m_iaRailList==null)
			return ;
		// m_iaRailList is read in groups of 5, and only the first value of each group, the rail
		// index, is used here.
		for(int si = 0; si < m_iaRailList.Length; si+=5)
		{
			int iRI = m_iaRailList[si];
			if(Rail.getSpd(iRI) != m_iRailSpd)
			{
				Rail.setSpd(iRI,m_iRailSpd);
				// Only rails whose speed actually changes are charged, at the cost of their length
				// at the new speed. The charge counts as sales expense and, being negative, is
				// added to the purchase total.
				addFund(-getRailCost(Rail.length_cm(iRI),m_iRailSpd),TUDef.TRUE,TUDef.TRUE);
			}
		}
	}

//--removeRail--------------------------------------------------------------------------

	// レールの撤去
	public void removeRail()
	{
		if(m_iaRailList==null)
			return ;
		// The whole list is passed to Train first, while every listed rail still exists.
		Train.setNonPlacement_Rail(m_iaRailList);

		for(int si2 = 0; si2 < m_iaRailList.Length; si2+=5)
		{
			int iRI = m_iaRailList[si2];
			if(Rail.isValid(iRI) == TUDef.FALSE)
				continue;

			// Endpoints and cost are taken before Heisoku.removeRail. They are then used to find
			// the map cells the rail occupied.
			int iFY = Rail.m_iFY[iRI];
			int iFX = Rail.m_iFX[iRI];
			int iTY = Rail.m_iTY[iRI];
			int iTX = Rail.m_iTX[iRI];
			// The rail's build cost at its current speed is taken off m_lAssetsE.
			long lCost = getRailCost(Rail.length_cm(iRI),Rail.m_spd[iRI]);
			m_lAssetsE -= lCost;

			Heisoku.removeRail(iRI);

			// The result holds (y, x) pairs, hence the step of 2.
			int[] iaMesh = Sub.getUseMeshRail(iFY,iFX,iTY,iTX,19);
			for(int si3 = 0; si3 < iaMesh.Length; si3+=2)
			{
				removeFoBuild_setIdx_main(iaMesh[si3],iaMesh[si3+1]);
				// A cell goes back to grass only when no rail at any height remains in it and it
				// is not a station-building type.
				if(Rail.getAllM_main(iaMesh[si3],iaMesh[si3+1],TUDef.MIN_SHORT,TUDef.MAX_SHORT).Length==0 &&
					isStBuild(getMapTyp(iaMesh[si3],iaMesh[si3+1]))==TUDef.FALSE)
				{
					setMapTyp(iaMesh[si3],iaMesh[si3+1],CS_M_GRASS,TUDef.TRUE);
				}
			}
			// Each removed rail also costs a flat 20 from funds.
			addFund(-20L,TUDef.TRUE,TUDef.TRUE);
		}
		m_iaTrainPassenger=null;
	}
	//--removeFoBuild----------------------------------------------
	// 補強建造物の撤去
	public void removeFoBuild()
	{
		int fon=FoBuild.searchIndex(m_iFZ,m_iFY,m_iFX,m_iNZ,m_iNY,m_iNX);	// 撤去対象の補強を検索
		// The name says height, but the value is the span length divided by the support's unit
		// length. For example, a span of 300 with a unit length of 100 gives 3, so a unit value of
		// 500 becomes a charge of 1500.
		float height=TUJLib.getLength(m_iFY,m_iFX,m_iNY,m_iNX);
		height/=FoBuild.length_h_cm(fon);
		long kingaku=(long)(FoBuild.getValue(fon,getYM())*height);		// 撤去時の値段
		// The amount leaves m_lAssetsS, is added to purchases through addLoss, and enters the
		// expense slots through addSalesExpense with a negative value.
		m_lAssetsS -= kingaku;
		addLoss(kingaku);
		addSalesExpense(-kingaku);
		// Stations near the span's midpoint are collected before removal, so any that become
		// invalid can be dropped afterwards.
		int[] ss=Station.searchStIndex_myx((m_iFY+m_iNY)/2/m_swa[MAG],(m_iFX+m_iNX)/2/m_swa[MAG]);
		// The removed extent converted to map units, plus 1, becomes the radius that is
		// re-examined around each endpoint.
		int s=Heisoku.removeFoBuild(m_iFZ,m_iFY,m_iFX,m_iNZ,m_iNY,m_iNX)/m_swa[MAG]+1;
		// Each call to removeFoBuild_setIdx charges 1000, so one removal through this method costs
		// 2000.
		removeFoBuild_setIdx(m_iFY/m_swa[MAG],m_iFX/m_swa[MAG],s);
		removeFoBuild_setIdx(m_iNY/m_swa[MAG],m_iNX/m_swa[MAG],s);
		Traveler.setTrainNonPlacement_RZYX(m_iFZ,m_iFY,m_iFX);
		Traveler.setTrainNonPlacement_RZYX(m_iNZ,m_iNY,m_iNX);
		// Walks backwards over the collected stations and drops each one that is no longer valid.
		for(int si=ss.Length-1;si>=0;si--){
			if(Station.isValid(ss[si]) ==TUDef.FALSE){
				Traveler.remove_Station(ss[si]);		// 駅の削除
			}
		}
	}
	//--removeFoBuild(refer Rail,StBuild,Bunki)-----------------------------
	public void removeFoBuild(int my,int mx)
	{
		int[] ss=Station.searchStIndex_myx(my,mx);
		// All rails in the cell from height 0 upward. Each may lose its supports.
		int[] r=Rail.getAllM(my,mx,0,TUDef.MAX_SHORT);
		byte flg=0;int s=0;
		for(int si=0;si<r.Length;si++){
			// The flags are OR'd, so any single rail that lost a support triggers the cleanup
			// below.
			flg|=Heisoku.removeFoBuild_rail(r[si]);
			// s keeps the longest rail in map units plus 1. With a MAG value of 100, lengths 250
			// and 600 give 3 and 7, so s is 7.
			s=s>Rail.length_cm(r[si])/m_swa[MAG]+1?s:Rail.length_cm(r[si])/m_swa[MAG]+1;// 地図単位長さ最大
		}
		if(flg!=0){
			for(int si=ss.Length-1;si>=0;si--){
				if(Station.isValid(ss[si]) ==TUDef.FALSE){
					Traveler.remove_Station(ss[si]);	// 駅の削除
				}
			}
			removeFoBuild_setIdx(my,mx,s);
		}
	}
	public void removeFoBuild_setIdx(int my,int mx,int s){
		// Scans the square from my-s up to but not including my+s, clipped to the map. For
		// example, my=2 and s=5 gives rows 0 through 6.
		for(int sy=(0>my-s?0:my-s);sy<(my+s<m_swa[MAP_PIX_Y]?my+s:m_swa[MAP_PIX_Y]);sy++){
			for(int sx=(0>mx-s?0:mx-s);sx<(mx+s<m_swa[MAP_PIX_X]?mx+s:m_swa[MAP_PIX_X]);sx++){
				removeFoBuild_setIdx_main(sy,sx);
			}
		}
		// Charged once per call, whatever the size of the area.
		addFund(-1000L,1,1);	// 広域なので各メッシュでかけるわけにはいかない
	}
	public void removeFoBuild_setIdx_main(int my,int mx){
		// Only cells typed as support buildings are checked, and a cell with no support left is
		// set back to owned rail land (7, as buyTochi sets).
		if(getMapTyp(my,mx)!= (sbyte)CS_M_G_BUILD)
			return;
		int[] l=FoBuild.getAllM_main(my,mx,0,TUDef.MAX_SHORT);
		if(l.Length == 0){
			setMapTyp(my,mx,7,TUDef.TRUE);
		}
	}
	//--removeStBuild---------------------------------------------------------
	// 駅舎の建造物を撤去
	public void removeStBuild()
	{
		// お金の取り扱い
		long value=StBuild.obj[StBuild.searchIndex(m_swa[4],m_swa[5])].getValue(getYM());
		// The building's current value (by getYM) is taken from m_lAssetsS and booked as a loss
		// and expense, on top of the flat 1000 charge below.
		m_lAssetsS -= value;
		addLoss(value);
		addSalesExpense(-value);
		// Stations at the cell are collected before the building is removed, so those left invalid
		// can be deleted afterwards.
		int[] ss = Station.searchStIndex_myx(m_swa[4],m_swa[5]);
		// The result of removing the building from Station is handed to RoadExtend to update its
		// own records.
		RoadExtend.removeStBuild(Station.removeStBuild(m_swa[4],m_swa[5]));
		setMapTyp(m_swa[4],m_swa[5],CS_M_GRASS,TUDef.TRUE);					// setTypeメソッドでマップ修整
		addFund(-1000L,TUDef.TRUE,TUDef.TRUE);							// お金引く処理
		for(int si = ss.Length-1;si>=0;si--){
			if(Station.isValid(ss[si]) ==TUDef.FALSE){
				Traveler.remove_Station(ss[si]);			// 駅の削除
			}
		}
	}

	//--renewPassenger----------------------------------------------------------------
	//　現在の旅客を抹消して新規追加
	public void renewPassenger(int nt){
		// Block.restore runs on every call; the random cell update below runs only when nt is 0.
		Block.restore();
		if(nt!=0)
			return ;
		// A random map cell is picked and its block is found by dividing by Map.m_bms.
		int y=RND_get(m_swa[MAP_PIX_Y]);
		int x=RND_get(m_swa[MAP_PIX_X]);
		int blockY=y/Map.m_bms;
		int blockX=x/Map.m_bms;
		int blockIn=Block.getHIn(blockY,blockX);
		int blockOut=Block.getOIn(blockY,blockX);
		// Types 28 through 39 are turned into type 3 with the map value lowered by 2. This happens
		// only when the block's In value is negative.
		if(blockIn<0 &&(blockOut<0 || blockIn<blockOut)){
			int typIn=getMapTyp(y,x);
			if(typIn>= 28 && typIn<= 39)  //GRASS_LINE
			{
				setMapTyp(y,x,3);
				addMapVal_myx(y,x,-2);
			}
		}
		// The type is read again here, so a cell already changed to 3 above does not match the 40
		// through 51 range.
		if(blockOut<0 &&(blockIn<0 || blockOut<blockIn)){
 			int typOut=getMapTyp(y,x);
			if(typOut>= 40 && typOut<= 51)  //GRASS_LINE
			{
				setMapTyp(y,x,3);
				addMapVal_myx(y,x,-2);
			}
		}
	}
	//--saveStat-------------------------------------------------------
	// バージョン情報、ログインID、パスワード、プラグインログイン情報の格納
	public byte saveStat()
	{
		DataOutputStream dos=null;
		try {
			dos=openSavedataOutput(TUDef.FALSE);		// RMS書き込み用ストリーム
			// A version of 0 is stored as 1.
			if(m_sbVer==0)
				m_sbVer=1;
			// Field order (version, ID, password, plugin, m_sba[20]) must stay the same as in
			// loadStat.
			dos.writeByte(m_sbVer);					// ver
			writeDOS(dos,LoginID);						// ログインID用格納
			writeDOS(dos,LoginPass);					// パスワード用格納
			writeDOS(dos,Plugin);						// プラグイン用格納
			dos.writeByte(m_sba[20]);
			dos.close();
		} catch(Exception e){
			// Any failure while writing reports FALSE instead of throwing.
			return (byte)TUDef.FALSE;
		}
		return (byte)TUDef.TRUE;
	}

	//--loadStat-------------------------------------------------------
	// saveStatの読み戻し(起動時)。プラグイン情報は読み飛ばす(追加は認証サービスのみ)
	public void loadStat()
	{
		// With no saved record, the fields keep their current values.
		DataInputStream dis=openSavedata_0();
		if(dis==null)
			return;
		try {
			m_sbVer=dis.readByte();					// ver
			readDIS(dis,LoginID);						// ログインID
			readDIS(dis,LoginPass);						// パスワード
			// The plugin bytes are read into a throwaway array of the same length. This keeps the
			// stream aligned so m_sba[20] is read from the right place.
			readDIS(dis,new sbyte[Plugin.Length]);		// プラグイン(適用しない)
			m_sba[20]=dis.readByte();
		} catch(Exception e){
		}
		dis.close();
	}

	//--savegame_main-------------------------------------------------

	public void saveGameSTK5K8()
	{
		// The map is compressed before getSaveAry is called, and the compressed area is freed only
		// after the file is closed.
		Map.compress();								// 地図は圧縮した写しを保存
		MTP[] mtpa=getSaveAry();
		FileEntity fe=getSaveFolder().createFile(SAVE_FILE).open(File.MODE_WRITE_ONLY);
		FileDataOutput fdo=fe.openDataOutput();
		for(int si=0;si<mtpa.Length;si++){
			// idx -1 writes each record whole, with its name and type header.
			SPWrite(fdo,mtpa[si],-1);				// 一括で書き込む
		}
		fdo.close();
		fe.close();
		Map.freeCompressArea();
	}



	//--saveGameNet_read_close------------------------------------------------------
	public void saveGameNet_read_close(HttpConnection hc)
	{
		InputStream ins=null;
		sbyte[] sb=null;
		hc.connect();
		sb=new sbyte[1024];
		ins=hc.openInputStream();
		// At most 1024 bytes of the response are read and then discarded.
		ins.read(sb);
		ins.close();
		hc.close();
	}

	//--SPRead--------------------------------------------------------
	// マルチパスリードメソッド
	public int SPRead(dratanix.FileDataInput fdi,MTP mtp)//summary header
	{
		int iLength=0;
		J_String sTemp = null;							// 構造体の配列名
		// The name length plus its length byte. A length equal to SB_SIZE alone means an empty
		// name, which ends the read with 0 and consumes nothing more.
		iLength = readDIS(fdi,ref sTemp)+TUDef.SB_SIZE;			// 要録読み込み＋長さ読み込み
		if(iLength==TUDef.SB_SIZE)
			return 0;
		int nType = fdi.readByte();				// タイプ読み込み
		// Arrays are read in the fixed order sb, sw, sdw, sqw, and only for fields that are
		// non-null in mtp. The MTP passed in must therefore have the same fields set as the one
		// that was written.
		if(mtp.sb!=null){
			mtp.sb = readDISAry(fdi,mtp.sb,nType);
		}
		if(mtp.sw!=null){
			mtp.sw = readDISAry(fdi,mtp.sw,nType);
		}
		if(mtp.sdw!=null){
			mtp.sdw = readDISAry(fdi,mtp.sdw);
		}
		if(mtp.sqw!=null){
			mtp.sqw = readDISAry(fdi,mtp.sqw);
		}
		// The byte count is computed after the arrays are replaced, so mtp.size() reflects the
		// data just read.
		return iLength + TUDef.SB_SIZE + mtp.size() + TUDef.SDW_SIZE;
	}
	public int SPRead(DataInputStream dis,MTP mtp)//summary header
	{
		int iLength=0;
		J_String sTemp = null;							// 構造体の配列名
		iLength = readDIS(dis,ref sTemp)+TUDef.SB_SIZE;			// 要録読み込み＋長さ読み込み
		if(iLength==TUDef.SB_SIZE)
			return 0;
		int nType = (int)dis.readByte();				// タイプ読み込み
		if(mtp.sb!=null){
			mtp.sb = readDISAry(dis,mtp.sb,nType);
		}
		if(mtp.sw!=null){
			mtp.sw = readDISAry(dis,mtp.sw,nType);
		}
		if(mtp.sdw!=null){
			mtp.sdw = readDISAry(dis,mtp.sdw);
		}
		if(mtp.sqw!=null){
			mtp.sqw = readDISAry(dis,mtp.sqw);
		}
		return iLength + TUDef.SB_SIZE + mtp.size() + TUDef.SDW_SIZE;
	}

	//--SPWrite-------------------------------------------------------
	// マルチパスWriteメソッド
	public int SPWrite(dratanix.FileDataOutput fdo,MTP mtp,int idx){//summary header
		int iHead = 0;
		int iLength=0;
		int nType=mtp.m_typ;
		try {
			// idx of 0 or less starts a record with its name and type byte; a positive idx
			// continues a chunked array without a header.
			if(idx<=0){					// 先頭から分割するとき
				iHead = writeDOS(fdo,mtp.m_sName) + TUDef.SDW_SIZE;
				fdo.writeByte(nType);	// 種類を与える
			}
			if(mtp.sb!=null){
				writeDOSAry(fdo,mtp.sb,nType);				// sbyte(8bit、-128～+127)
			}
			if(mtp.sw!=null){
				// iLength receives the chunk writer's resume index, which is 0 once the array is
				// done. If both sw and sdw are set, the sdw result overwrites it.
				iLength = writeDOSAry(fdo,mtp.sw,idx,nType);// short(16bit、-32768～+32767)
			}
			if(mtp.sdw!=null){
				iLength = writeDOSAry(fdo,mtp.sdw,idx);	// int(32bit、-2147483648～+2147483647)
			}
			if(mtp.sqw!=null){
				writeDOSAry(fdo,mtp.sqw);						// long(64bit)
			}
		}catch(Exception e){
			throw;
		}
		// For idx >= 0 this returns the index to resume from. For a negative idx it returns the
		// header size plus mtp.size().
		return idx>=0?iLength:(iHead + mtp.size());
	}
	public int SPWrite(DataOutputStream dos,MTP mtp,int idx){//summary header
		int iHead = 0;
		int iLength=0;
		int nType=mtp.m_typ;
		try {
			if(idx<=0){					// 先頭から分割するとき
				iHead = writeDOS(dos,mtp.m_sName) + TUDef.SDW_SIZE;
				dos.writeByte((sbyte)nType);	// 種類を与える
			}
			if(mtp.sb!=null){
				writeDOSAry(dos,mtp.sb,nType);				// sbyte(8bit、-128～+127)
			}
			if(mtp.sw!=null){
				iLength = writeDOSAry(dos,mtp.sw,idx,nType);// short(16bit、-32768～+32767)
			}
			if(mtp.sdw!=null){
				iLength = writeDOSAry(dos,mtp.sdw,idx);	// int(32bit、-2147483648～+2147483647)
			}
			if(mtp.sqw!=null){
				writeDOSAry(dos,mtp.sqw);						// long(64bit)
			}
		}catch(Exception e){
			throw;
		}
		return idx>=0?iLength:(iHead + mtp.size());
	}
//--SP.set----------------------------------------------------------
	//マルチパスセーブでデータ格納
	public void setSaveAry(MTP[] mtpa)
	{
		// Each index maps to one field, from 0 through 121. The order must match the array
		// produced by getSaveAry, or data lands in the wrong fields.
		m_sba			= mtpa[0].sb;
		m_swa		= mtpa[1].sw;
		m_sdwa		= mtpa[2].sdw;
		m_la		= mtpa[3].sqw;
		Map.m_aTyC		= mtpa[4].sb;
		Map.m_aSLC	= mtpa[5].sw;
		Block.m_sbC		= mtpa[6].sb;
		Block.m_swC		= mtpa[7].sw;
		Block.m_swLVC	= mtpa[8].sw;
		BuyTrainClr		= mtpa[9].sdw;
		Bunki.m_sbaDia	= mtpa[10].sb;
		Bunki.m_z	= mtpa[11].sw;
		Bunki.m_y	= mtpa[12].sdw;
		Bunki.m_x	= mtpa[13].sdw;
		Bunki.m_my	= mtpa[14].sw;
		Bunki.m_mx	= mtpa[15].sw;
		Station.m_y = mtpa[16].sw;
		Station.m_x = mtpa[17].sw;
		Station.m_PDH = mtpa[18].sdw;
		Station.m_PDO = mtpa[19].sdw;
		Station.m_PLM = mtpa[20].sdw;		//駅単位旅客情報配列
		Station.m_PTM = mtpa[21].sdw;
		Station.m_sName = mtpa[22].sb;
		// The Train array length is set from the length of entry 23 before the arrays themselves
		// are assigned.
		Train.setAry(mtpa[23].sw.Length);	//鉄道単位配列の長さの設定
		Train.m_n = mtpa[23].sw;
		Train.setAry_rc(mtpa[24].sb);		//鉄道列車数配列の長さの設定
		Train.setAry_rs(mtpa[25].sw);
		Train.m_re = mtpa[26].sw;			//路線の最初の線の番号
		Train.m_NF = mtpa[27].sw;			//発駅の駅番号
		Train.m_NP = mtpa[28].sdw;			//発時分
		Train.m_di = mtpa[29].sw;			//ダイヤ番号
		Train.m_SP = mtpa[30].sdw;			//列車単位の位置情報
		Train.m_ac = mtpa[31].sb;			//列車単位の停止時間計数
		Train.m_lLastMS = mtpa[32].sqw;		//前回の現在時刻
		Train.m_Typ = mtpa[33].sb;			//鉄道単位路線種類情報
		Train.m_Clr = mtpa[34].sdw;			//単位色の設定
		Train.m_Signal = mtpa[35].sb;
		Train.m_IncomeD = mtpa[36].sqw;		//その日の
		Train.m_IncomeM = mtpa[37].sqw;		//その月の
		Train.m_IncomeY = mtpa[38].sqw;		//その年の
		Train.m_DiaIdx = mtpa[39].sw;
		Train.m_aDiaFo = mtpa[40].sw;
		Train.m_aDiaAr = mtpa[41].sdw;
		Train.m_aDiaLe = mtpa[42].sdw;
		Train.m_sName = mtpa[43].sb;		//路線名
		Train_rs.m_ac = mtpa[44].sw;		//鉄道列車数単位の到着等記録配列
		Train_rs.m_ari = mtpa[45].sdw;		//鉄道列車数単位の到着時分
		Train_rs.m_arp = mtpa[46].sdw;		//鉄道列車数単位の次発時刻
		Train_rs.m_gym = mtpa[47].sw;
		Train_rs.m_az = mtpa[48].sdw;		//鉄道列車数単位のレールインデックス
		Train_rs.m_ay = mtpa[49].sdw;
		Train_rs.m_ax = mtpa[50].sdw;
		Rail.m_typ = mtpa[51].sb;
		Rail.m_spd = mtpa[52].sb;			//レール単位速度設定
		Rail.m_iFZ = mtpa[53].sw;
		Rail.m_iFY = mtpa[54].sdw;			//配置始点の南北位置
		Rail.m_iFX = mtpa[55].sdw;			//配置始点の東西位置
		Rail.m_iTZ = mtpa[56].sw;
		Rail.m_iTY = mtpa[57].sdw;			//配置終点の南北位置
		Rail.m_iTX = mtpa[58].sdw;			//配置終点の東西位置
		Rail.m_iHS = mtpa[59].sw;
		Rail.m_iSS = mtpa[60].sw;
		Rail.m_iSE = mtpa[61].sw;
		Rail.m_iRL = mtpa[62].sb;
		Form.m_st = mtpa[63].sw;
		Form.m_no = mtpa[64].sb;
		Form.m_DD = mtpa[65].sb;
		FoBuild.m_typ = mtpa[66].sb;		//補強建造物の種別情報
		FoBuild.m_fo = mtpa[67].sw;
		FoBuild.m_ri = mtpa[68].sdw;
		FoBuild.m_fz = mtpa[69].sw;
		FoBuild.m_fy = mtpa[70].sdw;		//配置始点の南北位置
		FoBuild.m_fx = mtpa[71].sdw;		//配置始点の東西位置
		FoBuild.m_tz = mtpa[72].sw;
		FoBuild.m_ty = mtpa[73].sdw;		//配置終点の南北位置
		FoBuild.m_tx = mtpa[74].sdw;		//配置終点の東西位置
		FoBuild.m_gym = mtpa[75].sw;
		// StBuild, Building, Traveler and Car follow the same pattern: setAry with the first
		// array's length, then each setAry_* call.
		StBuild.setAry(mtpa[76].sw.Length);
		StBuild.setAry_st(mtpa[76].sw);
		StBuild.setAry_my(mtpa[77].sw);
		StBuild.setAry_mx(mtpa[78].sw);
		StBuild.setAry_gym(mtpa[79].sw);
		Property.m_bi = mtpa[80].sw;
		Building.setAry(mtpa[81].sb.Length);
		Building.setAry_type(mtpa[81].sb);
		Building.setAry_my(mtpa[82].sw);		//南北
		Building.setAry_mx(mtpa[83].sw);		//東西
		Building.setAry_an3(mtpa[84].sb);
		Building.m_id = mtpa[85].sdw;
		Heisoku.m_ti = mtpa[86].sw;			// レールインデックス情報
		Antenna.m_t = mtpa[87].sb;
		Antenna.m_z = mtpa[88].sw;
		Antenna.m_y = mtpa[89].sdw;
		Antenna.m_x = mtpa[90].sdw;
		Signal.m_st = mtpa[91].sb;
		RoadExtend.m_sb = mtpa[92].sw;
		RoadExtend.m_my = mtpa[93].sw;		//南北位置配列
		RoadExtend.m_mx = mtpa[94].sw;		//東西位置配列
		RoadExtend.m_vy = mtpa[95].sb;
		RoadExtend.m_vx = mtpa[96].sb;
		Traveler.setAry(mtpa[97].sw.Length);	// 旅客配列
		Traveler.setAry_DI(mtpa[97].sw);	// 目的地情報
		Traveler.setAry_DTI(mtpa[98].sb);	// 降車情報
		Traveler.setAry_TRI(mtpa[99].sb);
		Traveler.setAry_FT(mtpa[100].sdw);	// 発駅時刻情報
		Traveler.setAry_NP(mtpa[101].sw);	// 自分の次の配列
		Destination.m_swaP = mtpa[102].sw;
		Destination.m_swaC = mtpa[103].sw;
		Transfer.m_typ = mtpa[104].sb;
		Transfer.m_swaP = mtpa[105].sw;
		Transfer.m_swaC = mtpa[106].sw;
		Route.m_sw = mtpa[107].sw;
		Crossing.m_my = mtpa[108].sw;
		Crossing.m_mx = mtpa[109].sw;
		Crossing.m_aNI = mtpa[110].sw;
		Crossing.m_aNT = mtpa[111].sw;
		Car.setAry(mtpa[112].sw.Length);	//車両配列
		Car.setAry_DI(mtpa[112].sw);		//目的地情報
		Car.setAry_DTI(mtpa[113].sb);		//降車情報
		Car.setAry_TRI(mtpa[114].sb);
		Car.setAry_NP(mtpa[115].sw);		//次の車両
		Car.setAry_fy(mtpa[116].sdw);		//出発地点南北位置
		Car.setAry_fx(mtpa[117].sdw);		//出発地点東西位置
		Car.setAry_ty(mtpa[118].sdw);		//到着地点南北位置
		Car.setAry_tx(mtpa[119].sdw);		//到着地点東西位置
		Car.setAry_SP(mtpa[120].sdw);
		Car.setAry_RP(mtpa[121].sqw);
	}

	//--takeTrain-------------------------------------
	//　旅客の乗車
	public void takeTrain(int n)
	{
		// A nonzero isTestRun result ends the call before any passenger is boarded.
		if(Train.isTestRun(n)!=TUDef.FALSE)// テスト中の列車は乗れない
			return ;
		int[] ai=Traveler.takeTrain(n);				// 乗車した旅客情報
		// While traveler tracking is locked, the tracked index follows a merge when getMerge
		// reports one.
		if(m_bTravelerLock!=0){		// 融合中なら融合先へ移行
			int mergeIdx = Traveler.getMerge(m_iIdx);
			if(mergeIdx >= 0)
				m_iIdx = mergeIdx;
		}
		// The departure station comes from Form.m_st for the train's origin entry.
		int f=Form.m_st[Train.m_NF[n]];						// 発駅番号
		Station.m_PTM[f]+=ai[TUDef.MAT_TOTAL_PASSENGER];
		Station.m_PDH[f]+=ai[TUDef.MAT_DEMAND_H];
		Station.m_PDO[f]+=ai[TUDef.MAT_DEMAND_O];
		int iRate = Train.getTakeRate(n);			// 乗車率
		// Above 200 both demands are overwritten with negative values. A rate of 250 gives -2000
		// and -1000.
		if(iRate > 200) {
			Station.m_PDH[f] = -iRate*8;			// 大満員
			Station.m_PDO[f] = -iRate*4;
		}
		else if(iRate > 128) {					// 満員
			// For 129 through 200, PDH is replaced and PDO is reduced, then clamped at 0. A rate
			// of 160 gives PDH -128, and PDO drops by 128.
			Station.m_PDH[f] = (128-iRate)*4;
			Station.m_PDO[f] += (128-iRate)*4;
			Station.m_PDO[f] = 0 > Station.m_PDO[f] ? 0:Station.m_PDO[f];
		}
		else {									// 通常の乗車
			// At normal load, any negative demand left from a crowded boarding is reset to 0.
			Station.m_PDH[f] = Station.m_PDH[f] > 0 ? Station.m_PDH[f] : 0;
			Station.m_PDO[f] = Station.m_PDO[f] > 0 ? Station.m_PDO[f] : 0;
		}
		setTakeTrainInf();							// 乗車時のお知らせ
		m_iaTrainPassenger=null;						// 融合に使用するデータの消去
		// The minute of the day, from 0 to 1439.
		Station.takeTrain(f,n,(int)(getMinute()%1440),iRate);			// 駅単位で乗車情報
	}

	//--writeDOS------------------------------------------------------

	// 要録文字列の書き込み
	public int writeDOS(dratanix.FileDataOutput fdo,J_String s)
	{
		sbyte[] sba=null;
		sba = s.getBytes();
		// The length is stored as one byte. The return value is that byte plus the string bytes.
		fdo.writeByte(sba.Length);	// 文字列長さの書き込み
		writeDOS(fdo,sba);			// 文字列本体の書き込み
		return sba.Length+TUDef.SB_SIZE;
	}
	// 要録文字列の書き込み
	public int writeDOS(DataOutputStream dos,J_String s)
	{
		sbyte[] sba=null;
		sba = s.getBytes();
		dos.writeByte((sbyte)sba.Length);	// 文字列長さの書き込み
		writeDOS(dos,sba);			// 文字列本体の書き込み
		return sba.Length+TUDef.SB_SIZE;
	}

//--writeDOS〔配列版〕や範囲指定版-------------------------------------

	// 				           long配列
	//					      ↓
	public void writeDOS(dratanix.FileDataOutput fdo,long[] dt){
		for(int si=0;si<dt.Length;si++){
			fdo.writeLong(dt[si]);
		}
	}
	public void writeDOS(DataOutputStream dos,long[] dt){
		for(int si=0;si<dt.Length;si++){
			dos.writeLong(dt[si]);
		}
	}

	//							 int配列
	//							   ↓
	public int writeDOS(dratanix.FileDataOutput fdo,int[] dt,int idx){
		// A negative idx writes the whole array and returns 0. Otherwise at most 16384 ints are
		// written from idx, and the next index is returned, or 0 at the end. With 40000 ints,
		// calls return 16384, then 32768, then 0.
		if(idx<0){
			for(int si=0;si<dt.Length;si++){
				fdo.writeInt(dt[si]);
			}
			return 0;
		}
		int iIndex=idx;int iLength=0;	
		for(; iIndex<dt.Length; iIndex++,iLength++) {
			if(iLength==16384)
				return iIndex;
			fdo.writeInt(dt[iIndex]);
		}
		return 0;
	}
	public int writeDOS(DataOutputStream dos,int[] dt,int idx){
		if(idx<0){
			for(int si=0;si<dt.Length;si++){
				dos.writeInt(dt[si]);
			}
			return 0;
		}
		int iIndex=idx;int iLength=0;	
		for(; iIndex<dt.Length; iIndex++,iLength++) {
			if(iLength==16384)
				return iIndex;
			dos.writeInt(dt[iIndex]);
		}
		return 0;
	}
	public int writeDOS(dratanix.FileDataOutput fdo,short[] dt,int idx){
		if(idx<0){
			for(int si=0;si<dt.Length;si++){
				fdo.writeShort(dt[si]);
			}
			return 0;
		}
		int iIndex=idx;int iLength=0;	
		for(; iIndex<dt.Length; iIndex++,iLength++) {
			// Short chunks are 36864 elements. An array ending exactly at a chunk boundary returns
			// 0, because the loop ends before the limit check fires.
			if(iLength==36864){
				return iIndex;
			}
			fdo.writeShort(dt[iIndex]);
		}
		return 0;
	}
	public int writeDOS(DataOutputStream dos,short[] dt,int idx){
		if(idx<0){
			// Unchunked shorts are written in one call rather than element by element.
			dos.write(dt,0,dt.Length);
			return 0;
		}
		int iIndex=idx;int iLength=0;	
		for(; iIndex<dt.Length; iIndex++,iLength++) {
			if(iLength==36864)
				return iIndex;
			dos.writeShort(dt[iIndex]);
		}
		return 0;
	}
	public void writeDOS(dratanix.FileDataOutput fdo,sbyte[] dt){
		fdo.write(dt,0,dt.Length);
	}
	public void writeDOS(DataOutputStream dos,sbyte[] dt){
		dos.write(dt,0,dt.Length);
	}

//--------------------------------------------------------------------

//						long配列
//						   ↓
	public void writeDOSAry(dratanix.FileDataOutput fdo,long[] dt){
		// The prefix is the byte length, which readDISAry divides by 8.
		fdo.writeInt(dt.Length*TUDef.SQW_SIZE);writeDOS(fdo,dt);
	}
	public void writeDOSAry(DataOutputStream dos,long[] dt){
		dos.writeInt(dt.Length*TUDef.SQW_SIZE);writeDOS(dos,dt);
	}

//			   int配列
//				  ↓
	public int writeDOSAry(dratanix.FileDataOutput fdo,int[] dt,int idx){
		// Only the first chunk carries the prefix. It gives the whole array's byte length, so a
		// single read covers every chunk.
		if(idx<=0)						// 以後配列が続く場合、要録は要らない
			fdo.writeInt(dt.Length*TUDef.SDW_SIZE);
		int iIndex=writeDOS(fdo,dt,idx);
		return iIndex;
	}
	public int writeDOSAry(DataOutputStream dos,int[] dt,int idx){
		if(idx<=0)						// 以後配列が続く場合、要録は要らない
			dos.writeInt(dt.Length*TUDef.SDW_SIZE);
		int iIndex=writeDOS(dos,dt,idx);
		return iIndex;
	}

	// 				     圧縮するかどうかの指定を加えた
	public int writeDOSAry(dratanix.FileDataOutput fdo,short[] dt,int idx,int typ){
		// Compression happens before the prefix, so the prefix gives the compressed length that
		// the reader expects.
		if(typ==TUDef.SW_INC_A)
			dt = TUJLib.compressSW(dt);
		if(idx<=0)						// 以後配列が続く場合、要録は要らない
			fdo.writeInt(dt.Length*TUDef.SW_SIZE);
		int iIndex=writeDOS(fdo,dt,idx);
		return iIndex;
	}
	public int writeDOSAry(DataOutputStream dos,short[] dt,int idx,int typ){
		if(typ==TUDef.SW_INC_A)
			dt = TUJLib.compressSW(dt);
		if(idx<=0)						// 以後配列が続く場合、要録は要らない
			dos.writeInt(dt.Length*TUDef.SW_SIZE);
		int iIndex=writeDOS(dos,dt,idx);
		return iIndex;
	}

	// 			  圧縮するかどうかの指定付き sbyte配列
	public void writeDOSAry(dratanix.FileDataOutput fdo,sbyte[] dt,int typ){
		if(typ==TUDef.SB_INC_A)
			dt = TUJLib.compressSB(dt);
		// The sbyte prefix is the element count, after any compression.
		fdo.writeInt(dt.Length);writeDOS(fdo,dt);
	}
	public void writeDOSAry(DataOutputStream dos,sbyte[] dt,int typ){
		if(typ==TUDef.SB_INC_A)
			dt = TUJLib.compressSB(dt);
		dos.writeInt(dt.Length);writeDOS(dos,dt);
	}

//--searchIndex出力付-------------------------------------------------------------

	// 駅舎建造物インデックス情報
	public int[] searchFormIndex(int y,int x)
	{
		int[] l=Form.searchIndex(y,x);
		return l;
	}

	// 駅地点ごとの配列番号情報
	public int[] searchStationIndex(int y,int x)
	{
		// The coordinates are converted by Sub.RtoM before the station lookup.
		int[] ai=Station.searchStIndex_myx(Sub.RtoM(y,x));
		return ai;
	}

	// 駅単位配列インデックス
	public int searchStationIndex()
	{
		int[] ai = null;
		ai=searchStationIndex(m_sdwa[CL_My],m_sdwa[CL_Mx]);
		// Only the first station found is returned, or -1 when there is none.
		return ai.Length==0?-1:ai[0];	// 1要素しか返さない
	}

//--financeChange-------------------------------------------------
	// 資産のデータスロットの値を変更するメソッド
	// long l:資金の変化量, byte se:販売管理費にかかるか(0以外)，byte tax:税額計算にかかる変化か
	public void addFund(long l,byte se,byte tax)
	{
		// For example, addFund(-20, TRUE, TRUE) lowers the fund by 20, adds 20 to the three
		// expense slots, and adds 20 to MAT_PURCHASE.
		if(se!=TUDef.FALSE)
			addSalesExpense(l);
		setFund(m_la[TUDef.MAT_FUND]+l);
		if(tax!=TUDef.FALSE){
			// Negative changes add their size to purchases; positive ones add to sales.
			if(l < 0)
				m_la[TUDef.MAT_PURCHASE] -= l;
			else
				m_la[TUDef.MAT_SALES]+=l;
			if(m_bCStatus != TUDef.FALSE)
				putStatus();						// 融資の状態更新
		}
	}
	//~~addSalesExpense~~
	// 日月年の配列の販売管理費に値を加算
	public void addSalesExpense(long l){
		// Negative amounts add their size to slots 6 through 8; positive amounts add to slots 0
		// through 2. Both are cast to int.
		if(l < 0)
		{
			m_sdwa[6] -= (int)l;
			m_sdwa[7] -= (int)l;
			m_sdwa[8] -= (int)l;
		}
		else
		{
			m_sdwa[0] += (int)l;
			m_sdwa[1] += (int)l;
			m_sdwa[2] += (int)l;
		}
	}

	//~~addLoss~~
	public void addLoss(long l)
	{
		// The amount is added as given, so callers pass a positive loss.
		m_la[TUDef.MAT_PURCHASE]+=l;
		if(m_bCStatus != TUDef.FALSE)
			putStatus();
	}

	//~~setFund~~
	public void setFund(long l)
	{
		m_la[TUDef.MAT_FUND]=l;
		// The overload with no arguments redraws the displayed amount.
		setFund();		// 金額表示を再描画
	}

//--getCapitalState-----------------------------------------------

	// 債務超過の度合い
	public int getEquityRatio()
	{
		int rat;
		// A non-negative fund always gives 100.
		if(m_la[TUDef.MAT_FUND] >= 0) {
			rat = 100;
		} else {
			long len = getAssets();									// 総資産額を取得
			if(len == 0) {
				rat = 0;
			} else {
				// For example, assets of 1000 and a fund of -300 give 70. Zero assets give 0 to
				// avoid dividing by zero.
				rat=(int)(((len+m_la[TUDef.MAT_FUND])*100)/len);
				// 自己資本比率[%] = 純資産/総資産*100=(総資産+総負債)*100/総資産
			}
		}
		return rat;
	}

	// 融資等の状態
	public int getCapitalState()
	{
		// Ratios of 40 and up give 0, 25 gives 1, and 0 gives 3. State 4 overrides when the debt
		// exceeds total assets.
		int i= 3-getEquityRatio()/10;
		if(i<0)
			i=0;
		if(getAssets()<-m_la[TUDef.MAT_FUND])
			i=4;
		return i;
	}
	
	//--putBalanceName-------------------------------------
	public void putBalanceName()
	{
		// Rows 4, 6, 8 and 10 are labelled by day or by month, and by period in any other setting.
		// Each label is padded with trailing spaces.
		if(m_sba[CS_PROFIT_OVER] == PO_DAY){
			TUWnd.setString(m_iWndFund,4, "前日利益           ");
			TUWnd.setString(m_iWndFund,6, "本日利益           ");
			TUWnd.setString(m_iWndFund,8, "本日収益           ");
			TUWnd.setString(m_iWndFund,10,"本日費用           ");
		}else if(m_sba[CS_PROFIT_OVER] == PO_MONTH){
			TUWnd.setString(m_iWndFund,4, "前月利益           ");
			TUWnd.setString(m_iWndFund,6, "今月利益           ");
			TUWnd.setString(m_iWndFund,8, "今月収益           ");
			TUWnd.setString(m_iWndFund,10,"今月費用           ");
		}else{
			TUWnd.setString(m_iWndFund,4, "前期利益           ");
			TUWnd.setString(m_iWndFund,6, "今期利益           ");
			TUWnd.setString(m_iWndFund,8, "今期収益           ");
			TUWnd.setString(m_iWndFund,10,"今期費用           ");
		}
	}
}
