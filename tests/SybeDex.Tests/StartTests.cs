using System.Linq;
using Android.Host;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.DL;
using SybeDex.Droid.Screens.Base;
using Xunit;

namespace SybeDex.Tests
{
    public class StartTests
    {
        [Fact]
        public void ClubBuildStartsWithSyncedTablesAndClubConfig()
        {
            AppHost.Start(AppHost.ClubPackage);
            AppHost.WaitFor<MainActivity>(40000);
            Assert.Equal("my-club", App.ClubCode);
            Assert.Equal("my-club", AppHost.Prefs().GetString(AppConstants.CLUBCODE, ""));
            Assert.NotNull(AppData.Config);
            Assert.True(Database.CountTable<Translate>() > 0);
            Assert.True(Database.CountTable<MenuItem>() > 0);
            Assert.Empty(Device.Errors);
        }
    }
}
