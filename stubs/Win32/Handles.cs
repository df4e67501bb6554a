// Stand-in for the Windows API: the native handle types the parts use as pointers (HDC, HWND, HGLRC, HFONT,
// HBITMAP, HINSTANCE). Windows is not here; a handle is a small number that the stand-in hands out.
public struct HDC__ { }
public struct HWND__ { }
public struct HGLRC__ { }
public struct HFONT__ { }
public struct HBITMAP__ { }
public struct HINSTANCE__ { }
