/*
 * After one second the menu scene must be loaded, the version check must report the same version,
 * and no WWW request may be logged.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void The_menu_loads_and_the_stand_in_server_answers_the_version_check()
    {
        Do("wait 1");

        Assert.Equal("menu", Application.loadedLevelName);
        Assert.True(Logged("1 Same version."));
        Assert.False(Logged("WWW "));
        Assert.False(Active("panel_version"));
    }
}
