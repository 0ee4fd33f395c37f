/*
 * Drives the example Scene through text commands and checks the state lines it prints. The tests
 * cover the tower shooting a zombie in range, the pistol's taps, ammo and reload, automatic fire
 * while held, a zombie breaking the tower, the tutorial's one-time run and pausing. Each test gets
 * its own PlayerPrefs file in the temp folder, deleted afterwards, so saved values never carry
 * over between tests.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job, each through the example's scene and its commands; all in one class, so that
/// they run one at a time on the engine's static state.
/// </summary>
public class GameTests : IDisposable
{
    public GameTests()
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
    }

    public void Dispose()
    {
        File.Delete(PlayerPrefs.path);
    }

    [Fact]
    public void TowerShootsZombieInRangeUntilItDies()
    {
        Scene scene = new Scene(0);
        // This is a layer-0 collider at the origin, which the tower's mask 1 << 8 leaves out of
        // its raycasts.
        new GameObject("rock").AddComponent<Collider2D>();
        scene.Run("zombie 3 0");
        scene.Run("zombie -1 1.5");
        string state = scene.Run("wait 1");
        Assert.Contains("(2.50, 0.00) hp=80", state);
        // This zombie starts about 2.92 from the tower at (1.5, 0) and walks away, never within
        // the 2.3 that reaches the trigger, so it keeps full health.
        Assert.Contains("(-1.50, 1.50) hp=100", state);
        state = scene.Run("wait 5");
        Assert.DoesNotContain("(2.10", state);
        Assert.Contains("tower=True", state);
    }

    [Fact]
    public void PistolFiresOnTapCountsAmmoHitsHeadsTwiceAndReloads()
    {
        Scene scene = new Scene(0);
        scene.Run("zombie -2.3 0");
        // Screen (170, 200) maps to world (-2.3, 0), the zombie body's centre, and y 245 maps to
        // 0.45, its head.
        Assert.Contains("ammo=5 paused=False tutorial=0 tower=True trails=1 zombies: (-2.32, 0.00) hp=90", scene.Run("tap 170 200"));
        Assert.Contains("ammo=4 paused=False tutorial=0 tower=True trails=1 zombies: (-2.33, 0.00) hp=70", scene.Run("tap 170 245"));
        Assert.Contains("ammo=4", scene.Run("tap 170 20"));
        Assert.Contains("ammo=3 paused=False tutorial=0 tower=True trails=2 zombies: (-2.37, 0.00) hp=70", scene.Run("tap 170 380"));
        scene.Run("tap 170 200");
        scene.Run("tap 170 200");
        Assert.Contains("ammo=0", scene.Run("tap 170 200"));
        Assert.Contains("ammo=0 paused=False tutorial=0 tower=True trails=3 zombies: (-2.43, 0.00) hp=40", scene.Run("tap 170 200"));
        // The gun's reloadTijd is 2, so ammo is still empty after 1.9 seconds and full again after
        // 2.1.
        Assert.Contains("ammo=0", scene.Run("wait 1.9"));
        Assert.Contains("ammo=6", scene.Run("wait 0.2"));
        scene.Run("zombie -3 1.5");
        // Screen (100, 350) maps to world (-3, 1.5), the new zombie's centre.
        Assert.Contains("1.50) hp=90", scene.Run("tap 100 350"));
    }

    [Fact]
    public void AutomaticFiresWhileHeld()
    {
        Scene scene = new Scene(4);
        scene.Run("zombie -2.3 0");
        // Holding for one second runs 62 frames with a fire rate of 4.
        Assert.Contains("ammo=2 paused=False tutorial=0 tower=True trails=4 zombies: (-2.82, 0.00) hp=60", scene.Run("hold 170 200 1"));
    }

    [Fact]
    public void ZombieBreaksTowerAndWalksOn()
    {
        Scene scene = new Scene(0);
        scene.Run("zombie 3 0 300");
        Assert.Contains("tower=True trails=10 zombies: (2.10, 0.00) hp=260 walks=False sloop=True", scene.Run("wait 2"));
        Assert.Contains("tower=True", scene.Run("wait 4.8"));
        Assert.Contains("tower=False trails=33 zombies: (2.01, 0.00) hp=168 walks=True sloop=False", scene.Run("wait 0.2"));
    }

    [Fact]
    public void TutorialRunsOnceAndIsSkippedNextLaunch()
    {
        Scene scene = new Scene(0);
        Assert.Contains("tutorial=0", scene.State());
        for (int screen = 1; screen <= 4; screen++)
        {
            Assert.Contains("tutorial=" + screen, scene.Run("next"));
        }
        Assert.Contains("tutorial=-", scene.Run("next"));
        // A second Scene in the same test reads the same PlayerPrefs file, standing for the game's
        // next launch.
        Assert.Contains("tutorial=-", new Scene(0).Run("next"));
    }

    [Fact]
    public void PauseFreezesGameAndGun()
    {
        Scene scene = new Scene(0);
        scene.Run("zombie -2.3 0");
        scene.Run("zombie 2.5 0 300");
        string paused = scene.Run("pause");
        Assert.Contains("paused=True", paused);
        scene.Run("wait 10");
        // While paused, ten seconds of frames and a tap leave the printed state exactly as it was.
        Assert.Equal(paused, scene.Run("tap 170 200"));
        scene.Run("pause");
        Assert.Contains("ammo=5 paused=False", scene.Run("tap 170 200"));
        Assert.Contains("tower=False", scene.Run("wait 6"));
    }
}
