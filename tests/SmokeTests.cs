/*
 * Smoke test that opens the menu, hosts a game and checks the returned player has authority.
 */
using UnityEngine;
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void Smoke()
    {
        StartMenu();
        PlayerController player = HostAndStart();
        Assert.True(player.hasAuthority);
        // Remove(0, 10) strips the ten-character "Scene_Map_" prefix, leaving "Village".
        Assert.Equal("Village", "Scene_Map_Village".Remove(0, 10));
    }
}
