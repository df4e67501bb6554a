namespace dratanix {
    using System;
    using dratanix;
    using nsj;
    using nstu;
    using Microsoft.VisualC;
    
    
    // TextBox
    public class TextBox : nsj.Object {
        
        // フィールド : public static int DISPLAY_ANY;
        public static int DISPLAY_ANY = 0;
        
        // フィールド : public static int DISPLAY_PASSWORD;
        public static int DISPLAY_PASSWORD = 1;
        
        // フィールド : public static int NUMBER;
        public static int NUMBER = 0;
        
        // フィールド : public static int ALPHA;
        public static int ALPHA = 1;
        
        // フィールド : public static int KANA;
        public static int KANA = 2;
        
        // メソッド : public void TextBox();
        public TextBox() {
        }
    }
}
