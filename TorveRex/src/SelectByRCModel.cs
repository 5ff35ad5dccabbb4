/*
 * Holds a focus row and column, a start row and column, and a text.
 */
namespace TorveRex
{
    public class SelectByRCModel
    {
        public int focusRow { get; set; }
        public int focusCol { get; set; }
        public int starRow { get; set; }
        public int starCol { get; set; }
        public string selectText { get; set; }
    }
}
