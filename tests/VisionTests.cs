/*
 * Builds small scenes of box colliders around a camera and checks when the plug-in counts a
 * monster or a point as seen: within the given range, on screen where that is required, and not
 * blocked by a wall, though colliders under a player don't block. It also checks which camera the
 * checks use and that nothing is seen once no camera is left.
 */
using UnityEngine;
using Xunit;

namespace Clapper.Tests;

public class VisionTests : World
{
    // The main camera at the origin looks along +z; the monster stands 20 m ahead, its two checked
    // heights (y 0 and 1.2) inside its body's collider.
    private static Transform LayScene()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        Transform monster = new GameObject("Monster").transform;
        monster.position = new Vector3(0f, -1.6f, 20f);
        Box(monster.position, new Vector3(1f, 6f, 1f)).transform.SetParent(monster, true);
        return monster;
    }

    private static BoxCollider Box(Vector3 at, Vector3 size)
    {
        BoxCollider box = new GameObject("Box").AddComponent<BoxCollider>();
        box.transform.position = at;
        box.size = size;
        return box;
    }

    [Fact]
    public void MonsterIsSeenPastPlayersButNotPastWalls()
    {
        Transform monster = LayScene();
        // The monster is about 20 m away, within the 90 m passed in; at 15 m below it fails.
        Assert.True(ClapperVision.IsMonsterVisible(monster, 90f));

        Transform player = new GameObject("Player").AddComponent<PlayerAvatar>().transform;
        Box(new Vector3(0f, 0.6f, 10f), new Vector3(4f, 4f, 1f)).transform.SetParent(player, true);
        Assert.True(ClapperVision.IsMonsterVisible(monster, 90f));

        BoxCollider wall = Box(new Vector3(0f, 0f, 12f), new Vector3(4f, 1f, 1f));
        Assert.True(ClapperVision.IsMonsterVisible(monster, 90f)); // the upper height clears it
        // Grown to 4 m tall the wall spans y -2 to 2, blocking both heights, so the monster is
        // hidden.
        wall.size = new Vector3(4f, 4f, 1f);
        Assert.False(ClapperVision.IsMonsterVisible(monster, 90f));
    }

    [Fact]
    public void NothingOutOfRangeOffScreenWhenAskedOrWithoutCameraIsSeen()
    {
        Transform monster = LayScene();
        Assert.False(ClapperVision.IsMonsterVisible(monster, 15f));
        // Now about 32 m away, inside the range, but far off to the side, so it fails for being
        // off screen.
        monster.position = new Vector3(30f, -1.6f, 10f);
        Assert.False(ClapperVision.IsMonsterVisible(monster, 90f));

        Vector3 behind = new Vector3(0f, -1.6f, -10f), ahead = new Vector3(0f, -1.6f, 10f);
        // The last argument requires the point to be on screen: the point behind passes only
        // without it, and the point about 10 m ahead fails a 9 m range.
        Assert.True(ClapperVision.CanSeePosition(behind, 90f, false));
        Assert.False(ClapperVision.CanSeePosition(behind, 90f, true));
        Assert.True(ClapperVision.CanSeePosition(ahead, 90f, true));
        Assert.False(ClapperVision.CanSeePosition(ahead, 9f, true));
        Box(new Vector3(0f, 0f, -5f), new Vector3(4f, 4f, 1f));
        // A wall between the camera and the point behind blocks it even with the screen check off.
        Assert.False(ClapperVision.CanSeePosition(behind, 90f, false));

        Assert.Same(Camera.main, ClapperVision.LocalCamera());
        SemiFunc.GameCamera = new GameObject("Game Camera").AddComponent<Camera>();
        // A set SemiFunc.GameCamera takes precedence over Camera.main.
        Assert.Same(SemiFunc.GameCamera, ClapperVision.LocalCamera());
        Object.Destroy(SemiFunc.GameCamera);
        Object.Destroy(Camera.main);
        // With both cameras destroyed, even the near point ahead is not seen.
        Assert.False(ClapperVision.CanSeePosition(ahead, 90f, false));
    }
}
