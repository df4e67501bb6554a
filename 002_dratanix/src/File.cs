namespace dratanix {
    using System;
    using dratanix;
    using nsj;
    using nstu;
    using Microsoft.VisualC;
    
    
    // File
    public class File : nsj.Object {
        
        /// <summary>
        /// Win32 access mask bits, combined with OR for read-write access.
        /// </summary>
        private const uint GENERIC_READ = 2147483648u;
        
        private const uint GENERIC_WRITE = 1073741824u;
        
        // フィールド : public static int MODE_READ_ONLY;
        public static int MODE_READ_ONLY = 0;
        
        // フィールド : public static int MODE_WRITE_ONLY;
        public static int MODE_WRITE_ONLY = 1;
        
        // フィールド : public static int MODE_READ_WRITE;
        public static int MODE_READ_WRITE = 2;
        
        // フィールド : public string m_sFileName;
        public string m_sFileName;
        
        // メソッド : public void File(string fileName);
        public File(string fileName) {
            m_sFileName = fileName;
        }
        
        // メソッド : public FileEntity open(int mode);
        public FileEntity open(int mode) {
            uint dwDesiered;
            uint dwCreationDisposition;
            {
                int S_switch_ = mode;
                // Mode values are compared to the public static fields, so changing those fields
                // at run time changes how modes map.
                if ((S_switch_ == File.MODE_READ_ONLY)) {
                    dwDesiered = GENERIC_READ;
                    // Disposition 3 opens only an existing file, so reading a file that does not
                    // exist fails to open.
                    dwCreationDisposition = 3;
                }
                else if ((S_switch_ == File.MODE_WRITE_ONLY)) {
                    dwDesiered = GENERIC_WRITE;
                    // Disposition 2 always creates the file, truncating any existing content.
                    dwCreationDisposition = 2;
                }
                else {
                    // Any mode other than read-only or write-only is treated as read-write, and it
                    // keeps existing content, creating the file if it does not exist.
                    dwDesiered = (GENERIC_READ | GENERIC_WRITE);
                    dwCreationDisposition = 4;
                }
            }
            FileEntity r = new FileEntity(m_sFileName, dwDesiered, dwCreationDisposition);
            return r;
        }
    }
}
