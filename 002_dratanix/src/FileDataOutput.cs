namespace dratanix {
    using System;
    using dratanix;
    using nsj;
    using nstu;
    using Microsoft.VisualC;
    
    
    // FileDataOutput
    public class FileDataOutput : nsj.Object {
        
        // フィールド : public unsafe void* m_h;
        public unsafe void* m_h;
        
        // メソッド : public unsafe void FileDataOutput(void* h);
        public unsafe FileDataOutput(void* h) {
            // The handle is shared with the owning FileEntity; close and flush do nothing, so only
            // the entity releases it.
            m_h = h;
        }
        
        // メソッド : public void close();
        public void close() {
        }
        
        // メソッド : public void flush();
        public void flush() {
        }
    }
}
