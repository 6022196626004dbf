// Rows of the JSON config tables in Resources/Configs, each file shaped {"<Table>": [rows]}.
namespace JsonConfigs
{
    public class DataJsonRoot
    {
        public GyroBeast[] GyroBeast;
        public LeveLBase[] LeveLBase;
        public PlayerAttactBase[] PlayerAttactBase;
        public PlayerBloodBase[] PlayerBloodBase;
        public SkinBase[] SkinBase;
        public SceneBase[] SceneBase;
    }

    /// <summary>
    /// Skill damage multipliers of attack: Attack1 basic attack, Attack2 spin, Attack4 ultimate.
    /// </summary>
    public class GyroBeast
    {
        public int ID;
        public float Attack1;
        public float Attack2;
        public float Attack4;
    }

    /// <summary>
    /// One level: its gold, the boss (or chest) and the boss skills' ranges (divided by 200) and
    /// percent chances.
    /// </summary>
    public class LeveLBase
    {
        public int ID;
        public int SuccessGold;
        public int FailGold;
        public int Blood;
        public int Attack;
        public string BossName;
        public int PG_Dis_Start;
        public int PG_Dis_End;
        public int PG_GL;
        public int HD_GL;
        public int SX_Dis_Start;
        public int SX_Dis_End;
        public int SX_GL;
        public int DZ_Dis_Start;
        public int DZ_Dis_End;
        public int DZ_GL;
    }

    public class PlayerAttactBase
    {
        public int Number;
        public int Attack;
        public int AttackGold;
    }

    public class PlayerBloodBase
    {
        public int Number;
        public int Blood;
        public int BloodGold;
    }

    /// <summary>
    /// A top's skin. AdsNumber ads unlock it, UnLock is the level it needs; Skill2 and Skill3 are
    /// the levels that unlock the shield and the ultimate.
    /// </summary>
    public class SkinBase
    {
        public int ID;
        public string Name;
        public int AdsNumber;
        public int UnLock;
        public int Skill2;
        public int Skill3;
    }

    public class SceneBase
    {
        public int ID;
        public string Name;
        public int AdsNumber;
        public int UnLock;
    }
}
