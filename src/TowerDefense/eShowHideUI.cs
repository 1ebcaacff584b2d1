using hssNET;


namespace TowerDefense
{//-----------------------------------------------------------------------------
    // * enumerations, constants...
    public enum eShowHideUI { eShowUI, eHidingUI, eHideUI, eShowingUI};
}
