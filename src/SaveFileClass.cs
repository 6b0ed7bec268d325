/*
 * Holds everything written to a save: the file version, a per-board bitmask, the level values for
 * one and two players, the replay-mode flag, health and four sets of controller button bindings.
 * Its public fields and Serializable mark suit field-by-field serialization. The int constructor
 * fills in the starting values. A value made by default or by the parameterless form leaves every
 * field zero instead, which means hp 0, both levels 0 and every binding zero.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace Duality
{
    /// <summary>
    /// Save data
    /// </summary>
	[Serializable()]
    public struct SaveFileClass
    {
        public Int32 vers;                      //version of file (for compatibility w/ new versions)
        /// <summary>
        /// An Int64 holds at most 64 boards, one bit each, and 0 means none is set.
        /// </summary>
        public Int64 completion;                //completion of no-damage runs (when a board is completed with no damage, corresponding bit is set to 1)
        public int Level1p;
        public int Level2p;
        public bool NGPlus;
        public int hp;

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

        public SaveFileClass(int k)
        {
            Level1p = -1;
            Level2p = -1;
            NGPlus = false;
            hp = 3;

            // Stamps the current Global.GAME_VERSION, so a newly made save always carries the
            // running version.
            vers = Global.GAME_VERSION;
            completion = 0;
            Btn_1pJump = Buttons.A;
            Btn_1pAttack = Buttons.X;
            Btn_1pGhost = Buttons.RightShoulder;
            Btn_1pArmour = Buttons.Y;
            Btn_1pColour = Buttons.LeftShoulder;
            Btn_2pJump = Buttons.A;
            Btn_2pAttack = Buttons.X;
            Btn_2pGhost = Buttons.RightShoulder;
            Btn_2pArmour = Buttons.Y;
            Btn_2pColour = Buttons.LeftShoulder;
            Btn_3pJump = Buttons.A;
            Btn_3pAttack = Buttons.X;
            Btn_3pGhost = Buttons.RightShoulder;
            Btn_3pArmour = Buttons.Y;
            Btn_3pColour = Buttons.LeftShoulder;
            Btn_4pJump = Buttons.A;
            Btn_4pAttack = Buttons.X;
            Btn_4pGhost = Buttons.RightShoulder;
            Btn_4pArmour = Buttons.Y;
            Btn_4pColour = Buttons.LeftShoulder;
        }
    }

}
