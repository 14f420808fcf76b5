/*
 * A static facade that forwards every file operation to FileIO. Reads and writes each come as text
 * stream or binary, and each of those either passes the fixed CRYPTO_SEED or passes -1 in its
 * place. The CryptoNo variants differ from their partners only in that argument. Each Read variant
 * mirrors a Write variant by passing the same seed and the matching reader type. The optional
 * failure, end and async arguments pass through unchanged.
 */
using System;

/* ================================================================================*/
/* CLASS         : FileManager                                                     */
/* <summary>                                                                       */
/* ファイルマネージャー                                                            */
/* </summary>                                                                      */
/* ================================================================================*/
public static class FileManager
{
    /// <summary>
    /// Passed as the seed by every read and write without CryptoNo in its name, so both directions
    /// share one value.
    /// </summary>
    private static readonly Int32 CRYPTO_SEED = 141421356;

    /* ================================================================================*/
    /* PUBLIC   FUNCTION                                                               */
    /* ================================================================================*/
    public static void Write	(String path, Action<FileIO.IFileWriter> writer, Action<String> faild = null, Action end = null, Boolean isAsync = false)
    { FileIO.WriteFile<FileStreamWriter>(path, CRYPTO_SEED, writer, faild, end, isAsync); }

    /// <summary>
    /// Same as Write, except that -1 goes where the seed goes.
    /// </summary>
    public static void WriteCryptoNo	(String path, Action<FileIO.IFileWriter> writer, Action<String> faild = null, Action end = null, Boolean isAsync = false)
    { FileIO.WriteFile<FileStreamWriter>(path, -1, writer, faild, end, isAsync); }

    /// <summary>
    /// Binary counterpart of Write: it uses FileBinaryWriter with the shared seed.
    /// </summary>
    public static void WriteBinary	(String path, Action<FileIO.IFileWriter> writer, Action<String> faild = null, Action end = null, Boolean isAsync = false)
    { FileIO.WriteFile<FileBinaryWriter>(path, CRYPTO_SEED, writer, faild, end, isAsync); }

    public static void WriteBinaryCryptoNo	(String path, Action<FileIO.IFileWriter> writer, Action<String> faild = null, Action end = null, Boolean isAsync = false)
    { FileIO.WriteFile<FileBinaryWriter>(path, -1, writer, faild, end, isAsync); }

    /// <summary>
    /// Matches Write: FileStreamReader with the same seed that Write passes.
    /// </summary>
    public static void Read	(String path, Action<FileIO.IFileReader> reader, Action<String> faild = null, Action end = null, Boolean isAsync = false)
    { FileIO.ReadFile<FileStreamReader>(path, CRYPTO_SEED, reader, faild, end, isAsync); }

    public static void ReadCryptoNo	(String path, Action<FileIO.IFileReader> reader, Action<String> faild = null, Action end = null, Boolean isAsync = false)
    { FileIO.ReadFile<FileStreamReader>(path, -1, reader, faild, end, isAsync); }

    public static void ReadBinary	(String path, Action<FileIO.IFileReader> reader, Action<String> faild = null, Action end = null, Boolean isAsync = false)
    { FileIO.ReadFile<FileBinaryReader>(path, CRYPTO_SEED, reader, faild, end, isAsync); }

    public static void ReadBinaryCryptoNo	(String path, Action<FileIO.IFileReader> reader, Action<String> faild = null, Action end = null, Boolean isAsync = false)
    { FileIO.ReadFile<FileBinaryReader>(path, -1, reader, faild, end, isAsync); }

    /// <summary>
    /// These file and directory helpers forward straight to FileIO and add no checks of their own.
    /// </summary>
    public static Boolean IsFileExists	(String path)
    { return FileIO.IsFileExists(path); }

    public static Boolean DeleteFile	(String path)
    { return FileIO.DeleteFile(path); }

    public static void MoveFile	(String src, String dst)
    { FileIO.MoveFile(src, dst); }

    /// <summary>
    /// files is passed by reference and handed straight to FileIO, along with the pattern and the
    /// subfolder switch.
    /// </summary>
    public static void GetAllFiles	(String folder, String searchPattern, ref System.Collections.ArrayList files, Boolean isSubFolderCheck = false)
    { FileIO.GetAllFiles(folder, searchPattern, ref files, isSubFolderCheck); }

    public static Boolean IsDirectoryExists	(String folder)
    { return FileIO.IsDirectoryExists(folder); }

    public static Boolean DeleteDirectory	(String path)
    { return FileIO.DeleteDirectory(path); }
}
