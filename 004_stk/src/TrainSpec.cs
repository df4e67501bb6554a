/*
 * Keeps a shared table of train specs, each parsed from the first line of a folder's spec.txt, and
 * reads that folder's texture and per-car model files when they are asked for. load fills the
 * static array s_o through add and gives each spec its index as id; the static getters then look
 * specs up by that index. Some getters check the index and return a fallback, while others index
 * the array directly. Car models are built on first use and cached per spec, and setTexture gives
 * one texture to every car model.
 */
using nsj;
using nstu;
using jp.sytelio.free.tugame;
using jp.sytelio.free.stk;
using JObject = nsj.Object;
using J_String = nsj.String;
using JSystem = nsj.System;

internal partial class TrainSpec : JObject
{
    /// <summary>
    /// Grows by one element for each add; its indexes are the spec numbers that the static methods
    /// take.
    /// </summary>
    public static TrainSpec[] s_o = new TrainSpec[0];

    public string m_name;
    public int m_speed;
    public int m_accelera;
    public int m_breaking;
    public int m_middle;
    public int m_length;

    public string m_dir;
    public int[] m_palette;
    public int m_id;
    public int m_color;
    public TU3D[] m_t3d;

    public TrainSpec(string dir, J_String str, int id){
        J_String[] a=null;
        a=TUJLib.split(str,9);
        m_name=a[0]._toString();
        m_speed=Integer.parseInt(a[1]);
        m_accelera=Integer.parseInt(a[2]);
        m_breaking=Integer.parseInt(a[3]);
        m_middle=Integer.parseInt(a[4]);
        m_length=Integer.parseInt(a[5]);
        m_dir=dir;
        int i=0;
        int l=a.Length;
        // Fields after the first six are hex palette values for texture palette slots 1, 2 and so
        // on; -1 keeps the texture's own colour and values of -2 or less are replaced by a given
        // colour.
        int j=l-6;
        m_palette=new int[j];
        for(i=6;i<l;i++){
            m_palette[i-6]=Integer.parseInt(a[i],16);
        }
        // load passes size() before calling add, so m_id equals the spec's index in s_o.
        m_id=id;
        // Must come last, since createColor reads m_palette, m_dir and m_id.
        m_color=createColor();
    }

    public static int add(TrainSpec obj){
        int i;
        // The new spec goes in the slot just past the old end, and that slot's index is returned.
        i=size();
        resize(i+1);
        s_o[i]=obj;
        return i;
    }
   
//色
    public int createColor(){
        // The first -2 entry takes the texture's own colour from that slot; otherwise the first
        // entry that is not -1 is used; otherwise a colour is derived from the id.
        int i;

        for(i=0;i<m_palette.Length;i++){
            if(m_palette[i]==-2){
                return readBMP().getPalette(i+1);
            }
        }
        for(i=0;i<m_palette.Length;i++){
            if(m_palette[i]!=-1){
                return m_palette[i];
            }
        }

        int r,g,b;
        // For id 5: r=1*255/2=127, g=0*102+153=153, b=(85+170)-85=170, so the result is
        // 127*65536+153*256+170.
        r=(m_id/4)*255/2;
        g=((m_id/2)&1)*102+153;
        b=((m_id&1)*85+170)-(m_id/4)*85;
        return r*65536+g*256+b;
    }
//加速
    public static int getAcceleration(int i){
        return s_o[i].m_accelera;
    }
//配列
    public int[] getAlphaColor(){
        int[] ary;
        // A missing alpha.txt gives three zeros instead of null.
        ary=getArrayNull("alpha.txt");
        if(ary==null){
            ary=new int[3];
        }
        return ary;
    }
    public int[] getArray(string str,int n){
        // getArray("x",2) reads x_2.txt from the spec's folder.
        str=str+"_";
        str=str+n;
        str=str+".txt";
        return getArray(str);
    }
    public int[] getArray(string str){
        return TUJLib.readFileIntAry(m_dir+"/"+str);
    }
    public int[] getArrayNull(string str){
        try{
            return getArray(str);
        }
        catch(IOException){
            return null;
        }
    }
    public int[][] getJag(string str,int n){
        str=str+"_";
        str=str+n;
        str=str+".txt";
        return getJag(str);
    }
    public int[][] getJag(string str){
        return TUJLib.readFileIntJag(m_dir+"/"+str);
    }
    public float[][] getJagf(string str,int n){
        str=str+"_";
        str=str+n;
        str=str+".txt";
        return getJagf(str);
    }
    public float[][] getJagf(string str){
        return TUJLib.readFileFloatJag(m_dir+"/"+str);
    }
//減速
    public static int getBreaking(int i){
        return s_o[i].m_breaking;
    }
//色
    public static int getColor(int i){
        // Out-of-range indexes return -1 here, 0 from getMiddle, null from getName and 1 from
        // getSpeed.
        if(isValid(i)!=0){
            return s_o[i].m_color;
        }else{
            return -1;
        }
    }
//長さ
    public static int getLength(int i){
        return s_o[i].m_length;
    }
//中間車両数
    public static int getMiddle(int i){
        if(isValid(i)!=0){
            return s_o[i].m_middle;
        }else{
            return 0;
        }
    }
//名前
    public static string getName(int i){
        if(isValid(i)!=0){
            return s_o[i].m_name;
        }else{
            return null;
        }
    }
//値段
    public static int getPrice(int i){
        // The speed is divided by 5 in integer arithmetic, and the division by 256000 happens
        // before the multiplication by 2500, so every price is a multiple of 2500.
        int p=(int)(Sub.pow_2_8(getSpeed(i)/5)*10000L/256000L*2500L);
        return p;
    }
//配列
    public int[] getReplaceColor(){
         return getArrayNull("replace.txt");
    }
//最高速度
    public static int getSpeed(int i){
        if(isValid(i)!=0){
            return s_o[i].m_speed;
        }else{
            return 1;
        }
    }
//正常な値
    public static byte isValid(int i){
        byte b;
        if(i>=0 && i<size()){
            b=1;
        }else{
            b=0;
        }
        return b;
    }
//新サイズ
    public static void resize(int n){
        TrainSpec[] old;
        old=new TrainSpec[n];
        // Copies as many old entries as fit, so shrinking drops the entries at the end.
        if(n>0 && s_o!=null){
            int a;
            if(n<s_o.Length){
                a=n;
            }else{
                a=s_o.Length;
            }
            JSystem.arraycopy(s_o,0,old,0,a);
        }
        s_o=old;
    }
//サイズ
    public static int size(){
        return s_o.Length;
    }
//BMP
    public BMP readBMP(){
        return new BMP(TUJLib.readSBYTEArray(m_dir+"/texture.bmp"));
    }
    public BMP getBMP(int c){
        int i;
        BMP b=null;

        b=readBMP();
        // Palette slots are numbered from 1, so entry i sets slot i+1; -1 entries leave the slot
        // unchanged.
        for(i=m_palette.Length-1;i>=0;i--){
            int a;
            a=m_palette[i];
            if(a<=-2){
                b.setPalette(i+1,c);
            }else if(a>=0){
                b.setPalette(i+1,a);
            }
        }
        return b;
    }
//テクスチャ
    public static TUTexture getTexture(int i,int c){
        if(isValid(i)!=0){
            return s_o[i].getTexture(c);
        }else{
            return null;
        }
    }
    public TUTexture getTexture(int c){
        try{
            // If any of the files cannot be read, there is no texture and the result is null.
            return new TUTexture(getBMP(c),getAlphaColor(),getReplaceColor());
        }catch(IOException){
            return null;
        }
    }
//法線
    public static int[][] getNormalJag(int i,int n){
        return s_o[i].getNormalJag(n);
    }
    public int[][] getNormalJag(int n){
        return getJag("normal",n);
    }
//テクスチャ座標
    public static int[][] getTextureCoordJag(int i,int n){
        return s_o[i].getTextureCoordJag(n);
    }
    public int[][] getTextureCoordJag(int n){
        return getJag("coordinate",n);
    }
//頂点
    public static float[][] getVertexJagf(int i,int n){
        return s_o[i].getVertexJagf(n);
    }
    public float[][] getVertexJagf(int n){
        float[][] f=null;
        f=getJagf("vertex",n);
        int i;

        for(i=f.Length-1;i>=0;i--){
            int j;
            for(j=f[i].Length-1;j>=0;j--){
                // Every coordinate in the file is multiplied by ten.
                f[i][j]=(float)(f[i][j]*10.0);
            }
        }
        return f;
    }
//3Dオブジェクト
    public static TU3D getTU3D(int i,int n){
        if(isValid(i)!=0){
            return s_o[i].getTU3D(n);
        }else{
            return null;
        }
    }
    public TU3D getTU3D(int n){
        // The cache has one slot per middle car, so n must be below m_middle.
        if(m_t3d==null){
            m_t3d=new TU3D[m_middle];
        }
        if(m_t3d[n]==null){
            m_t3d[n]=new TU3D(getVertexJagf(n),getTextureCoordJag(n),getNormalJag(n));
        }
        return m_t3d[n];
    }
//テクスチャ
    public static void setTexture(int i,TUTexture tex,byte nor){
        if(isValid(i)!=0){
            s_o[i].setTexture(tex,nor);
        }
    }
    public void setTexture(TUTexture tex,byte nor){
        int i;
        // Every car model of the spec takes the texture; models not built yet are built here.
        for(i=0;i<m_middle;i++){
            getTU3D(i).setTexture(tex,nor);
        }
    }
//読込
    public static void load(string[] dirs){
        int i;
        // Each folder sits in the resource folder beside the program and holds its spec line in
        // spec.txt; the spec's files are read from there too. A folder that cannot be read is
        // skipped.
        for(i=0;i<dirs.Length;i++){
            string dir="resource:///"+dirs[i];
            try{
                sbyte[][] l=TUJLib.readFileCRLF(dir+"/spec.txt");
                // Only the first line of spec.txt is parsed.
                add(new TrainSpec(dir,new J_String(l[0],0,l[0].Length),size()));
            }catch(IOException){
            }
        }
    }
}
