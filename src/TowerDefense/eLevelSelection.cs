/*
 * Selection values: none, two maps, easy, hard, endless, start and quit.
 */
namespace TowerDefense
{
    public enum eLevelSelection {
        eNone, eMap1, eMap2, eEasy, eHard, eEndLess, eStart, eQuit
    }
}
