// Stand-in for the Windows API: the kernel32 file calls CreateFileA, ReadFile and WriteFile, done with
// System.IO.FileStream. The handle is a number in the stand-in's table, so CloseHandle closes the stream.
using System.IO;

public static unsafe partial class Module1
{
    public const uint GENERIC_READ = 0x80000000;
    public const uint GENERIC_WRITE = 0x40000000;

    /// <summary>
    /// dwCreationDisposition: 1 CREATE_NEW, 2 CREATE_ALWAYS, 3 OPEN_EXISTING, 4 OPEN_ALWAYS,
    /// 5 TRUNCATE_EXISTING. Returns INVALID_HANDLE_VALUE (-1) when the file can't be opened; the
    /// folder of a created file is made as needed.
    /// </summary>
    public static void* CreateFileA(string lpFileName, uint dwDesiredAccess, uint dwShareMode, void* lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, void* hTemplateFile)
    {
        FileAccess access = (dwDesiredAccess & GENERIC_WRITE) == 0 ? FileAccess.Read
            : (dwDesiredAccess & GENERIC_READ) == 0 ? FileAccess.Write : FileAccess.ReadWrite;
        FileMode mode = dwCreationDisposition == 1 ? FileMode.CreateNew : dwCreationDisposition == 2 ? FileMode.Create
            : dwCreationDisposition == 4 ? FileMode.OpenOrCreate : dwCreationDisposition == 5 ? FileMode.Truncate : FileMode.Open;
        try
        {
            if (mode != FileMode.Open && mode != FileMode.Truncate)
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(lpFileName));
                if (dir != null) Directory.CreateDirectory(dir);
            }
            return newHandle(new FileStream(lpFileName, mode, access, FileShare.ReadWrite));
        }
        catch (IOException) { }
        catch (System.UnauthorizedAccessException) { }
        catch (System.ArgumentException) { }
        catch (System.NotSupportedException) { }
        return (void*)-1;
    }

    /// <summary>Reads up to nNumberOfBytesToRead bytes; at the end of the file *lpNumberOfBytesRead is 0.</summary>
    public static int ReadFile(void* hFile, void* lpBuffer, uint nNumberOfBytesToRead, uint* lpNumberOfBytesRead, void* lpOverlapped)
    {
        Stream s = getHandle(hFile) as Stream;
        if (lpNumberOfBytesRead != null) *lpNumberOfBytesRead = 0;
        if (s == null || !s.CanRead) return 0;
        byte[] b = new byte[nNumberOfBytesToRead];
        int n = s.Read(b, 0, b.Length);
        for (int i = 0; i < n; i++) ((byte*)lpBuffer)[i] = b[i];
        if (lpNumberOfBytesRead != null) *lpNumberOfBytesRead = (uint)n;
        return 1;
    }

    public static int WriteFile(void* hFile, void* lpBuffer, uint nNumberOfBytesToWrite, uint* lpNumberOfBytesWritten, void* lpOverlapped)
    {
        Stream s = getHandle(hFile) as Stream;
        if (lpNumberOfBytesWritten != null) *lpNumberOfBytesWritten = 0;
        if (s == null || !s.CanWrite) return 0;
        byte[] b = new byte[nNumberOfBytesToWrite];
        for (int i = 0; i < b.Length; i++) b[i] = ((byte*)lpBuffer)[i];
        s.Write(b, 0, b.Length);
        s.Flush();
        if (lpNumberOfBytesWritten != null) *lpNumberOfBytesWritten = nNumberOfBytesToWrite;
        return 1;
    }
}
