// Localized UI strings: index 0 is Ukrainian, 1 is English, chosen by the saved language.
using System.Collections.Generic;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Looks up UI text by key in a fixed table and picks one of its strings by the language index
    /// the repository returns. The other two methods only pass through to Repository.Repository.
    /// </summary>
    public static class LocalizationProvider
    {
        /// <summary>
        /// Every entry holds two strings in that order, so a new key needs both. Keys must be
        /// unique, because a duplicate makes this initializer throw on first use of the class; the
        /// armor upgrade is ArmorUpgrade, separate from the Armor stat. Common-upgrade entries come
        /// in threes, matching the keys MenuPanels.Common builds. Each Description has placeholders
        /// in pairs such as {0} ({1}), and its MaxLevelDescription has one per pair. Example:
        /// DecelerationAreaEffect has eight against four. Both languages must use the same numbers.
        /// </summary>
        private static readonly Dictionary<string, string[]> Strings = new Dictionary<string, string[]>
        {
            { "Victory", new[] { "Перемога!", "Victory!" } },
            { "Defeat", new[] { "Поразка", "Defeat" } },
            { "Health", new[] { "Здоров'я", "Health" } },
            { "Armor", new[] { "Броня", "Armor" } },
            { "Healing", new[] { "Лікування", "Healing" } },
            { "Damage", new[] { "Шкода", "Damage" } },
            { "DamageArmor", new[] { "Шкода по броні", "Damage vs armor" } },
            { "DamageMeat", new[] { "Шкода без броні", "Damage vs unarmored" } },
            { "Hit_min", new[] { "Ударів за хвилину", "Hits per minute" } },
            { "Regeneration", new[] { "Регенерація", "Regeneration" } },
            { "Price", new[] { "Ціна", "Price" } },
            { "LevelOf", new[] { "Рівень {0} з {1}", "Level {0} of {1}" } },
            { "Queue", new[] { "Черга", "Queue" } },
            { "Level", new[] { "Рівень", "Level" } },
            { "UnlockLevelValue", new[] { "Відкривається на рівні", "Unlocks at level" } },
            { "MoveSpeed", new[] { "Швидкість руху", "Move speed" } },

            { "Swordsman", new[] { "Мечник", "Swordsman" } },
            { "SwordsmanDescription", new[] { "Надійний воїн із мечем і щитом, який тримає лінію.", "A sturdy warrior with sword and shield who holds the line." } },
            { "Archer", new[] { "Лучник", "Archer" } },
            { "ArcherDescription", new[] { "Влучно стріляє здалеку, але слабкий у ближньому бою.", "Shoots accurately from afar but is weak up close." } },
            { "Monk", new[] { "Монах", "Monk" } },
            { "MonkDescription", new[] { "Не б'ється, зате лікує поранених союзників поруч.", "Does not fight, but heals wounded allies nearby." } },
            { "Spearman", new[] { "Списник", "Spearman" } },
            { "SpearmanDescription", new[] { "Довгим списом пробиває ворожу броню.", "His long spear pierces enemy armor." } },
            { "Goblin", new[] { "Гоблін", "Goblin" } },
            { "GoblinDescription", new[] { "Швидкий і слабкий, зате нападає зграями.", "Fast and weak, but attacks in packs." } },
            { "Orc", new[] { "Орк", "Orc" } },
            { "OrcDescription", new[] { "Сильний воїн у грубій броні, що йде напролом.", "A strong warrior in crude armor who charges straight ahead." } },
            { "Troll", new[] { "Троль", "Troll" } },
            { "TrollDescription", new[] { "Повільний велетень, чиї рани швидко загоюються.", "A slow giant whose wounds heal quickly." } },
            { "Skeleton", new[] { "Скелет", "Skeleton" } },
            { "SkeletonDescription", new[] { "Піднятий із могили мрець, що не знає страху.", "A corpse raised from the grave that knows no fear." } },
            { "Wolf", new[] { "Вовк", "Wolf" } },
            { "WolfDescription", new[] { "Стрімкий хижак, що першим вривається в бій.", "A swift predator that is first into battle." } },
            { "Ogre", new[] { "Огр", "Ogre" } },
            { "OgreDescription", new[] { "Величезний броньований громило, що одним ударом валить кількох воїнів.", "A huge armored brute who fells several warriors with one blow." } },

            { "Power", new[] { "Сила", "Power" } },
            { "PowerDescription", new[] { "Більше здоров'я та шкоди.", "More health and damage." } },
            { "Dexterity", new[] { "Спритність", "Dexterity" } },
            { "DexterityDescription", new[] { "Воїн б'є частіше.", "The warrior strikes more often." } },
            { "Mind", new[] { "Розум", "Mind" } },
            { "MindDescription", new[] { "Лікування стає сильнішим.", "Healing becomes stronger." } },
            { "RegenerationDescription", new[] { "Поранений воїн швидше відновлює здоров'я.", "A wounded warrior restores health faster." } },
            { "Weapon", new[] { "Зброя", "Weapon" } },
            { "WeaponDescription", new[] { "Краща зброя завдає більше шкоди.", "Better weapons deal more damage." } },
            { "ArmorUpgrade", new[] { "Обладунки", "Armor" } },
            { "ArmorUpgradeDescription", new[] { "Міцніша броня зменшує отриману шкоду.", "Stronger armor reduces damage taken." } },
            { "Cooldown", new[] { "Перезарядка", "Cooldown" } },
            { "CooldownDescription", new[] { "Воїнів можна наймати частіше.", "Warriors can be recruited more often." } },
            { "CreateQueue", new[] { "Черга найму", "Recruit queue" } },
            { "CreateQueueDescription", new[] { "Більше воїнів чекають наказу в черзі.", "More warriors can wait in the queue." } },

            { "ScoreIncrease", new[] { "Прибуток", "Income" } },
            { "ScoreIncreaseDescription", new[] { "Село збирає більше очок у бою.\nОчки за хвилину: {0} ({1}).\nМаксимум очок: {2} ({3}).", "The village gathers more points in battle.\nPoints per minute: {0} ({1}).\nMaximum points: {2} ({3})." } },
            { "ScoreIncreaseMaxLevelDescription", new[] { "Очки за хвилину: {0}.\nМаксимум очок: {1}.", "Points per minute: {0}.\nMaximum points: {1}." } },
            { "VillageHealth", new[] { "Здоров'я села", "Village health" } },
            { "VillageHealthDescription", new[] { "Село витримує більше ударів.\nЗдоров'я села: {0} ({1}).", "The village withstands more blows.\nVillage health: {0} ({1})." } },
            { "VillageHealthMaxLevelDescription", new[] { "Здоров'я села: {0}.", "Village health: {0}." } },
            { "MoneyByKill", new[] { "Здобич", "Loot" } },
            { "MoneyByKillDescription", new[] { "Більше монет за кожного вбитого ворога.\nБонус: {0} ({1}).", "More coins for every enemy slain.\nBonus: {0} ({1})." } },
            { "MoneyByKillMaxLevelDescription", new[] { "Бонус за вбивство: {0}.", "Kill bonus: {0}." } },
            { "DecelerationAreaEffect", new[] { "Сповільнення", "Slowdown" } },
            { "DecelerationAreaEffectDescription", new[] { "Сповільнює ворогів у зоні.\nШвидкість ворогів: {0} ({1}).\nРозмір зони: {2} ({3}).\nТривалість: {4} ({5}).\nЗаряди: {6} ({7}).", "Slows enemies in the area.\nEnemy speed: {0} ({1}).\nArea size: {2} ({3}).\nDuration: {4} ({5}).\nCharges: {6} ({7})." } },
            { "DecelerationAreaEffectMaxLevelDescription", new[] { "Сповільнення ворогів: {0}.\nРозмір зони: {1}.\nТривалість: {2}.\nЗаряди: {3}.", "Enemies slowed by {0}.\nArea size: {1}.\nDuration: {2}.\nCharges: {3}." } },
            { "DiscordAreaEffect", new[] { "Розбрат", "Discord" } },
            { "DiscordAreaEffectDescription", new[] { "Вороги в зоні б'ються між собою.\nРозмір зони: {0} ({1}).\nТривалість: {2} ({3}).\nЗаряди: {4} ({5}).", "Enemies in the area fight each other.\nArea size: {0} ({1}).\nDuration: {2} ({3}).\nCharges: {4} ({5})." } },
            { "DiscordAreaEffectMaxLevelDescription", new[] { "Розмір зони: {0}.\nТривалість: {1}.\nЗаряди: {2}.", "Area size: {0}.\nDuration: {1}.\nCharges: {2}." } },
            { "PlayerRageAreaEffect", new[] { "Лють", "Rage" } },
            { "PlayerRageAreaEffectDescription", new[] { "Ваші воїни в зоні впадають у лють.\nШкода: {0} ({1}).\nШвидкість атаки: {2} ({3}).\nШвидкість руху: {4} ({5}).\nРозмір зони: {6} ({7}).\nТривалість: {8} ({9}).\nЗаряди: {10} ({11}).", "Your warriors in the area fly into a rage.\nDamage: {0} ({1}).\nAttack speed: {2} ({3}).\nMove speed: {4} ({5}).\nArea size: {6} ({7}).\nDuration: {8} ({9}).\nCharges: {10} ({11})." } },
            { "PlayerRageAreaEffectMaxLevelDescription", new[] { "Шкода: {0}.\nШвидкість атаки: {1}.\nШвидкість руху: {2}.\nРозмір зони: {3}.\nТривалість: {4}.\nЗаряди: {5}.", "Damage: {0}.\nAttack speed: {1}.\nMove speed: {2}.\nArea size: {3}.\nDuration: {4}.\nCharges: {5}." } },

            { "Story1", new[] { "Орди боса вийшли з темного лісу й рушили на наше село. Старійшина скликав усіх, хто здатен тримати зброю.", "The boss's hordes came out of the dark forest and marched on our village. The elder called up everyone who could hold a weapon." } },
            { "Story2", new[] { "Ми відбили перший натиск, але ворог лише перевіряв наші сили. Тепер на нас ідуть орки й тролі, а ковалі кують зброю день і ніч.", "We beat back the first attack, but the enemy was only testing us. Now orcs and trolls are coming, and our smiths forge weapons day and night." } },
            { "Story3", new[] { "Розвідники знайшли логово боса за старим кладовищем. Звідти виходять скелети й вовчі зграї. Настав час ударити першими.", "Scouts found the boss's lair beyond the old graveyard. Skeletons and wolf packs pour out of it. It is time to strike first." } },
            { "Story4", new[] { "Сам бос вийшов на бій разом зі своїми ограми. Якщо ми вистоїмо сьогодні, село нарешті заживе в мирі. До зброї!", "The boss himself has taken the field with his ogres. If we hold today, the village will finally live in peace. To arms!" } },

            { "Tip1", new[] { "Мечники прикривають лучників, тож посилайте їх першими.", "Swordsmen shield the archers, so send them first." } },
            { "Tip2", new[] { "Монахи лікують поранених поруч, тому бережіть їх.", "Monks heal the wounded nearby, so keep them safe." } },
            { "Tip3", new[] { "Між боями витрачайте зароблені монети на покращення.", "Between battles, spend the coins you earn on upgrades." } },

            { "Settings", new[] { "Налаштування", "Settings" } },
            { "History", new[] { "Історія", "History" } },
            { "EnemyInfo", new[] { "Вороги", "Enemies" } },
            { "Pause", new[] { "Пауза", "Pause" } },
            { "FxVolume", new[] { "Звуки", "Sound effects" } },
            { "MusicVolume", new[] { "Музика", "Music" } },
            { "Language", new[] { "Мова", "Language" } },
            { "Wave", new[] { "Хвиля", "Wave" } },
            { "MoreGamesText", new[] { "Спробуйте й інші наші ігри!", "Try our other games too!" } },
            { "StoreTitle", new[] { "Крамниця", "Store" } },
            { "NoAds", new[] { "Без реклами", "No ads" } },
            { "KillBonus", new[] { "За вбивства", "Kill bonus" } },
            { "PerfectBonus", new[] { "За бездоганну перемогу", "Perfect bonus" } },
            { "LevelBonus", new[] { "За рівень", "Level bonus" } },
            { "Total", new[] { "Разом", "Total" } }
        };

        /// <summary>
        /// A key missing from the table comes back unchanged, so GetLocalization("Foo") gives
        /// "Foo", and a wrong key shows up as raw text instead of throwing. A null key still throws
        /// ArgumentNullException from the dictionary.
        /// </summary>
        public static string GetLocalization(string key)
        {
            string[] values;
            if (!Strings.TryGetValue(key, out values))
                return key;
            // The repository's language value is used directly as the array index, so only 0
            // (Ukrainian) and 1 (English) work, and any other value throws
            // IndexOutOfRangeException. Example: with GetLanguage returning 1, "Price" gives
            // "Price", and with 0 it gives the Ukrainian word.
            return values[Repository.Repository.GetLanguage()];
        }

        /// <summary>
        /// Returns the text form of the repository's system language. This is a different call from
        /// Repository.GetLanguage, which GetLocalization uses for the index.
        /// </summary>
        public static string GetLanguage()
        {
            return Repository.Repository.GetSystemLanguage().ToString();
        }

        /// <summary>
        /// Passes the value on with no range check. GetLocalization can only index with 0 or 1, so
        /// callers must stay within that range.
        /// </summary>
        public static void SetLanguage(int value)
        {
            Repository.Repository.SaveLanguage(value);
        }
    }
}
