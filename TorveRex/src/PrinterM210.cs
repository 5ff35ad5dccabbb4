/*
 * Holds one writable public field, maxWidth, starting at 576.
 */
namespace TorveRex
{
    public class PrinterM210
    {
        //最大打印宽度
        public int maxWidth = 576;
    }
}
