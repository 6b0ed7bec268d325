/*
 * Holds the save data, which is a level value for each of players 1 and 2 and five button bindings
 * for each of four players, and writes it to or reads it from an XML file. The storage callbacks
 * finish the device selector, keep the chosen device and then save or load. Loading replaces the
 * static GlobalSaveState, and saving builds its path from GlobalSaveState's file name, so a load
 * has to run before any save. The private device and file name are not written to the file, so
 * they are copied in by hand after each load.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

using System.Xml.Serialization;

namespace Duality
{
    [Serializable()]
    public class SaveState
    {
        public int Level1p;
        public int Level2p;
        public Buttons Btn_1pJump, Btn_1pAttack, Btn_1pGhost, Btn_1pArmour, Btn_1pColour;
        public Buttons Btn_2pJump, Btn_2pAttack, Btn_2pGhost, Btn_2pArmour, Btn_2pColour;
        public Buttons Btn_3pJump, Btn_3pAttack, Btn_3pGhost, Btn_3pArmour, Btn_3pColour;
        public Buttons Btn_4pJump, Btn_4pAttack, Btn_4pGhost, Btn_4pArmour, Btn_4pColour;
        private string FileLocation;
        private StorageDevice Device;
        public static SaveState GlobalSaveState;

        /// <summary>
        /// Parameterless constructor for the XML serializer. It sets the default bindings with no
        /// file name, and deserialized values then overwrite them.
        /// </summary>
        private SaveState()
            : this(null)
        {
        }

        public SaveState(string l_FileLocation)
        {
            Level1p = -1;
            Level2p = -1;
            Btn_1pJump = Buttons.A;
            Btn_1pAttack = Buttons.X;
            Btn_1pGhost = Buttons.RightTrigger;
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
            Device = null;
        }

        /// <summary>
        /// The device is stored on the AsyncState object, but the level passed on is read from this
        /// instance.
        /// </summary>
        public void StorageCompletedCallbackSave1p(IAsyncResult result)
        {
            SaveState _this = (SaveState)result.AsyncState;
            _this.Device = Guide.EndShowStorageDeviceSelector(result);
            if (_this.Device == null)
                return;
            _this.SaveLevel1p(Level1p);
        }
        
        public void StorageCompletedCallbackLoadSave(IAsyncResult result)
        {
            SaveState _this = (SaveState)result.AsyncState;
            _this.Device = Guide.EndShowStorageDeviceSelector(result);
            if (_this.Device == null)
                return;
            _this.LoadSaveState(FileLocation);
        }

        /// <summary>
        /// Level1p is updated in memory even when there is no connected device and the method
        /// returns false without writing.
        /// </summary>
        public bool SaveLevel1p(int i_level)
        {
            Level1p = i_level;

            if ((Device == null) || (!Device.IsConnected))
                return false;
            
            string filename = Path.Combine(StorageContainer.TitleLocation, SaveState.GlobalSaveState.FileLocation);
            // FileMode.Create truncates any existing file, so the whole object is written again
            // each time.
            FileStream l_SaveFile = File.Open(filename, FileMode.Create);
            try
            {
                XmlSerializer l_Serializer = new XmlSerializer(typeof(SaveState));
                l_Serializer.Serialize(l_SaveFile, this);
            }
            finally
            {
                l_SaveFile.Close();
            }

            return true;
        }

        /// <summary>
        /// Returns false without changing GlobalSaveState when no connected device is set, though
        /// FileLocation is still recorded.
        /// </summary>
        public bool LoadSaveState(string i_filename)
        {
            FileLocation = i_filename;
            if ((Device == null) || (!Device.IsConnected))
                return false;

            string filename = Path.Combine(StorageContainer.TitleLocation, i_filename);

            // If no file exists, a fresh default state is used, but nothing is written to disk
            // here.
            if (!File.Exists(filename))
            {
                GlobalSaveState = new SaveState(i_filename);
                GlobalSaveState.Device = Device;
            }
            else
            {
                // Keeps this instance's device, because the new object from deserialization has
                // none.
                StorageDevice l_Device = Device;
                FileStream l_LoadFile = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read);
                try
                {
                    XmlSerializer l_Serializer = new XmlSerializer(typeof(SaveState));
                    GlobalSaveState = ((SaveState)l_Serializer.Deserialize(l_LoadFile));
                    GlobalSaveState.FileLocation = i_filename;
                    GlobalSaveState.Device = l_Device;
                }
                finally
                {
                    l_LoadFile.Close();
                }
            }
            return true;
        }
    }//class

}//namespace
