namespace dratanix {
    using System;
    using dratanix;
    using nsj;
    using nstu;
    using Microsoft.VisualC;
    
    
    // DoJaStorageService
    public class DoJaStorageService : nsj.Object {
        
        // フィールド : public static int SHARE_APPLICATION;
        public static int SHARE_APPLICATION = 8;
        
        // フィールド : public static int SHARE_CONTENTS_PROVIDER;
        public static int SHARE_CONTENTS_PROVIDER = 16;
        
        // フィールド : public static DoJaAccessToken s_dat;
        public static DoJaAccessToken s_dat = null;
        
        // メソッド : public static DoJaAccessToken getAccessToken(int access, int share);
        public static DoJaAccessToken getAccessToken(int access, int share) {
            // One shared token is returned whatever access and share values are passed; they are
            // not stored or checked.
            if ((s_dat == null)) {
                s_dat = new DoJaAccessToken();
            }
            DoJaAccessToken r = s_dat;
            return r;
        }
    }
}
