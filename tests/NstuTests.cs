using System;
using System.IO;
using System.Text;
using Xunit;
using nstu;

/// <summary>
/// Part 001 (nsj, nstu): one test per job, through its own classes, and the rules and error paths
/// those jobs rest on. Resource files go in the resource folder beside the test assembly
/// (Connector.s_sResDir), under res/nstutest*.
/// </summary>
public class NstuTests
{
    static readonly Encoding SJIS = Encoding.GetEncoding(932);

    static sbyte[] sb(byte[] ba) { return Array.ConvertAll(ba, b => (sbyte)b); }

    /// <summary>An entry of a packed archive: name length, name, one spare byte, big-endian size, data.</summary>
    static void entry(nsj.DataOutputStream dos, string name, byte[] data)
    {
        dos.writeByte(name.Length);
        dos.write(sb(Encoding.ASCII.GetBytes(name)));
        dos.writeByte(0);
        dos.writeInt(data.Length);
        dos.write(sb(data));
    }

    static byte[] archive()
    {
        MemoryStream ms = new MemoryStream();
        nsj.DataOutputStream dos = new nsj.DataOutputStream(new nsj.OutputStream(ms));
        entry(dos, "a.bin", new byte[] { 1, 2, 3 });
        entry(dos, "w.bin", new byte[] { 0x12, 0x34, 0xFF, 0xFE });
        entry(dos, "d.bin", new byte[] { 0, 0, 1, 0, 0xFF, 0xFF, 0xFF, 0xFF });
        entry(dos, "q.bin", new byte[] { 0, 0, 0, 1, 0, 0, 0, 2 });
        return ms.ToArray();
    }

    static nsj.DataInputStream dis(byte[] ba)
    {
        return new nsj.DataInputStream(new nsj.ByteArrayInputStream(sb(ba)));
    }

    static string res(string name, byte[] data)
    {
        string path = nsj.Connector.s_sResDir + name;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
        return path;
    }

    [Fact]
    public void PackedArchiveEntriesAreFoundByName()
    {
        byte[] ar = archive();
        Assert.Equal(new sbyte[] { 1, 2, 3 }, TUJLib.TUFile_readSBYTE(dis(ar), "a.bin"));
        Assert.Equal(new short[] { 0x1234, -2 }, TUJLib.TUFile_readSWORD(dis(ar), "w.bin"));
        Assert.Equal(new int[] { 256, -1 }, TUJLib.TUFile_readSDWORD(dis(ar), "d.bin"));
        Assert.Equal(new long[] { (1L << 32) | 2 }, TUJLib.TUFile_readSQWORD(dis(ar), "q.bin"));
        // One stream, entries read in order: the reader skips the entries before the one asked for.
        nsj.DataInputStream d = dis(ar);
        Assert.Equal(new short[] { 0x1234, -2 }, TUJLib.TUFile_readSWORD(d, "w.bin"));
        Assert.Equal(new long[] { (1L << 32) | 2 }, TUJLib.TUFile_readSQWORD(d, "q.bin"));
        // A name that is not there: null from the byte reader and from the stream opener.
        Assert.Null(TUJLib.TUFile_readSBYTE(dis(ar), "x.bin"));
        Assert.Null(TUJLib.TUFile_openInputStream(new nsj.ByteArrayInputStream(sb(ar)), "x.bin"));
    }

    [Fact]
    public void MissingResourceFallsBackOnPackedArchive()
    {
        res("nstutestpack", archive());
        // No file res/nstutest/nstutestpack/w.bin: the entry comes from the archive res/nstutestpack.
        Assert.Equal(new sbyte[] { 0x12, 0x34, -1, -2 }, TUJLib.readResource("nstutest/nstutestpack/w.bin"));
        // Neither a file nor an entry: the resource's IOException.
        Assert.ThrowsAny<nsj.IOException>(() => TUJLib.readResource("nstutest/nstutestpack/x.bin"));
        Assert.ThrowsAny<nsj.IOException>(() => TUJLib.readResource("nstutest_none.bin"));
    }

    [Fact]
    public void TsvFileIsReadIntoTypedArrays()
    {
        // Blank lines collapse; LF, CR and CRLF all end a line; "0x" is hexadecimal.
        res("nstutest/i.tsv", Encoding.ASCII.GetBytes("1\t2\t0x10\r\n-4\t5\n\r\n"));
        res("nstutest/f.tsv", Encoding.ASCII.GetBytes("1.5\t-2\r\n"));
        res("nstutest/a.tsv", Encoding.ASCII.GetBytes("3\r4\r"));
        res("nstutest/t.tsv", SJIS.GetBytes("1\t2\t0x10\r\n-4\t5\r\n駅\tB\t7\r\n"));
        int[][] ij = TUJLib.readResourceIntJag("nstutest/i.tsv");
        Assert.Equal(2, ij.Length);
        Assert.Equal(new int[] { 1, 2, 16 }, ij[0]);
        Assert.Equal(new int[] { -4, 5 }, ij[1]);
        Assert.Equal(new float[] { 1.5f, -2f }, TUJLib.readResourceFloatJag("nstutest/f.tsv")[0]);
        Assert.Equal(new int[] { 3, 4 }, TUJLib.readResourceIntAry("nstutest/a.tsv"));
        Assert.Equal(new string[] { "駅", "B", "7" }, TUJLib.readResourceStringJag("nstutest/t.tsv")[2]);
        TUTSV t = new TUTSV("nstutest/t.tsv");
        Assert.Equal(3, t.row());
        Assert.Equal(3, t.column());
        Assert.Equal("駅", t.getString(2, 0));
        Assert.Equal("B", new string(t.getCharArray(2, 1)));
        Assert.Equal(new sbyte[] { 1, 2, 16 }, t.getSBYTEArray(0));
        // A cell that is not a number.
        Assert.Throws<FormatException>(() => TUJLib.readResourceIntJag("nstutest/t.tsv"));
    }

    [Fact]
    public void ArrayAndJaggedArrayHelpers()
    {
        Assert.Equal(new int[] { 5 }, TUJLib.arrayadd((int[])null, 5));
        Assert.Equal(new int[] { 1, 2, 3 }, TUJLib.arrayadd(new int[] { 1 }, new int[] { 9, 2, 3 }, 1, 2));
        Assert.Equal(new int[] { 1, 2 }, TUJLib.arrayadd(new int[] { 1 }, new float[] { 2.9f }));
        Assert.Equal(new float[] { 1, 0, 0 }, TUJLib.arrayresize(new float[] { 1 }, 3));
        Assert.Equal(new int[] { 1 }, TUJLib.arrayresize(new int[] { 1, 2 }, 1));
        // Copies only what fits in both arrays.
        Assert.Equal(new int[] { 2, 3 }, TUJLib.arraycopy(new int[] { 1, 2, 3, 4, 5 }, 1, new int[2], 0));
        Assert.Equal(new int[] { 7, 8, 0 }, TUJLib.el(new int[] { 7, 8 }, 3));
        int[][] a = { new int[] { 1 } };
        int[][] j = TUJLib.jagadd(a, new int[][] { new int[] { 2, 3 }, null });
        Assert.Equal(3, j.Length);
        Assert.Equal(new int[] { 2, 3 }, j[1]);
        Assert.Null(j[2]);
        // Rows are deep copies.
        j[0][0] = 9;
        Assert.Equal(1, a[0][0]);
        // Only the rows of the given length are joined.
        Assert.Equal(new int[] { 1, 4, 5, 6 }, TUJLib.JagToAry(new int[][] { new int[] { 1, 4 }, new int[] { 2 }, new int[] { 5, 6 } }, 2));
        float[][] fj = TUJLib.jagadd((float[][])null, null, 2);
        Assert.Equal(2, fj.Length);
        sbyte[] s = new sbyte[3];
        TUJLib.arrayfill(s, 4);
        Assert.Equal(new sbyte[] { 4, 4, 4 }, s);
        Assert.Equal(5, TUJLib.countSByte(new sbyte[][] { new sbyte[2], new sbyte[3] }));
    }

    [Fact]
    public void NumbersAreFormatted()
    {
        Assert.Equal("1,234,567", nsj.NumberFormat.getNumberInstance().format(1234567));
        Assert.Equal("-123,456", nsj.NumberFormat.getNumberInstance().format(-123456));
        Assert.Equal("0042", TUJLib.IntToString(42, 4, "0"));
        Assert.Equal(" -42", TUJLib.IntToString(-42, 4, " "));
        Assert.Equal("＿４２", TUJLib.IntToStringZ(42, 3, "＿"));
        Assert.Equal(" 1,234,567", new string(TUJLib.setNumber(new char[10], 1234567, 10)));
        Assert.Equal("  -5", new string(TUJLib.setInteger(new char[4], -5, ' ', 4, 3)));
        Assert.Equal("xx12", new string(TUJLib.setInteger("xxxx".ToCharArray(), 12)));
        Assert.Equal(12, TUJLib.getKeta(-123456789012345L));
        Assert.Equal(1, TUJLib.getKeta(0));
        Assert.Equal("９", TUJLib.NumToZen(12));
    }

    [Fact]
    public void TimeIsSplitIntoDateFields()
    {
        // 1 day, 1 h, 1 min, 1.5 s in 1/60 s ticks: year 1 is 1970, the month is 1-based, and the
        // time zone is taken out.
        Assert.Equal(new int[] { 1, 1, 2, 1, 1, 1, 500 }, TUJLib.splitDT((86400L + 3661) * 60 + 30, 60));
        Assert.Equal(50, TUJLib.splitDT(30, 60, 10)[6]);
    }

    [Fact]
    public void PackedVectorsAnd2DGeometry()
    {
        long v = TUJLib.toLong(-3, 4, 5);
        Assert.Equal(-3, TUJLib.getVectorX(v));
        Assert.Equal(4, TUJLib.getVectorY(v));
        Assert.Equal(5, TUJLib.getVectorZ(v));
        long w = TUJLib.addVector(v, TUJLib.toLong(1, 1, -10));
        Assert.Equal(new short[] { -2, 5, -5 }, new short[] { TUJLib.getVectorX(w), TUJLib.getVectorY(w), TUJLib.getVectorZ(w) });
        long c = TUJLib.crossVector(TUJLib.toLong(1, 0, 0), TUJLib.toLong(0, 1, 0));
        Assert.Equal(1, TUJLib.getVectorZ(c));
        // A sum past 16 bits wraps.
        Assert.Equal(-32768, TUJLib.getVectorX(TUJLib.addVector(32767, 0, 0, 1, 0, 0)));
        nsj.ShortBuffer sbuf = nsj.ShortBuffer.allocate(3);
        TUJLib.setShortBuffer(sbuf, 0, v);
        Assert.Equal(new short[] { -3, 4, 5 }, sbuf._array());
        Assert.Equal(20f, TUJLib.diffAngle(350, 10));
        // Two segments crossing at (1,1); parallel segments and a touch at an end point do not cross.
        nsj.DoubleBuffer db = nsj.DoubleBuffer.allocate(9);
        Assert.NotNull(TUJLib.getCrossOfSegment(db, 0, 0, 0, 2, 2, 0, 2, 2, 0));
        Assert.Equal(1.0, db.get(1) / db.get(0), 6);
        Assert.Equal(1.0, db.get(2) / db.get(0), 6);
        Assert.Null(TUJLib.getCrossOfSegment(db, 0, 0, 0, 2, 0, 0, 1, 2, 1));
        Assert.Null(TUJLib.getCrossOfSegment(db, 0, 0, 0, 2, 2, 2, 2, 4, 0));
        Assert.NotNull(TUJLib.getCrossOfSegment(db, 1, 0, 0, 2, 2, 2, 2, 4, 0));
        // The lines meet at (2,2), past the end of the first segment.
        Assert.Null(TUJLib.getCrossOfSegment(db, 0, 0, 0, 1, 1, 0, 4, 4, 0));
        // A 2-wide band around the segment (0,0)-(4,0): corners one unit either side.
        float[] af = TUJLib.getPolygon_LineD(new float[8], 0, 0, 4, 0, 2);
        Assert.Equal(new float[] { 0, -1, 0, 1, 4, 1, 4, -1 }, af);
        Assert.Null(TUJLib.getPolygon_LineD(new float[8], 1, 1, 1, 1, 2));
        Assert.Equal(1.0, TUJLib.BT709_RGBtoY(0xFFFFFF), 6);
        // 0xRRGGBB, as a 24-bit BMP's codes give it: green weighs the most.
        Assert.Equal(0.7152, TUJLib.BT709_RGBtoY(0x00FF00), 6);
        Assert.Equal(0xFFFFFF, TUJLib.BT709_YtoRGB(1.0));
    }

    [Fact]
    public void ShiftJisString()
    {
        // "Aあい" in Shift-JIS, one byte per char: 'A', 0x82 0xA0, 0x82 0xA2.
        char[] ca = Array.ConvertAll(SJIS.GetBytes("Aあい"), b => (char)b);
        nsj.String s = new nsj.String(ca);
        Assert.Equal(3, s.length());
        Assert.Equal(0x82A0, s.charAt(1));
        Assert.Equal(0, s.charAt(3));
        Assert.Equal(new char[] { (char)0x82, (char)0xA2 }, s.substring(2).toCharArray());
        Assert.Equal(new char[] { (char)0x82, (char)0xA0 }, s.substring(1, 2).toCharArray());
        Assert.Equal(1, s.indexOf(new nsj.String(new char[] { (char)0x82, (char)0xA0 })));
        Assert.Equal(-1, s.indexOf("B"));
        // lastIndexOf counts characters too: 'A' after a double-byte character is character 1.
        Assert.Equal(1, new nsj.String(Array.ConvertAll(SJIS.GetBytes("あA"), b => (char)b)).lastIndexOf('A'));
        // Appends go at the first 0 slot, not after the slack a String append can leave.
        nsj.String t = new nsj.String("ab");
        t += new nsj.String(new char[] { 'c', '\0' });
        t += 'd';
        t += 5;
        Assert.Equal("abcd5", t._toString().TrimEnd('\0'));
        // The bytes come back as they are; a Unicode string is encoded in Shift-JIS.
        Assert.Equal(sb(SJIS.GetBytes("Aあい")), s.getBytes());
        Assert.Equal(sb(SJIS.GetBytes("駅A")), new nsj.String("駅A").getBytes());
        Assert.Equal("駅A", TUJLib.toString(sb(SJIS.GetBytes("駅A"))));
        Assert.Equal(1, TUJLib.isEquals("駅", sb(SJIS.GetBytes("駅"))));
        Assert.Equal(0, TUJLib.isEquals("駅", sb(SJIS.GetBytes("駅A"))));
    }

    [Fact]
    public unsafe void ByteBufferViewsAndByteOrder()
    {
        nsj.ByteBuffer bb = nsj.ByteBuffer.allocate(8);
        // Big-endian until order says otherwise, as in Java.
        bb.putInt(0, 0x01020304);
        Assert.Equal(new sbyte[] { 1, 2, 3, 4 }, new sbyte[] { bb.get(0), bb.get(1), bb.get(2), bb.get(3) });
        bb.order(nsj.ByteOrder.LITTLE_ENDIAN);
        Assert.Equal(0x04030201, bb.getInt(0));
        bb.putShort(4, 0x0506);
        Assert.Equal(6, bb.get(4));
        // A float view shares the memory: writes through either show in the other.
        nsj.FloatBuffer fb = TUJLib.getFloatBuffer(new float[] { 1.0f, -2.0f });
        Assert.Equal(-2.0f, ((float*)fb._getPtr())[1]);
        nsj.ByteBuffer b2 = nsj.ByteBuffer.allocateDirect(8);
        Assert.Same(BitConverter.IsLittleEndian ? nsj.ByteOrder.LITTLE_ENDIAN : nsj.ByteOrder.BIG_ENDIAN, nsj.ByteOrder.nativeOrder());
        b2.order(nsj.ByteOrder.nativeOrder());
        nsj.FloatBuffer view = b2.asFloatBuffer();
        view.put(1, 1.0f);
        Assert.Equal(BitConverter.ToInt32(BitConverter.GetBytes(1.0f), 0), b2.getInt(4));
        b2.putInt(0, BitConverter.ToInt32(BitConverter.GetBytes(2.5f), 0));
        Assert.Equal(2.5f, view.get(0));
        // The pointer GL reads is the same memory, and stays put.
        float* p = (float*)view._getPtr();
        Assert.Equal(2.5f, p[0]);
        GC.Collect();
        Assert.True(p == (float*)view._getPtr());
        Assert.True(p == (float*)b2._getPtr());
        nsj.ShortBuffer sv = TUJLib.getShortBuffer(new int[] { 70000, -1 });
        short* sp = (short*)sv._getPtr();
        Assert.Equal((short)4464, sp[0]);
        Assert.Equal((short)-1, sp[1]);
        // A relative put copies from the source's position to its limit.
        nsj.ByteBuffer sec = TUJLib.secureByteBuffer(null, 2, 4);
        sec.put(0, 7);
        sec = TUJLib.secureByteBuffer(sec, 3, 1);
        Assert.Equal(5, sec.capacity());
        Assert.Equal(5, sec.limit());
        Assert.Equal(7, sec.get(0));
    }

    [Fact]
    public void DataOutputRoundTripsThroughDataInput()
    {
        string fn = Path.Combine(Path.GetTempPath(), "nstutest_" + Guid.NewGuid().ToString("N") + ".bin");
        try
        {
            nsj.DataOutputStream dos = new nsj.DataOutputStream(new nsj.FileOutputStream(fn));
            dos.writeInt(0x01020304);
            dos.writeShort(-2);
            dos.writeLong(-5L);
            dos.writeByte(0x80);
            dos.write(new sbyte[] { 9, 8 }, 1, 1);
            dos.writeShort('駅');
            dos.close();
            byte[] ba = File.ReadAllBytes(fn);
            // Java's big-endian forms.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0xFF, 0xFE }, new byte[] { ba[0], ba[1], ba[2], ba[3], ba[4], ba[5] });
            Assert.Equal(18, ba.Length);
            nsj.DataInputStream d = new nsj.DataInputStream(new nsj.FileInputStream(fn));
            Assert.Equal(18, d.available());
            Assert.Equal(0x01020304, d.readInt());
            Assert.Equal(-2, d.readShort());
            Assert.Equal(-5L, d.readLong());
            Assert.Equal(-128, d.readByte());
            Assert.Equal(8, d.read());
            Assert.Equal('駅', d.readChar());
            Assert.Equal(-1, d.read());
            Assert.Equal(-1, d.read(new sbyte[4]));
            // Running out in the middle of a value.
            Assert.Throws<nsj.EOFException>(() => d.readInt());
            d.close();
            short[] sa = new short[2];
            d = new nsj.DataInputStream(new nsj.FileInputStream(fn));
            Assert.Equal(3L, d.skip(3));
            Assert.Equal(2, d.read(sa));
            Assert.Equal(new short[] { 0x04FF, -257 }, sa);
            d.close();
        }
        finally
        {
            File.Delete(fn);
        }
        Assert.ThrowsAny<nsj.IOException>(() => new nsj.FileInputStream(fn));
    }

    [Fact]
    public void ConnectorOpensResourcesScratchpadsAndFiles()
    {
        res("nstutest/c.bin", new byte[] { 4, 5, 6 });
        nsj.InputStream @is = nsj.Connector.openInputStream("resource:///nstutest/c.bin");
        Assert.Equal(new sbyte[] { 4, 5, 6 }, TUJLib.readInputStream(@is));
        @is.close();
        Assert.Equal(new sbyte[] { 4, 5, 6 }, TUJLib.readFile(nsj.Connector.s_sResDir + "nstutest/c.bin"));
        Assert.ThrowsAny<nsj.IOException>(() => nsj.Connector.openInputStream("resource:///nstutest/none.bin"));
        Assert.ThrowsAny<nsj.IOException>(() => TUJLib.readFile(nsj.Connector.s_sResDir + "nstutest/none.bin"));
        Assert.ThrowsAny<nsj.IOException>(() => nsj.Connector.open("ftp://localhost/x", nsj.Connector.READ_WRITE, 1));
        // The scratchpad is made in the data folder when missing, and read from pos; TUJLib's
        // scratchpad streams are the same file.
        string sp = nsj.Connector.s_sDataDir + "scratchpad_7.bin";
        if (File.Exists(sp))
            File.Delete(sp);
        nsj.DataInputStream d = nsj.Connector.openDataInputStream("scratchpad:///7;pos=0");
        Assert.True(File.Exists(sp));
        Assert.Throws<nsj.EOFException>(() => d.readInt());
        d.close();
        nsj.DataOutputStream dos = TUJLib.openDataOutputStreamScratchPad(7);
        dos.writeInt(654321);
        dos.writeInt(123456);
        dos.close();
        d = nsj.Connector.openDataInputStream("scratchpad:///7;pos=4");
        Assert.Equal(123456, d.readInt());
        d.close();
        d = TUJLib.openDataInputStreamScratchPad(7);
        Assert.Equal(654321, d.readInt());
        d.close();
        File.Delete(sp);
    }

    /// <summary>A 4x2 8-bit bitmap: top row red, green, red, green; bottom row blue.</summary>
    static TUBMP small()
    {
        TUBMP b = new TUBMP(4, 2, 8);
        for (int x = 0; x < 4; x++)
        {
            b.putPixel(x, 0, x % 2 == 0 ? 0xFF0000 : 0x00FF00);
            b.putPixel(x, 1, 0x0000FF);
        }
        return b;
    }

    [Fact]
    public void BmpIsBuiltReadBlittedAndExpanded()
    {
        TUBMP b = small();
        Assert.Equal(4, b.getWidth());
        Assert.Equal(2, b.getHeight());
        Assert.Equal(8, b.getBitsPixel());
        // The palette grows as colours are asked for.
        Assert.Equal(3, b.getClrUsed());
        Assert.Equal(0xFF0000, b.getPaletteBGRA(b.getCode(2, 0)));
        Assert.Equal(0x00FF00, b.getBGRA(1, 0));
        Assert.Equal(0x0000FF, b.getBGRA(3, 1));
        // Written out and read back.
        TUBMP c = new TUBMP(new nsj.ByteArrayInputStream(b.m_bb._array()));
        Assert.Equal(b.getBits(), c.getBits());
        Assert.Equal(0x00FF00, c.getBGRA(3, 0));
        // Blitted into a larger bitmap: colours are remapped into its palette.
        TUBMP d = new TUBMP(8, 4, 8);
        d.addPalette(0x123456);
        d.set(3, 1, b);
        Assert.Equal(0x123456, d.getBGRA(0, 0));
        Assert.Equal(0xFF0000, d.getBGRA(3, 1));
        Assert.Equal(0x00FF00, d.getBGRA(6, 1));
        Assert.Equal(0x0000FF, d.getBGRA(4, 2));
        Assert.Equal(0x123456, d.getBGRA(7, 1));
        Assert.Equal(0x123456, d.getBGRA(3, 3));
        // 32 bits a pixel, B G R X through the palette, in the file's bottom-up order.
        nsj.ByteBuffer bb = b.getBB32();
        Assert.Equal(32, bb.capacity());
        Assert.Equal(new sbyte[] { -1, 0, 0, 0 }, new sbyte[] { bb.get(0), bb.get(1), bb.get(2), bb.get(3) });
        Assert.Equal(new sbyte[] { 0, 0, -1, 0 }, new sbyte[] { bb.get(16), bb.get(17), bb.get(18), bb.get(19) });
        Assert.Same(bb, b.getBB32());
        // 24 bits a pixel: codes are the colours, rows padded to 4 bytes.
        TUBMP t = new TUBMP(3, 2, 24);
        t.putPixel(2, 1, 0x00ABCDEF);
        Assert.Equal(0xABCDEF, t.getCode(2, 1));
        Assert.Equal(24, t.getBits().Length);
        Assert.ThrowsAny<nsj.IOException>(() => new TUBMP("nstutest/none.bmp"));
    }

    [Fact]
    public void TextureDataIsMadeFromBmpStream()
    {
        TUBMP b = new TUBMP(3, 3, 8);
        b.putPixel(0, 0, 0x336699);
        TextureData td = new TextureData(new nsj.ByteArrayInputStream(b.m_bb._array()));
        // Sizes are padded to powers of two; an 8-bit image keeps its palette as colour maps.
        Assert.Equal(4, td.m_width);
        Assert.Equal(4, td.m_height);
        Assert.Equal(nsj.GL.GL_COLOR_INDEX, td.m_pixelFormat);
        Assert.Equal(16, td.m_buffer.capacity());
        Assert.Equal(0x33 / 255.0f, td.m_faMapR[0]);
        Assert.Equal(0x99 / 255.0f, td.m_faMapB[0]);
        TUBMP t = new TUBMP(4, 2, 24);
        t.putPixel(1, 1, 0x112233);
        td = new TextureData(new nsj.ByteArrayInputStream(t.m_bb._array()));
        Assert.Equal(nsj.GL.GL_BGR_EXT, td.m_pixelFormat);
        Assert.Equal(3, td.m_internalFormat);
        Assert.Equal(4, td.m_width);
        Assert.Equal(2, td.m_height);
        Assert.Equal(0x33, td.m_buffer.get(3));
        Assert.Null(td.m_faMapR);
    }

    static unsafe uint pixel(int x, int y)
    {
        byte* bp = stackalloc byte[4];
        Module1.glReadPixels(x, y, 1, 1, 0x1908u, 0x1401u, bp); // GL_RGBA, GL_UNSIGNED_BYTE
        return (uint)(bp[0] << 16 | bp[1] << 8 | bp[2]);
    }

    // ---- OpenGL: TUOGL draws through its GL object (nsj.GL11) into the shown test panel
    // (TugameGL); pixels are read back with glReadPixels, origin bottom-left.

    [Fact]
    public unsafe void TUOGLDrawsRectsColourArraysAndTextThroughItsGLObject()
    {
        TugameGL gl = TugameGL.get();
        uint[] px = new uint[5];
        int ink = 0;
        gl.paint(() =>
        {
            Module1.glMatrixMode(Module1.GL_PROJECTION);
            Module1.glPushMatrix();
            Module1.glLoadIdentity();
            Module1.glOrtho(0, 200, 0, 150, -1, 1);
            Module1.glMatrixMode(Module1.GL_MODELVIEW);
            Module1.glPushMatrix();
            Module1.glLoadIdentity();
            Module1.glDisable(Module1.GL_DEPTH_TEST);
            Module1.glDisable(Module1.GL_TEXTURE_2D);
            // ARGB through a float view of a direct buffer.
            TUOGL.fillRect(10f, 10f, 20f, 20f, unchecked((int)0xFFFF0000));
            // COLORREF (0x00BBGGRR) through a float array: blue.
            TUOGL.fillRect(50, 10, 0, 20, 20, 0xFF0000);
            // Short vertices with one colour a triangle, through a byte buffer.
            TUOGL.drawArraysCF(nsj.GL.GL_TRIANGLES, new int[] { 100, 10, 0, 140, 10, 0, 100, 50, 0, 140, 10, 0, 140, 50, 0, 100, 50, 0 },
                null, null, new int[] { 0x00FF00, 0xFFFF00 });
            px[0] = pixel(20, 20);
            px[1] = pixel(60, 20);
            px[2] = pixel(105, 15);
            px[3] = pixel(135, 45);
            px[4] = pixel(40, 40);
            // Text in GL mode: drawn through System.Drawing, top-left at screen (150, 60). The
            // screen size is shared state, so it is put back.
            int w = TUBase.s_iWidth, h = TUBase.s_iHeight;
            TUBase._wm_size(150, 200);
            sbyte* str = TULib.toPointerChar("駅");
            libOpenGL.drawString(null, str, 150, 60, 0xFFFFFF, null, 24);
            TUBase._wm_size(h, w);
            for (int y = 150 - 60 - 24; y < 150 - 60; y++)
                for (int x = 150; x < 174; x++)
                    if (pixel(x, y) != (TugameGL.CLEAR & 0xFFFFFF)) ++ink;
            Module1.glPopMatrix();
            Module1.glMatrixMode(Module1.GL_PROJECTION);
            Module1.glPopMatrix();
            Module1.glMatrixMode(Module1.GL_MODELVIEW);
        });
        Assert.Equal(new uint[] { 0xFF0000, 0x0000FF, 0x00FF00, 0xFFFF00, TugameGL.CLEAR & 0xFFFFFF }, px);
        Assert.InRange(ink, 100, 450);
    }
}
