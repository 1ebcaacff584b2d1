/*
 * Seven touch states: help display, zoom and map moves, adding a tower, and game over.
 */
namespace TowerDefense
{
    public enum eTouchState {
        eBeforeShowHelp, eShowHelp,
        eZoomIningAndMove, eMoveMapOrSelectUnit, eMoveMap,
        eAddTower, eGameOver,
    }
}
