/*
 * Unpacks a zip archive into a target folder and can pack a folder into a zip file.
 * StartUnZipAsync runs on a worker thread and writes an entry only when its resolved path stays
 * under the target root and no file of that name exists there. It then requires a fixed executable
 * at the target's top level. On any failure the whole target folder is deleted and false is
 * returned. CopyPathAsync and TryCopyPathAsync wrap the packing step and report any exception as
 * false.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;

public sealed partial class ZipExtractor
{
    public string DestinationPath = string.Empty;
    public ZipExtractor(string _path)
    {
        DestinationPath = _path;
    }
    /// <summary>
    /// TargetPath goes into StartUnZipAsync's second parameter, so it becomes the extraction folder
    /// and SourcePath is the archive.
    /// </summary>
    public async Task<bool> ExtractArchiveAsync(string TargetPath, string SourcePath)
    {
        return await StartUnZipAsync(SourcePath, TargetPath);
    }
    private async Task<bool> StartUnZipAsync(string SourceArchive, string TargetDirectory)
    {
        // Normalizing to backslashes lets the prefix test in IsInsideDirectory compare paths
        // written with either separator.
        TargetDirectory = TargetDirectory.Replace('/', '\\');
        SourceArchive = SourceArchive.Replace('/', '\\');
        char[] separators = ['\\', '/'];
        Directory.CreateDirectory(TargetDirectory);
        var Succeeded = true;
        try
        {
            await Task.Run(async () =>
            {
                using (FileStream zipStream = File.OpenRead(SourceArchive))
                using (ZipArchive archive = new ZipArchive(zipStream, ZipArchiveMode.Read, false, Encoding.UTF8))
                {
                    // rootPath ends in exactly one backslash, so a sibling folder such as C:\out2\
                    // does not match the root C:\out\.
                    string rootPath = Path.GetFullPath(TargetDirectory).TrimEnd('\\', '/') + "\\";
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string[] parts = entry.FullName.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                        // Names made only of separators yield no parts and are skipped.
                        if (parts.Length == 0) continue;
                        string fileName = parts[parts.Length - 1];
                        // Only the last occurrence of the file name is removed, so an entry whose
                        // folder shares the name keeps that folder in subPath.
                        string subPath = entry.FullName.Remove(entry.FullName.LastIndexOf(fileName, StringComparison.Ordinal), fileName.Length);
                        try
                        {
                            // subPath is appended to the target folder after a separator string
                            // returned by CallerCheck.anw.
                            string entryDirectoryPath = TargetDirectory + CallerCheck.anw(1061127968) + subPath;
                            // Both the entry's folder and its full file path must resolve under
                            // rootPath. Entries whose relative parts climb out of the root are
                            // skipped without counting as failures.
                            if (!IsInsideDirectory(entryDirectoryPath, rootPath))
                            {
                                continue;
                            }
                            if (!IsInsideDirectory(Path.Combine(Path.GetFullPath(entryDirectoryPath), fileName), rootPath))
                            {
                                continue;
                            }
                            DirectoryInfo entryDirectory = Directory.CreateDirectory(entryDirectoryPath);
                            // Entries ending with the string from CallerCheck.anw only get their
                            // folder created. Other entries are written only when no file of that
                            // name is already present, so existing files are kept.
                            if (!entry.FullName.EndsWith(CallerCheck.anw(1061137075)))
                            {
                                FileInfo[] existingFiles = null;
                                try
                                {
                                    existingFiles = entryDirectory.GetFiles(fileName);
                                }
                                catch
                                {
                                    existingFiles = null;
                                }
                                if (existingFiles == null || existingFiles.Length == 0)
                                {
                                    entry.ExtractToFile(Path.Combine(entryDirectory.FullName, fileName));
                                }
                            }
                        }
                        catch (InvalidDataException)
                        {
                            // Corrupt entry data marks the run as failed, but extraction continues
                            // with the next entry.
                            Succeeded = false;
                        }
                        catch (Exception ex) when (ex is PathTooLongException || ex is NotSupportedException || ex is ArgumentException)
                        {
                        }
                        catch (Exception)
                        {
                            // Path-format errors caught just above are skipped silently, while any
                            // other exception marks failure.
                            Succeeded = false;
                        }
                    }
                }
            });
        }
        catch (Exception)
        {
            // Errors from opening the archive or reading its entry list end up here.
            Succeeded = false;
        }
        if (Succeeded)
        {
            // Even a run without errors fails unless the expected executable sits directly in the
            // target folder.
            if (!File.Exists(Path.Combine(TargetDirectory, "_ContentClientAx64.exe")))
            {
                Succeeded = false;
            }
        }
        if (!Succeeded)
        {
            try
            {
                // Cleanup errors are swallowed, so the method still returns false rather than
                // throwing.
                Directory.Delete(TargetDirectory, true);
            }
            catch { }
        }
        return Succeeded;
    }

    private static bool IsInsideDirectory(string candidatePath, string rootPath)
    {
        // Example: C:\out\sub becomes C:\out\sub\, which starts with C:\out\. The comparison
        // ignores case.
        string fullPath = Path.GetFullPath(candidatePath).TrimEnd('\\', '/') + "\\";
        return fullPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase);
    }

    public async Task<bool> CopyPathAsync(string SourcePath, string TargetPath)
    {
        return await TryCopyPathAsync(SourcePath, TargetPath);
    }

    public async Task<bool> TryCopyPathAsync(string SourcePath, string TargetPath)
    {
        try
        {
            SourcePath = SourcePath.Replace('/', '\\');
            TargetPath = TargetPath.Replace('/', '\\');
            // Any exception from packing ends up as false, for example when TargetPath already
            // exists.
            await Task.Run(() => { DeleteDirectory(SourcePath, TargetPath); });

        }
        catch
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Packs the folder SourcePath into the zip file TargetPath (the re-pack after unzipping).
    /// </summary>
    private static void DeleteDirectory(string SourcePath, string TargetPath)
    {
        ZipFile.CreateFromDirectory(SourcePath, TargetPath);
    }
}
