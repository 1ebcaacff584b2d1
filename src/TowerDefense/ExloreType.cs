using System.Windows.Forms;


namespace TowerDefense{
    /// <summary>
    /// One explosion kind per effect; entries are named as they stand.
    /// </summary>
    public enum ExloreType { eRocketExp, eLaserExp, eRadioExp, eCarExp, eLightExp};

}
