/*
 * Shown and hidden UI states, plus the hiding and showing steps between them.
 */
namespace TowerDefense
{
    public enum eShowHideUI { eShowUI, eHidingUI, eHideUI, eShowingUI};
}
