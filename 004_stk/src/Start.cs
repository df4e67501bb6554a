// placeholder so that the program project builds; the start (Main and its host) replaces it.
internal static class Start { [System.STAThread] static void Main() { } }
