/*
 * Keeps one save slot's progress, health and per-player button mappings in a SaveClass object,
 * copies it into a SaveFileClass snapshot for XML serialization, and manages three tables shared
 * by the whole game: best times, gem scores and per-level completion flags. A StorageDevice comes
 * from the Guide's device selector, and each StorageCompletedCallback method puts the chosen
 * device on GlobalSaveState and then repeats the matching save or load. For gem and time requests
 * it reuses the arguments that the earlier, device-less call recorded. Every storage method first
 * checks the shared saveState: while it holds Failure or FailureKnown, it skips storage and
 * returns true. Otherwise it returns false when no connected device is set, and it records Success
 * or Failure from the outcome. Score tables hold five ascending entries for each of levels 0 to
 * 29, with 60000 marking an empty slot, and completion is four flag bits per level that
 * GetCompletionPercentage turns into a percentage string.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;
using System.IO;

namespace Duality
{
    /// <summary>
    /// An instance is one save slot, while the static members hold score, completion and status
    /// data shared by the whole game. The storage methods act on the GlobalSaveState instance,
    /// which is not necessarily the object they are called on.
    /// </summary>
    class SaveClass
    {
        /// <summary>
        /// Shared status of the storage layer for all instances. While it holds Failure or
        /// FailureKnown, the save and load methods return true without touching storage, so after
        /// one storage error later saves do nothing until saveState changes. The selector callbacks
        /// stop early only on Failure.
        /// </summary>
        public static initState saveState;

        /// <summary>
        /// Furthest single-player level reached. The one-argument SaveLevel1p only raises it, while
        /// the two-argument overload overwrites it with any non-negative value. Values of 100 or
        /// more are written to disk minus 100 with NGPlus set: 103 is saved as 3 with NGPlus true,
        /// while the value in memory stays 103.
        /// </summary>
        public int Level1p;
        /// <summary>
        /// Second progress counter. The two-argument SaveLevel1p only ever raises it, and
        /// GetCompletionPercentage counts at most 30 of it toward the total.
        /// </summary>
        public int Level2p;
        /// <summary>
        /// Flag written alongside Level1p. The save methods set it on the snapshot when Level1p is
        /// 100 or more, and getSave copies it back on load.
        /// </summary>
        public bool NGPlus;
        /// <summary>
        /// Health value. The constructor sets it to 3, and it is copied unchanged to and from the
        /// file snapshot.
        /// </summary>
        public int hp;
        /// <summary>
        /// The constructor sets this from Global.GAME_VERSION. When it differs from the current
        /// version, SaveFileClass and getSave return defaults instead of copying, so data from
        /// another version is discarded rather than converted.
        /// </summary>
        public int vers;
        /// <summary>
        /// Bit field copied to and from the slot file. The two-argument SaveLevel1p sets bit 0 when
        /// its first level is negative. It is separate from the per-level GlobalCompletion table,
        /// which has its own file.
        /// </summary>
        public long completion;

        /// <summary>
        /// Level and value of the most recent SaveLoadHighScore or SaveLoadGemScore request. Both
        /// methods store their arguments here before checking the device. When they return false
        /// for a missing device, the selector callbacks can read these fields and repeat the
        /// request with the same values.
        /// </summary>
        public int HighScoreLevel;
        public int HighScoreTime;

        /// <summary>
        /// Pad button mappings, with jump, attack, ghost, armour and colour actions for each of
        /// four players. The constructor fills in defaults, and the snapshot helpers copy all
        /// twenty in both directions. A mapping added here must also be added to all four copy
        /// methods, or it returns to its default on every load.
        /// </summary>
        public Buttons Btn_1pJump;
        public Buttons Btn_1pAttack;
        public Buttons Btn_1pGhost;
        public Buttons Btn_1pArmour;
        public Buttons Btn_1pColour;

        public Buttons Btn_2pJump;
        public Buttons Btn_2pAttack;
        public Buttons Btn_2pGhost;
        public Buttons Btn_2pArmour;
        public Buttons Btn_2pColour;

        public Buttons Btn_3pJump;
        public Buttons Btn_3pAttack;
        public Buttons Btn_3pGhost;
        public Buttons Btn_3pArmour;
        public Buttons Btn_3pColour;

        public Buttons Btn_4pJump;
        public Buttons Btn_4pAttack;
        public Buttons Btn_4pGhost;
        public Buttons Btn_4pArmour;
        public Buttons Btn_4pColour;

        /// <summary>
        /// Name of this slot's file inside the storage container, joined to container.Path by
        /// Path.Combine. A rooted value would replace the container path entirely, because
        /// Path.Combine returns its second argument when that argument is rooted.
        /// </summary>
        public string FileLocation;
        /// <summary>
        /// Storage device chosen through the Guide selector, null until a callback stores one. The
        /// storage methods read GlobalSaveState.Device rather than their own, so the device must be
        /// on the global instance. LoadSaveState copies it onto each replacement instance it
        /// creates.
        /// </summary>
        StorageDevice Device;

        /// <summary>
        /// Best-time table for levels 0 to 29, five ascending entries each, loaded and written back
        /// by SaveLoadHighScore. The type is a struct, as newHighScore shows. Reading this static
        /// before any load therefore gives all zeros, and every assignment copies the whole table.
        /// </summary>
        public static SaveHighScoreClass GlobalHighScore;
        /// <summary>
        /// Per-level flag table: each level's int holds four bits that are tested and set by
        /// GetCompletionFactor and SetCompletionFactorPositive. Changes stay in memory until
        /// SaveCompletionScore writes them to their file.
        /// </summary>
        public static SaveCompletionClass GlobalCompletion;
        /// <summary>
        /// Gem table with the same layout and the same lower-is-better ordering as GlobalHighScore,
        /// kept in its own file by SaveLoadGemScore.
        /// </summary>
        public static SaveHighScoreClass GlobalGemHighScore;


        
        /// <summary>
        /// Set to true after either score table is read or written successfully, including the
        /// read-only path with a zero value. The constructor clears it, so creating any SaveClass,
        /// even inside getSave or LoadSaveState, resets it to false.
        /// </summary>
        public static bool isHighScore;
        public static bool isGemHighScore;
        public static SaveFileClass GlobalFile;

        /// <summary>
        /// Five-entry buffers that refreshHighScore fills for one level. They are static but
        /// allocated in the constructor. Every new SaveClass replaces both arrays with zeroed ones,
        /// so any reference kept to the old arrays stops seeing updates.
        /// </summary>
        public static int[] tempHighScore;
        public static int[] tempGemHighScore;

        /// <summary>
        /// The active save slot. Storage methods and callbacks work through this instance rather
        /// than through this, and LoadSaveState replaces it with a new object. Code should reread
        /// it after a load instead of keeping an earlier reference.
        /// </summary>
        static public SaveClass GlobalSaveState;
        /// <summary>
        /// Copies one level's five entries from both score tables into tempHighScore and
        /// tempGemHighScore, best entry first. It reads memory only, so the tables must already
        /// have been loaded by SaveLoadHighScore and SaveLoadGemScore, and a constructor must have
        /// run so the buffers exist.
        /// </summary>
        public void refreshHighScore(int level)
        {
            // Each case maps slot n of the level to index n - 1. For example, level 3 copies lv3_1
            // through lv3_5 into indices 0 through 4 of each buffer.
            switch(level)
            {
                case 0: 
                    tempHighScore[0] = GlobalHighScore.lv0_1;
                    tempHighScore[1] = GlobalHighScore.lv0_2;
                    tempHighScore[2] = GlobalHighScore.lv0_3;
                    tempHighScore[3] = GlobalHighScore.lv0_4;
                    tempHighScore[4] = GlobalHighScore.lv0_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv0_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv0_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv0_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv0_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv0_5;
                break;
                case 1: 
                    tempHighScore[0] = GlobalHighScore.lv1_1;
                    tempHighScore[1] = GlobalHighScore.lv1_2;
                    tempHighScore[2] = GlobalHighScore.lv1_3;
                    tempHighScore[3] = GlobalHighScore.lv1_4;
                    tempHighScore[4] = GlobalHighScore.lv1_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv1_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv1_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv1_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv1_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv1_5;
                break;
                case 2: 
                    tempHighScore[0] = GlobalHighScore.lv2_1;
                    tempHighScore[1] = GlobalHighScore.lv2_2;
                    tempHighScore[2] = GlobalHighScore.lv2_3;
                    tempHighScore[3] = GlobalHighScore.lv2_4;
                    tempHighScore[4] = GlobalHighScore.lv2_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv2_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv2_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv2_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv2_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv2_5;
                break;
                case 3: 
                    tempHighScore[0] = GlobalHighScore.lv3_1;
                    tempHighScore[1] = GlobalHighScore.lv3_2;
                    tempHighScore[2] = GlobalHighScore.lv3_3;
                    tempHighScore[3] = GlobalHighScore.lv3_4;
                    tempHighScore[4] = GlobalHighScore.lv3_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv3_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv3_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv3_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv3_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv3_5;
                break;
                case 4: 
                    tempHighScore[0] = GlobalHighScore.lv4_1;
                    tempHighScore[1] = GlobalHighScore.lv4_2;
                    tempHighScore[2] = GlobalHighScore.lv4_3;
                    tempHighScore[3] = GlobalHighScore.lv4_4;
                    tempHighScore[4] = GlobalHighScore.lv4_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv4_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv4_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv4_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv4_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv4_5;
                break;
                case 5: 
                    tempHighScore[0] = GlobalHighScore.lv5_1;
                    tempHighScore[1] = GlobalHighScore.lv5_2;
                    tempHighScore[2] = GlobalHighScore.lv5_3;
                    tempHighScore[3] = GlobalHighScore.lv5_4;
                    tempHighScore[4] = GlobalHighScore.lv5_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv5_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv5_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv5_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv5_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv5_5;
                break;
                case 6: 
                    tempHighScore[0] = GlobalHighScore.lv6_1;
                    tempHighScore[1] = GlobalHighScore.lv6_2;
                    tempHighScore[2] = GlobalHighScore.lv6_3;
                    tempHighScore[3] = GlobalHighScore.lv6_4;
                    tempHighScore[4] = GlobalHighScore.lv6_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv6_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv6_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv6_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv6_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv6_5;
                break;
                case 7: 
                    tempHighScore[0] = GlobalHighScore.lv7_1;
                    tempHighScore[1] = GlobalHighScore.lv7_2;
                    tempHighScore[2] = GlobalHighScore.lv7_3;
                    tempHighScore[3] = GlobalHighScore.lv7_4;
                    tempHighScore[4] = GlobalHighScore.lv7_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv7_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv7_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv7_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv7_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv7_5;
                break;
                // Both buffers are overwritten in full on every call, so no values from a
                // previously requested level remain.
                case 8: 
                    tempHighScore[0] = GlobalHighScore.lv8_1;
                    tempHighScore[1] = GlobalHighScore.lv8_2;
                    tempHighScore[2] = GlobalHighScore.lv8_3;
                    tempHighScore[3] = GlobalHighScore.lv8_4;
                    tempHighScore[4] = GlobalHighScore.lv8_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv8_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv8_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv8_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv8_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv8_5;
                break;
                case 9: 
                    tempHighScore[0] = GlobalHighScore.lv9_1;
                    tempHighScore[1] = GlobalHighScore.lv9_2;
                    tempHighScore[2] = GlobalHighScore.lv9_3;
                    tempHighScore[3] = GlobalHighScore.lv9_4;
                    tempHighScore[4] = GlobalHighScore.lv9_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv9_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv9_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv9_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv9_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv9_5;
                break;
                case 10: 
                    tempHighScore[0] = GlobalHighScore.lv10_1;
                    tempHighScore[1] = GlobalHighScore.lv10_2;
                    tempHighScore[2] = GlobalHighScore.lv10_3;
                    tempHighScore[3] = GlobalHighScore.lv10_4;
                    tempHighScore[4] = GlobalHighScore.lv10_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv10_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv10_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv10_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv10_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv10_5;
                break;
                case 11: 
                    tempHighScore[0] = GlobalHighScore.lv11_1;
                    tempHighScore[1] = GlobalHighScore.lv11_2;
                    tempHighScore[2] = GlobalHighScore.lv11_3;
                    tempHighScore[3] = GlobalHighScore.lv11_4;
                    tempHighScore[4] = GlobalHighScore.lv11_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv11_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv11_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv11_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv11_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv11_5;
                break;
                case 12: 
                    tempHighScore[0] = GlobalHighScore.lv12_1;
                    tempHighScore[1] = GlobalHighScore.lv12_2;
                    tempHighScore[2] = GlobalHighScore.lv12_3;
                    tempHighScore[3] = GlobalHighScore.lv12_4;
                    tempHighScore[4] = GlobalHighScore.lv12_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv12_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv12_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv12_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv12_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv12_5;
                break;
                case 13: 
                    tempHighScore[0] = GlobalHighScore.lv13_1;
                    tempHighScore[1] = GlobalHighScore.lv13_2;
                    tempHighScore[2] = GlobalHighScore.lv13_3;
                    tempHighScore[3] = GlobalHighScore.lv13_4;
                    tempHighScore[4] = GlobalHighScore.lv13_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv13_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv13_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv13_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv13_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv13_5;
                break;
                case 14: 
                    tempHighScore[0] = GlobalHighScore.lv14_1;
                    tempHighScore[1] = GlobalHighScore.lv14_2;
                    tempHighScore[2] = GlobalHighScore.lv14_3;
                    tempHighScore[3] = GlobalHighScore.lv14_4;
                    tempHighScore[4] = GlobalHighScore.lv14_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv14_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv14_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv14_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv14_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv14_5;
                break;
                case 15: 
                    tempHighScore[0] = GlobalHighScore.lv15_1;
                    tempHighScore[1] = GlobalHighScore.lv15_2;
                    tempHighScore[2] = GlobalHighScore.lv15_3;
                    tempHighScore[3] = GlobalHighScore.lv15_4;
                    tempHighScore[4] = GlobalHighScore.lv15_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv15_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv15_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv15_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv15_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv15_5;
                break;
                case 16: 
                    tempHighScore[0] = GlobalHighScore.lv16_1;
                    tempHighScore[1] = GlobalHighScore.lv16_2;
                    tempHighScore[2] = GlobalHighScore.lv16_3;
                    tempHighScore[3] = GlobalHighScore.lv16_4;
                    tempHighScore[4] = GlobalHighScore.lv16_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv16_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv16_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv16_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv16_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv16_5;
                break;
                case 17: 
                    tempHighScore[0] = GlobalHighScore.lv17_1;
                    tempHighScore[1] = GlobalHighScore.lv17_2;
                    tempHighScore[2] = GlobalHighScore.lv17_3;
                    tempHighScore[3] = GlobalHighScore.lv17_4;
                    tempHighScore[4] = GlobalHighScore.lv17_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv17_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv17_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv17_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv17_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv17_5;
                break;
                case 18: 
                    tempHighScore[0] = GlobalHighScore.lv18_1;
                    tempHighScore[1] = GlobalHighScore.lv18_2;
                    tempHighScore[2] = GlobalHighScore.lv18_3;
                    tempHighScore[3] = GlobalHighScore.lv18_4;
                    tempHighScore[4] = GlobalHighScore.lv18_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv18_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv18_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv18_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv18_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv18_5;
                break;
                case 19: 
                    tempHighScore[0] = GlobalHighScore.lv19_1;
                    tempHighScore[1] = GlobalHighScore.lv19_2;
                    tempHighScore[2] = GlobalHighScore.lv19_3;
                    tempHighScore[3] = GlobalHighScore.lv19_4;
                    tempHighScore[4] = GlobalHighScore.lv19_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv19_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv19_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv19_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv19_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv19_5;
                break;
                case 20: 
                    tempHighScore[0] = GlobalHighScore.lv20_1;
                    tempHighScore[1] = GlobalHighScore.lv20_2;
                    tempHighScore[2] = GlobalHighScore.lv20_3;
                    tempHighScore[3] = GlobalHighScore.lv20_4;
                    tempHighScore[4] = GlobalHighScore.lv20_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv20_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv20_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv20_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv20_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv20_5;
                break;
                case 21: 
                    tempHighScore[0] = GlobalHighScore.lv21_1;
                    tempHighScore[1] = GlobalHighScore.lv21_2;
                    tempHighScore[2] = GlobalHighScore.lv21_3;
                    tempHighScore[3] = GlobalHighScore.lv21_4;
                    tempHighScore[4] = GlobalHighScore.lv21_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv21_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv21_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv21_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv21_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv21_5;
                break;
                case 22: 
                    tempHighScore[0] = GlobalHighScore.lv22_1;
                    tempHighScore[1] = GlobalHighScore.lv22_2;
                    tempHighScore[2] = GlobalHighScore.lv22_3;
                    tempHighScore[3] = GlobalHighScore.lv22_4;
                    tempHighScore[4] = GlobalHighScore.lv22_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv22_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv22_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv22_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv22_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv22_5;
                break;
                case 23: 
                    tempHighScore[0] = GlobalHighScore.lv23_1;
                    tempHighScore[1] = GlobalHighScore.lv23_2;
                    tempHighScore[2] = GlobalHighScore.lv23_3;
                    tempHighScore[3] = GlobalHighScore.lv23_4;
                    tempHighScore[4] = GlobalHighScore.lv23_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv23_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv23_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv23_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv23_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv23_5;
                break;
                case 24: 
                    tempHighScore[0] = GlobalHighScore.lv24_1;
                    tempHighScore[1] = GlobalHighScore.lv24_2;
                    tempHighScore[2] = GlobalHighScore.lv24_3;
                    tempHighScore[3] = GlobalHighScore.lv24_4;
                    tempHighScore[4] = GlobalHighScore.lv24_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv24_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv24_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv24_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv24_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv24_5;
                break;
                case 25: 
                    tempHighScore[0] = GlobalHighScore.lv25_1;
                    tempHighScore[1] = GlobalHighScore.lv25_2;
                    tempHighScore[2] = GlobalHighScore.lv25_3;
                    tempHighScore[3] = GlobalHighScore.lv25_4;
                    tempHighScore[4] = GlobalHighScore.lv25_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv25_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv25_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv25_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv25_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv25_5;
                break;
                case 26: 
                    tempHighScore[0] = GlobalHighScore.lv26_1;
                    tempHighScore[1] = GlobalHighScore.lv26_2;
                    tempHighScore[2] = GlobalHighScore.lv26_3;
                    tempHighScore[3] = GlobalHighScore.lv26_4;
                    tempHighScore[4] = GlobalHighScore.lv26_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv26_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv26_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv26_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv26_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv26_5;
                break;
                case 27: 
                    tempHighScore[0] = GlobalHighScore.lv27_1;
                    tempHighScore[1] = GlobalHighScore.lv27_2;
                    tempHighScore[2] = GlobalHighScore.lv27_3;
                    tempHighScore[3] = GlobalHighScore.lv27_4;
                    tempHighScore[4] = GlobalHighScore.lv27_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv27_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv27_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv27_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv27_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv27_5;
                break;
                case 28: 
                    tempHighScore[0] = GlobalHighScore.lv28_1;
                    tempHighScore[1] = GlobalHighScore.lv28_2;
                    tempHighScore[2] = GlobalHighScore.lv28_3;
                    tempHighScore[3] = GlobalHighScore.lv28_4;
                    tempHighScore[4] = GlobalHighScore.lv28_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv28_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv28_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv28_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv28_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv28_5;
                break;
                // Level 29 is the last level that has fields in the tables. A level 30 would need
                // new fields in the table struct and new cases here, in SaveLoadHighScore, in
                // SaveLoadGemScore and in newHighScore.
                case 29: 
                    tempHighScore[0] = GlobalHighScore.lv29_1;
                    tempHighScore[1] = GlobalHighScore.lv29_2;
                    tempHighScore[2] = GlobalHighScore.lv29_3;
                    tempHighScore[3] = GlobalHighScore.lv29_4;
                    tempHighScore[4] = GlobalHighScore.lv29_5;
                    tempGemHighScore[0] = GlobalGemHighScore.lv29_1;
                    tempGemHighScore[1] = GlobalGemHighScore.lv29_2;
                    tempGemHighScore[2] = GlobalGemHighScore.lv29_3;
                    tempGemHighScore[3] = GlobalGemHighScore.lv29_4;
                    tempGemHighScore[4] = GlobalGemHighScore.lv29_5;
                break;
                // Levels outside 0 to 29 clear both buffers to 0, not to the 60000 empty marker
                // that newHighScore uses.
                default :
                    tempHighScore[0] = 0;
                    tempHighScore[1] = 0;
                    tempHighScore[2] = 0;
                    tempHighScore[3] = 0;
                    tempHighScore[4] = 0;
                    tempGemHighScore[0] = 0;
                    tempGemHighScore[1] = 0;
                    tempGemHighScore[2] = 0;
                    tempGemHighScore[3] = 0;
                    tempGemHighScore[4] = 0;
                break;

            }
        }
        /// <summary>
        /// Builds a fresh slot for the given file name, with default progress and buttons. Besides
        /// its own fields, it resets shared statics: both temp score buffers are reallocated and
        /// isHighScore is cleared. Device starts null, so the new object cannot save until a device
        /// is assigned.
        /// </summary>
        public SaveClass(string l_FileLocation)
        {
            Level1p = 0;
            Level2p = 0;
            // New slots start with 3 health.
            hp = 3;
            // Stamps the current version so that SaveFileClass will copy this object's data when
            // taking a snapshot.
            vers = Global.GAME_VERSION;
            completion = 0;

            // These arrays are static, so each construction replaces the shared buffers with
            // zeroed ones. refreshHighScore must be called again after any new SaveClass is made.
            tempHighScore = new int[5];
            tempGemHighScore = new int[5];

            // Default mapping: player 1 puts the ghost action on RightShoulder, while players 2 to
            // 4 use RightTrigger. The other four actions are the same for every player.
            Btn_1pJump = Buttons.A;
            Btn_1pAttack = Buttons.X;
            Btn_1pGhost = Buttons.RightShoulder;
            Btn_1pArmour = Buttons.Y;
            Btn_1pColour = Buttons.LeftShoulder;

            Btn_2pJump = Buttons.A;
            Btn_2pAttack = Buttons.X;
            Btn_2pGhost = Buttons.RightTrigger;
            Btn_2pArmour = Buttons.Y;
            Btn_2pColour = Buttons.LeftShoulder;

            Btn_3pJump = Buttons.A;
            Btn_3pAttack = Buttons.X;
            Btn_3pGhost = Buttons.RightTrigger;
            Btn_3pArmour = Buttons.Y;
            Btn_3pColour = Buttons.LeftShoulder;

            Btn_4pJump = Buttons.A;
            Btn_4pAttack = Buttons.X;
            Btn_4pGhost = Buttons.RightTrigger;
            Btn_4pArmour = Buttons.Y;
            Btn_4pColour = Buttons.LeftShoulder;

            FileLocation = l_FileLocation;

            // No device yet. Every storage method returns false until a selector callback fills in
            // GlobalSaveState.Device.
            Device = null;
            isHighScore = false;
        }

        /// <summary>
        /// Finishes the device selector before progress is saved. It ends the async call to get the
        /// chosen device and stops if saveState is already Failure. It then records Failure when no
        /// device was chosen, and otherwise writes the slot through the two-argument SaveLevel1p
        /// using this object's Level1p and Level2p.
        /// </summary>
        public void StorageCompletedCallbackSave1p(IAsyncResult result)
        {
            // The async state must be a SaveClass, or the cast throws. The device goes onto
            // GlobalSaveState, which the checks and the save below read.
            SaveClass tempObject = (SaveClass)result.AsyncState;
            // The End call runs before the Failure check so the async operation is always
            // completed, even when its result is then ignored.
            GlobalSaveState.Device = Guide.EndShowStorageDeviceSelector(result);
            if(saveState == initState.Failure)
                return;

            // A null device means no device was chosen in the selector. This is recorded as
            // Failure, which turns later storage calls into no-ops and stops these callbacks early
            // too.
            if (GlobalSaveState.Device == null)
            {
                saveState = initState.Failure;
                return;
            }

            // Passes this object's counters. The two-argument overload overwrites Level1p with any
            // non-negative value, so these values replace the ones on GlobalSaveState.
            if (!GlobalSaveState.SaveLevel1p(Level1p, Level2p))
            {
                saveState = initState.Failure;
            }

        }

        /// <summary>
        /// Finishes the device selector before the completion table is loaded. It stores the device
        /// on GlobalSaveState and then calls LoadCompletionScore, which fills GlobalCompletion from
        /// the file or with zeros.
        /// </summary>
        public void StorageCompletedCallbackLoadCompletition(IAsyncResult result)
        {
            SaveClass tempObject = (SaveClass)result.AsyncState;
            
            // The device is written straight to GlobalSaveState, which is the instance
            // LoadCompletionScore reads it from.
            GlobalSaveState.Device = Guide.EndShowStorageDeviceSelector(result);
            if (saveState == initState.Failure)
                return;
            if (GlobalSaveState.Device == null)
            {
                saveState = initState.Failure;
                return;
            }

            if (!GlobalSaveState.LoadCompletionScore())
            {
                saveState = initState.Failure;
            }


        }

        /// <summary>
        /// Finishes the device selector before the completion table is saved. After the same device
        /// and Failure checks it calls SaveCompletionScore, which sets saveState to Failure itself
        /// if the write throws.
        /// </summary>
        public void StorageCompletedCallbackSaveCompletition(IAsyncResult result)
        {
            SaveClass tempObject = (SaveClass)result.AsyncState;

            GlobalSaveState.Device = Guide.EndShowStorageDeviceSelector(result);
            if (saveState == initState.Failure)
                return;

            if (GlobalSaveState.Device == null)
            {
                saveState = initState.Failure;
                return;
            }

            GlobalSaveState.SaveCompletionScore();
        }

        /// <summary>
        /// Finishes the device selector before a slot is loaded. It passes this object's
        /// FileLocation to LoadSaveState, which may replace GlobalSaveState entirely and carries
        /// the device over to the replacement.
        /// </summary>
        public void StorageCompletedCallbackLoadSave(IAsyncResult result)
        {
            SaveClass tempObject = (SaveClass)result.AsyncState;
            GlobalSaveState.Device = Guide.EndShowStorageDeviceSelector(result);

            // An earlier failure skips the load, so GlobalSaveState keeps whatever slot data it
            // already holds.
            if (saveState == initState.Failure)
                return;

            if (GlobalSaveState.Device == null)
            {
                saveState = initState.Failure;
                return;
            }

            // The file name comes from the object this callback belongs to, not from the async
            // state. LoadSaveState copies it onto the new GlobalSaveState.
            if (!GlobalSaveState.LoadSaveState(FileLocation))
            {
                saveState = initState.Failure;
            }

        }

        /// <summary>
        /// Finishes the device selector before a time is recorded. It repeats SaveLoadHighScore
        /// with the HighScoreLevel and HighScoreTime stored by the earlier device-less call, so a
        /// stored time of zero makes this a load-only request.
        /// </summary>
        public void StorageCompletedCallbackSaveLoadHighScore(IAsyncResult result)
        {
            SaveClass tempObject = (SaveClass)result.AsyncState;
            GlobalSaveState.Device = Guide.EndShowStorageDeviceSelector(result);

            if (saveState == initState.Failure)
                return;

            if (GlobalSaveState.Device == null)
            {
                saveState = initState.Failure;
                return;
            }

            // Failure is set whenever the repeated call returns false, which also covers a device
            // that was chosen but is not connected.
            if (!GlobalSaveState.SaveLoadHighScore(GlobalSaveState.HighScoreLevel, GlobalSaveState.HighScoreTime))
            {
                saveState = initState.Failure;
            }
        }

        /// <summary>
        /// Same flow for the gem table. HighScoreLevel and HighScoreTime are reused as the gem
        /// level and value, because SaveLoadGemScore stores its arguments in those same two fields.
        /// </summary>
        public void StorageCompletedCallbackSaveLoadGemScore(IAsyncResult result)
        {
            SaveClass tempObject = (SaveClass)result.AsyncState;
            GlobalSaveState.Device = Guide.EndShowStorageDeviceSelector(result);

            if (saveState == initState.Failure)
                return;

            if (GlobalSaveState.Device == null)
            {
                saveState = initState.Failure;
                return;
            }

            if (!GlobalSaveState.SaveLoadGemScore(GlobalSaveState.HighScoreLevel, GlobalSaveState.HighScoreTime))
            {
                saveState = initState.Failure;
            }
        }

        /// <summary>
        /// Loads the gem table from its file, or starts a table of 60000 values if the file is
        /// absent. It inserts i_time into the five slots of i_level, keeping them ascending, and
        /// writes the whole table back. A zero i_time only loads. Returns false for a missing or
        /// disconnected device or any thrown error; otherwise true.
        /// </summary>
        public bool SaveLoadGemScore(int i_level, int i_time)
        {
            // Once storage has failed, the call reports success without doing anything, and the
            // arguments are not even recorded.
            if(saveState == initState.Failure || saveState == initState.FailureKnown)
                    return true;

            // Recorded before the device check so the gem selector callback can repeat this call
            // with the same values.
            GlobalSaveState.HighScoreLevel = i_level;
            GlobalSaveState.HighScoreTime = i_time;


            // Returns false with saveState unchanged. This leaves the selector callback free to
            // retry with the recorded arguments.
            if ((GlobalSaveState.Device == null) || !GlobalSaveState.Device.IsConnected)
            {
                return false;
            }



            // The outer catch covers opening the container, checking and opening the file, and
            // recreating it. Any error there becomes Failure with a return of false.
            try
            {
                // The using block disposes the container on every exit, including the early
                // returns inside it.
                using (StorageContainer container = GlobalSaveState.Device.OpenContainer("CrimsonBlues"))
                {
                    // Gem scores have their own file in the container, separate from both the
                    // times file and the slot files.
                    string filename = Path.Combine(container.Path, "CrimsonBluesGemScore.sav");


                    // With no file yet, a table of 60000 values is used, so the first value below
                    // 60000 lands in slot 1.
                    if (!File.Exists(filename))
                    {
                        GlobalGemHighScore = newHighScore();
                    }
                    else
                    {
                        // The read stream is closed in finally before the same name is reopened
                        // with FileMode.Create below, so the handle is released by then.
                        FileStream SaveFile = File.Open(filename, FileMode.Open, FileAccess.ReadWrite);

                        try
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(SaveHighScoreClass));
                            // Replaces the whole static table. Because the table is a struct, this
                            // is a full copy of every level.
                            GlobalGemHighScore = (SaveHighScoreClass)serializer.Deserialize(SaveFile);

                        }
                        catch
                        {
                            // A file that fails to deserialize ends the call with Failure before
                            // anything is written. The file is left as it is, and the gem table in
                            // memory keeps its previous contents, since the assignment above never
                            // happened.
                            saveState = initState.Failure;
                            return false;
                        }
                        finally
                        {
                            SaveFile.Close();
                        }
                    }

                    // A zero value is a read-only request: the table is loaded but not changed or
                    // rewritten, and the call still records Success and sets isHighScore.
                    if (i_time == 0)
                    {
                        saveState = initState.Success;
                        isHighScore = true;
                        return true;
                    }

                    // The starting 60000 is never read, because each branch assigns temp before
                    // using it. temp only carries the entry pushed out of one slot on to the next
                    // comparison.
                    int temp = 60000;
                    // Sorted insertion into five slots. The new value is compared with slots 1 to
                    // 4 in turn; wherever it is smaller, it takes that slot and the old value is
                    // carried to the next comparison. Slot 5 only receives a smaller carried value
                    // and drops what it held. Level numbers outside 0 to 29 match no case, and the
                    // table is written back unchanged.
                    switch (i_level)
                    {
                        case 0:

                            // Example with slots 100, 200, 300, 60000, 60000 and a new value of
                            // 150. Slot 1 stays 100. 150 replaces 200, which is carried, and 200
                            // replaces 300. 300 then replaces slot 4's 60000, and the carried
                            // 60000 is not below slot 5's 60000. The result is 100, 150, 200, 300,
                            // 60000.
                            if (i_time < GlobalGemHighScore.lv0_1)
                            {
                                temp = GlobalGemHighScore.lv0_1;
                                GlobalGemHighScore.lv0_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv0_2)
                            {
                                temp = GlobalGemHighScore.lv0_2;
                                GlobalGemHighScore.lv0_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv0_3)
                            {
                                temp = GlobalGemHighScore.lv0_3;
                                GlobalGemHighScore.lv0_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv0_4)
                            {
                                temp = GlobalGemHighScore.lv0_4;
                                GlobalGemHighScore.lv0_4 = i_time;
                                i_time = temp;
                            }
                            // The last slot has no carry: the value pushed out of slot 5 is
                            // discarded, which keeps each level at exactly five entries.
                            if (i_time < GlobalGemHighScore.lv0_5)
                            {
                                GlobalGemHighScore.lv0_5 = i_time;
                            }
                            break;
                        case 1:
                            // Comparisons are strict, so a value equal to an existing entry goes
                            // after it. For example, 200 inserted into 100, 200, 300 passes the
                            // equal slot and replaces 300.
                            if (i_time < GlobalGemHighScore.lv1_1)
                            {
                                temp = GlobalGemHighScore.lv1_1;
                                GlobalGemHighScore.lv1_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv1_2)
                            {
                                temp = GlobalGemHighScore.lv1_2;
                                GlobalGemHighScore.lv1_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv1_3)
                            {
                                temp = GlobalGemHighScore.lv1_3;
                                GlobalGemHighScore.lv1_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv1_4)
                            {
                                temp = GlobalGemHighScore.lv1_4;
                                GlobalGemHighScore.lv1_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv1_5)
                            {
                                GlobalGemHighScore.lv1_5 = i_time;
                            }
                            break;
                        // A value no smaller than all five entries changes nothing. For example,
                        // 500 against 100, 200, 300, 400, 450 fails every test.
                        case 2:
                            if (i_time < GlobalGemHighScore.lv2_1)
                            {
                                temp = GlobalGemHighScore.lv2_1;
                                GlobalGemHighScore.lv2_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv2_2)
                            {
                                temp = GlobalGemHighScore.lv2_2;
                                GlobalGemHighScore.lv2_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv2_3)
                            {
                                temp = GlobalGemHighScore.lv2_3;
                                GlobalGemHighScore.lv2_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv2_4)
                            {
                                temp = GlobalGemHighScore.lv2_4;
                                GlobalGemHighScore.lv2_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv2_5)
                            {
                                GlobalGemHighScore.lv2_5 = i_time;
                            }
                            break;
                        // The result stays sorted only if the entries were already ascending. An
                        // out-of-order table read from the file is not re-sorted; the new value is
                        // placed against whatever order it finds.
                        case 3:
                            if (i_time < GlobalGemHighScore.lv3_1)
                            {
                                temp = GlobalGemHighScore.lv3_1;
                                GlobalGemHighScore.lv3_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv3_2)
                            {
                                temp = GlobalGemHighScore.lv3_2;
                                GlobalGemHighScore.lv3_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv3_3)
                            {
                                temp = GlobalGemHighScore.lv3_3;
                                GlobalGemHighScore.lv3_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv3_4)
                            {
                                temp = GlobalGemHighScore.lv3_4;
                                GlobalGemHighScore.lv3_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv3_5)
                            {
                                GlobalGemHighScore.lv3_5 = i_time;
                            }
                            break;
                        case 4:
                            if (i_time < GlobalGemHighScore.lv4_1)
                            {
                                temp = GlobalGemHighScore.lv4_1;
                                GlobalGemHighScore.lv4_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv4_2)
                            {
                                temp = GlobalGemHighScore.lv4_2;
                                GlobalGemHighScore.lv4_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv4_3)
                            {
                                temp = GlobalGemHighScore.lv4_3;
                                GlobalGemHighScore.lv4_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv4_4)
                            {
                                temp = GlobalGemHighScore.lv4_4;
                                GlobalGemHighScore.lv4_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv4_5)
                            {
                                GlobalGemHighScore.lv4_5 = i_time;
                            }
                            break;
                        // The 60000 marker behaves as an ordinary value: a value of 60000 or more
                        // never enters an empty level, and anything above the fifth entry is
                        // dropped.
                        case 5:
                            if (i_time < GlobalGemHighScore.lv5_1)
                            {
                                temp = GlobalGemHighScore.lv5_1;
                                GlobalGemHighScore.lv5_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv5_2)
                            {
                                temp = GlobalGemHighScore.lv5_2;
                                GlobalGemHighScore.lv5_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv5_3)
                            {
                                temp = GlobalGemHighScore.lv5_3;
                                GlobalGemHighScore.lv5_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv5_4)
                            {
                                temp = GlobalGemHighScore.lv5_4;
                                GlobalGemHighScore.lv5_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv5_5)
                            {
                                GlobalGemHighScore.lv5_5 = i_time;
                            }
                            break;
                        case 6:
                            if (i_time < GlobalGemHighScore.lv6_1)
                            {
                                temp = GlobalGemHighScore.lv6_1;
                                GlobalGemHighScore.lv6_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv6_2)
                            {
                                temp = GlobalGemHighScore.lv6_2;
                                GlobalGemHighScore.lv6_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv6_3)
                            {
                                temp = GlobalGemHighScore.lv6_3;
                                GlobalGemHighScore.lv6_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv6_4)
                            {
                                temp = GlobalGemHighScore.lv6_4;
                                GlobalGemHighScore.lv6_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv6_5)
                            {
                                GlobalGemHighScore.lv6_5 = i_time;
                            }
                            break;
                        case 7:
                            if (i_time < GlobalGemHighScore.lv7_1)
                            {
                                temp = GlobalGemHighScore.lv7_1;
                                GlobalGemHighScore.lv7_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv7_2)
                            {
                                temp = GlobalGemHighScore.lv7_2;
                                GlobalGemHighScore.lv7_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv7_3)
                            {
                                temp = GlobalGemHighScore.lv7_3;
                                GlobalGemHighScore.lv7_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv7_4)
                            {
                                temp = GlobalGemHighScore.lv7_4;
                                GlobalGemHighScore.lv7_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv7_5)
                            {
                                GlobalGemHighScore.lv7_5 = i_time;
                            }
                            break;
                        case 8:
                            if (i_time < GlobalGemHighScore.lv8_1)
                            {
                                temp = GlobalGemHighScore.lv8_1;
                                GlobalGemHighScore.lv8_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv8_2)
                            {
                                temp = GlobalGemHighScore.lv8_2;
                                GlobalGemHighScore.lv8_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv8_3)
                            {
                                temp = GlobalGemHighScore.lv8_3;
                                GlobalGemHighScore.lv8_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv8_4)
                            {
                                temp = GlobalGemHighScore.lv8_4;
                                GlobalGemHighScore.lv8_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv8_5)
                            {
                                GlobalGemHighScore.lv8_5 = i_time;
                            }
                            break;
                        case 9:
                            if (i_time < GlobalGemHighScore.lv9_1)
                            {
                                temp = GlobalGemHighScore.lv9_1;
                                GlobalGemHighScore.lv9_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv9_2)
                            {
                                temp = GlobalGemHighScore.lv9_2;
                                GlobalGemHighScore.lv9_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv9_3)
                            {
                                temp = GlobalGemHighScore.lv9_3;
                                GlobalGemHighScore.lv9_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv9_4)
                            {
                                temp = GlobalGemHighScore.lv9_4;
                                GlobalGemHighScore.lv9_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv9_5)
                            {
                                GlobalGemHighScore.lv9_5 = i_time;
                            }
                            break;
                        case 10:
                            if (i_time < GlobalGemHighScore.lv10_1)
                            {
                                temp = GlobalGemHighScore.lv10_1;
                                GlobalGemHighScore.lv10_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv10_2)
                            {
                                temp = GlobalGemHighScore.lv10_2;
                                GlobalGemHighScore.lv10_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv10_3)
                            {
                                temp = GlobalGemHighScore.lv10_3;
                                GlobalGemHighScore.lv10_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv10_4)
                            {
                                temp = GlobalGemHighScore.lv10_4;
                                GlobalGemHighScore.lv10_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv10_5)
                            {
                                GlobalGemHighScore.lv10_5 = i_time;
                            }
                            break;
                        case 11:
                            if (i_time < GlobalGemHighScore.lv11_1)
                            {
                                temp = GlobalGemHighScore.lv11_1;
                                GlobalGemHighScore.lv11_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv11_2)
                            {
                                temp = GlobalGemHighScore.lv11_2;
                                GlobalGemHighScore.lv11_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv11_3)
                            {
                                temp = GlobalGemHighScore.lv11_3;
                                GlobalGemHighScore.lv11_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv11_4)
                            {
                                temp = GlobalGemHighScore.lv11_4;
                                GlobalGemHighScore.lv11_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv11_5)
                            {
                                GlobalGemHighScore.lv11_5 = i_time;
                            }
                            break;
                        // Every case repeats the same five steps on its own named fields. Changing
                        // the ranking rule means editing all thirty cases here and all thirty in
                        // SaveLoadHighScore.
                        case 12:
                            if (i_time < GlobalGemHighScore.lv12_1)
                            {
                                temp = GlobalGemHighScore.lv12_1;
                                GlobalGemHighScore.lv12_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv12_2)
                            {
                                temp = GlobalGemHighScore.lv12_2;
                                GlobalGemHighScore.lv12_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv12_3)
                            {
                                temp = GlobalGemHighScore.lv12_3;
                                GlobalGemHighScore.lv12_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv12_4)
                            {
                                temp = GlobalGemHighScore.lv12_4;
                                GlobalGemHighScore.lv12_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv12_5)
                            {
                                GlobalGemHighScore.lv12_5 = i_time;
                            }
                            break;
                        case 13:
                            if (i_time < GlobalGemHighScore.lv13_1)
                            {
                                temp = GlobalGemHighScore.lv13_1;
                                GlobalGemHighScore.lv13_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv13_2)
                            {
                                temp = GlobalGemHighScore.lv13_2;
                                GlobalGemHighScore.lv13_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv13_3)
                            {
                                temp = GlobalGemHighScore.lv13_3;
                                GlobalGemHighScore.lv13_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv13_4)
                            {
                                temp = GlobalGemHighScore.lv13_4;
                                GlobalGemHighScore.lv13_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv13_5)
                            {
                                GlobalGemHighScore.lv13_5 = i_time;
                            }
                            break;
                        case 14:
                            if (i_time < GlobalGemHighScore.lv14_1)
                            {
                                temp = GlobalGemHighScore.lv14_1;
                                GlobalGemHighScore.lv14_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv14_2)
                            {
                                temp = GlobalGemHighScore.lv14_2;
                                GlobalGemHighScore.lv14_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv14_3)
                            {
                                temp = GlobalGemHighScore.lv14_3;
                                GlobalGemHighScore.lv14_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv14_4)
                            {
                                temp = GlobalGemHighScore.lv14_4;
                                GlobalGemHighScore.lv14_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv14_5)
                            {
                                GlobalGemHighScore.lv14_5 = i_time;
                            }
                            break;
                        case 15:
                            if (i_time < GlobalGemHighScore.lv15_1)
                            {
                                temp = GlobalGemHighScore.lv15_1;
                                GlobalGemHighScore.lv15_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv15_2)
                            {
                                temp = GlobalGemHighScore.lv15_2;
                                GlobalGemHighScore.lv15_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv15_3)
                            {
                                temp = GlobalGemHighScore.lv15_3;
                                GlobalGemHighScore.lv15_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv15_4)
                            {
                                temp = GlobalGemHighScore.lv15_4;
                                GlobalGemHighScore.lv15_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv15_5)
                            {
                                GlobalGemHighScore.lv15_5 = i_time;
                            }
                            break;
                        case 16:
                            if (i_time < GlobalGemHighScore.lv16_1)
                            {
                                temp = GlobalGemHighScore.lv16_1;
                                GlobalGemHighScore.lv16_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv16_2)
                            {
                                temp = GlobalGemHighScore.lv16_2;
                                GlobalGemHighScore.lv16_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv16_3)
                            {
                                temp = GlobalGemHighScore.lv16_3;
                                GlobalGemHighScore.lv16_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv16_4)
                            {
                                temp = GlobalGemHighScore.lv16_4;
                                GlobalGemHighScore.lv16_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv16_5)
                            {
                                GlobalGemHighScore.lv16_5 = i_time;
                            }
                            break;
                        case 17:
                            if (i_time < GlobalGemHighScore.lv17_1)
                            {
                                temp = GlobalGemHighScore.lv17_1;
                                GlobalGemHighScore.lv17_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv17_2)
                            {
                                temp = GlobalGemHighScore.lv17_2;
                                GlobalGemHighScore.lv17_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv17_3)
                            {
                                temp = GlobalGemHighScore.lv17_3;
                                GlobalGemHighScore.lv17_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv17_4)
                            {
                                temp = GlobalGemHighScore.lv17_4;
                                GlobalGemHighScore.lv17_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv17_5)
                            {
                                GlobalGemHighScore.lv17_5 = i_time;
                            }
                            break;
                        case 18:
                            if (i_time < GlobalGemHighScore.lv18_1)
                            {
                                temp = GlobalGemHighScore.lv18_1;
                                GlobalGemHighScore.lv18_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv18_2)
                            {
                                temp = GlobalGemHighScore.lv18_2;
                                GlobalGemHighScore.lv18_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv18_3)
                            {
                                temp = GlobalGemHighScore.lv18_3;
                                GlobalGemHighScore.lv18_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv18_4)
                            {
                                temp = GlobalGemHighScore.lv18_4;
                                GlobalGemHighScore.lv18_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv18_5)
                            {
                                GlobalGemHighScore.lv18_5 = i_time;
                            }
                            break;
                        case 19:
                            if (i_time < GlobalGemHighScore.lv19_1)
                            {
                                temp = GlobalGemHighScore.lv19_1;
                                GlobalGemHighScore.lv19_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv19_2)
                            {
                                temp = GlobalGemHighScore.lv19_2;
                                GlobalGemHighScore.lv19_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv19_3)
                            {
                                temp = GlobalGemHighScore.lv19_3;
                                GlobalGemHighScore.lv19_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv19_4)
                            {
                                temp = GlobalGemHighScore.lv19_4;
                                GlobalGemHighScore.lv19_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv19_5)
                            {
                                GlobalGemHighScore.lv19_5 = i_time;
                            }
                            break;
                        case 20:
                            if (i_time < GlobalGemHighScore.lv20_1)
                            {
                                temp = GlobalGemHighScore.lv20_1;
                                GlobalGemHighScore.lv20_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv20_2)
                            {
                                temp = GlobalGemHighScore.lv20_2;
                                GlobalGemHighScore.lv20_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv20_3)
                            {
                                temp = GlobalGemHighScore.lv20_3;
                                GlobalGemHighScore.lv20_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv20_4)
                            {
                                temp = GlobalGemHighScore.lv20_4;
                                GlobalGemHighScore.lv20_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv20_5)
                            {
                                GlobalGemHighScore.lv20_5 = i_time;
                            }
                            break;
                        case 21:
                            if (i_time < GlobalGemHighScore.lv21_1)
                            {
                                temp = GlobalGemHighScore.lv21_1;
                                GlobalGemHighScore.lv21_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv21_2)
                            {
                                temp = GlobalGemHighScore.lv21_2;
                                GlobalGemHighScore.lv21_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv21_3)
                            {
                                temp = GlobalGemHighScore.lv21_3;
                                GlobalGemHighScore.lv21_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv21_4)
                            {
                                temp = GlobalGemHighScore.lv21_4;
                                GlobalGemHighScore.lv21_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv21_5)
                            {
                                GlobalGemHighScore.lv21_5 = i_time;
                            }
                            break;
                        case 22:
                            if (i_time < GlobalGemHighScore.lv22_1)
                            {
                                temp = GlobalGemHighScore.lv22_1;
                                GlobalGemHighScore.lv22_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv22_2)
                            {
                                temp = GlobalGemHighScore.lv22_2;
                                GlobalGemHighScore.lv22_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv22_3)
                            {
                                temp = GlobalGemHighScore.lv22_3;
                                GlobalGemHighScore.lv22_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv22_4)
                            {
                                temp = GlobalGemHighScore.lv22_4;
                                GlobalGemHighScore.lv22_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv22_5)
                            {
                                GlobalGemHighScore.lv22_5 = i_time;
                            }
                            break;
                        case 23:
                            if (i_time < GlobalGemHighScore.lv23_1)
                            {
                                temp = GlobalGemHighScore.lv23_1;
                                GlobalGemHighScore.lv23_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv23_2)
                            {
                                temp = GlobalGemHighScore.lv23_2;
                                GlobalGemHighScore.lv23_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv23_3)
                            {
                                temp = GlobalGemHighScore.lv23_3;
                                GlobalGemHighScore.lv23_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv23_4)
                            {
                                temp = GlobalGemHighScore.lv23_4;
                                GlobalGemHighScore.lv23_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv23_5)
                            {
                                GlobalGemHighScore.lv23_5 = i_time;
                            }
                            break;
                        case 24:
                            if (i_time < GlobalGemHighScore.lv24_1)
                            {
                                temp = GlobalGemHighScore.lv24_1;
                                GlobalGemHighScore.lv24_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv24_2)
                            {
                                temp = GlobalGemHighScore.lv24_2;
                                GlobalGemHighScore.lv24_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv24_3)
                            {
                                temp = GlobalGemHighScore.lv24_3;
                                GlobalGemHighScore.lv24_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv24_4)
                            {
                                temp = GlobalGemHighScore.lv24_4;
                                GlobalGemHighScore.lv24_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv24_5)
                            {
                                GlobalGemHighScore.lv24_5 = i_time;
                            }
                            break;
                        case 25:
                            if (i_time < GlobalGemHighScore.lv25_1)
                            {
                                temp = GlobalGemHighScore.lv25_1;
                                GlobalGemHighScore.lv25_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv25_2)
                            {
                                temp = GlobalGemHighScore.lv25_2;
                                GlobalGemHighScore.lv25_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv25_3)
                            {
                                temp = GlobalGemHighScore.lv25_3;
                                GlobalGemHighScore.lv25_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv25_4)
                            {
                                temp = GlobalGemHighScore.lv25_4;
                                GlobalGemHighScore.lv25_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv25_5)
                            {
                                GlobalGemHighScore.lv25_5 = i_time;
                            }
                            break;
                        case 26:
                            if (i_time < GlobalGemHighScore.lv26_1)
                            {
                                temp = GlobalGemHighScore.lv26_1;
                                GlobalGemHighScore.lv26_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv26_2)
                            {
                                temp = GlobalGemHighScore.lv26_2;
                                GlobalGemHighScore.lv26_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv26_3)
                            {
                                temp = GlobalGemHighScore.lv26_3;
                                GlobalGemHighScore.lv26_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv26_4)
                            {
                                temp = GlobalGemHighScore.lv26_4;
                                GlobalGemHighScore.lv26_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv26_5)
                            {
                                GlobalGemHighScore.lv26_5 = i_time;
                            }
                            break;
                        case 27:
                            if (i_time < GlobalGemHighScore.lv27_1)
                            {
                                temp = GlobalGemHighScore.lv27_1;
                                GlobalGemHighScore.lv27_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv27_2)
                            {
                                temp = GlobalGemHighScore.lv27_2;
                                GlobalGemHighScore.lv27_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv27_3)
                            {
                                temp = GlobalGemHighScore.lv27_3;
                                GlobalGemHighScore.lv27_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv27_4)
                            {
                                temp = GlobalGemHighScore.lv27_4;
                                GlobalGemHighScore.lv27_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv27_5)
                            {
                                GlobalGemHighScore.lv27_5 = i_time;
                            }
                            break;
                        case 28:
                            if (i_time < GlobalGemHighScore.lv28_1)
                            {
                                temp = GlobalGemHighScore.lv28_1;
                                GlobalGemHighScore.lv28_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv28_2)
                            {
                                temp = GlobalGemHighScore.lv28_2;
                                GlobalGemHighScore.lv28_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv28_3)
                            {
                                temp = GlobalGemHighScore.lv28_3;
                                GlobalGemHighScore.lv28_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv28_4)
                            {
                                temp = GlobalGemHighScore.lv28_4;
                                GlobalGemHighScore.lv28_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv28_5)
                            {
                                GlobalGemHighScore.lv28_5 = i_time;
                            }
                            break;
                        // Level 29 is the highest level the gem table holds.
                        case 29:
                            if (i_time < GlobalGemHighScore.lv29_1)
                            {
                                temp = GlobalGemHighScore.lv29_1;
                                GlobalGemHighScore.lv29_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv29_2)
                            {
                                temp = GlobalGemHighScore.lv29_2;
                                GlobalGemHighScore.lv29_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv29_3)
                            {
                                temp = GlobalGemHighScore.lv29_3;
                                GlobalGemHighScore.lv29_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv29_4)
                            {
                                temp = GlobalGemHighScore.lv29_4;
                                GlobalGemHighScore.lv29_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalGemHighScore.lv29_5)
                            {
                                GlobalGemHighScore.lv29_5 = i_time;
                            }
                            break;
                    }


                    // FileMode.Create empties any existing file before serialization starts. The
                    // full table, including every other level, is then written back, not only the
                    // level that changed.
                    FileStream SaveFile2 = File.Open(filename, FileMode.Create);

                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SaveHighScoreClass));
                        // XmlSerializer writes the struct's public fields by name. If a field is
                        // renamed, files written before the rename load that field as 0.
                        serializer.Serialize(SaveFile2, GlobalGemHighScore);
                    }
                    catch
                    {
                        // If writing throws, the file keeps whatever the partial write produced,
                        // while the table in memory already holds the inserted value.
                        saveState = initState.Failure;
                        return false;
                    }
                    finally
                    {
                        SaveFile2.Close();
                    }

                    saveState = initState.Success;
                    // isHighScore is the flag set here; this method does not touch isGemHighScore.
                    isHighScore = true;
                }
            }
            catch
            {
                // Any error not caught by the inner blocks, such as one from opening the container
                // or a file, is recorded as Failure. From then on every storage method returns
                // true without acting.
                saveState = initState.Failure;
                return false;
            }
            return true;

        }

        /// <summary>
        /// Same procedure as SaveLoadGemScore, applied to the best-time table and its own file:
        /// load or create the table, insert i_time for i_level keeping five ascending entries, and
        /// write it back. Lower values rank higher, so a shorter time moves toward slot 1. A zero
        /// time loads without writing.
        /// </summary>
        public bool SaveLoadHighScore(int i_level, int i_time)
        {
            // With storage marked failed, this returns true and loads nothing. GlobalHighScore
            // keeps its previous value, or all zeros if it was never loaded.
            if (saveState == initState.Failure || saveState == initState.FailureKnown)
                return true;

            // Stored first so that StorageCompletedCallbackSaveLoadHighScore can repeat this call
            // after a device is chosen.
            GlobalSaveState.HighScoreLevel = i_level;
            GlobalSaveState.HighScoreTime = i_time;


            // Missing or disconnected device: returns false with saveState unchanged, unlike the
            // failure paths below.
            if ((GlobalSaveState.Device == null) || !GlobalSaveState.Device.IsConnected)
            {
                return false;
            }

            
            
            try
            {
                // Same container as the gem table and the slot files; each kind of data lives in a
                // differently named file inside it.
                using (StorageContainer container = GlobalSaveState.Device.OpenContainer("CrimsonBlues"))
                {
                    string filename = Path.Combine(container.Path, "CrimsonBluesHighScore.sav");


                    // First run: every slot starts at 60000, so any time below that takes slot 1.
                    if (!File.Exists(filename))
                    {
                        GlobalHighScore = newHighScore();
                    }
                    else 
                    {
                        // The read stream is closed in finally before File.Open with
                        // FileMode.Create reopens the same name below.
                        FileStream SaveFile = File.Open(filename, FileMode.Open, FileAccess.ReadWrite);
                        
                        try
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(SaveHighScoreClass));
                            GlobalHighScore = (SaveHighScoreClass)serializer.Deserialize(SaveFile);
                            
                        }
                        catch
                        {
                            // An unreadable times file ends the call with Failure before anything
                            // is written, so this method leaves a bad file as it is.
                            saveState = initState.Failure;
                            return false;
                        }
                        finally
                        {
                            SaveFile.Close();
                        }
                    }

                    // A zero time fetches the table without recording a run. It counts as success
                    // and sets isHighScore, and the file is not rewritten.
                    if (i_time == 0)
                    {
                        saveState = initState.Success;
                        isHighScore = true;
                        return true;
                    }

                    int temp = 60000;
                    // Example for level 0 with 90, 120, 60000, 60000, 60000 and a time of 100. 100
                    // replaces 120, and the carried 120 replaces slot 3's 60000. The carried 60000
                    // then fails against slots 4 and 5, giving 90, 100, 120, 60000, 60000.
                    switch (i_level)
                    {
                        case 0 :
                            
                            if (i_time < GlobalHighScore.lv0_1)
                            {
                                temp = GlobalHighScore.lv0_1;
                                GlobalHighScore.lv0_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv0_2)
                            {
                                temp = GlobalHighScore.lv0_2;
                                GlobalHighScore.lv0_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv0_3)
                            {
                                temp = GlobalHighScore.lv0_3;
                                GlobalHighScore.lv0_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv0_4)
                            {
                                temp = GlobalHighScore.lv0_4;
                                GlobalHighScore.lv0_4 = i_time;
                                i_time = temp;
                            }
                            // Slot 5 takes the carried value only if it is smaller, and nothing
                            // moves further; the previous fifth entry is lost.
                            if (i_time < GlobalHighScore.lv0_5)
                            {
                                GlobalHighScore.lv0_5 = i_time;
                            }
                            break;
                        case 1:
                            if (i_time < GlobalHighScore.lv1_1)
                            {
                                temp = GlobalHighScore.lv1_1;
                                GlobalHighScore.lv1_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv1_2)
                            {
                                temp = GlobalHighScore.lv1_2;
                                GlobalHighScore.lv1_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv1_3)
                            {
                                temp = GlobalHighScore.lv1_3;
                                GlobalHighScore.lv1_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv1_4)
                            {
                                temp = GlobalHighScore.lv1_4;
                                GlobalHighScore.lv1_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv1_5)
                            {
                                GlobalHighScore.lv1_5 = i_time;
                            }
                            break;
                        // A negative time compares below every entry and takes slot 1. Only zero
                        // is treated specially.
                        case 2:
                            if (i_time < GlobalHighScore.lv2_1)
                            {
                                temp = GlobalHighScore.lv2_1;
                                GlobalHighScore.lv2_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv2_2)
                            {
                                temp = GlobalHighScore.lv2_2;
                                GlobalHighScore.lv2_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv2_3)
                            {
                                temp = GlobalHighScore.lv2_3;
                                GlobalHighScore.lv2_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv2_4)
                            {
                                temp = GlobalHighScore.lv2_4;
                                GlobalHighScore.lv2_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv2_5)
                            {
                                GlobalHighScore.lv2_5 = i_time;
                            }
                            break;
                        // A time equal to the fifth entry is not stored, since the last test is
                        // also strict.
                        case 3:
                            if (i_time < GlobalHighScore.lv3_1)
                            {
                                temp = GlobalHighScore.lv3_1;
                                GlobalHighScore.lv3_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv3_2)
                            {
                                temp = GlobalHighScore.lv3_2;
                                GlobalHighScore.lv3_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv3_3)
                            {
                                temp = GlobalHighScore.lv3_3;
                                GlobalHighScore.lv3_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv3_4)
                            {
                                temp = GlobalHighScore.lv3_4;
                                GlobalHighScore.lv3_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv3_5)
                            {
                                GlobalHighScore.lv3_5 = i_time;
                            }
                            break;
                        // Equal values are inserted one after another, so repeating a time fills
                        // several slots. Submitting 100 twice into an empty level gives 100, 100,
                        // 60000, 60000, 60000.
                        case 4:
                            if (i_time < GlobalHighScore.lv4_1)
                            {
                                temp = GlobalHighScore.lv4_1;
                                GlobalHighScore.lv4_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv4_2)
                            {
                                temp = GlobalHighScore.lv4_2;
                                GlobalHighScore.lv4_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv4_3)
                            {
                                temp = GlobalHighScore.lv4_3;
                                GlobalHighScore.lv4_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv4_4)
                            {
                                temp = GlobalHighScore.lv4_4;
                                GlobalHighScore.lv4_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv4_5)
                            {
                                GlobalHighScore.lv4_5 = i_time;
                            }
                            break;
                        case 5:
                            if (i_time < GlobalHighScore.lv5_1)
                            {
                                temp = GlobalHighScore.lv5_1;
                                GlobalHighScore.lv5_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv5_2)
                            {
                                temp = GlobalHighScore.lv5_2;
                                GlobalHighScore.lv5_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv5_3)
                            {
                                temp = GlobalHighScore.lv5_3;
                                GlobalHighScore.lv5_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv5_4)
                            {
                                temp = GlobalHighScore.lv5_4;
                                GlobalHighScore.lv5_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv5_5)
                            {
                                GlobalHighScore.lv5_5 = i_time;
                            }
                            break;
                        case 6:
                            if (i_time < GlobalHighScore.lv6_1)
                            {
                                temp = GlobalHighScore.lv6_1;
                                GlobalHighScore.lv6_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv6_2)
                            {
                                temp = GlobalHighScore.lv6_2;
                                GlobalHighScore.lv6_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv6_3)
                            {
                                temp = GlobalHighScore.lv6_3;
                                GlobalHighScore.lv6_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv6_4)
                            {
                                temp = GlobalHighScore.lv6_4;
                                GlobalHighScore.lv6_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv6_5)
                            {
                                GlobalHighScore.lv6_5 = i_time;
                            }
                            break;
                        case 7:
                            if (i_time < GlobalHighScore.lv7_1)
                            {
                                temp = GlobalHighScore.lv7_1;
                                GlobalHighScore.lv7_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv7_2)
                            {
                                temp = GlobalHighScore.lv7_2;
                                GlobalHighScore.lv7_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv7_3)
                            {
                                temp = GlobalHighScore.lv7_3;
                                GlobalHighScore.lv7_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv7_4)
                            {
                                temp = GlobalHighScore.lv7_4;
                                GlobalHighScore.lv7_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv7_5)
                            {
                                GlobalHighScore.lv7_5 = i_time;
                            }
                            break;
                        case 8:
                            if (i_time < GlobalHighScore.lv8_1)
                            {
                                temp = GlobalHighScore.lv8_1;
                                GlobalHighScore.lv8_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv8_2)
                            {
                                temp = GlobalHighScore.lv8_2;
                                GlobalHighScore.lv8_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv8_3)
                            {
                                temp = GlobalHighScore.lv8_3;
                                GlobalHighScore.lv8_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv8_4)
                            {
                                temp = GlobalHighScore.lv8_4;
                                GlobalHighScore.lv8_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv8_5)
                            {
                                GlobalHighScore.lv8_5 = i_time;
                            }
                            break;
                        case 9:
                            if (i_time < GlobalHighScore.lv9_1)
                            {
                                temp = GlobalHighScore.lv9_1;
                                GlobalHighScore.lv9_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv9_2)
                            {
                                temp = GlobalHighScore.lv9_2;
                                GlobalHighScore.lv9_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv9_3)
                            {
                                temp = GlobalHighScore.lv9_3;
                                GlobalHighScore.lv9_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv9_4)
                            {
                                temp = GlobalHighScore.lv9_4;
                                GlobalHighScore.lv9_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv9_5)
                            {
                                GlobalHighScore.lv9_5 = i_time;
                            }
                            break;
                        // Each level is independent: inserting into level 10 reads and writes only
                        // lv10_1 to lv10_5, though the whole file is rewritten afterwards.
                        case 10:
                            if (i_time < GlobalHighScore.lv10_1)
                            {
                                temp = GlobalHighScore.lv10_1;
                                GlobalHighScore.lv10_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv10_2)
                            {
                                temp = GlobalHighScore.lv10_2;
                                GlobalHighScore.lv10_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv10_3)
                            {
                                temp = GlobalHighScore.lv10_3;
                                GlobalHighScore.lv10_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv10_4)
                            {
                                temp = GlobalHighScore.lv10_4;
                                GlobalHighScore.lv10_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv10_5)
                            {
                                GlobalHighScore.lv10_5 = i_time;
                            }
                            break;
                        case 11:
                            if (i_time < GlobalHighScore.lv11_1)
                            {
                                temp = GlobalHighScore.lv11_1;
                                GlobalHighScore.lv11_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv11_2)
                            {
                                temp = GlobalHighScore.lv11_2;
                                GlobalHighScore.lv11_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv11_3)
                            {
                                temp = GlobalHighScore.lv11_3;
                                GlobalHighScore.lv11_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv11_4)
                            {
                                temp = GlobalHighScore.lv11_4;
                                GlobalHighScore.lv11_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv11_5)
                            {
                                GlobalHighScore.lv11_5 = i_time;
                            }
                            break;
                        case 12:
                            if (i_time < GlobalHighScore.lv12_1)
                            {
                                temp = GlobalHighScore.lv12_1;
                                GlobalHighScore.lv12_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv12_2)
                            {
                                temp = GlobalHighScore.lv12_2;
                                GlobalHighScore.lv12_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv12_3)
                            {
                                temp = GlobalHighScore.lv12_3;
                                GlobalHighScore.lv12_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv12_4)
                            {
                                temp = GlobalHighScore.lv12_4;
                                GlobalHighScore.lv12_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv12_5)
                            {
                                GlobalHighScore.lv12_5 = i_time;
                            }
                            break;
                        case 13:
                            if (i_time < GlobalHighScore.lv13_1)
                            {
                                temp = GlobalHighScore.lv13_1;
                                GlobalHighScore.lv13_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv13_2)
                            {
                                temp = GlobalHighScore.lv13_2;
                                GlobalHighScore.lv13_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv13_3)
                            {
                                temp = GlobalHighScore.lv13_3;
                                GlobalHighScore.lv13_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv13_4)
                            {
                                temp = GlobalHighScore.lv13_4;
                                GlobalHighScore.lv13_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv13_5)
                            {
                                GlobalHighScore.lv13_5 = i_time;
                            }
                            break;
                        case 14:
                            if (i_time < GlobalHighScore.lv14_1)
                            {
                                temp = GlobalHighScore.lv14_1;
                                GlobalHighScore.lv14_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv14_2)
                            {
                                temp = GlobalHighScore.lv14_2;
                                GlobalHighScore.lv14_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv14_3)
                            {
                                temp = GlobalHighScore.lv14_3;
                                GlobalHighScore.lv14_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv14_4)
                            {
                                temp = GlobalHighScore.lv14_4;
                                GlobalHighScore.lv14_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv14_5)
                            {
                                GlobalHighScore.lv14_5 = i_time;
                            }
                            break;
                        case 15:
                            if (i_time < GlobalHighScore.lv15_1)
                            {
                                temp = GlobalHighScore.lv15_1;
                                GlobalHighScore.lv15_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv15_2)
                            {
                                temp = GlobalHighScore.lv15_2;
                                GlobalHighScore.lv15_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv15_3)
                            {
                                temp = GlobalHighScore.lv15_3;
                                GlobalHighScore.lv15_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv15_4)
                            {
                                temp = GlobalHighScore.lv15_4;
                                GlobalHighScore.lv15_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv15_5)
                            {
                                GlobalHighScore.lv15_5 = i_time;
                            }
                            break;
                        case 16:
                            if (i_time < GlobalHighScore.lv16_1)
                            {
                                temp = GlobalHighScore.lv16_1;
                                GlobalHighScore.lv16_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv16_2)
                            {
                                temp = GlobalHighScore.lv16_2;
                                GlobalHighScore.lv16_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv16_3)
                            {
                                temp = GlobalHighScore.lv16_3;
                                GlobalHighScore.lv16_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv16_4)
                            {
                                temp = GlobalHighScore.lv16_4;
                                GlobalHighScore.lv16_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv16_5)
                            {
                                GlobalHighScore.lv16_5 = i_time;
                            }
                            break;
                        case 17:
                            if (i_time < GlobalHighScore.lv17_1)
                            {
                                temp = GlobalHighScore.lv17_1;
                                GlobalHighScore.lv17_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv17_2)
                            {
                                temp = GlobalHighScore.lv17_2;
                                GlobalHighScore.lv17_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv17_3)
                            {
                                temp = GlobalHighScore.lv17_3;
                                GlobalHighScore.lv17_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv17_4)
                            {
                                temp = GlobalHighScore.lv17_4;
                                GlobalHighScore.lv17_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv17_5)
                            {
                                GlobalHighScore.lv17_5 = i_time;
                            }
                            break;
                        case 18:
                            if (i_time < GlobalHighScore.lv18_1)
                            {
                                temp = GlobalHighScore.lv18_1;
                                GlobalHighScore.lv18_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv18_2)
                            {
                                temp = GlobalHighScore.lv18_2;
                                GlobalHighScore.lv18_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv18_3)
                            {
                                temp = GlobalHighScore.lv18_3;
                                GlobalHighScore.lv18_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv18_4)
                            {
                                temp = GlobalHighScore.lv18_4;
                                GlobalHighScore.lv18_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv18_5)
                            {
                                GlobalHighScore.lv18_5 = i_time;
                            }
                            break;
                        case 19:
                            if (i_time < GlobalHighScore.lv19_1)
                            {
                                temp = GlobalHighScore.lv19_1;
                                GlobalHighScore.lv19_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv19_2)
                            {
                                temp = GlobalHighScore.lv19_2;
                                GlobalHighScore.lv19_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv19_3)
                            {
                                temp = GlobalHighScore.lv19_3;
                                GlobalHighScore.lv19_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv19_4)
                            {
                                temp = GlobalHighScore.lv19_4;
                                GlobalHighScore.lv19_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv19_5)
                            {
                                GlobalHighScore.lv19_5 = i_time;
                            }
                            break;
                        case 20:
                            if (i_time < GlobalHighScore.lv20_1)
                            {
                                temp = GlobalHighScore.lv20_1;
                                GlobalHighScore.lv20_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv20_2)
                            {
                                temp = GlobalHighScore.lv20_2;
                                GlobalHighScore.lv20_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv20_3)
                            {
                                temp = GlobalHighScore.lv20_3;
                                GlobalHighScore.lv20_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv20_4)
                            {
                                temp = GlobalHighScore.lv20_4;
                                GlobalHighScore.lv20_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv20_5)
                            {
                                GlobalHighScore.lv20_5 = i_time;
                            }
                            break;
                        case 21:
                            if (i_time < GlobalHighScore.lv21_1)
                            {
                                temp = GlobalHighScore.lv21_1;
                                GlobalHighScore.lv21_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv21_2)
                            {
                                temp = GlobalHighScore.lv21_2;
                                GlobalHighScore.lv21_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv21_3)
                            {
                                temp = GlobalHighScore.lv21_3;
                                GlobalHighScore.lv21_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv21_4)
                            {
                                temp = GlobalHighScore.lv21_4;
                                GlobalHighScore.lv21_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv21_5)
                            {
                                GlobalHighScore.lv21_5 = i_time;
                            }
                            break;
                        case 22:
                            if (i_time < GlobalHighScore.lv22_1)
                            {
                                temp = GlobalHighScore.lv22_1;
                                GlobalHighScore.lv22_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv22_2)
                            {
                                temp = GlobalHighScore.lv22_2;
                                GlobalHighScore.lv22_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv22_3)
                            {
                                temp = GlobalHighScore.lv22_3;
                                GlobalHighScore.lv22_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv22_4)
                            {
                                temp = GlobalHighScore.lv22_4;
                                GlobalHighScore.lv22_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv22_5)
                            {
                                GlobalHighScore.lv22_5 = i_time;
                            }
                            break;
                        case 23:
                            if (i_time < GlobalHighScore.lv23_1)
                            {
                                temp = GlobalHighScore.lv23_1;
                                GlobalHighScore.lv23_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv23_2)
                            {
                                temp = GlobalHighScore.lv23_2;
                                GlobalHighScore.lv23_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv23_3)
                            {
                                temp = GlobalHighScore.lv23_3;
                                GlobalHighScore.lv23_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv23_4)
                            {
                                temp = GlobalHighScore.lv23_4;
                                GlobalHighScore.lv23_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv23_5)
                            {
                                GlobalHighScore.lv23_5 = i_time;
                            }
                            break;
                        case 24:
                            if (i_time < GlobalHighScore.lv24_1)
                            {
                                temp = GlobalHighScore.lv24_1;
                                GlobalHighScore.lv24_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv24_2)
                            {
                                temp = GlobalHighScore.lv24_2;
                                GlobalHighScore.lv24_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv24_3)
                            {
                                temp = GlobalHighScore.lv24_3;
                                GlobalHighScore.lv24_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv24_4)
                            {
                                temp = GlobalHighScore.lv24_4;
                                GlobalHighScore.lv24_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv24_5)
                            {
                                GlobalHighScore.lv24_5 = i_time;
                            }
                            break;
                        case 25:
                            if (i_time < GlobalHighScore.lv25_1)
                            {
                                temp = GlobalHighScore.lv25_1;
                                GlobalHighScore.lv25_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv25_2)
                            {
                                temp = GlobalHighScore.lv25_2;
                                GlobalHighScore.lv25_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv25_3)
                            {
                                temp = GlobalHighScore.lv25_3;
                                GlobalHighScore.lv25_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv25_4)
                            {
                                temp = GlobalHighScore.lv25_4;
                                GlobalHighScore.lv25_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv25_5)
                            {
                                GlobalHighScore.lv25_5 = i_time;
                            }
                            break;
                        case 26:
                            if (i_time < GlobalHighScore.lv26_1)
                            {
                                temp = GlobalHighScore.lv26_1;
                                GlobalHighScore.lv26_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv26_2)
                            {
                                temp = GlobalHighScore.lv26_2;
                                GlobalHighScore.lv26_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv26_3)
                            {
                                temp = GlobalHighScore.lv26_3;
                                GlobalHighScore.lv26_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv26_4)
                            {
                                temp = GlobalHighScore.lv26_4;
                                GlobalHighScore.lv26_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv26_5)
                            {
                                GlobalHighScore.lv26_5 = i_time;
                            }
                            break;
                        case 27:
                            if (i_time < GlobalHighScore.lv27_1)
                            {
                                temp = GlobalHighScore.lv27_1;
                                GlobalHighScore.lv27_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv27_2)
                            {
                                temp = GlobalHighScore.lv27_2;
                                GlobalHighScore.lv27_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv27_3)
                            {
                                temp = GlobalHighScore.lv27_3;
                                GlobalHighScore.lv27_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv27_4)
                            {
                                temp = GlobalHighScore.lv27_4;
                                GlobalHighScore.lv27_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv27_5)
                            {
                                GlobalHighScore.lv27_5 = i_time;
                            }
                            break;
                        case 28:
                            if (i_time < GlobalHighScore.lv28_1)
                            {
                                temp = GlobalHighScore.lv28_1;
                                GlobalHighScore.lv28_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv28_2)
                            {
                                temp = GlobalHighScore.lv28_2;
                                GlobalHighScore.lv28_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv28_3)
                            {
                                temp = GlobalHighScore.lv28_3;
                                GlobalHighScore.lv28_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv28_4)
                            {
                                temp = GlobalHighScore.lv28_4;
                                GlobalHighScore.lv28_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv28_5)
                            {
                                GlobalHighScore.lv28_5 = i_time;
                            }
                            break;
                        // Last level with fields. A time for level 30 or above matches no case,
                        // and the file is rewritten unchanged.
                        case 29:
                            if (i_time < GlobalHighScore.lv29_1)
                            {
                                temp = GlobalHighScore.lv29_1;
                                GlobalHighScore.lv29_1 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv29_2)
                            {
                                temp = GlobalHighScore.lv29_2;
                                GlobalHighScore.lv29_2 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv29_3)
                            {
                                temp = GlobalHighScore.lv29_3;
                                GlobalHighScore.lv29_3 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv29_4)
                            {
                                temp = GlobalHighScore.lv29_4;
                                GlobalHighScore.lv29_4 = i_time;
                                i_time = temp;
                            }
                            if (i_time < GlobalHighScore.lv29_5)
                            {
                                GlobalHighScore.lv29_5 = i_time;
                            }
                            break;
                    }


                    // Recreates the file and writes the whole table. This happens even when the
                    // time did not place in the top five.
                    FileStream SaveFile2 = File.Open(filename, FileMode.Create);

                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SaveHighScoreClass));
                        serializer.Serialize(SaveFile2, GlobalHighScore);
                    }
                    catch
                    {
                        // A write error sets Failure and returns false, while GlobalHighScore in
                        // memory already holds the inserted time.
                        saveState = initState.Failure;
                        return false;
                    }
                    finally
                    {
                        SaveFile2.Close();
                    }

                    saveState = initState.Success;
                    // The success path sets isHighScore; only the SaveClass constructor clears it
                    // again.
                    isHighScore = true;
                }
            }
            catch
            {
                saveState = initState.Failure;
                return false;
            }
            return true;
            
        }

        /// <summary>
        /// Records single-player progress and writes this slot's file. Level1p rises to i_level
        /// only when that is higher, so replaying an earlier level never lowers it. The rise
        /// happens in memory even if no device is set or the write fails. The file holds a
        /// SaveFileClass snapshot of GlobalSaveState.
        /// </summary>
        public bool SaveLevel1p(int i_level)
        {
            // With storage marked failed, progress is not updated even in memory, because this
            // return comes before the comparison below.
            if (saveState == initState.Failure || saveState == initState.FailureKnown)
                return true;

            if (Level1p < i_level)
            {
                Level1p = i_level;
            }

            // No device: returns false with Level1p already raised, so a later save after a device
            // is chosen writes the new value.
            if ((GlobalSaveState.Device == null) || !GlobalSaveState.Device.IsConnected)
            {
                return false;
            }


            try
            {



                // The using block disposes the container on every exit, including the returns from
                // the inner catch.
                using (StorageContainer container = GlobalSaveState.Device.OpenContainer("CrimsonBlues"))
                {
                    // Each slot is its own file, named by FileLocation on the global instance.
                    string filename = Path.Combine(container.Path, GlobalSaveState.FileLocation);
                    //Create the file here.
                    FileStream SaveFile = File.Open(filename, FileMode.Create);

                    try
                    {

                        // SaveFileClass copies nothing when GlobalSaveState.vers differs from
                        // Global.GAME_VERSION. In that case only the level and NGPlus fields set
                        // just below carry values from the slot.
                        SaveFileClass tempsave = SaveFileClass(GlobalSaveState);
                        // Values of 100 or more are stored minus 100 with NGPlus set, so Level1p
                        // 112 becomes 12 with NGPlus true. Values below 100 are copied from this
                        // object's field as they are.
                        if (Level1p >= 100)
                        {
                            tempsave.Level1p = tempsave.Level1p - 100;
                            tempsave.NGPlus = true;
                        }
                        else
                        {
                            tempsave.Level1p = Level1p;
                        }

                        // A serializer for SaveFileClass is created on each save. That type's
                        // public fields define the slot file format.
                        XmlSerializer serializer = new XmlSerializer(typeof(SaveFileClass));
                        serializer.Serialize(SaveFile, tempsave);
                    }
                    catch
                    {
                        // FileMode.Create has already emptied the file by this point, so after a
                        // serialization error the slot file may hold a partial document until the
                        // next successful save.
                        saveState = initState.Failure;
                        return false;
                    }
                    finally
                    {
                        SaveFile.Close();
                    }
                    // Success is recorded only after the stream has been closed in finally.
                    saveState = initState.Success;
                }
            }
            catch
            {
                saveState = initState.Failure;
                return false;
            }
            return true;

        }

        /// <summary>
        /// Writes the in-memory GlobalCompletion table to its own file, replacing the previous
        /// contents. SetCompletionFactorPositive changes flags in memory only, so this must run for
        /// them to persist. Returns true on success or while storage is marked failed, and false
        /// for a missing device or any error.
        /// </summary>
        public bool SaveCompletionScore()
        {
            if (saveState == initState.Failure || saveState == initState.FailureKnown)
                return true;
           

            if ((GlobalSaveState.Device == null) || !GlobalSaveState.Device.IsConnected)
            {
                return false;
            }


            try
            {



                using (StorageContainer container = GlobalSaveState.Device.OpenContainer("CrimsonBlues"))
                {
                    // One shared file for all slots; the name does not depend on FileLocation, so
                    // completion flags are not kept per save slot.
                    string filename = Path.Combine(container.Path, "CrimsonBluesCompletionScore.sav");
                    //Create the file here.
                    FileStream SaveFile = File.Open(filename, FileMode.Create);

                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SaveCompletionClass));
                        // Writes all thirty level values. GlobalCompletion must have been loaded
                        // first, or the file is overwritten with whatever the static holds, which
                        // is zeros if nothing was loaded.
                        serializer.Serialize(SaveFile, GlobalCompletion);
                    }
                    catch
                    {
                        saveState = initState.Failure;
                        return false;
                    }
                    finally
                    {
                        // The stream is closed before the container is disposed, on both the
                        // success and the failure path.
                        SaveFile.Close();
                    }
                    saveState = initState.Success;
                }
            }
            catch
            {
                saveState = initState.Failure;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Variant that takes both counters, used by the save callback. A non-negative i_level
        /// overwrites Level1p, so unlike the one-argument form it can lower it. A negative i_level
        /// leaves Level1p alone and sets bit 0 of completion. Level2p is only ever raised, and both
        /// counters change in memory before the device check.
        /// </summary>
        public bool SaveLevel1p(int i_level, int i_level2)
        {
            if (saveState == initState.Failure || saveState == initState.FailureKnown)
                return true;

            // Overwrites without comparing: with Level1p 7 and i_level 3, Level1p becomes 3.
            if (i_level >= 0)
            {
                Level1p = i_level;
            }
            // Level2p keeps its maximum: a stored 5 with i_level2 of 3 stays 5.
            if (Level2p < i_level2)
            {
                Level2p = i_level2;
            }

            if ((GlobalSaveState.Device == null) || !GlobalSaveState.Device.IsConnected)
            {
                return false;
            }


            try
            {
                using (StorageContainer container = GlobalSaveState.Device.OpenContainer("CrimsonBlues"))
                {
                    string filename = Path.Combine(container.Path, GlobalSaveState.FileLocation);
                    //Create the file here.
                    FileStream SaveFile = File.Open(filename, FileMode.Create);

                    try
                    {

                        // Snapshot of GlobalSaveState, taken before the completion bit below is
                        // set on the live object.
                        SaveFileClass tempsave = SaveFileClass(GlobalSaveState);
                        // Same encoding as the one-argument form: a value of 100 or more is
                        // written minus 100 with NGPlus set.
                        if (i_level >= 0)
                        {
                            if (Level1p >= 100)
                            {
                                tempsave.Level1p = tempsave.Level1p - 100;
                                tempsave.NGPlus = true;
                            }
                            else
                            {
                                tempsave.Level1p = Level1p;
                            }
                        }
                        else
                        {
                            // Sets bit 0 of the live completion value. tempsave was copied above,
                            // so it keeps the value from before this line.
                            completion = completion | 1;
                        }
                        // Level2p is always copied from this object, whatever i_level was.
                        tempsave.Level2p = Level2p;

                        XmlSerializer serializer = new XmlSerializer(typeof(SaveFileClass));
                        serializer.Serialize(SaveFile, tempsave);
                    }
                    catch
                    {
                        saveState = initState.Failure;
                        return false;
                    }
                    finally
                    {
                        SaveFile.Close();
                    }
                    saveState = initState.Success;
                }
            }
            catch
            {
                saveState = initState.Failure;
                return false;
            }
            return true;

        }

        /// <summary>
        /// Fills GlobalCompletion from the shared completion file. Every path except a missing
        /// device leaves GlobalCompletion set. A failed storage state, a missing file, an
        /// unreadable file and any other error all fall back to an all-zero table. An unreadable
        /// file counts as empty rather than as a storage failure, so saveState still becomes
        /// Success.
        /// </summary>
        public bool LoadCompletionScore()
        {
            // Storage marked failed: the table is reset to zeros so that flag queries still work
            // in memory, and the call reports success.
            if (saveState == initState.Failure || saveState == initState.FailureKnown)
            {
                GlobalCompletion = newCompletionScore();
                return true;
            }

            // Missing device: GlobalCompletion is left as it was, which may mean it was never set.
            if ((GlobalSaveState.Device == null) || !GlobalSaveState.Device.IsConnected)
            {
                return false;
            }

            try
            {
                using (StorageContainer container = GlobalSaveState.Device.OpenContainer("CrimsonBlues"))
                {
                    string filename = Path.Combine(container.Path, "CrimsonBluesCompletionScore.sav");
                    // No file means no flags recorded yet. The table starts at zero and is not
                    // written until SaveCompletionScore runs.
                    if (!File.Exists(filename))
                    {
                        GlobalCompletion = newCompletionScore();
                    }
                    else
                    {
                        // Opened read-only; the stream is released in finally.
                        FileStream SaveFile = File.Open(filename, FileMode.Open, FileAccess.Read); 

                        try
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(SaveCompletionClass));
                            SaveCompletionClass savedata;
                            savedata = (SaveCompletionClass)serializer.Deserialize(SaveFile);
                            GlobalCompletion = savedata;
                        }
                        catch
                        {
                            // Parse errors are absorbed: the flags restart at zero, and the next
                            // SaveCompletionScore overwrites the unreadable file.
                            GlobalCompletion = newCompletionScore();
                        }
                        finally
                        {
                            SaveFile.Close();
                        }
                    }
                    // Success is set for the existing-file, missing-file and parse-error paths
                    // alike.
                    saveState = initState.Success;
                }
            }
            catch
            {
                // Container or file errors reset the table to zeros and record Failure, which
                // turns later storage calls into no-ops.
                GlobalCompletion = newCompletionScore();
                saveState = initState.Failure;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads a slot file into a new GlobalSaveState. A missing file, a version mismatch and a
        /// parse error each produce a default slot for the same file name that keeps the current
        /// device. An error opening the container produces a default slot with no device and
        /// records Failure. Callers must reread GlobalSaveState afterwards.
        /// </summary>
        public bool LoadSaveState(string i_filename)
        {
            // The name is stored on this object before any check, so even a skipped load leaves
            // FileLocation updated.
            FileLocation = i_filename;
            // Storage marked failed: nothing is loaded, and GlobalSaveState keeps its previous
            // data.
            if ( saveState == initState.Failure || saveState == initState.FailureKnown)
                return true;

            if ((GlobalSaveState.Device == null) || !GlobalSaveState.Device.IsConnected)
            {
                return false;
            }


            try
            {
                using (StorageContainer container = GlobalSaveState.Device.OpenContainer("CrimsonBlues"))
                {
                    // The path uses GlobalSaveState.FileLocation. It matches i_filename only when
                    // this method runs on the global instance, as it does from the load callback.
                    string filename = Path.Combine(container.Path, GlobalSaveState.FileLocation);
                    if (!File.Exists(filename))
                    {
                        // The device is read from this object before GlobalSaveState is replaced.
                        // The new SaveClass starts with a null device, so the device is copied
                        // over to keep saves working.
                        StorageDevice tempDevice = Device;
                        // A missing file yields defaults: level 0, 3 health and the default
                        // buttons. Constructing the object also clears isHighScore and reallocates
                        // the temp score buffers.
                        GlobalSaveState = new SaveClass(i_filename);
                        GlobalSaveState.Device = tempDevice;
                    }
                    else
                    {
                        StorageDevice tempDevice = Device;
                        // The file was found to exist just above, so OpenOrCreate here opens the
                        // existing file for reading.
                        FileStream SaveFile = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read); 

                        try
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(SaveFileClass));
                            SaveFileClass savedata;
                            savedata = (SaveFileClass)serializer.Deserialize(SaveFile);
                            // getSave returns a SaveClass with an empty FileLocation and a null
                            // device; both are restored a few lines below.
                            GlobalSaveState = getSave(savedata);
                            // A save from another version is replaced by defaults for the same
                            // file name.
                            if (GlobalSaveState.vers != Global.GAME_VERSION)
                            {
                                GlobalSaveState = new SaveClass(i_filename);
                            }
                            // Restores the name that getSave leaves empty, so later saves write
                            // back to the same file.
                            GlobalSaveState.FileLocation = i_filename;
                            GlobalSaveState.Device = tempDevice;
                        }
                        catch (Exception e)
                        {
                            // Parse or conversion errors are printed to the console, and the slot
                            // starts over with defaults; saveState still ends as Success.
                            Console.WriteLine("{0} Exception caught.", e);
                            GlobalSaveState = new SaveClass(i_filename);
                            GlobalSaveState.Device = tempDevice;
                        }
                        finally
                        {
                            SaveFile.Close();
                        }
                    }
                    // Reached for existing, missing and unreadable files alike.
                    saveState = initState.Success;
                }
            }
            catch (Exception e)
            {
                // Container errors: the slot is reset with no device and Failure is recorded, so
                // further storage calls return true without acting until saveState changes.
                Console.WriteLine("{0} Exception caught.", e);
                GlobalSaveState = new SaveClass(i_filename);
                GlobalSaveState.Device = null;
                saveState = initState.Failure;
                return false;
            }

            return true;


        }



        /// <summary>
        /// Builds the serializable snapshot of a slot: progress, NGPlus, completion, health and all
        /// twenty button mappings. If data.vers is not the current version, it returns the object
        /// from new SaveFileClass(0) with nothing copied. FileLocation and Device are not part of
        /// the snapshot, so the file records neither its own name nor its device.
        /// </summary>
        public static SaveFileClass SaveFileClass(SaveClass data)
        {
            SaveFileClass tempSave = new SaveFileClass(0);

            // Data marked with another version is not carried into the file.
            if(data.vers != Global.GAME_VERSION)
                return tempSave;
            // Level1p is copied as it is here; the SaveLevel1p callers apply the minus-100 NGPlus
            // encoding afterwards.
            tempSave.Level1p = data.Level1p;
            tempSave.Level2p = data.Level2p;
            tempSave.NGPlus = data.NGPlus;

            tempSave.completion = data.completion;

            tempSave.hp = data.hp;

            tempSave.Btn_1pJump = data.Btn_1pJump;
            tempSave.Btn_1pAttack = data.Btn_1pAttack;
            tempSave.Btn_1pGhost = data.Btn_1pGhost;
            tempSave.Btn_1pArmour = data.Btn_1pArmour;
            tempSave.Btn_1pColour = data.Btn_1pColour;

            tempSave.Btn_2pJump = data.Btn_2pJump;
            tempSave.Btn_2pAttack = data.Btn_2pAttack;
            tempSave.Btn_2pGhost = data.Btn_2pGhost;
            tempSave.Btn_2pArmour = data.Btn_2pArmour;
            tempSave.Btn_2pColour = data.Btn_2pColour;

            tempSave.Btn_3pJump = data.Btn_3pJump;
            tempSave.Btn_3pAttack = data.Btn_3pAttack;
            tempSave.Btn_3pGhost = data.Btn_3pGhost;
            tempSave.Btn_3pArmour = data.Btn_3pArmour;
            tempSave.Btn_3pColour = data.Btn_3pColour;

            tempSave.Btn_4pJump = data.Btn_4pJump;
            tempSave.Btn_4pAttack = data.Btn_4pAttack;
            tempSave.Btn_4pGhost = data.Btn_4pGhost;
            tempSave.Btn_4pArmour = data.Btn_4pArmour;
            tempSave.Btn_4pColour = data.Btn_4pColour;

            return tempSave;
        }

        /// <summary>
        /// Builds the same snapshot as the one-argument form from data, with the same version check
        /// and the same fields copied.
        /// </summary>
        public static SaveFileClass SaveFileClass(SaveFileClass oldsave, SaveClass data)
        {
            SaveFileClass tempSave = new SaveFileClass(0);

            if(data.vers != Global.GAME_VERSION)
                return tempSave;
            tempSave.Level1p = data.Level1p;
            tempSave.Level2p = data.Level2p;
            tempSave.NGPlus = data.NGPlus;

            tempSave.completion = data.completion;
            tempSave.hp = data.hp;

            tempSave.Btn_1pJump = data.Btn_1pJump;
            tempSave.Btn_1pAttack = data.Btn_1pAttack;
            tempSave.Btn_1pGhost = data.Btn_1pGhost;
            tempSave.Btn_1pArmour = data.Btn_1pArmour;
            tempSave.Btn_1pColour = data.Btn_1pColour;

            tempSave.Btn_2pJump = data.Btn_2pJump;
            tempSave.Btn_2pAttack = data.Btn_2pAttack;
            tempSave.Btn_2pGhost = data.Btn_2pGhost;
            tempSave.Btn_2pArmour = data.Btn_2pArmour;
            tempSave.Btn_2pColour = data.Btn_2pColour;

            tempSave.Btn_3pJump = data.Btn_3pJump;
            tempSave.Btn_3pAttack = data.Btn_3pAttack;
            tempSave.Btn_3pGhost = data.Btn_3pGhost;
            tempSave.Btn_3pArmour = data.Btn_3pArmour;
            tempSave.Btn_3pColour = data.Btn_3pColour;

            tempSave.Btn_4pJump = data.Btn_4pJump;
            tempSave.Btn_4pAttack = data.Btn_4pAttack;
            tempSave.Btn_4pGhost = data.Btn_4pGhost;
            tempSave.Btn_4pArmour = data.Btn_4pArmour;
            tempSave.Btn_4pColour = data.Btn_4pColour;

            return tempSave;
        }

        /// <summary>
        /// Turns a loaded snapshot back into a SaveClass. The result has an empty file name and no
        /// device, so the caller must set both, as LoadSaveState does. If the snapshot's version
        /// differs, the constructor defaults are returned. Level1p is copied as stored, so a slot
        /// saved as 112 comes back as 12 with NGPlus true.
        /// </summary>
        public static SaveClass getSave(SaveFileClass data)
        {
            // Constructing here also resets isHighScore and the shared temp score buffers.
            SaveClass tempSave = new SaveClass("");

            // Checks the vers value read from the file, not the one the new object was given by
            // its constructor.
            if(data.vers != Global.GAME_VERSION)
                return tempSave;

            tempSave.Level1p = data.Level1p;
            tempSave.Level2p = data.Level2p;
            tempSave.NGPlus = data.NGPlus;

            tempSave.completion = data.completion;

            tempSave.hp = data.hp;

            tempSave.Btn_1pJump = data.Btn_1pJump;
            tempSave.Btn_1pAttack = data.Btn_1pAttack;
            tempSave.Btn_1pGhost = data.Btn_1pGhost;
            tempSave.Btn_1pArmour = data.Btn_1pArmour;
            tempSave.Btn_1pColour = data.Btn_1pColour;

            tempSave.Btn_2pJump = data.Btn_2pJump;
            tempSave.Btn_2pAttack = data.Btn_2pAttack;
            tempSave.Btn_2pGhost = data.Btn_2pGhost;
            tempSave.Btn_2pArmour = data.Btn_2pArmour;
            tempSave.Btn_2pColour = data.Btn_2pColour;

            tempSave.Btn_3pJump = data.Btn_3pJump;
            tempSave.Btn_3pAttack = data.Btn_3pAttack;
            tempSave.Btn_3pGhost = data.Btn_3pGhost;
            tempSave.Btn_3pArmour = data.Btn_3pArmour;
            tempSave.Btn_3pColour = data.Btn_3pColour;

            tempSave.Btn_4pJump = data.Btn_4pJump;
            tempSave.Btn_4pAttack = data.Btn_4pAttack;
            tempSave.Btn_4pGhost = data.Btn_4pGhost;
            tempSave.Btn_4pArmour = data.Btn_4pArmour;
            tempSave.Btn_4pColour = data.Btn_4pColour;

            return tempSave;
        }

        /// <summary>
        /// Variant that keeps the file name and device of an existing slot. NGPlus is copied before
        /// the version check, so a snapshot from another version still passes its NGPlus flag
        /// through, while every other field falls back to defaults.
        /// </summary>
        public static SaveClass getSave(SaveClass oldData, SaveFileClass data)
        {
            SaveClass tempSave = new SaveClass("");

            tempSave.FileLocation = oldData.FileLocation;
            tempSave.Device = oldData.Device;
            tempSave.NGPlus = data.NGPlus;
            

            if (data.vers != Global.GAME_VERSION)
                return tempSave;

            tempSave.Level1p = data.Level1p;
            tempSave.Level2p = data.Level2p;
            tempSave.completion = data.completion;

            tempSave.hp = data.hp;

            tempSave.Btn_1pJump = data.Btn_1pJump;
            tempSave.Btn_1pAttack = data.Btn_1pAttack;
            tempSave.Btn_1pGhost = data.Btn_1pGhost;
            tempSave.Btn_1pArmour = data.Btn_1pArmour;
            tempSave.Btn_1pColour = data.Btn_1pColour;

            tempSave.Btn_2pJump = data.Btn_2pJump;
            tempSave.Btn_2pAttack = data.Btn_2pAttack;
            tempSave.Btn_2pGhost = data.Btn_2pGhost;
            tempSave.Btn_2pArmour = data.Btn_2pArmour;
            tempSave.Btn_2pColour = data.Btn_2pColour;

            tempSave.Btn_3pJump = data.Btn_3pJump;
            tempSave.Btn_3pAttack = data.Btn_3pAttack;
            tempSave.Btn_3pGhost = data.Btn_3pGhost;
            tempSave.Btn_3pArmour = data.Btn_3pArmour;
            tempSave.Btn_3pColour = data.Btn_3pColour;

            tempSave.Btn_4pJump = data.Btn_4pJump;
            tempSave.Btn_4pAttack = data.Btn_4pAttack;
            tempSave.Btn_4pGhost = data.Btn_4pGhost;
            tempSave.Btn_4pArmour = data.Btn_4pArmour;
            tempSave.Btn_4pColour = data.Btn_4pColour;

            return tempSave;
        }

        

        /// <summary>
        /// Returns a score table with every slot of levels 0 to 29 set to 60000, which marks an
        /// empty slot. Lower values rank higher, so any real entry below 60000 displaces it. The
        /// table is declared without new, which C# allows only for a struct whose fields are all
        /// assigned before use. A field added to the table type must therefore also be set here, or
        /// this will not compile.
        /// </summary>
        public static SaveHighScoreClass newHighScore()
        {
            SaveHighScoreClass temp;
            // Level 0 is the first group; each level has five slots, numbered 1 to 5, best first.
            temp.lv0_1 = 60000;
            temp.lv0_2 = 60000;
            temp.lv0_3 = 60000;
            temp.lv0_4 = 60000;
            temp.lv0_5 = 60000;

            temp.lv1_1 = 60000;
            temp.lv1_2 = 60000;
            temp.lv1_3 = 60000;
            temp.lv1_4 = 60000;
            temp.lv1_5 = 60000;

            temp.lv2_1 = 60000;
            temp.lv2_2 = 60000;
            temp.lv2_3 = 60000;
            temp.lv2_4 = 60000;
            temp.lv2_5 = 60000;

            temp.lv3_1 = 60000;
            temp.lv3_2 = 60000;
            temp.lv3_3 = 60000;
            temp.lv3_4 = 60000;
            temp.lv3_5 = 60000;

            temp.lv4_1 = 60000;
            temp.lv4_2 = 60000;
            temp.lv4_3 = 60000;
            temp.lv4_4 = 60000;
            temp.lv4_5 = 60000;

            temp.lv5_1 = 60000;
            temp.lv5_2 = 60000;
            temp.lv5_3 = 60000;
            temp.lv5_4 = 60000;
            temp.lv5_5 = 60000;

            temp.lv6_1 = 60000;
            temp.lv6_2 = 60000;
            temp.lv6_3 = 60000;
            temp.lv6_4 = 60000;
            temp.lv6_5 = 60000;

            temp.lv7_1 = 60000;
            temp.lv7_2 = 60000;
            temp.lv7_3 = 60000;
            temp.lv7_4 = 60000;
            temp.lv7_5 = 60000;

            temp.lv8_1 = 60000;
            temp.lv8_2 = 60000;
            temp.lv8_3 = 60000;
            temp.lv8_4 = 60000;
            temp.lv8_5 = 60000;

            temp.lv9_1 = 60000;
            temp.lv9_2 = 60000;
            temp.lv9_3 = 60000;
            temp.lv9_4 = 60000;
            temp.lv9_5 = 60000;

            temp.lv10_1 = 60000;
            temp.lv10_2 = 60000;
            temp.lv10_3 = 60000;
            temp.lv10_4 = 60000;
            temp.lv10_5 = 60000;

            temp.lv11_1 = 60000;
            temp.lv11_2 = 60000;
            temp.lv11_3 = 60000;
            temp.lv11_4 = 60000;
            temp.lv11_5 = 60000;

            temp.lv12_1 = 60000;
            temp.lv12_2 = 60000;
            temp.lv12_3 = 60000;
            temp.lv12_4 = 60000;
            temp.lv12_5 = 60000;

            temp.lv13_1 = 60000;
            temp.lv13_2 = 60000;
            temp.lv13_3 = 60000;
            temp.lv13_4 = 60000;
            temp.lv13_5 = 60000;

            temp.lv14_1 = 60000;
            temp.lv14_2 = 60000;
            temp.lv14_3 = 60000;
            temp.lv14_4 = 60000;
            temp.lv14_5 = 60000;

            temp.lv15_1 = 60000;
            temp.lv15_2 = 60000;
            temp.lv15_3 = 60000;
            temp.lv15_4 = 60000;
            temp.lv15_5 = 60000;

            temp.lv16_1 = 60000;
            temp.lv16_2 = 60000;
            temp.lv16_3 = 60000;
            temp.lv16_4 = 60000;
            temp.lv16_5 = 60000;

            temp.lv17_1 = 60000;
            temp.lv17_2 = 60000;
            temp.lv17_3 = 60000;
            temp.lv17_4 = 60000;
            temp.lv17_5 = 60000;

            temp.lv18_1 = 60000;
            temp.lv18_2 = 60000;
            temp.lv18_3 = 60000;
            temp.lv18_4 = 60000;
            temp.lv18_5 = 60000;

            temp.lv19_1 = 60000;
            temp.lv19_2 = 60000;
            temp.lv19_3 = 60000;
            temp.lv19_4 = 60000;
            temp.lv19_5 = 60000;

            temp.lv20_1 = 60000;
            temp.lv20_2 = 60000;
            temp.lv20_3 = 60000;
            temp.lv20_4 = 60000;
            temp.lv20_5 = 60000;

            temp.lv21_1 = 60000;
            temp.lv21_2 = 60000;
            temp.lv21_3 = 60000;
            temp.lv21_4 = 60000;
            temp.lv21_5 = 60000;

            temp.lv22_1 = 60000;
            temp.lv22_2 = 60000;
            temp.lv22_3 = 60000;
            temp.lv22_4 = 60000;
            temp.lv22_5 = 60000;

            temp.lv23_1 = 60000;
            temp.lv23_2 = 60000;
            temp.lv23_3 = 60000;
            temp.lv23_4 = 60000;
            temp.lv23_5 = 60000;

            temp.lv24_1 = 60000;
            temp.lv24_2 = 60000;
            temp.lv24_3 = 60000;
            temp.lv24_4 = 60000;
            temp.lv24_5 = 60000;

            temp.lv25_1 = 60000;
            temp.lv25_2 = 60000;
            temp.lv25_3 = 60000;
            temp.lv25_4 = 60000;
            temp.lv25_5 = 60000;

            temp.lv26_1 = 60000;
            temp.lv26_2 = 60000;
            temp.lv26_3 = 60000;
            temp.lv26_4 = 60000;
            temp.lv26_5 = 60000;

            temp.lv27_1 = 60000;
            temp.lv27_2 = 60000;
            temp.lv27_3 = 60000;
            temp.lv27_4 = 60000;
            temp.lv27_5 = 60000;

            temp.lv28_1 = 60000;
            temp.lv28_2 = 60000;
            temp.lv28_3 = 60000;
            temp.lv28_4 = 60000;
            temp.lv28_5 = 60000;

            // Level 29 is the last group, matching the highest case in the score methods.
            temp.lv29_1 = 60000;
            temp.lv29_2 = 60000;
            temp.lv29_3 = 60000;
            temp.lv29_4 = 60000;
            temp.lv29_5 = 60000;

            


            return temp;
        }

        /// <summary>
        /// Returns a completion table with every level set to 0, meaning no flags are set. As in
        /// newHighScore, the struct is built without new, so every field must be assigned here.
        /// </summary>
        public static SaveCompletionClass newCompletionScore()
        {
            SaveCompletionClass temp;
            temp.lv00 = 0;
            temp.lv01 = 0;
            temp.lv02 = 0;
            temp.lv03 = 0;
            temp.lv04 = 0;
            temp.lv05 = 0;
            temp.lv06 = 0;
            temp.lv07 = 0;
            temp.lv08 = 0;
            temp.lv09 = 0;

            temp.lv10 = 0;
            temp.lv11 = 0;
            temp.lv12 = 0;
            temp.lv13 = 0;
            temp.lv14 = 0;
            temp.lv15 = 0;
            temp.lv16 = 0;
            temp.lv17 = 0;
            temp.lv18 = 0;
            temp.lv19 = 0;

            temp.lv20 = 0;
            temp.lv21 = 0;
            temp.lv22 = 0;
            temp.lv23 = 0;
            temp.lv24 = 0;
            temp.lv25 = 0;
            temp.lv26 = 0;
            temp.lv27 = 0;
            temp.lv28 = 0;
            temp.lv29 = 0;

            return temp;
        }

        /// <summary>
        /// Reports whether flag type 0 to 3 is set for a level in GlobalCompletion. Type n tests
        /// bit n using remainders: subtracting the value mod 2^n clears the lower bits, and the
        /// result mod 2^(n+1) is nonzero only when bit n is set. For 6 (binary 110), types 0 and 3
        /// are false and types 1 and 2 are true. Unknown types return false.
        /// </summary>
        public static bool GetCompletionFactor(int level, int type)
        {
            int sum = 0;

            // Levels outside 0 to 29 leave sum at 0, so every type reads as not set.
            switch (level)
            {
                case 0: sum = GlobalCompletion.lv00;
                    break;
                case 1: sum = GlobalCompletion.lv01;
                    break;
                case 2: sum = GlobalCompletion.lv02;
                    break;
                case 3: sum = GlobalCompletion.lv03;
                    break;
                case 4: sum = GlobalCompletion.lv04;
                    break;
                case 5: sum = GlobalCompletion.lv05;
                    break;
                case 6: sum = GlobalCompletion.lv06;
                    break;
                case 7: sum = GlobalCompletion.lv07;
                    break;
                case 8: sum = GlobalCompletion.lv08;
                    break;
                case 9: sum = GlobalCompletion.lv09;
                    break;

                case 10: sum = GlobalCompletion.lv10;
                    break;
                case 11: sum = GlobalCompletion.lv11;
                    break;
                case 12: sum = GlobalCompletion.lv12;
                    break;
                case 13: sum = GlobalCompletion.lv13;
                    break;
                case 14: sum = GlobalCompletion.lv14;
                    break;
                case 15: sum = GlobalCompletion.lv15;
                    break;
                case 16: sum = GlobalCompletion.lv16;
                    break;
                case 17: sum = GlobalCompletion.lv17;
                    break;
                case 18: sum = GlobalCompletion.lv18;
                    break;
                case 19: sum = GlobalCompletion.lv19;
                    break;

                case 20: sum = GlobalCompletion.lv20;
                    break;
                case 21: sum = GlobalCompletion.lv21;
                    break;
                case 22: sum = GlobalCompletion.lv22;
                    break;
                case 23: sum = GlobalCompletion.lv23;
                    break;
                case 24: sum = GlobalCompletion.lv24;
                    break;
                case 25: sum = GlobalCompletion.lv25;
                    break;
                case 26: sum = GlobalCompletion.lv26;
                    break;
                case 27: sum = GlobalCompletion.lv27;
                    break;
                case 28: sum = GlobalCompletion.lv28;
                    break;
                case 29: sum = GlobalCompletion.lv29;
                    break;

            }

            switch (type)
            {
                case 0 :
                    if (sum % 2 == 0)
                        return false;
                    else
                        return true;
                case 1:
                    // Sum 5 (binary 101) gives (5 - 1) % 4 = 0, so type 1 is false; sum 7 gives (7
                    // - 1) % 4 = 2, so it is true.
                    if ((sum - sum % 2) % 4 == 0)
                        return false;
                    else
                        return true;
                case 2:
                    if ((sum - sum % 4) % 8 == 0)
                        return false;
                    else
                        return true;
                case 3:
                    // Bits above bit 3 do not affect these tests: 16 gives (16 - 0) % 16 = 0, so
                    // type 3 is false.
                    if ((sum - sum % 8) % 16 == 0)
                        return false;
                    else
                        return true;
                // Types other than 0 to 3 always read as not set.
                default :
                    return false;
                    

            }

        }

        /// <summary>
        /// Builds the completion percentage as a string with one decimal. Points are Level2p capped
        /// at 30 plus one per set flag, with four flags for each of the 30 levels. The maximum is
        /// therefore 150, and the percentage is points times 2 divided by 3. The integer part and
        /// the decimal suffix are chosen from points mod 3, so no floating point is used.
        /// </summary>
        public static string GetCompletionPercentage()
        {
            int sum = 0;
            int sum2 = 0;
            string dec = "";

            // Progress beyond 30 adds nothing, so Level2p 45 counts as 30.
            if (GlobalSaveState.Level2p >= 30)
            {
                sum += 30;
            }
            else
            {
                // Below 30, each unit of GlobalSaveState.Level2p is one point, so the slot must be
                // loaded before this is called.
                sum += SaveClass.GlobalSaveState.Level2p;
            }

            // Reads each level's flag value in turn into sum2. GlobalCompletion must be loaded
            // first, or every level counts as 0.
            for (int i = 0; i < 30; i++)
            {
                switch (i)
                {
                    case 0 :
                            sum2 = GlobalCompletion.lv00;
                            break;
                    case 1 :
                            sum2 = GlobalCompletion.lv01;
                            break;                   
                    case 2 :
                            sum2 = GlobalCompletion.lv02;
                            break;                    
                    case 3 :
                            sum2 = GlobalCompletion.lv03;
                            break;                    
                    case 4 :
                            sum2 = GlobalCompletion.lv04;
                            break;                   
                    case 5 :
                            sum2 = GlobalCompletion.lv05;
                            break;                    
                    case 6 :
                            sum2 = GlobalCompletion.lv06;
                            break;                    
                    case 7 :
                            sum2 = GlobalCompletion.lv07;
                            break;                 
                    case 8 :
                            sum2 = GlobalCompletion.lv08;
                            break;                    
                    case 9 :
                            sum2 = GlobalCompletion.lv09;
                            break;                    
                    case 10 :
                            sum2 = GlobalCompletion.lv10;
                            break;                    
                    case 11 :
                            sum2 = GlobalCompletion.lv11;
                            break;                    
                    case 12 :
                            sum2 = GlobalCompletion.lv12;
                            break;                    
                    case 13 :
                            sum2 = GlobalCompletion.lv13;
                            break;                    
                    case 14 :
                            sum2 = GlobalCompletion.lv14;
                            break;                    
                    case 15 :
                            sum2 = GlobalCompletion.lv15;
                            break;                    
                    case 16 :
                            sum2 = GlobalCompletion.lv16;
                            break;                    
                    case 17 :
                            sum2 = GlobalCompletion.lv17;
                            break;                    
                    case 18 :
                            sum2 = GlobalCompletion.lv18;
                            break;                    
                    case 19 :
                            sum2 = GlobalCompletion.lv19;
                            break;                    
                    case 20 :
                            sum2 = GlobalCompletion.lv20;
                            break;                    
                    case 21 :
                            sum2 = GlobalCompletion.lv21;
                            break;                    
                    case 22 :
                            sum2 = GlobalCompletion.lv22;
                            break;                    
                    case 23 :
                            sum2 = GlobalCompletion.lv23;
                            break;                    
                    case 24 :
                            sum2 = GlobalCompletion.lv24;
                            break;                  
                    case 25 :
                            sum2 = GlobalCompletion.lv25;
                            break;                    
                    case 26 :
                            sum2 = GlobalCompletion.lv26;
                            break;                   
                    case 27 :
                            sum2 = GlobalCompletion.lv27;
                            break;                    
                    case 28 :
                            sum2 = GlobalCompletion.lv28;
                            break;                    
                    case 29 :
                            sum2 = GlobalCompletion.lv29;
                            break;
                            
                }

                // The four tests match GetCompletionFactor types 0 to 3 and add one point per set
                // flag; a level value of 11 (binary 1011) adds 3.
                if (sum2 % 2 != 0)
                    sum++;

                if ((sum2 - sum2 % 2) % 4 != 0)
                    sum++;

                if ((sum2 - sum2 % 4) % 8 != 0)
                    sum++;

                if ((sum2 - sum2 % 8) % 16 != 0)
                    sum++;

            }

            // sum2 held the last level's value; it is reset because it now accumulates the integer
            // part of the percentage.
            sum2 = 0;

            // Points mod 3 selects the decimal. A remainder of 0 is exact; 1 adds two thirds,
            // shown as .6 because the digit is truncated; 2 adds four thirds, shown as one extra
            // whole unit plus .3.
            if (sum % 3 == 0)
            {
                dec = ".0%";
            }
            else if (sum % 3 == 1)
            {
                dec = ".6%";
            }
            else if (sum % 3 == 2)
            {
                // Example: 101 points is 67.33 percent. The remainder is 2, so sum2 starts at 1
                // and adds (101 - 2) * 2 / 3 = 66, giving 67.3%.
                sum2++;
                dec = ".3%";
            }
            // The integer part comes from the multiple of 3 at or below sum, so the division is
            // exact in integer arithmetic. For example, 150 points gives 150 * 2 / 3 = 100 and the
            // string 100.0%.
            sum2 += (sum - sum % 3) * 2 / 3;

            // The suffix already carries the percent sign.
            dec = sum2.ToString() + dec;
            return dec;

        }

        /// <summary>
        /// Sets flag type 0 to 3 for a level in GlobalCompletion by adding 2^type when that bit is
        /// clear. If the bit is already set, or the level or type is out of range, it returns
        /// without writing, so repeated calls add nothing. The change stays in memory until
        /// SaveCompletionScore runs. Example: for level 5 holding 1 and type 2, (1 - 1 % 4) % 8 is
        /// 0, so 4 is added and level 5 becomes 5.
        /// </summary>
        public static void SetCompletionFactorPositive(int level, int type)
        {
            int sum = 0;

            // Reads the current value. The same level switch appears again below for the write,
            // because the table has one named field per level.
            switch (level)
            {
                case 0: sum = GlobalCompletion.lv00;
                    break;
                case 1: sum = GlobalCompletion.lv01;
                    break;
                case 2: sum = GlobalCompletion.lv02;
                    break;
                case 3: sum = GlobalCompletion.lv03;
                    break;
                case 4: sum = GlobalCompletion.lv04;
                    break;
                case 5: sum = GlobalCompletion.lv05;
                    break;
                case 6: sum = GlobalCompletion.lv06;
                    break;
                case 7: sum = GlobalCompletion.lv07;
                    break;
                case 8: sum = GlobalCompletion.lv08;
                    break;
                case 9: sum = GlobalCompletion.lv09;
                    break;

                case 10: sum = GlobalCompletion.lv10;
                    break;
                case 11: sum = GlobalCompletion.lv11;
                    break;
                case 12: sum = GlobalCompletion.lv12;
                    break;
                case 13: sum = GlobalCompletion.lv13;
                    break;
                case 14: sum = GlobalCompletion.lv14;
                    break;
                case 15: sum = GlobalCompletion.lv15;
                    break;
                case 16: sum = GlobalCompletion.lv16;
                    break;
                case 17: sum = GlobalCompletion.lv17;
                    break;
                case 18: sum = GlobalCompletion.lv18;
                    break;
                case 19: sum = GlobalCompletion.lv19;
                    break;

                case 20: sum = GlobalCompletion.lv20;
                    break;
                case 21: sum = GlobalCompletion.lv21;
                    break;
                case 22: sum = GlobalCompletion.lv22;
                    break;
                case 23: sum = GlobalCompletion.lv23;
                    break;
                case 24: sum = GlobalCompletion.lv24;
                    break;
                case 25: sum = GlobalCompletion.lv25;
                    break;
                case 26: sum = GlobalCompletion.lv26;
                    break;
                case 27: sum = GlobalCompletion.lv27;
                    break;
                case 28: sum = GlobalCompletion.lv28;
                    break;
                case 29: sum = GlobalCompletion.lv29;
                    break;
                // Unknown levels return before any change.
                default:
                    return;

            }

            switch (type)
            {
                case 0:
                    // Adding instead of setting the bit is exact only because the test has just
                    // confirmed the bit is clear; adding to a bit that is already set would carry
                    // into the next flag.
                    if (sum % 2 == 0)
                        sum = sum + 1;
                    else
                        return;
                    break;
                case 1:
                    if ((sum - sum % 2) % 4 == 0)
                        sum = sum + 2;
                    else
                        return;
                    break;
                case 2:
                    if ((sum - sum % 4) % 8 == 0)
                        sum = sum + 4;
                    else
                        return;
                    break;
                case 3:
                    if ((sum - sum % 8) % 16 == 0)
                        sum = sum + 8;
                    else
                        return;
                    break;
                // Types outside 0 to 3 change nothing.
                default:
                    return;


            }

            // Writes the new value back into the static struct field, which updates
            // GlobalCompletion in place.
            switch (level)
            {

                case 0 :
                        GlobalCompletion.lv00 = sum;
                        return;                  
                case 1 :
                        GlobalCompletion.lv01 = sum;
                        return;                 
                case 2 :
                        GlobalCompletion.lv02 = sum;
                        return;                 
                case 3 :
                        GlobalCompletion.lv03 = sum;
                        return;                 
                case 4 :
                        GlobalCompletion.lv04 = sum;
                        return;                 
                case 5 :
                        GlobalCompletion.lv05 = sum;
                        return;                 
                case 6 :
                        GlobalCompletion.lv06 = sum;
                        return;                 
                case 7 :
                        GlobalCompletion.lv07 = sum;
                        return;               
                case 8 :
                        GlobalCompletion.lv08 = sum;
                        return;                 
                case 9 :
                        GlobalCompletion.lv09 = sum;
                        return;                    
                case 10:
                        GlobalCompletion.lv10 = sum;
                        return;                   
                case 11:
                        GlobalCompletion.lv11 = sum;
                        return;
                case 12:
                        GlobalCompletion.lv12 = sum;
                        return;
                case 13:
                        GlobalCompletion.lv13 = sum;
                        return;                    
                case 14:
                        GlobalCompletion.lv14 = sum;
                        return;
                case 15:
                        GlobalCompletion.lv15 = sum;
                        return;                  
                case 16:
                        GlobalCompletion.lv16 = sum;
                        return;                   
                case 17:
                        GlobalCompletion.lv17 = sum;
                        return;
                case 18:
                        GlobalCompletion.lv18 = sum;
                        return;
                case 19:
                        GlobalCompletion.lv19 = sum;
                        return;


                case 20:
                        GlobalCompletion.lv20 = sum;
                        return;
                case 21:
                        GlobalCompletion.lv21 = sum;
                        return;
                case 22:
                        GlobalCompletion.lv22 = sum;
                        return;
                case 23:
                        GlobalCompletion.lv23 = sum;
                        return;
                case 24:
                        GlobalCompletion.lv24 = sum;
                        return;
                case 25:
                        GlobalCompletion.lv25 = sum;
                        return;
                case 26:
                        GlobalCompletion.lv26 = sum;
                        return;
                case 27:
                        GlobalCompletion.lv27 = sum;
                        return;
                case 28:
                        GlobalCompletion.lv28 = sum;
                        return;
                // Level 29 is the last field. No default case is needed here, because out-of-range
                // levels already returned in the first switch.
                case 29:
                        GlobalCompletion.lv29 = sum;
                        return;
 
            }
        }
    }
}
