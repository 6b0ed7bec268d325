/*
 * Runs the storage-device selector with SaveClass callbacks taken from a separate slot, then
 * checks that saving and loading end with saveState at Success.
 */
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Duality.Tests
{
    public class SaveRulesTests
    {
        [Fact]
        public void DeviceSelectorCallbacksPutTheDeviceOnTheGlobalSlotAndSucceed()
        {
            string home = GameRunner.NewDataHome();
            using (new PaidGame())
            using (PlatformerGame game = GameRunner.StartAtTitle(home))
            {
                // A separate slot with Level1p 4 is used, so the written file shows that the save
                // callback stored this slot's data.
                SaveClass other = new SaveClass("");
                other.Level1p = 4;
                SaveClass.GlobalSaveState.Set("Device", null);
                Guide.BeginShowStorageDeviceSelector(other.StorageCompletedCallbackSave1p, other);
                game.Frames(2);
                Assert.Equal(initState.Success, SaveClass.saveState);
                Assert.Contains("<Level1p>4</Level1p>",
                    File.ReadAllText(Path.Combine(GameRunner.SaveFolder(home), "CrimsonBluesData.sav")));

                SaveClass.GlobalSaveState.Set("Device", null);
                // The completion-load callback also succeeds after the device is cleared again.
                Guide.BeginShowStorageDeviceSelector(other.StorageCompletedCallbackLoadCompletition, other);
                game.Frames(2);
                Assert.Equal(initState.Success, SaveClass.saveState);
            }
        }
    }
}
