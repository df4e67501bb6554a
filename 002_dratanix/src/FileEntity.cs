namespace dratanix {
    using System;
    using dratanix;
    using nsj;
    using nstu;
    using Microsoft.VisualC;
    
    
    // FileEntity
    public class FileEntity : nsj.Object {
        
        // フィールド : public unsafe void* m_h;
        public unsafe void* m_h;
        
        // メソッド : public unsafe void FileEntity(string sFileName, uint dwDesiredAccess, uint dwCreationDisposition);
        public unsafe FileEntity(string sFileName, uint dwDesiredAccess, uint dwCreationDisposition) {
            // Access and disposition are passed through as given by File.open.
            m_h = nstu.TULib.CreateFileA(sFileName, dwDesiredAccess, dwCreationDisposition);
        }
        
        // メソッド : public unsafe void close();
        public unsafe void close() {
            // Every reader and writer opened from this entity shares this handle, so none may be
            // used after this call.
            global::Module1.CloseHandle(m_h);
        }
        
        // メソッド : public unsafe FileDataInput openDataInput();
        public unsafe FileDataInput openDataInput() {
            // No new handle is opened; the reader wraps the entity's own handle.
            FileDataInput r = new FileDataInput(m_h);
            return r;
        }
        
        // メソッド : public unsafe FileDataOutput openDataOutput();
        public unsafe FileDataOutput openDataOutput() {
            // Like the reader, the writer shares the entity's handle rather than owning one.
            FileDataOutput r = new FileDataOutput(m_h);
            return r;
        }
    }
}
