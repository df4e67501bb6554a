/*
 * Loads a saved map from fn and appends it beside the current one: to the right when d is 0,
 * otherwise below. Each block of tables is read from one stream in sequence, so the order of the
 * read calls must match the file. Each table's loaded records go after the records it already has.
 * Cell coordinates are shifted by (y, x) and int coordinates by (j0, k0). Indices into other
 * tables are shifted by those tables' sizes before the merge. Whether that base comes from a live
 * size() or from a saved variable depends on whether the target table has already grown, so the
 * block order also keeps those indices right.
 */
using nstu;
using jp.sytelio.free.stk;
internal partial class MainCanvas : CanvasEx
{
    /// <summary>
    /// Nothing is undone on failure: if a read throws partway, the tables merged by earlier blocks
    /// keep their new records and later blocks are never applied.
    /// </summary>
    public unsafe void mergeMap(int d, sbyte* fn)
    {
        int i;

        nsj.DataInputStream f = new nsj.DataInputStream(new nsj.FileInputStream(fn));

        // swa is the loaded map's own size: the cell loops below use swa[0] as its row count and
        // swa[1] as its column count.
        short[] swa = nstu.TUJLib.TUFile_readSWORD(f, "m_swa.bin");
        int x, y;
        // x and y are the cell offset of the loaded map's top-left cell in the merged map.
        if (d == 0)
        {
            y = 0;
            // m_swa[1] is read before extendMap runs, so x is the width before growing; with an
            // old width of 64 the loaded map's first column lands at column 64.
            x = m_swa[1];
            extendMap(0, swa[1]);
        }
        else
        {
            // Same for a merge below: y is the row count before extendMap, so the loaded rows
            // follow the existing ones.
            y = m_swa[0];
            x = 0;
            extendMap(swa[0], 0);
        }

        int j;
        sbyte[] m_aTyC;

        // Cell types arrive compressed, one byte per cell, row-major with swa[1] bytes per row;
        // loaded cell (i, j) is written to (y+i, x+j).
        m_aTyC = TUJLib.decompressSB(nstu.TUJLib.TUFile_readSBYTE(f, "Map-m_aTyC.bin"));
        for (i = 0; i < swa[0]; i++)
        {
            for (j = 0; j < swa[1]; j++)
            {
                jp.sytelio.free.stk.MapBase.setTyp(y + i, x + j, m_aTyC[i * swa[1] + j]);
            }
        }

        int k;
        short[] m_aSLC;

        // Slope levels sit on cell corners, so this grid is (swa[0]+1) by (swa[1]+1) with a row
        // stride of swa[1]+1; for a 2x3 map, corner (1,2) is element 1*4+2 = 6. The loaded map's
        // first corner line lands on the existing last corner line at the seam and overwrites it.
        m_aSLC = TUJLib.decompressSW(nstu.TUJLib.TUFile_readSWORD(f, "Map-m_aSLC.bin"));
        for (j = 0; j <= swa[0]; j++)
        {
            for (k = 0; k <= swa[1]; k++)
            {
                Map.setSLv(y + j, x + k, m_aSLC[j * (swa[1] + 1) + k]);
            }
        }
        
        // Each corner on the seam line is reset to the integer average of its neighbours on the
        // old side and on the loaded side; e.g. 10 and 15 give 25/2 = 12, with the fraction
        // dropped.
        if (d == 0)
        {
            // This loop covers corner rows 0 to m_swa[0] at column x, reading columns x-1 and x+1.
            for (j = 0; j <= m_swa[0]; j++)
            {
                Map.setSLv(j, x, (short)((Map.getSLv(j, x - 1) + Map.getSLv(j, x + 1)) / 2));
            }
        }
        else
        {
            // This loop covers corner columns 0 to m_swa[1] on row y, reading rows y-1 and y+1.
            for (k = 0; k <= m_swa[1]; k++)
            {
                Map.setSLv(y, k, (short)((Map.getSLv(y - 1, k) + Map.getSLv(y + 1, k)) / 2));
            }
        }
        
        // The offset for int coordinates is the cell offset times m_swa[6]; e.g. y = 64 with
        // m_swa[6] = 16 gives j0 = 1024. Short cell fields such as m_my/m_mx take y and x instead.
        int j0 = y * m_swa[6];
        int k0 = x * m_swa[6];

        int n;
        // These bases hold table sizes from before their appends, so later blocks can still rebase
        // into tables that have already grown: n1 Station, n5 Train, nd Rail, r0 Form, nu
        // Destination.
        int n1, n5, nd, r0, nu;

        {
            sbyte[] m_sbaDia;
            short[] m_z;
            int[] m_y;
            int[] m_x;
            short[] m_my;
            short[] m_mx;

            m_sbaDia = nstu.TUJLib.TUFile_readSBYTE(f, "Bunki-m_sbaDia.bin");
            m_z = nstu.TUJLib.TUFile_readSWORD(f, "Bunki-m_z.bin");
            m_y = nstu.TUJLib.TUFile_readSDWORD(f, "Bunki-m_y.bin");
            m_x = nstu.TUJLib.TUFile_readSDWORD(f, "Bunki-m_x.bin");
            m_my = nstu.TUJLib.TUFile_readSWORD(f, "Bunki-m_my.bin");
            m_mx = nstu.TUJLib.TUFile_readSWORD(f, "Bunki-m_mx.bin");
            // Each block below saves the current size, resizes to hold the loaded count, and
            // writes loaded record j at base + j.
            int n0 = Bunki.size();
            n = m_z.Length;
            Bunki.resize(n0 + n);
            // Each record carries diac bytes of m_sbaDia, stored as one diac-wide row per record.
            int diac = Sub.getDiaCount();
            for (j = 0; j < n; j++)
            {
                int i0 = n0 + j;
                for (i = 0; i < diac; i++)
                {
                    Bunki.m_sbaDia[i0 * diac + i] = m_sbaDia[j * diac + i];
                }
                Bunki.m_z[i0] = m_z[j];
                // Int coordinates take the scaled offsets j0/k0, and the short cell fields below
                // take y/x.
                Bunki.m_y[i0] = m_y[j] + j0;
                Bunki.m_x[i0] = m_x[j] + k0;
                Bunki.m_my[i0] = (short)(m_my[j] + y);
                Bunki.m_mx[i0] = (short)(m_mx[j] + x);
            }
        }

        {
            int m;
            short[] m_my;
            short[] m_mx;
            int[] m_PDH;
            int[] m_PDO;
            int[] m_PLM;
            int[] m_PTM;
            sbyte[] m_sName;

            m_my = nstu.TUJLib.TUFile_readSWORD(f, "Station-m_my.bin");
            m_mx = nstu.TUJLib.TUFile_readSWORD(f, "Station-m_mx.bin");
            m_PDH = nstu.TUJLib.TUFile_readSDWORD(f, "Station-m_PDH.bin");
            m_PDO = nstu.TUJLib.TUFile_readSDWORD(f, "Station-m_PDO.bin");
            m_PLM = nstu.TUJLib.TUFile_readSDWORD(f, "Station-m_PLM.bin");
            m_PTM = nstu.TUJLib.TUFile_readSDWORD(f, "Station-m_PTM.bin");
            m_sName = nstu.TUJLib.TUFile_readSBYTE(f, "Station-m_sName.bin");

            n1 = Station.size();
            // Each station name fills a fixed 18-byte slot, copied byte for byte without decoding.
            int n4 = 18;

            n = m_my.Length;
            Station.resize(n1 + n);
            for (m = 0; m < n; m++)
            {
                int i1 = n1 + m;
                Station.m_y[i1] = (short)(m_my[m] + y);
                Station.m_x[i1] = (short)(m_mx[m] + x);
                Station.m_PDH[i1] = m_PDH[m];
                Station.m_PDO[i1] = m_PDO[m];
                Station.m_PLM[i1] = m_PLM[m];
                Station.m_PTM[i1] = m_PTM[m];
                for (i = 0; i < n4; i++)
                {
                    Station.m_sName[i1 * n4 + i] = m_sName[m * n4 + i];
                }
            }
        }

        /// 列車
        {
            short[] m_n;
            sbyte[] m_rc;
            short[] m_rs;
            short[] m_re;
            short[] m_NF;
            int[] m_NP;
            short[] m_di;
            int[] m_SP;
            sbyte[] m_ac;
            long[] m_lLastMS;
            sbyte[] m_Typ;
            int[] m_Clr;
            sbyte[] m_Signal;
            long[] m_IncomeD;
            long[] m_IncomeM;
            long[] m_IncomeY;
            short[] m_DiaIdx;
            short[] m_aDiaFo;
            int[] m_aDiaAr;
            int[] m_aDiaLe;
            sbyte[] m_sName;

            m_n = nstu.TUJLib.TUFile_readSWORD(f, "Train-m_n.bin");
            m_rc = nstu.TUJLib.TUFile_readSBYTE(f, "Train-m_rc.bin");
            m_rs = nstu.TUJLib.TUFile_readSWORD(f, "Train-m_rs.bin");
            m_re = nstu.TUJLib.TUFile_readSWORD(f, "Train-m_re.bin");
            m_NF = nstu.TUJLib.TUFile_readSWORD(f, "Train-m_NF.bin");
            m_NP = nstu.TUJLib.TUFile_readSDWORD(f, "Train-m_NP.bin");
            m_di = nstu.TUJLib.TUFile_readSWORD(f, "Train-m_di.bin");
            m_SP = nstu.TUJLib.TUFile_readSDWORD(f, "Train-m_SP.bin");
            m_ac = nstu.TUJLib.TUFile_readSBYTE(f, "Train-m_ac.bin");
            m_lLastMS = nstu.TUJLib.TUFile_readSQWORD(f, "Train-m_lLastMS.bin");
            m_Typ = nstu.TUJLib.TUFile_readSBYTE(f, "Train-m_Typ.bin");
            m_Clr = nstu.TUJLib.TUFile_readSDWORD(f, "Train-m_Clr.bin");
            m_Signal = nstu.TUJLib.TUFile_readSBYTE(f, "Train-m_Signal.bin");
            m_IncomeD = nstu.TUJLib.TUFile_readSQWORD(f, "Train-m_IncomeD.bin");
            m_IncomeM = nstu.TUJLib.TUFile_readSQWORD(f, "Train-m_IncomeM.bin");
            m_IncomeY = nstu.TUJLib.TUFile_readSQWORD(f, "Train-m_IncomeY.bin");
            m_DiaIdx = nstu.TUJLib.TUFile_readSWORD(f, "Train-m_DiaIdx.bin");
            m_aDiaFo = nstu.TUJLib.TUFile_readSWORD(f, "Train-m_aDiaFo.bin");
            m_aDiaAr = nstu.TUJLib.TUFile_readSDWORD(f, "Train-m_aDiaAr.bin");
            m_aDiaLe = nstu.TUJLib.TUFile_readSDWORD(f, "Train-m_aDiaLe.bin");
            m_sName = nstu.TUJLib.TUFile_readSBYTE(f, "Train-m_sName.bin");

            n5 = Train.size();
            int n9 = 18;

            n = m_n.Length;
            Train.resize(n5 + n);
            // Loaded train numbers are moved past the largest existing one so they do not repeat;
            // with a largest of 41, loaded numbers 0 and 1 become 42 and 43.
            int n7 = Train.getMaxNo() + 1;
            // n is reused here as the loop index; its earlier value was only the count passed to
            // resize.
            for (n = 0; n < m_n.Length; n++)
            {
                int i3 = n5 + n;
                // Each slot gets a new Train object holding m_rc and m_rs, while the other fields
                // live in the class-wide arrays indexed by i3.
                Train.obj[i3] = new Train();
                Train.obj[i3].m_rc = m_rc[n];
                // The Train_rs block comes later, so Train_rs.size() is still the base that block
                // will append at, and m_rs/m_re point at the loaded Train_rs records.
                Train.obj[i3].m_rs = (short)(m_rs[n] + Train_rs.size());
                Train.m_n[i3] = (short)(m_n[n] + n7);
                Train.m_re[i3] = (short)(m_re[n] + Train_rs.size());
                Train.m_NF[i3] = m_NF[n];
                Train.m_NP[i3] = m_NP[n];
                Train.m_di[i3] = m_di[n];
                Train.m_SP[i3] = m_SP[n];
                Train.m_ac[i3] = m_ac[n];
                Train.m_lLastMS[i3] = m_lLastMS[n];
                Train.m_Typ[i3] = m_Typ[n];
                Train.m_Clr[i3] = m_Clr[n];
                Train.m_Signal[i3] = m_Signal[n];
                Train.m_IncomeD[i3] = m_IncomeD[n];
                Train.m_IncomeM[i3] = m_IncomeM[n];
                Train.m_IncomeY[i3] = m_IncomeY[n];
                Train.m_DiaIdx[i3] = m_DiaIdx[n];
                int i7;
                // Each train has m_diamax entries per schedule array. Form indices add
                // Form.size(), which is still the pre-merge count because the Form block runs
                // later.
                for (i7 = 0; i7 < Train.m_diamax; i7++)
                {
                    Train.m_aDiaFo[i3 * Train.m_diamax + i7] = (short)(m_aDiaFo[n * Train.m_diamax + i7] + Form.size());
                    Train.m_aDiaAr[i3 * Train.m_diamax + i7] = m_aDiaAr[n * Train.m_diamax + i7];
                    Train.m_aDiaLe[i3 * Train.m_diamax + i7] = m_aDiaLe[n * Train.m_diamax + i7];
                }
                // Train names are fixed 18-byte slots, like station names.
                for (i7 = 0; i7 < n9; i7++)
                {
                    Train.m_sName[i3 * n9 + i7] = m_sName[n * n9 + i7];
                }
            }
        }

        {
            short[] m_ac;
            int[] m_ari;
            int[] m_arp;
            short[] m_gym;
            int[] m_az;
            int[] m_ay;
            int[] m_ax;
            m_ac = nstu.TUJLib.TUFile_readSWORD(f, "Train_rs-m_ac.bin");
            m_ari = nstu.TUJLib.TUFile_readSDWORD(f, "Train_rs-m_ari.bin");
            m_arp = nstu.TUJLib.TUFile_readSDWORD(f, "Train_rs-m_arp.bin");
            m_gym = nstu.TUJLib.TUFile_readSWORD(f, "Train_rs-m_gym.bin");
            m_az = nstu.TUJLib.TUFile_readSDWORD(f, "Train_rs-m_az.bin");
            m_ay = nstu.TUJLib.TUFile_readSDWORD(f, "Train_rs-m_ay.bin");
            m_ax = nstu.TUJLib.TUFile_readSDWORD(f, "Train_rs-m_ax.bin");

            int nb = Train_rs.size();

            // Each record has two entries per array, at i7*2 and i7*2+1. n8 is this table's own
            // base, used for m_ac links between Train_rs records.
            int n8 = nb;
            n = m_gym.Length;
            Train_rs.resize(nb + n);
            for (n = 0; n < m_gym.Length; n++)
            {
                int i7 = nb + n;
                Train_rs.m_gym[i7] = m_gym[n];
                for (i = 0; i < 2; i++)
                {
                    Train_rs.m_ac[i7 * 2 + i] = m_ac[n * 2 + i];
                    // Rail is appended only after this block, so Rail.size() equals the base nd
                    // that the Rail block will save.
                    Train_rs.m_ari[i7 * 2 + i] = m_ari[n * 2 + i] + Rail.size();
                    Train_rs.m_arp[i7 * 2 + i] = m_arp[n * 2 + i];
                    Train_rs.m_az[i7 * 2 + i] = m_az[n * 2 + i];
                    // Coordinates held as ints take j0/k0, not y/x.
                    Train_rs.m_ay[i7 * 2 + i] = m_ay[n * 2 + i] + j0;
                    Train_rs.m_ax[i7 * 2 + i] = m_ax[n * 2 + i] + k0;
                    // Only non-negative m_ac values are rebased, and the check runs on the copied
                    // value; with 50 records before the merge, 3 becomes 53 and -1 stays -1.
                    if (Train_rs.m_ac[i7 * 2 + i] >= 0)
                    {
                        Train_rs.m_ac[i7 * 2 + i] = (short)(Train_rs.m_ac[i7 * 2 + i] + n8);
                    }
                }
            }
        }

        {
            int q;

            sbyte[] m_typ;
            sbyte[] m_spd;
            short[] m_iFZ;
            int[] m_iFY;
            int[] m_iFX;
            short[] m_iTZ;
            int[] m_iTY;
            int[] m_iTX;
            short[] m_iHS;
            short[] m_iSS;
            short[] m_iSE;
            sbyte[] m_iRL;
            m_typ = nstu.TUJLib.TUFile_readSBYTE(f, "Rail-m_typ.bin");
            m_spd = nstu.TUJLib.TUFile_readSBYTE(f, "Rail-m_spd.bin");
            m_iFZ = nstu.TUJLib.TUFile_readSWORD(f, "Rail-m_iFZ.bin");
            m_iFY = nstu.TUJLib.TUFile_readSDWORD(f, "Rail-m_iFY.bin");
            m_iFX = nstu.TUJLib.TUFile_readSDWORD(f, "Rail-m_iFX.bin");
            m_iTZ = nstu.TUJLib.TUFile_readSWORD(f, "Rail-m_iTZ.bin");
            m_iTY = nstu.TUJLib.TUFile_readSDWORD(f, "Rail-m_iTY.bin");
            m_iTX = nstu.TUJLib.TUFile_readSDWORD(f, "Rail-m_iTX.bin");
            m_iHS = nstu.TUJLib.TUFile_readSWORD(f, "Rail-m_iHS.bin");
            m_iSS = nstu.TUJLib.TUFile_readSWORD(f, "Rail-m_iSS.bin");
            m_iSE = nstu.TUJLib.TUFile_readSWORD(f, "Rail-m_iSE.bin");
            m_iRL = nstu.TUJLib.TUFile_readSBYTE(f, "Rail-m_iRL.bin");

            // nd is kept for FoBuild.m_ri below, after Rail has already grown.
            nd = Rail.size();

            n = m_typ.Length;
            Rail.resize(nd + n);
            for (q = 0; q < m_typ.Length; q++)
            {
                int i9 = nd + q;
                Rail.m_typ[i9] = m_typ[q];
                Rail.m_spd[i9] = m_spd[q];
                Rail.m_iFZ[i9] = m_iFZ[q];
                // Both endpoints are shifted by the int offsets, and the heights m_iFZ/m_iTZ are
                // copied unchanged.
                Rail.m_iFY[i9] = m_iFY[q] + j0;
                Rail.m_iFX[i9] = m_iFX[q] + k0;
                Rail.m_iTZ[i9] = m_iTZ[q];
                Rail.m_iTY[i9] = m_iTY[q] + j0;
                Rail.m_iTX[i9] = m_iTX[q] + k0;
                // Heisoku is appended later, so Heisoku.size() here is still its pre-merge count.
                Rail.m_iHS[i9] = (short)(m_iHS[q] + Heisoku.size());
                Rail.m_iSS[i9] = m_iSS[q];
                Rail.m_iSE[i9] = m_iSE[q];
                Rail.m_iRL[i9] = m_iRL[q];
            }
        }

        {
            int r, n8;

            short[] m_st;
            sbyte[] m_no;
            sbyte[] m_DD;

            m_st = nstu.TUJLib.TUFile_readSWORD(f, "Form-m_st.bin");
            m_no = nstu.TUJLib.TUFile_readSBYTE(f, "Form-m_no.bin");
            m_DD = nstu.TUJLib.TUFile_readSBYTE(f, "Form-m_DD.bin");

            // r0 is kept for FoBuild.m_fo below.
            r0 = Form.size();

            n = m_st.Length;
            Form.resize(r0 + n);
            for (r = 0; r < m_st.Length; r++)
            {
                int ib = r0 + r;
                Form.m_st[ib] = m_st[r];
                Form.m_no[ib] = m_no[r];
                // Each form has Sub.getDiaCount() bytes of m_DD, copied row by row.
                for (n8 = 0; n8 < Sub.getDiaCount(); n8++)
                {
                    Form.m_DD[ib * Sub.getDiaCount() + n8] = m_DD[r * Sub.getDiaCount() + n8];
                }
            }
        }

        {
            int s;

            sbyte[] m_typ;
            short[] m_fo;
            int[] m_ri;
            short[] m_fz;
            int[] m_fy;
            int[] m_fx;
            short[] m_tz;
            int[] m_ty;
            int[] m_tx;
            short[] m_gym;

            m_typ = nstu.TUJLib.TUFile_readSBYTE(f, "FoBuild-m_typ.bin");
            m_fo = nstu.TUJLib.TUFile_readSWORD(f, "FoBuild-m_fo.bin");
            m_ri = nstu.TUJLib.TUFile_readSDWORD(f, "FoBuild-m_ri.bin");
            m_fz = nstu.TUJLib.TUFile_readSWORD(f, "FoBuild-m_fz.bin");
            m_fy = nstu.TUJLib.TUFile_readSDWORD(f, "FoBuild-m_fy.bin");
            m_fx = nstu.TUJLib.TUFile_readSDWORD(f, "FoBuild-m_fx.bin");
            m_tz = nstu.TUJLib.TUFile_readSWORD(f, "FoBuild-m_tz.bin");
            m_ty = nstu.TUJLib.TUFile_readSDWORD(f, "FoBuild-m_ty.bin");
            m_tx = nstu.TUJLib.TUFile_readSDWORD(f, "FoBuild-m_tx.bin");
            m_gym = nstu.TUJLib.TUFile_readSWORD(f, "FoBuild-m_gym.bin");

            int nh = FoBuild.size();

            n = m_typ.Length;
            FoBuild.resize(nh + n);
            for (s = 0; s < m_typ.Length; s++)
            {
                int ii = nh + s;
                FoBuild.m_typ[ii] = m_typ[s];
                // Form and Rail have already grown, so their current sizes would point past the
                // loaded records; the saved bases r0 and nd are used instead.
                FoBuild.m_fo[ii] = (short)(m_fo[s] + r0);
                FoBuild.m_ri[ii] = m_ri[s] + nd;
                FoBuild.m_fz[ii] = m_fz[s];
                FoBuild.m_fy[ii] = m_fy[s] + j0;
                FoBuild.m_fx[ii] = m_fx[s] + k0;
                FoBuild.m_tz[ii] = m_tz[s];
                FoBuild.m_ty[ii] = m_ty[s] + j0;
                FoBuild.m_tx[ii] = m_tx[s] + k0;
                FoBuild.m_gym[ii] = m_gym[s];
            }
        }

        {
            int t;

            short[] m_st;
            short[] m_my;
            short[] m_mx;
            short[] m_gym;

            m_st = nstu.TUJLib.TUFile_readSWORD(f, "StBuild-m_st.bin");
            m_my = nstu.TUJLib.TUFile_readSWORD(f, "StBuild-m_my.bin");
            m_mx = nstu.TUJLib.TUFile_readSWORD(f, "StBuild-m_mx.bin");
            m_gym = nstu.TUJLib.TUFile_readSWORD(f, "StBuild-m_gym.bin");

            int ni = StBuild.size();

            n = m_st.Length;
            StBuild.resize(ni + n);
            for (t = 0; t < m_st.Length; t++)
            {
                int ij = ni + t;
                // Only the cell position is shifted; m_st and m_gym are passed unchanged.
                StBuild.obj[ij] = new StBuild(m_my[t] + y, m_mx[t] + x, m_st[t], m_gym[t]);
            }
        }

        {
            int u;

            short[] m_bi;

            m_bi = nstu.TUJLib.TUFile_readSWORD(f, "Property-m_bi.bin");

            int nj = Property.size();

            n = m_bi.Length;
            Property.resize(nj + n);
            for (u = 0; u < m_bi.Length; u++)
            {
                int ik = nj + u;
                // m_bi is copied with no offset.
                Property.m_bi[ik] = m_bi[u];
            }
        }

        {
            int v;

            sbyte[] m_type;
            short[] m_my;
            short[] m_mx;
            sbyte[] m_an3;
            int[] m_id;

            m_type = nstu.TUJLib.TUFile_readSBYTE(f, "Building-m_type.bin");
            m_my = nstu.TUJLib.TUFile_readSWORD(f, "Building-m_my.bin");
            m_mx = nstu.TUJLib.TUFile_readSWORD(f, "Building-m_mx.bin");
            m_an3 = nstu.TUJLib.TUFile_readSBYTE(f, "Building-m_an3.bin");
            m_id = nstu.TUJLib.TUFile_readSDWORD(f, "Building-m_id.bin");

            int nl = Building.size();

            n = m_type.Length;
            Building.resize(nl + n);
            for (v = 0; v < m_type.Length; v++)
            {
                int im = nl + v;
                Building.obj[im] = new Building();
                // m_type, m_my, m_mx and m_an3 go on the new object, and m_id goes in the
                // class-wide array at the same index.
                Building.obj[im].m_type = m_type[v];
                Building.obj[im].m_my = (short)(m_my[v] + y);
                Building.obj[im].m_mx = (short)(m_mx[v] + x);
                Building.obj[im].m_an3 = m_an3[v];
                Building.m_id[im] = m_id[v];
            }
        }

        {
            int w;

            short[] m_ti;

            m_ti = nstu.TUJLib.TUFile_readSWORD(f, "Heisoku-m_ti.bin");

            int no = Heisoku.size();

            n = m_ti.Length;
            Heisoku.resize(no + n);
            for (w = 0; w < m_ti.Length; w++)
            {
                int ip = no + w;
                Heisoku.m_ti[ip] = m_ti[w];
                // Trains were appended earlier, so the saved train base n5 is used; with 30 trains
                // before the merge, 2 becomes 32 and negative values are kept.
                if (Heisoku.m_ti[ip] >= 0)
                {
                    Heisoku.m_ti[ip] = (short)(Heisoku.m_ti[ip] + n5);
                }
            }
        }

        {
            int p;

            sbyte[] m_t;
            short[] m_z;
            int[] m_y;
            int[] m_x;

            m_t = nstu.TUJLib.TUFile_readSBYTE(f, "Antenna-m_t.bin");
            m_z = nstu.TUJLib.TUFile_readSWORD(f, "Antenna-m_z.bin");
            m_y = nstu.TUJLib.TUFile_readSDWORD(f, "Antenna-m_y.bin");
            m_x = nstu.TUJLib.TUFile_readSDWORD(f, "Antenna-m_x.bin");

            int np = Antenna.size();

            n = m_t.Length;
            Antenna.resize(np + n);
            for (p = 0; p < m_t.Length; p++)
            {
                int iq = np + p;
                Antenna.m_t[iq] = m_t[p];
                Antenna.m_z[iq] = m_z[p];
                // Antenna positions are int coordinates and take j0/k0; m_t and m_z are copied
                // unchanged.
                Antenna.m_y[iq] = m_y[p] + j0;
                Antenna.m_x[iq] = m_x[p] + k0;
            }
        }

        {
            int r;

            sbyte[] m_st;

            m_st = nstu.TUJLib.TUFile_readSBYTE(f, "Signal-m_st.bin");

            int nq = Signal.size();

            n = m_st.Length;
            Signal.resize(nq + n);
            for (r = 0; r < m_st.Length; r++)
            {
                int ir = nq + r;
                // Signal states are copied with no offset.
                Signal.m_st[ir] = m_st[r];
            }
        }

        {
            int z;

            short[] m_sb;
            short[] m_my;
            short[] m_mx;
            sbyte[] m_vy;
            sbyte[] m_vx;

            m_sb = nstu.TUJLib.TUFile_readSWORD(f, "Road-m_sb.bin");
            m_my = nstu.TUJLib.TUFile_readSWORD(f, "Road-m_my.bin");
            m_mx = nstu.TUJLib.TUFile_readSWORD(f, "Road-m_mx.bin");
            m_vy = nstu.TUJLib.TUFile_readSBYTE(f, "Road-m_vy.bin");
            m_vx = nstu.TUJLib.TUFile_readSBYTE(f, "Road-m_vx.bin");

            int ns = RoadExtend.size();

            n = m_sb.Length;
            RoadExtend.resize(ns + n);
            for (z = 0; z < m_sb.Length; z++)
            {
                int iu = ns + z;
                // Only the cell position m_my/m_mx is shifted; m_sb, m_vy and m_vx are copied as
                // stored.
                RoadExtend.m_sb[iu] = m_sb[z];
                RoadExtend.m_my[iu] = (short)(m_my[z] + y);
                RoadExtend.m_mx[iu] = (short)(m_mx[z] + x);
                RoadExtend.m_vy[iu] = m_vy[z];
                RoadExtend.m_vx[iu] = m_vx[z];
            }
        }

        {
            int a;

            short[] m_swDI;
            sbyte[] m_sbDTI;
            sbyte[] m_sbTRI;
            int[] m_sdwFT;
            short[] m_swNP;

            m_swDI = nstu.TUJLib.TUFile_readSWORD(f, "Traveler-m_swDI.bin");
            m_sbDTI = nstu.TUJLib.TUFile_readSBYTE(f, "Traveler-m_sbDTI.bin");
            m_sbTRI = nstu.TUJLib.TUFile_readSBYTE(f, "Traveler-m_sbTRI.bin");
            m_sdwFT = nstu.TUJLib.TUFile_readSDWORD(f, "Traveler-m_sdwFT.bin");
            m_swNP = nstu.TUJLib.TUFile_readSWORD(f, "Traveler-m_swNP.bin");

            int nt = Traveler.size();

            n = m_swDI.Length;
            Traveler.resize(nt + n);
            for (a = 0; a < m_swDI.Length; a++)
            {
                int iy;
                iy = nt + a;
                Traveler.obj[iy] = new Traveler();
                Traveler.obj[iy].m_swDI = m_swDI[a];
                Traveler.obj[iy].m_sbDTI = m_sbDTI[a];
                Traveler.obj[iy].m_sbTRI = m_sbTRI[a];
                // The values read from the Traveler-m_sdwFT block are stored in m_sdwC.
                Traveler.obj[iy].m_sdwC = m_sdwFT[a];
                Traveler.obj[iy].m_swNP = m_swNP[a];
                // The Destination block comes next, so Destination.size() is still the base that
                // block will save as nu; negative values are kept.
                if (Traveler.obj[iy].m_swDI >= 0)
                {
                    Traveler.obj[iy].m_swDI = (short)(Traveler.obj[iy].m_swDI + Destination.size());
                }
            }
        }

        {
            short[] m_swaP;
            short[] m_swaC;
            short[] m_swaT;

            m_swaP = nstu.TUJLib.TUFile_readSWORD(f, "Destination-m_swaP.bin");
            m_swaC = nstu.TUJLib.TUFile_readSWORD(f, "Destination-m_swaC.bin");
            // The m_swaT links are stored compressed and expanded here, eight entries per
            // destination.
            m_swaT = TUJLib.decompressSW(m_swaC);

            nu = Destination.size();

            // Each destination uses four shorts, two (y, x) cell pairs, each shifted by the
            // offset; integer division drops any remainder.
            n = m_swaP.Length / 4;
            Destination.resize(nu + n);
            for (n = 0; n < m_swaP.Length / 4; n++)
            {
                int is1 = nu + n;
                Destination.m_swaP[is1 * 4] = (short)(m_swaP[n * 4] + y);
                Destination.m_swaP[is1 * 4 + 1] = (short)(m_swaP[n * 4 + 1] + x);
                Destination.m_swaP[is1 * 4 + 2] = (short)(m_swaP[n * 4 + 2] + y);
                Destination.m_swaP[is1 * 4 + 3] = (short)(m_swaP[n * 4 + 3] + x);
                for (i = 0; i < 8; i++)
                {
                    // Transfer.size() is read before the Transfer block appends. Non-negative values
                    // of each destination get this base, and negative values are kept.
                    Destination.m_swaT[is1 * 8 + i] = m_swaT[n * 8 + i] < 0 ? m_swaT[n * 8 + i] : (short)(m_swaT[n * 8 + i] + Transfer.size());
                }
            }
        }

        {
            sbyte[] m_typ;
            short[] m_swaP;
            short[] m_swaC;
            short[] m_swaR;

            m_typ = nstu.TUJLib.TUFile_readSBYTE(f, "Transfer-m_typ.bin");
            m_swaP = nstu.TUJLib.TUFile_readSWORD(f, "Transfer-m_swaP.bin");
            m_swaC = nstu.TUJLib.TUFile_readSWORD(f, "Transfer-m_swaC.bin");
            // The route references are expanded from m_swaC, eight per transfer.
            m_swaR = TUJLib.decompressSW(m_swaC);

            int nv = Transfer.size();

            n = m_typ.Length;
            Transfer.resize(nv + n);
            for (n = 0; n < m_typ.Length; n++)
            {
                int ie;
                ie = nv + n;
                Transfer.m_typ[ie] = m_typ[n];
                // The four position shorts are two (y, x) cell pairs, as in Destination.
                Transfer.m_swaP[ie * 4] = (short)(m_swaP[n * 4] + y);
                Transfer.m_swaP[ie * 4 + 1] = (short)(m_swaP[n * 4 + 1] + x);
                Transfer.m_swaP[ie * 4 + 2] = (short)(m_swaP[n * 4 + 2] + y);
                Transfer.m_swaP[ie * 4 + 3] = (short)(m_swaP[n * 4 + 3] + x);
                for (i = 0; i < 8; i++)
                {
                    int ri = ie * 8 + i;
                    Transfer.m_swaR[ri] = m_swaR[n * 8 + i];
                    // A negative entry is kept as it is.
                    if (Transfer.m_swaR[ri] < 0)
                    {
                        continue;
                    }
                    // Entries below 16384 add Route.size(), still the pre-merge count because the
                    // Route block comes next; entries of 16384 and up add the station base n1
                    // instead. With 100 routes and 20 stations, 5 becomes 105 and 16390 becomes
                    // 16410.
                    if (Transfer.m_swaR[ri] < 16384)
                    {
                        Transfer.m_swaR[ri] = (short)(Transfer.m_swaR[ri] + Route.size());
                    }
                    else
                    {
                        Transfer.m_swaR[ri] = (short)(Transfer.m_swaR[ri] + n1);
                    }
                }
            }
        }

        {
            short[] m_sw;

            m_sw = nstu.TUJLib.TUFile_readSWORD(f, "Route-m_sw.bin");

            int nw = Route.size();

            // Each route uses five shorts: two (y, x) cell pairs that get shifted, then a fifth
            // value copied unchanged.
            n = m_sw.Length / 5;
            Route.resize(nw + n);
            for (n = 0; n < m_sw.Length / 5; n++)
            {
                int ig = nw + n;
                Route.m_sw[ig * 5] = (short)(m_sw[n * 5] + y);
                Route.m_sw[ig * 5 + 1] = (short)(m_sw[n * 5 + 1] + x);
                Route.m_sw[ig * 5 + 2] = (short)(m_sw[n * 5 + 2] + y);
                Route.m_sw[ig * 5 + 3] = (short)(m_sw[n * 5 + 3] + x);
                Route.m_sw[ig * 5 + 4] = m_sw[n * 5 + 4];
            }
        }

        {
            int b2;

            short[] m_my;
            short[] m_mx;
            short[] m_aNI;
            short[] m_aNT;

            m_my = nstu.TUJLib.TUFile_readSWORD(f, "Crossing-m_my.bin");
            m_mx = nstu.TUJLib.TUFile_readSWORD(f, "Crossing-m_mx.bin");
            m_aNI = nstu.TUJLib.TUFile_readSWORD(f, "Crossing-m_aNI.bin");
            m_aNT = nstu.TUJLib.TUFile_readSWORD(f, "Crossing-m_aNT.bin");

            int nx = Crossing.size();

            n = m_my.Length;
            Crossing.resize(nx + n);
            for (b2 = 0; b2 < m_my.Length; b2++)
            {
                int ih;
                ih = nx + b2;
                Crossing.m_my[ih] = (short)(m_my[b2] + y);
                Crossing.m_mx[ih] = (short)(m_mx[b2] + x);
                // Each crossing has four slots; m_aNI entries get this table's own base nx, and
                // m_aNT is copied unchanged.
                for (int i9 = 0; i9 < 4; i9++)
                {
                    Crossing.m_aNI[ih * 4 + i9] = (short)(m_aNI[b2 * 4 + i9] + nx);
                    Crossing.m_aNT[ih * 4 + i9] = m_aNT[b2 * 4 + i9];
                }
            }
        }

        {
            short[] m_swDI;
            sbyte[] m_sbDTI;
            sbyte[] m_sbTRI;
            short[] m_swNP;
            int[] m_fy;
            int[] m_fx;
            int[] m_ty;
            int[] m_tx;
            int[] m_SP;
            long[] m_RP;

            m_swDI = nstu.TUJLib.TUFile_readSWORD(f, "Car-m_swDI.bin");
            m_sbDTI = nstu.TUJLib.TUFile_readSBYTE(f, "Car-m_sbDTI.bin");
            m_sbTRI = nstu.TUJLib.TUFile_readSBYTE(f, "Car-m_sbTRI.bin");
            m_swNP = nstu.TUJLib.TUFile_readSWORD(f, "Car-m_swNP.bin");
            m_fy = nstu.TUJLib.TUFile_readSDWORD(f, "Car-m_fy.bin");
            m_fx = nstu.TUJLib.TUFile_readSDWORD(f, "Car-m_fx.bin");
            m_ty = nstu.TUJLib.TUFile_readSDWORD(f, "Car-m_ty.bin");
            m_tx = nstu.TUJLib.TUFile_readSDWORD(f, "Car-m_tx.bin");
            m_SP = nstu.TUJLib.TUFile_readSDWORD(f, "Car-m_SP.bin");
            m_RP = nstu.TUJLib.TUFile_readSQWORD(f, "Car-m_RP.bin");

            int mm;
            // Cars are added one at a time with Car.add instead of by resize.
            for (mm = 0; mm < m_swDI.Length; mm++)
            {
                Car l = new Car();
                l.m_swDI = m_swDI[mm];
                l.m_sbDTI = m_sbDTI[mm];
                l.m_sbTRI = m_sbTRI[mm];
                l.m_swNP = m_swNP[mm];
                // Car positions are int coordinates, so both ends take j0/k0.
                l.m_fy = m_fy[mm] + j0;
                l.m_fx = m_fx[mm] + k0;
                l.m_ty = m_ty[mm] + j0;
                l.m_tx = m_tx[mm] + k0;
                l.m_SP = m_SP[mm];
                l.m_RP = m_RP[mm];
                // Destination has already grown by now, so the saved base nu is used instead of
                // Destination.size(); negative values are kept.
                if (l.m_swDI >= 0)
                {
                    l.m_swDI = (short)(l.m_swDI + nu);
                }
                Car.@add(l);
            }
        }
    }

};
