namespace dratanix {
    using System;
    using dratanix;
    using nsj;
    using nstu;
    using Microsoft.VisualC;
    
    
    // Folder
    public class Folder : nsj.Object {
        
        // メソッド : public File createFile(string fileName);
        public File createFile(string fileName) {
            // Every name is resolved under the relative Storage folder, so the path depends on the
            // current directory; create and get build the same File.
            File r = new File(("Storage/" + fileName));
            return r;
        }
        
        // メソッド : public File getFile(string fileName);
        public File getFile(string fileName) {
            File r = new File(("Storage/" + fileName));
            return r;
        }
    }
}
