using System.Windows.Forms;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// The colour dialog of aaSandBox.ChooseColor, with the custom colours it restores and saves.
    /// </summary>
    public class aaColorDialog : ColorDialog
    {
    }
}
