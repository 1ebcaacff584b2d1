/*
 * Names the four directions: up, down, left and right.
 */
namespace TowerDefense
{
    public enum Direction { eUp, eDown, eLeft, eRight }
}
