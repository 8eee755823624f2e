using System.IO;

public static class IOUtils
{
    public static bool IsFileLocked(FileInfo file)
    {
        FileStream stream = null;

        try
        {
            // Opening with FileShare.None fails with IOException while another handle holds the
            // file. A missing file also counts as locked, because FileNotFoundException is an
            // IOException.
            stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
        }
        catch (IOException)
        {
            //the file is unavailable because it is:
            //still being written to
            //or being processed by another thread
            //or does not exist (has already been processed)
            return true;
        }
        finally
        {
            if (stream != null)
                stream.Close();
        }

        //file is not locked
        return false;
    }
}
