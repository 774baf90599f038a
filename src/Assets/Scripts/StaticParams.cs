/*
 * Holds fixed game parameters and a few static values shared across scenes. The area effect tables
 * are indexed by effect level and are read by the area effect buttons.
 */
using System.Collections.Generic;
using Assets.Scripts.Repository;

namespace Assets.Scripts
{
    public class StaticParams
    {
        public const string PublicKey = "<RSAKeyValue><Modulus>YOUR_STORE_PUBLIC_KEY_MODULUS</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        public class Tags
        {
            public const string Unit = "Unit";
            public const string Boss = "Boss";
            public const string Village = "Village";
        }

        /// <summary>
        /// Fixed numeric parameters; their units and uses are decided by the code that reads them.
        /// </summary>
        public const int VillageStartHealth = 300;
        public const float ScoreIncreaseTime = 0.66f;
        public const float MoneyByKillKoef = 1f;

        public static AreaEffectParams DeacelerationAreaEffectParams;
        public static AreaEffectParams DiscordAreaEffectParams;
        public static AreaEffectParams PlayerRageAreaEffectParams;

        /// <summary>
        /// The getter always returns People and the setter discards its value, so
        /// Repository.GetMoney() always uses People money.
        /// </summary>
        public static Race SelectedSide
        {
            get { return Race.People; }
            set { }
        }
        /// <summary>
        /// When set, Repository.GetLevel returns it instead of the saved progress.
        /// </summary>
        public static int? SelectedLevel { get; set; }
        public static int StartScore
        {
            // Always 0; Repository.GetStartScore writes and returns this when its stored score is
            // 0.
            get { return 0; }
        }

        public static int MaxLevel
        {
            get { return 98; }
        }

        /// <summary>
        /// Entry k of each table belongs to level k, and entry 0 has zero size and time. For
        /// example, deceleration at level 2 has field size 5.5, an effect time of 11, and a value
        /// of 0.62.
        /// </summary>
        static StaticParams()
        {
            DeacelerationAreaEffectParams = new AreaEffectParams();
            // Deceleration has 9 entries per table, so levels 0 to 8 can be indexed.
            DeacelerationAreaEffectParams.FieldSizes = new float[] { 0, 4.5f, 5.5f, 6.5f, 7.5f, 8.5f, 9.5f, 10.5f, 11.5f };
            DeacelerationAreaEffectParams.EffectTime = new int[] { 0, 10, 11, 12, 13, 14, 15, 16, 17 };
            DeacelerationAreaEffectParams.Values = new float[] { 1f, 0.7f, 0.62f, 0.54f, 0.46f, 0.38f, 0.3f, 0.22f, 0.14f };

            DiscordAreaEffectParams = new AreaEffectParams();
            // Discord sets only FieldSizes and EffectTime; its Values is not assigned here.
            DiscordAreaEffectParams.FieldSizes = new float[] { 0, 4.5f, 5.5f, 6.5f, 7.5f, 8.5f, 9.5f, 10.5f, 11.5f, 12.5f, 13.5f };
            DiscordAreaEffectParams.EffectTime = new int[] { 0, 10, 13, 16, 19, 22, 25, 28, 31, 34, 38 };

            PlayerRageAreaEffectParams = new AreaEffectParams();
            // Player rage has 11 field sizes and values but 12 effect times, so levels 0 to 10 are
            // valid for all three.
            PlayerRageAreaEffectParams.FieldSizes = new float[] { 0, 3, 4, 5, 6,7,8,9,10,11,12 };
            PlayerRageAreaEffectParams.EffectTime = new int[] { 0, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 };
            PlayerRageAreaEffectParams.Values = new float[] { 1f, 1.2f, 1.27f, 1.34f, 1.41f, 1.48f, 1.55f, 1.62f, 1.69f, 1.76f, 1.83f };
        }

        public static Dictionary<string, string> MomeyTexts;

        public static bool IsInAppInit;

        public static bool NeedShowAds()
        {
            // The full name is needed because the Repository namespace and class share a name.
            return Repository.Repository.GetNeedShowAds();
        }
    }

    public class AreaEffectParams
    {
        public float[] FieldSizes;
        public int[] EffectTime;
        public float[] Values;
    }
}
