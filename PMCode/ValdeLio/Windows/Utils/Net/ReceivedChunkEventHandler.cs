/*
 * Callback signature reporting a file's total size and the bytes received so far.
 */
namespace ValdeLio.Windows.Utils.Net
{
    public delegate void ReceivedChunkEventHandler(string file, long totalFile, long totalReceived);

}
