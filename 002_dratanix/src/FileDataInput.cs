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
        
        // メソッド : public unsafe void readFully(sbyte[] b);
        public unsafe void readFully(sbyte[] b) {
            // Reads until b is full; the file ending first throws EOFException, a handle that
            // can't be read IOException.
            uint n = 0;
            fixed (sbyte* p = b) {
                for (int off = 0; (off < b.Length); off = (off + ((int)(n)))) {
                    if ((global::Module1.ReadFile(m_h, (p + off), ((uint)((b.Length - off))), &n, null) == 0)) {
                        throw new nsj.IOException();
                    }
                    if ((n == 0)) {
                        throw new nsj.EOFException();
                    }
                }
            }
        }
        
        // メソッド : public long _read(int size);
        public long _read(int size) {
            // size bytes, high byte first, as Java's DataInput reads them.
            sbyte[] b = new sbyte[size];
            this.readFully(b);
            long R = 0;
            for (int i = 0; (i < size); i = (i + 1)) {
                R = ((R << 8) | ((long)((b[i] & 255))));
            }
            return R;
        }
        
        // メソッド : public sbyte readByte();
        public sbyte readByte() {
            sbyte R = ((sbyte)(this._read(1)));
            return R;
        }
        
        // メソッド : public short readShort();
        public short readShort() {
            short R = ((short)(this._read(2)));
            return R;
        }
        
        // メソッド : public int readInt();
        public int readInt() {
            int R = ((int)(this._read(4)));
            return R;
        }
        
        // メソッド : public long readLong();
        public long readLong() {
            long R = this._read(8);
            return R;
        }
    }
}
