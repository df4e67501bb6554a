namespace dratanix {
    using System;
    using dratanix;
    using nsj;
    using nstu;
    using Microsoft.VisualC;
    
    
    // FileDataInput
    public class FileDataInput : nsj.Object {
        
        // フィールド : public unsafe void* m_h;
        public unsafe void* m_h;
        
        // メソッド : public unsafe void FileDataInput(void* h);
        public unsafe FileDataInput(void* h) {
            // The handle is borrowed from the FileEntity that made it; close here does nothing, so
            // the entity must close it.
            m_h = h;
        }
        
        // メソッド : public void close();
        public void close() {
        }
    }
}
