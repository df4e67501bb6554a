namespace dratanix {
    using System;
    using dratanix;
    using nsj;
    using nstu;
    using Microsoft.VisualC;
    
    
    // StorageDevice
    public class StorageDevice : nsj.Object {
        
        // フィールド : public static StorageDevice s_o;
        public static StorageDevice s_o = null;
        
        // フィールド : public static Folder s_folder;
        public static Folder s_folder = null;
        
        // メソッド : public Folder getFolder(DoJaAccessToken accessToken);
        public Folder getFolder(DoJaAccessToken accessToken) {
            // One Folder is shared by every device instance; the access token is not checked.
            if ((s_folder == null)) {
                s_folder = new Folder();
            }
            Folder r = s_folder;
            return r;
        }
        
        // メソッド : public static StorageDevice getInstance(string deviceName);
        public static StorageDevice getInstance(string deviceName) {
            // The device name is ignored and every caller gets the same lazily created instance;
            // this is not thread-safe.
            if ((s_o == null)) {
                s_o = new StorageDevice();
            }
            StorageDevice r = s_o;
            return r;
        }
    }
}
