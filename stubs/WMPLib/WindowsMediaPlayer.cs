// Stand-in for WMPLib, the COM library of Windows Media Player: a host program that is not rebuilt
// here. It keeps the address the video course window hands it, so that the window's code runs.
namespace WMPLib
{
    public class WindowsMediaPlayer
    {
        /// <summary>
        /// The address of the video last opened.
        /// </summary>
        public string URL { get; private set; }

        public void openPlayer(string url)
        {
            URL = url;
        }
    }
}
