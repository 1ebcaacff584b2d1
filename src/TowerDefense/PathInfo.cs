/*
 * Three path values: none, a test block, or a block.
 */
namespace TowerDefense
{
    public enum PathInfo { eNone, eTestBlock, eBlock };
}
