/*
 * Keeps the map grid, per-block counters, land values and assets in step as tiles change, and
 * estimates costs for rail forms, buildings and demolition. It also switches the camera between
 * the 2D, quarter-view and 3D modes and lays out the function-button bar. A timer step drives
 * boot, resource loading and per-frame game updates. Most methods share state held in MainCanvas.
 * m_sba[5] holds the view mode, m_sqwCost holds the pending cost with -1 meaning "not possible",
 * m_swa[4]/m_swa[5] hold the cursor cell, and m_iFY/m_iFX with m_sdwa[13]/m_sdwa[14] hold the
 * start and end points of a drag.
 */
using System;
using nstu;
using jp.sytelio.free.stk;
using J_String = nsj.String;
using TUTexture = jp.sytelio.free.tugame.TUTexture;

partial class MainCanvas : CanvasEx {
    /// <summary>
    /// Replaces type f with t inside a rectangle of w rows by v columns. For example,
    /// (10,20,2,3,t,f) checks rows 10–11 and columns 20–22, which is six cells.
    /// </summary>
    public void setMapTyp(int my,int mx,int w,int v,int t,int f){
	for(int y=my;y<my+w;y++)
	    for(int x=mx;x<mx+v;x++)
		if(getMapTyp(y,x)==f){setMapTyp(y,x,t);}
    }
    public void setMapTyp(int y,int x,int t){
        // Cells outside the m_swa[0] by m_swa[1] map are ignored; the map array is stored row by
        // row.
        if(y<0||y>=m_swa[0]||x<0||x>=m_swa[1]){return;}
	int oldtyp=jp.sytelio.free.stk.MapBase.m_aTyp[y*m_swa[1]+x];
	// Block coordinates come from integer division by the block size.
	int by=y/Map.m_bms;
	int bx=x/Map.m_bms;
	// Removes the old tile's contribution before overwriting it, mirroring addBlockP. For example,
	// oldtyp 30 once added 3 HP, and 28-30-1 subtracts 3 again. This must run before the store
	// below, or block totals drift from the tiles.
	if(oldtyp>=28&&oldtyp<=39){Block.addHP(by,bx,28-oldtyp -1);}/*part*/
	if(oldtyp>=40&&oldtyp<=51){Block.addOP(by,bx,40-oldtyp -1);}/*part*/
	if(oldtyp==27)            {Block.addOP(by,bx,-5);}/*太陽光*/
	if(oldtyp==69)            {Block.addOP(by,bx,-2);}/*ガス火力*/
	jp.sytelio.free.stk.MapBase.m_aTyp[y*m_swa[1]+x]=(sbyte)t;

	// Adds the new tile's contribution, so block totals always reflect exactly one type per cell.
	addBlockP(by,bx,t);
	Put3D.deleteObject_myx(y,x);
    }

    public void setMapTyp(int my,int mx,int t,byte tanbo){//加工
	// A nonzero tanbo runs checkTanbo on the cell before the type is replaced.
	if(tanbo!=0){checkTanbo(my,mx);}
	setMapTyp(my,mx,t);
    }
    public void setMapTyp(int[] yx,int t,byte tanbo){
	// yx is a flat list of y,x pairs.
	for(int a=0;a<yx.Length;a+=2){setMapTyp(yx[a],yx[a+1],t,tanbo);}
    }
    public void setMapTyp(int[] yx,int t){
	for(int a=0;a<yx.Length;a+=2){setMapTyp(yx[a],yx[a+1],t);}
    }

    /// <summary>
    /// Types 28–39 add 1–12 HP and types 40–51 add 1–12 OP. Type 27 adds 5 OP and type 69 adds 2
    /// OP; any other type adds nothing.
    /// </summary>
    public void addBlockP(int by,int bx,int t){
	if(t>=28&&t<=39){Block.addHP(by,bx,t-28+1);}/*part*/
	if(t>=40&&t<=51){Block.addOP(by,bx,t-40+1);}/*part*/
	if(t==27)       {Block.addOP(by,bx, 5);}/*太陽光*/
	if(t==69)       {Block.addOP(by,bx, 2);}/*ガス火力*/
    }
    public void addMapVal_myx(int my,int mx,int a){
	setMapVal_myx(my,mx,getMapVal_myx(my,mx)+a);
    }
    public void addMapVal_byx(int by,int bx,int a){
	setMapVal_byx(by,bx,getMapVal_byx(by,bx)+a);
    }
    /// <summary>
    /// Land value is stored per block, so a cell coordinate is reduced to its block.
    /// </summary>
    public void setMapVal_myx(int my,int mx,int v){
	setMapVal_byx(my/Map.m_bms,mx/Map.m_bms,v);
    }
    /// <summary>
    /// A negative v changes nothing. For each cell in the block of type 2 or of a train type, the
    /// assets move by the difference between the old and new land value. A block holding three such
    /// cells therefore applies the difference three times. The old value is read before
    /// setLandValue, so the order matters.
    /// </summary>
    public void setMapVal_byx(int by,int bx,int v){
        if(by<0||by>=Sub.m_iBY||bx<0||bx>=Sub.m_iBX){return;}
	if(v>=0){
	    for(int a,y=by*Map.m_bms;y<by*Map.m_bms+Map.m_bms;y++)
		for(a=bx*Map.m_bms;a<bx*Map.m_bms+Map.m_bms;a++){
		    int typ=getMapTyp(y,a);
		    if(typ==2||Map.isTrain(typ)!=0){
			m_lAssetsL-=getLandValue_byx(by,bx);
			m_lAssetsL+=getLandValue(v);
		    }
		}
	    jp.sytelio.free.stk.BlockBase.setLandValue(by*Sub.m_iBX+bx,v);
	}
    }
    /// <summary>
    /// Sets bits into the stored value with OR and leaves the assets unchanged.
    /// </summary>
    public void setMapValBit_byx(int by,int bx,int v){
        if(by<0||by>=Sub.m_iBY||bx<0||bx>=Sub.m_iBX){return;}
        Block.orLandValue(by*Sub.m_iBX+bx,v);
    }

    /// <summary>
    /// The key packs the type into the top 8 bits and the colour into the low 24; for example, typ
    /// 2 and colour 0xFF0000 give 0x02FF0000. The key list and the texture array grow together, so
    /// index n matches in both.
    /// </summary>
    public void createTrainClr(int typ,int c){
	TUTexture[] t=null;
	int n=m_iaTrainClr.Length;
	m_iaTrainClr=TUJLib.aht(m_iaTrainClr,c|typ<<24);
	t=new TUTexture[n+1];
	for(int a=0;a<n;a++){t[a]=m_texTrain[a];}
	m_texTrain=t;
	m_texTrain[n]=TrainSpec.getTexture(typ,c);
    }
    public void setPrimitiveTrainClr(int typ,int c){
	int t=0;
	// When no key matches, t ends equal to the old length, which is exactly the index
	// createTrainClr fills.
	for(;t<m_iaTrainClr.Length;t++){if(m_iaTrainClr[t]==(c|typ<<24)){break;}}

	if(t==m_iaTrainClr.Length){createTrainClr(typ,c);}

	byte m;
	// View modes 3 and above pass m=1 to the texture setup.
	if(m_sba[5]>=3){m=1;}else{m=0;}
	TrainSpec.setTexture(typ,m_texTrain[t],m);
    }

    /// <summary>
    /// Charges m_sqwCost once for the whole path, then erases the cells from the last pair to the
    /// first.
    /// </summary>
    public void eraseRoad(int[] myx){
	addFund(-m_sqwCost,1,1);
	for(int a=myx.Length-2;a>=0;a-=2){eraseRoad_main(myx[a],myx[a+1]);}
    }
    /// <summary>
    /// The cell becomes type 3. Each neighbouring road is then rebuilt through createRoad_main so
    /// its shape accounts for the removed piece.
    /// </summary>
    public void eraseRoad_main(int my,int mx){
	setMapTyp(my,mx,3);/*空地*/

	RoadExtend.erase(my,mx);

	for(int a=0;a<4;a++){
	    int ny,nx;
	    ny=my+getVY4(a);
	    nx=mx+getVX4(a);
	    if(isRoad(ny,nx)!=0){createRoad_main(ny,nx,1);}
	}
    }

    public void eraseSignal(int z,int y,int x){
	Heisoku.eraseSignalAntennaHeisoku(z,y,x);
    }
    public void setSignal(int z,int y,int x){
	// A negative result means no signal was placed, so nothing is charged.
	int hs=Heisoku.addSignalAntennaHeisoku(z,y,x,3);
	if(hs<0){return;}

	Train.setRail(Traveler.setTrainNonPlacement_HS(hs));
	addFund(-1000,1,1);
    }
    /// <summary>
    /// Acts only for the train currently shown and only when the station index changes and is not
    /// negative.
    /// </summary>
    public void setTrainStateC(int ti,int fo){
        J_String s=null;
        if(ti!=m_iTrainIdx||m_iPutTrainStC==fo||fo<0){return;}

	m_bPutTrainStC=1;
	m_iPutTrainStC=fo;

	s=Station.getName(Form.m_st[fo]);
	TUWnd.setString(m_iWndTrainStateC,0,s);

	// y is in sixths of the font size. With fewer than 18 characters across, the window rises by
	// (m_sba[4]&3)*13 sixths. For example, with font size 12 and m_sba[4]&3 = 1, y = 19 and the
	// offset is 12*19/6 = 38 pixels.
	int y=6;
	if(getWidth()/getFontSize()<18){y+=(m_sba[4]&3)*13;}/*basecamp旗の分*/

	// Right-aligns the window, assuming each byte of the name takes half a font-size of width.
	TUWnd.m_iaX[m_iWndTrainStateC]=getWidth()-2-getFontSize()*s.getBytes().Length/2;
	TUWnd.m_iaY[m_iWndTrainStateC]=getHeight()-getFontSize()*y/6;
    }


    /// <summary>
    /// Looks for a rail id that reaches both the end point and the start point. It skips rails
    /// already in FoBuild, rails with a branch at either end and rails that already cross there.
    /// The first rail that passes sets the command rail, both heights and the cost.
    /// </summary>
    public void renewCostForm(byte yard){//入力と違う時・

	int[] from=null,k=null;
	int e_z,n_z;

	from=Rail.getAll_RYX(m_sdwa[13],m_sdwa[14]);
	if(from.Length==0){
	    //空っぽ
	    m_sqwCost=-1;
	    return;
	}

	k=Rail.getAll_RZYX(m_iFZ,m_iFY,m_iFX);


	for(int a=0;a<from.Length;a++){
	    for(int b=0;b<k.Length;b++){
		if(from[a]!=k[b]){continue;}


		n_z=Rail.getZ(from[a],m_sdwa[13],m_sdwa[14]);
		e_z=Rail.getZ(from[a],m_iFY,m_iFX);

		if(FoBuild.searchIndex_rail(from[a])>=0){continue;}
		//切り欠きに接続している
		if(Bunki.searchIndex(e_z,m_iFY,m_iFX)>=0||Bunki.searchIndex(n_z,m_sdwa[13],m_sdwa[14])>=0){continue;/*OK!*/}
		//入力先に来線が既にある
		if(Rail.getAll_CrossZYX(e_z,m_iFY,m_iFX,n_z,m_sdwa[13],m_sdwa[14])!=null){continue;}


		m_iCmdPrm=from[a];//使用する来線;
		m_iFZ=e_z;
		m_iNZ=n_z;
		// The cost is 100 per unit of length, and a yard divides it back to the bare length;
		// length 7 gives 700, or 7 for a yard.
		m_sqwCost=TUJLib.getLength(m_iFZ,m_iFY,m_iFX,m_sdwa[12],m_sdwa[13],m_sdwa[14])*100;
		if(yard>0){m_sqwCost/=100;}/*ヤードなら安くなるゾ*/
		return;
	    }
	}

	//入出力がちゃんと伸びてる接続してない
	m_sqwCost=-1;
    }
    /// <summary>
    /// Succeeds on the first rail id found at both the end point and the start point, at a fixed
    /// cost of 1000. Equal points or an empty lookup give -1.
    /// </summary>
    public void renewCostRForm(){
        int[] yp=null,to=null;

        //同じ所に作られない
        if(m_sdwa[13]==m_iFY&&m_sdwa[14]==m_iFX){
	    m_sqwCost=-1;
	    return;
	}

	//端子座標を求める
	yp=FoBuild.getAll_RYX(m_sdwa[13],m_sdwa[14]);
	if(yp==null){
	    m_sqwCost=-1;
	    return;
	}

	//入力の位置にすべての来線を取得する
	to=FoBuild.getAll_RYX(m_iFY,m_iFX);
	if(to==null){
	    m_sqwCost=-1;
	    return;
	}

	for(int a=0;a<yp.Length;a++){
	    for(int b=0;b<to.Length;b++){
		if(yp[a]==to[b]){
		    //つながった
		    m_iCmdPrm=yp[a];//使用する来線
		    m_sqwCost=1000;
		    m_iFZ=FoBuild.getZ(to[b],m_iFY,m_iFX);
		    m_iNZ=FoBuild.getZ(yp[a],m_sdwa[13],m_sdwa[14]);
		    return;
		}
	    }
	}

	//ちゃんと伸びてる接続してない
	m_sqwCost=-1;
	return;
    }

    /// <summary>
    /// Charges the estimate, builds at the cursor, then clears the cost.
    /// </summary>
    public void buildProp(){
	addFund(-m_sqwCost,1,1);
	constructBuilding(m_swa[4],m_swa[5],m_iIdx,0);
	m_sqwCost=0;
    }
    /// <summary>
    /// Charges the estimate, removes the building and leaves the cell as type 3.
    /// </summary>
    public void removeProp(){
	addFund(-m_sqwCost,1,1);
	Building.remove(m_swa[4],m_swa[5]);
	setMapTyp(m_swa[4],m_swa[5],3);
    }
    /// <summary>
    /// Recomputes only when the cursor has moved since the last call. A cost of 0 here marks a cell
    /// that cannot be built on. On land you do not own, the land price is added to the construction
    /// cost.
    /// </summary>
    public void renewCostBuildProp(){
	if(m_swa[4]==m_iNY&&m_swa[5]==m_iNX){return;}

	m_iNY=m_swa[4];
	m_iNX=m_swa[5];
	m_sqwCost=getConstructionCost(m_iIdx);
	if(Building.isOwner(m_swa[4],m_swa[5])!=0){
	    if(getMapTyp(m_swa[4],m_swa[5])!=2){m_sqwCost=0;}/*もう建てられない*/
	}else{
	    if(Map.isTrain(getMapTyp(m_swa[4],m_swa[5]))!=0){m_sqwCost=0;}/*駅＆留置線だったら上に建てられない*/
	    else{m_sqwCost+=getPrice(m_swa[4],m_swa[5]);}/*土地の値段を足す*/
	}

	setWndCost(m_sqwCost);
	m_bRepaint=1;
    }
    /// <summary>
    /// Land you do not own gives -1. Otherwise the cost is a tenth of the construction cost looked
    /// up by the tile's current type, so 5000 gives 500.
    /// </summary>
    public void renewCostRemoveProp(){/*建物＆施設解体*/
	if(m_swa[4]==m_iNY&&m_swa[5]==m_iNX){return;}

	m_iNY=m_swa[4];
	m_iNX=m_swa[5];
	if(Building.isOwner(m_swa[4],m_swa[5])==0){
	    m_sqwCost=-1;//自分のものでは無い
	}else{
	    m_sqwCost=getConstructionCost(getMapTyp(m_swa[4],m_swa[5]))/10;//建築費の1割
	}

	setWndCost(m_sqwCost);
	m_bRepaint=1;
    }
    /// <summary>
    /// Opens the yes/no window with the first entry selected.
    /// </summary>
    public void startWndYesNo(){
	m_bYesNo=1;
	TUWnd2.m_ia2Pos[m_iWndYesNo]=0;
	m_iYesNoY=0;
	TUWnd.swapTextColor(m_iWndYesNo,0);
    }

    /// <summary>
    /// Walks all 2401 slots, 0 to 2400, and frees only the lists that exist. It then replaces the
    /// draw list with an empty array of the same size.
    /// </summary>
    public void clearDisplayList(){
	for(int a=2400;a>=0;a--){
	    if(m_uiaGroundP_DL[a]!=0){
		TUOGL._glDeleteLists((int)m_uiaGroundP_DL[a]);
		m_uiaGroundP_DL[a]=0;
	    }
	}

	Building.clearDL();

	m_uiDrawDL=null;
	m_uiDrawDL=new uint[2401];
    }

    /// <summary>
    /// Mode 0; the cursor cell is scaled by m_swa[6] into m_sdwa[15]/m_sdwa[16].
    /// </summary>
    public void to2DH(){
	m_sba[5]=0;
	m_sdwa[15]=m_swa[6]*m_swa[4];
	m_sdwa[16]=m_swa[6]*m_swa[5];
    }
    /// <summary>
    /// Mode 1; like mode 0, but also copies the scaled cursor into the end point
    /// m_sdwa[13]/m_sdwa[14].
    /// </summary>
    public void to2D(){
	m_sba[5]=1;
	m_sdwa[15]=m_swa[6]*m_swa[4];
	m_sdwa[13]=m_sdwa[15];
	m_sdwa[16]=m_swa[6]*m_swa[5];
	m_sdwa[14]=m_sdwa[16];
    }
    /// <summary>
    /// Rebuilds only when the requested normal setting differs from the current one. Ground ids and
    /// display lists are dropped so cached geometry is regenerated.
    /// </summary>
    public void setNormal(byte nor){
	if(nor==0){
	    if(m_bBuNorNow!=0){setPrimitiveBuilding(0);clearGroundID();clearDisplayList();/*法線*/}
	}else{
	    if(m_bBuNorNow==0){setPrimitiveBuilding(1);clearGroundID();clearDisplayList();/*法線*/}
	}
    }
    public unsafe void toQV2(){
	// Waits in 1 ms steps until painting finishes, so the mode never changes mid-draw.
	while(m_bPaint!=0){try{Module1.Sleep(1);}catch(Exception e){}}	//描画中は終わるまで保留

	// Quarter view 2 draws without normals and uses a fixed elevation of 8050.
	setNormal(0);
	m_sba[5]=2;

	m_iVA=8050;

	Module1.wglMakeCurrent(Activity.s_gl.m_hDC,Module1.g_hRC);	//描画だ
    }
    /// <summary>
    /// Quarter view 3 is the same as mode 2 but draws with normals.
    /// </summary>
    public unsafe void toQV3(){
	while(m_bPaint!=0){try{Module1.Sleep(1);}catch(Exception e){}}	//描画中は終わるまで保留

	m_sba[5]=3;

	m_iVA=8050;
	setNormal(1);

	Module1.wglMakeCurrent(Activity.s_gl.m_hDC,Module1.g_hRC);	//描画だ
    }
    public unsafe void to3D(){
	while(m_bPaint!=0){try{Module1.Sleep(1);}catch(Exception e){}}	//描画中は終わるまで保留

	m_sba[5]=4;

	// Scales the elevation by 4/3; for example, 8050 becomes 10733.
	m_iVA=(m_iVA<<2)/3;	//仰角再計算

	setNormal(1);

	if(m_bBuNorNow==0){setPrimitiveBuilding(1);}

	Module1.wglMakeCurrent(Activity.s_gl.m_hDC,Module1.g_hRC);	//描画だ
    }
    /// <summary>
    /// A typ of 0 is treated as 1, and the heading is (typ-1)*180, so typ 2 faces 180. The camera
    /// values are set after to3D so they override its elevation.
    /// </summary>
    public void startTrainView(int typ){
	if(typ==0){typ=1;}
	m_bTrainLock=1;

	m_iTrainView=typ;

	m_sba[5]|=8;

	to3D();

	m_iVA=9000;
	m_iVV=24;
	m_iVH=0;
	m_iVR=(typ-1)*180;
    }

    public void startTravelerView(){
	m_bTravelerLock=1;
	m_bTravelerView=1;
	m_sba[5]|=8;

	to3D();

	m_iVA=9000;
	m_iVV=12;
	m_iVH=0;
	m_iVR=0;
    }

    public void startCarView(){
	m_bCarLock=1;
	m_carView=Car.get(m_iIdx);
	m_sba[5]|=8;

	to3D();

	m_iVA=9000;
	m_iVV=11;
	m_iVH=0;
	m_iVR=0;
    }

    /// <summary>
    /// The first branches leave an active follow view and then fall through to the mode cycle
    /// 0→1→2→3→4→0. Once the cycle is back in mode 4 with a lock still set, the next call resumes
    /// the locked view instead. For example, a train view of 2 is stored as -2 and later restarted
    /// as startTrainView(2).
    /// </summary>
    public void change3D(){
	if(m_iTrainView>0){m_iTrainView=-m_iTrainView;}
	else if(m_bTravelerView!=0){m_bTravelerView=0;}
  	else if(m_carView!=null){m_carView=null;}
	else if(m_bTrainLock!=0 && m_sba[5]==4){startTrainView(-m_iTrainView);m_bRepaint=1;return;}
	else if(m_bTravelerLock!=0 && m_sba[5]==4){startTravelerView();m_bRepaint=1;return;}
  	else if(m_bCarLock!=0 && m_sba[5]==4){startCarView();m_bRepaint=1;return;}

	if(m_sba[5]==0){to2D();}
	else if(m_sba[5]==1){toQV2();}
	else if(m_sba[5]==2){toQV3();}
	else if(m_sba[5]==3){to3D();}
	else{to2DH();}
	m_bRepaint=1;
    }

    /// <summary>
    /// Returns the rail ids that appear in both endpoint lists, or an empty array if either lookup
    /// is null.
    /// </summary>
    public int[] getAllRail_FR(){
	int[] f,t,a=new int[0];
	f=t=null;

	f=Rail.getAll_StartEnd(m_iFY,m_iFX);
	t=Rail.getAll_StartEnd(m_sdwa[13],m_sdwa[14]);
	if(t!=null&&f!=null){
	    for(int y=0;y<f.Length;y++){
	        int n=f[y];
		for(int x=0;x<t.Length;x++){
		    if(n==t[x]){a=TUJLib.aht(a,n);}
		}
	    }
	}

	return a;
    }
    /// <summary>
    /// Each rail found is followed in the result by its crossing list.
    /// </summary>
    public int[] getRailListM(int y,int x,byte be){
        int[] rm=null,a=null;

	rm=Rail.getAllM(y,x,be);
	int rl=0;
	if(rm!=null){rl=rm.Length;}

	a=new int[0];
        for(int b=0;b<rl;b++){
	    a=TUJLib.aht(a,rm[b]);
	    a=TUJLib.arrayadd(a,Rail.getCrossM(rm[b],y,x));
	}
	return a;
    }
    public int[] getRailListM(byte be){
	int[] a=getRailListM(m_swa[4],m_swa[5],be);
	return a;
    }
    /// <summary>
    /// When re is set, it visits every cell of the rectangle from the start point to the cursor,
    /// both ends included. From (2,3) to (4,3), that is rows 2–4 of column 3. The gathered list is
    /// then passed through eraseRepeatN with 5.
    /// </summary>
    public int[] getRailListM(byte be,byte re){
	int[] a=null;

	if(re==0){a=getRailListM(be);}
	else{
	    for(int y=m_iFY;;y+=getSign(m_swa[4]-m_iFY)){
		for(int x=m_iFX;;x+=getSign(m_swa[5]-m_iFX)){
		    a=TUJLib.arrayadd(a,getRailListM(y,x,be));
		    if(x==m_swa[5]){break;}
		}
		if(y==m_swa[4]){break;}
	    }

	    a=TUJLib.eraseRepeatN(a,5);
	}
	return a;
    }

    public int[] getRailListH(int y,int x,byte be){
	int[] k=getRailListR_main(Rail.getAllH(y,x,be));
	return k;
    }
    public int[] getRailListH(byte be){
	int[] rr=getRailListH(m_sdwa[13],m_sdwa[14],be);
	return rr;
    }
    public int[] getRailListR(int fy,int fx,int ty,int tx,byte be){
	int[] rr=getRailListR_main(Rail.getAllR(fy,fx,ty,tx,be));
	return rr;
    }
    public int[] getRailListR(int y,int x,byte be){
	int[] rr=getRailListR_main(Rail.getAllR(y,x,be));
	return rr;
    }
    public int[] getRailListR(byte be){
	int[] rr=getRailListR(m_sdwa[13],m_sdwa[14],be);
	return rr;
    }
    public int[] getRailListRA(byte be){/*着駅までのルート*/
	int[] rr=getRailListR(m_iFY,m_iFX,m_sdwa[13],m_sdwa[14],be);
	return rr;
    }
    /// <summary>
    /// Each rail expands to five ints: id, from-y, from-x, to-y and to-x. A null input returns
    /// null.
    /// </summary>
    public int[] getRailListR_main(int[] ra){
	int[] rr=null;

	if(ra==null){return null;}

	rr=new int[0];
	for(int a=0;a<ra.Length;a++){
	    rr=TUJLib.aht(rr,ra[a]);
	    rr=TUJLib.aht(rr,Rail.m_iFY[ra[a]]);
	    rr=TUJLib.aht(rr,Rail.m_iFX[ra[a]]);
	    rr=TUJLib.aht(rr,Rail.m_iTY[ra[a]]);
	    rr=TUJLib.aht(rr,Rail.m_iTX[ra[a]]);
	}
	return rr;
    }

    /// <summary>
    /// Prefers end k[1], then k[2], whichever has a connection 1; otherwise it uses k[0]. Bit 0 of
    /// the window position chooses which connection sets the arrow direction.
    /// </summary>
    public void setArrowPoint(){
        int i=0;int[] k=null;

        m_sdwa[13]=Bunki.m_y[m_iIdx];
        m_sdwa[14]=Bunki.m_x[m_iIdx];

        k=Rail.searchRailEnd(Bunki.m_z[m_iIdx],m_sdwa[13],m_sdwa[14]);
	if(Rail.getConnect(k[1],1)>=0){i=1;}
	else if(Rail.getConnect(k[2],1)>=0){i=2;}

	int rt=Rail.getConnect(k[i],TUWnd2.m_ia2Pos[m_iWndBunkiDia]&1);

	m_iArrowY=Rail.getVectorY(rt);
	m_iArrowX=Rail.getVectorX(rt);
        m_iArrowR=-1;
    }

    /// <summary>
    /// Entries are pairs of (kind+1, index). For example, (3,17) opens station 17 through case 2.
    /// </summary>
    public void execChoiceWnd(int n){
	int idx=m_iaChoiceWnd[n*2+1];
	int y=m_iaChoiceWnd[n*2];

    	y--;
    	switch(y){
    	case 0:/*列車情報switch列車*/
    	    m_iTrainIdx=idx;
    	    m_iaTrainPassenger=null;
    	    m_bTrainCmd=1;
	    m_bCursorM=0;
    	    putTrainPrm();
    	    break;
    	case 1:
    	    m_iIdx=idx;
    	    renewDiaPos();
    	    setWndFormDia();
    	    m_bFormCmd=1;
	    m_bCursorM=0;
	    m_iDiaPF=-1;m_iDiaPS=1;m_bDiaC=0;
	    m_iWndForm_p=m_iWndFormState;
    	    break;
    	case 2:/*駅情報*/
    	    m_iIdx=idx;
    	    m_bStation=1;
	    m_bCursorM=0;
	    m_iWndStation_p=m_iWndStationWait;
	    TUWnd2.startCmd(m_iWndStationCmd);
    	    break;
    	case 3:/*分岐ダイア*/
    	    m_iIdx=idx;
    	    renewDiaPos();
    	    setWndBunkiDia();
    	    m_bBunkiCmd=1;
	    m_bCursorM=0;
	    m_iDiaPF=-1;m_iDiaPS=1;m_bDiaC=0;
    	    break;
	case 4:/*旅人状況表示*/
	    m_iIdx=idx;
	    m_bTravelerCmd=1;
	    m_bCursorM=0;
	    putTravelerPrm();
	    break;
	case 5:/*車の行動パターン表示*/
	    m_iIdx=idx;
	    m_bCarCmd=1;
	    m_bCursorM=0;
	    putCarPrm();
	    break;
	}
    }

    /// <summary>
    /// Uses two rows when the screen is taller than 4:3. At 800x600 the sides are equal (2400 vs
    /// 2400), so there is one row.
    /// </summary>
    public int getFuncLines(){
	int lines;

	if(getHeight()*4>getWidth()*3){lines=2;}else{lines=1;}

	return lines;
    }
    public int getFuncHeight(){
	int h=m_fontS.getHeight()*3/2;
        return h;
    }
    public int getFuncWidth(){
	// Twelve buttons per row on one row, or six per row on two, so each button is width/12 or
	// width/6.
	int w=getWidth()/(12/getFuncLines());
	return w;
    }
    public int getFuncY(){
	int y=getHeight()-getFuncHeight()*getFuncLines();
	return y;
    }
    public void wm_size(){
        Console.WriteLine("●wm_size ST "+getWidth()+" "+getHeight());

        initFont();
        TUWnd2._wm_size(getHeight(),getWidth(),getFontSize());

	// Each row gets p buttons, starting at button a*p; the height is then set for all 12.
	int l=getFuncLines();
	int p=12/l;
	for(int a=0;a<l;a++){
	    TUBtnMgr.setWidth(a*p,getFuncWidth(),p);
	    TUBtnMgr.setX(a*p,0,p,getFuncWidth());
	    TUBtnMgr.setY(a*p,getFuncY()+getFuncHeight()*a,p);
	}
	TUBtnMgr.setHeight(0,getFuncHeight(),12);

	if(m_bTrain!=0){createTrainList();m_bRepaint=1;}
    }

    /// <summary>
    /// Steps v forward through 0–7, wrapping around, to the next set bit of d. With d having bits 2
    /// and 5, v=2 gives 5 and v=5 gives 2.
    /// </summary>
    public int nextVector(int d,int v){
	do{
	    if(++v==8){v=0;}
	}while(((1<<v)&d)==0);
	return v;
    }

    /// <summary>
    /// Fixes the mesh, map and timetable sizes for a new scenario and moves to state 18.
    /// </summary>
    public void startScenario(int st){
	m_sba[6]=(sbyte)st;
	m_iState=18;

	TUWnd2.endCmd(m_iWndTitleHajime);

	setMeshSize(100);
	setMapSize(256,512);
	setDiaUnit(10);
	m_bLoad=0;

	m_bRepaint=1;
    }

    public void createChoiceWnd(int y,int x){
	m_iaChoiceWnd=null;
	// Any existing choice window is erased before the new one is added.
	if(m_iWndChoice!=0){TUWnd2.erase(m_iWndChoice);}

	m_iWndChoice=TUWnd2.add(y,x,8204,8204,0);
	TUWnd2.m_iaF[m_iWndChoice]=16777215;
    }
    public void callNextFrame(int cnt){
	// The count is scaled by Sub.pow_2f of m_sba[3]-1.
	nextFrame((int)((float)cnt*Sub.pow_2f(m_sba[3]-1)),0);
    }
    public void setDiaLines(int v){
	m_sba[25]=(sbyte)v;
	Sub.s_sbDiaLines=(sbyte)v;
	renewBlockSize(0);
    }
    /// <summary>
    /// Pops the window opened by the matching startCmdWnd, so calls must pair in stack order.
    /// </summary>
    public void endCmdWnd(){
	TUWnd2.endCmd(m_vWnd.last());
	m_vWnd.pop();
	m_bRepaint=1;
    }
    public void startCmdWnd(int w){
	TUWnd2.startCmd(w);
	m_vWnd.push(w);
	m_bRepaint=1;
    }
    public ListViewEx createListView(string[] sa,int start,int pos){
	ListViewEx l=m_app.createListView(sa,getDJFont(),start,pos);
	return l;
    }
    public void terminate(){
	m_app.terminate();
    }
    public void changeTransparent(sbyte typ){
	// XOR toggles just the bits given in typ.
	m_sba[27]^=typ;
	m_bRepaint=1;
    }

    /// <summary>
    /// Returns the wait before the next tick. States 0 and 1 run boot and resource loading, and
    /// state 2 and later run the game frame.
    /// </summary>
    public override int wm_timer(){
	if(m_sba[5]>1 && m_iPut3DCreate>0 && m_bWaitingPaint==0){
	    int c;
	    // The batch is clamped between 1 and 16 by the value from m_iPut3DCreate-64. For example,
	    // 70 gives 6, 200 gives 16 and 50 gives 1. The first value of c is overwritten.
	    int c0=m_iPut3DCreate-64;
	    c=16; if(c>c0){c=c0;}

	    int c1;
	    int c2=m_iPut3DCreate-64;
	    c1=16; if(c1>c2){c1=c2;}
	    if(1>c1){c=1;}else{c=c1;}

	    Put3D.create(c);

	    m_bRepaint=1;
	}

	int w;
	if(m_b2IME==1){//IME
	    scanKey(1);
	    if(CanvasEx.m_sbaKey[4]==0){m_b2IME=2;J_String s=new J_String(m_sIME);imeOn(s,0,1);}
	    w=50;
	}else if(m_b2IME==2){w=50;}
	else if(m_iState==0){/*黒い画面*/
	    try{if(boot()!=0){m_iState=1;}
		w=50;
	    }catch(nsj.IOException e){terminate();w=50;}
	}else if(m_iState<2){
	    if(m_bRepaint!=0){m_bRepaint=0;callPaint();}

	    if(m_iState==1){
		if(loadResource()!=0){m_iState=2;m_bRepaint=1;}
	    }
	    w=50;
	}else{
	    // Setting the key state to 2 makes the close request run once per press.
	    if(CanvasEx.m_sbaKey[9]==1){CanvasEx.m_sbaKey[9]=2;if(wm_destroy()!=0){terminate();}}
	    if(m_bRenewPutArea!=0 && renewPutArea()==0){w=50;}
	    else if(m_bWaitingPaint!=0){w=50;}
	    else{
		if(m_b3DView!=0){
		    if(TUBase.m_iMouseL==-1){TUBase.m_iMouseL=0;m_i3DView=m_swa3DView[(m_sdwa[13]/m_swa[6])*jp.sytelio.free.stk.MapBase.m_mx+(m_sdwa[14]/m_swa[6])]-1;}
		    if(TUBase.m_iMouseL==1){
			TUBase.m_iMouseL=2;
		    }
		    if(TUBase.m_iMouseR==-1){//右クリック
			TUBase.m_iMouseR=0;

			if(m_sba[5]==3){m_sba[5]=4;m_bCursorMap=0;}
			else{m_sba[5]=3;m_swa[3]=247;m_bCursorMap=1;}
		    }
		    // Each wheel step resizes blocks by m_swa[2]/8+1; for example, m_swa[2]=40 gives steps
		    // of 6.
		    while(m_iMouseWheel>0 && Module1.GetKeyState(16)>=0){m_iMouseWheel--;renewBlockSize(-(m_swa[2]/8+1));m_bRepaint=1;}
		    while(m_iMouseWheel<0 && Module1.GetKeyState(16)>=0){m_iMouseWheel++;renewBlockSize(m_swa[2]/8+1);m_bRepaint=1;}
		}


		if(m_bWM_TIMER!=0){w=16;}
		else{/*60フレームズスピード*/
		    int n;
		    int now=getFrameTMS();
		    // d counts frame-clock units since the last frame; 0 means no new frame is due yet.
		    int d=(int)(getTMSFrame(now)-getTMSFrame(m_iFrame));

		    if(d==0){w=50;}
		    else{
			int f=getCountFrame(now-m_iFrame);
			m_iFrame=now;

			m_bWM_TIMER=1;

			m_iWaitPassenger-=d;
			// d is capped at 3000 so that a long pause cannot jump far ahead, and n is a third of
			// it, so d=90 gives n=30.
			if(d>3000){d=3000;}
                        n=d/3;

                        if(m_iMsgWait>0){m_iMsgWait-=n;if(m_iMsgWait<=0){m_iMsgWait=0;/*終わり*/m_bRepaint=1;}}
                        if(m_iAccountWait>0){
                            m_iAccountWait-=n;
			    if(m_sba[3]==getMaxSpeed()){m_iAccountWait=0;}
                            if(m_iAccountWait<=0){
                                // The account display alternates: an expired wait hides it, or
                                // else shows it for another 20000.
                                if(m_bAccount!=0){m_bAccount=0;m_bCStatus=0;}else{m_bAccount=1;m_iAccountWait=20000;}
                                m_bRepaint=1;
                            }
                        }

			w=wm_timer_main(n,f);

		    }
		}
	    }
	}
	return w;
    }

    /// <summary>
    /// Sizes are copied out after Map.extend, and Sub is initialised before Block because the block
    /// count uses Sub.m_iBY*Sub.m_iBX.
    /// </summary>
    public void extendMap(int w,int v){
	Map.extend(w,v);

	m_swa[0]=(short)jp.sytelio.free.stk.MapBase.m_my;
	Sub.s_iMY=m_swa[0];
	m_swa[1]=(short)jp.sytelio.free.stk.MapBase.m_mx;
	Sub.s_iMX=m_swa[1];

	Sub.init(m_swa[0],m_swa[1],m_swa[6],m_sba[17]);
	Block.init(Sub.m_iBY*Sub.m_iBX);
	RoadCross.init();
    }

    //次のインターバルを計算する
    public int getNextWait(){
        // Time is tripled so that frame math stays in integers. The result is the distance to the
        // start of the next frame, in those tripled units.
        long nt=Module1.timeGetTime()*3L;
        int sms=getFrameTMS(nt)+1;
        return (int)(getTMSFrame(sms)-nt);
    }
    /// <summary>
    /// Converts tripled time to a frame number at m_sba[22] frames per 3000 units; with 60 frames,
    /// 1000 ms (3000 units) is frame 60.
    /// </summary>
    public int getFrameTMS(long tms){return (int)((tms*m_sba[22])/3000);}
    public int getFrameTMS(){return getFrameTMS((long)(Module1.timeGetTime()*3));}
}
