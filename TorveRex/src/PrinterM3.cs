/*
 * Holds one writable public field, maxWidth, starting at 384.
 */
namespace TorveRex
{
    public class PrinterM3 
    {
        public int maxWidth = 384;//最大打印宽度
    }
}
