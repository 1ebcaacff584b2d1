using hssNET;
using System.Windows.Forms;


namespace TowerDefense
{//-----------------------------------------------------------------------------
    // * enumerations, constants...
    public enum Direction { eUp, eDown, eLeft, eRight }
}
