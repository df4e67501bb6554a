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
        
        // メソッド : public unsafe void write(sbyte[] b, int off, int len);
        public unsafe void write(sbyte[] b, int off, int len) {
            uint n = 0;
            fixed (sbyte* p = b) {
                if ((global::Module1.WriteFile(m_h, (p + off), ((uint)(len)), &n, null) == 0)) {
                    throw new nsj.IOException();
                }
            }
        }
        
        // メソッド : public void _write(long v, int size);
        public void _write(long v, int size) {
            // The low size bytes of v, high byte first, as Java's DataOutput writes them.
            sbyte[] b = new sbyte[size];
            for (int i = (size - 1); (i >= 0); i = (i - 1)) {
                b[i] = ((sbyte)(v));
                v = (v >> 8);
            }
            this.write(b, 0, size);
        }
        
        // メソッド : public void writeByte(int v);
        public void writeByte(int v) {
            this._write(v, 1);
        }
        
        // メソッド : public void writeShort(int v);
        public void writeShort(int v) {
            this._write(v, 2);
        }
        
        // メソッド : public void writeInt(int v);
        public void writeInt(int v) {
            this._write(v, 4);
        }
        
        // メソッド : public void writeLong(long v);
        public void writeLong(long v) {
            this._write(v, 8);
        }
    }
}
