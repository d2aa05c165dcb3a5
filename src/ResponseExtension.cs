/*
 * Extension methods that answer an HttpListenerResponse with 200 OK and a body taken from a
 * string, a byte array or a file. Each sets the content length before writing. None of them closes
 * the response or its output stream.
 */
using System.Net;
using System.IO;
using System.Text;
using System.Threading;

public static class ResponseExtension
{
    public static void WriteString(this HttpListenerResponse response, string input, string type = "text/plain")
    {
        response.StatusCode = 200;
        response.StatusDescription = "OK";

        // Null or empty input sends only the status, with no length or content type set.
        if (!string.IsNullOrEmpty(input))
        {
            // The length is the UTF-8 byte count, not the character count, so "é" counts as two.
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(input);
            response.ContentLength64 = buffer.Length;
            response.ContentType = type;
            response.OutputStream.Write(buffer, 0, buffer.Length);
        }
    }

    public static void WriteBytes(this HttpListenerResponse response, byte[] bytes)
    {
        response.StatusCode = 200;
        response.StatusDescription = "OK";
        // No content type is set here.
        response.ContentLength64 = bytes.Length;

        response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    public static void WriteFile(this HttpListenerResponse response, string path, string type = "application/octet-stream", bool download = false)
    {
        using (FileStream fs = File.OpenRead(path))
        {
            response.StatusCode = 200;
            response.StatusDescription = "OK";
            // The length comes from the opened stream, so it matches the bytes that are read.
            response.ContentLength64 = fs.Length;
            response.ContentType = type;

            if (download)
                response.AddHeader("Content-disposition", string.Format("attachment; filename={0}", Path.GetFileName(path)));

            // The file is copied in 64 KiB chunks, so it is never held in memory whole.
            byte[] buffer = new byte[1024 * 64];
            int read;

            while ((read = fs.Read(buffer, 0, buffer.Length)) > 0)
            {
                // Between chunks the thread gives up the rest of its time slice to other ready
                // threads.
                Thread.Sleep(0);
                response.OutputStream.Write(buffer, 0, read);
            }
        }
    }
}
