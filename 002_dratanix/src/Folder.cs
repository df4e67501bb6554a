namespace dratanix {
    using System;
    using dratanix;
    using nsj;
    using nstu;
    using Microsoft.VisualC;
    
    
    // Folder
    public class Folder : nsj.Object {
        
        // フィールド : public static string s_sDataDir;
        /// <summary>
        /// The data folder beside the running program; the Storage folder lives in it.
        /// </summary>
        public static string s_sDataDir = (AppDomain.CurrentDomain.BaseDirectory + "data/");
        
        // メソッド : public File createFile(string fileName);
        public File createFile(string fileName) {
            // Every name is resolved under the Storage folder of the data folder; create and get
            // build the same File.
            File r = new File((s_sDataDir + "Storage/" + fileName));
            return r;
        }
        
        // メソッド : public File getFile(string fileName);
        public File getFile(string fileName) {
            File r = new File(("Storage/" + fileName));
            return r;
        }
    }
}
