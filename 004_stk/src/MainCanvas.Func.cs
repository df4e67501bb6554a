using System;
using nstu;
using dratanix;
using jp.sytelio.free.stk;
using J_String = nsj.String;

/// <summary>
/// The jobs of the functions menu: the game saved to and loaded from DoJa storage as the MTP
/// segments setSaveAry lists, the file dialog, and the imports of stations (CSV), rail (DXF) and
/// terrain (XML).
/// </summary>
internal unsafe partial class MainCanvas : CanvasEx
{
  /// <summary>The save file in DoJa storage (Storage/ in the data folder).</summary>
  public const string SAVE_FILE = "STK5K8.sav";

  public Folder getSaveFolder() {
    return StorageDevice.getInstance("").getFolder(DoJaStorageService.getAccessToken(0, DoJaStorageService.SHARE_APPLICATION));
  }

  /// <summary>
  /// One segment: a name, its array (an empty one for null) and the type, which is the element
  /// size (TUDef.SB_INC_A / SW_INC_A would mark a compressed one; mergeMap reads the segments
  /// as they are, so none is).
  /// </summary>
  public MTP getMTP(string n, sbyte[] v) { MTP m = new MTP(); m.m_sName = n; m.sb = v ?? new sbyte[0]; m.m_typ = TUDef.SB_SIZE; return m; }
  public MTP getMTP(string n, short[] v) { MTP m = new MTP(); m.m_sName = n; m.sw = v ?? new short[0]; m.m_typ = TUDef.SW_SIZE; return m; }
  public MTP getMTP(string n, int[] v) { MTP m = new MTP(); m.m_sName = n; m.sdw = v ?? new int[0]; m.m_typ = TUDef.SDW_SIZE; return m; }
  public MTP getMTP(string n, long[] v) { MTP m = new MTP(); m.m_sName = n; m.sqw = v ?? new long[0]; m.m_typ = TUDef.SQW_SIZE; return m; }

  /// <summary>
  /// The game as the MTP segments, in setSaveAry's slot order, under the names mergeMap looks
  /// for. The map's slots hold the copies Map.compress made.
  /// </summary>
  public MTP[] getSaveAry() {
    int n = Building.size();
    sbyte[] bt = new sbyte[n], ba = new sbyte[n];
    short[] by = new short[n], bx = new short[n];
    for (int i = 0; i < n; i++) {
      Building b = Building.obj[i];
      bt[i] = b == null ? (sbyte)-1 : b.m_type;
      by[i] = b == null ? (short)0 : b.m_my;
      bx[i] = b == null ? (short)0 : b.m_mx;
      ba[i] = b == null ? (sbyte)0 : b.m_an3;
    }
    return new MTP[] {
      getMTP("m_sba.bin", m_sba), getMTP("m_swa.bin", m_swa), getMTP("m_sdwa.bin", m_sdwa), getMTP("m_la.bin", m_la),
      getMTP("Map-m_aTyC.bin", Map.m_aTyC), getMTP("Map-m_aSLC.bin", Map.m_aSLC),
      getMTP("Block-m_sbC.bin", Block.m_sbC), getMTP("Block-m_swC.bin", Block.m_swC), getMTP("Block-m_swLVC.bin", Block.m_swLVC),
      getMTP("BuyTrainClr.bin", BuyTrainClr),
      getMTP("Bunki-m_sbaDia.bin", Bunki.m_sbaDia), getMTP("Bunki-m_z.bin", Bunki.m_z), getMTP("Bunki-m_y.bin", Bunki.m_y),
      getMTP("Bunki-m_x.bin", Bunki.m_x), getMTP("Bunki-m_my.bin", Bunki.m_my), getMTP("Bunki-m_mx.bin", Bunki.m_mx),
      getMTP("Station-m_my.bin", Station.m_y), getMTP("Station-m_mx.bin", Station.m_x), getMTP("Station-m_PDH.bin", Station.m_PDH),
      getMTP("Station-m_PDO.bin", Station.m_PDO), getMTP("Station-m_PLM.bin", Station.m_PLM), getMTP("Station-m_PTM.bin", Station.m_PTM),
      getMTP("Station-m_sName.bin", Station.m_sName),
      getMTP("Train-m_n.bin", Train.m_n), getMTP("Train-m_rc.bin", Train.getAry_rc()), getMTP("Train-m_rs.bin", Train.getAry_rs()),
      getMTP("Train-m_re.bin", Train.m_re), getMTP("Train-m_NF.bin", Train.m_NF), getMTP("Train-m_NP.bin", Train.m_NP),
      getMTP("Train-m_di.bin", Train.m_di), getMTP("Train-m_SP.bin", Train.m_SP), getMTP("Train-m_ac.bin", Train.m_ac),
      getMTP("Train-m_lLastMS.bin", Train.m_lLastMS), getMTP("Train-m_Typ.bin", Train.m_Typ), getMTP("Train-m_Clr.bin", Train.m_Clr),
      getMTP("Train-m_Signal.bin", Train.m_Signal), getMTP("Train-m_IncomeD.bin", Train.m_IncomeD),
      getMTP("Train-m_IncomeM.bin", Train.m_IncomeM), getMTP("Train-m_IncomeY.bin", Train.m_IncomeY),
      getMTP("Train-m_DiaIdx.bin", Train.m_DiaIdx), getMTP("Train-m_aDiaFo.bin", Train.m_aDiaFo),
      getMTP("Train-m_aDiaAr.bin", Train.m_aDiaAr), getMTP("Train-m_aDiaLe.bin", Train.m_aDiaLe), getMTP("Train-m_sName.bin", Train.m_sName),
      getMTP("Train_rs-m_ac.bin", Train_rs.m_ac), getMTP("Train_rs-m_ari.bin", Train_rs.m_ari), getMTP("Train_rs-m_arp.bin", Train_rs.m_arp),
      getMTP("Train_rs-m_gym.bin", Train_rs.m_gym), getMTP("Train_rs-m_az.bin", Train_rs.m_az), getMTP("Train_rs-m_ay.bin", Train_rs.m_ay),
      getMTP("Train_rs-m_ax.bin", Train_rs.m_ax),
      getMTP("Rail-m_typ.bin", Rail.m_typ), getMTP("Rail-m_spd.bin", Rail.m_spd), getMTP("Rail-m_iFZ.bin", Rail.m_iFZ),
      getMTP("Rail-m_iFY.bin", Rail.m_iFY), getMTP("Rail-m_iFX.bin", Rail.m_iFX), getMTP("Rail-m_iTZ.bin", Rail.m_iTZ),
      getMTP("Rail-m_iTY.bin", Rail.m_iTY), getMTP("Rail-m_iTX.bin", Rail.m_iTX), getMTP("Rail-m_iHS.bin", Rail.m_iHS),
      getMTP("Rail-m_iSS.bin", Rail.m_iSS), getMTP("Rail-m_iSE.bin", Rail.m_iSE), getMTP("Rail-m_iRL.bin", Rail.m_iRL),
      getMTP("Form-m_st.bin", Form.m_st), getMTP("Form-m_no.bin", Form.m_no), getMTP("Form-m_DD.bin", Form.m_DD),
      getMTP("FoBuild-m_typ.bin", FoBuild.m_typ), getMTP("FoBuild-m_fo.bin", FoBuild.m_fo), getMTP("FoBuild-m_ri.bin", FoBuild.m_ri),
      getMTP("FoBuild-m_fz.bin", FoBuild.m_fz), getMTP("FoBuild-m_fy.bin", FoBuild.m_fy), getMTP("FoBuild-m_fx.bin", FoBuild.m_fx),
      getMTP("FoBuild-m_tz.bin", FoBuild.m_tz), getMTP("FoBuild-m_ty.bin", FoBuild.m_ty), getMTP("FoBuild-m_tx.bin", FoBuild.m_tx),
      getMTP("FoBuild-m_gym.bin", FoBuild.m_gym),
      getMTP("StBuild-m_st.bin", StBuild.getAry_st()), getMTP("StBuild-m_my.bin", StBuild.getAry_my()),
      getMTP("StBuild-m_mx.bin", StBuild.getAry_mx()), getMTP("StBuild-m_gym.bin", StBuild.getAry_gym()),
      getMTP("Property-m_bi.bin", Property.m_bi),
      getMTP("Building-m_type.bin", bt), getMTP("Building-m_my.bin", by), getMTP("Building-m_mx.bin", bx),
      getMTP("Building-m_an3.bin", ba), getMTP("Building-m_id.bin", Building.m_id),
      getMTP("Heisoku-m_ti.bin", Heisoku.m_ti),
      getMTP("Antenna-m_t.bin", Antenna.m_t), getMTP("Antenna-m_z.bin", Antenna.m_z), getMTP("Antenna-m_y.bin", Antenna.m_y),
      getMTP("Antenna-m_x.bin", Antenna.m_x),
      getMTP("Signal-m_st.bin", Signal.m_st),
      getMTP("Road-m_sb.bin", RoadExtend.m_sb), getMTP("Road-m_my.bin", RoadExtend.m_my), getMTP("Road-m_mx.bin", RoadExtend.m_mx),
      getMTP("Road-m_vy.bin", RoadExtend.m_vy), getMTP("Road-m_vx.bin", RoadExtend.m_vx),
      getMTP("Traveler-m_swDI.bin", Traveler.getAry_DI()), getMTP("Traveler-m_sbDTI.bin", Traveler.getAry_DTI()),
      getMTP("Traveler-m_sbTRI.bin", Traveler.getAry_TRI()), getMTP("Traveler-m_sdwFT.bin", Traveler.getAry_FT()),
      getMTP("Traveler-m_swNP.bin", Traveler.getAry_NP()),
      getMTP("Destination-m_swaP.bin", Destination.m_swaP), getMTP("Destination-m_swaC.bin", Destination.m_swaC),
      getMTP("Transfer-m_typ.bin", Transfer.m_typ), getMTP("Transfer-m_swaP.bin", Transfer.m_swaP),
      getMTP("Transfer-m_swaC.bin", Transfer.m_swaC),
      getMTP("Route-m_sw.bin", Route.m_sw),
      getMTP("Crossing-m_my.bin", Crossing.m_my), getMTP("Crossing-m_mx.bin", Crossing.m_mx),
      getMTP("Crossing-m_aNI.bin", Crossing.m_aNI), getMTP("Crossing-m_aNT.bin", Crossing.m_aNT),
      getMTP("Car-m_swDI.bin", Car.getAry_DI()), getMTP("Car-m_sbDTI.bin", Car.getAry_DTI()), getMTP("Car-m_sbTRI.bin", Car.getAry_TRI()),
      getMTP("Car-m_swNP.bin", Car.getAry_NP()), getMTP("Car-m_fy.bin", Car.getAry_fy()), getMTP("Car-m_fx.bin", Car.getAry_fx()),
      getMTP("Car-m_ty.bin", Car.getAry_ty()), getMTP("Car-m_tx.bin", Car.getAry_tx()), getMTP("Car-m_SP.bin", Car.getAry_SP()),
      getMTP("Car-m_RP.bin", Car.getAry_RP()),
    };
  }

  /// <summary>
  /// Reads the save written by saveGameSTK5K8 and goes on from it: the map of the saved size,
  /// setSaveAry, the map and blocks expanded, loadGameProcess, then startGame_main2 (the asset
  /// totals, state 20) as for a new game. A save that is missing, cut short or whose work arrays
  /// are not the canvas's sizes is refused (0) before anything of the running game changes.
  /// </summary>
  public byte loadGameSTK5K8() {
    MTP[] mtpa = getSaveAry();
    int i;
    // SPRead reads the array types that are set, so each slot gets an empty one of its type.
    for (i = 0; i < mtpa.Length; i++) {
      MTP m = mtpa[i];
      if (m.sb != null) m.sb = new sbyte[0];
      if (m.sw != null) m.sw = new short[0];
      if (m.sdw != null) m.sdw = new int[0];
      if (m.sqw != null) m.sqw = new long[0];
    }
    FileEntity fe = getSaveFolder().getFile(SAVE_FILE).open(File.MODE_READ_ONLY);
    try {
      FileDataInput fdi = fe.openDataInput();
      for (i = 0; i < mtpa.Length; i++) {
        if (SPRead(fdi, mtpa[i]) == 0) {
          return 0;
        }
      }
    } catch (Exception e) {
      return 0;
    } finally {
      fe.close();
    }
    if (mtpa[0].sb.Length != m_sba.Length || mtpa[1].sw.Length != m_swa.Length || mtpa[2].sdw.Length != m_sdwa.Length || mtpa[3].sqw.Length != m_la.Length) {
      return 0;
    }
    setMeshSize(mtpa[1].sw[MAG]);
    setMapSize(mtpa[1].sw[MAP_PIX_Y], mtpa[1].sw[MAP_PIX_X]);
    setSaveAry(mtpa);
    // setSaveAry put new work arrays in place; Sub reads them under its own names.
    Sub.create(m_sba, m_swa, m_sdwa, m_la);
    Map.decompress();
    Block.restore();
    loadGameProcess();
    // putDT only records the loaded date, charging no day or month that the running game was on.
    m_iBeforeHour = m_iBeforeDay = m_iBeforeMonth = m_iBeforeYear = 0;
    // The imports of a new game's setup are not run again over the loaded world.
    m_sXML.op_Assign("");
    startGame_main2();
    return 1;
  }

  /// <summary>
  /// The file dialog: fn (a buffer of size bytes) gives the first name and takes the chosen one;
  /// filter is GetOpenFileName's list of description and pattern pairs, each ended by 0, the
  /// list by an empty string. 1 when a file was chosen, 0 when cancelled.
  /// </summary>
  public static int openFile(sbyte* fn, sbyte* filter, int size, int f, int m) {
    System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
    string s = "";
    while (filter != null && *filter != 0) {
      string d = new string(filter);
      while (*filter++ != 0) { }
      string p = new string(filter);
      s += (s.Length == 0 ? "" : "|") + d + "|" + (p.Length == 0 ? d : p);
      if (*filter == 0) break;
      while (*filter++ != 0) { }
    }
    ofd.Filter = s;
    ofd.FileName = new string(fn);
    // the game's window owns the dialog and has the keys again after it (hwndOwner on Windows)
    System.Windows.Forms.Form o = System.Windows.Forms.Control.FromHandle((IntPtr)Activity.s_hWnd) as System.Windows.Forms.Form;
    System.Windows.Forms.DialogResult r = ofd.ShowDialog(o);
    o.Focus();
    // the keys held as it opened (the Return that chose the row) were released in the dialog
    System.Array.Clear(Activity.m_sbaKey, 0, Activity.m_sbaKey.Length);
    if (r != System.Windows.Forms.DialogResult.OK) {
      return 0;
    }
    byte[] b = System.Text.Encoding.Default.GetBytes(ofd.FileName);
    if (b.Length >= size) {
      return 0;
    }
    for (int i = 0; i < b.Length; i++) {
      fn[i] = (sbyte)b[i];
    }
    fn[b.Length] = 0;
    return 1;
  }

  /// <summary>The lines of a text file, one byte to a char (a missing file throws nsj.IOException).</summary>
  public string[] readLines(sbyte* fn) {
    nsj.FileInputStream fis = new nsj.FileInputStream(fn);
    System.IO.MemoryStream ms = new System.IO.MemoryStream();
    fis.m_s.CopyTo(ms);
    fis.close();
    return System.Text.Encoding.GetEncoding(28591).GetString(ms.ToArray()).Replace("\r", "").Split('\n');
  }

  public static double parseDouble(string s) {
    double d;
    return double.TryParse(s.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : double.NaN;
  }

  /// <summary>
  /// Stations from CSV: one a line, "y,x" in metres from the map's south-west corner (north and
  /// east), read by CSVtoArray; each becomes a station building on its cell, joining a station
  /// next to it. A line with fewer than two numbers is skipped.
  /// </summary>
  public void loadStation(sbyte* fn) {
    string[] sa = readLines(fn);
    for (int i = 0; i < sa.Length; i++) {
      sbyte[] b = new sbyte[sa[i].Length + 1];
      for (int j = 0; j < sa[i].Length; j++) {
        b[j] = (sbyte)sa[i][j];
      }
      int[] a;
      fixed (sbyte* p = b) {
        a = CSVtoArray(p);
      }
      if (a == null || a.Length < 2) {
        continue;
      }
      constructStation(0, a[0] / m_swa[MAG], a[1] / m_swa[MAG], 0);
    }
  }

  /// <summary>
  /// Rail from DXF: each LINE entity (group codes 10/20 start X/Y, 11/21 end X/Y, in metres
  /// from the map's south-west corner) becomes a ground rail at the speed chosen for building.
  /// A line with a coordinate that is not a number, or an end off the map, is skipped.
  /// </summary>
  public void loadRail(sbyte* fn) {
    string[] sa = readLines(fn);
    double[] d = null;
    for (int i = 0; i + 1 < sa.Length; i += 2) {
      string c = sa[i].Trim(), v = sa[i + 1].Trim();
      if (c == "0") {
        addRailDXF(d);
        d = (v == "LINE") ? new double[] { double.NaN, double.NaN, double.NaN, double.NaN } : null;
      } else if (d != null) {
        // d: from y, from x, to y, to x
        int k = c == "20" ? 0 : c == "10" ? 1 : c == "21" ? 2 : c == "11" ? 3 : -1;
        if (k >= 0) {
          d[k] = parseDouble(v);
        }
      }
    }
    addRailDXF(d);
  }

  public void addRailDXF(double[] d) {
    if (d == null || double.IsNaN(d[0] + d[1] + d[2] + d[3])) {
      return;
    }
    int fy = (int)d[0], fx = (int)d[1], ty = (int)d[2], tx = (int)d[3];
    int fz = (int)Map.getZ_RYX(fy, fx), tz = (int)Map.getZ_RYX(ty, tx);
    // getZ_RYX gives -99999 off the map.
    if (fz == -99999 || tz == -99999 || (fy == ty && fx == tx)) {
      return;
    }
    constructRail(0, m_iRailSpd, fz, fy, fx, tz, ty, tx);
  }

  /// <summary>
  /// Terrain from XML, as the elevation grid of a digital elevation model in GML: the grid's
  /// last point "x y" in &lt;gml:high&gt;, then in &lt;gml:tupleList&gt; one "kind,height" a line
  /// (height in metres), row by row from the north-west corner. Each point is the height of one
  /// map corner, from the south-west corner; points beyond the map are left out. A height that is
  /// not a number leaves its corner as it was. f is not used.
  /// </summary>
  public void loadTopogr(sbyte* fn, int f) {
    string[] sa = readLines(fn);
    int w = 0, h = 0, n = -1;
    for (int i = 0; i < sa.Length; i++) {
      string s = sa[i];
      if (n < 0) {
        int k = s.IndexOf("<gml:high>");
        if (k >= 0) {
          string[] g = s.Substring(k + 10).Split('<')[0].Trim().Split(' ');
          w = (int)parseDouble(g[0]) + 1;
          h = (int)parseDouble(g[g.Length - 1]) + 1;
        }
        if (s.IndexOf("<gml:tupleList>") >= 0) {
          n = 0;
        }
        continue;
      }
      if (s.IndexOf("</gml:tupleList>") >= 0 || w <= 0) {
        break;
      }
      double v = parseDouble(s.Substring(s.LastIndexOf(',') + 1));
      int my = h - 1 - n / w, mx = n % w;
      if (!double.IsNaN(v) && my >= 0 && my <= Sub.s_iMY && mx <= Sub.s_iMX) {
        Map.setSLv(my, mx, (short)Math.Round(v));
      }
      n++;
    }
    renewMap();
  }

  //--the functions menu---------------------------------------------

  /// <summary>The file the functions menu chose for a heightmap, a merge or a sketch.</summary>
  public readonly J_String m_sFile = new J_String();
  /// <summary>The row (m_iCFuncAskR) of window m_iCFuncAskW asked yes or no, and the file's window shown with it (0: none).</summary>
  public int m_iCFuncAskW, m_iCFuncAskR, m_iCFuncFileW;

  /// <summary>
  /// The functions menu (m_iWndCFunc, opened from the command menu), called by execCmd every
  /// frame while it is open (m_bCFunc): the yes/no asked, else the window on top of m_vWnd. A
  /// row opens its window (m_iWndCFC*, its flag m_bCFC* set), or does its job: save, load and
  /// the merge of a saved map, the imports of a file chosen by the file dialog, the map's size,
  /// and the display options, which the display window (表示) toggles and the others choose.
  /// Esc closes a window; from the functions menu it goes back to the command menu.
  /// </summary>
  public void execCFunc(int ms) {
    if (m_bYesNo != 0) {
      int a = checkYesNoKey(0, 0);
      if (a != 0) {
        if (m_iCFuncFileW != 0) {
          m_vWnd.pop();
          m_iCFuncFileW = 0;
        }
        if (a == 1) {
          execCFuncYes(m_iCFuncAskW, m_iCFuncAskR);
        }
        m_bRepaint = 1;
      }
      return;
    }
    int w = m_vWnd.last();
    int r = checkWndKey(w);
    if (r == 0) {
      return;
    }
    if (r < 0) {
      endCmdWnd();
      setCFuncWndFlag(w, 0);
      return;
    }
    int n = 0;
    if (w == m_iWndCFunc) {
      n = new int[] { m_iWndCFCLoad, m_iWndCFCSave, m_iWndCFCPut, m_iWndCFCBalance, m_iWndCFCScreen, m_iWndCFCFont, m_iWndCFCGrid, m_iWndCFCCursor, m_iWndCFCEtc }[r - 1];
    } else if (w == m_iWndCFCLoad) {
      if (r == 1) {
        askCFunc(w, r, 0);
      } else if (r == 2) {
        n = m_iWndCFCMapExt;
      } else if (r == 3) {
        askCFuncFile(w, r, m_sCSV, m_iWndCFCCSV, "CSV", "*.csv");
      } else {
        askCFuncFile(w, r, m_sDXF, m_iWndCFCDXF, "DXF", "*.dxf");
      }
    } else if (w == m_iWndCFCSave) {
      askCFunc(w, r, 0);
    } else if (w == m_iWndCFCInit) {
      // the window is the yes/no itself
      if (r == 1) {
        execCFuncYes(w, r);
      } else {
        endCFuncWnd();
      }
    } else if (w == m_iWndCFCPut) {
      // the display options turn on and off; the window stays open
      if (r == 4) {
        m_bPutDateTime = (byte)(1 - m_bPutDateTime);
      } else {
        // station names, their waiting travelers, train numbers, rail colour by speed, by train
        int i = new int[] { 9, 13, 7, 0, 14, 12 }[r - 1];
        m_sba[i] = (sbyte)(m_sba[i] != 0 ? 0 : 1);
      }
    } else if (w == m_iWndCFCBalance) {
      m_sba[CS_PROFIT_OVER] = (sbyte)(r - 1);
      setFund();
      endCFuncWnd();
    } else if (w == m_iWndCFCScreen) {
      if (r == 1) to2DH(); else if (r == 2) to2D(); else if (r == 3) toQV2(); else if (r == 4) toQV3(); else to3D();
      endCFuncWnd();
    } else if (w == m_iWndCFCFont) {
      m_sba[16] = (sbyte)(r - 1);
      // the windows are laid out again in the font's size
      wm_size();
      endCFuncWnd();
    } else if (w == m_iWndCFCGrid) {
      if (r == 3) {
        m_bRailGrid = (byte)(1 - m_bRailGrid);
      } else {
        m_sba[11] = (sbyte)(r - 1);
      }
      endCFuncWnd();
    } else if (w == m_iWndCFCCursor) {
      // the cursor with its coordinates (0), or the mesh cursor alone (2)
      m_iPutChar = (r - 1) * 2;
      endCFuncWnd();
    } else if (w == m_iWndCFCEtc) {
      n = new int[] { m_iWndCFCGround, m_iWndCFCInit, m_iWndCFCRRate, m_iWndCFCSketch, m_iWndCFCMapSize }[r - 1];
    } else if (w == m_iWndCFCGround) {
      if (r == 1) {
        n = m_iWndCFCBMP;
      } else {
        askCFuncFile(w, r, m_sXML, m_iWndCFCXML, "XML", "*.xml");
      }
    } else if (w == m_iWndCFCBMP) {
      askCFuncFile(w, r, m_sFile, r == 1 ? m_iWndCFCB8 : m_iWndCFCB16, "BMP", "*.bmp");
    } else if (w == m_iWndCFCRRate) {
      // the trains' labels show their passengers, coloured by the load
      m_sba[8] = (sbyte)(r - 1);
      endCFuncWnd();
    } else if (w == m_iWndCFCSketch) {
      if (r == 1) {
        m_bPutSketch = 0;
        m_bPutSBMP = m_bPutSXMLR = m_bPutSXMLW = 0;
        endCFuncWnd();
      } else if (chooseFile(m_sFile, 0, r == 2 ? "BMP" : "XML", r == 2 ? "*.bmp" : "*.xml") != 0) {
        execCFuncYes(w, r);
      }
    } else if (w == m_iWndCFCMapSize) {
      // the rows' sizes: 256x256, 256x512, 512x512, 512x1024, 1024x1024
      int dy = (256 << ((r - 1) / 2)) - m_swa[MAP_PIX_Y], dx = (256 << (r / 2)) - m_swa[MAP_PIX_X];
      if (dy < 0 || dx < 0 || dy + dx == 0) {
        putMsg(new J_String("地図を小さくはできません"), 3000);
      } else {
        askCFunc(w, r, 0);
      }
    } else if (w == m_iWndCFCMapExt) {
      // the saved map is joined above (上へ) or to the right (右へ) of this one
      if (chooseFile(m_sFile, 0, "SAV", "*.sav") != 0) {
        execCFuncYes(w, r);
      }
    }
    if (n != 0) {
      startCmdWnd(n);
      setCFuncWndFlag(n, 1);
    }
    m_bRepaint = 1;
  }

  /// <summary>The window on top (a choice made) closes, back to the window it came from.</summary>
  public void endCFuncWnd() {
    int w = m_vWnd.last();
    endCmdWnd();
    setCFuncWndFlag(w, 0);
  }

  /// <summary>Row r of window w asks yes or no, under the file's window f (0: none).</summary>
  public void askCFunc(int w, int r, int f) {
    m_iCFuncAskW = w;
    m_iCFuncAskR = r;
    m_iCFuncFileW = f;
    if (f != 0) {
      m_vWnd.push(f);
    }
    startWndYesNo();
  }

  /// <summary>A file chosen through the file dialog into s, shown in window f, then yes or no.</summary>
  public void askCFuncFile(int w, int r, J_String s, int f, string d, string p) {
    if (chooseFile(s, f, d, p) != 0) {
      askCFunc(w, r, f);
    }
  }

  /// <summary>
  /// The file dialog (openFile) for files of pattern p (described by d), starting at s: the
  /// chosen name goes into s and, shown by its name, into window f's value (text 1; 0: none).
  /// 0 when cancelled.
  /// </summary>
  public byte chooseFile(J_String s, int f, string d, string p) {
    sbyte[] fn = new sbyte[260];
    sbyte[] sa = s.getBytes();
    for (int i = 0; i < sa.Length && sa[i] != 0 && i < fn.Length - 1; i++) {
      fn[i] = sa[i];
    }
    string t = d + "\0" + p + "\0\0";
    sbyte[] ft = new sbyte[t.Length + 1];
    for (int i = 0; i < t.Length; i++) {
      ft[i] = (sbyte)t[i];
    }
    fixed (sbyte* pf = fn, pt = ft) {
      if (openFile(pf, pt) == 0) {
        return 0;
      }
      s.op_Assign(pf);
    }
    if (f != 0) {
      string n = System.IO.Path.GetFileName(s._toString());
      TUWnd.setString(f, 1, new J_String(n.Length > 28 ? n.Substring(0, 28) : n));
    }
    return 1;
  }

  /// <summary>
  /// Yes to row r of window w: the job is done, a message tells how it went, and the window of
  /// the choice closes. A load that is refused keeps the running game; one that is done closes
  /// the menus and play goes on from the save (state 20, as for a new game).
  /// </summary>
  public void execCFuncYes(int w, int r) {
    J_String m = null;
    try {
      if (w == m_iWndCFCLoad && r == 1) {
        if (loadGameSTK5K8() == 0) {
          putMsg(new J_String("セーブデータがありません"), 3000);
          return;
        }
        while (m_vWnd.m_v.Count > 0) {
          setCFuncWndFlag(m_vWnd.last(), 0);
          endCmdWnd();
        }
        m_bCmd = 0;
        m_bCursorM = 1;
        putMsg(new J_String("ロードしました"), 3000);
        return;
      } else if (w == m_iWndCFCLoad) {
        if (r == 3) loadStation(m_sCSV._toCP()); else loadRail(m_sDXF._toCP());
        Rail.renewPutList();
      } else if (w == m_iWndCFCSave) {
        saveGameSTK5K8();
        m = new J_String("セーブしました");
      } else if (w == m_iWndCFCInit) {
        // the 3D's ground and buildings are built again
        clearGroundID();
        clearDisplayList();
      } else if (w == m_iWndCFCGround) {
        loadTopogr(m_sXML._toCP(), 0);
      } else if (w == m_iWndCFCBMP) {
        if (r == 1) loadBMP8(m_sFile._toCP()); else loadBMP16(m_sFile._toCP());
      } else if (w == m_iWndCFCSketch && r == 2) {
        nsj.InputStream f = new nsj.FileInputStream(m_sFile._toCP());
        TUBMP b = new TUBMP(f);
        f.close();
        if (m_hBMP != null) {
          Module1.DeleteObject(m_hBMP);
        }
        m_hBMP = (HBITMAP__*)Module1.LoadImageA(null, m_sFile._toString(), 0, 0, 0, 0x10);
        m_iBMPHeight = b.getHeight();
        m_iBMPWidth = b.getWidth();
        m_bPutSBMP = (byte)(m_hBMP != null ? 1 : 0);
        m_bPutSketch = 1;
      } else if (w == m_iWndCFCSketch) {
        int[] a = loadSketch(m_sFile._toCP());
        if (r == 3) {
          m_iaSketchR = a;
          m_bPutSXMLR = 1;
        } else {
          m_iaSketchW = a;
          m_bPutSXMLW = 1;
        }
        m_bPutSketch = 1;
      } else if (w == m_iWndCFCMapSize) {
        extendMap((256 << ((r - 1) / 2)) - m_swa[MAP_PIX_Y], (256 << (r / 2)) - m_swa[MAP_PIX_X]);
        loadGameProcess();
      } else if (w == m_iWndCFCMapExt) {
        mergeMap(r == 1 ? 1 : 0, m_sFile._toCP());
        loadGameProcess();
      }
    } catch (Exception e) {
      putMsg(new J_String(w == m_iWndCFCSave ? "セーブできません" : "読み込めません"), 3000);
    }
    if (m != null) {
      putMsg(m, 3000);
    }
    endCFuncWnd();
    m_bRepaint = 1;
  }

  /// <summary>The flag that marks window w of the functions menu open.</summary>
  public void setCFuncWndFlag(int w, int b) {
    byte c = (byte)b;
    if (w == m_iWndCFunc) m_bCFunc = b;
    else if (w == m_iWndCFCLoad) m_bCFCLoad = b;
    else if (w == m_iWndCFCSave) m_bCFCSave = b;
    else if (w == m_iWndCFCPut) m_bCFCPut = b;
    else if (w == m_iWndCFCBalance) m_bCFCBalance = b;
    else if (w == m_iWndCFCScreen) m_bCFCScreen = b;
    else if (w == m_iWndCFCFont) m_bCFCFont = b;
    else if (w == m_iWndCFCGrid) m_bCFCGrid = b;
    else if (w == m_iWndCFCCursor) m_bCFCCursor = b;
    else if (w == m_iWndCFCEtc) m_bCFCEtc = b;
    else if (w == m_iWndCFCGround) m_bCFCGround = c;
    else if (w == m_iWndCFCInit) m_bCFCInit = c;
    else if (w == m_iWndCFCRRate) m_bCFCRRate = c;
    else if (w == m_iWndCFCSketch) m_bCFCSketch = c;
    else if (w == m_iWndCFCBMP) m_bCFCBMP = c;
    else if (w == m_iWndCFCMapSize) m_bCFCMapSize = c;
    else if (w == m_iWndCFCMapExt) m_bCFCMapExt = c;
    else if (w == m_iWndCmd) m_bCmd = b;
  }

  /// <summary>
  /// The lines of a sketch from XML: each &lt;gml:posList&gt; holds points "y x" (metres from the
  /// map's south-west corner, as the other imports), and each two points after each other make
  /// a line, as from-y, from-x, to-y, to-x (the form putMap draws).
  /// </summary>
  public int[] loadSketch(sbyte* fn) {
    string s = string.Join(" ", readLines(fn));
    System.Collections.Generic.List<int> l = new System.Collections.Generic.List<int>();
    int k = 0;
    while ((k = s.IndexOf("<gml:posList", k)) >= 0) {
      k = s.IndexOf('>', k) + 1;
      int e = s.IndexOf("</gml:posList>", k);
      if (k <= 0 || e < 0) {
        break;
      }
      string[] p = s.Substring(k, e - k).Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i + 3 < p.Length; i += 2) {
        l.Add((int)parseDouble(p[i]));
        l.Add((int)parseDouble(p[i + 1]));
        l.Add((int)parseDouble(p[i + 2]));
        l.Add((int)parseDouble(p[i + 3]));
      }
      k = e;
    }
    return l.ToArray();
  }
}
