/*
 * Exercises the dance game end to end through a Scene driver. Each test clears saved preferences,
 * captures console output and builds the scene, then advances time with Wait or sends commands
 * with Run, such as hero, party, swipe, key presses and push messages. Assertions read state back
 * from animator clip names, PlayerPrefs values, component fields and the captured log lines of the
 * analytics, ads and push services. Helpers find arrows as sprite renderers, pick the target by
 * its zero red channel, and build a swipe delta for each of the eight angles. Dispose ends any run
 * still open and restores the console.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's statics are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the scene that the start program builds, from saved data cleared, with the
/// start's own commands, and ends the run it started.
/// </summary>
public class GameTests : IDisposable
{
    // The dancer's state for each arrow angle: right, right_up, up, left_up, left, left_down, down, right_down.
    static readonly Dictionary<int, int> DancerStates = new Dictionary<int, int> { { 0, 2 }, { 45, 7 }, { 90, 3 }, { 135, 5 }, { 180, 1 }, { 225, 6 }, { 270, 4 }, { 315, 8 } };

    /// <summary>
    /// The real console writer is kept here so Dispose can put it back after the test has sent
    /// output into the buffer below.
    /// </summary>
    readonly TextWriter console = Console.Out;
    /// <summary>
    /// Holds everything written to the console during the test. Assertions search it for analytics,
    /// push and ads lines.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    readonly Scene scene;
    readonly DanceController game;

    /// <summary>
    /// Output is redirected before the scene is built so the launch log lines are captured. Prefs
    /// and the controller statics are reset first because they outlive a test instance. The
    /// one-frame wait lets launch state settle before the test body reads it.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(output);
        PlayerPrefs.DeleteAll();
        // A null gameType marks that no run is in progress. Dispose checks the same field to
        // decide whether a run must be ended.
        DanceController.gameType = null;
        DanceController.isGameOver = true;
        scene = new Scene();
        game = scene.game;
        scene.Wait(Scene.FrameTime);
    }

    public void Dispose()
    {
        // A non-empty gameType means a run is still going, so Escape ends it before the console is
        // restored.
        if (!string.IsNullOrEmpty(DanceController.gameType))
        {
            scene.Run("key Escape");
        }
        Console.SetOut(console);
    }

    static string State(GameObject go)
    {
        // This is the name of the last animation the object's Animator played. It is null when
        // none has played, which the tutorial test relies on.
        return go.GetComponent<Animator>().lastPlayed;
    }

    int LivesLost()
    {
        // A life counts as lost once its icon's last animation is ArrowLifeMinus.
        return game.list_Lifes.Count(l => State(l) == "ArrowLifeMinus");
    }

    static SpriteRenderer[] Arrows()
    {
        // Every sprite renderer in the scene is taken as an arrow, so the tests read its count as
        // the number of arrows on screen.
        return UnityEngine.Object.FindObjectsOfType<SpriteRenderer>();
    }

    static SpriteRenderer Green()
    {
        // The target arrow is the one whose red channel is exactly zero. SingleOrDefault returns
        // null when no arrow is green and throws if two are.
        return Arrows().SingleOrDefault(a => a.color.r == 0);
    }

    /// <summary>Lets frames pass until the green arrow has reached x.</summary>
    SpriteRenderer GreenAt(float x)
    {
        // The loop is capped at 1000 frames, so a target that never arrives fails with an
        // exception instead of looping forever.
        for (int frame = 0; frame < 1000; frame++)
        {
            // The position is checked before waiting, so an arrow already past x is returned
            // without another frame.
            if (Green() != null && Green().transform.position.x >= x)
            {
                return Green();
            }
            scene.Wait(Scene.FrameTime);
        }
        throw new Exception("no green arrow reached " + x);
    }

    /// <summary>A swipe toward the angle: (0.95, 0.3) turned for the straight ones, (0.7, 0.7) for the slanted ones.</summary>
    void Swipe(int angle)
    {
        // Slanted angles turn by 45 degrees less, because the base vector (0.7, 0.7) already
        // points at 45. For example, angle 135 turns by 90 and gives (-0.7, 0.7), sent as (-35,
        // 35).
        double turn = (angle % 90 == 0 ? angle : angle - 45) * Math.PI / 180;
        // The straight base (0.95, 0.3) sits about 17.5 degrees off its axis, so each straight
        // swipe is slightly slanted. For example, angle 90 becomes (-0.3, 0.95), sent as (-15,
        // 47.5).
        double x = angle % 90 == 0 ? 0.95 : 0.7, y = angle % 90 == 0 ? 0.3 : 0.7;
        // InvariantCulture keeps the decimal separator a dot whatever the machine's locale.
        scene.Run(string.Format(CultureInfo.InvariantCulture, "swipe {0} {1}", 50 * (x * Math.Cos(turn) - y * Math.Sin(turn)), 50 * (x * Math.Sin(turn) + y * Math.Cos(turn))));
    }

    static int Angle(SpriteRenderer arrow)
    {
        // The z rotation is truncated to an int so it can be used as a DancerStates key.
        return (int)arrow.transform.localEulerAngles.z;
    }

    /// <summary>
    /// Checks the state at launch, before any command: the menu is shown, the service lines are
    /// logged, the level-one items are saved as unlocked, the ball's music is playing and the left
    /// wall light is on.
    /// </summary>
    [Fact]
    public void LaunchShowsTheMenuStartsTheServicesAndUnlocksTheFirstItems()
    {
        Assert.Equal("Menu_Show", State(game.goMenu));
        foreach (string line in new[] { "Analytics: session started", "Analytics: event Game Started / Start", "Analytics: screen Menu", "Push: registered" })
        {
            Assert.Contains(line, output.ToString());
        }
        foreach (string item in new[] { "ball_1", "walls_1", "stars_1", "floor_1", "track_1" })
        {
            Assert.Equal(1, PlayerPrefs.GetInt(item));
        }
        Assert.True(scene.ball.audio.isPlaying);
        Assert.True(scene.lightSwitch.lightLeftWall.enabled);
    }

    /// <summary>
    /// Traces one arrow. It appears near x = -6 and is green by x = -0.1. A matching swipe there
    /// gives a Perfect worth 61 to 100 points and sets the dancer's state for that angle.
    /// </summary>
    [Fact]
    public void HeroArrowSlidesToTheTargetAndAMatchingSwipeThereScores()
    {
        scene.Run("hero");
        SpriteRenderer first = Arrows().Single();
        Assert.InRange(first.transform.position.x, -6f, -5.9f);
        Assert.Contains(Angle(first), DancerStates.Keys);
        Assert.Same(first, GreenAt(-0.1f));

        Swipe(Angle(first));
        Assert.InRange(PlayerPrefs.GetInt("points"), 61, 100);
        Assert.True(game.goPerfect.activeSelf);
        Assert.Equal(DancerStates[Angle(first)], game.animatorGirl.GetInteger("state"));
        Assert.Equal("Tutorial_hide", State(game.goTutorial));

        // By 3.2 s the next arrow has come; soon the foremost new one is the target.
        scene.Wait(0.2f);
        Assert.Equal(2, Arrows().Length);
        Assert.True(first.transform.position.x > 0);
        scene.Wait(1.3f);
        Assert.Equal(Arrows().Where(a => a != first).Max(a => a.transform.position.x), Green().transform.position.x);

        // Faster arrows: the only one, swiped, is gone before the next comes, which is the target.
        scene.Run("key Escape");
        scene.Wait(2);
        scene.Run("menu");
        // The speed is set between the menu and the next start, so the new run's arrows move at 6.
        game.speedMove = 6;
        scene.Run("hero");
        Swipe(Angle(GreenAt(-0.1f)));
        scene.Wait(2.1f);
        // Single throws if the swiped arrow were still present, so this also checks that it has
        // left.
        Assert.Same(Arrows().Single(), Green());
    }

    /// <summary>
    /// Run one removes five angles: four wrong ones plus the target. Run two's Take(4) can find at
    /// most the three that remain. Whether or not run two's target was already tried, the list ends
    /// empty.
    /// </summary>
    [Fact]
    public void EachOfTheEightSwipeDirectionsIsReadFromTheTouchDelta()
    {
        List<int> untried = DancerStates.Keys.ToList();
        for (int run = 0; run < 2; run++)
        {
            if (run == 1)
            {
                // The arrows fly out before the next run starts.
                scene.Run("key Escape");
                scene.Wait(2);
                scene.Run("menu");
            }
            scene.Run("hero");
            int target = Angle(GreenAt(-0.6f));
            int points = PlayerPrefs.GetInt("points");
            // Four wrong swipes stay below the fifth lost life that ends a run, so the correct
            // swipe still lands in a live run.
            List<int> wrong = untried.Where(a => a != target).Take(4).ToList();
            foreach (int angle in wrong)
            {
                Swipe(angle);
                Assert.Equal(DancerStates[angle], game.animatorGirl.GetInteger("state"));
                untried.Remove(angle);
            }
            // Each wrong swipe costs one life and no points, yet still moves the dancer to that
            // direction's state.
            Assert.Equal(wrong.Count, LivesLost());
            Assert.Equal(points, PlayerPrefs.GetInt("points"));

            Swipe(target);
            Assert.Equal(DancerStates[target], game.animatorGirl.GetInteger("state"));
            Assert.True(PlayerPrefs.GetInt("points") > points);
            untried.Remove(target);
        }
        Assert.Empty(untried);
    }

    /// <summary>
    /// The arrow's position when swiped sets the grade. At -1.2 the swipe is too early and costs a
    /// life. At -0.55 it is Cool, for 31 to 59 points in total. At -0.8 it is Success, adding 1 to
    /// 29. At 1 it is too late. Lives then keep falling with no swipes.
    /// </summary>
    [Fact]
    public void SwipesAreJudgedByDistanceAndTheFifthLostLifeEndsTheRun()
    {
        scene.Run("hero");
        Swipe(Angle(GreenAt(-1.2f)));
        Assert.True(game.goTooEarly.activeSelf);
        Assert.Equal(1, LivesLost());

        Swipe(Angle(GreenAt(-0.55f)));
        Assert.True(game.goCool.activeSelf);
        Assert.InRange(PlayerPrefs.GetInt("points"), 31, 59);

        int points = PlayerPrefs.GetInt("points");
        Swipe(Angle(GreenAt(-0.8f)));
        Assert.True(game.goSuccess.activeSelf);
        Assert.InRange(PlayerPrefs.GetInt("points") - points, 1, 29);
        Assert.Equal(1, LivesLost());

        Swipe(Angle(GreenAt(1f)));
        Assert.True(game.goTooLate.activeSelf);
        Assert.Equal(2, LivesLost());
        scene.Wait(1);
        Assert.Equal(3, LivesLost());

        // The loop waits up to 20 seconds, one at a time, for the lose panel to appear.
        for (int second = 0; second < 20 && game.goYouLoose.activeSelf == false; second++)
        {
            scene.Wait(1);
        }
        Assert.Equal(5, LivesLost());
        Assert.True(game.goYouLoose.activeSelf);
        Assert.Contains("Ads: interstitial shown", output.ToString());
        Assert.Contains("Ads: next interstitial requested", output.ToString());
        // Two seconds after the loss, every arrow has gone.
        scene.Wait(2);
        Assert.Empty(Arrows());
    }

    [Fact]
    public void PointsRaiseTheLevelUnlockItsRewardAndTheLastLevelIsLogged()
    {
        // Key A gives 777 points, enough for level 2. That unlocks track_2 and walls_2 but not
        // floor_2, and shows the level-up, sound and room banners.
        scene.Run("party");
        scene.Run("key A");
        scene.Wait(0.5f);
        Assert.Equal("Score: 777", game.textScore.text);
        Assert.Equal("2", game.textCurrentLevel.text);
        Assert.Equal(2, PlayerPrefs.GetInt("level"));
        Assert.Equal(1, PlayerPrefs.GetInt("track_2"));
        Assert.Equal(1, PlayerPrefs.GetInt("walls_2"));
        Assert.Equal(0, PlayerPrefs.GetInt("floor_2"));
        Assert.True(game.goLevelUP.activeSelf && game.SoundUnl.activeSelf && game.RoomUnl.activeSelf);
        // 123 points still needed of the 500 between levels 2 and 3.
        Assert.Equal(123f / 500, game.scrollbarLevel.value, 3);

        // Each S press adds 12111 points, as the debug test's jump from 777 to 12888 shows. Four
        // presses push the level to the top, which unlocks ball_5 and logs MAX LEVEL.
        for (int press = 0; press < 4; press++)
        {
            scene.Run("key S");
        }
        scene.Wait(3);
        Assert.Equal(1, PlayerPrefs.GetInt("ball_5"));
        Assert.Contains("Analytics: event Level / MAX LEVEL", output.ToString());
    }

    /// <summary>
    /// Each mode shows its tutorial on its first two starts. The third party start leaves the text
    /// from the last hero start in place, and Tutorialfree reads 2.
    /// </summary>
    [Fact]
    public void EachModeShowsItsTutorialOnItsFirstTwoStartsAndPartyHidesItAfterFiveSeconds()
    {
        scene.Run("party");
        Assert.True(game.goTutorial.activeSelf);
        Assert.StartsWith("Make disco", scene.tutorialText.text);
        scene.Wait(4.8f);
        // At 4.8 s no hide animation has played yet. By 5.1 s Tutorial_hide has played.
        Assert.Null(State(game.goTutorial));
        scene.Wait(0.3f);
        Assert.Equal("Tutorial_hide", State(game.goTutorial));

        foreach (string start in new[] { "hero", "party", "hero" })
        {
            scene.Run("key Escape");
            scene.Run("menu");
            scene.Run(start);
            Assert.StartsWith(start == "hero" ? "Make swipe" : "Make disco", scene.tutorialText.text);
        }
        scene.Run("key Escape");
        scene.Run("menu");
        scene.Run("party");
        Assert.StartsWith("Make swipe", scene.tutorialText.text);
        Assert.Equal(2, PlayerPrefs.GetInt("Tutorialfree"));
    }

    /// <summary>
    /// After 1.5 s the timer reads 18. Holding makes the ball's animation four times faster, and
    /// release sets it back to 1. At 19.9 s the menu is hiding, and by 20.1 s it is showing again
    /// with the timer gone and an interstitial shown.
    /// </summary>
    [Fact]
    public void PartyCountsDownTwentySecondsSpeedsTheBallWhileHeldAndReturnsToTheMenu()
    {
        scene.Run("party");
        scene.Wait(1.5f);
        Assert.Equal("18", game.goTextTimer.GetComponent<UnityEngine.UI.Text>().text);
        scene.Run("hold");
        Assert.Equal(4, scene.ball.anim.speed);
        scene.Run("release");
        Assert.Equal(1, scene.ball.anim.speed);

        scene.Wait(18.4f);
        Assert.Equal("Menu_Hide", State(game.goMenu));
        scene.Wait(0.2f);
        Assert.Equal("Menu_Show", State(game.goMenu));
        Assert.False(game.goTextTimer.activeSelf);
        Assert.Contains("Ads: interstitial shown", output.ToString());
    }

    /// <summary>
    /// Escape shows the lose panel in hero, goes straight back to the menu in party, and requests
    /// quit only when pressed at the menu.
    /// </summary>
    [Fact]
    public void EscapeEndsARunAndQuitsOnlyFromTheMenu()
    {
        scene.Run("hero");
        scene.Run("key Escape");
        Assert.True(game.goYouLoose.activeSelf);
        Assert.Equal("Tutorial_hide", State(game.goTutorial));
        Assert.False(Application.quitRequested);

        scene.Run("menu");
        scene.Run("party");
        scene.Run("key Escape");
        Assert.Equal("Menu_Show", State(game.goMenu));
        Assert.False(game.goTextTimer.activeSelf);
        Assert.False(Application.quitRequested);

        scene.Run("key Escape");
        Assert.True(Application.quitRequested);
    }

    /// <summary>
    /// A adds 777 points and S takes the score to 12888. D clears saved data, so even ball_1 reads
    /// 0.
    /// </summary>
    [Fact]
    public void DebugKeysAddPointsAndClearSavedData()
    {
        scene.Run("hero");
        scene.Run("key A");
        scene.Wait(0.1f);
        Assert.Equal("Score: 777", game.textScore.text);
        scene.Run("key S");
        scene.Wait(0.1f);
        Assert.Equal("Score: 12888", game.textScore.text);
        scene.Run("key D");
        Assert.Equal(0, PlayerPrefs.GetInt("ball_1"));
    }

    /// <summary>
    /// Forty refreshes at level 11 are expected to reach all eleven unlocked textures. The paired
    /// star layers, and the top and floor, share one texture each time.
    /// </summary>
    [Fact]
    public void TheRoomTakesRandomUnlockedTexturesWithMatchingPairs()
    {
        scene.Run("party");
        Assert.Equal("ball_1", scene.ball.GetComponent<Renderer>().material.mainTexture.name);
        // Level 11: balls 1-3, walls 1, 2 and 4, floors 1-3 and stars 1-2 are unlocked.
        scene.Run("key S");
        scene.Wait(1.5f);
        HashSet<string> seen = new HashSet<string>();
        for (int refresh = 0; refresh < 40; refresh++)
        {
            scene.Run("room");
            Material stars = scene.starsMaterial;
            Assert.Same(stars.GetTexture("_MediumStars"), stars.GetTexture("_BigStars"));
            Assert.Same(stars.GetTexture("_SmallStars1"), stars.GetTexture("_SmallStarsQ"));
            Assert.Same(scene.top.GetComponent<Renderer>().material.mainTexture, scene.floor.GetComponent<Renderer>().material.mainTexture);
            seen.UnionWith(new[] { scene.ball.GetComponent<Renderer>().material.mainTexture, stars.GetTexture("_Background"), stars.GetTexture("_BigStars"), stars.GetTexture("_SmallStars1"), scene.floor.GetComponent<Renderer>().material.mainTexture }.Select(t => t.name));
        }
        Assert.Equal(new[] { "ball_1", "ball_2", "ball_3", "floor_1", "floor_2", "floor_3", "stars_1", "stars_2", "walls_1", "walls_2", "walls_4" }, seen.OrderBy(n => n));
    }

    /// <summary>
    /// Level 2 unlocks track_2. Over twenty waits of three seconds at the menu, both unlocked
    /// tracks are heard and the ball's audio keeps playing.
    /// </summary>
    [Fact]
    public void ARandomUnlockedTrackPlaysAndAnotherAsSoonAsItEnds()
    {
        scene.Run("party");
        scene.Run("key A");
        scene.Wait(0.2f);
        scene.Run("key Escape");
        HashSet<string> played = new HashSet<string>();
        for (int track = 0; track < 20; track++)
        {
            scene.Wait(3);
            Assert.True(scene.ball.audio.isPlaying);
            played.Add(scene.ball.audio.clip.name);
        }
        Assert.Equal(new[] { "track_1", "track_2" }, played.OrderBy(n => n));
    }

    /// <summary>
    /// Each frame, every channel moves one unit toward CurrentCorol2; a red of 100 heading for 40
    /// becomes 99. The mesh and the light share the result, and itemroad rises by one over two
    /// seconds.
    /// </summary>
    [Fact]
    public void TheLampStepsOneUnitAFrameTowardANewColourEveryTwoSeconds()
    {
        Color32 before = scene.lamp.CurrentCorol, target = scene.lamp.CurrentCorol2;
        scene.Wait(Scene.FrameTime);
        Color32 after = scene.lamp.GetComponent<MeshRenderer>().material.color;
        Assert.Equal(after, (Color32)scene.lamp.circle.GetComponent<Light>().color);
        Assert.Equal(before.r + Math.Sign(target.r - before.r), after.r);
        Assert.Equal(before.g + Math.Sign(target.g - before.g), after.g);
        Assert.Equal(before.b + Math.Sign(target.b - before.b), after.b);

        int picks = scene.lamp.itemroad;
        scene.Wait(2);
        Assert.Equal(picks + 1, scene.lamp.itemroad);
    }

    /// <summary>
    /// Each light command flips the wall light and the static IsTurnOn, switches the material
    /// between black and white, and changes the button name.
    /// </summary>
    [Fact]
    public void TheLightSwitchTurnsTheWallLightOffAndOn()
    {
        LightTurner lights = scene.lightSwitch;
        scene.Run("light");
        Assert.False(lights.lightLeftWall.enabled || LightTurner.IsTurnOn);
        Assert.Equal(Color.black, lights.material.color);
        Assert.Equal("TurnOff", lights.ButtonName);
        scene.Run("light");
        Assert.True(lights.lightLeftWall.enabled && LightTurner.IsTurnOn);
        Assert.Equal(Color.white, lights.material.color);
        Assert.Equal("TurnOn", lights.ButtonName);
    }

    /// <summary>
    /// One frame moves the medium layer's offset left by Starfield1.speed. After 8 s more its
    /// distance lies between -1.5 and -0.5, and the small layer's offset is 0.5 minus its distance.
    /// </summary>
    [Fact]
    public void TheStarLayersScrollEachFixedStepAndWrap()
    {
        Starfield1 starfield = UnityEngine.Object.FindObjectOfType<Starfield1>();
        float offset = scene.starsMaterial.GetTextureOffset("_MediumStars").x;
        scene.Wait(Scene.FrameTime);
        Assert.Equal(offset - Starfield1.speed, scene.starsMaterial.GetTextureOffset("_MediumStars").x, 4);

        scene.Wait(8);
        Assert.InRange(starfield.mediumStarsDistance, -1.5f, -0.5f);
        Assert.Equal(-starfield.smallStarsDistance + 0.5f, scene.starsMaterial.GetTextureOffset("_SmallStars1").x, 4);
    }

    /// <summary>
    /// The lose panel closes both on menu, which also shows the menu, and on the panel's hide
    /// event.
    /// </summary>
    [Fact]
    public void TheLosePanelShowsTheMenuAndItsHideEventHidesIt()
    {
        scene.Run("hero");
        scene.Run("key Escape");
        scene.Run("menu");
        Assert.Equal("Menu_Show", State(game.goMenu));
        Assert.False(game.goYouLoose.activeSelf);

        scene.Run("hero");
        scene.Run("key Escape");
        scene.Run("hide");
        Assert.False(game.goYouLoose.activeSelf);
    }

    /// <summary>
    /// money=50 gift=5 adds 55, counting every value. A push without money adds nothing, and hero
    /// then shows the saved 55.
    /// </summary>
    [Fact]
    public void APushWithMoneyAddsEveryValueToThePointsAndOneWithoutAddsNothing()
    {
        scene.Run("push money=50 gift=5");
        Assert.Equal(55, PlayerPrefs.GetInt("points"));
        scene.Run("push gift=7");
        Assert.Equal(55, PlayerPrefs.GetInt("points"));
        scene.Run("hero");
        Assert.Equal("Score: 55", game.textScore.text);
    }

    /// <summary>
    /// After bump, the dancer is near x = 1 one second later and back at 0.48 after two.
    /// </summary>
    [Fact]
    public void TheDancerWalksBackToHerPointAfterEnteringTheTrigger()
    {
        scene.Run("bump");
        scene.Wait(1);
        Assert.Equal(1, scene.dancer.transform.position.x, 1);
        scene.Wait(1);
        Assert.Equal(0.48f, scene.dancer.transform.position.x, 2);
    }
}
