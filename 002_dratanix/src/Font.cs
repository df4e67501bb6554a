namespace dratanix {
    using System;
    using dratanix;
    using nsj;
    using nstu;
    using Microsoft.VisualC;
    
    
    // Font
    public class Font : global::System.IDisposable {
        
        // フィールド : public static int FACE_SYSTEM;
        public static int FACE_SYSTEM = 0;
        
        // フィールド : public static int STYLE_PLAIN;
        public static int STYLE_PLAIN = 1880096768;
        
        // フィールド : public static int STYLE_BOLD;
        public static int STYLE_BOLD = 1880162304;
        
        // フィールド : public static int SIZE_MEDIUM;
        public static int SIZE_MEDIUM = 1879048704;
        
        // フィールド : public static int SIZE_SMALL;
        public static int SIZE_SMALL = 1879048448;
        
        // フィールド : public static int SIZE_TINY;
        public static int SIZE_TINY = 1879049216;
        
        // フィールド : public static dratanix.Font[] s_font;
        public static dratanix.Font[] s_font = new dratanix.Font[6];
        
        // フィールド : [nsj.doc (@brief = "フォントのサイズをを表します"),nsj.doc (@param = "+")] public int m_iSize;
        public int m_iSize;
        
        // フィールド : [nsj.doc (@brief = "フォントのハンドル")] public HFONT__* m_hf;
        public unsafe global::HFONT__* m_hf;
        
        // メソッド : [nsj.doc (@brief = "フォントの描画の Y 方向の描画開始位置を取得します。"),nsj.doc (@return = "フォントの描画の Y 方向の描画開始位置")] public int getAscent();
        public int getAscent() {
            // The ascent of the face the text is drawn with (see getBBoxWidth) at m_iSize pixels.
            global::System.Drawing.FontFamily ff = new global::System.Drawing.FontFamily("IPAGothic");
            int R = ((this.m_iSize * ff.GetCellAscent(global::System.Drawing.FontStyle.Regular)) / ff.GetEmHeight(global::System.Drawing.FontStyle.Regular));
            return R;
        }
        
        // メソッド : 固定幅、高さのを返します。
        public static dratanix.Font getFont(int type, int wi, int he) {
            // Fixed width and height fonts are never cached, so the caller owns and must dispose
            // the handle.
            dratanix.Font tfont = null;
            tfont = new dratanix.Font(type, wi, he);
            dratanix.Font R = tfont;
            return R;
        }
        
        // メソッド : [nsj.doc (@brief = "指定したタイプのフォント オブジェクトを取得します。"),nsj.doc (@return = "指定したタイプのフォント オブジェクト")] public static dratanix.Font getFont(int type);
        public static dratanix.Font getFont(int type) {
            // Cached by style and size index; six slots match two styles times three sizes.
            int i = _toIndex(type);
            if ((dratanix.Font.s_font[i] == null)) {
                dratanix.Font.s_font[i] = new dratanix.Font(type);
            }
            dratanix.Font R = dratanix.Font.s_font[i];
            return R;
        }
        
        // メソッド : [nsj.doc (@brief = "指定したタイプおよびサイズのフォント オブジェクトを取得します。"),nsj.doc (@return = "指定したタイプおよびサイズのフォント オブジェクト")] public static dratanix.Font getFont(int type, int fontSize);
        public static dratanix.Font getFont(int type, int fontSize) {
            dratanix.Font tfont = null;
            // The type is ignored for explicit sizes and the result is not cached.
            tfont = new dratanix.Font(type, fontSize);
            dratanix.Font R = tfont;
            return R;
        }
        
        // メソッド : [nsj.doc (@brief = "フォント オブジェクトのタイプからフォント配列のインデックスを取得します。"),nsj.doc (@return = "フォント配列のインデックス")] public static int _toIndex(int type);
        public static int _toIndex(int type) {
            // Style picks the row and size the column; for example bold (1) with small (1) gives
            // index 4.
            int R = ((_toStyle(type) * 3) + _toSize(type));
            return R;
        }
        
        // メソッド : [nsj.doc (@brief = "フォント オブジェクトのタイプからフォント配列でのスタイルを取得します。"),nsj.doc (@return = "フォント配列でのスタイル")] public static int _toSize(int type);
        public static int _toSize(int type) {
            int R;
            // Tiny is tested first because its mask shares bits with the others; anything that is
            // neither tiny nor small counts as medium.
            if (((type & 1879049216) 
                        == 1879049216)) {
                R = 0;
            }
            else {
                if (((type & 1879048448) 
                            == 1879048448)) {
                    R = 1;
                }
                else {
                    R = 2;
                }
            }
            return R;
        }
        
        // メソッド : [nsj.doc (@brief = "フォント オブジェクトのタイプからスタイルのインデックスを取得します。"),nsj.doc (@return = "スタイルのインデックス")] public static int _toStyle(int type);
        public static int _toStyle(int type) {
            int R;
            // Only types carrying every plain bit count as plain; everything else is bold.
            if (((type & 1880096768) 
                        == 1880096768)) {
                R = 0;
            }
            else {
                R = 1;
            }
            return R;
        }
        
        // メソッド : [nsj.doc (@brief = "サポートしているすべてのフォント サイズを返します。"),nsj.doc (@return = "サポートしているすべてのフォント サイズ")] public static int[] getSupportedFontSizes();
        public static int[] getSupportedFontSizes() {
            int len;
            int[] R = null;
            {
                int minSize;
                if ((nstu.TUBase.s_getWidth() < nstu.TUBase.s_getHeight())) {
                    minSize = nstu.TUBase.s_getWidth();
                }
                else {
                    minSize = nstu.TUBase.s_getHeight();
                }
                // One size per 10 pixels of the shorter side; for example 240 by 320 gives sizes 1
                // to 24. Under 10 pixels the array is empty.
                len = (minSize / 10);
                R = new int[len];
                {
                    int i = 0;
                    for (
                    ; (i < len); 
                    i = (i + 1)) {
                        R[i] = (i + 1);
                    }
                }
            }
            int[] R2 = R;
            return R2;
        }
        
        // メソッド : static unsafe[nsj.doc (@brief = "デストラクタ")] public void _delete(dratanix.Font f);
        public static unsafe void _delete(dratanix.Font f) {
            // The handle is freed and set to null, so a later Dispose does not free it again.
            global::Module1.DeleteObject(f.m_hf);
            f.m_hf = null;
        }
        
        // メソッド : [nsj.doc (@brief = "指定のフォント サイズのフォント オブジェクトを取得します。"),nsj.doc (@param = "fontSize [IN] フォント サイズ"),nsj.doc (@return = "指定のフォント サイズのフォント オブジェクト")] public static dratanix.Font _getFont(int fontSize);
        public static dratanix.Font _getFont(int fontSize) {
            dratanix.Font tfont = dratanix.Font.getFont(dratanix.Font.FACE_SYSTEM, fontSize);
            dratanix.Font R = tfont;
            return R;
        }
        
        // メソッド : public static int _getSize(int type, int ss);
        public static int _getSize(int type, int ss) {
            int R;
            // The size code sits in bits 8 to 15 of the type.
            int size = ((type >> 8) & 255);
            {
                int S_switch_ = size;
                if ((S_switch_ == 1)) {
                    // The divisor sets the font height from the screen; for example with a 240
                    // pixel side, code 1 gives 16, code 2 gives 24 and others give 12. Even values
                    // only.
                    R = (((ss / 30) * 2));
                }
                else if ((S_switch_ == 2)) {
                    R = (((ss / 20) * 2));
                }
                else {
                    R = (((ss / 40) * 2));
                }
            }
            return R;
        }
        
        // メソッド : [nsj.doc (@brief = "フォント オブジェクトのタイプからフォント配列からサイズを取得します。"),nsj.doc (@return = "フォント配列のインデックス")] public static int _getSize(int type);
        public static int _getSize(int type) {
            int R = dratanix.Font._getSize(type, nstu.GrphBase.s_gi.getWidthHeightMin());
            return R;
        }
        
        // メソッド : 画面サイズの変更時の処理をします。
        public static void _wm_size() {
            {
                // Cached handles were sized for the old screen; clearing the slots makes the next
                // getFont rebuild them at the new size.
                int len = (dratanix.Font.s_font.Length - 1);
                for (
                ; (len >= 0); 
                len = (len - 1)) {
                    if ((dratanix.Font.s_font[len] != null)) {
                        dratanix.Font._delete(dratanix.Font.s_font[len]);
                        dratanix.Font.s_font[len] = null;
                    }
                }
            }
        }
        
        // メソッド : [nsj.doc (@brief = "コピー コンストラクタ"),nsj.doc (@param = "obj [IN] コピー元のオブジェクト")] public void Font(dratanix.Font obj);
        public unsafe Font(dratanix.Font obj) {
            this.m_iSize = obj.m_iSize;
            // A separate handle of the same size is made, so each object owns its own font.
            this.m_hf = ((obj.m_hf != null) ? ((global::HFONT__*)(nstu.libGDI.createHFont(this.m_iSize, 0))) : null);
        }
        
        // メソッド : public void Font(int type, int wi, int he);
        public Font(int type, int wi, int he) {
            int size;
            // Width scaled by screen height over the requested height, capped by screen width; he
            // must not be zero.
            if ((((nstu.TUBase.s_iHeight * wi) / he) 
                        < nstu.TUBase.s_iWidth)) {
                size = ((nstu.TUBase.s_iHeight * wi) / he);
            }
            else {
                size = nstu.TUBase.s_iWidth;
            }
            this.Font_main(type, size);
        }
        
        // メソッド : [nsj.doc (@brief = "コンストラクタ")] public void Font(int type, int fontSize);
        public Font(int type, int fontSize) {
            // The type is ignored; the font size is used directly as the height.
            this.Font_main2(fontSize);
        }
        
        // メソッド : public void Font(int type);
        public Font(int type) {
            int size;
            // The shorter screen side sets the scale.
            if ((nstu.TUBase.s_iHeight < nstu.TUBase.s_iWidth)) {
                size = nstu.TUBase.s_iHeight;
            }
            else {
                size = nstu.TUBase.s_iWidth;
            }
            this.Font_main(type, size);
        }
        
        // メソッド : [nsj.doc (@brief = "コンストラクタ")] public void Font();
        public Font() {
        }
        
        // メソッド : [nsj.doc (@brief = "デストラクタ")] public unsafe void ~Font();
        private unsafe void dp() {
            if ((this.m_hf != null)) {
                global::Module1.DeleteObject(this.m_hf);
                this.m_hf = null;
            }
        }
        
        // メソッド : [nsj.doc (@brief = "デストラクタ")] public unsafe void ~Font();
        private unsafe void dq() {
            if ((this.m_hf != null)) {
                global::Module1.DeleteObject(this.m_hf);
                this.m_hf = null;
            }
        }
        
        // メソッド : [nsj.doc (@brief = "代入オペレータ")] public unsafe void operator=(dratanix.Font f);
        public unsafe void op_Assign(dratanix.Font f) {
            try {
                this.m_iSize = f.m_iSize;
                // The handle is taken from f and cleared there, so disposing f leaves this
                // object's handle intact.
                this.m_hf = f.m_hf;
                f.m_hf = null;
            }
            finally {
                if ((f != null)) {
                    f.Dispose();
                }
            }
        }
        
        // メソッド : public void Font_main(int type, int ss);
        public void Font_main(int type, int ss) {
            this.Font_main2(dratanix.Font._getSize(type, ss));
        }
        
        // メソッド : [nsj.doc (@brief = "メインコンストラクタ")] public unsafe void Font_main2(int size);
        public unsafe void Font_main2(int size) {
            {
                int ss;
                // Sizes below 4 are raised to 4, so a zero or negative size still yields a usable
                // font.
                if ((4 > size)) {
                    ss = 4;
                }
                else {
                    ss = size;
                }
                this.m_iSize = ss;
            }
            // The font is made through a GDI helper and the handle is owned by this object until
            // Dispose.
            this.m_hf = ((global::HFONT__*)(nstu.libGDI.createHFont(this.m_iSize, 0)));
        }
        
        // メソッド : public int getBBoxWidth(string str);
        public int getBBoxWidth(string str) {
            // Measured as the text is drawn (nstu.libGDI and nstu.libOpenGL): the gothic face
            // at m_iSize pixels, without padding.
            int R;
            using (global::System.Drawing.Bitmap b = new global::System.Drawing.Bitmap(1, 1))
            using (global::System.Drawing.Graphics g = global::System.Drawing.Graphics.FromImage(b))
            using (global::System.Drawing.Font f = new global::System.Drawing.Font(new global::System.Drawing.FontFamily("IPAGothic"), this.m_iSize, global::System.Drawing.GraphicsUnit.Pixel)) {
                R = ((int)(global::System.Math.Ceiling(g.MeasureString(str, f, global::System.Drawing.PointF.Empty, global::System.Drawing.StringFormat.GenericTypographic).Width)));
            }
            return R;
        }
        
        // メソッド : [nsj.doc (@brief = "フォントのサイズを取得しま???"),nsj.doc (@return = "フォントの高さ")] public int getHeight();
        public int getHeight() {
            int R = this.m_iSize;
            return R;
        }
        
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                this.dp();
            }
            else {
                this.dq();
            }
        }
        
        public void Dispose() {
            // Dispose frees the handle and skips finalization; the null check guards against
            // deleting it twice.
            this.Dispose(true);
            global::System.GC.SuppressFinalize(this);
        }
    }
}
