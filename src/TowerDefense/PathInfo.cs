using hssNET;
using System.Windows.Forms;


namespace TowerDefense
{//-----------------------------------------------------------------------------
    // * enumerations, constants...
    public enum PathInfo { eNone, eTestBlock, eBlock };
}
